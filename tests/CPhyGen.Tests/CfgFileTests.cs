/*
 * Checks command files and application settings. SaveCfgFile and ReadCfgFile on MainForm write and
 * read the command list with its button names, and the private XferAppSettings writes or reads
 * settings depending on its bool. Restoring wraps the command-file tests: it switches to DSI and
 * snapshots the list and the recorded cfg name. Afterwards it puts the list back, blanks every
 * button, refreshes buttons and labels and resets the name, so a loaded file leaves no trace for
 * other tests. Files live in the temp folder and are deleted at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class CfgFileTests
    {
        static List<Cmd> CurList() { return Field<List<Cmd>>(App.Form, "m_curCmdList"); }

        /// <summary>
        /// Buttons of all pages sit in one array, 30 to a page, so index 94 is button 4 of page 3
        /// (3 × 30 + 4).
        /// </summary>
        static Button Btn(int i) { return Field<Button[]>(App.Form, "m_cmdButtonsAllPages")[i]; }

        /// <summary>Runs body in DSI with an empty list, then restores list, buttons and cfg name.</summary>
        static void Restoring(Action body)
        {
            CPhyGenForm form = App.Form;
            List<Cmd> saved = null;
            string cfgName = null;
            // The list is copied because SetList clears and refills the form's own list object in
            // place; a plain reference would be emptied with it.
            App.Ui(() => { form.SetStandard(0, true, false); saved = new List<Cmd>(CurList()); cfgName = Field<string>(App.Main, "m_configFileName"); });
            try { body(); }
            finally
            {
                App.Ui(() =>
                {
                    CmdEditTests.SetList(saved);
                    // Buttons are blanked before ExchangeButtonCmds and UpdateCmdButtonLabels run,
                    // so names set by a test do not survive the restore.
                    for (int i = 0; i < CPhyGenForm.BUTTON_TOTAL_COUNT; i++) Btn(i).Text = CPhyGenForm.UNASSIGNED;
                    form.ExchangeButtonCmds(false);
                    form.UpdateCmdButtonLabels();
                    Set(App.Main, "m_configFileName", cfgName);
                });
            }
        }

        [Fact]
        public void CfgSavedThenLoadedGivesSameCommandsAndButtons()
        {
            string fn = Path.Combine(Path.GetTempPath(), "jobsA_cmds.cfg");
            Restoring(() =>
            {
                App.Ui(() =>
                {
                    // The default list has five commands, and buttons on two different pages are
                    // named, so the file has to carry button names beyond the first page.
                    CmdEditTests.SetList(App.Form.CmdListDefaultCallback());
                    Btn(0).Text = "ULPS";
                    Btn(94).Text = "Color On";
                    Assert.True(App.Main.SaveCfgFile(fn));
                });
                Assert.Equal(fn + " saved.", CmdEditTests.StatusText());

                // Emptying list and buttons before reading makes every value asserted next come
                // from the file.
                App.Ui(() => { CmdEditTests.SetList(new Cmd[0]); Btn(0).Text = Btn(94).Text = CPhyGenForm.UNASSIGNED; });
                Assert.True(App.Ui(() => App.Main.ReadCfgFile(fn, true)));
                Assert.Equal(fn + " loaded.", CmdEditTests.StatusText());
                App.Ui(() =>
                {
                    Assert.Equal(new[] { "ULPS", "Color Off", "Color On", "Shutdown Periph", "Turn On Periph" }, CurList().Select(c => c.name));
                    Assert.Equal("fh", CurList()[0].argVals[0]);
                    Assert.Equal("Color Mode On", CurList()[2].cmdDef.name);
                    Assert.Equal("ULPS", Btn(0).Text);
                    Assert.Equal("Color On", Btn(94).Text);
                    Assert.Equal("CPhyGenCtl - jobsA_cmds.cfg", App.Main.Text);
                });
            });
            File.Delete(fn);
        }

        [Fact]
        public void RecentFilesMenuLoadsAFileAndDropsAMissingOne()
        {
            string fn = Path.Combine(Path.GetTempPath(), "jobsA_recent.cfg"), gone = Path.Combine(Path.GetTempPath(), "jobsA_gone.cfg");
            Restoring(() => App.Ui(() =>
            {
                ToolStripMenuItem file = Field<ToolStripMenuItem>(App.Main, "fileMenu"), recent = Field<ToolStripMenuItem>(App.Main, "fileRecentMenu");
                Func<int, ToolStripItem> entry = i => file.DropDownItems[file.DropDownItems.IndexOf(recent) + 1 + i];
                CmdEditTests.SetList(App.Form.CmdListDefaultCallback());
                Assert.True(App.Main.SaveCfgFile(fn));
                // Saving gone last makes it entry 1. Once it is deleted, clicking it fails and the
                // default answer removes it, which moves fn up to entry 1.
                Assert.True(App.Main.SaveCfgFile(gone));
                File.Delete(gone);
                CmdEditTests.SetList(new Cmd[0]);
                Assert.Equal("&1  " + gone, entry(0).Text);
                entry(0).PerformClick();                    // can't be read: the default answer drops it
                Assert.Equal("&1  " + fn, entry(0).Text);
                entry(0).PerformClick();
                Assert.Equal(5, CurList().Count);
                Assert.Equal("CPhyGenCtl - jobsA_recent.cfg", App.Main.Text);
                Field<ToolStripMenuItem>(App.Main, "clearMRUFilesToolStripMenuItem").PerformClick();
                Assert.True(recent.Available);
            }));
            File.Delete(fn);
        }

        [Fact]
        public void ShippedDefaultCfgLoadsAndIsNotRecordedAsTheCfgName()
        {
            string fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.cfg");
            Restoring(() =>
            {
                // Starting from one command shows that reading default.cfg replaces the list. The
                // shipped file leaves it empty, the recorded name stays empty and the title has no
                // file part.
                App.Ui(() => CmdEditTests.SetList(App.Form.CmdListDefaultCallback().Take(1)));
                Assert.True(App.Ui(() => App.Main.ReadCfgFile(fn, false)));
                App.Ui(() =>
                {
                    Assert.Empty(CurList());
                    Assert.Equal("", Field<string>(App.Main, "m_configFileName"));
                    Assert.Equal("CPhyGenCtl", App.Main.Text);
                });
            });
        }

        [Fact]
        public void MissingOrMalformedCfgGivesErrorAndKeepsCommands()
        {
            string bad = Path.Combine(Path.GetTempPath(), "jobsA_bad.cfg");
            File.WriteAllText(bad, "not a command file");
            Restoring(() =>
            {
                App.Ui(() => CmdEditTests.SetList(App.Form.CmdListDefaultCallback().Take(1)));
                // A file that is not a command file and a path that does not exist fail the same
                // way: false, an "Error reading" status and the single ULPS command untouched.
                foreach (string fn in new[] { bad, Path.Combine(Path.GetTempPath(), "jobsA_none.cfg") })
                {
                    Assert.False(App.Ui(() => App.Main.ReadCfgFile(fn, true)));
                    Assert.Equal("Error reading " + fn, CmdEditTests.StatusText());
                    Assert.Equal("ULPS", App.Ui(() => Assert.Single(CurList()).name));
                }
            });
            File.Delete(bad);
        }

        [Fact]
        public void OldVersionCfgIsReadAndUpgraded()
        {
            // fileVer 3 (< CMD_FILE_VERSION): command lists, then button commands as Cmd lists.
            string fn = Path.Combine(Path.GetTempPath(), "jobsA_old.cfg");
            Func<string, string, string, Cmd> old = (name, def, arg0) =>
            {
                Cmd c = new Cmd();
                c.name = name;
                c.cmdDef = new CmdDef();
                c.cmdDef.name = def;
                c.cmdDef.argCnt = 1;
                c.cmdDef.argNames[0] = arg0;
                c.argVals[0] = "1FFh";
                return c;
            };
            List<Cmd> dsi = new List<Cmd> { old("bta", "Bus Turn Around", "VirtChan[1:0]"), old("lp", "LP Sequence", "LPValue[11:0]") };
            List<Cmd> dsiButtons = new List<Cmd> { null, dsi[0] };
            List<Cmd> csi = new List<Cmd> { old("cust", "Custom Long Command", "DataID[7:0]") };
            List<Cmd> none = new List<Cmd>();
            int ver = 3;
            // The SerialCfg is opened with true and its Xfer calls write. Their order is the file
            // layout: version 3, DSI commands, DSI button commands (none on button 0, bta on
            // button 1), CSI commands, then three empty lists.
            SerialCfg w = new SerialCfg(fn, true);
            w.Xfer(ref ver); w.Xfer(ref dsi); w.Xfer(ref dsiButtons); w.Xfer(ref csi); w.Xfer(ref none); w.Xfer(ref none); w.Xfer(ref none);
            w.Close();

            Restoring(() =>
            {
                Assert.True(App.Ui(() => App.Main.ReadCfgFile(fn, false)));
                App.Ui(() =>
                {
                    Assert.Equal("Send BTA", CurList()[0].cmdDef.name);
                    Assert.Equal("VC", CurList()[0].cmdDef.argNames[0]);
                    Assert.Equal("LPValue[15:0]", CurList()[1].cmdDef.argNames[0]);
                    // 1FFh read as three 3-bit groups is 7, 7, 7; written as 4-bit groups that is
                    // 777h.
                    Assert.Equal("777h", CurList()[1].argVals[0]);      // 3-bit fields widened to 4 bits
                    Assert.Equal("bta", Btn(1).Text);
                    // The old button list becomes button names, so button 1 shows bta both on the
                    // button and in m_DSIButtonCmdNames.
                    Assert.Equal("bta", App.Form.m_DSIButtonCmdNames[1]);
                    Cmd cust = Field<List<Cmd>>(App.Form, "m_CSICmdList")[0];
                    Assert.Equal("Custom Short Or Long Command", cust.cmdDef.name);
                    Assert.Equal(0xFC, cust.cmdDef.cmdCode);
                    // Restoring only puts the DSI list back, so the upgraded CSI list is emptied
                    // here by hand.
                    Field<List<Cmd>>(App.Form, "m_CSICmdList").Clear();      // not bound while DSI is shown
                });
            });
            File.Delete(fn);
        }

        [Fact]
        public void StartWithoutAppConfigReadsShippedDefaultWithValidTiming()
        {
            // What ReadAppSettings(true) reads beside the program when App.Config is missing.
            string fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultApp.Config");
            string saved = Path.Combine(Path.GetTempPath(), "jobsA_saved.Config");
            App.Ui(() =>
            {
                // The current settings are written to a temp file first and read back in finally,
                // so the shipped defaults replace them only during the test. UpdateColors(false)
                // then reapplies the restored colors.
                Assert.True((bool)Call(App.Main, "XferAppSettings", saved, true));
                try
                {
                    // A fresh FrameTiming makes the asserted timing values come from the file
                    // rather than from the running program.
                    Set(App.Form, "m_frameTiming", new FrameTiming());
                    Assert.True((bool)Call(App.Main, "XferAppSettings", fn, false));
                    FrameTiming t = Field<FrameTiming>(App.Form, "m_frameTiming");
                    Assert.Equal("640x480p", t.name);
                    Assert.Equal(800, t.HTotalPix);
                    // pixClk is in Hz; scaled by 1e-6 it is compared as 25.17 MHz to two decimal
                    // places.
                    Assert.Equal(25.17, t.pixClk * 1e-6, 2);
                    Assert.Equal(5, Field<List<FrameTiming>>(App.Form, "m_definedFrameTimings").Count);
                    Assert.Equal(0, G.m_serNum);
                }
                finally
                {
                    Call(App.Main, "XferAppSettings", saved, false);
                    App.Main.UpdateColors(false);
                    File.Delete(saved);
                }
            });
        }

        [Fact]
        public void AppSettingsWrittenAtExitAreReadAtNextStart()
        {
            // Xfer(fn, true) writes the settings to fn and Xfer(fn, false) reads them; both run on
            // the UI thread and return the method's success.
            Func<string, bool, bool> Xfer = (fn, write) => App.Ui(() => (bool)Call(App.Main, "XferAppSettings", fn, write));
            CPhyGenForm form = App.Form;
            string fn1 = Path.Combine(Path.GetTempPath(), "jobsA_App.Config");
            double rate = form.m_hsBitRate;
            bool scramble = form.m_scramble;
            Color tab = Clr.TabBgClr;
            try
            {
                App.Ui(() => { form.m_hsBitRate = 250e6; form.m_scramble = true; Clr.TabBgClr = Color.Orange; });
                Assert.True(Xfer(fn1, true));
                // Values are overwritten between the write and the read, so the asserts after
                // reading prove each came from the file.
                App.Ui(() => { form.m_hsBitRate = 1e6; form.m_scramble = false; Clr.TabBgClr = Color.Black; });
                Assert.True(Xfer(fn1, false));
                Assert.Equal(250e6, form.m_hsBitRate);
                Assert.True(form.m_scramble);                       // last field of version 5
                // Colors are compared by ToArgb because a Color built from values is not Equal to
                // the named Color.Orange, even with the same ARGB.
                Assert.Equal(Color.Orange.ToArgb(), Clr.TabBgClr.ToArgb());

                // Neither App.Config nor DefaultApp.Config: the read fails and the values stay.
                Assert.False(Xfer(fn1 + ".none", false));
                // A file that exists but holds no valid settings also fails and leaves the values
                // the earlier read set.
                File.WriteAllText(fn1, "garbage");
                Assert.False(Xfer(fn1, false));
                Assert.Equal(250e6, form.m_hsBitRate);
            }
            finally
            {
                // The rate, scramble flag and tab color noted at the start are put back, since
                // these settings are shared by the whole run.
                App.Ui(() => { form.m_hsBitRate = rate; form.m_scramble = scramble; Clr.TabBgClr = tab; });
                File.Delete(fn1);
            }
        }
    }
}
