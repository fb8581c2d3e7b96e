using System;

namespace CPhyGen
{
    /// <summary>
    /// A lane command at a byte position: which lanes are in HS (one bit per lane), the inhibit
    /// code, and a command with its argument (equivalent to C laneCmd_t).
    /// </summary>
    public class LaneCmd
    {
        public int m_pos;
        public short m_hsMask;
        public short m_inhCode;
        public int m_cmd;
        public int m_cmdArg;

        public LaneCmd(int bytePos, int hsMask, int inhCode, int cmd, int cmdArg)
        {
            SetCmdFields(bytePos, hsMask, inhCode, cmd, cmdArg);
        }

        public void SetCmdFields(int bytePos, int hsMask, int inhCode, int cmd, int cmdArg)
        {
            m_pos = bytePos;
            m_hsMask = (short)hsMask;
            m_inhCode = (short)inhCode;
            SetCmdAndArg(cmd, cmdArg);
        }

        public void SetCmdAndArg(int cmd, int cmdArg)
        {
            m_cmd = cmd;
            m_cmdArg = cmdArg;
        }
    }
}
