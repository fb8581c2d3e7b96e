using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using BelriTia;
using CPhyGen;
using Xunit;

namespace CPhyGen.Tests
{
    /// <summary>
    /// DSC compress/uncompress through DSCCodec, offline (serial 0, so licence option 11 passes).
    /// </summary>
    public class DscTests
    {
        static string Tmp(string ext) { return FileIO.TempFileWithExt(ext); }

        // Minimal big-endian DPX: 2048-byte header, 8-bit RGB (descriptor 50), unpadded lines.
        static string MakeDpx(int w, int h)
        {
            byte[] d = new byte[2048 + w * h * 3];
            Action<int, int> be32 = (off, v) => { for (int i = 0; i < 4; i++) d[off + i] = (byte)(v >> (24 - 8 * i)); };
            d[0] = (byte)'S'; d[1] = (byte)'D'; d[2] = (byte)'P'; d[3] = (byte)'X';
            be32(4, 2048);
            be32(772, w);
            be32(776, h);
            d[800] = 50;
            d[803] = 8;
            be32(808, 2048);
            for (int i = 2048; i < d.Length; i++)
                d[i] = (byte)(i * 7);
            string fn = Tmp(".dpx");
            File.WriteAllBytes(fn, d);
            return fn;
        }

        static DSCConfig Config(int sliceWidth, int sliceHeight)
        {
            return new DSCConfig { configFn = Path.Combine(FileIO.AppDir(), "rc_8bpc_8bpp.cfg"), sliceWidth = sliceWidth, sliceHeight = sliceHeight };
        }

        static int Encode(Util.CallbackS cb, string fnIn, DSCConfig cfg, string fnOut, bool rbSwap)
        {
            return App.Ui(() => DSCCodec.DSCEncode(cb, "", fnIn, cfg.configFn, fnOut, DSCCodec.BuildDSCEncodeOverrideArgs(cfg, false, rbSwap)));
        }

        [Fact]
        public void EncodeThenDecodeKeepsPictureAndSliceSizes()
        {
            Assert.Equal(0, G.m_serNum);
            string dpx = MakeDpx(64, 16), dsc = Tmp(".dsc"), png = Tmp(".png"), dsc2 = Tmp(".dsc");
            DSCConfig cfg = Config(16, 8);

            Assert.Equal(0, Encode(null, dpx, cfg, dsc, false));
            DSCImage img = null;
            Assert.Equal(0, DSCCodec.ParseDSCFile(dsc, false, ref img));
            Assert.Equal(new[] { 64, 16, 16, 8, 8, 8, 4, 64 },
                new[] { img.picWidth, img.picHeight, img.sliceWidth, img.sliceHeight, img.bitsPerComponent, img.bitsPerPixel, img.chunksPerLine, img.chunkCnt });
            // vbr_enable is bit 2 of PPS byte 4 (file byte 8); a VBR file is refused, not read as CBR.
            byte[] vbr = File.ReadAllBytes(dsc);
            vbr[8] |= 0x04;
            string dscVbr = Tmp(".dsc");
            File.WriteAllBytes(dscVbr, vbr);
            Assert.Equal(-1, DSCCodec.ParseDSCFile(dscVbr, false, ref img));
            Assert.Contains("vbr", ERR.m_errorMsg);

            // Ctrl+U / RPC 429: decode to DPX, then ImageMagickServer converts it to PNG.
            Assert.Equal(0, App.Ui(() => App.Form.DSCUncompressFile(dsc, png)));
            using (Bitmap b = new Bitmap(png))
                Assert.Equal(new Size(64, 16), b.Size);

            // A non-DPX input is converted to DPX first (-dpxbugs); the PPS-only run (as GetOrGeneratePPS does for a DPX) gives the PPS alone.
            Assert.Equal(0, Encode(null, png, cfg, dsc2, true));
            Assert.Equal(0, DSCCodec.ParseDSCFile(dsc2, false, ref img));
            Assert.Equal(new[] { 64, 16, 16 }, new[] { img.picWidth, img.picHeight, img.sliceWidth });
            FrameData fd = null;
            Assert.Equal(0, App.Ui(() => DSCCodec.CompressFrame(null, "", dpx, Config(32, 4), true, ref fd)));
            Assert.Equal(0, DSCCodec.ParsePPS(fd.dscImage.ppsBuf, 0, ref img));
            Assert.Equal(new[] { 64, 16, 32, 4, 2 }, new[] { img.picWidth, img.picHeight, img.sliceWidth, img.sliceHeight, img.chunksPerLine });

            foreach (string f in new[] { dpx, dsc, png, dsc2, dscVbr })
                File.Delete(f);
        }

        [Fact]
        public void UncompressToPngKeepsColours()
        {
            // A DPX made by ImageMagick, red at top-left on blue, compressed as a DPX frame is and
            // uncompressed to PNG (RPC 429); then that PNG compressed (through ImageMagickServer) and
            // uncompressed again.
            string dpx = Tmp(".dpx"), dsc = Tmp(".dsc"), png = Tmp(".png"), png2 = Tmp(".png");
            Process.Start("convert", "-size 96x32 xc:blue -fill red -draw \"rectangle 0,0 47,15\" \"" + dpx + "\"").WaitForExit();
            foreach (var (src, dst) in new[] { (dpx, png), (png, png2) })
            {
                FrameData fd = null;
                Assert.Equal(0, App.Ui(() => DSCCodec.CompressFrame(null, "", src, Config(32, 8), false, ref fd)));
                Assert.Equal(0, DSCCodec.WriteDSCFile(fd.dscImage, dsc));
                Assert.Equal(0, App.Ui(() => App.Form.DSCUncompressFileVerbose(dsc, dst)));
                using (Bitmap b = new Bitmap(dst))
                    Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, new[] { b.GetPixel(0, 0).ToArgb(), b.GetPixel(95, 31).ToArgb() });
            }
            // A conversion that the helper can't make (no such folder) fails.
            Assert.Equal(-1, App.Ui(() => App.Form.DSCUncompressFile(dsc, Path.Combine(Tmp(""), "x.png"))));
            foreach (string f in new[] { dpx, dsc, png, png2 })
                File.Delete(f);
        }

        [Fact]
        public void AbortAndMissingInputFail()
        {
            // Abort while encoding: the status file is deleted, the codec stops and leaves no output.
            string dpx = MakeDpx(2048, 1024), dsc = Tmp(".dsc");
            Assert.Equal((int)CmdRetVal.ABORT_FLAG, Encode(s => DSCCodec.Abort(), dpx, Config(64, 8), dsc, false));
            Assert.Equal("Aborted.", ERR.m_errorMsg);
            Assert.False(File.Exists(dsc));
            File.Delete(dpx);

            // Missing input: DSCEncode refuses it, and the uncompress job fails.
            string missing = Tmp(".dpx");
            Assert.Equal(-1, Encode(null, missing, Config(64, 8), dsc, false));
            Assert.Contains("DPX file does not exist", ERR.m_errorMsg);
            Assert.Equal(-1, App.Ui(() => App.Form.DSCUncompressFile(Tmp(".dsc"), Tmp(".png"))));
            // An empty .dsc file is an error, not an exception.
            string empty = Tmp(".dsc");
            File.WriteAllBytes(empty, new byte[0]);
            DSCImage img = null;
            Assert.Equal(-1, DSCCodec.ParseDSCFile(empty, true, ref img));
            File.Delete(empty);
        }
    }
}
