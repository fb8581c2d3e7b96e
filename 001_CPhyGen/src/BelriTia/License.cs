/*
 * Decides whether a serial number is licensed for a numbered option. It derives a 44-character hex
 * string from the serial and the option and looks for a line starting with that string in a text
 * file in the application directory. PNIterate produces the values, GenLicenseString formats them,
 * and CheckLicenseOption compares them or, when asked, appends the line.
 */
using System;
using System.Windows.Forms;
using BelriTia;

namespace BelriTia
{
    class License
    {
        public const int LICENSE_OPTION_OUTPUT_DDR = 0;
        public const int LICENSE_OPTION_DSI = 1;
        public const int LICENSE_OPTION_CSI = 2;
        public const int LICENSE_OPTION_REMOTE_CONTROL = 3;
        public const int LICENSE_OPTION_DIGRF = 4;
        public const int LICENSE_OPTION_CSI_COMPRESSION = 5;
        public const int LICENSE_OPTION_64MVEC = 6;
        public const int LICENSE_OPTION_MPHY = 7;
        public const int LICENSE_OPTION_DUALIF = 8;
        public const int LICENSE_OPTION_VX1 = 9;
        public const int LICENSE_OPTION_DPHY_ULTRA_HS = 10;
        public const int LICENSE_OPTION_DSC = 11;
        public const int LICENSE_OPTION_DPHY_GEN = 12;
        public const int LICENSE_OPTION_CPHY_GEN = 13;
        public const int LICENSE_OPTION_DPHY_DECODE = 14;

        /// <summary>
        /// The state is held in two words, a and b, mixed on each step; res keeps a from before the
        /// last step, so iter = 1 returns the seed and iter = 0 returns 0.
        /// </summary>
        static uint PNIterate(uint seed, int iter)
        {
            uint a = 0;
            uint b = 0;
            uint c = 0;
            uint res = 0;
            a = seed;
            b = seed + 1;
            for (int i = 0; i < iter; i++)
            {
                res = a;
                c = a ^ ((a >> 1) | ((b & 1) << 31));
                a = (b & 0x7FFFFFFF) | ((c & 1) << 31);
                b = c >> 1;
            }
            return res;		// lower 32 bits of output bit stream (unshifted)
        }

        /// <summary>
        /// Five iteration counts each give one word, which is masked and written as 8 hex digits;
        /// the groups are joined by single spaces, making 44 characters.
        /// </summary>
        private static string GenLicenseString(uint seed)
        {
            uint[] orVals = new uint[5];
            int[] lens = { 15114, 12980, 16743, 11589, 14311 };
            string output = "";
            for (int i = 0; i < 5; i++)
            {
                orVals[i] = PNIterate(seed, lens[i]);
                orVals[i] ^= 0xFF00FF00;
                output += orVals[i].ToString("X8");
                if (i < 4)
                    output += " ";
            }
            return output;
        }

        public static bool CheckLicenseOption(int serNum, int optionNum, bool create)
        {
            if (serNum == 0)
                return true; // non-protected

            uint seed = (uint)serNum;
            // The option number selects a bit above the low 16 bits, so options 0 to 14 set bits
            // 16 to 30.
            seed |= 1u << (optionNum + 16);
            string targetStr = GenLicenseString(seed);

            string fileName = FileIO.AppDir() + "\\PELNOFENLicense.txt";

            string[] lines = FileIO.SplitFileByLine(fileName);
            if (lines == null)
                lines = new string[0];

            for (int i = 0; i < lines.Length; i++)
            {
                // Only the start of each line is compared, after upper-casing, so any text after
                // the string, such as the appended comment, is ignored.
                if (lines[i].Length >= targetStr.Length && lines[i].ToUpper().Substring(0, targetStr.Length) == targetStr)
                    return true;
            }

            // need license; create it if 'create' and we can find a license string
            if (create)
            {   // append a line with the license and comment
                // The comment names the option by the constant field whose value matches it.
                string fieldName = null;
                Util.FindIntFieldNameInClass(new License(), (int)optionNum, ref fieldName);
                string comment = string.Format("   // Serial #{0}, option {1} ({2})", serNum, (int)optionNum, fieldName);
                FileIO.FileAppendString(fileName, targetStr + comment, true);
                return true;
            }

            return false;
        }
    }
}
