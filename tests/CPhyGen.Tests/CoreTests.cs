using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BelriTia;
using CPhyGen;
using Xunit;

namespace CPhyGen.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SerialCfgReadsBackWhatItWrote()
        {
            // Settings and .cfg files are one Xfer sequence run for writing, then for reading.
            string fn = Path.GetTempFileName();
            try
            {
                int i = -7; string s = "name"; double d = 1.25e6; bool b = true; string n = null;
                List<string> list = new List<string> { "a", "b" };
                SerialCfg cfg = new SerialCfg(fn, true);
                cfg.Xfer(ref i); cfg.Xfer(ref s); cfg.Xfer(ref d); cfg.Xfer(ref b); cfg.Xfer(ref n); cfg.Xfer(ref list);
                cfg.Close();
                Assert.False(cfg.m_error);

                int i2 = 0; string s2 = ""; double d2 = 0; bool b2 = false; string n2 = "x"; List<string> list2 = null; int extra = 42;
                cfg = new SerialCfg(fn, false);
                cfg.Xfer(ref i2); cfg.Xfer(ref s2); cfg.Xfer(ref d2); cfg.Xfer(ref b2); cfg.Xfer(ref n2); cfg.Xfer(ref list2);
                Assert.False(cfg.m_error);
                // Reading past the end (an older, shorter file) sets m_error and keeps the value.
                cfg.Xfer(ref extra);
                cfg.Close();
                Assert.Equal(new object[] { -7, "name", 1.25e6, true, null }, new object[] { i2, s2, d2, b2, n2 });
                Assert.Equal(list, list2);
                Assert.True(cfg.m_error);
                Assert.Equal(42, extra);

                // A missing file is an error, and the variables keep their values.
                cfg = new SerialCfg(fn + ".missing", false);
                cfg.Xfer(ref i2);
                Assert.True(cfg.m_error);
                Assert.Equal(-7, i2);
            }
            finally { File.Delete(fn); }
        }

        [Fact]
        public void RErrRecordsAndErrIDNames()
        {
            int code = ERR.m_errorCode; string msg = ERR.m_errorMsg;
            try
            {
                Assert.Equal(ERR.m_BAD_RPC_CMD, ERR.RErr(ERR.m_BAD_RPC_CMD, "Error: bad"));
                Assert.Equal(ERR.m_BAD_RPC_CMD, ERR.m_errorCode);
                Assert.Equal("Error: bad", ERR.m_errorMsg);
                Assert.Equal("Error -173 (m_BAD_RPC_CMD)", ERR.ErrID(-173));
                Assert.Equal("Error -12345 ()", ERR.ErrID(-12345));
            }
            finally { ERR.m_errorCode = code; ERR.m_errorMsg = msg; }
        }

        [Fact]
        public void ParsingHelpersTakeScriptAndSettingsForms()
        {
            int v = 0;
            // Radix overrides: 0x prefix, h / d / b suffix.
            foreach (var c in new[] { ("0x1F", 31), ("1Fh", 31), ("31d", 31), ("101b", 5), ("-12", -12), ("FFFFFFFFh", -1) })
            {
                Assert.True(Util.ParseIntRadix(c.Item1, ref v), c.Item1);
                Assert.Equal(c.Item2, v);
            }
            // Bad text gives the default and false; blank text the default and true.
            Assert.False(Util.ParseIntRadix("12x", 7, ref v));
            Assert.Equal(7, v);
            Assert.True(Util.ParseIntRadix(" ", 8, ref v));
            Assert.Equal(8, v);
            Assert.False(Util.ParseInt("0x10", 3, ref v));
            Assert.Equal(3, v);
            Assert.True(Util.ParseHexInt("0x10", ref v));
            Assert.Equal(16, v);
            Assert.False(Util.ParseHexInt("G1", ref v));

            double d = 0;
            Assert.True(Util.ParseDouble("1.5", 0, 1e6, ref d));
            Assert.Equal(1.5e6, d);
            Assert.False(Util.ParseDouble("fast", 2.0, 1e6, ref d));
            Assert.Equal(2.0, d);

            // Lists: separators, comments, range check with the error recorded.
            int[] vals;
            Assert.Equal(3, Util.ParseIntRadixList("1, 0x10\t1Fh // rest", "Lane:", out vals));
            Assert.Equal(new[] { 1, 16, 31 }, vals);
            byte[] bytes;
            Assert.True(Util.ParseByteRadixList("1 256", "Data:", 10, out bytes) < 0);
            Assert.Contains("256", ERR.m_errorMsg);

            Assert.Equal(new[] { "SET_OPT", "1", "a b" }, FileIO.SplitLineIntoTokens("SET_OPT 1 \"a b\" // x", true));
        }

        [Fact]
        public void MsgBoxAutoResponseGivesTheDefaultButton()
        {
            // During RPC no box waits: each answers its default button.
            bool saved = MsgBox.m_autoResponseEnable;
            MsgBox.m_autoResponseEnable = true;
            try
            {
                Assert.True(MsgBox.YesNo("Replace?", "Confirm", MsgBox.Icon.Warning));
                Assert.True(MsgBox.OKCancel("Go on?", "Confirm", 1));
                Assert.False(MsgBox.YesNo("Discard?", "Confirm", MessageBoxDefaultButton.Button2));
                Assert.False(MsgBox.OKCancel("Discard?", "Confirm", MessageBoxDefaultButton.Button2));
            }
            finally { MsgBox.m_autoResponseEnable = saved; }
        }
    }
}
