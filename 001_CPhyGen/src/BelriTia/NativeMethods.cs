using System;
using System.Runtime.InteropServices;

namespace BelriTia
{
    /// <summary>
    /// Win32 calls, and the lane constants of SET_LANE_MAP.
    /// </summary>
    static class NativeMethods
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllPathAndName);

        public const int DCS_CMD_MAX_LANES = 4;
        public const int CPHY_NATIVE_LANE_ORDER = 0x3210;
    }
}
