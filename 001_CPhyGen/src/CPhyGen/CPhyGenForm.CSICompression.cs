/*
 * Converts lines of 10- or 12-bit pixel values to and from 8-, 7- or 6-bit codes by predicting
 * each pixel and quantizing the difference, and packs codes into bytes or unpacks them.
 * CompressLine* encodes each pixel against a prediction from GetPred and decodes it straight away,
 * so every prediction comes from values that UncompressLine* can also rebuild. 6- and 7-bit codes
 * go into bytes through PackLineToRaw6/7 and come back through UnpackSyms6/7. UnpackSyms10/12 turn
 * Raw10/Raw12 byte lines back into samples, and DebugBuildFrame makes known test frames in those
 * formats. Most methods return 0 on success and a negative code when they reject the input.
 */
using System;
using System.Windows.Forms;

namespace CPhyGen
{
    internal partial class CPhyGenForm : Form
    {
        // The input values are 6-bit (0 to 63) or 7-bit (0 to 127) values

        public int PackLineToRaw6(int[] src, int W, byte[] dst, int dstStartInx)
        {
            // Packs 4 six-bit values into 3 little-endian bytes. Only bits 0..5 of each value are
            // kept. Reading always starts at src[0], and writing starts at dst[dstStartInx]. For
            // example, src 1,2,3,4 gives 0x103081, which is written as 0x81, 0x30, 0x10.
            int srcInx = 0;
            int dstInx = dstStartInx;

            // The width must be a whole number of 4-value groups. Otherwise nothing is written and
            // -130 is returned.
            if ((W % 4) != 0)
                return -130;

            for (int i = 0; i < (W / 4); i++)
            {
                int packedValue = 0;
                for (int j = 0; j < 4; j++)
                    packedValue |= (src[srcInx ++] & 63) << (j * 6);

                // The low byte is written first.
                dst[dstInx++] = (byte)(packedValue & 255);
                dst[dstInx++] = (byte)((packedValue >> 8) & 255);
                dst[dstInx++] = (byte)((packedValue >> 16) & 255);
            }

            return 0;
        }

        public int PackLineToRaw7(int[] src, int W, byte[] dst, int dstStartInx)
        {
            // Packs 8 seven-bit values into 7 bytes. The 56-bit group is built in a ulong because
            // it does not fit in an int.
            int srcInx = 0;
            int dstInx = dstStartInx;

            // The width must be a multiple of 8. Otherwise nothing is written and -130 is
            // returned.
            if ((W % 8) != 0)
                return -130;

            for (int i = 0; i < (W / 8); i++)
            {
                ulong packedValue = 0;
                for (int j = 0; j < 8; j++)
                    packedValue |= ((ulong)src[srcInx++] & 127) << (j * 7);

                // Writes bytes 0..6 of the 56-bit group, low byte first. This mirrors UnpackSyms7.
                for (int j = 0; j < 7; j++)
                    dst[dstInx++] = (byte)((packedValue >> (j * 8)) & 255);
            }

            return 0;
        }


        // Do the opposite of the pack methods above

        private int UnpackSyms6(byte[] src, int srcStartInx, int symCnt, ref int[] dst)
        {
            // Reverses PackLineToRaw6: every 3 bytes read from srcStartInx give 4 six-bit symbols,
            // written from dst[0]. dst must already hold symCnt entries, because it is not
            // allocated here.
            int srcInx = srcStartInx;
            int dstInx = 0;
            int v;

            // symCnt must be a whole number of 4-symbol groups. Otherwise -130 is returned and dst
            // is left unchanged.
            if ((symCnt % 4) != 0)
                return -130;

            for (int i = 0; i < (symCnt / 4); i++)
            {
                v = 0;
                for (int j = 0; j < 3; j++)
                    v |= (src[srcInx++] << (j * 8));

                for (int j = 0; j < 4; j++)
                    dst[dstInx++] = (v >> (j * 6)) & 63;
            }

            return 0;
        }

        private int UnpackSyms7(byte[] src, int srcStartInx, int symCnt, ref int[] dst)
        {
            // Reverses PackLineToRaw7: every 7 bytes give 8 seven-bit symbols. dst must already be
            // large enough, because it is not allocated here.
            int srcInx = srcStartInx;
            int dstInx = 0;
            ulong v;

            // symCnt must be a multiple of 8, or -130 is returned before anything is read.
            if ((symCnt % 8) != 0)
                return -130;

            for (int i = 0; i < (symCnt / 8); i++)
            {
                v = 0;
                for (int j = 0; j < 7; j++)
                    v |= (((ulong)src[srcInx++]) << (j * 8));

                for (int j = 0; j < 8; j++)
                    dst[dstInx++] = (int)((v >> (j * 7)) & 127);
            }

            return 0;
        }

        private int UnpackSyms10(byte[] src, int srcStartInx, int symCnt, ref int[] dstData)
        {
            // Raw10 layout: 4 bytes hold the high 8 bits of 4 samples, and a fifth byte holds
            // their low 2-bit pairs. symCnt must therefore be a multiple of 4.
            if ((symCnt % 4) != 0)
                return -130;

            // Checks that the 5 bytes per 4 samples fit in src. For example, symCnt 8 from index 0
            // needs 10 bytes. If they do not fit, the method returns -130 before reading.
            if ((srcStartInx + symCnt * 5 / 4) > src.Length)
                return -130;

            int srcInx = srcStartInx;
            int dstInx = 0;

            // A null buffer is replaced with one sized to symCnt. A buffer the caller passes in is
            // used as it is and filled from index 0.
            if (dstData == null)
                dstData = new int[symCnt];

            byte lsbs;
            for (int i = 0; i < symCnt / 4; i++)
            {
                // The 4 high bytes each move up by 2 bits. The missing low bits are then filled in
                // from the fifth byte.
                dstData[dstInx++] = src[srcInx++] << 2;
                dstData[dstInx++] = src[srcInx++] << 2;
                dstData[dstInx++] = src[srcInx++] << 2;
                dstData[dstInx++] = src[srcInx++] << 2;

                lsbs = src[srcInx++];
                // Bits 0-1 of the fifth byte belong to the first sample of the group, bits 2-3 to
                // the second, and so on. For example, high byte 0x80 with low pair 0 gives 512.
                dstData[dstInx - 4] |= lsbs & 3;
                dstData[dstInx - 3] |= (lsbs >> 2) & 3;
                dstData[dstInx - 2] |= (lsbs >> 4) & 3;
                dstData[dstInx - 1] |= (lsbs >> 6) & 3;
            }

            return 0;
        }

        private int UnpackSyms12(byte[] src, int srcStartInx, int symCnt, ref int[] dstData)
        {
            // Raw12 layout: 2 high bytes are followed by one byte of two low nibbles, so symCnt
            // must be even.
            if ((symCnt % 2) != 0)
                return -130;

            // Checks that there are 3 bytes per 2 samples. For example, symCnt 4 needs 6 bytes.
            if ((srcStartInx + symCnt * 3 / 2) > src.Length)
                return -130;

            int srcInx = srcStartInx;
            int dstInx = 0;

            if (dstData == null)
                dstData = new int[symCnt];

            byte lsbs;
            for (int i = 0; i < symCnt / 2; i++)
            {
                // Each high byte moves up by 4 bits, and the following third byte supplies the low
                // 4 bits.
                dstData[dstInx++] = src[srcInx++] << 4;
                dstData[dstInx++] = src[srcInx++] << 4;
                
                lsbs = src[srcInx++];
                // The low nibble goes to the first sample and the high nibble to the second. For
                // example, bytes 0x12, 0x34, 0xBA give 0x12A and 0x34B.
                dstData[dstInx - 2] |= lsbs & 15;
                dstData[dstInx - 1] |= (lsbs >> 4) & 15;
            }

            return 0;
        }


        private int Encode10_8_10_Pix (bool usePred, int pred, int x)
        {
            // Maps a 10-bit pixel to an 8-bit code. Small differences from pred are coded exactly,
            // larger ones more coarsely, and very large ones fall back to the raw value divided by
            // 8. Without a prediction, the code is x/4.
            int v = 0;
            int err = 0;
            bool isNeg = false;
            bool plus_0 = false;

            if (!usePred)
            {
                // A zero code becomes 1. For example, x = 2 gives the code 1, which
                // Decode10_8_10_Pix returns as 6.
                v = x / 4;
                if (v == 0)
                    v = 1;
                return v;
            }

            // isNeg is set only when x is strictly below pred. plus_0 also covers x equal to pred,
            // and only the smallest band uses it.
            isNeg = x < pred;
            plus_0 = x <= pred;
            err = Math.Abs(x - pred);
        
            if (err < TOKEN_TYPE_3D_MODE)
            {
                v = (plus_0 ? TOKEN_TYPE_3D_MODE : 0) | err;
            }
            else if (err < 64)
            {
                v = 64 |
                    (isNeg ? 16 : 0) |
                    ((err - TOKEN_TYPE_3D_MODE) / 2);
            }
            else if (err < 128)
            {
                // For differences of 64..127 the step is 4. For example, x = 100 and pred = 20
                // give err 80 and code 96 | (16/4) = 100, which decodes to 20 + 81 = 101.
                v = 96 |
                    (isNeg ? 16 : 0) |
                    ((err - 64) / 4);
            }
            else
            {
                // Escape code: the top bit is set and the low 7 bits hold x/8. For example, x =
                // 600 gives 128 | 75 = 203.
                v = 128 | (x / 8);
            }

            return v;
        }

        private int Encode10_7_10_Pix (bool usePred, int pred, int x)
        {
            // Maps a 10-bit pixel to a 7-bit code using bands of steps 1, 2, 4 and 8, with the raw
            // value divided by 16 as the fallback. Without a prediction, the code is x/8, forced
            // to at least 1.
            int v = 0;
            int err = 0;
            bool isNeg = false;
            bool plus_0 = false;

            if (!usePred)
            {
                v = x / 8;
                if (v == 0)
                    v = 1;
                return v;
            }

            isNeg = x < pred;
            plus_0 = x <= pred;
            err = Math.Abs(x - pred);
            
            if (err < 8)
            {
                // For example, x = 95 and pred = 100 give err 5. plus_0 is set, so the code is 8 |
                // 5 = 13, which decodes exactly back to 95.
                v = (plus_0 ? 8 : 0) | err;
            }
            else if (err < 16)
            {
                v = 16 |
                    (isNeg ? 4 : 0) |
                    ((err - 8) / 2);
            }
            else if (err < TOKEN_TYPE_3D_MODE)
            {
                v = 24 |
                    (isNeg ? 4 : 0) |
                    ((err - 16) / 4);
            }
            else if (err < 160)
            {
                v = TOKEN_TYPE_3D_MODE |
                    (isNeg ? 16 : 0) |
                    ((err - TOKEN_TYPE_3D_MODE)/8);
            }
            else
            {
                // Escape code: bit 6 is set, and the remaining bits hold x/16.
                v = 64 | (x / 16);
            }

            return v;
        }

        private int Encode10_6_10_Pix (bool usePred, int pred, int x)
        {
            // Maps a 10-bit pixel to a 6-bit code. Each band is marked by its highest set bit,
            // with the sign bit just below it. Without a prediction, the code is x/16.
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                v = x / 16;
                if (v == 0)
                    v = 1;
                return v;
            }

            isNeg = x < pred;
            err = Math.Abs(x - pred);
            
            // An exact match gets code 1. The decoder returns pred unchanged for it.
            if (err < 1)
            {
                v = 1;
            }
            else if (err < 3)
            {
                v = 2 | (isNeg ? 1 : 0);
            }
            else if (err < 11)
            {
                v = 4 |
                    (isNeg ? 2 : 0) |
                    ((err - 3)/4);
            }
            else if (err < 43)
            {
                // For example, x = 120 and pred = 100 give err 20 and code 8 | (9/8) = 9.
                // Decode10_6_10_Pix reads 8*1 + 14 = 22 and returns 122.
                v = 8 |
                    (isNeg ? 4 : 0) |
                    ((err - 11)/8);
            }
            else if (err < 171)
            {
                v = 16 |
                    (isNeg ? 8 : 0) |
                    ((err - 43)/16);
            }
            else
            {
                // Differences of 171 or more are not coded relative to pred. The code then carries
                // the raw value scaled down.
                v = TOKEN_TYPE_3D_MODE | (x / TOKEN_TYPE_3D_MODE);
            }

            return v;
        }

        private int Encode12_8_12_Pix (bool usePred, int pred, int x)
        {
            // Maps a 12-bit pixel to an 8-bit code. Each band has its own prefix in the top bits.
            // Without a prediction, the code is x/16.
            int v = 0;
            int err = 0;
            bool isNeg = false;
            bool plus_0 = false;

            if (!usePred)
            {
                v = x / 16;
                if (v == 0)
                    v = 1;
                return v;
            }

            isNeg = x < pred;
            plus_0 = x <= pred;
            err = Math.Abs(x - pred);
            
            if (err < 8)
            {
                v = (plus_0 ? 8 : 0) | err;
            }
            else if (err < 40)
            {
                // For differences of 8..39 the step is 2. For example, x = 1020 and pred = 1000
                // give code 96 | 6 = 102, which decodes exactly back to 1020.
                v = 96 |
                    (isNeg ? 16 : 0) |
                    ((err - 8) / 2);
            }
            else if (err < 104)
            {
                v = 64 |
                    (isNeg ? 16 : 0) |
                    ((err - 40) / 4);
            }
            else if (err < 232)
            {
                v = TOKEN_TYPE_3D_MODE |
                    (isNeg ? 16 : 0) |
                    ((err - 104) / 8);
            }
            else if (err < 360)
            {
                // This band uses the 16 prefix with a sign in bit 3 and a 3-bit step count. It
                // must stay distinct from the small-error codes 0..15.
                v = 16 |
                    (isNeg ? 8 : 0) |
                    ((err - 232) / 16);
            }
            else
            {
                v = 128 | (x / TOKEN_TYPE_3D_MODE);
            }

            return v;
        }

        private int Encode12_7_12_Pix (bool usePred, int pred, int x)
        {
            // Maps a 12-bit pixel to a 7-bit code using six difference bands and a raw fallback of
            // x/64 under the 64 prefix. Each band's prefix must match a test in Decode12_7_12_Pix,
            // and those tests run in their own order.
            int v = 0;
            int err = 0;
            bool isNeg = false;
            bool plus_0 = false;

            if (!usePred)
            {
                v = x / TOKEN_TYPE_3D_MODE;
                if (v == 0)
                    v = 1;
                return v;
            }

            isNeg = x < pred;
            plus_0 = x <= pred;
            err = Math.Abs(x - pred);
            
            if (err < 4)
            {
                // Differences below 4 are coded exactly. Bit 2 marks x at or below pred.
                v = (plus_0 ? 4 : 0) | err;
            }
            else if (err < 12)
            {
                v = 8 |
                    (isNeg ? 4 : 0) |
                    ((err - 4) / 2);
            }
            else if (err < 28)
            {
                v = 16 |
                    (isNeg ? 4 : 0) |
                    ((err - 12) / 4);
            }
            else if (err < 92)
            {
                v = TOKEN_TYPE_3D_MODE |
                    (isNeg ? 8 : 0) |
                    ((err - 28) / 8);
            }
            else if (err < 220)
            {
                v = 48 |
                    (isNeg ? 8 : 0) |
                    ((err - 92) / 16);
            }
            else if (err < 348)
            {
                v = 24 |
                    (isNeg ? 4 : 0) |
                    ((err - 220)/TOKEN_TYPE_3D_MODE);
            }
            else
            {
                v = 64 | (x / 64);
            }

            return v;
        }

        private int Encode12_6_12_Pix (bool usePred, int pred, int x)
        {
            // Maps a 12-bit pixel to a 6-bit code. Without a prediction, the code is x/64, forced
            // to at least 1.
            int v = 0;
            int err = 0;
            bool isNeg = false;
            bool plus_0 = false;

            if (!usePred)
            {
                v = x / 64;
                if (v == 0)
                    v = 1;
                return v;
            }

            isNeg = x < pred;
            plus_0 = x <= pred;
            err = Math.Abs(x - pred);
            
            if (err < 2)
            {
                v = (plus_0 ? 2 : 0) | err;
            }
            else if (err < 10)
            {
                v = 4 |
                    (isNeg ? 2 : 0) |
                    ((err - 2) / 4);
            }
            else if (err < 42)
            {
                // For example, x = 1030 and pred = 1000 give err 30 and code 16 | (20/8) = 18.
                // Decode12_6_12_Pix reads 8*2 + 13 = 29 and returns 1029.
                v = 16 |
                    (isNeg ? 4 : 0) |
                    ((err - 10) / 8);
            }
            else if (err < 74)
            {
                v = 8 |
                    (isNeg ? 2 : 0) |
                    ((err - 42) / 16);
            }
            else if (err < 202)
            {
                v = 24 |
                    (isNeg ? 4 : 0) |
                    ((err - 74) / TOKEN_TYPE_3D_MODE);
            }
            else if (err < 330)
            {
                v = 12 |
                    (isNeg ? 2 : 0) |
                    ((err - 202) / 64);
            }
            else
            {
                v = TOKEN_TYPE_3D_MODE | (x / 128);
            }

            return v;
        }


        private int Decode10_8_10_Pix (bool usePred, int pred, int enc)
        {
            // Reverses Encode10_8_10_Pix. A code is rebuilt as the middle of its band, added to or
            // taken from pred. usePred and pred must match the values the encoder used.
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Adds half a step of 4, so a code rebuilds the centre of its range. For example,
                // code 150 gives 602.
                return ((enc * 4) + 2);
            }
        
            if ((enc & 192) == 0)
            {
                isNeg = (enc & TOKEN_TYPE_3D_MODE) != 0;
                err = enc & 31;
            }
            else if ((enc & 224) == 64)
            {
                isNeg = (enc & 16) != 0;
                err = 2 * (enc & 15) + 32;
            }
            else if ((enc & 224) == 96)
            {
                isNeg = (enc & 16) != 0;
                // The +1 centres the result in the 4-wide bucket. For example, enc = 100 gives err
                // 81.
                err = 4 * (enc & 15) + 64 + 1;
            }
            else
            {
                // Escape path: the value is rebuilt from the code alone. It is offset by 3 rather
                // than 4 when the scaled value is above pred.
                err = 8 * (enc & 127);
                return (err > pred ? (err + 3) : (err + 4));
            }

            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            // The rebuilt value goes through Clip with the 10-bit range 0..1023.
            v = v.Clip(0, 1023);

            return v;
        }

        private int Decode10_7_10_Pix (bool usePred, int pred, int enc)
        {
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Without a prediction, the result is code * 8 + 4, the middle of an 8-wide step.
                return ((enc * 8) + 4);
            }

            if ((enc & 112) == 0)
            {
                // For example, enc = 13 gives err 5 with the sign bit set, so the result is pred -
                // 5.
                err = enc & 7;
                isNeg = (enc & 8) != 0;
            }
            else if ((enc & BUTTON_TOTAL_COUNT) == 16)
            {
                err = 2 * (enc & 3) + 8;
                isNeg = (enc & 4) != 0;
            }
            else if ((enc & BUTTON_TOTAL_COUNT) == 24)
            {
                err = 4 * (enc & 3) + 16 + 1;
                isNeg = (enc & 4) != 0;
            }
            else if ((enc & 96) == TOKEN_TYPE_3D_MODE)
            {
                err = 8 * (enc & 15) + TOKEN_TYPE_3D_MODE + 3;
                isNeg = (enc & 16) != 0;
            }
            else
            {
                err = 16 * (enc & 63);
                // Escape path: 16 times the low 6 bits, plus 7 or 8 depending on whether that
                // value is above pred.
                return (err > pred ? (err + 8 - 1) : (err + 8));
            }

            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            v = v.Clip (0, 1023);

            return v;
        }

        private int Decode10_6_10_Pix (bool usePred, int pred, int enc)
        {
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Without a prediction, the result is code * 16 + 8.
                return ((enc * 16) + 8);
            }
        
            if ((enc & 62) == 0)
            {
                // Codes 0 and 1 both return pred as it is, so a match is rebuilt exactly.
                return pred;
            }
            if ((enc & 62) == 2)
            {
                isNeg = (enc & 1) != 0;
                err = 1;
            }
            else if ((enc & 60) == 4)
            {
                isNeg = (enc & 2) != 0;
                err = 4 * (enc & 1) + 3 + 1;
            }
            else if ((enc & 56) == 8)
            {
                isNeg = (enc & 4) != 0;
                // For example, enc = 9 gives err 8*1 + 14 = 22, so the result is pred + 22.
                err = 8 * (enc & 3) + 11 + 3;
            }
            else if ((enc & 48) == 16)
            {
                isNeg = (enc & 8) != 0;
                err = 16 * (enc & 7) + 43 + 7;
            }
            else
            {
                // Escape path: the low 5 bits times 32, plus 15 or 16. The result does not depend
                // on the difference from pred.
                err = 32 * (enc & 31);
                return (err > pred ? (err + 15) : (err + 16));
            }

            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            v = v.Clip (0, 1023);

            return v;
        }

        private int Decode12_8_12_Pix (bool usePred, int pred, int enc)
        {
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Without a prediction, the result is code * 16 + 8, a value on the 12-bit scale.
                return ((enc * 16) + 8);
            }
        
            // Small-error codes are 0..15, so they are tested first, before the prefix tests that
            // share bits with them.
            if ((enc & 240) == 0)
            {
                 isNeg = (enc & 8) != 0;
                err = enc & 7;
            }
            else if ((enc & 224) == 96)
            {
                isNeg = (enc & 16) != 0;
                err = 2 * (enc & 15) + 8;
            }
            else if ((enc & 224) == 64)
            {
                isNeg = (enc & 16) != 0;
                err = 4 * (enc & 15) + 40 + 1;
            }
            else if ((enc & 224) == TOKEN_TYPE_3D_MODE)
            {
                isNeg = (enc & 16) != 0;
                err = 8 * (enc & 15) + 104 + 3;
            }
            else if ((enc & 240) == 16)
            {
                isNeg = (enc & 8) != 0;
                err = 16 * (enc & 7) + 232 + 7;
            }
            else
            {
                err = 32 * (enc & 127);
                // The escape value is not clipped, because it depends only on the 7 low bits of
                // the code.
                return (err > pred ? (err + 15) : (err + 16));
            }
            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            // The result goes through Clip with the 12-bit range 0..4095.
            v = v.Clip (0, 4095);

            return v;
        }

        private int Decode12_7_12_Pix (bool usePred, int pred, int enc)
        {
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Without a prediction, the result is code * 32 + 16.
                return ((enc * 32) + 16);
            }
        
            // The order of these tests must match the prefixes the encoder assigns. An earlier
            // mask test decides codes that would also match a later one.
            if ((enc & BUTTON_TOTAL_COUNT) == 0)
            {
                isNeg = (enc & 4) != 0;
                err = enc & 3;
            }
            else if ((enc & BUTTON_TOTAL_COUNT) == 8)
            {
                isNeg = (enc & 4) != 0;
                err = 2 * (enc & 3) + 4;
            }
            else if ((enc & BUTTON_TOTAL_COUNT) == 16)
            {
                isNeg = (enc & 4) != 0;
                err = 4 * (enc & 3) + 12 + 1;
            }
            else if ((enc & 112) == TOKEN_TYPE_3D_MODE)
            {
                 isNeg = (enc & 8) != 0;
                err = 8 * (enc & 7) + 28 + 3;
            }
            else if ((enc & 112) == 48)
            {
                 isNeg = (enc & 8) != 0;
                err = 16 * (enc & 7) + 92 + 7;
            }
            else if ((enc & BUTTON_TOTAL_COUNT) == 24)
            {
                isNeg = (enc & 4) != 0;
                err = 32 * (enc & 3) + 220 + 15;
            }
            else
            {
                err = 64 * (enc & 63);
                // Escape path: 64 times the low 6 bits, plus 31 or 32.
                return (err > pred ? (err + 31) : (err + 32));
            }
            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            v = v.Clip (0, 4095);

            return v;
        }

        private int Decode12_6_12_Pix (bool usePred, int pred, int enc)
        {
            int v = 0;
            int err = 0;
            bool isNeg = false;

            if (!usePred)
            {
                // Without a prediction, the result is code * 64 + 32.
                return ((enc * 64) + 32);
            }
        
            if ((enc & 60) == 0)
            {
                isNeg = (enc & 2) != 0;
                err = enc & 1;
            }
            else if ((enc & 60) == 4)
            {
                isNeg = (enc & 2) != 0;
                err = 4 * (enc & 1) + 2 + 1;
            }
            else if ((enc & 56) == 16)
            {
                isNeg = (enc & 4) != 0;
                // For example, enc = 18 gives err 8*2 + 13 = 29.
                err = 8 * (enc & 3) + 10 + 3;
            }
            else if ((enc & 60) == 8)
            {
                isNeg = (enc & 2) != 0;
                err = 16 * (enc & 1) + 42 + 7;
            }
            else if ((enc & 56) == 24)
            {
                isNeg = (enc & 4) != 0;
                err = 32 * (enc & 3) + 74 + 15;
            }
            else if ((enc & 60) == 12)
            {
                isNeg = (enc & 2) != 0;
                err = 64 * (enc & 1) + 202 + 31;
            }
            else
            {
                err = 128 * (enc & 31);
                // Escape path: 128 times the low 5 bits, plus 63 or 64 depending on pred.
                return (err > pred ? (err + 63) : (err + 64));
            }
            
            if (isNeg)
                v = pred - err;
            else
                v = pred + err;
            v = v.Clip (0, 4095);

            return v;
        }


        private int ComputePred2 (int[] decLineData, int i)
        {
            // Predicts pixel i from already rebuilt values. If the last three values keep going
            // one way, it repeats the last value. If the values alternate, it uses the value two
            // back, and otherwise it uses the average of the values two and four back.
            int pred = 0;

            //  Last value for linear case, avg for oscillating case

            if (i == 0)		// No pred
                pred = 0;
            else if (i == 1)
                pred = decLineData[i - 1];
            else if (i == 2)
                pred = decLineData[i - 2];
            else if (i == 3)
            {
                // With three earlier values, a steady rise or fall gives the last value, and
                // anything else gives the value two back.
                if (((decLineData[i - 1] <= decLineData[i - 2]) && (decLineData[i - 2] <= decLineData[i - 3])) ||
                    ((decLineData[i - 1] >= decLineData[i - 2]) && (decLineData[i - 2] >= decLineData[i - 3])))
                    pred = decLineData[i - 1];
                else
                    pred = decLineData[i - 2];
            }
            else
            {
                // For example, with 10, 20, 10, 20 the first test fails. The second test holds,
                // since 20 <= 20 and 10 <= 10, so pred is 10.
                if (((decLineData[i - 1] <= decLineData[i - 2]) && (decLineData[i - 2] <= decLineData[i - 3])) ||
                    ((decLineData[i - 1] >= decLineData[i - 2]) && (decLineData[i - 2] >= decLineData[i - 3])))
                    pred = decLineData[i - 1];
                else if (((decLineData[i - 1] <= decLineData[i - 3]) && (decLineData[i - 2] <= decLineData[i - 4])) ||
                    ((decLineData[i - 1] >= decLineData[i - 3]) && (decLineData[i - 2] >= decLineData[i - 4])))
                    pred = decLineData[i - 2];
                else
                    pred = (decLineData[i - 2] + decLineData[i - 4] + 1) / 2;
            }

            // The +1 in the average rounds halves up.
            return pred;
        }

        private bool GetPred (bool usePred1, int inx, int[] decLineData, ref int pred)
        {
            // Picks the prediction for index inx. It reads only entries before inx, so decLineData
            // has to hold rebuilt values for earlier pixels.
            bool usePred = false;

            if (usePred1)
            {
                // With usePred1 the prediction is the pixel two back. The first two pixels
                // therefore have no prediction and are coded as raw values.
                usePred = inx >= 2;
                if (usePred)
                    pred = decLineData[inx - 2];
            }
            else
            {
                // Otherwise only pixel 0 is coded without a prediction. pred is still assigned for
                // index 0, but usePred is false there.
                usePred = inx >= 1;
                pred = ComputePred2 (decLineData, inx);
            }

            return usePred;
        }



        // Assumes decLineData is same length as encLineData

        private int UncompressLine10_8_10 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Rebuilds a line from codes one pixel at a time. Each prediction reads pixels rebuilt
            // earlier in the same line, so the loop has to run in ascending order.
            bool usePred = false;
            int pred = 0;

            // A caller-supplied buffer must be at least as long as encLineData. Only a null buffer
            // is allocated here.
            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i = 0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode10_8_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int UncompressLine10_7_10 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Same flow as UncompressLine10_8_10, using the 7-bit decoder.
            bool usePred = false;
            int pred = 0;

            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i = 0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode10_7_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int UncompressLine10_6_10 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Same flow as UncompressLine10_8_10, using the 6-bit decoder.
            bool usePred = false;
            int pred = 0;

            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i=0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode10_6_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int UncompressLine12_8_12 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Same flow as the 10-bit versions, using the 12-to-8 decoder.
            bool usePred = false;
            int pred = 0;

            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i=0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode12_8_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int UncompressLine12_7_12 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Same flow, using the 12-to-7 decoder.
            bool usePred = false;
            int pred = 0;

            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i=0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode12_7_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int UncompressLine12_6_12 (bool usePred1, int[] encLineData, ref int[] decLineData)
        {
            // Same flow, using the 12-to-6 decoder.
            bool usePred = false;
            int pred = 0;

            if (decLineData == null)
                decLineData = new int[encLineData.Length];

            for (int i=0; i < encLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                decLineData[i] = Decode12_6_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }


        private int CompressLine10_8_10 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            // encLineData is indexed directly and never allocated here, so it must already hold
            // srcLineData.Length entries.
            bool usePred = false;
            int pred = 0;
            // Keeps the decoder's rebuilt values, not the source values, so the encoder's
            // predictions match those UncompressLine10_8_10 will compute.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode10_8_10_Pix (usePred, pred, srcLineData[i]);
                // Decoding each code at once means quantization error is not added up along the
                // line. Each later difference is taken from the value the receiver will actually
                // see.
                decLineData[i] = Decode10_8_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int CompressLine10_7_10 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            bool usePred = false;
            int pred = 0;
            // Holds the rebuilt values used for prediction, as in CompressLine10_8_10.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode10_7_10_Pix (usePred, pred, srcLineData[i]);
                decLineData[i] = Decode10_7_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int CompressLine10_6_10 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            bool usePred = false;
            int pred = 0;
            // Holds the rebuilt values used for prediction, as in CompressLine10_8_10.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode10_6_10_Pix (usePred, pred, srcLineData[i]);
                decLineData[i] = Decode10_6_10_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int CompressLine12_8_12 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            bool usePred = false;
            int pred = 0;
            // Holds the rebuilt 12-bit values used for prediction.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode12_8_12_Pix (usePred, pred, srcLineData[i]);
                decLineData[i] = Decode12_8_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int CompressLine12_7_12 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            bool usePred = false;
            int pred = 0;
            // Holds the rebuilt 12-bit values used for prediction.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode12_7_12_Pix (usePred, pred, srcLineData[i]);
                decLineData[i] = Decode12_7_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }

        private int CompressLine12_6_12 (bool usePred1, int[] srcLineData, ref int[] encLineData)
        {
            bool usePred = false;
            int pred = 0;
            // Holds the rebuilt 12-bit values used for prediction.
            int[] decLineData = new int[srcLineData.Length];

            for (int i=0; i < srcLineData.Length; i ++)
            {
                usePred = GetPred (usePred1, i, decLineData, ref pred);
                encLineData[i] = Encode12_6_12_Pix (usePred, pred, srcLineData[i]);
                decLineData[i] = Decode12_6_12_Pix (usePred, pred, encLineData[i]);
            }

            return 0;
        }


        /*
            Creates a data array the same size as the CSI frame data2. Instead of stuffing
            it with test patterns and CSI parameters, we will fill it with 10- or 12-bit 
            debug patterns. We will then convert those values to Raw10/12
            data lines and send them to the CCG2 CSI TX module. The CCG2 CSI RX will 
            receive the data, and it will convert it back to Raw10/12 data lines and
            back to the same original values, which we can then compare to what was
            sent.
        */

        private int DebugBuildFrame (FrameTiming timing, FrameData frameData, int debugCodeType, ref byte[] srcData)
        {
            // Builds VActiveLines lines of HActivePix test values and converts them to Raw10 or
            // Raw12 bytes in srcData.
            int W = timing.HActivePix;
            int bitsPerPixel = frameData.bitsPerPixel;

            ushort[] dbgData = new ushort [timing.VActiveLines * W];
            // The largest value for the pixel depth. For example, 10 bits gives 1023.
            int maxPel = (1 << bitsPerPixel) - 1;
            int pelInx = 0;

            // The fixed seed makes pattern 3 give the same sequence on every run, so received data
            // can be checked against a rebuilt copy.
            Random ranA = new Random (0x1234);

            for (int line=0; line < timing.VActiveLines; line ++)
            {
                for (int pix=0; pix < W; pix ++)
                {
                    // Pattern 0 fills each line with its line number, masked to the pixel range. A
                    // debugCodeType outside 0..3 leaves every value at zero.
                    if (debugCodeType == 0)
                        dbgData[pelInx++] = (ushort)(line & maxPel);
                    else if (debugCodeType == 1)
                    {
                        if (bitsPerPixel == 10)
                            dbgData[pelInx++] = (ushort)(((line << 5) | line) & maxPel);
                        else
                            dbgData[pelInx++] = (ushort)(((line << 6) | line) & maxPel);
                    }
                    else if (debugCodeType == 2)
                    {
                        // Pattern: column 0:  0  32  64  96 128 160 192 224 256 288
                        //          column 1:  1  33  65  97 129 161 193 225 257 289
                        //          column 2:  2  34  66  98 130 162 194 226 258 290
                        // and so on.

                        dbgData[pelInx++] = (ushort)(((line << 5) | (pix & 31)) & maxPel);
                    }
                    else if (debugCodeType == 3)
                    {
                        // Next(maxPel + 1) returns values from 0 to maxPel.
                        dbgData[pelInx++] = (ushort)(ranA.Next (maxPel+1));
                    }
                }
            }

            // Only depths 10 and 12 are converted. Any other depth returns -1, and srcData is not
            // passed to a converter.
            if (bitsPerPixel == 10)
                FrameConvert.UInt16_To_Raw10 (dbgData, W, timing.VActiveLines, ref srcData);
            else if (bitsPerPixel == 12)
                FrameConvert.UInt16_To_Raw12 (dbgData, W, timing.VActiveLines, ref srcData);
            else
                return -1;

            return 0;
        }


        private bool GetUsePred1Flag (int srcBitsPerPixel, int dstBitsPerPixel)
        {
            // Chooses the predictor for a source and code width. True selects the pixel-two-back
            // predictor in GetPred, and false selects ComputePred2.
            if ((srcBitsPerPixel == 10) && (dstBitsPerPixel == 8))
                return true;
            if ((srcBitsPerPixel == 10) && (dstBitsPerPixel == 7))
                return true;
            // For the pairs 10-to-6, 12-to-7 and 12-to-6, m_compressExceptionUsePred1 decides.
            if ((srcBitsPerPixel == 10) && (dstBitsPerPixel == 6))
                return m_compressExceptionUsePred1;
            if ((srcBitsPerPixel == 12) && (dstBitsPerPixel == 8))
                return true;
            if ((srcBitsPerPixel == 12) && (dstBitsPerPixel == 7))
                return m_compressExceptionUsePred1;
            if ((srcBitsPerPixel == 12) && (dstBitsPerPixel == 6))
                return m_compressExceptionUsePred1;

            // Any other pair of widths also selects the pixel-two-back predictor.
            return true;
        }

        
    }
}
