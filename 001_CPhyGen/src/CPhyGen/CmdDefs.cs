/*
 * Builds the static command-definition tables for CSI-2, DSI and DCS and answers lookups against
 * them. Each definition holds a display name, a command code or DCS byte, for signalling commands
 * a nonPktCmd sub-code, an argument count with labels, and a group number. The static constructor
 * fills six public lists in a fixed order. Each lookup walks one list from the front, or a few
 * lists in turn, and returns a new definition object constructed from the first entry whose name,
 * code or sub-code matches, or null. Because insertion order decides which entry wins when codes
 * repeat, reordering the table lines changes lookup results. DSI code lookups also accept a few
 * codes above 0xff that are translated to read-response names first, and ParentGroupName turns
 * group numbers into display labels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CPhyGen
{
    /// <summary>
    /// Only static state and static helpers live here. The lists are public and mutable, so
    /// definitions added or removed after the static constructor runs are seen by every Find
    /// method, since those methods read the lists directly on each call.
    /// </summary>
    public class CmdDefs
    {
        /// <summary>
        /// Group numbers tag each definition with the section it belongs to, and ParentGroupName
        /// turns them into labels. GROUP_PHY is used by both the CSI and DSI tables. The CSI groups
        /// take 2 to 11, the DSI groups 30 to 37 and the DCS groups 60 and 61, so no two constants
        /// share a value even where two groups share a label.
        /// </summary>
        public const int GROUP_PHY = 1;

        /// <summary>
        /// CSI groups. Frame markers, null packets and blanking packets all sit in GROUP_CSI_FRAME,
        /// and GROUP_CSI_GENERIC holds only the eight generic short packets.
        /// </summary>
        public const int GROUP_CSI_FRAME       = 2;
        public const int GROUP_CSI_GENERIC     = 3;
        public const int GROUP_CSI_MISC        = 4;
        public const int GROUP_CSI_NONVIDEO    = 5;
        public const int GROUP_CSI_VIDEO_RGB   = 6;
        public const int GROUP_CSI_VIDEO_YUV   = 7;
        public const int GROUP_CSI_VIDEO_USER  = 8;
        public const int GROUP_CSI_VIDEO_RAW   = 9;
        public const int GROUP_CSI_VIDEO_COMPRESSED = 10;
        public const int GROUP_CSI_CUSTOM      = 11;

        /// <summary>
        /// DSI groups. ParentGroupName gives several of these the same label as their CSI
        /// counterparts, so a label alone does not tell which protocol a group came from. Compare
        /// the number instead.
        /// </summary>
        public const int GROUP_DSI_FRAME       = 30;
        public const int GROUP_DSI_MISC        = 31;
        public const int GROUP_DSI_NONVIDEO    = 32;
        public const int GROUP_DSI_VIDEO_RGB   = 33;
        public const int GROUP_DSI_VIDEO_YCBCR = 34;
        public const int GROUP_DSI_DCS         = 35;
        public const int GROUP_DSI_CUSTOM      = 36;
        public const int GROUP_DSI_VIDEO_COMPRESSED = 37;

        /// <summary>
        /// These two tag the DCS tables. ParentGroupName has no case for them and returns an empty
        /// string, so the DCS entries get no label from it.
        /// </summary>
        public const int GROUP_DCS_WRITE       = 60;
        public const int GROUP_DCS_READ        = 61;
        // the command codes of signalling and script commands
        public const int CMD_VALTAVIK_SIGNAL = 0xfe, CMD_RUN_SCRIPT = 0xfa;

        /// <summary>
        /// The static constructor adds nothing to this list, so a lookup with
        /// DSIToPG.GENERIC_STANDARD returns null until entries are added to this public list.
        /// </summary>
        public static List<CmdDef>                 m_GenericCmdDefList;
        /// <summary>
        /// This is the CSI-2 table, searched when the standard is DSIToPG.CSI_STANDARD. Lookups
        /// return the first match, so entry order decides which of several entries sharing a
        /// cmdCode is found. For example, every signalling entry uses 0xfe, and "Reset Trigger",
        /// added first, wins.
        /// </summary>
        public static List<CmdDef>                 m_CSICmdDefList;
        /// <summary>
        /// This is the DSI table, searched for DSIToPG.DSI_STANDARD and always by
        /// FindNonPktCmdCmdDef. The first-match rule applies here too: code 0x02 finds "Color Mode
        /// Off" because it is added before "Ack and Error Report".
        /// </summary>
        public static List<CmdDef>                 m_DSICmdDefList;
        /// <summary>
        /// The DCS tables are keyed by the DCS command byte (DCSCmd), not by cmdCode. DCS bytes and
        /// packet cmdCodes are separate number spaces: 0x2c is Write Memory Start here but a
        /// pixel-stream code in the DSI packet table.
        /// </summary>
        public static List<DCSCmdDef>              m_DCSShortWriteCmdDefList;
        public static List<DCSCmdDef>              m_DCSLongWriteCmdDefList;
        /// <summary>
        /// The "Custom DCS Command" entry is added as one shared object both to this list and to
        /// the short-write list. FindDCSCmdDef searches short writes first, so it reaches that
        /// entry through the short-write list.
        /// </summary>
        public static List<DCSCmdDef>              m_DCSReadCmdDefList;

        /// <summary>
        /// The constructor is private and empty so that no instance can be created. Everything is
        /// reached through the static members.
        /// </summary>
        private CmdDefs()
        {
        }

        /// <summary>
        /// The static constructor runs once, before the first access to a static field or method of
        /// CmdDefs. Reading one of the const fields does not trigger it, because constants are
        /// substituted at compile time. Each table line creates one definition, sets its fields and
        /// appends it, so the line's position is the entry's search position.
        /// </summary>
        static CmdDefs()
        {
                // The lists are created before any table line appends to them. Each table line
                // below writes into one of these six lists.
                m_GenericCmdDefList = new List<CmdDef>();
                m_CSICmdDefList = new List<CmdDef>();
                m_DSICmdDefList = new List<CmdDef>();
                m_DCSShortWriteCmdDefList = new List<DCSCmdDef>();
                m_DCSLongWriteCmdDefList = new List<DCSCmdDef>();
                m_DCSReadCmdDefList = new List<DCSCmdDef>();

                // create all command definitions
                CmdDef cmdDef;

                // generic commands
                m_GenericCmdDefList.Clear();

                // CSI-2 commands
                m_CSICmdDefList.Clear();
                // The signalling entries are built with the true constructor argument and share
                // cmdCode 0xfe, the same value as CMD_VALTAVIK_SIGNAL. Only nonPktCmd tells them
                // apart, so a lookup by cmdCode alone returns this first one, "Reset Trigger"; the
                // others must be found by name or sub-code.
                cmdDef = new CmdDef(true); cmdDef.name = "Reset Trigger"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x4; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 1"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x5; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 2"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x6; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 3"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x7; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                // A command with arguments sets argCnt and labels slots of argNames by index. A
                // slot not assigned on the line keeps whatever the CmdDef constructor put there.
                cmdDef = new CmdDef(true); cmdDef.name = "Escape Command"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x8; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "CmdByte[7:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Send BTA"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x2; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Wait For BTA"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0xc; cmdDef.parentGroup = GROUP_PHY; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "ULPS"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0xa; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LaneMask[3:0]"; m_CSICmdDefList.Add(cmdDef);
                // The three TGR sequences differ only in nonPktCmd (0x19, 0x1a, 0x1b). Each
                // declares two arguments: a loop count and a variable parameter list.
                cmdDef = new CmdDef(true); cmdDef.name = "TGR Data Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x19; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "TGR Sym Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1a; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "TGR State Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1b; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_CSICmdDefList.Add(cmdDef);
                // The PRBS entries declare five arguments: one seed per lane L0 to L3 plus a word
                // count. The seed labels give 16-bit fields for PRBS9 and PRBS11 and 18-bit fields
                // for PRBS18.
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS9 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x16; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[15:0]"; cmdDef.argNames[1] = "L1_Seed[15:0]"; cmdDef.argNames[2] = "L2_Seed[15:0]"; cmdDef.argNames[3] = "L3_Seed[15:0]"; cmdDef.argNames[4] = "WordCnt"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS11 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x17; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[15:0]"; cmdDef.argNames[1] = "L1_Seed[15:0]"; cmdDef.argNames[2] = "L2_Seed[15:0]"; cmdDef.argNames[3] = "L3_Seed[15:0]"; cmdDef.argNames[4] = "WordCnt"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS18 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x18; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[17:0]"; cmdDef.argNames[1] = "L1_Seed[17:0]"; cmdDef.argNames[2] = "L2_Seed[17:0]"; cmdDef.argNames[3] = "L3_Seed[17:0]"; cmdDef.argNames[4] = "WordCnt"; m_CSICmdDefList.Add(cmdDef);
                // Packet entries use the default constructor and keep the data type in cmdCode
                // with no nonPktCmd. The frame and line markers declare two arguments but label
                // only the second, the 16-bit frame or line number.
                cmdDef = new CmdDef(); cmdDef.name = "Frame Start"; cmdDef.cmdCode = 0x00; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "FrameNum[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Frame End"; cmdDef.cmdCode = 0x01; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "FrameNum[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Line Start"; cmdDef.cmdCode = 0x02; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "LineNum[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Line End"; cmdDef.cmdCode = 0x03; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "LineNum[15:0]"; m_CSICmdDefList.Add(cmdDef);
                // The eight generic short packets take consecutive codes 0x08 to 0x0f. Each labels
                // its second argument as a 16-bit value.
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt1"; cmdDef.cmdCode = 0x08; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt2"; cmdDef.cmdCode = 0x09; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt3"; cmdDef.cmdCode = 0x0a; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt4"; cmdDef.cmdCode = 0x0b; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt5"; cmdDef.cmdCode = 0x0c; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt6"; cmdDef.cmdCode = 0x0d; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt7"; cmdDef.cmdCode = 0x0e; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short Pkt8"; cmdDef.cmdCode = 0x0f; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_GENERIC; cmdDef.argNames[1] = "Value[15:0]"; m_CSICmdDefList.Add(cmdDef);
                // Null and blanking packets are grouped with the frame markers and label their
                // second argument as a 16-bit word count.
                cmdDef = new CmdDef(); cmdDef.name = "Null Packet"; cmdDef.cmdCode = 0x10; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "WordCount[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Blanking Packet"; cmdDef.cmdCode = 0x11; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_FRAME; cmdDef.argNames[1] = "WordCount[15:0]"; m_CSICmdDefList.Add(cmdDef);
                // enableFn is stored on the definition. Inside CmdDefs it affects only
                // FindCmdDef(int, bool, int), and only for codes 0x1F6 and 0x1F8, which no CSI
                // entry uses. So for CSI lookups the flag never changes which entry is found.
                cmdDef = new CmdDef(); cmdDef.name = "Long Packet (Non-Image Data)"; cmdDef.cmdCode = 0x12; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_NONVIDEO; m_CSICmdDefList.Add(cmdDef);
                // The YUV, RGB and raw video formats all declare three arguments, labelling the
                // second and third as frame count and video error. Within each group the entries
                // differ only in name and cmdCode.
                cmdDef = new CmdDef(); cmdDef.name = "Legacy YUV420 8-bit (Non-Interlaced)"; cmdDef.cmdCode = 0x1a; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_YUV; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "YUV422 8-bit (Non-Interlaced)"; cmdDef.cmdCode = 0x1e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_YUV; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "YUV422 10-bit (Non-Interlaced)"; cmdDef.cmdCode = 0x1f; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_YUV; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RGB444"; cmdDef.cmdCode = 0x20; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RGB555"; cmdDef.cmdCode = 0x21; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RGB565"; cmdDef.cmdCode = 0x22; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RGB666"; cmdDef.cmdCode = 0x23; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RGB888"; cmdDef.cmdCode = 0x24; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw6"; cmdDef.cmdCode = 0x28; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw7"; cmdDef.cmdCode = 0x29; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw8"; cmdDef.cmdCode = 0x2a; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw10"; cmdDef.cmdCode = 0x2b; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw12"; cmdDef.cmdCode = 0x2c; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw14"; cmdDef.cmdCode = 0x2d; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw16"; cmdDef.cmdCode = 0x2e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Raw20"; cmdDef.cmdCode = 0x2f; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_RAW; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_CSICmdDefList.Add(cmdDef);
                // The compressed raw formats use codes 0xf4 to 0xf9. Their third argument is
                // labelled as a user data type rather than a video error.
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 10-8-10"; cmdDef.cmdCode = 0xf4; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 10-7-10"; cmdDef.cmdCode = 0xf5; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 10-6-10"; cmdDef.cmdCode = 0xf6; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 12-8-12"; cmdDef.cmdCode = 0xf7; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 12-7-12"; cmdDef.cmdCode = 0xf8; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Raw 12-6-12"; cmdDef.cmdCode = 0xf9; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "User DataType"; m_CSICmdDefList.Add(cmdDef);
                // The eight user formats use codes 0x30 to 0x37 and declare one argument, with no
                // label assigned here.
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 1"; cmdDef.cmdCode = 0x30; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 2"; cmdDef.cmdCode = 0x31; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 3"; cmdDef.cmdCode = 0x32; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 4"; cmdDef.cmdCode = 0x33; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 5"; cmdDef.cmdCode = 0x34; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 6"; cmdDef.cmdCode = 0x35; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 7"; cmdDef.cmdCode = 0x36; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "User 8-bit Type 8"; cmdDef.cmdCode = 0x37; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_VIDEO_USER; m_CSICmdDefList.Add(cmdDef);
                // The timing commands come in microsecond and UI variants with separate sub-codes:
                // 0x9 and 0x1e for LP Delay, 0x14 and 0x1f for Delay To Pos. Both variants take
                // the delay and a 16-bit LP value.
                cmdDef = new CmdDef(true); cmdDef.name = "LP Delay"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x9; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "LP Delay (UI)"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1e; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (UI)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Delay To Pos"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x14; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Delay To Pos (UI)"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1f; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (UI)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_CSICmdDefList.Add(cmdDef);
                // Assert Trigger and Cmd Insertion Point extend the delay and LP-value pair with a
                // third argument. It is labelled as a trigger command and as a discard value
                // respectively.
                cmdDef = new CmdDef(true); cmdDef.name = "Assert Trigger"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x13; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; cmdDef.argNames[2] = "Trig Cmd"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Cmd Insertion Point"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x12; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; cmdDef.argNames[2] = "Discard"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Wait Ext Event"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x10; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "LPValue[15:0]"; m_CSICmdDefList.Add(cmdDef);
                // Mark Zero Pos and Loop End set argCnt to zero explicitly. Loop Start and Loop
                // End differ only by sub-codes 0x20 and 0x21, and only Loop Start takes a count.
                cmdDef = new CmdDef(true); cmdDef.name = "Mark Zero Pos"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x15; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_CSI_MISC; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Loop Start"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x20; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Loop Count"; m_CSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Loop End"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x21; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_CSI_MISC; m_CSICmdDefList.Add(cmdDef);
                // Unlike the other 0xfe entries, File Command is built with the default
                // constructor. It still carries cmdCode 0xfe and sub-code 0x1C, so
                // FindNonPktCmdCmdDef(0x1C) finds its DSI counterpart.
                cmdDef = new CmdDef(); cmdDef.name = "File Command"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1C; cmdDef.enableFn = true; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_CSI_MISC; m_CSICmdDefList.Add(cmdDef);
                // RPC Script's cmdCode 0xfa equals CMD_RUN_SCRIPT. No other CSI or DSI entry uses
                // 0xfa, so a code lookup for 0xfa in either table returns this entry.
                cmdDef = new CmdDef(); cmdDef.name = "RPC Script"; cmdDef.cmdCode = 0xfa; cmdDef.enableFn = true; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_CSI_MISC; m_CSICmdDefList.Add(cmdDef);
                // This name spells "Or" with a capital, while the DSI counterpart uses "or". Name
                // lookups compare with ==, which is case-sensitive, so callers must pass the exact
                // spelling used by the table they search.
                cmdDef = new CmdDef(); cmdDef.name = "Custom Short Or Long Command"; cmdDef.cmdCode = 0xfc; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_CSI_CUSTOM; cmdDef.argNames[0] = "DataID[7:0]"; cmdDef.argNames[1] = "Params[]"; m_CSICmdDefList.Add(cmdDef);
                // The custom command from file declares a single argument, the DataID byte. The
                // short-or-long custom command above declares DataID plus a parameter list.
                cmdDef = new CmdDef(); cmdDef.name = "Custom Long Command (from file)"; cmdDef.cmdCode = 0xf3; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_CUSTOM; cmdDef.argNames[0] = "DataID[7:0]"; m_CSICmdDefList.Add(cmdDef);


                // DSI-D commands
                m_DSICmdDefList.Clear();
                // The DSI table repeats each CSI PHY entry with the same name and sub-code, so a
                // PHY command name resolves to an equivalent definition in either table.
                cmdDef = new CmdDef(true); cmdDef.name = "Reset Trigger"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x4; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 1"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x5; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 2"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x6; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Trigger 3"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x7; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Escape Command"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x8; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "CmdByte[7:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Send BTA"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x2; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Wait For BTA"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0xc; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                // End of Transmission Pkt is the only PHY-group entry built with the default
                // constructor and a cmdCode other than 0xfe. FindNonPktCmdCmdDef requires cmdCode
                // 0xfe and therefore cannot return it.
                cmdDef = new CmdDef(); cmdDef.name = "End of Transmission Pkt"; cmdDef.cmdCode = 0x8; cmdDef.parentGroup = GROUP_PHY; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "ULPS"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0xa; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LaneMask[3:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "TGR Data Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x19; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "TGR Sym Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1a; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "TGR State Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1b; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "LoopCnt"; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS9 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x16; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[15:0]"; cmdDef.argNames[1] = "L1_Seed[15:0]"; cmdDef.argNames[2] = "L2_Seed[15:0]"; cmdDef.argNames[3] = "L3_Seed[15:0]"; cmdDef.argNames[4] = "WordCnt"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS11 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x17; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[15:0]"; cmdDef.argNames[1] = "L1_Seed[15:0]"; cmdDef.argNames[2] = "L2_Seed[15:0]"; cmdDef.argNames[3] = "L3_Seed[15:0]"; cmdDef.argNames[4] = "WordCnt"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "PRBS18 Sequence"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x18; cmdDef.argCnt = 5; cmdDef.parentGroup = GROUP_PHY; cmdDef.argNames[0] = "L0_Seed[17:0]"; cmdDef.argNames[1] = "L1_Seed[17:0]"; cmdDef.argNames[2] = "L2_Seed[17:0]"; cmdDef.argNames[3] = "L3_Seed[17:0]"; cmdDef.argNames[4] = "WordCnt"; m_DSICmdDefList.Add(cmdDef);
                // The sync markers use codes 0x01, 0x11, 0x21 and 0x31 and set no argCnt or
                // labels.
                cmdDef = new CmdDef(); cmdDef.name = "VSync Start"; cmdDef.cmdCode = 0x01; cmdDef.parentGroup = GROUP_DSI_FRAME; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "VSync End"; cmdDef.cmdCode = 0x11; cmdDef.parentGroup = GROUP_DSI_FRAME; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "HSync Start"; cmdDef.cmdCode = 0x21; cmdDef.parentGroup = GROUP_DSI_FRAME; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "HSync End"; cmdDef.cmdCode = 0x31; cmdDef.parentGroup = GROUP_DSI_FRAME; m_DSICmdDefList.Add(cmdDef);
                // "Color Mode Off" shares code 0x02 with "Ack and Error Report" further down.
                // Because it is added first, a plain DSI lookup by 0x02 returns this entry.
                cmdDef = new CmdDef(); cmdDef.name = "Color Mode Off"; cmdDef.cmdCode = 0x02; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Color Mode On"; cmdDef.cmdCode = 0x12; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Shutdown Peripheral"; cmdDef.cmdCode = 0x22; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Turn On Peripheral"; cmdDef.cmdCode = 0x32; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                // A code lookup reaches "Ack and Error Report" only through the translated code
                // 0x1f9, or else by name, since 0x02 matches "Color Mode Off" first. Its name is
                // one of the five that IsPeripheralCmd checks.
                cmdDef = new CmdDef(); cmdDef.name = "Ack and Error Report"; cmdDef.cmdCode = 0x02; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "ErrorBits[15:0]"; m_DSICmdDefList.Add(cmdDef);
                // The generic read request and the generic write label their second argument as a
                // variable parameter list.
                cmdDef = new CmdDef(); cmdDef.name = "Generic Read Request"; cmdDef.cmdCode = 0x04; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short or Long Write"; cmdDef.cmdCode = 0x03; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                // The from-file variants have their own codes (0x29 for write, 0x1a for read
                // response) and set enableFn. The read-response one is also returned for
                // FindCmdDef(0x1F6, true, DSI_STANDARD).
                cmdDef = new CmdDef(); cmdDef.name = "Generic Long Write (from file)"; cmdDef.cmdCode = 0x29; cmdDef.enableFn = true; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Generic Short or Long Read Response"; cmdDef.cmdCode = 0x10; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                // This name is matched literally by IsPeripheralCmd and by the 0x1F6 branch of
                // FindCmdDef(int, bool, int). Renaming it here breaks both unless they are changed
                // too.
                cmdDef = new CmdDef(); cmdDef.name = "Generic Long Read Response (from file)"; cmdDef.cmdCode = 0x1a; cmdDef.enableFn = true; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                // The DCS packet entries label their second argument with the DCS command byte.
                // That byte is what the DCS tables at the end of the constructor are keyed on.
                cmdDef = new CmdDef(); cmdDef.name = "DCS Read Request"; cmdDef.cmdCode = 0x06; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_DCS; cmdDef.argNames[1] = "DCSCmd[7:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "DCS Short Write"; cmdDef.cmdCode = 0x05; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_DCS; cmdDef.argNames[1] = "DCSCmd[7:0]"; m_DSICmdDefList.Add(cmdDef);
                // DCS Long Write sets enableFn. IsDCSLongCmdWithoutFile separates the DCS bytes
                // whose data is marked in its comments as coming from a file from those described
                // by arguments alone.
                cmdDef = new CmdDef(); cmdDef.name = "DCS Long Write"; cmdDef.cmdCode = 0x39; cmdDef.enableFn = true; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_DCS; cmdDef.argNames[1] = "DCSCmd[7:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "DCS Short or Long Read Response"; cmdDef.cmdCode = 0x20; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_DCS; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                // Code 0x1C also belongs to the 24-bit YCbCr packed stream. This entry is added
                // first, so a DSI lookup by 0x1c returns it, and the pixel stream can only be
                // found by name.
                cmdDef = new CmdDef(); cmdDef.name = "DCS Long Read Response (from file)"; cmdDef.cmdCode = 0x1C; cmdDef.enableFn = true; cmdDef.parentGroup = GROUP_DSI_DCS; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Set Max Return Pkt Size"; cmdDef.cmdCode = 0x37; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Size[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Scrambling Mode"; cmdDef.cmdCode = 0x27; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Mode[15:0]"; m_DSICmdDefList.Add(cmdDef);
                // Compression Mode declares three arguments and labels two of them, Data0 and
                // Data1. Picture Parameter Set and Execute Queue set no arguments.
                cmdDef = new CmdDef(); cmdDef.name = "Compression Mode"; cmdDef.cmdCode = 0x07; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; cmdDef.argNames[1] = "Data0"; cmdDef.argNames[2] = "Data1"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Picture Parameter Set"; cmdDef.cmdCode = 0x0a; cmdDef.enableFn = true; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Execute Queue"; cmdDef.cmdCode = 0x16; cmdDef.parentGroup = GROUP_DSI_NONVIDEO; m_DSICmdDefList.Add(cmdDef);
                // DSI null and blanking packets use 0x09 and 0x19, different codes from their CSI
                // counterparts (0x10 and 0x11). The two tables cannot share code lookups.
                cmdDef = new CmdDef(); cmdDef.name = "Null Packet"; cmdDef.cmdCode = 0x09; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_FRAME; cmdDef.argNames[1] = "WordCount[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Blanking Packet"; cmdDef.cmdCode = 0x19; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_FRAME; cmdDef.argNames[1] = "WordCount[15:0]"; m_DSICmdDefList.Add(cmdDef);
                // The YCbCr stream formats declare four arguments, adding an interlaced flag
                // between frame count and video error. The RGB and compressed streams below
                // declare three.
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (16-bit, YCbCr 422)"; cmdDef.cmdCode = 0x2c; cmdDef.enableFn = true; cmdDef.argCnt = 4; cmdDef.parentGroup = GROUP_DSI_VIDEO_YCBCR; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Interlaced"; cmdDef.argNames[3] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Loosely Packed Pixel Stream (20-bit, YCbCr 422)"; cmdDef.cmdCode = 0x0c; cmdDef.enableFn = true; cmdDef.argCnt = 4; cmdDef.parentGroup = GROUP_DSI_VIDEO_YCBCR; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Interlaced"; cmdDef.argNames[3] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (24-bit, YCbCr 422)"; cmdDef.cmdCode = 0x1c; cmdDef.enableFn = true; cmdDef.argCnt = 4; cmdDef.parentGroup = GROUP_DSI_VIDEO_YCBCR; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Interlaced"; cmdDef.argNames[3] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (16-bit, RGB 5-6-5)"; cmdDef.cmdCode = 0x0e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (18-bit, RGB 6-6-6)"; cmdDef.cmdCode = 0x1e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Loosely Packed Pixel Stream (18-bit, RGB 6-6-6)"; cmdDef.cmdCode = 0x2e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (24-bit, RGB 8-8-8)"; cmdDef.cmdCode = 0x3e; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (30-bit, RGB 10-10-10)"; cmdDef.cmdCode = 0x0d; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Packed Pixel Stream (36-bit, RGB 12-12-12)"; cmdDef.cmdCode = 0x1d; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_RGB; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                // The compressed pixel stream uses code 0x0b and takes the same three arguments as
                // the RGB streams.
                cmdDef = new CmdDef(); cmdDef.name = "Compressed Pixel Stream"; cmdDef.cmdCode = 0x0b; cmdDef.enableFn = true; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_VIDEO_COMPRESSED; cmdDef.argNames[1] = "Frame Count"; cmdDef.argNames[2] = "Video Error"; m_DSICmdDefList.Add(cmdDef);
                // The DSI miscellaneous commands mirror the CSI ones with the same sub-codes. Each
                // sub-code appears once among the DSI 0xfe entries, so a sub-code taken from a CSI
                // definition resolves to the same-named entry here.
                cmdDef = new CmdDef(true); cmdDef.name = "LP Delay"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x9; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "LP Delay (UI)"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1e; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (UI)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Delay To Pos"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x14; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Delay To Pos (UI)"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1f; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (UI)"; cmdDef.argNames[1] = "LPValue[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Assert Trigger"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x13; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; cmdDef.argNames[2] = "Trig Cmd"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Cmd Insertion Point"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x12; cmdDef.argCnt = 3; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "Delay (us)"; cmdDef.argNames[1] = "LPValue[15:0]"; cmdDef.argNames[2] = "Discard"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Wait Ext Event"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x10; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_DSI_MISC; cmdDef.argNames[0] = "LPValue[15:0]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Mark Zero Pos"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x15; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_DSI_MISC; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Loop Start"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x20; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_CSI_MISC; cmdDef.argNames[0] = "Loop Count"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(true); cmdDef.name = "Loop End"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x21; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_CSI_MISC; m_DSICmdDefList.Add(cmdDef);
                // As in the CSI table, File Command uses the default constructor yet carries 0xfe
                // and sub-code 0x1C, which is what FindNonPktCmdCmdDef matches on.
                cmdDef = new CmdDef(); cmdDef.name = "File Command"; cmdDef.cmdCode = 0xfe; cmdDef.nonPktCmd = 0x1C; cmdDef.enableFn = true; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_DSI_MISC; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "RPC Script"; cmdDef.cmdCode = 0xfa; cmdDef.enableFn = true; cmdDef.argCnt = 0; cmdDef.parentGroup = GROUP_DSI_MISC; m_DSICmdDefList.Add(cmdDef);
                // The DSI spelling of the custom command name uses a lowercase "or". A name lookup
                // with the CSI spelling returns null for DSI_STANDARD.
                cmdDef = new CmdDef(); cmdDef.name = "Custom Short or Long Command"; cmdDef.cmdCode = 0xfc; cmdDef.argCnt = 2; cmdDef.parentGroup = GROUP_DSI_CUSTOM; cmdDef.argNames[0] = "DataID[7:0]"; cmdDef.argNames[1] = "Params[]"; m_DSICmdDefList.Add(cmdDef);
                cmdDef = new CmdDef(); cmdDef.name = "Custom Long Command (from file)"; cmdDef.cmdCode = 0xf3; cmdDef.enableFn = true; cmdDef.argCnt = 1; cmdDef.parentGroup = GROUP_DSI_CUSTOM; cmdDef.argNames[0] = "DataID[7:0]"; m_DSICmdDefList.Add(cmdDef);

                // DCS commands
                DCSCmdDef dcsCmdDef;

                // short write
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Enter Idle Mode"; dcsCmdDef.DCSCmd = 0x39; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                // Each DCS entry stores its byte in DCSCmd along with argCnt, optional labels, a
                // modeMask and a group. Short writes are searched first by FindDCSCmdDef, and most
                // declare no argument.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Enter Invert Mode"; dcsCmdDef.DCSCmd = 0x21; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Enter Normal Mode"; dcsCmdDef.DCSCmd = 0x13; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Enter Partial Mode"; dcsCmdDef.DCSCmd = 0x12; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Enter Sleep Mode"; dcsCmdDef.DCSCmd = 0x10; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Exit Idle Mode"; dcsCmdDef.DCSCmd = 0x38; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Exit Invert Mode"; dcsCmdDef.DCSCmd = 0x20; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Exit Sleep Mode"; dcsCmdDef.DCSCmd = 0x11; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "NOP"; dcsCmdDef.DCSCmd = 0x00; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                // Set Address Mode is one of the short writes that take a single 8-bit argument,
                // alongside gamma curve, pixel format and VSync timing.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Address Mode"; dcsCmdDef.DCSCmd = 0x36; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Mode[7:0]"; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Display Off"; dcsCmdDef.DCSCmd = 0x28; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Display On"; dcsCmdDef.DCSCmd = 0x29; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Gamma Curve"; dcsCmdDef.DCSCmd = 0x26; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "GammaCurve[7:0]"; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Pixel Format"; dcsCmdDef.DCSCmd = 0x3a; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Format[7:0]"; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Tear Off"; dcsCmdDef.DCSCmd = 0x34; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                // Set Tear On labels its one argument as the single bit M[0], whereas Set Tear Off
                // declares none.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Tear On"; dcsCmdDef.DCSCmd = 0x35; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "M[0]"; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set VSync Timing"; dcsCmdDef.DCSCmd = 0x40; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Timing[7:0]"; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Soft Reset"; dcsCmdDef.DCSCmd = 0x01; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);

                // long write
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set 3D Control"; dcsCmdDef.DCSCmd = 0x3d; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Control[15:0]"; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                // The long writes label 16-bit arguments. Two-argument entries, such as column,
                // page, partial columns and partial rows, describe a start and end pair.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Scroll Start"; dcsCmdDef.DCSCmd = 0x37; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "VertScrollPtr[15:0]"; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Tear Scanline"; dcsCmdDef.DCSCmd = 0x44; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Line[15:0]"; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Column Address"; dcsCmdDef.DCSCmd = 0x2a; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "StartColumn[15:0]"; dcsCmdDef.argNames[1] = "EndColumn[15:0]"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Page Address"; dcsCmdDef.DCSCmd = 0x2b; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "StartPage[15:0]"; dcsCmdDef.argNames[1] = "EndPage[15:0]"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Partial Columns"; dcsCmdDef.DCSCmd = 0x31; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "StartCol[15:0]"; dcsCmdDef.argNames[1] = "EndCol[15:0]"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Partial Rows"; dcsCmdDef.DCSCmd = 0x30; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "StartRow[15:0]"; dcsCmdDef.argNames[1] = "EndRow[15:0]"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                // Set Scroll Area is the only DCS definition with three arguments: the top fixed,
                // vertical scroll and bottom fixed areas.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Scroll Area"; dcsCmdDef.DCSCmd = 0x33; dcsCmdDef.argCnt = 3; dcsCmdDef.argNames[0] = "TopFixedArea[15:0]"; dcsCmdDef.argNames[1] = "VertScrollArea[15:0]"; dcsCmdDef.argNames[2] = "BotFixedArea[15:0]"; dcsCmdDef.modeMask = 0x4; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set CABC Min Brightness"; dcsCmdDef.DCSCmd = 0x5e; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Brightness[15:0]"; dcsCmdDef.modeMask = 0x4; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Set Display Brightness"; dcsCmdDef.DCSCmd = 0x51; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Brightness[15:0]"; dcsCmdDef.modeMask = 0x4; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Write Control Display"; dcsCmdDef.DCSCmd = 0x53; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Ctl[7:0]"; dcsCmdDef.modeMask = 0x4; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Write Power Save"; dcsCmdDef.DCSCmd = 0x55; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "PS[7:0]"; dcsCmdDef.modeMask = 0x4; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSShortWriteCmdDefList.Add(dcsCmdDef);
                // Write LUT (0x2d), Write Memory Continue (0x3c) and Write Memory Start (0x2c) are
                // the three bytes for which IsDCSLongCmdWithoutFile returns false. The two memory
                // writes label their arguments as a file offset and a write length.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Write LUT"; dcsCmdDef.DCSCmd = 0x2d; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x1; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Write Memory Continue"; dcsCmdDef.DCSCmd = 0x3c; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "File Offset"; dcsCmdDef.argNames[1] = "Write Len"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Write Memory Start"; dcsCmdDef.DCSCmd = 0x2c; dcsCmdDef.argCnt = 2; dcsCmdDef.argNames[0] = "File Offset"; dcsCmdDef.argNames[1] = "Write Len"; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_WRITE; m_DCSLongWriteCmdDefList.Add(dcsCmdDef);

                // read
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get 3D Control"; dcsCmdDef.DCSCmd = 0x3f; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                // Every read entry sets argCnt to zero, apart from the shared custom entry
                // appended at the end.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Address Mode"; dcsCmdDef.DCSCmd = 0x0b; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Blue Channel"; dcsCmdDef.DCSCmd = 0x08; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x6; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Compression Mode"; dcsCmdDef.DCSCmd = 0x03; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x6; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Diagnostic Result"; dcsCmdDef.DCSCmd = 0x0f; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Display Mode"; dcsCmdDef.DCSCmd = 0x0d; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Green Channel"; dcsCmdDef.DCSCmd = 0x07; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x6; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Pixel Format"; dcsCmdDef.DCSCmd = 0x0c; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Power Mode"; dcsCmdDef.DCSCmd = 0x0a; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Red Channel"; dcsCmdDef.DCSCmd = 0x06; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x6; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Scanline"; dcsCmdDef.DCSCmd = 0x45; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Signal Mode"; dcsCmdDef.DCSCmd = 0x0e; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get CABC Min Brightness"; dcsCmdDef.DCSCmd = 0x5f; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Control Display"; dcsCmdDef.DCSCmd = 0x54; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Display Brightness"; dcsCmdDef.DCSCmd = 0x52; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Error Count On DSI"; dcsCmdDef.DCSCmd = 0x05; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Image Checksum CT"; dcsCmdDef.DCSCmd = 0x15; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Image Checksum RGB"; dcsCmdDef.DCSCmd = 0x14; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Get Power Save"; dcsCmdDef.DCSCmd = 0x56; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                // The DDB and PPS reads come in start and continue pairs with separate bytes: 0xA1
                // and 0xA8 for DDB, 0xA2 and 0xA9 for PPS. The memory reads pair 0x2e with 0x3e.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read DDB Continue"; dcsCmdDef.DCSCmd = 0xA8; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read DDB Start"; dcsCmdDef.DCSCmd = 0xA1; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x7; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read Memory Continue"; dcsCmdDef.DCSCmd = 0x3e; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read Memory Start"; dcsCmdDef.DCSCmd = 0x2e; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read PPS Continue"; dcsCmdDef.DCSCmd = 0xA9; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Read PPS Start"; dcsCmdDef.DCSCmd = 0xA2; dcsCmdDef.argCnt = 0; dcsCmdDef.modeMask = 0x3; dcsCmdDef.parentGroup = GROUP_DCS_READ; m_DCSReadCmdDefList.Add(dcsCmdDef);
                // The custom DCS entry uses byte 0xFF, takes a parameter list and is tagged
                // GROUP_DSI_CUSTOM rather than a DCS group, so ParentGroupName gives it "Custom
                // Packets". The same object goes into two lists, and 0xFF is the only byte found
                // in more than one DCS table.
                dcsCmdDef = new DCSCmdDef(); dcsCmdDef.name = "Custom DCS Command"; dcsCmdDef.DCSCmd = 0xFF; dcsCmdDef.argCnt = 1; dcsCmdDef.argNames[0] = "Params[]"; dcsCmdDef.parentGroup = GROUP_DSI_CUSTOM; m_DCSShortWriteCmdDefList.Add(dcsCmdDef); m_DCSReadCmdDefList.Add(dcsCmdDef);
        }

        /// <summary>
        /// Returns false only for 0x2C, 0x2D and 0x3C, the long-write entries whose in-code
        /// comments mark them as file-based. Every other value returns true, including bytes in no
        /// table; for example, 0x2A (Set Column Address) gives true.
        /// </summary>
        public static bool IsDCSLongCmdWithoutFile(int DCSCmd)
        {
            if (DCSCmd == 0x2C) /* this is in file */
                return false;
            if (DCSCmd == 0x2D) /* this is in file */
                return false;
            if (DCSCmd == 0x3C) /* this is in file */
                return false;
            return true;
        }

        /// <summary>
        /// Classifies a command by the name of its definition. It returns true only for the five
        /// acknowledgement and read-response names, all of which are in the DSI table alone.
        /// </summary>
        public static bool IsPeripheralCmd(Cmd cmd)
        {
            // The comparison is exact and case-sensitive, so renaming one of these table entries
            // makes this method return false for it unless the string here changes too.
            if (cmd.cmdDef.name == "Ack and Error Report" || 
                cmd.cmdDef.name == "Generic Short or Long Read Response" || 
                cmd.cmdDef.name == "Generic Long Read Response (from file)" || 
                cmd.cmdDef.name == "DCS Short or Long Read Response" || 
                cmd.cmdDef.name == "DCS Long Read Response (from file)")
                return true;

            return false;
        }

        /// <summary>
        /// Looks a name up in the table chosen by standard, walking it in insertion order and
        /// returning a new CmdDef built from the first equal name. An unrecognised standard, an
        /// unknown name, or a name present only in the other protocol's table gives null; for
        /// example, "End of Transmission Pkt" with CSI_STANDARD returns null.
        /// </summary>
        public static CmdDef FindCmdDef(String cmdName, int standard)
        {

            // Standard values come from DSIToPG. A value matching none of the three branches skips
            // every search and returns null.
            if (standard == DSIToPG.CSI_STANDARD)
            {
                foreach (CmdDef cmdDef in m_CSICmdDefList)
                {
                    if (cmdDef.name == cmdName)
                    {
                        // The method returns a freshly constructed definition rather than the list
                        // element, so the caller never receives the stored table object itself.
                        return new CmdDef(cmdDef);
                    }
                }
            }
            else if (standard == DSIToPG.DSI_STANDARD)
            {
                foreach (CmdDef cmdDef in m_DSICmdDefList)
                {
                    if (cmdDef.name == cmdName)
                    {
                        return new CmdDef(cmdDef);
                    }
                }
            }
            else if (standard == DSIToPG.GENERIC_STANDARD)
            {
                // After static construction this list is empty, so the loop finds nothing and the
                // method returns null.
                foreach (CmdDef cmdDef in m_GenericCmdDefList)
                {
                    if (cmdDef.name == cmdName)
                    {
                        return new CmdDef(cmdDef);
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Lets the enableFn flag select the from-file read responses. Codes 0x1F6 and 0x1F8 with
        /// enableFn true go to a name lookup; anything else, including those codes with false, goes
        /// to the plain code lookup. For example, (0x1F6, true, DSI) gives "Generic Long Read
        /// Response (from file)" and (0x1F6, false, DSI) gives "Generic Short or Long Read
        /// Response". With CSI_STANDARD both return null.
        /// </summary>
        public static CmdDef FindCmdDef(int cmdCode, bool enableFn, int standard)
        {
            if ((cmdCode == 0x1F6) && (enableFn == true))
                return FindCmdDef("Generic Long Read Response (from file)", standard);
            else if ((cmdCode == 0x1F8) && (enableFn == true))
                return FindCmdDef("DCS Long Read Response (from file)", standard);
            else
                return FindCmdDef(cmdCode, standard);
        }


        /// <summary>
        /// Plain code lookup with first-match semantics. For DSI, five codes above 0xff are
        /// translated to an acknowledgement or read-response name and resolved by name. No cmdCode
        /// set by the static constructor exceeds 0xfe, so these codes could not match by code.
        /// </summary>
        public static CmdDef FindCmdDef(int cmdCode, int standard)
        {
            if (standard == DSIToPG.CSI_STANDARD)
            {
                foreach (CmdDef cmdDef in m_CSICmdDefList)
                {
                    // CSI has no translation step. For example, 0xfe returns "Reset Trigger", the
                    // first PHY entry; the other 0xfe entries need a name or sub-code lookup.
                    if (cmdDef.cmdCode == cmdCode)
                    {
                        return new CmdDef(cmdDef);
                    }
                }
            }
            else if (standard == DSIToPG.DSI_STANDARD)
            {
                // cmdName keeps its initial value when the code is not one of the translated ones,
                // which sends the search to the plain code scan below.
                String cmdName = "";

                // 0x1f5 and 0x1f6 map to the same generic read-response name, and 0x1f7 and 0x1f8
                // to the same DCS one. Only the enableFn overload reaches the from-file variants.
                if (cmdCode == 0x1f9)
                    cmdName = "Ack and Error Report";
                else if (cmdCode == 0x1f5)
                    cmdName = "Generic Short or Long Read Response";
                else if (cmdCode == 0x1f6)
                    cmdName = "Generic Short or Long Read Response";
                else if (cmdCode == 0x1f7)
                    cmdName = "DCS Short or Long Read Response";
                else if (cmdCode == 0x1f8)
                    cmdName = "DCS Short or Long Read Response";

                // The name path returns whatever the name lookup gives, so if one of these table
                // names changes, the translated code yields null.
                if (cmdName != "")
                {
                    return FindCmdDef(cmdName, standard);
                }
                else
                {
                    // The plain DSI scan takes the first match. For example, 0xfe returns "Reset
                    // Trigger", 0x1c returns "DCS Long Read Response (from file)" and 0x02 returns
                    // "Color Mode Off".
                    foreach (CmdDef cmdDef in m_DSICmdDefList)
                    {
                        if (cmdDef.cmdCode == cmdCode)
                        {
                            return new CmdDef(cmdDef);
                        }
                    }
                }
            }
            else if (standard == DSIToPG.GENERIC_STANDARD)
            {
                foreach (CmdDef cmdDef in m_GenericCmdDefList)
                {
                    if (cmdDef.cmdCode == cmdCode)
                    {
                        return new CmdDef(cmdDef);
                    }
                }
            }
            // The method returns null when the standard is unrecognised or no entry carries the
            // code.
            return null;
        }

        /// <summary>
        /// Finds a signalling command by its sub-code, searching only the DSI table. For example,
        /// 0x15 returns "Mark Zero Pos", 0x1C returns "File Command", and a sub-code no entry uses
        /// returns null.
        /// </summary>
        public static CmdDef FindNonPktCmdCmdDef(int nonPktCmd)
        {
            foreach (CmdDef cmdDef in m_DSICmdDefList)
            {
                // Checking cmdCode first limits the match to the 0xfe entries, which are the only
                // DSI entries given a nonPktCmd by the static constructor.
                if (cmdDef.cmdCode == CMD_VALTAVIK_SIGNAL)
                {
                    if (cmdDef.nonPktCmd == nonPktCmd)
                    {
                        return new CmdDef(cmdDef);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the three DCS tables in a fixed order (short write, then long write, then read)
        /// and returns the first hit or null. The order matters only for a byte found in more than
        /// one table; in the constructor's tables that is 0xFF, which resolves through the
        /// short-write list.
        /// </summary>
        public static DCSCmdDef FindDCSCmdDef(int dcsCmd)
        {
            DCSCmdDef dcsCmdDef = null;

            // Each helper returns either a new definition or null, so a non-null result ends the
            // search.
            dcsCmdDef = CmdDefs.FindShortWriteDCSCmdDef(dcsCmd);
            if (dcsCmdDef != null)
                return dcsCmdDef;

            dcsCmdDef = CmdDefs.FindLongWriteDCSCmdDef(dcsCmd);
            if (dcsCmdDef != null)
                return dcsCmdDef;

            dcsCmdDef = CmdDefs.FindReadDCSCmdDef(dcsCmd);
            if (dcsCmdDef != null)
                return dcsCmdDef;

            return null;
        }

        /// <summary>
        /// Searches the short-write table by command byte and returns a new DCSCmdDef built from
        /// the first match, or null. Both 0x00 (NOP) and 0xFF match here.
        /// </summary>
        public static DCSCmdDef FindShortWriteDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSShortWriteCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the long-write table the same way. For example, 0x2c here is Write Memory
        /// Start, unrelated to the DSI packet code 0x2c.
        /// </summary>
        public static DCSCmdDef FindLongWriteDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSLongWriteCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the read table the same way. For example, 0x0a matches Get Power Mode, and 0xFF
        /// matches the shared custom entry.
        /// </summary>
        public static DCSCmdDef FindReadDCSCmdDef(int dcsCmd)
        {
            foreach (DCSCmdDef dcsCmdDef in m_DCSReadCmdDefList)
            {
                if (dcsCmdDef.DCSCmd == dcsCmd)
                {
                    return new DCSCmdDef(dcsCmdDef);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a group number to its label through a chain of equality tests. CSI and DSI groups
        /// with the same role share a label, so 2 and 30 both give "Frame Packets".
        /// </summary>
        public static String ParentGroupName(int groupNum)
        {
            // GROUP_PHY is used by both protocols, so this one label covers the PHY entries of
            // both tables.
            if (groupNum == GROUP_PHY)
                return "Phy Commands";
            if (groupNum == GROUP_CSI_FRAME)
                return "Frame Packets";
            if (groupNum == GROUP_CSI_GENERIC)
                return "Generic Short Packets";
            if (groupNum == GROUP_CSI_MISC)
                return "Miscellaneous Commands";
            if (groupNum == GROUP_CSI_NONVIDEO)
                return "Non-video Packets";
            if (groupNum == GROUP_CSI_VIDEO_RGB)
                return "RGB Formats";
            if (groupNum == GROUP_CSI_VIDEO_YUV)
                return "YUV Formats";
            if (groupNum == GROUP_CSI_VIDEO_USER)
                return "User Formats";
            if (groupNum == GROUP_CSI_VIDEO_RAW)
                return "Raw Formats";
            if (groupNum == GROUP_CSI_VIDEO_COMPRESSED)
                return "Compressed Formats";
            if (groupNum == GROUP_CSI_CUSTOM)
                return "Custom Packets";
            // From here on the DSI groups reuse the CSI labels, except "YCBCR Formats" and "DCS
            // Packets", which only DSI groups produce.
            if (groupNum == GROUP_DSI_FRAME)
                return "Frame Packets";
            if (groupNum == GROUP_DSI_MISC)
                return "Miscellaneous Commands";
            if (groupNum == GROUP_DSI_NONVIDEO)
                return "Non-video Packets";
            if (groupNum == GROUP_DSI_VIDEO_RGB)
                return "RGB Formats";
            if (groupNum == GROUP_DSI_VIDEO_YCBCR)
                return "YCBCR Formats";
            if (groupNum == GROUP_DSI_VIDEO_COMPRESSED)
                return "Compressed Formats";
            if (groupNum == GROUP_DSI_DCS)
                return "DCS Packets";
            if (groupNum == GROUP_DSI_CUSTOM)
                return "Custom Packets";

            // This line is reached for GROUP_DCS_WRITE, GROUP_DCS_READ and any number no group
            // constant defines, such as 0 or 12.
            return "";
        }
    }
}
