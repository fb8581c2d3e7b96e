using System;

namespace CPhyGen
{
    /// <summary>
    /// MIPI DSI data types and DCS command codes.
    /// </summary>
    public static class PktTypes
    {
        public enum DSICmdTypes
        {
            DSI_DCS_LONG_WRITE = 0x39
        }

        public enum DCSCmdTypes
        {
            DCS_WR_MEM_START = 0x2C,
            DCS_WR_MEM_CONTINUE = 0x3C
        }
    }
}
