using System;
using System.Linq;

using System.Windows.Media;

using BelriTia;
using System.Windows;


public partial class FrameConvert
{
    // Given string, return true if a recognized pure solid test pattern and set clr
    // pattern name in form SOLID_r_g_b where r, g, b are 0 to 255
    public static bool IsSolidTestPatName(string patName, ref Color clr)
    {
        string[] words = patName.Split('_');
        if (words == null)
            return false;
        if (words.Length > 1)
        {
            // Exactly four fields are needed, SOLID_r_g_b; values outside 0..255 are cut to their
            // low byte by the cast, so 256 gives 0.
            if (words[0].ToUpper() == "SOLID" && words.Length == 4)
            {
                int r = 0;
                int g = 0;
                int b = 0;
                if (!Util.ParseIntRadix(words[1], ref r))
                    return false;
                if (!Util.ParseIntRadix(words[2], ref g))
                    return false;
                if (!Util.ParseIntRadix(words[3], ref b))
                    return false;

                clr = System.Windows.Media.Color.FromArgb(0xff, (byte)r, (byte)g, (byte)b);
                return true;
            }
        }
        return false;
    }

    // Given string, return true if a recognized ramp test pattern
    // pattern name in form RAMP_hv_rgb
    // hv: bit 1 = horizontal ramp, bit 0 = vertical ramp (default 2)
    // rgb: bit 2 = red, bit 1 = green, bit 0 = blue components ramped (default 7)
    public static bool IsRampTestPatName(string patName, ref int hvMask, ref int clrMask)
    {
        // Defaults apply when only RAMP is given: a horizontal ramp on all three components.
        clrMask = 0x07;
        hvMask = 0x02;
        string[] words = patName.Split('_');
        if (words == null)
            return false;
        // The word must equal RAMP exactly, so RAMP appears only as the first field and any field
        // past the third is ignored.
        if (words[0].ToUpper() == "RAMP")
        {
            if (words.Length == 1)
                return true;

            if (!Util.ParseIntRadix(words[1], ref hvMask))
                return false;
            if (hvMask < 0 || hvMask > 0x3)
                return false;

            if (words.Length == 2)
                return true;

            if (!Util.ParseIntRadix(words[2], ref clrMask))
                return false;
            if (clrMask < 0 || clrMask > 0x7)
                return false;

            return true;
        }
        return false;
    }

    //
    // Given string, return true if a recognized Grid test pattern
    // pattern name in form GRID_hw1_hw2_thk1_thk2, trailing values are optional
    //        
    public static bool IsGridTestPatName(string patName, ref int hw1, ref int hw2, ref int thk1, ref int thk2)
    {
        int ix = 1;
        // Defaults for a bare GRID; GRID_a gives a,a,a,a, GRID_a_b the h/v symmetric a,b,a,b and
        // GRID_a_b_c gives a,b,c,c.
        hw1 = 1;
        hw2 = 9;
        thk1 = 1;
        thk2 = 9;

        string[] words = patName.Split('_');
        if (words == null)
            return false;
        if (words[0].ToUpper() == "GRID")
        {
            if (words.Length == 1)
                return true;
            if (!Util.ParseIntRadix(words[ix++], ref hw1))
                return false;
            hw2 = hw1;
            thk1 = hw1;
            thk2 = hw1;
            if (words.Length == 2)
                return true;
            if (!Util.ParseIntRadix(words[ix++], ref hw2))
                return false;
            thk1 = hw1;
            thk2 = hw2;
            if (words.Length == 3)
                return true;
            if (!Util.ParseIntRadix(words[ix++], ref thk1))
                return false;
            thk2 = thk1;
            if (words.Length == 4)
                return true;
            if (!Util.ParseIntRadix(words[ix++], ref thk2))
                return false;
            return true;
        }
        return false;
    }


    // Given any string, return true if a recognized Test Pattern, plus its description
    public static bool IsTestPatName(string patName)
    {
        TestPatDesc desc;
        return IsTestPatName(patName, false, out desc);
    }
    public static bool IsTestPatName(string patName, bool reverseRGB, out TestPatDesc desc)
    {
        Color clr;
        clr = new Color();

        int hvMask = 0;
        int clrMask = 0;
        int hw1 = 0;
        int hw2 = 0;
        int thk1 = 0;
        int thk2 = 0;

        desc = new TestPatDesc();

        if (patName == null)
            return false;

        if (patName.ToUpper() == "ZEROS")
        {
            // testPat codes: 0 solid, 2 ramp, 3 grid; BuildTestPatFrame also handles 4 for CTS,
            // which no name here produces.
            desc.testPat = 0;
            desc.name = patName;
            desc.clr = new Color[] { Color.FromArgb(0xff, 0x00, 0x00, 0x00) };
            return true;
        }

        // Pure colors
        if (IsSolidTestPatName(patName, ref clr))
        {
            // reverseRGB swaps R and B so the pattern keeps its colors when the buffer is in BGR
            // order.
            if (reverseRGB)
            {
                byte tmp = clr.R;
                clr.R = clr.B;
                clr.B = tmp;
            }
            desc.testPat = 0;
            desc.name = patName;
            desc.clr = new Color[] { clr };
            return true;
        }

        // Ramps
        if (IsRampTestPatName(patName, ref hvMask, ref clrMask))
        {
            bool hR = ((clrMask & 4) != 0);
            bool gR = ((clrMask & 2) != 0);
            bool bR = ((clrMask & 1) != 0);

            bool hA = ((hvMask & 2) != 0);
            bool vA = ((hvMask & 1) != 0);

            if (reverseRGB)
            {
                bool tmp = hR;
                hR = bR;
                bR = tmp;
            }
            desc.testPat = 2;
            desc.name = patName;
            desc.clr = new Color[] { Color.FromArgb(0xff, 0x00, 0x00, 0x00) };
            // darg holds per pixel steps for R, G, B along a line, then per line steps for R, G,
            // B; each step is 1, so the ramp climbs one level per pixel.
            desc.darg = new double[] { hR && hA ? 1.0 : 0.0, gR && hA ? 1.0 : 0.0, bR && hA ? 1.0 : 0.0,
                        hR && vA ? 1.0 : 0.0, gR && vA ? 1.0 : 0.0, bR && vA ? 1.0 : 0.0 };
            return true;
        }

        // Grid boxes
        if (IsGridTestPatName(patName, ref hw1, ref hw2, ref thk1, ref thk2))
        {
            desc.testPat = 3;
            desc.name = patName;
            desc.clr = new Color[] { 
                Color.FromArgb(0xff, 0xff, 0xff, 0xff),
                Color.FromArgb(0xff, 0x00, 0x00, 0x00)
              };
            // With these values lines alternate between rows of period 100 with the first color at
            // position 0 only, and rows of period hw1+hw2 with the first color for hw1 pixels;
            // lines cycle with thk1+thk2 as the vertical period.
            desc.iarg = new int[] { 100, 0, hw1, hw2, 0, 0, thk1, thk2, 0 };

            return true;
        }
        return false;
    }

    // Recursive call to find the Least Common Multiple
    public static int LCM(int x, int y) {
        // Each common factor k found is divided out and the rest is solved recursively; x = 12, y
        // = 8 finds k = 2, then LCM(4, 6) finds 2 again, then LCM(2, 3) = 6, giving 24.
        int l = Math.Min(x, y);
        int h = (x == l ? y : x);

        for (int k = 2; k <= l; k++)
        {
            if (x % k == 0 && y % k == 0)
            {
                return k * LCM(l / k, h / k);
            }
        }
        // With no common factor the product is the LCM; this also covers 0 and 1, so LCM(0, 8) is
        // 0.
        return x * y;
    }

    // build the bytesPerWord and pixelsPerWord lookup tables
    // for bitsPerPixel 4 to 39
    public static void BuildCTSLkupTables(out int[] bytesPerWord, out int[] pixPerWord)
    {
        bytesPerWord = new int[40];
        pixPerWord = new int[40];
        for (int i = 4; i < 40; i++)
        {
            // A word is the smallest whole number of bytes holding whole pixels, for 10 bits LCM
            // 40: 5 bytes per 4 pixels.
            int lcm = LCM(i, 8);
            bytesPerWord[i] = lcm / 8;
            pixPerWord[i] = lcm / i;
        }
    }

    // build a CTS test image buffer for the given bitsPerPixel
    // each line is split into 8 bands, each filled with one byte of a fixed pattern
    // returns new byte [] to hold image
    public static byte[] BuildCTSTestImageBuffer(int HActive, int VActive, int bitsPerPix)
    {
        int bytesPerWord, pixPerWord;

        int lcm = LCM(bitsPerPix, 8);
        bytesPerWord = lcm / 8;
        pixPerWord = lcm / bitsPerPix;

        // Whole words per line are shared among 8 bands; the first 7 bands get equal counts and
        // the last takes the rest, so for 100 words bands hold 12 each and the last 16.
        int numFiledWordsPerLine = HActive / pixPerWord;
        int numFillerBytesPerLine = numFiledWordsPerLine / 8;

        int BytesTill7FillerLast = numFillerBytesPerLine * bytesPerWord;
        int BytesTill8FillerLast = (numFiledWordsPerLine - 7 * numFillerBytesPerLine) * bytesPerWord;
        
        byte [] pat = new byte[] { 0xAA, 0x33, 0xF0, 0x7F, 0x55, 0xCC, 0x0F, 0x80 };

        // Pixels that do not fill a whole word are dropped, so a line may be shorter than the
        // width suggests.
        byte[] retBuffer = new byte[numFiledWordsPerLine * bytesPerWord * VActive];
        int ix = 0;
        for (int y = 0; y < VActive; y++)
        {
            for (int k=0; k < 8; k++)
            {
                int howMany = (k >= 7 ? BytesTill8FillerLast : BytesTill7FillerLast);
                for (int j = 0; j < howMany; j++)
                {
                    retBuffer[ix++] = pat[k];
                }
            }
        }

        return retBuffer;
    }

    public static int BuildTestPatFrame(FrameData frameData, string patName)
    {
        return BuildTestPatFrame(patName, frameData, IsBGROrder(frameData.videoFormat));
    }

    /*
    Build a test pattern of solids, ramps or grid boxes (whatever is decoded from patName) of the frame's width and height
    Buffer is in RGB888 format
    returns 0 or neg value if test pattern not found
    */
    public static int BuildTestPatFrame(string patName, FrameData frameData, bool reverseRGB)
    {
        int retI = 0;

        int W = frameData.X;
        int H = frameData.Y;
        // The output is always RGB888, 3 bytes per pixel.
        int size = 3 * W * H;

        TestPatDesc desc;
        if (!IsTestPatName(patName, reverseRGB, out desc))
        {
            return ERR.RErr(-1, "Unknown test pattern: " + patName);
        }

        byte[] pat = new byte[size];

        // bypass all settings in FrameData structure and return the buffer for a CTS pattern here
        if (desc.testPat == 4)
        {
            // A bits per pixel of 0 or -1 from BitsPerPixel would give a division by zero or a
            // nonsense size in LCM.
            int bpp = BitsPerPixel(frameData.videoFormat);
            frameData.pixels = BuildCTSTestImageBuffer(W, H, bpp);
            // noConvert makes RGB888_To_FrameFormat only check the length, since the buffer is
            // already packed.
            frameData.noConvert = true;             // don't allow any futher modification
            frameData.bitsPerPixel = bpp;
            frameData.bytesPerLine = W * bpp / 8;
            return 0;
        }

        // Solid Test Patterns all RGB 888 format on return
        if (desc.testPat == 0)
        {
            for (int y = 0; y < H; y++)
            {
                for (int x = 0; x < W; x++)
                {
                    pat[retI++] = desc.clr[0].R;
                    pat[retI++] = desc.clr[0].G;
                    pat[retI++] = desc.clr[0].B;
                }
            }
        }
        // RGB Ramps
        else if (desc.testPat == 2)
        {
            for (int y = 0; y < H; y++)
            {
                // Each line starts at its per line ramp value; the byte cast wraps past 255, so
                // the ramp repeats every 256 pixels or lines.
                double vR = desc.clr[0].R + (y * desc.darg[3]);
                double vG = desc.clr[0].G + (y * desc.darg[4]);
                double vB = desc.clr[0].B + (y * desc.darg[5]);
                for (int x = 0; x < W; x++)
                {
                    pat[retI++] = (byte)vR;
                    pat[retI++] = (byte)vG;
                    pat[retI++] = (byte)vB;
                    vR += desc.darg[0];
                    vG += desc.darg[1];
                    vB += desc.darg[2];
                }
            }
        }
        // Grid Boxes
        else if (desc.testPat == 3)
        {
            int delta = desc.iarg[0];
            int change = desc.iarg[1];

            int llen = desc.iarg[2];
            int slen = desc.iarg[3];

            int lthk = desc.iarg[4];
            int sthk = desc.iarg[5];

            int lsthk = desc.iarg[6];
            int tllen = desc.iarg[7];
            int ss = desc.iarg[8];              // vertical start offset

            int hLP = delta + change;           // horizontal period on the first kind of line
            int hSP = llen + slen;              // horizontal period on the second kind of line
            int vP = lsthk + tllen;             // vertical period

            for (int y = 0; y < H; y++)
            {
                // isLhbox selects rows where y falls inside the first lsthk lines of each vertical
                // period of lsthk+tllen.
                bool isLhbox = (y % vP + ss < lsthk);
                int cHThk = (isLhbox ? lthk : sthk);       // position within the period
                int thr = (isLhbox ? delta : llen);        // first color up to here
                int hbox = (isLhbox ? hLP : hSP);
                for (int x = 0; x < W; x++)
                {
                    // Each line starts at the band's initial offset and counts through its period;
                    // positions before thr take the first color, the rest the second.
                    int i = (cHThk < thr ? 0 : 1);
                    pat[retI++] = desc.clr[i].R;
                    pat[retI++] = desc.clr[i].G;
                    pat[retI++] = desc.clr[i].B;
                    // The modulo wraps at the period; a period of 0 would divide by zero.
                    cHThk = (cHThk + 1) % hbox;
                }
            }
        }

        frameData.pixels = pat;

        return 0;
    }
}
