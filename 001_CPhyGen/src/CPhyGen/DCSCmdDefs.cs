/*
 * String constants that serve as argument names for DCS commands. The bracketed suffixes give bit
 * ranges, e.g. [15:0] is 16 bits and [17:0] is 18 bits.
 */
using System;

namespace CPhyGen
{
    /// <summary>
    /// Argument names of the command tables in CmdDefs.
    /// </summary>
    public static class DCSCmdDefs
    {
        /// <summary>
        /// The microsecond and UI delay names are separate constants, so the name alone tells a
        /// delay's unit.
        /// </summary>
        public const string DCSstrDelayUs = "Delay (us)";
        public const string DCSstrDelayUI = "Delay (UI)";
        public const string DCSstrLPVal = "LPValue[15:0]";
        public const string DCSstrTrigCmd = "Trig Cmd";
        public const string DCSstrDiscard = "Discard";
        public const string DCSstrSeed16 = "_Seed[15:0]";
        public const string DCSstrSeed18 = "_Seed[17:0]";
        public const string DCSstrFrmCnt = "Frame Count";
        public const string DCSstrInterlaced = "Interlaced";
        public const string DCSstrVideoError = "Video Error";
        public const string DCSstrLoopCnt = "Loop Count";
    }
}
