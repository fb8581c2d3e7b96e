/*
 * Converts frames between a working buffer of three bytes per pixel in R, G, B order and the
 * packed RGB, YUV and raw or Bayer layouts named by the integer codes declared below.
 * RGB888_To_FrameFormat reads fd.videoFormat and calls the matching packer, and
 * FrameFormat_To_RGB888 calls the matching unpacker; both leave the result in fd.pixels and set
 * bitsPerPixel and bytesPerLine. Image files come in through ReadBMPOrJPG, which decodes, may
 * resize, rotate and widen with overlap, then converts. Packers mostly return the output line
 * length or a negative code such as -130 for an unsuitable width. ExtractBayerToRGB888 sets the
 * static m_maxX and m_maxY that RFX and RFY read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;

using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

using BelriTia;

public partial class FrameConvert {
    /// <summary>
    /// Code for data that is not a picture. AvgBytesPerPixel counts it as one byte per pixel, but
    /// neither conversion dispatcher has a branch for it, so RGB888_To_FrameFormat returns -1 and
    /// FrameFormat_To_RGB888 returns -313.
    /// </summary>
    public const int NONVIDEO = 1000;

    /// <summary>
    /// Format codes stored in FrameData.videoFormat. BitsPerPixel, AvgBytesPerPixel,
    /// MaxBytesPerPixel and the two dispatchers all switch on these values, so a new code needs an
    /// entry in each of them before it can be packed, unpacked or sized.
    /// </summary>
    public const int RGB565_16 = 1;
    public const int RGB666_18 = 2;
    public const int RGB666_24 = 3;
    /// <summary>
    /// RGB888_24 is the layout of the working buffer: three bytes per pixel, red first, lines
    /// packed with no padding.
    /// </summary>
    public const int RGB888_24 = 4;
    /// <summary>
    /// BGR codes use the same packers as their RGB twins. Red and blue trade places either when the
    /// file is read (ReadBMPOrJPG with IsBGROrder) or through SwapRGB888Components after unpacking.
    /// </summary>
    public const int BGR444_16 = 5;
    public const int BGR555_16 = 6;
    public const int BGR565_16 = 7;
    public const int BGR666_18 = 8;
    public const int BGR888_24 = 9;
    /// <summary>
    /// YUV420L_8 keeps every line the same length, one chroma byte per two luma bytes. YUV420_8 and
    /// YUV420S_8 instead have odd lines twice as long as even ones, which is why BitsPerPixel gives
    /// 12 for this code and -1 for those.
    /// </summary>
    public const int YUV420L_8 = 10;
    public const int YUV420_8 = 11;
    /// <summary>
    /// The S variants differ from their plain forms only in chroma. When packing, each 2x2 block is
    /// reduced from its left column pair instead of all four samples, and when unpacking
    /// InterpolateUV uses a different weight table.
    /// </summary>
    public const int YUV420S_8 = 12;
    public const int YUV422_8 = 13;
    /// <summary>
    /// 10-bit YUV codes are packed as the top 8 bits of each sample, followed by one byte carrying
    /// the low 2 bits of the preceding samples.
    /// </summary>
    public const int YUV422_10 = 14;
    public const int YUV420_10 = 15;
    public const int YUV420S_10 = 16;
    /// <summary>
    /// Plain RAW codes carry luma only, computed from the RGB888 buffer. The _BAYER codes keep one
    /// filtered color per pixel, in the pattern named by FrameData.bayerType.
    /// </summary>
    public const int RAW6 = 17;
    public const int RAW7 = 18;
    public const int RAW8 = 19;
    public const int RAW10 = 20;
    public const int RAW12 = 21;
    public const int RAW14 = 22;
    public const int RGB101010_30 = 23;
    public const int RGB121212_36 = 24;
    public const int YUV422_10_12 = 25;     // 10 and 12 bits pix data, everything is 12 bits aligned
    public const int YUV422_12 = 26;        // all YUV422 data is 24 bits aligned

    public const int RAW6_BAYER = 27;
    public const int RAW7_BAYER = 28;
    public const int RAW8_BAYER = 29;
    public const int RAW10_BAYER = 30;
    public const int RAW12_BAYER = 31;
    public const int RAW14_BAYER = 32;

    /// <summary>
    /// No branch of the dispatchers handles this code, and AvgBytesPerPixel returns 0.0 and
    /// BitsPerPixel returns 0 for it.
    /// </summary>
    public const int DSC_COMPRESSED = 33;   // compressed video packet

    public const int RAW16 = 34;
    public const int RAW16_BAYER = 35;
    public const int RAW20 = 36;
    public const int RAW20_BAYER = 37;

    public const int BAYER_GRBG = 0;
    public const int BAYER_RGGB = 1;
    public const int BAYER_BGGR = 2;
    public const int BAYER_GBRG = 3;
    /// <summary>
    /// Only ExtractBayerToRGB888 gives this value its own path, copying each sample to R, G and B.
    /// The Bayer simulators have no branch for it.
    /// </summary>
    public const int MONOCHROME = 4;                // all R, G, and B equal

    /// <summary>
    /// Indexed by the Bayer constants above, so the order must follow their values 0 to 4.
    /// </summary>
    public static string[] BAYER_TYPE_NAMES = { "GRBG", "RGGB", "BGGR", "GBRG", "Monochrome" };

    /// <summary>
    /// Last column and last line indices of the frame ExtractBayerToRGB888 is working on. It writes
    /// them before its interpolation pass and RFX and RFY read them, so using RFX or RFY for
    /// another frame first needs these reset.
    /// </summary>
    public static int m_maxX = 0;
    public static int m_maxY = 0;

    // Rotate an RGB888 frame by -90 degrees into a new pixel buffer
    public static int RotateFrameNeg90(FrameData frame)
    {
        // The source must hold at least X*Y*3 bytes. Extra bytes are allowed; the new buffer keeps
        // the source length and its tail stays zero.
        if (frame.pixels.Length < frame.X * frame.Y * 3)
        {
            return ERR.RErr(-1, "RotateFrame90: pixel buffer too small.");
        }

        int srcX = frame.X;
        int srcY = frame.Y;
        byte[] src = frame.pixels;

        int srcIndex = 0;
        int srcSkip = 3 * srcX;

        // Width and height swap before the copy, so the original size is kept in srcX and srcY for
        // the loops.
        frame.X = srcY;
        frame.Y = srcX;
        frame.pixels = new byte[src.Length];

        int dstIndex = 0;
        // Output lines come from source columns taken right to left, each read top to bottom. For
        // a 3x2 source with columns a, b, c, the first output line is column c, then b, then a,
        // which turns the picture 90 degrees counter-clockwise.
        for (int ix = (srcX - 1); ix >= 0; ix--)
        {
            srcIndex = 3 * ix;
            for (int iy = 0; iy < srcY; iy++)
            {
                frame.pixels[dstIndex++] = src[srcIndex];
                frame.pixels[dstIndex++] = src[srcIndex + 1];
                frame.pixels[dstIndex++] = src[srcIndex + 2];
                // srcSkip moves one source line down in the same column.
                srcIndex += srcSkip;
            }
        }

        return 0;
    }

    // Swap bytes of RGB to BGR or vice versa
    public static int SwapRGB(byte[] src, int W, int H, ref byte[] dst)
    {
        // Writes a B, G, R copy of the first W*H pixels into dst, which the caller must size. All
        // three bytes of a pixel are read before any is written, so src and dst may be the same
        // array, as LoadBMPIntoFrameData relies on. Returns 0.
        int index = 0;
        int dstIndex = 0;
        byte r, g, b;

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = src[index++];
                g = src[index++];
                b = src[index++];
                dst[dstIndex++] = b;
                dst[dstIndex++] = g;
                dst[dstIndex++] = r;

            }
        }

        return 0;
    }

    // Swap R and B bytes of RGB to BGR or vice versa
    // If inPlace is true then src can alias dst, else dst will be allocated anew and returned
    public static void SwapRGB888Components(byte[] src, int W, int H, bool inPlace, ref byte[] dst)
    {
        // Only R and B move; G is copied so that a separate dst is complete. With inPlace, the
        // original red is held in r before its slot is overwritten.
        int index = 0;
        byte r;

        // Without inPlace a fresh array of src.Length is created here, so any array the caller
        // passed in dst is dropped.
        if (inPlace)
            dst = src;
        else
            dst = new byte[src.Length];
        for( int iy = 0; iy < H; iy++ )
        {
            for( int ix = 0; ix < W; ix++ )
            {
                r = src[index];
                dst[index] = src[index + 2];
                dst[index + 1] = src[index + 1];
                dst[index + 2] = r;
                index += 3;
            }
        }
    }

    // W must be evenly divisible by 4 pix
    public static int RGB888_24_To_RGB666_18(byte[] src, int W, int H, ref byte[] dst)
    {
        // Packs four pixels into nine bytes. Each component keeps its top 6 bits, a pixel is the
        // 18-bit word r | g<<6 | b<<12, and the four words are laid end to end in little-endian
        // order. Returns -130 without allocating dst when W is not a multiple of 4.
        int index = 0;
        int j = 0;
        ulong[] p = new ulong[4];

        if( (W % 4) != 0 )
            return -130;

        // W must be a multiple of 4 pix
        int lenLine = W * 18 / 8;
        // Bytes per line: W=640 gives 640*18/8 = 1440, that is 160 groups of nine bytes.
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                ulong d0 = 0;
                for (int k = 0; k < 4; k++)
                {
                    byte r = (byte)((src[index++] >> 2) & 0xff);
                    byte g = (byte)((src[index++] >> 2) & 0xff);
                    byte b = (byte)((src[index++] >> 2) & 0xff);
                    p[k] = r | (((ulong)g) << 6) | (((ulong)b) << 12);
                }

                // d0 holds pixel 0 in bits 0-17, pixel 1 in bits 18-35, pixel 2 in bits 36-53 and
                // the low 10 bits of pixel 3 in bits 54-63. The 64-bit word cannot hold pixel 3's
                // last 8 bits, so they go out as the ninth byte.
                d0 = p[0] | (p[1] << 18) | (p[2] << 36) | ((p[3] & 0x3ff) << 54);

                // Eight bytes, least significant first.
                for ( int k = 0; k < 8; k++)
                {
                    dst[j++] = (byte)(d0 & 0xff);
                    d0 >>= 8;
                }

                // the remaining 8 bits of p[3] go into one more byte
                dst[j++] = (byte)((p[3] >> 10) & 0xff);
            }
        }

        return lenLine;
    }

    // W must be evenly divided by 4 (4 RGB pixels = 1 packet = 120 bits = 15 bytes)
    public static int RGB888_24_To_RGB101010_30(byte[] src, int W, int H, ref byte[] dst)
    {
        // Four pixels become 120 bits, fifteen bytes, as 30-bit words r | g<<10 | b<<20 in
        // little-endian order. Each 8-bit component is shifted left by 2, so the two low bits of
        // every 10-bit field are zero.
        int index = 0;
        int j = 0;
        ulong[] p = new ulong[4];

        if ((W % 4) != 0)
            return -130;

        // W must be a multiple of 4 pix
        int lenLine = W * 15 / 4;
        // Line length is W*15/4: W=1920 gives 7200 bytes.
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                ulong d0 = 0;
                ulong d1 = 0;
                for (int k = 0; k < 4; k++)
                {
                    ulong r = (ulong)(src[index++] << 2);
                    ulong g = (ulong)(src[index++] << 2);
                    ulong b = (ulong)(src[index++] << 2);
                    p[k] =  r | (g << 10) | (b << 20);
                }

                // Pixel 2 straddles the two words: its low 4 bits fill d0 bits 60-63, and its
                // remaining 26 bits start d1, followed by pixel 3 at bits 26-55.
                d0 = p[0] | (p[1] << 30) | ((p[2] & 0xf) << 60);
                d1 = (p[2] >> 4) | (p[3] << 26);

                for (int k = 0; k < 8; k++)
                {
                    dst[j++] = (byte)(d0 & 0xff);
                    d0 >>= 8;
                }
                // Only 7 bytes of d1 are written because it carries 26+30 = 56 bits.
                for (int k = 0; k < 7; k++)
                {
                    dst[j++] = (byte)(d1 & 0xff);
                    d1 >>= 8;
                }
            }
        }

        return lenLine;
    }

    // W must be evenly divided by 2 (2 RGB pixels = 1 packet = 72 bits = 9 bytes)
    public static int RGB888_24_To_RGB121212_36(byte[] src, int W, int H, ref byte[] dst)
    {
        // Two pixels become 72 bits, nine bytes, as 36-bit words r | g<<12 | b<<24, with each
        // component shifted left by 4. Returns -130 for odd W.
        int index = 0;
        int j = 0;
        ulong[] p = new ulong[4];

        if ((W % 2) != 0)
            return -130;

        // W must be a multiple of 2 pix
        int lenLine = W * 9 / 2;
        // W*9/2 bytes per line: W=1920 gives 8640.
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                ulong d0 = 0;
                for (int k = 0; k < 2; k++)
                {
                    ulong r = (ulong)(src[index++] << 4);
                    ulong g = (ulong)(src[index++] << 4);
                    ulong b = (ulong)(src[index++] << 4);
                    p[k] = r | (g << 12) | (b << 24);
                }

                // Pixel 0 fills bits 0-35 and the low 28 bits of pixel 1 fill bits 36-63. Bits
                // 28-35 of pixel 1 are left over for the ninth byte.
                d0 = p[0] | ((p[1] & 0xfffffff) << 36);

                for (int k = 0; k < 8; k++)
                {
                    dst[j++] = (byte)(d0 & 0xff);
                    d0 >>= 8;
                }
                dst[j++] = (byte)((p[1] >> 28) & 0xff);       // final byte just high byte of B1
            }
        }

        return lenLine;
    }

    // Many packed formats can be defined in terms of RGB_16, using its generalization to arbitrary r, g, b bits
    public static int RGB888_24_To_RGB_16(byte[] src, int W, int H, 
        byte RMask, byte GMask, byte BMask, byte ROff, byte GOff, byte BOff, ref byte[] dst)
    {
        // Generic 16-bit packer. Red and blue keep their top 5 bits and green its top 6; each is
        // ANDed with its mask, the offset is added, and the word b<<11 | g<<5 | r is stored low
        // byte first. Red ends up in the low bits: pure red 255,0,0 gives r=31, word 0x001F, bytes
        // 1F 00. There is no width constraint; returns 2*W.
        int srcIndex = 0;
        int dstIndex = 0;
        int p;
        byte r, g, b;

        int lenLine = W * 2;

        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = (byte)(((src[srcIndex++] >> 3) & RMask) + ROff);
                g = (byte)(((src[srcIndex++] >> 2) & GMask) + GOff);
                b = (byte)(((src[srcIndex++] >> 3) & BMask) + BOff);
                // A component plus its offset must stay within its field, or the excess spills
                // into the neighbouring field through the OR.
                p = (b << 11) | (g << 5) | r;

                // Little Endian order
                dst[dstIndex++] = (byte)(p & 0xff);             // low byte
                dst[dstIndex++] = (byte)((p >> 8) & 0xff);      // high byte
            }
        }

        return lenLine;
    }

    // Many packed formats can be defined in terms of RGB_16, using its generalization to arbitrary r, g, b bits
    public static int RGB888_24_To_RGB_16_AnnexA(byte[] src, int W, int H, 
        byte RMask, byte GMask, byte BMask, byte ROff, byte GOff, byte BOff, ref byte[] dst)
    {
        // Same masking as RGB888_24_To_RGB_16, but red goes to the top bits and the word is stored
        // high byte first: pure red gives word 0xF800, bytes F8 00.
        int srcIndex = 0;
        int dstIndex = 0;
        int p;
        byte r, g, b;

        int lenLine = W * 2;

        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = (byte)(((src[srcIndex++] >> 3) & RMask) + ROff);
                g = (byte)(((src[srcIndex++] >> 2) & GMask) + GOff);
                b = (byte)(((src[srcIndex++] >> 3) & BMask) + BOff);
                p = (r << 11) | (g << 5) | b;

                // Big Endian order
                dst[dstIndex++] = (byte)((p >> 8) & 0xff);      // high byte
                dst[dstIndex++] = (byte)(p & 0xff);             // low byte
            }
        }

        return lenLine;
    }


    // W must be evenly divided by 4
    public static int RGB888_24_To_RGB101010_30_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        // Big-endian form of the 30-bit packing. Each pixel word is b | g<<10 | r<<20, so red is
        // highest, and pixel 0 becomes the most significant 30 bits of the 120-bit group and is
        // sent first. The first byte out is therefore bits 22-29 of pixel 0, which are the
        // original 8 bits of its red.
        int index = 0;
        int j = 0;
        ulong[] p = new ulong[4];

        if ((W % 4) != 0)
            return -130;

        // W must be a multiple of 4 pix
        int lenLine = W * 15 / 4;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                ulong d0 = 0;
                ulong d1 = 0;
                for (int k = 0; k < 4; k++)
                {
                    ulong r = (ulong)(src[index++] << 2);
                    ulong g = (ulong)(src[index++] << 2);
                    ulong b = (ulong)(src[index++] << 2);
                    p[k] =  b | (g << 10) | (r << 20);
                }

                // d0 holds pixels 3 and 2 and the low 4 bits of pixel 1; d1 holds the rest of
                // pixel 1, with all of pixel 0 in bits 26-55.
                d0 = p[3] | (p[2] << 30) | ((p[1] & 0xf) << 60);
                d1 = (p[1] >> 4) | (p[0] << 26);

                // d1 goes out first, from bit 48 down to bit 0 (seven bytes), then d0 from bit 56
                // down (eight bytes).
                int dc = 48;
                for (int k = 0; k < 7; k++)
                {
                    dst[j++] = (byte)( d1 >> dc );
                    dc -= 8;
                }
                dc = 56;
                for (int k = 0; k < 8; k++)
                {
                    dst[j++] = (byte)( d0 >> dc );
                    dc -= 8;
                }
            }
        }

        return lenLine;
    }

    // W must be evenly divided by 2 (2 RGB pixels = 1 packet = 72 bits = 9 bytes)
    public static int RGB888_24_To_RGB121212_36_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        // Big-endian 36-bit packing with red highest in each pixel word; pixel 0 leads the 72-bit
        // group.
        int index = 0;
        int j = 0;
        ulong[] p = new ulong[4];

        if ((W % 2) != 0)
            return -130;

        // W must be a multiple of 2 pix
        int lenLine = W * 9 / 2;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                ulong d0 = 0;
                for (int k = 0; k < 2; k++)
                {
                    ulong r = (ulong)(src[index++] << 4);
                    ulong g = (ulong)(src[index++] << 4);
                    ulong b = (ulong)(src[index++] << 4);
                    p[k] = b | (g << 12) | (r << 24);
                }

                // d0 takes pixel 1 whole, with the low 28 bits of pixel 0 above it. Pixel 0's top
                // 8 bits, which are its original red byte, are written before d0.
                d0 = p[1] | ((p[0] & 0xfffffff) << 36);

                dst[j++] = (byte)((p[0] >> 28) & 0xff);       // first byte just high byte of R0
                // d0 is emitted most significant byte first.
                int dc = 56;
                for (int k = 0; k < 8; k++)
                {
                    dst[j++] = (byte)( d0 >> dc );
                    dc -= 8;
                }
            }
        }

        return lenLine;
    }


    /// <summary>
    /// 5-6-5 with no offsets, red in the low 5 bits.
    /// </summary>
    public static int RGB888_24_To_RGB565_16(byte[] src, int W, int H, ref byte[] dst)
    {
        return RGB888_24_To_RGB_16(src, W, H, 0x1F, 0x3F, 0x1F, 0, 0, 0, ref dst);
    }

    /// <summary>
    /// Annex A form: red in the high 5 bits, word stored high byte first.
    /// </summary>
    public static int RGB888_24_To_RGB565_16_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        return RGB888_24_To_RGB_16_AnnexA(src, W, H, 0x1F, 0x3F, 0x1F, 0, 0, 0, ref dst);
    }

    /// <summary>
    /// Green mask 0x3E drops green's lowest bit, leaving 5 significant green bits in the 6-bit
    /// field.
    /// </summary>
    public static int RGB888_24_To_RGB555_16(byte[] src, int W, int H, ref byte[] dst)
    {
        return RGB888_24_To_RGB_16(src, W, H, 0x1F, 0x3E, 0x1F, 0, 0, 0, ref dst);
    }

    // Offsets are added to each component after masking
    public static int RGB888_24_To_RGB444_16(byte[] src, int W, int H, ref byte[] dst)
    {
        // Masks keep four significant bits per component, and the offsets set the dropped low bits
        // to a fixed pattern. Red or blue 0 becomes field value 1 and 255 becomes 30+1 = 31; green
        // 0 becomes 2 and 255 becomes 60+2 = 62.
        return RGB888_24_To_RGB_16(src, W, H, 0x1E, 0x3C, 0x1E, 1, 2, 1, ref dst);
    }

    // Split RGB888 into full resolution Y, U and V planes
    public static int RGB888_24_To_YUVPlane_8(byte[] src, int W, int H, ref byte[] dstY, ref byte[] dstU, ref byte[] dstV)
    {
        // Computes studio-range Y, Cb, Cr for every pixel with BT.601 coefficients scaled for
        // 8-bit input. Each sum is truncated to int, shifted right by 8 (divided by 256), offset
        // by 16 for Y or 128 for U and V, then clamped to 0-255. White gives 219*255 = 55845, >>8
        // = 218, so Y = 234; black gives Y = 16; any grey gives U = V = 128. Each plane is W*H
        // bytes, one sample per pixel.
        int srcIndex = 0;
        int dstIndex = 0;
        byte r, g, b;
        int y, u, v;

        dstY = new byte[W * H];
        dstU = new byte[W * H];
        dstV = new byte[W * H];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = src[srcIndex++];
                g = src[srcIndex++];
                b = src[srcIndex++];
                y = ((int)(65.481 * r + 128.553 * g + 24.966 * b) >> 8) + 16;
                if (y < 0) y = 0;
                if( y > 0xff) y = 0xff;
                // The cast truncates toward zero, but >> on a negative int floors: pure red gives
                // -37.797*255 = -9638.2, cast to -9638, >>8 = -38, so U = 90.
                u = ((int)(-37.797 * r - 74.203 * g + 112.0 * b) >> 8) + 128;
                if (u < 0) u = 0;
                if (u > 0xff) u = 0xff;
                v = ((int)(112 * r - 93.786 * g - 18.214 * b) >> 8) + 128;
                if (v < 0) v = 0;
                if (v > 0xff) v = 0xff;
                dstY[dstIndex] = (byte)y;
                dstU[dstIndex] = (byte)u;
                dstV[dstIndex++] = (byte)v;
            }
        }

        return 0;
    }

    // Split RGB888 into full resolution 10 bit Y, U and V planes
    public static int RGB888_24_To_YUVPlane_10(byte[] src, int W, int H, ref ushort[] dstY, ref ushort[] dstU, ref ushort[] dstV)
    {
        // Same sums as the 8-bit version, divided by 64 instead of 256, so results are four times
        // larger; the offsets become 64 and 512 with a 1023 ceiling. White gives 55845>>6 = 872,
        // so Y = 936.
        int srcIndex = 0;
        int dstIndex = 0;
        byte r, g, b;
        int y, u, v;

        dstY = new ushort[W * H];
        dstU = new ushort[W * H];
        dstV = new ushort[W * H];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = src[srcIndex++];
                g = src[srcIndex++];
                b = src[srcIndex++];
                y = ((int)(65.481 * r + 128.553 * g + 24.966 * b) >> 6) + 64;
                if (y < 0) y = 0;
                if (y > 1023) y = 1023;
                u = ((int)(-37.797 * r - 74.203 * g + 112.0 * b) >> 6) + 512;
                if (u < 0) u = 0;
                if (u > 1023) u = 1023;
                v = ((int)(112 * r - 93.786 * g - 18.214 * b) >> 6) + 512;
                if (v < 0) v = 0;
                if (v > 1023) v = 1023;
                dstY[dstIndex] = (ushort)y;
                dstU[dstIndex] = (ushort)u;
                dstV[dstIndex++] = (ushort)v;
            }
        }

        return 0;
    }

    // Split RGB888 into full resolution 12 bit Y, U and V planes
    public static int RGB888_24_To_YUVPlane_12(byte[] src, int W, int H, ref ushort[] dstY, ref ushort[] dstU, ref ushort[] dstV)
    {
        // 12-bit scale: divide by 16, offsets 256 and 2048, clamp at 4095. White gives 55845>>4 =
        // 3490, so Y = 3746.
        int srcIndex = 0;
        int dstIndex = 0;
        byte r, g, b;
        int y, u, v;

        dstY = new ushort[W * H];
        dstU = new ushort[W * H];
        dstV = new ushort[W * H];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                r = src[srcIndex++];
                g = src[srcIndex++];
                b = src[srcIndex++];
                y = ((int)(65.481 * r + 128.553 * g + 24.966 * b) >> 4) + 256;
                if (y < 0) y = 0;
                if (y > 4095) y = 4095;
                u = ((int)(-37.797 * r - 74.203 * g + 112.0 * b) >> 4) + 2048;
                if (u < 0) u = 0;
                if (u > 4095) u = 4095;
                v = ((int)(112 * r - 93.786 * g - 18.214 * b) >> 4) + 2048;
                if (v < 0) v = 0;
                if (v > 4095) v = 4095;
                dstY[dstIndex] = (ushort)y;
                dstU[dstIndex] = (ushort)u;
                dstV[dstIndex++] = (ushort)v;
            }
        }

        return 0;
    }

    // W and H must be evenly divided by 2
    public static int YUVPlane_8_To_420(byte[] src, int W, int H, bool shiftChroma, ref byte[] dst)
    {
        // Reduces a full-size W*H chroma plane to (W/2)*(H/2) samples, one per 2x2 block, scanned
        // left to right and top to bottom. Returns -130 if W or H is odd.
        int s = 0;
        int d = 0;
        byte u;

        if ((H % 2) != 0 || (W % 2) != 0)
            return -130;

        dst = new byte[(W * H) / 4];

        for (int iy = 0; iy < H; iy += 2)
        {
            for (int ix = 0; ix < W; ix += 2)
            {
                // shiftChroma averages only the left column of the block, so the sample sits on
                // the left pixel site; otherwise all four values are averaged. Both round half up:
                // a block of 10,20 over 30,40 gives (10+30+1)/2 = 20 or (100+2)/4 = 25.
                if (shiftChroma)
                {
                    u = (byte)((src[s] + src[s + W] + 1) / 2);
                }
                else
                {
                    u = (byte)((src[s] + src[s + 1] + src[s + W] + src[s + W + 1] + 2) / 4);
                }
                dst[d++] = u;
                // s steps two columns across the upper line of the pair.
                s += 2;
            }
            // After a row of blocks s has crossed one full line; adding W skips the lower line to
            // reach the next pair.
            s += W;
        }

        return 0;
    }

    // W and H must be evenly divided by 2
    public static int YUVPlane_10_To_420(ushort[] src, int W, int H, bool shiftChroma, ref ushort[] dst)
    {
        // The 16-bit twin of YUVPlane_8_To_420, with the same block order, rounding and
        // shiftChroma choice.
        int s = 0;
        int d = 0;
        ushort u;

        if ((H % 2) != 0 || (W % 2) != 0)
            return -130;

        dst = new ushort[(W * H) / 4];

        for (int iy = 0; iy < H; iy += 2)
        {
            for (int ix = 0; ix < W; ix += 2)
            {
                if (shiftChroma)
                {
                    u = (ushort)((src[s] + src[s + W] + 1) / 2);
                }
                else
                {
                    u = (ushort)((src[s] + src[s + 1] + src[s + W] + src[s + W + 1] + 2) / 4);
                }
                dst[d++] = u;
                s += 2;
            }
            s += W;
        }

        return 0;
    }

    // W and H must be evenly divided by 2
    public static int RGB888_24_To_YUV420_8(byte[] src, int W, int H, bool shiftChroma, ref byte[] dst)
    {
        // Builds the line-alternating 4:2:0 layout. Even lines hold only W luma bytes; odd lines
        // interleave chroma with luma as U Y V Y ..., 2W bytes, so two lines take 3W bytes and the
        // frame W*H*3/2. W=4, H=2 gives Y0 Y1 Y2 Y3, then U0 Y4 V0 Y5 U1 Y6 V1 Y7.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        byte[] srcY = null;
        byte[] srcU = null;
        byte[] srcV = null;
        byte[] interpU = null;
        byte[] interpV = null;

        if ((H % 2) != 0 || (W % 2) != 0)
            return -130;

        // The return value is the length of an even line, W; odd lines are twice that, which is
        // why MaxBytesPerPixel reports 2.0 for this format.
        int newW = W;
        dst = new byte[W * H * 3 / 2];

        ret = RGB888_24_To_YUVPlane_8(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        // U and V are each reduced to W*H/4 samples. Each of the H/2 odd output lines consumes W/2
        // from each plane, which uses them up exactly.
        ret = YUVPlane_8_To_420(srcU, W, H, shiftChroma, ref interpU);
        if (ret < 0) return ret;
        ret = YUVPlane_8_To_420(srcV, W, H, shiftChroma, ref interpV);
        if (ret < 0) return ret;

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                if ((iy % 2) == 0)
                {
                    dst[d++] = srcY[s1++];
                }
                else
                {
                    if ((ix % 2) == 0)
                    {
                        dst[d++] = interpU[s2++];
                    }
                    else
                    {
                        dst[d++] = interpV[s3++];
                    }
                    dst[d++] = srcY[s1++];
                }
            }
        }

        return newW;
    }

    // H must be evenly divided by 2, W by 4
    public static int RGB888_24_To_YUV420_10(byte[] src, int W, int H, bool shiftChroma, ref byte[] dst)
    {
        // 10-bit version of the same layout. Every sample is written as its top 8 bits and the
        // dropped 2-bit remainders are collected into an extra byte. Even lines emit one such byte
        // after every 4 luma values (5 bytes per 4 pixels); odd lines emit one after each U Y V Y
        // group (5 bytes per 2 pixels). W must be a multiple of 4 and H even, or -130 is returned.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        ushort[] srcY = null;
        ushort[] srcU = null;
        ushort[] srcV = null;
        ushort[] interpU = null;
        ushort[] interpV = null;

        if ((H % 2) != 0 || (W % 4) != 0)
            return -130;

        // The returned length is the even line, W*5/4; the odd line is W*5/2, giving W*15/4 per
        // line pair and W*H*15/8 in all. W=8 gives lines of 10 and 20 bytes.
        int newW = W * 5 / 4;
        dst = new byte[W * H * 15 / 8];

        ret = RGB888_24_To_YUVPlane_10(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        ret = YUVPlane_10_To_420(srcU, W, H, shiftChroma, ref interpU);
        if (ret < 0) return ret;
        ret = YUVPlane_10_To_420(srcV, W, H, shiftChroma, ref interpV);
        if (ret < 0) return ret;

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                if ((iy % 2) == 0)
                {
                    dst[d++] = (byte)(srcY[s1++] >> 2);

                    // (ix & 3) == 3 marks the fourth luma of a group. The extra byte takes the low
                    // bits of the last four Y samples, the earliest in bits 0-1.
                    if ((ix & 3) == 3)
                    {
                        int i = ((srcY[s1 - 4] & 3) << 0) | ((srcY[s1 - 3] & 3) << 2) | ((srcY[s1 - 2] & 3) << 4) | ((srcY[s1 - 1] & 3) << 6);
                        dst[d++] = (byte)i;
                    }
                }
                else
                {
                    if ((ix % 2) == 0)
                    {
                        dst[d++] = (byte)(interpU[s2++] >> 2);
                    }
                    else
                    {
                        dst[d++] = (byte)(interpV[s3++] >> 2);
                    }
                    dst[d++] = (byte)(srcY[s1++] >> 2);

                    if ((ix % 2) == 1)
                    {
                        // After V and the second Y, the pair's low bits are packed as U, even Y,
                        // V, odd Y, two bits each from bit 0 upward.
                        int i = ((interpU[s2 - 1] & 3) << 0) | ((srcY[s1 - 2] & 3) << 2) | ((interpV[s3 - 1] & 3) << 4) | ((srcY[s1 - 1] & 3) << 6);
                        dst[d++] = (byte)i;
                    }
                }
            }
        }

        return newW;
    }

    // W and H must be evenly divided by 2
    public static int RGB888_24_To_YUV420L_8(byte[] src, int W, int H, ref byte[] dst)
    {
        // Every line has W*3/2 bytes, made of groups of one chroma byte and two luma bytes; the
        // chroma is U on even lines and V on odd lines. Chroma is always averaged over full 2x2
        // blocks here.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        byte[] srcY = null;
        byte[] srcU = null;
        byte[] srcV = null;
        byte[] interpU = null;
        byte[] interpV = null;

        if ((H % 2) != 0 || (W % 2) != 0)
            return -130;

        int newW = W * 3 / 2;
        dst = new byte[H * newW];
        
        ret = RGB888_24_To_YUVPlane_8(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        ret = YUVPlane_8_To_420(srcU, W, H, false, ref interpU);     // don't shift chroma for YUV420L
        if (ret < 0) return ret;
        ret = YUVPlane_8_To_420(srcV, W, H, false, ref interpV);    // don't shift chroma for YUV420L
        if (ret < 0) return ret;


        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix += 2)
            {
                if ((iy % 2) == 0)
                {
                    // The chroma byte for the block covering these two columns leads the luma
                    // pair; the matching V for the same block appears on the next line.
                    dst[d++] = interpU[s2++];
                    dst[d++] = srcY[s1++];
                    dst[d++] = srcY[s1++];
                }
                else
                {
                    dst[d++] = interpV[s3++];
                    dst[d++] = srcY[s1++];
                    dst[d++] = srcY[s1++];
                }
            }
        }

        return newW;
    }

    // W must be evenly divided by 2
    public static int RGB888_24_To_YUV422_8(byte[] src, int W, int H, ref byte[] dst)
    {
        // Packs each horizontal pixel pair as U Y0 V Y1, 2W bytes per line. U and V are taken from
        // the left pixel of the pair; the right pixel's chroma is skipped, not averaged. Odd
        // height is refused as well as odd width, through ERR.RErr with code -130.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        byte[] srcY = null;
        byte[] srcU = null;
        byte[] srcV = null;

        if ((H % 2) != 0 || (W % 2) != 0)
            return ERR.RErr(-130, "Height and width must be even to convert to YUV422");

        int newW = W * 2;
        dst = new byte[H * newW];

        ret = RGB888_24_To_YUVPlane_8(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W ; ix += 2)
            {
                dst[d++] = srcU[s2++];
                dst[d++] = srcY[s1++];
                dst[d++] = srcV[s3++];
                dst[d++] = srcY[s1++];

                // Steps past the right pixel's U and V.
                s2++;
                s3++;
            }
        }

        return newW;
    }

    // W must be evenly divided by 2
    public static int RGB888_24_To_YUV422_10(byte[] src, int W, int H, ref byte[] dst)
    {
        // Each pair becomes five bytes: the top 8 bits of U, Y0, V and Y1, then a byte with their
        // low 2-bit remainders from bit 0 upward. The line length is W*5/2, so W=1920 gives 4800.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        ushort[] srcY = null;
        ushort[] srcU = null;
        ushort[] srcV = null;

        if ((H % 2) != 0 || (W % 2) != 0)
            return ERR.RErr(-130, "Height and width must be even to convert to YUV422");

        int newW = (W * 5) / 2;
        dst = new byte[H * newW];

        ret = RGB888_24_To_YUVPlane_10(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W ; ix += 2)
            {
                dst[d++] = (byte)(srcU[s2++] >> 2);
                dst[d++] = (byte)(srcY[s1++] >> 2);
                dst[d++] = (byte)(srcV[s3++] >> 2);
                dst[d++] = (byte)(srcY[s1++] >> 2);

                int i = ((srcU[s2 - 1] & 3) << 0) | ((srcY[s1 - 2] & 3) << 2) | ((srcV[s3 - 1] & 3) << 4) | ((srcY[s1 - 1] & 3) << 6);
                dst[d++] = (byte)i;

                s2++;
                s3++;
            }
        }

        return newW;
    }

    // W must be evenly divided by 2
    public static int RGB888_24_To_YUV422_12(byte[] src, int W, int H, bool maskTo10Bits, ref byte[] dst)
    {
        // Each pair becomes six bytes: two little-endian 24-bit words, each holding two 12-bit
        // samples, U with Y0 and then V with Y1. U = 0x800 and Y0 = 0x3A2 give the bytes 00 28 3A.
        int ret;
        int s1 = 0;
        int s2 = 0;
        int s3 = 0;
        int d = 0;
        ushort[] srcY = null;
        ushort[] srcU = null;
        ushort[] srcV = null;

        if ((H % 2) != 0 || (W % 2) != 0)
            return ERR.RErr(-130, "Height and width must be even to convert to YUV422");

        int newW = W * 3;
        dst = new byte[H * newW];

        ret = RGB888_24_To_YUVPlane_12(src, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        // A true maskTo10Bits clears the two low bits (0xffc), while false keeps all 12 bits
        // (0xfff).
        ushort m = maskTo10Bits ? (ushort)0xffc : (ushort)0xfff;
        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix += 2)
            {
                ushort u0 = (ushort)(srcU[s2++] & m);
                ushort y0 = (ushort)(srcY[s1++] & m);
                ushort v0 = (ushort)(srcV[s3++] & m);
                ushort y1 = (ushort)(srcY[s1++] & m);

                dst[d++] = (byte)(u0 & 0xff);
                dst[d++] = (byte)(((u0 >> 8) & 0x0f) | ((y0 << 4) & 0xf0));
                dst[d++] = (byte)((y0 >> 4) & 0xff);
                dst[d++] = (byte)(v0 & 0xff);
                dst[d++] = (byte)(((v0 >> 8) & 0x0f) | ((y1 << 4) & 0xf0));
                dst[d++] = (byte)((y1 >> 4) & 0xff);

                s2++;
                s3++;
            }
        }

        return newW;
    }

    // Simulate a Bayer sensor: each pixel keeps one color component, smoothed with its neighbours
    public static int RGB888_24_To_Bayer8(byte[] src, int W, int H, int bayerType, ref byte[] dstBayer8)
    {
        // Simulates a color filter sensor: each output byte is one component of the RGB888 pixel,
        // chosen by the Bayer layout and smoothed with a small kernel. Green sites weight the
        // center 4 and the four edge neighbours 2 each (total 12); red and blue sites add the four
        // diagonals at weight 1 (total 16). A flat field of 100 stays 100: (400+800)/12 or
        // (400+800+400)/16.
        int index = 0;
        int dstIndex = 0;
        int to = 0;
        int bo = 0;
        bool dgEven = false;    // red pixels on this line
        bool rowEven = false;   // green pixels on even columns of this line

        dstBayer8 = new byte[W * H];

        for (int iy = 0; iy < H; iy++)
        {
            // to and bo are byte offsets to the same column one line up and one line down. On the
            // first and last line they are 0, so the center sample stands in for the missing
            // neighbour.
            to = 3 * W * (iy == 0 ? 0 : -1);
            bo = 3 * W * (iy == (H - 1) ? 0 : 1);

            // Sets the two flags for this line. A bayerType outside the four layouts matches no
            // branch, so both flags keep their starting false, and every line is laid out as blue
            // on even columns and green on odd ones.
            if (bayerType == FrameConvert.BAYER_GRBG)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_RGGB)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = !dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_BGGR)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_GBRG)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = !dgEven;
            }

            for (int ix = 0; ix < W; ix++)
            {
                // isGreen marks a green site: green falls on even columns when rowEven is set and on
                // odd columns otherwise.
                bool isGreen = (((ix % 2) == 0) && rowEven) || (((ix % 2) != 0) && !rowEven);
                bool isRed = !isGreen && dgEven;
                bool isBlue = !isGreen && !isRed;

                // pick the component this pixel keeps
                int c = index;
                // c indexes the kept component inside the source pixel: +0 red, +1 green, +2 blue.
                // The neighbour offsets below are added to c, so they read the same component.
                if (isGreen)
                    c++;
                else if (isBlue)
                    c += 2;

                int lo = (ix == 0 ? 0 : -3);
                int ro = (ix == (W - 1) ? 0 : 3);

                int I = 4 * src[c];
                I += 2 * (src[c + to] + src[c + lo] + src[c + ro] + src[c + bo]);
                if (!isGreen)
                {
                    // red & blue also take the diagonal neighbours
                    I += src[c + to + lo] + src[c + to + ro] + src[c + bo + lo] + src[c + bo + ro];
                    dstBayer8[dstIndex++] = (byte)(I / 16);                 // 16 = total weight
                }
                else
                {
                    dstBayer8[dstIndex++] = (byte)(I / 12);                 // 12 = total weight
                }

                index += 3;
            }
        }

        return 0;
    }

    // Same as RGB888_24_To_Bayer8, scaled to 16 bits per pixel
    public static int RGB888_24_To_Bayer16(byte[] src, int W, int H, int bayerType, ref ushort[] dstBayer16)
    {
        // Same sampling and kernel as RGB888_24_To_Bayer8, scaled by 256 before the divide, so a
        // flat 255 becomes 65280 rather than 65535.
        int index = 0;
        int dstIndex = 0;
        int to = 0;
        int bo = 0;
        bool dgEven = false;    // red pixels on this line
        bool rowEven = false;   // green pixels on even columns of this line

        dstBayer16 = new ushort[W * H];

        for (int iy = 0; iy < H; iy++)
        {
            to = 3 * W * (iy == 0 ? 0 : -1);
            bo = 3 * W * (iy == (H - 1) ? 0 : 1);

            if (bayerType == FrameConvert.BAYER_GRBG)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_RGGB)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = !dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_BGGR)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_GBRG)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = !dgEven;
            }

            for (int ix = 0; ix < W; ix++)
            {
                bool isGreen = (((ix % 2) == 0) && rowEven) || (((ix % 2) != 0) && !rowEven);
                bool isRed = !isGreen && dgEven;
                bool isBlue = !isGreen && !isRed;

                // pick the component this pixel keeps
                int c = index;
                if (isGreen)
                    c++;
                else if (isBlue)
                    c += 2;

                int lo = (ix == 0 ? 0 : -3);
                int ro = (ix == (W - 1) ? 0 : 3);

                int I = 4 * src[c];
                I += 2 * (src[c + to] + src[c + lo] + src[c + ro] + src[c + bo]);
                if (!isGreen)
                {
                    // red & blue also take the diagonal neighbours
                    I += src[c + to + lo] + src[c + to + ro] + src[c + bo + lo] + src[c + bo + ro];
                    dstBayer16[dstIndex++] = (ushort)((256 * I) / 16);      // 16 = total weight
                }
                else
                {
                    dstBayer16[dstIndex++] = (ushort)((256 * I) / 12);      // 12 = total weight
                }

                index += 3;
            }
        }

        return 0;
    }

    // next routines take 8 bit values (MSB aligned) and pack them into raw formats
    public static int byte_To_Raw6(byte[] src, int W, int H, ref byte[] dst)
    {
        // Packs four 8-bit samples into three bytes by keeping the top 6 bits of each, pixel k at
        // bits 6k to 6k+5, bytes written least significant first. W must be a multiple of 4.
        // Returns the line length 3W/4, for example 480 for W=640.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 4) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 4 to convert to Raw6");

        int newW = (W * 3) / 4;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4 ; ix++)
            {
                b = 0;
                for( int k = 0; k < 4; k++ )
                    b = b | ((src[index++] >> 2) << (6 * k));

                dst[dstIndex++] = (byte)(b & 0xff);
                dst[dstIndex++] = (byte)((b >> 8) & 0xff);
                dst[dstIndex++] = (byte)((b >> 16) & 0xff);
            }
        }

        return newW;
    }

    public static int byte_To_Raw7(byte[] src, int W, int H, ref byte[] dst)
    {
        // Eight samples become seven bytes. Each keeps its top 7 bits, pixel k at bit 7k, and the
        // 56-bit word is written low byte first. W must be a multiple of 8; the line length is
        // 7W/8.
        int index = 0;
        int dstIndex = 0;
        ulong b;

        if ((W % 8) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 8 to convert to Raw7");

        int newW = (W * 7) / 8;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 8; ix++)
            {
                b = 0;
                for (int k = 0; k < 8; k++)
                    b = b | (((ulong)(src[index++] >> 1) & 0x7f) << (7 * k));

                for (int k = 0; k < 7; k++)
                {
                    dst[dstIndex++] = (byte)((b >> (8 * k)) & 0xff);
                }
            }
        }

        return newW;
    }

    public static int byte_To_Raw10(byte[] src, int W, int H, ref byte[] dst)
    {
        // Writes four 8-bit samples as the high bytes of a RAW10 group, followed by a fifth byte
        // of zero for the missing low bits; 5W/4 bytes per line.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 4) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 4 to convert to Raw10");

        int newW = (W * 5) / 4;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                b = 0;
                dst[dstIndex++] = (byte)b;
            }

        }

        return newW;
    }

    public static int byte_To_Raw12(byte[] src, int W, int H, ref byte[] dst)
    {
        // Two samples, then one zero byte for their low 4-bit halves; 3W/2 bytes per line, W even.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 2) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 2 to convert to Raw12");

        int newW = (W * 3) / 2;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                b = 0;
                dst[dstIndex++] = (byte)b;
            }
        }

        return newW;
    }

    public static int byte_To_Raw14(byte[] src, int W, int H, ref byte[] dst)
    {
        // Four samples, then three zero bytes for their 6-bit remainders; 7W/4 bytes per line.
        int index = 0;
        int dstIndex = 0;

        if ((W % 4) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 4 to convert to Raw14");

        int newW = (W * 7) / 4;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = 0;                        // 56 bits
                dst[dstIndex++] = 0;
                dst[dstIndex++] = 0;
            }
        }

        return newW;
    }

    public static int byte_To_Raw16(byte[] src, int W, int H, ref byte[] dst)
    {
        // Each sample is followed by a zero byte, 2W bytes per line, with no width constraint.
        // ExtractBayerToRGB888 reads the first byte of each pair for 16-bit data and skips the
        // second.
        int index = 0;
        int dstIndex = 0;

        int newW = W * 2;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = 0;                        // 8 bits
            }
        }

        return newW;
    }

    public static int byte_To_Raw20(byte[] src, int W, int H, ref byte[] dst)
    {
        // Each pair of samples becomes five bytes: sample, zero, sample, zero, then a zero padding
        // byte. ExtractBayerToRGB888 reads the same pattern back for 20-bit data. 5W/2 bytes per
        // line.
        int index = 0;
        int dstIndex = 0;

        if ((W % 2) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 2 to convert to Raw20");

        int newW = W * 5 / 2;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                // first pixel
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = 0;

                // second pixel
                dst[dstIndex++] = src[index++];
                dst[dstIndex++] = 0;

                // padded bits
                dst[dstIndex++] = 0;
            }
        }

        return newW;
    }

    // The next few routines pack 16 bit samples into raw data

    public static int UInt16_To_Raw10(ushort[] src, int W, int H, ref byte[] dst)
    {
        // Packs 10-bit samples held in ushort. Bytes 1-4 are each sample shifted right by 2, and
        // byte 5 holds the four 2-bit remainders, sample 0 in bits 0-1. A sample of 0x3FF becomes
        // byte FF and contributes 3 to the fifth byte; bits above bit 9 are cut off by the byte
        // cast.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 4) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 4 to convert to Raw10");

        int newW = (W * 5) / 4;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                dst[dstIndex++] = (byte)(src[index++] >> 2);
                dst[dstIndex++] = (byte)(src[index++] >> 2);
                dst[dstIndex++] = (byte)(src[index++] >> 2);
                dst[dstIndex++] = (byte)(src[index++] >> 2);
                b = (src[index - 4] & 3) | ((src[index - 3] & 3) << 2) | ((src[index - 2] & 3) << 4) | ((src[index - 1] & 3) << 6);
                dst[dstIndex++] = (byte)b;
            }
        }

        return newW;
    }

    public static int UInt16_To_Raw12(ushort[] src, int W, int H, ref byte[] dst)
    {
        // 12-bit samples: two bytes of sample>>4, then one byte with sample 0's low nibble in bits
        // 0-3 and sample 1's in bits 4-7.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 2) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 2 to convert to Raw12");

        int newW = (W * 3) / 2;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                dst[dstIndex++] = (byte)(src[index++] >> 4);
                dst[dstIndex++] = (byte)(src[index++] >> 4);
                b = (src[index - 2] & 15) | ((src[index - 1] & 15) << 4);
                dst[dstIndex++] = (byte)b;
            }
        }

        return newW;
    }

    public static int UInt16_To_Raw14(ushort[] src, int W, int H, ref byte[] dst)
    {
        // 14-bit samples: four bytes of sample>>6, then the four 6-bit remainders packed into 24
        // bits, sample k at bit 6k, written low byte first.
        int index = 0;
        int dstIndex = 0;
        int b;

        if ((W % 4) != 0)
            return ERR.RErr(-130, "Width must be a multiple of 4 to convert to Raw14");

        int newW = W * 7 / 4;
        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                dst[dstIndex++] = (byte)(src[index++] >> 6);
                dst[dstIndex++] = (byte)(src[index++] >> 6);
                dst[dstIndex++] = (byte)(src[index++] >> 6);
                dst[dstIndex++] = (byte)(src[index++] >> 6);
                b = 0;
                for (int k = 0; k < 4; k++)
                    b |= (src[index - 4 + k] & 0x3f) << (6 * k);
                dst[dstIndex++] = (byte)(b & 0xff);
                dst[dstIndex++] = (byte)((b >> 8) & 0xff);
                dst[dstIndex++] = (byte)((b >> 16) & 0xff);
            }
        }

        return newW;
    }

    /*
        Very simple conversion from RGB888_24 to 6,7,8,10,12,14,16,20 bit raw (gray-scale from Y)
        Sets bitsPerPixel and bytesPerLine of fd
        Returns 0 on success
    */
    public static int RGB888_To_Raw( FrameData fd, byte[] pixels, int W, int H, int bitsPerPix)
    {
        // Derives luma with RGB888_24_To_YUVPlane_8, discards U and V, and packs Y at the
        // requested depth through the byte_To_ helper, which replaces fd.pixels via ref. The
        // helper's positive return is the line length stored in bytesPerLine. Depths other than 6,
        // 7, 8, 10, 12, 14, 16 and 20 return -1 with fd left as it was.
        int ret;
        byte[] yData = null;
        byte[] uData = null;
        byte[] vData = null;

        ret = RGB888_24_To_YUVPlane_8(pixels, W, H, ref yData, ref uData, ref vData);
        if (ret < 0) return ret;

        switch (bitsPerPix)
        {
            case 6:
                ret = byte_To_Raw6(yData, W, H, ref fd.pixels);
                break;

            case 7:
                ret = byte_To_Raw7(yData, W, H, ref fd.pixels);
                break;

            // 8-bit data needs no packing: the Y plane itself becomes the frame buffer, W bytes
            // per line.
            case 8:
                fd.pixels = yData;
                ret = W;
                break;

            case 10:
                ret = byte_To_Raw10(yData, W, H, ref fd.pixels);
                break;

            case 12:
                ret = byte_To_Raw12(yData, W, H, ref fd.pixels);
                break;

            case 14:
                ret = byte_To_Raw14(yData, W, H, ref fd.pixels);
                break;

            case 16:
                ret = byte_To_Raw16(yData, W, H, ref fd.pixels);
                break;

            case 20:
                ret = byte_To_Raw20(yData, W, H, ref fd.pixels);
                break;

            default:
                return -1;
        }
        // On a width error the helper has returned before assigning dst, so fd.pixels and the size
        // fields stay unchanged.
        if (ret < 0) return ret;

        fd.bitsPerPixel = bitsPerPix;
        fd.bytesPerLine = ret;

        return 0;   // success
    }

    /*
        Very simple conversion from RGB888_24 to 6,7,8,10,12,14,16,20 bit raw Bayer data
        Sets bitsPerPixel and bytesPerLine of fd
        Returns 0 on success
    */
    public static int RGB888_to_RawBayer(FrameData fd, byte[] pixels, int W, int H, int bitsPerPix)
    {
        // Same packing path as RGB888_To_Raw, but the 8-bit samples come from RGB888_24_To_Bayer8
        // using fd.bayerType, one filtered color component per pixel.
        int ret;
        byte[] yData = null;

        ret = RGB888_24_To_Bayer8(pixels, W, H, fd.bayerType, ref yData);
        if (ret < 0) return ret;

        switch (bitsPerPix)
        {
            case 6:
                ret = byte_To_Raw6(yData, W, H, ref fd.pixels);
                break;

            case 7:
                ret = byte_To_Raw7(yData, W, H, ref fd.pixels);
                break;

            case 8:
                fd.pixels = yData;
                ret = W;
                break;

            case 10:
                ret = byte_To_Raw10(yData, W, H, ref fd.pixels);
                break;

            case 12:
                ret = byte_To_Raw12(yData, W, H, ref fd.pixels);
                break;

            case 14:
                ret = byte_To_Raw14(yData, W, H, ref fd.pixels);
                break;

            case 16:
                ret = byte_To_Raw16(yData, W, H, ref fd.pixels);
                break;

            case 20:
                ret = byte_To_Raw20(yData, W, H, ref fd.pixels);
                break;

            default:
                return -1;
        }
        if (ret < 0) return ret;

        fd.bitsPerPixel = bitsPerPix;
        fd.bytesPerLine = ret;

        return 0;   // success
    }

    // Interpolation of UV from 4:2:0 or 4:2:2 to full resolution
    public static int InterpolateUV(byte[] srcUV, int fmt, int dstW, int dstH, ref byte[] dstUV)
    {
        // Expands a subsampled chroma plane to one value per pixel. For 4:2:0 codes the source is
        // (dstW/2)*(dstH/2) and each output is a weighted mix of a 2x2 neighbourhood; for other
        // codes the source is (dstW/2)*dstH and values are spread along each line. dstUV is sized
        // at 4 or 2 times srcUV.Length.
        bool m420 = (fmt == FrameConvert.YUV420_8 || fmt == FrameConvert.YUV420_10 ||
            fmt == FrameConvert.YUV420L_8 ||
            fmt == FrameConvert.YUV420S_8 || fmt == FrameConvert.YUV420S_10);
        bool mSelCentered = (fmt == FrameConvert.YUV420S_8 || fmt == FrameConvert.YUV420S_10);

        int dstLen = (m420 ? 4 : 2) * srcUV.Length;
        dstUV = new byte[dstLen];
        int srcW = dstW / 2;
        int srcH = dstH / (m420 ? 2 : 1);
        int srcI = 0;
        int dstI = 0;

        if (m420)
        {
            // For 420 UV values are written at all pixel locations,
            // weighted from the 4 nearest source samples

            for (int y = 0; y < dstH; y++)
            {
                // Start by replicating top/left values
                int srcRow0 = (y - 1) / 2;
                int srcRow1 = srcRow0 + 1;
                if (y == 0)
                {
                    srcRow0 = 0;
                    srcRow1 = 0;
                }
                // Past the last source line both rows clamp to it, so the bottom output line
                // repeats it; columns follow the same rules below.
                if (srcRow1 >= srcH)
                {
                    srcRow0 = (srcH - 1);
                    srcRow1 = (srcH - 1);
                }

                for (int x = 0; x < dstW; x++)
                {
                    int srcCol0 = (x - 1) / 2;
                    int srcCol1 = srcCol0 + 1;
                    if (x == 0)
                    {
                        srcCol0 = 0;
                        srcCol1 = 0;
                    }
                    if (srcCol1 >= srcW)
                    {
                        srcCol0 = (srcW - 1);
                        srcCol1 = (srcW - 1);
                    }

                    // _10 is the right-hand sample of the upper source line and _01 the left-hand
                    // sample of the lower one.
                    byte _00 = srcUV[srcRow0 * srcW + srcCol0];
                    byte _10 = srcUV[srcRow0 * srcW + srcCol1];
                    byte _01 = srcUV[srcRow1 * srcW + srcCol0];
                    byte _11 = srcUV[srcRow1 * srcW + srcCol1];

                    // The S formats use weights summing to 4 or 8, and in the even-column cases
                    // only the right-hand source column contributes.
                    if (mSelCentered)
                    {
                        if ((y % 2) == 0 && (x % 2) == 0)
                        {
                            dstUV[dstI++] = (byte)((_10 + _11 * 3) / 4);
                        }
                        else if ((y % 2) == 0 && (x % 2) != 0)
                        {
                            dstUV[dstI++] = (byte)((_00 + _10 + _11 * 3 + _01 * 3) / 8);
                        }
                        else if ((y % 2) != 0 && (x % 2) == 0)
                        {
                            dstUV[dstI++] = (byte)((_10 * 3 + _11) / 4);
                        }
                        else
                        {
                            dstUV[dstI++] = (byte)((_00 * 3 + _10 * 3 + _11 + _01) / 8);
                        }
                    }
                    else
                    {
                        // Other 4:2:0 codes use 9:3:3:1 bilinear weights over 16, with the weight
                        // 9 on a corner that changes with line and column parity: even line and
                        // even column favour _11, odd line and odd column favour _00. At the
                        // top-left corner all four samples are srcUV[0], so the result equals it.
                        if ((y % 2) == 0 && (x % 2) == 0)
                        {
                            dstUV[dstI++] = (byte)((_00 + _10 * 3 + _01 * 3 + _11 * 9) / 16);
                        }
                        else if ((y % 2) == 0 && (x % 2) != 0)
                        {
                            dstUV[dstI++] = (byte)((_00 * 3 + _10 + _01 * 9 + _11 * 3) / 16);
                        }
                        else if ((y % 2) != 0 && (x % 2) == 0)
                        {
                            dstUV[dstI++] = (byte)((_00 * 3 + _10 * 9 + _01 + _11 * 3) / 16);
                        }
                        else
                        {
                            dstUV[dstI++] = (byte)((_00 * 9 + _10 * 3 + _01 * 3 + _11) / 16);
                        }
                    }
                }
            }
        }
        else
        {
            // Just replicate UV value horizontally

            for (int y = 0; y < dstH; y++)
            {
                // 4:2:2 lines: even columns copy a source sample, odd columns average it with the
                // next one, and the last column copies. Four columns built from samples a and b
                // give a, (a+b)/2, b, b.
                for (int x = 0; x < dstW - 1; x++)
                {
                    if ((x % 2) == 0)
                    {
                        dstUV[dstI++] = srcUV[srcI];
                    }
                    else
                    {
                        // average of this value and the next one
                        dstUV[dstI++] = (byte)((srcUV[srcI] + srcUV[srcI + 1]) / 2);
                        srcI++;
                    }
                }
                // The closing copy also advances srcI to the first sample of the next line.
                dstUV[dstI++] = srcUV[srcI];
                srcI++;
            }
        }

        return 0;
    }

    // Split packed YUV data into Y, U and V planes
    public static int ExtractYUVPlane_8( byte []src, int fmt, int W, int H, ref byte[] dstY, ref byte[] dstU, ref byte[] dstV)
    {
        // Splits any packed YUV code into 8-bit planes: Y at W*H samples, and U and V at a quarter
        // of that for 4:2:0 codes or half for 4:2:2. For 10- and 12-bit data only the high 8 bits
        // of each sample are kept and the low-bit bytes are skipped. A code that matches no branch
        // returns 0 with zero-filled planes.
        int uvDec = 2;
        double bpp = FrameConvert.MaxBytesPerPixel(fmt);

        if( fmt == FrameConvert.YUV420_8 ||
            fmt == FrameConvert.YUV420_10 ||
            fmt == FrameConvert.YUV420L_8 ||
            fmt == FrameConvert.YUV420S_8 ||
            fmt == FrameConvert.YUV420S_10
         )
        {
            uvDec = 4;
            if ((H % 1) != 0)
                return -130;
        }

        // W times the longest line's bytes per pixel must be whole: YUV420_10 at 2.5 rejects
        // W=641, because 1602.5 is not an integer.
        if( ( W * bpp) != (int)(W * bpp) )
            return -130;

        // check for incorrect max H value given data size
        double Bpp = FrameConvert.AvgBytesPerPixel(fmt);
        // Two lines of data at the average rate; H/2 such pairs must fit in src. YUV420_8 with
        // W=4, H=2 needs 2*4*1.5 = 12 bytes.
        double lenLine = 2 * W * Bpp;
        if ((H   / 2) * lenLine > src.Length)
            return -130;

        dstY = new byte[W * H];
        dstU = new byte[(W * H) / uvDec];
        dstV = new byte[(W * H) / uvDec];

        int indexU = 0;
        int indexV = 0;
        int indexY = 0;
        int i = 0;

        if (fmt == FrameConvert.YUV420_8 || fmt == FrameConvert.YUV420S_8)
        {
            // W must be evenly divisible by 2
            for (int j = 0; j < H; j++)
            {
                // Even lines of YUV420_8 carry luma only; odd lines carry U Y V Y, the layout
                // RGB888_24_To_YUV420_8 writes.
                if ((j % 2) == 0)
                {
                    for (int k = 0; k < W; k++)
                    {
                        dstY[indexY++] = src[i++];
                    }
                }
                else
                {
                    for (int k = 0; k < W; k += 2)
                    {
                        dstU[indexU++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstV[indexV++] = src[i++];
                        dstY[indexY++] = src[i++];
                    }
                }
            }
        }
        else if (fmt == FrameConvert.YUV420_10 || fmt == FrameConvert.YUV420S_10)
        {
            // W must be evenly divisible by 4
            for (int j = 0; j < H; j++)
            {
                // The fifth byte of each group holds the 2-bit remainders and is stepped over.
                if ((j % 2 ) == 0)
                {
                    for (int k = 0; k < W/4; k++)
                    {
                        dstY[indexY++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstY[indexY++] = src[i++];
                        i++;                        // skip 1
                    }
                }
                else
                {
                    for (int k = 0; k < W / 2; k++)
                    {
                        dstU[indexU++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstV[indexV++] = src[i++];
                        dstY[indexY++] = src[i++];
                        i++;                        // skip 1
                    }
                }
            }
        }
        else if (fmt == FrameConvert.YUV420L_8)
        {
            // W must be evenly divisible by 2
            for (int j = 0; j < H; j++)
            {
                // YUV420L_8: a chroma byte before every luma pair, U on even lines and V on odd
                // ones.
                if ((j % 2) == 0)
                {
                    for (int k = 0; k < W / 2; k++)
                    {
                        dstU[indexU++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstY[indexY++] = src[i++];
                    }
                }
                else
                {
                    for (int k = 0; k < W / 2; k++)
                    {
                        dstV[indexV++] = src[i++];
                        dstY[indexY++] = src[i++];
                        dstY[indexY++] = src[i++];
                    }
                }
            }
        }
        else if (fmt == FrameConvert.YUV422_8)
        {
            // W must be evenly divisible by 2
            for (int j = 0; j < H; j++)
            {
                for (int k = 0; k < W/2; k++)
                {
                    dstU[indexU++] = src[i++];
                    dstY[indexY++] = src[i++];
                    dstV[indexV++] = src[i++];
                    dstY[indexY++] = src[i++];
                }
            }
        }
        else if (fmt == FrameConvert.YUV422_10)
        {
            // W must be evenly divisible by 2
            for (int j = 0; j < H; j++)
            {
                for (int k = 0; k < W / 2; k++)
                {
                    dstU[indexU++] = src[i++];
                    dstY[indexY++] = src[i++];
                    dstV[indexV++] = src[i++];
                    dstY[indexY++] = src[i++];
                    i++;                        // skip 1
                }
            }
        }
        else if (fmt == FrameConvert.YUV422_10_12 || fmt == FrameConvert.YUV422_12)
        {
            // W must be evenly divisible by 2
            for (int j = 0; j < H; j++)
            {
                for (int k = 0; k < W / 2; k++)
                {
                    // Each 6-byte group holds two 24-bit words. U's high 8 bits come from the top
                    // nibble of byte 0 and the low nibble of byte 1, and byte 2 is already Y0's
                    // high 8 bits. For the bytes 00 28 3A this gives U = 0x80 and Y0 = 0x3A.
                    dstU[indexU++] = (byte)((src[i + 1] << 4) & 0xf0 | (src[i] >> 4) & 0xf);
                    dstY[indexY++] = src[i + 2];
                    dstV[indexV++] = (byte)((src[i + 4] << 4) & 0xf0 | (src[i + 3] >> 4) & 0xf);
                    dstY[indexY++] = src[i + 5];
                    i += 6;
                }
            }
        }

        return 0;
    }

    // dst is allocated to 3 * W * H bytes
    public static int YUVPlane_8_To_RGB888_24(byte[] srcY, byte[] srcU, byte[] srcV, int W, int H, ref byte[] dst)
    {
        // Inverts studio-range YCbCr. Y is taken relative to 16 and U, V relative to 128, and the
        // products are multiplied by 256, giving effective factors of about 1.169 for Y, 1.602 for
        // V into red, 0.393 and 0.816 into green, and 2.025 for U into blue. Y = 16 with neutral
        // chroma gives 0; Y = 235 gives about 256 before the Util.Clip call with bounds 0 and
        // 0xff.
        int i = 0;
        int d = 0;
        int r, g, b;
        int y;
        int u, v;
        dst = new byte[3 * W * H];

        for (int j = 0; j < H; j++)
        {
            for (int x = 0; x < W; x++)
            {
                y = srcY[i] - 16;
                u = srcU[i] - 128;
                v = srcV[i++] - 128;
                // experimentally solved with input from :
                //      https://en.wikipedia.org/wiki/YUV
                r = (int)((0.00456621 * y + 0.00625893 * v) * 256);
                Util.Clip(0x00, 0xff, ref r);
                g = (int)((0.00456621 * y - 0.00153632 * u - 0.00318811 * v) * 256);
                Util.Clip(0x00, 0xff, ref g);
                b = (int)((0.00456621 * y + 0.00791071 * u) * 256);
                Util.Clip(0x00, 0xff, ref b);

                dst[d++] = (byte)r;
                dst[d++] = (byte)g;
                dst[d++] = (byte)b;
            }
        }

        return 0;
    }

    // Convert any YUV format into RGB888_24 (Y and UV are interpolated to full resolution)
    public static int YUV_To_RGB888_24(byte[] srcYUV, int fmt, int W, int H, ref byte[] dstRGB)
    {
        // Three stages, each allocating its own output: split the packed data into 8-bit planes,
        // expand U and V to full size with InterpolateUV, then convert each pixel. The first
        // negative result stops the chain and is returned; dstRGB is assigned only in the last
        // stage.
        byte[] srcY = null;
        byte[] srcU = null;
        byte[] srcV = null;
        byte[] yiU = null;
        byte[] yiV = null;

        int ret = ExtractYUVPlane_8(srcYUV, fmt, W, H, ref srcY, ref srcU, ref srcV);
        if (ret < 0) return ret;

        ret = InterpolateUV(srcU, fmt, W, H, ref yiU);
        if (ret < 0) return ret;
        ret = InterpolateUV(srcV, fmt, W, H, ref yiV);
        if (ret < 0) return ret;

        ret = YUVPlane_8_To_RGB888_24(srcY, yiU, yiV, W, H, ref dstRGB);

        return ret;
    }

    // separate out common routines from RGB565->RGB888 style conversions
    public static int RGB565_16_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // Masks keep 5, 6 and 5 significant bits, and the low bits of each output byte are zero,
        // so red 0x1F becomes 0xF8, not 0xFF.
        return RGB_16_To_RGB888_24(src, W, H, 0xF8, 0xFC, 0xF8, ref dst);
    }

    public static int RGB565_16_To_RGB888_24_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        return RGB_16_To_RGB888_24_AnnexA(src, W, H, 0xF8, 0xFC, 0xF8, ref dst);
    }

    public static int RGB555_16_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // 555 keeps only five bits of green too, discarding the field's lowest green bit.
        return RGB_16_To_RGB888_24(src, W, H,  0xF8, 0xF8, 0xF8, ref dst);
    }

    public static int RGB444_16_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // 444 keeps the top four bits of each 5- or 6-bit field.
        return RGB_16_To_RGB888_24(src, W, H, 0xF0, 0xF0, 0xF0, ref dst);
    }

    public static int RGB_16_To_RGB888_24(byte[] src, int W, int H, byte RMask, byte GMask, byte BMask, ref byte[] dst)
    {
        // Reads each little-endian 16-bit word and spreads it out: bits 0-4 to red, 5-10 to green,
        // 11-15 to blue, each shifted to the top of a byte and masked. Bytes 1F 00 give R=0xF8,
        // G=0, B=0, the inverse of RGB888_24_To_RGB_16. Returns 3*W.
        int index = 0;
        int p;
        int dstIndex = 0;

        int newW = W * 3;

        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                // C# evaluates the left operand first, so the first byte read is the low byte.
                p = src[index++] | (src[index++] << 8);
                // The AND with a mask below 0x100 also clears anything shifted above bit 7 before
                // the byte cast.
                dst[dstIndex++] = (byte)((p << 3) & RMask);
                dst[dstIndex++] = (byte)(((p >> 5) << 2) & GMask);
                dst[dstIndex++] = (byte)(((p >> 11) << 3) & BMask);
            }
        }

        return newW;
    }

    // W must be evenly divided by 4 (4 pixels = 9 bytes)
    public static int RGB666_18_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // Unpacks nine-byte groups of four 18-bit pixels, the layout written by
        // RGB888_24_To_RGB666_18. Each 6-bit component is shifted left by 2, so 0x3F becomes 0xFC.
        int index = 0;
        int dstIndex = 0;
        ulong[] d = new ulong[2];

        if ((W % 4) != 0)
            return -130;

        int lenLine = 3 * W;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                d[0] = 0;
                for (int k = 0; k < 8; k++)
                    d[0] |= (ulong)src[index++] << (8 * k);
                // The ninth byte holds the top 8 bits of pixel 3.
                d[1] = src[index++];

                for (int k = 0; k < 4; k++)
                {
                    dst[dstIndex++] = (byte)((d[0] & 0x3f) << 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 6) & 0x3f) << 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 12) & 0x3f) << 2);
                    // Shifts out the pixel just written and inserts the ninth byte at bit 46.
                    // After the first shift, pixel 3's low 10 bits sit at 36-45, so the byte
                    // completes it at 36-53; later insertions land above bit 17 by the time pixel
                    // 3 is read, and the mask removes them.
                    d[0] = (d[0] >> 18) | ((d[1] & 0x3ffff) << 46);
                }
            }
        }

        return lenLine;
    }

    // W must be evenly divided by 4 (4 pixels = 15 bytes)
    public static int RGB101010_30_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // Unpacks fifteen-byte groups into four pixels, the little-endian layout of
        // RGB888_24_To_RGB101010_30; each 10-bit component keeps its top 8 bits.
        int index = 0;
        int dstIndex = 0;
        ulong[] d = new ulong[2];

        if ((W % 4) != 0)
            return -130;

        int lenLine = 3 * W;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                d[0] = 0;
                for (int k = 0; k < 8; k++)
                    d[0] |= (ulong)src[index++] << (8 * k);
                // d1 takes the last seven bytes, 56 bits: the high 26 bits of pixel 2 and all of
                // pixel 3.
                d[1] = 0;
                for (int k = 0; k < 7; k++)
                    d[1] |= (ulong)src[index++] << (8 * k);

                for (int k = 0; k < 4; k++)
                {
                    dst[dstIndex++] = (byte)((d[0] & 0x3ff) >> 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 10) & 0x3ff) >> 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 20) & 0x3ff) >> 2);
                    // Drops the pixel just read and pulls the next 30 bits of d1 up to bit 34,
                    // right above the 4 bits of pixel 2 already in d0. d1 then shifts so that its
                    // next 30 bits are at the bottom.
                    d[0] = (d[0] >> 30) | ((d[1] & 0x3fffffff) << 34);
                    d[1] = d[1] >> 30;
                }
            }
        }

        return lenLine;
    }

    // W must be evenly divided by 2 (2 pixels = 9 bytes)
    public static int RGB121212_36_To_RGB888_24(byte[] src, int W, int H, ref byte[] dst)
    {
        // Nine-byte groups of two 36-bit pixels; each 12-bit component keeps its top 8 bits.
        int index = 0;
        int dstIndex = 0;
        ulong[] d = new ulong[2];

        if ((W % 2) != 0)
            return -130;

        int lenLine = 3 * W;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                d[0] = 0;
                for (int k = 0; k < 8; k++)
                    d[0] |= (ulong)src[index++] << (8 * k);
                d[1] = src[index++];

                for (int k = 0; k < 2; k++)
                {
                    dst[dstIndex++] = (byte)((d[0] & 0xfff) >> 4);
                    dst[dstIndex++] = (byte)(((d[0] >> 12) & 0xfff) >> 4);
                    dst[dstIndex++] = (byte)(((d[0] >> 24) & 0xfff) >> 4);
                    // The ninth byte goes in at bit 28, directly above pixel 1's low 28 bits.
                    d[0] = (d[0] >> 36) | (d[1] << 28);
                }
            }
        }

        return lenLine;
    }

    // Big endian packing, W must be evenly divided by 4
    public static int RGB101010_30_To_RGB888_24_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        // Big-endian inverse of RGB888_24_To_RGB101010_30_AnnexA: the first byte lands in bits
        // 56-63 of d0, so pixel 0 occupies the top 30 bits, red highest.
        int index = 0;
        int dstIndex = 0;
        ulong[] d = new ulong[2];

        if ((W % 4) != 0)
            return -130;

        int lenLine = 3 * W;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 4; ix++)
            {
                d[0] = 0;
                for (int k = 7; k >= 0; k--)
                    d[0] |= (ulong)src[index++] << (8 * k);
                d[1] = 0;
                // d1 takes seven bytes in bits 8-63; bits 0-7 stay zero.
                for (int k = 7; k >= 1; k--)
                    d[1] |= (ulong)src[index++] << (8 * k);

                for (int k = 0; k < 4; k++)
                {
                    // Red is at bits 54-63, green at 44-53 and blue at 34-43; >>2 keeps the top 8
                    // of each 10.
                    dst[dstIndex++] = (byte)(((d[0] >> 54) & 0x3ff) >> 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 44) & 0x3ff) >> 2);
                    dst[dstIndex++] = (byte)(((d[0] >> 34) & 0x3ff) >> 2);
                    // Shifts the next pixel into the top 30 bits and brings d1's top 30 bits in at
                    // the bottom.
                    d[0] = (d[0] << 30) | (d[1] >> 34);
                    d[1] = d[1] << 30;
                }
            }
        }

        return lenLine;
    }

    // Big endian packing, W must be evenly divided by 2
    public static int RGB121212_36_To_RGB888_24_AnnexA(byte[] src, int W, int H, ref byte[] dst)
    {
        // Big-endian inverse of the Annex A 36-bit packing: pixel 0 fills the top 36 bits of d0,
        // and the ninth byte waits in bits 56-63 of d1 until the shift.
        int index = 0;
        int dstIndex = 0;
        ulong[] d = new ulong[2];

        if ((W % 2) != 0)
            return -130;

        int lenLine = 3 * W;
        dst = new byte[H * lenLine];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W / 2; ix++)
            {
                d[0] = 0;
                for (int k = 7; k >= 0; k--)
                    d[0] |= (ulong)src[index++] << (8 * k);
                d[1] = (ulong)src[index++] << 56;

                for (int k = 0; k < 2; k++)
                {
                    dst[dstIndex++] = (byte)(((d[0] >> 52) & 0xfff) >> 4);
                    dst[dstIndex++] = (byte)(((d[0] >> 40) & 0xfff) >> 4);
                    dst[dstIndex++] = (byte)(((d[0] >> 28) & 0xfff) >> 4);
                    // After pixel 1 is shifted to the top, d1>>28 puts the ninth byte in bits
                    // 28-35, completing pixel 1's blue.
                    d[0] = (d[0] << 36) | (d[1] >> 28);
                }
            }
        }

        return lenLine;
    }



    // separate out common routines from RGB565->RGB888 style conversions
    public static int RGB_16_To_RGB888_24_AnnexA(byte[] src, int W, int H, byte RMask, byte GMask, byte BMask, ref byte[] dst)
    {
        // Reads each 16-bit word high byte first and takes red from bits 11-15, green from bits
        // 5-10 and blue from bits 0-4: bytes F8 00 give pure red 0xF8, 0, 0.
        int index = 0;
        int p;
        int dstIndex = 0;

        int newW = W * 3;

        dst = new byte[H * newW];

        for (int iy = 0; iy < H; iy++)
        {
            for (int ix = 0; ix < W; ix++)
            {
                p = (src[index++] << 8) | src[index++];
                dst[dstIndex++] = (byte)(((p >> 11) << 3) & RMask);
                dst[dstIndex++] = (byte)(((p >> 5) << 2) & GMask);
                dst[dstIndex++] = (byte)((p << 3) & BMask);
            }
        }

        return newW;
    }

    // Reflect a negative index back into the frame
    public static int RFZ(int x)
    {
        // Mirrors a negative index about 0 without repeating the edge: -1 gives 1.
        if (x >= 0)
            return x;
        return -x;
    }

    // Reflect an index beyond the last column back into the frame
    public static int RFX(int x)
    {
        // Mirrors an index past m_maxX about it: with m_maxX = 639, 640 gives 638. Only the high
        // side is handled here.
        if (x <= m_maxX)
            return x;
        return 2 * m_maxX - x;
    }

    // Reflect an index beyond the last line back into the frame
    public static int RFY(int y)
    {
        // Same mirror for lines, using m_maxY: with m_maxY = 479, 480 gives 478.
        if (y <= m_maxY)
            return y;
        return 2 * m_maxY - y;
    }

    // Unpack raw Bayer (or monochrome) data and interpolate the missing color components to RGB888
    public static int ExtractBayerToRGB888(byte[] src, int W, int H, int bayerType, int srcBitsPerPix, ref byte[] dst)
    {
        // Unpacks raw samples into a per-pixel [H, W, 3] table and places each sample in the
        // channel its Bayer site carries, or in all three for MONOCHROME. It then fills the two
        // missing channels from neighbours and scales to 8 bits. For 10- to 20-bit codes only the
        // byte holding each sample's high 8 bits is read, following the byte layouts the
        // byte_To_Raw packers write.
        bool dgEven = false;    // red pixels on this line
        bool rowEven = false;   // green pixels on even columns of this line

        // Each line must end on a byte boundary: RAW6 accepts W=4 (24 bits) and rejects W=2 (12
        // bits) with -130.
        if ((W * srcBitsPerPix % 8) != 0)
            return -130;

        // one value per color component for each pixel
        int[,,] parity = new int[H, W, 3];

        // buf is a 32-bit reservoir filled least significant byte first, and bufLen counts its
        // valid bits. Reading the first four bytes needs src to hold at least four.
        uint buf = src[0] | ((uint)src[1] << 8) | ((uint)src[2] << 16) | ((uint)src[3] << 24);
        int bufInIndex = 4;
        int bufLen = 32;

        // Set here, before RFX and RFY are used in the interpolation pass below.
        m_maxX = W - 1;
        m_maxY = H - 1;

        // srcBits is the width read per sample; after every galign pixels, gshift bytes are
        // dropped, and lowByteOnly drops one more byte after every sample. RAW10 reads 4 bytes and
        // skips 1, RAW12 reads 2 and skips 1, RAW14 reads 4 and skips 3; RAW6, RAW7 and RAW8 read
        // packed bits directly.
        int srcBits = srcBitsPerPix;
        int galign = 0;             // pixels per group
        int gshift = 0;             // bytes skipped after each group
        bool lowByteOnly = false;   // a zero byte follows each pixel
        if (srcBits == 10)          //raw10
        {
            srcBits = 8;
            galign = 4;
            gshift = 1;
        }
        else if (srcBits == 12)     //raw12
        {
            srcBits = 8;
            galign = 2;
            gshift = 1;
        }
        else if (srcBits == 14)     //raw14
        {
            srcBits = 8;
            galign = 4;
            gshift = 3;
        }
        else if (srcBits == 16)     //raw16
        {
            srcBits = 8;
            lowByteOnly = true;
        }
        else if (srcBits == 20)     //raw20
        {
            srcBits = 8;
            galign = 2;
            gshift = 1;
            lowByteOnly = true;
        }

        // With 6 bits the mask is 0x3F and samples come out least significant first, as
        // byte_To_Raw6 packs them.
        int srcMask = (1 << srcBits) - 1;
        bool monochrome = (bayerType == FrameConvert.MONOCHROME);

        // Read pixel by pixel
        for (int iy = 0; iy < H; iy++)
        {
            if (bayerType == FrameConvert.BAYER_GRBG)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_RGGB)
            {
                dgEven = ((iy % 2) == 0);
                rowEven = !dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_BGGR)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = dgEven;
            }
            else if (bayerType == FrameConvert.BAYER_GBRG)
            {
                dgEven = ((iy % 2) != 0);
                rowEven = !dgEven;
            }

            // Group counting restarts on every line. With galign 0 the pre-increment never reaches
            // 0, so no group skip happens.
            int galCount = 0;
            for (int ix = 0; ix < W; ix++)
            {
                bool isGreen = (((ix % 2) == 0) && rowEven) || (((ix % 2) != 0) && !rowEven);
                bool isRed = !isGreen && dgEven;

                int I = (int)(buf & (uint)srcMask);
                buf >>= srcBits;
                bufLen = bufLen - srcBits;

                if (lowByteOnly)
                {
                    buf >>= 8;
                    bufLen = bufLen - 8;
                }

                // Refills whole bytes while fewer than 24 bits remain. This keeps at least one
                // more sample ready and never places a byte above bit 31.
                for ( ; bufInIndex < src.Length && bufLen < 24; bufLen += 8)
                {
                    buf = buf | ((uint)src[bufInIndex++] << bufLen);
                }

                // The sample's channel index follows its site: 0 red, 1 green, 2 blue. The other
                // two channels stay 0 until interpolated.
                if (monochrome)
                {
                    parity[iy, ix, 0] = I;
                    parity[iy, ix, 1] = I;
                    parity[iy, ix, 2] = I;
                }
                else if (isRed)
                {
                    parity[iy, ix, 0] = I;
                }
                else if (isGreen)
                {
                    parity[iy, ix, 1] = I;
                }
                else
                {
                    parity[iy, ix, 2] = I;
                }

                if (++galCount == galign)
                {
                    buf = buf >> (8 * gshift);
                    bufLen = bufLen - 8 * gshift;
                    for (; bufInIndex < src.Length && bufLen < 24; bufLen += 8)
                    {
                        buf = buf | ((uint)src[bufInIndex++] << bufLen);
                    }
                    galCount = 0;
                }
            }
        }

        // Interpolate the missing components from the neighbours, reflecting at the borders
        if (!monochrome)
        {
            // Each site writes only its missing channels and reads only its neighbours' raw
            // channels. Red sites fill G and B from green and blue neighbours, green sites fill R
            // and B from red and blue neighbours, and blue sites fill R and G. No value written
            // here is read again, so the scan order does not change the result.
            for (int iy = 0; iy < H; iy++)
            {
                if (bayerType == FrameConvert.BAYER_GRBG)
                {
                    dgEven = ((iy % 2) == 0);
                    rowEven = dgEven;
                }
                else if (bayerType == FrameConvert.BAYER_RGGB)
                {
                    dgEven = ((iy % 2) == 0);
                    rowEven = !dgEven;
                }
                else if (bayerType == FrameConvert.BAYER_BGGR)
                {
                    dgEven = ((iy % 2) != 0);
                    rowEven = dgEven;
                }
                else if (bayerType == FrameConvert.BAYER_GBRG)
                {
                    dgEven = ((iy % 2) != 0);
                    rowEven = !dgEven;
                }

                for (int ix = 0; ix < W; ix++)
                {
                    bool isGreen = (((ix % 2) == 0) && rowEven) || (((ix % 2) != 0) && !rowEven);
                    bool isRed = !isGreen && dgEven;

                    int up = RFZ(iy - 1);
                    int down = RFY(iy + 1);
                    int left = RFZ(ix - 1);
                    int right = RFX(ix + 1);

                    if (isRed)
                    {
                        parity[iy, ix, 1] = (parity[up, ix, 1] + parity[down, ix, 1] + parity[iy, left, 1] + parity[iy, right, 1]) / 4;
                        parity[iy, ix, 2] = (parity[up, left, 2] + parity[up, right, 2] + parity[down, left, 2] + parity[down, right, 2]) / 4;
                    }
                    else if (isGreen)
                    {
                        if (dgEven)
                        {
                            // red on this line, blue above and below
                            parity[iy, ix, 0] = (parity[iy, left, 0] + parity[iy, right, 0]) / 2;
                            parity[iy, ix, 2] = (parity[up, ix, 2] + parity[down, ix, 2]) / 2;
                        }
                        else
                        {
                            // blue on this line, red above and below
                            parity[iy, ix, 0] = (parity[up, ix, 0] + parity[down, ix, 0]) / 2;
                            parity[iy, ix, 2] = (parity[iy, left, 2] + parity[iy, right, 2]) / 2;
                        }
                    }
                    else
                    {
                        // Blue pixel
                        parity[iy, ix, 0] = (parity[up, left, 0] + parity[up, right, 0] + parity[down, left, 0] + parity[down, right, 0]) / 4;
                        parity[iy, ix, 1] = (parity[up, ix, 1] + parity[down, ix, 1] + parity[iy, left, 1] + parity[iy, right, 1]) / 4;
                    }
                }
            }
        }

        dst = new byte[3 * W * H];

        int d = 0;
        // For every code remapped above, srcBits is 8, so this branch is a plain copy.
        if (srcBits >= 8)
        {
            // truncate to 8 bits
            int shrF = srcBits - 8;
            for (int iy = 0; iy < H; iy++)
            {
                for (int ix = 0; ix < W; ix++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        dst[d++] = (byte)(parity[iy, ix, k] >> shrF);
                    }
                }
            }
        }
        else
        {
            // upscale to 8 bits
            int shrF = 8 - srcBits;
            // RAW6 and RAW7 samples are moved to the top of the byte: a 6-bit 63 becomes 252.
            for (int iy = 0; iy < H; iy++)
            {
                for (int ix = 0; ix < W; ix++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        dst[d++] = (byte)(parity[iy, ix, k] << shrF);
                    }
                }
            }
        }
        return 0;
    }

    // true if the file name has a .bmp or .jpg extension
    public static bool IsBMPOrJPG(string fileName)
    {
        // The comparison is case-insensitive through ToUpper; .jpeg and other spellings return
        // false.
        string extension = Path.GetExtension(fileName);
        if(extension.ToUpper() == ".BMP"  || extension.ToUpper() == ".JPG")
            return true;
        else
            return false;
    }

    public static bool IsBGROrder(int format)
    {
        // True for the five BGR codes; decides whether files are read into B, G, R byte order.
        if (format == FrameConvert.BGR565_16 || format == FrameConvert.BGR555_16 || format == FrameConvert.BGR444_16 ||
            format == FrameConvert.BGR666_18 || format == FrameConvert.BGR888_24)
            return true;
        else
            return false;
    }


    // Read a BMP or JPG file into the frame
    public static int ReadBMPOrJPG(FrameData frameData, string fileName)
    {
        // Reads the file in the byte order the frame's videoFormat calls for, with no resize,
        // overlap or conversion.
        return ReadBMPOrJPGIntoBuffer(frameData, fileName, IsBGROrder(frameData.videoFormat));
    }

    public static int ReadBMPOrJPG(FrameData frameData, string fileName, bool convert)
    {
        // Zero sizes and zero degrees skip ResizeFrame.
        return ReadBMPOrJPG(frameData, fileName, 0, 0, 0.0, convert);        // not resize or rotate
    }


    public static int ReadBMPOrJPG(FrameData frameData, string fileName, int resizeX, int resizeY, double degRotate, bool convert)
    {
        // Overlap disabled.
        return ReadBMPOrJPG(frameData, fileName, resizeX, resizeY, degRotate, false, 0, convert);        // no overlap
    }


    // Read a BMP or JPG file into the frame
    // and resize/rotate unless resizeX and resizeY are the same as frame X and Y and no rotation is asked
    // If overlapEnable is set, duplicate overlap pixels around the middle of each line
    // If convert is set, convert RGB888 to the frame's videoFormat,
    // else return RGB888 image data unconverted (24 bits per pixel)
    public static int ReadBMPOrJPG(FrameData frameData, string fileName,
        int resizeX, int resizeY, double degRotate, bool overlapEnable, int overlap, bool convert)
    {
        // Calls the two-argument form, so X, Y and the pixels come from the file before any
        // resizing is considered.
        int r = ReadBMPOrJPG(frameData, fileName);
        if (r < 0) return r;

        // && binds tighter than ||. Any positive rotation triggers a resize; otherwise both sizes
        // must be positive and differ from the image. A negative degRotate with matching sizes is
        // not applied.
        if (degRotate > 0.0 || resizeX > 0 && resizeY > 0 && (resizeX != frameData.X || resizeY != frameData.Y))
        {
            r = ResizeFrame(frameData, resizeX, resizeY, degRotate);
            if (r < 0) return r;
        }

        if (overlapEnable)
        {
            // Overlap runs after resizing and before conversion, so the packer sees the widened X,
            // and its width rules apply to X + 2*overlap.
            r = BuildOverlapFrame(frameData, overlap);
            if (r < 0) return r;
        }

        if( convert )
        {
            // Without convert, r holds the last step's 0 and the pixels stay at 3 bytes per pixel.
            r = RGB888_To_FrameFormat(frameData);
        }

        return r;
    }

    // Keep only the left or right half of the image
    public static int SplitImageBufferLR(FrameData frameData, bool rightImage)
    {
        // Keeps the left or right half of each RGB888 line and halves X. X must be even and the
        // buffer at least 3*X*Y bytes.
        int srcI = 0;
        int dstI = 0;
        int srcX = frameData.X;
        int srcY = frameData.Y;
        int srcLen = 3 * srcX;
        
        if( frameData.pixels.Length < srcY * srcLen )
            return ERR.RErr(-1, "SplitImageBufferLR: frame too small");

        if( ( srcX & 0x1 ) == 1)
            return ERR.RErr(-1, "SplitImageBufferLR: line length in pixels must be even");

        byte [] src = frameData.pixels;
        byte [] dst = new byte[srcY * srcLen / 2];

        // The right half starts srcLen/2 bytes into the line.
        if( rightImage )
            srcI = srcI + srcLen / 2;

        for (int iy = 0; iy < srcY; iy++ )
        {
            for (int ix = 0; ix < srcX / 2; ix++)
            {
                dst[dstI++] = src[srcI++];
                dst[dstI++] = src[srcI++];
                dst[dstI++] = src[srcI++];
            }
            // After copying half a line, srcI skips the other half and arrives at the same half of
            // the next line.
            srcI = srcI + srcLen / 2;
        }

        frameData.X = srcX / 2;
        frameData.pixels = dst;
        frameData.bytesPerLine = srcLen;

        return 0;
    }

    // Keep only the even or odd pixels of each line
    // oddPixels == true means remove even pixels ie keep the second, fourth, etc pixels
    public static int SplitImageBufferEO(FrameData frameData, bool oddPixels)
    {
        // Keeps every second pixel of each line, starting with pixel 0, or with pixel 1 when
        // oddPixels is set. X must be even.
        int srcI = 0;
        int dstI = 0;
        int srcX = frameData.X;
        int srcY = frameData.Y;
        int srcLen = 3 * srcX;

        if (frameData.pixels.Length < srcY * srcLen)
            return ERR.RErr(-1, "SplitImageBufferEO: frame too small");

        if ((srcX & 0x1) == 1)
            return ERR.RErr(-1, "SplitImageBufferEO: line length in pixels must be even");

        byte[] src = frameData.pixels;
        byte[] dst = new byte[srcY * srcLen / 2];

        if (oddPixels)
            srcI = srcI + 3;

        for (int iy = 0; iy < srcY; iy++)
        {
            for (int ix = 0; ix < srcX / 2; ix++)
            {
                dst[dstI++] = src[srcI++];
                dst[dstI++] = src[srcI++];
                dst[dstI++] = src[srcI++];
                // Skips the pixel not kept. A line of srcX pixels advances srcI by exactly 3*srcX,
                // so each line starts at the same parity.
                srcI = srcI + 3;
            }
        }

        frameData.X = srcX / 2;
        frameData.pixels = dst;
        frameData.bytesPerLine = srcLen;
        // frameData.Y stays the same

        return 0;
    }

    // Bypasses all video format conversions and writes the RGB888 frame as a BMP file
    public static int WriteBMPFromBuffer(FrameData frameData, string fileName)
    {
        // Writes an RGB888 frame to a BMP file through System.Drawing; any exception becomes -1
        // from ERR.RErr.
        try
        {
            byte[] pixels = new byte[frameData.pixels.Length];
            // 24bppRgb bitmaps store bytes as B, G, R, so the frame is swapped first.
            FrameConvert.SwapRGB(frameData.pixels, frameData.X, frameData.Y, ref pixels);

            Bitmap bitmap = new Bitmap(frameData.X, frameData.Y, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0,
                                      bitmap.Width, bitmap.Height),
                                      ImageLockMode.ReadWrite, bitmap.PixelFormat);
            IntPtr scan0 = bitmapData.Scan0;

            // Rows are copied one by one so the bitmap's stride padding is respected.
            for (int y = 0; y < frameData.Y; y++)
            {
                Marshal.Copy(pixels, y * frameData.X * 3, new IntPtr(scan0.ToInt64() + y * bitmapData.Stride), frameData.X * 3);
            }
            bitmap.UnlockBits(bitmapData);

            // The file is saved from a 32bppArgb clone of the 24-bit bitmap.
            using (Bitmap newbmp = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                
                newbmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            
        }
        catch
        {
            return ERR.RErr(-1, "WriteBMPFromBuffer: can't write BMP file");
        }

        return 0;
    }

    /*
        in : string fileName, bool BGROrder

        out : frameData.pixels : the image bytes, in RGB order or BGR order if BGROrder is true
              frameData.X and frameData.Y : set

        returns negative value on error
     */
    public static int ReadBMPOrJPGIntoBuffer(FrameData frameData, string fileName, bool BGROrder)
    {
        // Returns -105 before decoding when the file is missing.
        if (!File.Exists(fileName))
            return ERR.RErr(-105, "Can't open image file: " + fileName);

        try
        {
            Uri uri;
            uri = new Uri(fileName, UriKind.RelativeOrAbsolute);

            BitmapSource bitmapSource;
            string extension = Path.GetExtension(fileName);
            if (extension.ToUpper() == ".BMP")
            {
                // OnLoad decodes the whole image up front; PreservePixelFormat keeps the file's
                // own format until the conversion below.
                BitmapDecoder decoder = new BmpBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                bitmapSource = decoder.Frames[0];
            }
            else if (extension.ToUpper() == ".JPG")
            {
                BitmapDecoder decoder = new JpegBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                bitmapSource = decoder.Frames[0];
            }
            else
            {
                return ERR.RErr(-1, "Image file must have .bmp or .jpg extension");
            }

            // The format converter forces 24 bits per pixel in the requested byte order, whatever
            // the file's format, so later code can assume 3 bytes per pixel.
            FormatConvertedBitmap fcbitmap = new FormatConvertedBitmap();
            fcbitmap.BeginInit();
            fcbitmap.Source = bitmapSource;
            if (BGROrder == true)
                fcbitmap.DestinationFormat = System.Windows.Media.PixelFormats.Bgr24;
            else
                fcbitmap.DestinationFormat = System.Windows.Media.PixelFormats.Rgb24;

            fcbitmap.EndInit();

            int width = fcbitmap.PixelWidth;
            int height = fcbitmap.PixelHeight;
            frameData.X = width;
            frameData.Y = height;

            frameData.bitsPerPixel = fcbitmap.Format.BitsPerPixel;
            // 24 bits per pixel gives 3*X bytes per line.
            frameData.bytesPerLine = frameData.X * frameData.bitsPerPixel / 8;

            // CopyPixels is given a stride of exactly width*3, so lines are packed with no
            // padding.
            int byteLen = (frameData.bitsPerPixel + 7) / 8;
            byte[] pixels = new byte[width * height * byteLen];
            fcbitmap.CopyPixels(pixels, width * byteLen, 0);

            // The file's modified time goes into frameData.lastModifiedTime; failing to read it is
            // an error even after the pixels have decoded.
            if (FileIO.FileModifiedDate(fileName, out frameData.lastModifiedTime) < 0)
            {
                return ERR.RErr(-105, "Can't read file modified date for: " + fileName);
            }

            frameData.pixels = pixels;

        }
        catch
        {
            return ERR.RErr(-1, "Error reading file: " + fileName);
        }

        return 0;
    }


    /*
     * Given an RGB888 image in FrameData, build a 24 bit Bitmap
     */
    public static int BuildBMPFromFrameData(FrameData fd, ref Bitmap bmp)
    {
        // Creates a new 24-bit bitmap from an RGB888 frame, swapping to B, G, R first; any
        // exception becomes -1.
        try
        {

        byte[] pixels = new byte[fd.pixels.Length];
        SwapRGB(fd.pixels, fd.X, fd.Y, ref pixels);

        bmp = new Bitmap(fd.X, fd.Y, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

        BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                  ImageLockMode.WriteOnly, bmp.PixelFormat);

        // Bitmap lines are padded to a multiple of 4 bytes

        int bytesPerLine = 3 * fd.X;

        // When 3*X is not a multiple of 4, each line is copied at its stride; otherwise the stride
        // equals the line length and one block copy suffices. X=3 gives 9 bytes per line and a
        // stride of 12.
        if ((bytesPerLine & 3) != 0)
        {
            for (int y = 0; y < fd.Y; y++)
            {
                IntPtr src = new IntPtr(bd.Scan0.ToInt64() + y * bd.Stride);
                Marshal.Copy(pixels, y * bytesPerLine, src, bytesPerLine);
            }
        }
        else
        {
            Marshal.Copy(pixels, 0, bd.Scan0, fd.pixels.Length);
        }
        bmp.UnlockBits(bd);

        return 0;
        }
        catch
        {
            return ERR.RErr(-1, "BuildBMPFromFrameData: error building BMP from frame data.");
        }
    }

    /*
     * Given a Bitmap, convert to RGB888 format to make a FrameData
     */
    public static int LoadBMPIntoFrameData(Bitmap bmp, FrameData fd)
    {
        // Copies a bitmap into a new RGB888 frame, replacing X, Y, bytesPerLine and pixels. Rows
        // are read as 3*Width bytes, which matches a 24 bits per pixel bitmap, and the same
        // padding rule as BuildBMPFromFrameData chooses between a row copy and a block copy.
        try
         {
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                      ImageLockMode.WriteOnly, bmp.PixelFormat);
            int bytesInImage = bmp.Width * bmp.Height * 3;
            fd.pixels = new byte[bytesInImage];
            fd.bytesPerLine = 3 * bmp.Width;
            fd.X = bmp.Width;
            fd.Y = bmp.Height;

            if ((fd.bytesPerLine & 3) != 0)
            {
                for (int y = 0; y < fd.Y; y++)
                {
                    Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + y * bd.Stride), fd.pixels, y * fd.bytesPerLine, fd.bytesPerLine);
                }
            }
            else
            {
                Marshal.Copy(bd.Scan0, fd.pixels, 0, fd.pixels.Length);
            }
            bmp.UnlockBits(bd);

            // convert back from BMP order (BGR) to RGB order
            SwapRGB(fd.pixels, fd.X, fd.Y, ref fd.pixels);
            return 0;
        }
        catch
        {
            return ERR.RErr(-1, "LoadBMPIntoFrameData: error building frame data structure.");
        }
    }
    /// <summary>
    /// Builds a 640x480 16-bit Bgr565 image of 10x10 cells and saves it with a BmpBitmapEncoder
    /// under a fixed file name. Despite their names, iy runs over columns and ix over lines: the
    /// byte offset is 2*srcX*ix + 2*iy.
    /// </summary>
    private void TestSaveBMP()
    {
        int srcX = 640;
        int srcY = 480;
        int srcLenOut = 2 * srcX;
        byte[] pixels = new byte[srcY * srcLenOut];

        for (int iy = 0; iy < srcX; iy++)
        {
            for (int ix = 0; ix < srcY; ix++)
            {
                // Cell parity across (iy/10) and down (ix/10) picks one of four 2-byte values,
                // stored low byte first.
                if ((iy / 10 & 1) == 0) {
                    if ((ix / 10 & 1) == 0)
                    {
                        pixels[2 * srcX * ix + 2 * iy] = 0xff;
                        pixels[2 * srcX * ix + 2 * iy + 1] = 0xff;
                    }
                    else
                    {
                        pixels[2 * srcX * ix + 2 * iy] = 0xf8;
                        pixels[2 * srcX * ix + 2 * iy + 1] = 0x00;
                    }
                }
                else
                {
                    if ((ix / 10 & 1) == 0)
                    {
                        pixels[2 * srcX * ix + 2 * iy] = 0x07;
                        pixels[2 * srcX * ix + 2 * iy + 1] = 0xe0;
                    }
                    else
                    {
                        pixels[2 * srcX * ix + 2 * iy] = 0x00;
                        pixels[2 * srcX * ix + 2 * iy + 1] = 0x1f;
                    }
                }
            }
        }

        BitmapPalette palette = new BitmapPalette(
            new List<System.Windows.Media.Color> { Colors.Red, Colors.Blue, Colors.Green }
        );


        BitmapSource newBitmapSource = BitmapSource.Create(
            srcX,
            srcY,
            96.0,
            96.0,
            PixelFormats.Bgr565,
            palette,
            pixels,
            srcLenOut);

        // FileMode.Create replaces an existing file of that name.
        FileStream stream = new FileStream("pelnofen640x480_565_2.bmp", FileMode.Create);
        BmpBitmapEncoder encoder = new BmpBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(newBitmapSource));
        encoder.Save(stream);
    }


    /*
        Resize (and rotate) the source frame using System.Drawing and replace the source frame
     */
    public static int ResizeFrame(FrameData srcFd, 
        int newWidth, int newHeight, double degRotate)
    {
        // Resizes in place: the source frame is also the destination.
        return ResizeFrame(srcFd, 
            newWidth, newHeight, degRotate, srcFd);
    }

    /// <summary>
    /// Goes through a System.Drawing bitmap: BuildBMPFromFrameData, then ImageHandling.ResizeImage
    /// when needed, then LoadBMPIntoFrameData into dstFd. With no size change and zero rotation,
    /// the frame still makes the bitmap round trip.
    /// </summary>
    public static int ResizeFrame(FrameData srcFd,
        int newWidth, int newHeight, double degRotate,
        FrameData dstFd)
    {
        try
        {
            Bitmap bmp = null;
            int ret = BuildBMPFromFrameData(srcFd, ref bmp);
            if (ret < 0) return ret;
            // ResizeImage is called when the size changes or a rotation is asked.
            if (srcFd.X != newWidth || srcFd.Y != newHeight || degRotate != 0.0)
            {
                // ResizeImage receives the bitmap, the target size and the rotation in degrees;
                // its result replaces bmp.
                bmp = (Bitmap)ImageHandling.ResizeImage(bmp,
                    newWidth, newHeight, degRotate);
            }
            return LoadBMPIntoFrameData(bmp, dstFd);
        }
        catch
        {
            return ERR.RErr(-1, "ResizeFrame: error resizing image frame.");
        }
    }


    //Host :	YUV420_8	4 pixels	6 bytes
    //Host :	YUV420_10	4 pixels	(4x10+8)/8 = 5 bytes
    //Host :	YUV420S_8	4 pixels	6 bytes
    //Host :	YUV420S_10	4 pixels	(4x10+8)/8 = 5 bytes

    // For 420 formats the longest line size per pixel, else the average
    public static double MaxBytesPerPixel(int format)
    {
        if (format == FrameConvert.YUV420_8 ||
            format == FrameConvert.YUV420S_8
        )
        {
            // The odd line of YUV420_8 and YUV420S_8 is 2W bytes.
            return 2.0;
        }
        else if (format == FrameConvert.YUV420_10 ||
            format == FrameConvert.YUV420S_10
        )
        {
            // The odd line of the 10-bit forms is W*5/2 bytes, for example 20 for W=8.
            return 2.5;
        }
        else
        {
            // Every other code returns its average value.
            return AvgBytesPerPixel( format );
        }
    }


    // Return the average number of bytes per pixel for these formats: note the line size varies
    // for some 420 formats.
    //
    //	Host:  RGB_565		16 bits/pixel	/	8bits => 2bytes/pixel
    //	Host:  RGB_666		18 bits/pixel	/	8bits => 2.25bytes/pixel
    //	Host:  RGB_666_24	24 bits/pixel	/	8bits => 3bytes/pixel
    //	Host:  RGB_888		24 bits/pixel	/	8bits => 3bytes/pixel
    //	Host:  BGR_444		16 bits/pixel	/	8bits => 2bytes/pixel
    //	Host:  BGR_555		16 bits/pixel	/	8bits => 2bytes/pixel
    //	Host:  BGR_565		16 bits/pixel	/	8bits => 2bytes/pixel
    //	Host:  BGR_666		18 bits/pixel	/	8bits => 2.25bytes/pixel
    //	Host:  BGR_888		24 bits/pixel	/	8bits => 3bytes/pixel
    //	Host:  RGB_101010	30 bits/pixel	/	8bits => 3.75bytes/pixel
    //	Host:  RGB_121212	36 bits/pixel	/	8bits => 4.5bytes/pixel
    
    //	Host:  YUV420_8		12 bits/pixel	/	8bits => 1.5bytes/pixel
    //	Host:  YUV420_10	15 bits/pixel	/	8bits => 1.875 bytes/pixel
    //	Host:  YUV420S_8	12 bits/pixel	/	8bits => 1.5 bytes/pixel
    //	Host:  YUV420S_10	15 bits/pixel	/	8bits => 1.875 bytes/pixel
    //	Host:  YUV420L_8	12 bits/pixel	/	8bits => 1.5 bytes/pixel

    //	Host:  YUV422_8		16 bits/pixel	/	8bits => 2 bytes/pixel
    //	Host:  YUV422_10	20 bits/pixel	/	8bits => 2.5 bytes/pixel

    //	Host:  RAW6			6 bits/pixel	/	8bits => 0.75 bytes/pixel
    //	Host:  RAW7			7 bits/pixel	/	8bits => 0.875 bytes/pixel
    //	Host:  RAW8			8 bits/pixel	/	8bits => 1 bytes/pixel
    //	Host:  RAW10		10 bits/pixel	/	8bits => 1.25 bytes/pixel
    //	Host:  RAW12		12 bits/pixel	/	8bits => 1.5 bytes/pixel
    //	Host:  RAW14		14 bits/pixel	/	8bits => 1.75 bytes/pixel
    //	Host:  RAW16		16 bits/pixel	/	8bits => 2 bytes/pixel
    //	Host:  RAW20		20 bits/pixel	/	8bits => 2.5 bytes/pixel
    //
    // RAWxx_BAYER assumed to be same as RAWxx

    public static double AvgBytesPerPixel(int format)
    {
        // non-video data is byte sized
        if (format == FrameConvert.NONVIDEO)
        {
            return 1.0;
        }
        if (format == FrameConvert.RGB565_16 ||
            format == FrameConvert.BGR444_16 ||
            format == FrameConvert.BGR555_16 ||
            format == FrameConvert.BGR565_16)
        {
            return 2.0;
        }
        else if (format == FrameConvert.RGB666_18 ||
            format == FrameConvert.BGR666_18)
        {
            return 2.25;
        }
        else if (format == FrameConvert.RGB666_24 ||
            format == FrameConvert.RGB888_24 ||
            format == FrameConvert.BGR888_24)
        {
            return 3.0;
        }
        else if (format == FrameConvert.RGB101010_30)
        {
            return 30.0 / 8.0;
        }
        else if (format == FrameConvert.RGB121212_36)
        {
            return 36.0 / 8.0;
        }
        // all YUV422 data is 24 bits aligned
        else if (format == FrameConvert.YUV422_10_12)
        {
            // 12-bit 4:2:2 uses 6 bytes per pixel pair, 3W bytes per line.
            return 3.0;
        }
        else if (format == FrameConvert.YUV422_12)
        {
            return 3.0;
        }
        else if (format == FrameConvert.YUV420_8)
        {
            // Averaged over an even and an odd line: W + 2W bytes for two lines of W pixels is 1.5
            // per pixel.
            return 12.0 / 8.0;        
        }
        else if (format == FrameConvert.YUV420_10)
        {
            // (5W/4 + 5W/2) bytes over 2W pixels gives 1.875.
            return 15.0 / 8.0;
        }
        else if (format == FrameConvert.YUV420S_8)
        {
            return 12.0 / 8.0;
        }
        else if (format == FrameConvert.YUV420S_10)
        {
            return 15.0 / 8.0;
        }
        else if (format == FrameConvert.YUV420L_8)
        {
            return 12.0 / 8.0;
        }
        else if (format == FrameConvert.YUV422_8)
        {
            return 16.0 / 8.0;
        }
        else if (format == FrameConvert.YUV422_10)
        {
            return 20.0 / 8.0;
        }
        else if (format == FrameConvert.RAW6)
        {
            return 6.0 / 8.0;
        }
        else if (format == FrameConvert.RAW7)
        {
            return 7.0 / 8.0;
        }
        else if (format == FrameConvert.RAW8)
        {
            return 8.0 / 8.0;
        }
        else if (format == FrameConvert.RAW10)
        {
            return 10.0 / 8.0;
        }
        else if (format == FrameConvert.RAW12)
        {
            return 12.0 / 8.0;
        }
        else if (format == FrameConvert.RAW14)
        {
            return 14.0 / 8.0;
        }
        else if (format == FrameConvert.RAW16)
        {
            return 16.0 / 8.0;
        }
        else if (format == FrameConvert.RAW20)
        {
            return 20.0 / 8.0;
        }

        else if (format == FrameConvert.RAW6_BAYER)
        {
            return 6.0 / 8.0;
        }
        else if (format == FrameConvert.RAW7_BAYER)
        {
            return 7.0 / 8.0;
        }
        else if (format == FrameConvert.RAW8_BAYER)
        {
            return 8.0 / 8.0;
        }
        else if (format == FrameConvert.RAW10_BAYER)
        {
            return 10.0 / 8.0;
        }
        else if (format == FrameConvert.RAW12_BAYER)
        {
            return 12.0 / 8.0;
        }
        else if (format == FrameConvert.RAW14_BAYER)
        {
            return 14.0 / 8.0;
        }
        else if (format == FrameConvert.RAW16_BAYER)
        {
            return 16.0 / 8.0;
        }
        else if (format == FrameConvert.RAW20_BAYER)
        {
            return 20.0 / 8.0;
        }
        else
        {
            // Unknown codes give 0.0; ExtractYUVPlane_8 then computes a zero line length.
            return 0.0;
        }
    }


    // Given format, return true if Bayer
    public static bool IsBayer(int format)
    {
        // A new array is built on each call and searched linearly.
        return new int[] {  FrameConvert.RAW7_BAYER,
                            FrameConvert.RAW8_BAYER,
                            FrameConvert.RAW10_BAYER,
                            FrameConvert.RAW12_BAYER,
                            FrameConvert.RAW14_BAYER,
                            FrameConvert.RAW16_BAYER,
                            FrameConvert.RAW20_BAYER }.Contains(format);
    }

    public static bool IsRaw(int format)
    {
        // True for the plain raw codes listed, or for any code IsBayer accepts.
        return new int[] {  FrameConvert.RAW7,
                            FrameConvert.RAW8,
                            FrameConvert.RAW10,
                            FrameConvert.RAW12,
                            FrameConvert.RAW14,
                            FrameConvert.RAW16,
                            FrameConvert.RAW20 }.Contains(format) || IsBayer( format );
    }

    public static bool IsRGB(int format)
    {
        // Set of packed RGB and BGR codes listed here, searched the same way.
        return new int[] {  RGB666_18,
                            RGB666_24,
                            RGB888_24,
                            BGR444_16,
                            BGR555_16,
                            BGR565_16,
                            BGR666_18,
                            BGR888_24,
                            RGB101010_30,
                            RGB121212_36 }.Contains(format);
    }

    // For these formats, the number of bits per pixel of the packed data
    // -1 for 420 formats whose line sizes vary, 0 if not known
    public static int BitsPerPixel(int format)
    {
        // Bits of packed data per pixel, used where a whole frame is sized as X*Y*bits/8, as in
        // the noConvert length check. The four line-alternating 4:2:0 codes return -1 because
        // their lines differ in length; unknown codes return 0.
        if (format == FrameConvert.RGB565_16
        ||  format == FrameConvert.BGR444_16
        ||  format == FrameConvert.BGR555_16
        ||  format == FrameConvert.BGR565_16)
        {
            return 16;
        }
        else if (format == FrameConvert.RGB666_18
            || format == FrameConvert.BGR666_18)
        {
            return 18;
        }
        else if (format == FrameConvert.RGB666_24
            || format == FrameConvert.RGB888_24
            || format == FrameConvert.BGR888_24)
        {
            return 24;
        }
        else if (format == FrameConvert.RGB101010_30)
        {
            return 30;
        }
        else if (format == FrameConvert.RGB121212_36)
        {
            return 36;
        }
        else if (format == FrameConvert.YUV422_10_12)
        {
            return 20;
        }
        else if (format == FrameConvert.YUV422_12)
        {
            return 24;
        }
        else if (format == FrameConvert.YUV420_8)
        {
            return -1;
        }
        else if (format == FrameConvert.YUV420_10)
        {
            return -1;
        }
        else if (format == FrameConvert.YUV420S_8)
        {
            return -1;
        }
        else if (format == FrameConvert.YUV420S_10)
        {
            return -1;
        }
        else if (format == FrameConvert.YUV420L_8)
        {
            // YUV420L_8 lines are all 3W/2 bytes, so a single figure of 12 holds.
            return 12;
        }
        else if (format == FrameConvert.YUV422_8)
        {
            return 16;
        }
        else if (format == FrameConvert.YUV422_10)
        {
            return 20;
        }
        else if (format == FrameConvert.RAW6)
        {
            return 6;
        }
        else if (format == FrameConvert.RAW7)
        {
            return 7;
        }
        else if (format == FrameConvert.RAW8)
        {
            return 8;
        }
        else if (format == FrameConvert.RAW10)
        {
            return 10;
        }
        else if (format == FrameConvert.RAW12)
        {
            return 12;
        }
        else if (format == FrameConvert.RAW14)
        {
            return 14;
        }
        else if (format == FrameConvert.RAW16)
        {
            return 16;
        }
        else if (format == FrameConvert.RAW20)
        {
            return 20;
        }

        else if (format == FrameConvert.RAW6_BAYER)
        {
            return 6;
        }
        else if (format == FrameConvert.RAW7_BAYER)
        {
            return 7;
        }
        else if (format == FrameConvert.RAW8_BAYER)
        {
            return 8;
        }
        else if (format == FrameConvert.RAW10_BAYER)
        {
            return 10;
        }
        else if (format == FrameConvert.RAW12_BAYER)
        {
            return 12;
        }
        else if (format == FrameConvert.RAW14_BAYER)
        {
            return 14;
        }
        else if (format == FrameConvert.RAW16_BAYER)
        {
            return 16;
        }
        else if (format == FrameConvert.RAW20_BAYER)
        {
            return 20;
        }
        else return 0;
    }


    /// <summary>
    /// Widens each RGB888 line by 2*overlap pixels by writing the pixels around the middle twice.
    /// With X=8 and overlap 1, the output line is pixels 0 1 2 3 4 3 4 5 6 7, ten pixels.
    /// </summary>
    public static int BuildOverlapFrame(FrameData frameData, int overlap)
    {
        int srcX = frameData.X;
        int srcY = frameData.Y;
        byte[] src = frameData.pixels;

        // 0 is accepted and leaves the frame untouched.
        if (overlap == 0)
        {
            return 0;
        }

        if (overlap < 0)
        {
            return ERR.RErr(-108, "Overlap setting cannot be negative");
        }

        // Keeps k, the restart point, at or after the start of the line.
        if (overlap > srcX / 2)
        {
            return ERR.RErr(-108, "Overlap setting is too large");
        }

        byte[] dst = new byte[3 * (srcX + 2 * overlap) * srcY];


        int i = 0;
        int j = 0;
        // k is the byte where the second half restarts (X/2 - overlap pixels in) and o is the
        // number of bytes copied first (X/2 + overlap pixels).
        int k = 3 * (srcX / 2 - overlap);
        int o = 3 * (srcX / 2 + overlap);
        for (int y = 0; y < srcY; y++)
        {
            for (int x = 0; x < o; x++)
            {
                dst[i++] = src[j++];
            }
            // Steps back 2*overlap pixels, that is o - k bytes, to re-read the overlap zone. The
            // second copy then runs to the line end, leaving j at the start of the next line.
            j -= 3 * (2 * overlap);
            for (int x = k; x < srcX * 3; x++)
            {
                dst[i++] = src[j++];
            }
        }

        frameData.pixels = dst;
        frameData.X += 2 * overlap;
        return 0;
    }

    /// <summary>
    /// Sets the target code on the frame before converting.
    /// </summary>
    public static int RGB888_To_FrameFormat(FrameData fd, int videoFormat)
    {
        fd.videoFormat = videoFormat;

        return RGB888_To_FrameFormat(fd);
    }

    /// <summary>
    /// Converts fd.pixels from RGB888 to fd.videoFormat and sets bitsPerPixel and bytesPerLine from
    /// the chosen packer. Returns 0 on success, the packer's negative code on failure, or -1 for an
    /// unknown code or any exception.
    /// </summary>
    public static int RGB888_To_FrameFormat(FrameData fd)
    {
        int r = 0;

        int format = fd.videoFormat;
        // pixels keeps the RGB888 input. Each packer receives fd.pixels by ref and assigns a newly
        // allocated array to it, so the input array is not written.
        byte[] pixels = fd.pixels;
        int X = fd.X;
        int Y = fd.Y;

        // frame is already in its final format, only check its length
        if (fd.noConvert)
        {
            // A frame built ready-made, for example by BuildTestPatFrame with noConvert set, is
            // only checked: X*Y*bitsPerPixel/8 must equal its byte count exactly.
            int len = X * Y * fd.bitsPerPixel / 8;
            if (pixels.Length != len)
                return ERR.RErr(-1, "RGB888_To_FrameFormat: noConvert frame has incorrect length ");
            return 0;
        }

        try
        {
            // All four 16 bit formats are handled here; BGR444 and BGR555 use their own packers.
            if (format == FrameConvert.RGB565_16 || format == FrameConvert.BGR565_16
                || format == FrameConvert.BGR444_16 || format == FrameConvert.BGR555_16)
            {
                if (format == FrameConvert.BGR444_16)
                {
                    r = RGB888_24_To_RGB444_16(pixels, X, Y, ref fd.pixels);
                }
                else if (format == FrameConvert.BGR555_16)
                {
                    r = RGB888_24_To_RGB555_16(pixels, X, Y, ref fd.pixels);
                }
                else if (fd.RGBBitOrder == 1)        // Annex A
                {
                    r = RGB888_24_To_RGB565_16_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    r = RGB888_24_To_RGB565_16(pixels, X, Y, ref fd.pixels);
                }
                if (r < 0) return r;
                // r is the packer's line length.
                fd.bitsPerPixel = 16;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.RGB666_18 ||
                format == FrameConvert.BGR666_18)
            {
                r = RGB888_24_To_RGB666_18(pixels, X, Y, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = 18;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.RGB666_24 ||
                     format == FrameConvert.RGB888_24 ||
                     format == FrameConvert.BGR888_24
                    )
            {
                // The three 24-bit codes are stored as the RGB888 buffer itself, with no
                // repacking.
                fd.bitsPerPixel = 24;
                fd.bytesPerLine = 3 * X;
                fd.pixels = pixels;
            }
            else if (format == FrameConvert.RGB101010_30)
            {
                if (fd.RGBBitOrder == 1)        // Annex A
                {
                    r = RGB888_24_To_RGB101010_30_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    r = RGB888_24_To_RGB101010_30(pixels, X, Y, ref fd.pixels);
                }
                if (r < 0) return r;
                fd.bitsPerPixel = 30;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.RGB121212_36)
            {
                if (fd.RGBBitOrder == 1)        // Annex A
                {
                    r = RGB888_24_To_RGB121212_36_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    r = RGB888_24_To_RGB121212_36(pixels, X, Y, ref fd.pixels);
                }
                if (r < 0) return r;
                fd.bitsPerPixel = 36;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV422_10_12)
            {
                r = RGB888_24_To_YUV422_12(pixels, X, Y, true, ref fd.pixels);
                if (r < 0) return r;
                // Both 12-bit 4:2:2 codes share one packer: YUV422_10_12 clears each sample's two
                // low bits and YUV422_12 keeps all twelve.
                fd.bitsPerPixel = 24;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV422_12)
            {
                r = RGB888_24_To_YUV422_12(pixels, X, Y, false, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = 24;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV420_8)
            {
                r = RGB888_24_To_YUV420_8(pixels, X, Y, false, ref fd.pixels);
                if (r < 0) return r;
                // -1 matches BitsPerPixel for the line-alternating 4:2:0 codes, and bytesPerLine
                // is the even line length returned by the packer.
                fd.bitsPerPixel = -1;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV420_10)
            {
                r = RGB888_24_To_YUV420_10(pixels, X, Y, false, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = -1;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV420S_8)
            {
                // The S code selects shiftChroma, which averages only the left column of each 2x2
                // block.
                r = RGB888_24_To_YUV420_8(pixels, X, Y, true, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = -1;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV420S_10)
            {
                r = RGB888_24_To_YUV420_10(pixels, X, Y, true, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = -1;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV420L_8)
            {
                r = RGB888_24_To_YUV420L_8(pixels, X, Y, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = 12;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV422_8)
            {
                r = RGB888_24_To_YUV422_8(pixels, X, Y, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = 16;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.YUV422_10)
            {
                r = RGB888_24_To_YUV422_10(pixels, X, Y, ref fd.pixels);
                if (r < 0) return r;
                fd.bitsPerPixel = 20;
                fd.bytesPerLine = r;
            }
            else if (format == FrameConvert.RAW6)
            {
                // The raw and Bayer helpers set bitsPerPixel and bytesPerLine themselves and
                // return 0.
                r = RGB888_To_Raw(fd, pixels, X, Y, 6);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW7)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 7);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW8)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 8);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW10)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 10);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW12)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 12);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW14)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 14);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW16)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 16);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW20)
            {
                r = RGB888_To_Raw(fd, pixels, X, Y, 20);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW6_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 6);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW7_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 7);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW8_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 8);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW10_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 10);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW12_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 12);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW14_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 14);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW16_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 16);
                if (r < 0) return r;
            }
            else if (format == FrameConvert.RAW20_BAYER)
            {
                r = RGB888_to_RawBayer(fd, pixels, X, Y, 20);
                if (r < 0) return r;
            }
            else
            {
                return -1;
            }
        }
        catch
        {
            // Any exception, such as an index past the end of a short input buffer, becomes -1.
            return -1;
        }

        return 0;

    }

    // RGB style formats that can be decoded
    public static bool VideoFormatDecodeSupported(int format)
    {
        // True for the eleven packed RGB and BGR codes listed. FrameFormat_To_RGB888 also decodes
        // YUV and Bayer codes that this list leaves out.
        return 
            format == FrameConvert.BGR444_16 ||
            format == FrameConvert.BGR555_16 ||
            format == FrameConvert.BGR565_16 ||
            format == FrameConvert.BGR666_18 || 
            format == FrameConvert.BGR888_24 || 
            format == FrameConvert.RGB888_24 ||
            format == FrameConvert.RGB666_24 ||
            format == FrameConvert.RGB565_16 ||
            format == FrameConvert.RGB666_18 || 
            format == FrameConvert.RGB101010_30 ||
            format == FrameConvert.RGB121212_36
            ;
    }

    // Convert any of left first, odd pixel order, odd line order to other states
    // non-RGB888_24 formats not supported and will return negative errors
    // modifies the pixels inside fd (FrameData) structure but not any other fields
    public static int DeinterleaveRGB888Frame(FrameData fd, bool leftFirst, bool pixDeinterleave, bool lineDeinterleave)
    {
        // Separates an interleaved RGB888 frame. With pixDeinterleave, the even and odd pixels of
        // each line go to its two halves; with lineDeinterleave, the even and odd lines go to the
        // top and bottom halves. Exactly one of the two flags must be set, and leftFirst decides
        // which stream goes first.
        int srcX = fd.X;
        int srcY = fd.Y;
        byte[] src = fd.pixels;

        // The buffer must be exactly 3*X*Y bytes.
        if (3 * srcX * srcY != src.Length)
        {
            return ERR.RErr(-1, "DeinterleaveRGB888Frame: error inconsistent FrameData settings");
        }
        if( pixDeinterleave == lineDeinterleave )
        {
            return ERR.RErr(-1, "DeinterleaveRGB888Frame: error inconsistent deinterleave arguments");
        }
        byte[] dst = new byte[src.Length];
        // fd.pixels is replaced only after the width and height checks pass.

        if (pixDeinterleave)
        {
            if (((srcX) & 1) != 0)
            {
                return ERR.RErr(-1, "DeinterleaveRGB888Frame: frame width must be an even number of pixels");
            }
            for (int iy = 0; iy < srcY; iy++)
            {
                // iSL and iFL start at pixels 0 and 1 of the source line; iSR and iFR start at the
                // beginning and the middle of the same line in dst.
                int iSL = (3 * srcX * iy);
                int iFL = iSL + 3;
                int iSR = (3 * srcX * iy);
                int iFR = iSR + 3 * srcX / 2;
                // The two destination starts are passed to Util.Swap with !leftFirst; this is the
                // only place leftFirst acts.
                Util.Swap<int>(ref iSR, ref iFR, !leftFirst);

                // For X=4, when the starts are not exchanged, the line p0 p1 p2 p3 becomes p0 p2
                // p1 p3. Each step copies one even and one odd pixel, then both source indices
                // skip a pixel.
                for (int ix = 0; ix < srcX / 2; ix++)
                {
                    for (int i = 0; i < 3; i++)        // copy whole pixels
                    {
                        dst[iSR++] = src[iSL++];
                        dst[iFR++] = src[iFL++];
                    }
                    iSL += 3;                       // skip the other pixel
                    iFL += 3;
                }
            }
        }
        else if( lineDeinterleave )
        {
            if (((srcY) & 1) != 0)
            {
                return ERR.RErr(-1, "DeinterleaveRGB888Frame: frame height must be an even number of pixels");
            }

            for( int iy = 0; iy < srcY / 2; iy++ )
            {
                int iSL = 3 * srcX * (2 * iy);
                int iFL = iSL + (3 * srcX);
                int iSR = 3 * srcX * iy;
                int iFR = iSR + (3 * srcX * srcY / 2);
                Util.Swap<int>(ref iSR, ref iFR, !leftFirst);

                System.Array.Copy(src, iSL, dst, iSR, 3 * srcX);
                System.Array.Copy(src, iFL, dst, iFR, 3 * srcX);
            }
        }
        fd.pixels = dst;
        return 0;
    }

    // Convert the frame from videoFormat to RGB888 format
    public static int FrameFormat_To_RGB888(FrameData fd, int videoFormat, bool inPlaceOK)
    {
        // Sets the source code on the frame before decoding.
        fd.videoFormat = videoFormat;

        return FrameFormat_To_RGB888(fd, inPlaceOK);
    }

    // Convert the frame's packed RGB, raw Bayer and YUV formats to RGB888 format
    // (YUV 420 data is interpolated)
    // can be done in place (if inPlaceOK is true)
    public static int FrameFormat_To_RGB888(FrameData fd, bool inPlaceOK)
    {
        // Decodes fd.pixels from fd.videoFormat to RGB888 and rewrites videoFormat, bitsPerPixel
        // and bytesPerLine. Depending on which decoder ran, success returns either 0 or a positive
        // line length, so callers test for a negative value. Codes with no branch return -313, and
        // exceptions return -1.
        int ret = 0;
        int format = fd.videoFormat;
        byte[] pixels = fd.pixels;
        int X = fd.X;
        int Y = fd.Y;

        try
        {
            // The 24-bit codes need no decoding; without inPlaceOK the frame gets a copy, so the
            // caller's array is not shared.
            if (format == FrameConvert.RGB888_24)
            {
                if (!inPlaceOK)
                {
                    fd.pixels = new byte[pixels.Length];
                    System.Array.Copy(pixels, fd.pixels, pixels.Length);
                }
            }
            else if (format == FrameConvert.RGB666_24)
            {
                if (!inPlaceOK)
                {
                    fd.pixels = new byte[pixels.Length];
                    System.Array.Copy(pixels, fd.pixels, pixels.Length);
                }
            }
            else if (format == FrameConvert.RGB666_18)
            {
                // On success these decoders leave their output in a newly allocated array assigned
                // through ref, so they do not write the input array.
                ret = RGB666_18_To_RGB888_24(pixels, X, Y, ref fd.pixels);
            }
            else if (format == FrameConvert.RGB101010_30)
            {
                if (fd.RGBBitOrder == 1)        // Annex A
                {
                    ret = RGB101010_30_To_RGB888_24_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    ret = RGB101010_30_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                }
            }
            else if (format == FrameConvert.RGB121212_36)
            {
                if (fd.RGBBitOrder == 1)        // Annex A
                {
                    ret = RGB121212_36_To_RGB888_24_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    ret = RGB121212_36_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                }
            }

            else if (format == FrameConvert.RGB565_16)
            {
                if (fd.RGBBitOrder == 1)        // Annex A
                {
                    ret = RGB565_16_To_RGB888_24_AnnexA(pixels, X, Y, ref fd.pixels);
                }
                else
                {
                    ret = RGB565_16_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                }
            }
            else if (format == FrameConvert.BGR444_16)
            {
                ret = RGB444_16_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                // BGR codes decode with the RGB bit layout and then exchange the R and B bytes in
                // fd.pixels.
                FrameConvert.SwapRGB888Components(fd.pixels, X, Y, true, ref fd.pixels);
            }
            else if (format == FrameConvert.BGR555_16)
            {
                ret = RGB555_16_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                FrameConvert.SwapRGB888Components(fd.pixels, X, Y, true, ref fd.pixels);
            }
            else if (format == FrameConvert.BGR565_16)
            {
                ret = RGB565_16_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                FrameConvert.SwapRGB888Components(fd.pixels, X, Y, true, ref fd.pixels);
            }
            else if (format == FrameConvert.BGR666_18)
            {
                ret = RGB666_18_To_RGB888_24(pixels, X, Y, ref fd.pixels);
                FrameConvert.SwapRGB888Components(fd.pixels, X, Y, true, ref fd.pixels);
            }
            else if (format == FrameConvert.BGR888_24)
            {
                // With inPlaceOK, the B and R bytes are exchanged in the input array itself.
                if (!inPlaceOK)
                {
                    fd.pixels = new byte[pixels.Length];
                }
                FrameConvert.SwapRGB888Components(pixels, X, Y, inPlaceOK, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW6_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 6, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW7_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 7, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW8_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 8, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW10_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 10, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW12_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 12, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW14_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 14, ref fd.pixels);
            }
            else if (format == FrameConvert.RAW16_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 16, ref fd.pixels);
            }

            else if (format == FrameConvert.RAW20_BAYER)
            {
                ret = ExtractBayerToRGB888(pixels, X, Y, fd.bayerType, 20, ref fd.pixels);
            }
            else if (
                     format == FrameConvert.YUV420L_8
                   || format == FrameConvert.YUV420_8
                   || format == FrameConvert.YUV420S_8
                   || format == FrameConvert.YUV422_8
                   || format == FrameConvert.YUV422_10
                   || format == FrameConvert.YUV420_10
                   || format == FrameConvert.YUV420S_10
                   || format == FrameConvert.YUV422_10_12
                   || format == FrameConvert.YUV422_12
                )
            {
                // All nine YUV codes take the same route: ExtractYUVPlane_8, then InterpolateUV,
                // then YUVPlane_8_To_RGB888_24.
                ret = YUV_To_RGB888_24(pixels, format, X, Y, ref fd.pixels);
            }
            else
            {
                // Plain RAW codes, DSC_COMPRESSED and NONVIDEO end up here.
                return -313;
            }

            // After the chosen branch, the frame is described as RGB888 with 3*X bytes per line.
            fd.videoFormat = FrameConvert.RGB888_24;
            fd.bitsPerPixel = 24;
            fd.bytesPerLine = 3 * X;
        }
        catch
        {
            return -1;
        }

        return ret;
    }
}
