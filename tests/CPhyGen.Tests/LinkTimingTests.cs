/*
 * Tests how the link settings on the form reach the instrument and how out-of-range values are
 * rejected, then saves named timing and DSC configurations through their dialogs. KeepingLink
 * snapshots the five fields listed in LinkFields before running a test body on the UI thread and
 * hands the body the lane, sub-link, HS rate and LP frequency controls. Afterwards it disconnects,
 * writes the saved values back and calls InitOtherFormState, even if the body failed. The dialog
 * tests nest WhenOpen handlers: the outer one works the configuration dialog and queues the inner
 * one, which answers the list dialog opened by that dialog's edit button. Each test restores what
 * it changes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelriTia;
using CPhyGen;
using CustomControls;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class LinkTimingTests
    {
        /// <summary>
        /// Order matters: old[i] is restored to LinkFields[i], and the settings test compares
        /// values in this same order.
        /// </summary>
        static readonly string[] LinkFields = { "m_laneCnt", "m_subLinkCnt", "m_DTMode", "m_hsBitRate", "m_lpClkFreq" };

        /// <summary>Runs a with the link settings of the form restored afterwards through its own controls.</summary>
        static void KeepingLink(Action<CPhyGenForm, ComboBox, ComboBox, TextBox, TextBox> a)
        {
            CPhyGenForm f = App.Form;
            // Values are read as boxed objects so that Set can write each one back unchanged,
            // whatever its type.
            object[] old = LinkFields.Select(n => Field<object>(f, n)).ToArray();
            App.Ui(() =>
            {
                ComboBox lanes = Field<ComboBox>(f, "LaneCntComboBox"), subs = Field<ComboBox>(f, "SubLinkCntComboBox");
                TextBox hs = Field<TextBox>(f, "HSBitRateTextBox"), lp = Field<TextBox>(f, "LPFreqTextBox");
                try { a(f, lanes, subs, hs, lp); }
                finally
                {
                    // Disconnecting first means a Connect made inside the body doesn't carry into
                    // other tests.
                    App.Main.Disconnect();
                    for (int i = 0; i < old.Length; i++)
                        Set(f, LinkFields[i], old[i]);
                    // Runs after all five fields are written back, so anything it sets from them
                    // uses the restored values.
                    Call(f, "InitOtherFormState");
                }
            });
        }

        [Fact]
        public void LinkSettingsReachTheInstrumentOnTheNextSend()
        {
            // A "Reset Trigger" command named lnk gives SendCommand something to send; RemoveCmds
            // deletes it in the finally block.
            Cmd c = AddCmd("lnk", "Reset Trigger");
            try
            {
                KeepingLink((f, lanes, subs, hs, lp) =>
                {
                    Assert.Equal(0, App.Main.Connect(1234));
                    // Index 1 is 2 lanes, for which sub-link counts 1 and 2 are offered.
                    lanes.SelectedIndex = 1;
                    Assert.Equal(new object[] { 1, 2 }, subs.Items.Cast<object>());
                    subs.SelectedIndex = 1;
                    Field<ComboBox>(f, "DTModeComboBox").SelectedIndex = 0;
                    hs.Text = "1500";
                    // Setting Text doesn't raise Leave, so the handler is called directly to parse
                    // the value, given in MHz.
                    Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                    lp.Text = "20";
                    Call(f, "LPFreqTextBox_Leave", lp, EventArgs.Empty);
                    // Expected order follows LinkFields: 2 lanes, 2 sub-links, DT mode 0, 1500 MHz
                    // stored as 1.5e9 and 20 MHz as 20e6.
                    Assert.Equal(new object[] { 2, 2, 0, 1.5e9, 20e6 }, LinkFields.Select(n => Field<object>(f, n)));
                    // The flag shows the changes are held for the next send rather than applied at
                    // once.
                    Assert.True(Field<bool>(f, "m_needSetupPG"));

                    // Sending pushes the pending settings: the measured rate reads back 1500 and
                    // the active lane count is 2 × 2 = 4, after which the flag is cleared.
                    Call(f, "SendCommand", c);
                    Assert.Equal("Command sent (lnk).", App.Main.GetStatus());
                    double rate = 0;
                    Assert.Equal(0, G.m_inst.MeasHSBitRate(ref rate));
                    Assert.Equal(1500, rate, 0);
                    Assert.Equal(4, G.m_inst.m_activeLaneCnt);  // 2 lanes on each of 2 sub-links
                    Assert.False(Field<bool>(f, "m_needSetupPG"));
                });
            }
            finally { RemoveCmds("lnk"); }
        }

        [Fact]
        public void LinkSettingsOutOfRangeAreRejected()
        {
            KeepingLink((f, lanes, subs, hs, lp) =>
            {
                // HS above the instrument maximum is clipped to it, with an error.
                hs.Text = "5000";
                Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                Assert.StartsWith("Error: HS bit rate out-of-range", App.Main.GetStatus());
                Assert.Equal(2.6e9, f.m_hsBitRate);
                Assert.Equal("2600.00", hs.Text);
                // Text that won't parse leaves the last good value both stored and displayed.
                hs.Text = "fast";
                Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                Assert.Equal("Error: invalid HS symbol rate fast", App.Main.GetStatus());
                Assert.Equal("2600.00", hs.Text);

                // LP outside 0.2-30 MHz keeps the previous frequency.
                double lpOld = f.m_lpClkFreq;
                // 50 MHz is refused and the box is rewritten from the kept value in MHz; for
                // example, 20e6 shows as "20.00".
                lp.Text = "50";
                Call(f, "LPFreqTextBox_Leave", lp, EventArgs.Empty);
                Assert.StartsWith("Error: LP frequency out of range", App.Main.GetStatus());
                Assert.Equal(lpOld, f.m_lpClkFreq);
                Assert.Equal((lpOld / 1e6).ToString("F2"), lp.Text);

                // Sub-links offered by lane count: 1 lane 1/2/4, 3 lanes only 1 (a 4 falls back to 1).
                lanes.SelectedIndex = 1;
                lanes.SelectedIndex = 0;
                subs.SelectedIndex = 2;
                Assert.Equal(4, f.m_subLinkCnt);
                lanes.SelectedIndex = 2;
                Assert.Equal(new object[] { 1 }, subs.Items.Cast<object>());
                Assert.Equal(1, f.m_subLinkCnt);
            });
        }

        [Fact]
        public void TimingDialogSavesANamedTimingTheFormUses()
        {
            CPhyGenForm f = App.Form;
            // Both fields are saved as plain objects and put back by reference in the finally
            // block.
            object oldTiming = Field<object>(f, "m_frameTiming"), oldList = Field<object>(f, "m_definedFrameTimings");
            string shown = null;
            try
            {
                App.Ui(() =>
                {
                    WhenOpen<TimingConfigurationDlg>(d =>
                    {
                        // Defaults refills the named timings, so "1280x720p" exists to be picked
                        // from the combo.
                        WhenOpen<ListDlg<FrameTiming>>(l => { Click(l, "DefaultsButton"); Click(l, "OKButton"); });
                        Click(d, "EditTimingListButton");
                        ComboBox combo = Field<ComboBox>(d, "ConfigComboBox");
                        combo.SelectedIndex = combo.FindStringExact("1280x720p");
                        TextBox rate = Field<TextBox>(d, "FrameRateTextBox");
                        rate.Text = "30";
                        Call(d, "ArgTextBox_Leave", rate, EventArgs.Empty);
                        // The name is queued before SaveButton, whose prompt takes it.
                        Enter("720p30");
                        Click(d, "SaveButton");
                        Click(d, "OKButton");
                    });
                    Call(f, "TimingConfigButton_Click", null, EventArgs.Empty);
                });
                FrameTiming t = Field<FrameTiming>(f, "m_frameTiming");
                // With 1980 × 750 totals at 30 frames per second, the pixel clock is 1980 × 750 ×
                // 30 = 44,550,000, which is 44.55e6.
                Assert.Equal(new object[] { "720p30", 1980, 750, 30.0 }, new object[] { t.name, t.HTotalPix, t.VTotalLines, t.frameRate });
                Assert.Equal(44.55e6, t.pixClk, 0);
                Assert.Contains(Field<List<FrameTiming>>(f, "m_definedFrameTimings"), x => x.name == "720p30");

                // Opened again, the dialog shows the form's timing as that named entry.
                App.Ui(() =>
                {
                    // On reopening, the test only reads the combo text to see which entry matches
                    // the form's timing.
                    WhenOpen<TimingConfigurationDlg>(d => shown = Field<ComboBox>(d, "ConfigComboBox").Text);
                    Call(f, "TimingConfigButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal("720p30", shown);
            }
            finally { Set(f, "m_frameTiming", oldTiming); Set(f, "m_definedFrameTimings", oldList); }
        }

        [Fact]
        public void DSCDialogSavesANamedConfigTheFormUses()
        {
            CPhyGenForm f = App.Form;
            DSCConfig oldConfig = f.m_DSCConfig;
            List<DSCConfig> oldList = f.m_definedDSCConfigs;
            string shown = null;
            // A static flag keeps the discard prompt from appearing; it is reset in the finally
            // block because it outlives the test.
            DSCConfigurationDlg.SuppressDiscardMsg = true;
            try
            {
                App.Ui(() =>
                {
                    WhenOpen<DSCConfigurationDlg>(d =>
                    {
                        // Defaults refills the named DSC configs, so 8bpc_10bpp can be picked; the
                        // count of 13 then covers the refilled entries plus my_dsc.
                        WhenOpen<ListDlg<DSCConfig>>(l => { Click(l, "DefaultsButton"); Click(l, "OKButton"); });
                        Click(d, "EditConfigListButton");
                        ComboBox combo = Field<ComboBox>(d, "ConfigComboBox");
                        combo.SelectedIndex = combo.FindStringExact("8bpc_10bpp");
                        TextBox height = Field<TextBox>(d, "SliceHeightTextBox");
                        height.Text = "16";
                        Call(d, "ArgTextBox_Leave", height, EventArgs.Empty);
                        Enter("my_dsc");
                        Click(d, "SaveButton");
                        Click(d, "OKButton");
                    });
                    // Searches every top-level menu's drop-down for an item whose text starts with
                    // "Configure DSC"; First throws if there is none.
                    ToolStripMenuItem item = App.Main.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                        .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(m => m.Text.StartsWith("Configure DSC"));
                    item.PerformClick();
                });
                Assert.Equal("my_dsc", f.m_DSCConfig.name);
                Assert.Equal(16, f.m_DSCConfig.sliceHeight);
                // The config file follows the chosen preset: 8bpc_10bpp gives rc_8bpc_10bpp.cfg,
                // while the name and slice height come from the saved edit.
                Assert.EndsWith("rc_8bpc_10bpp.cfg", f.m_DSCConfig.configFn);
                Assert.Equal(13, f.m_definedDSCConfigs.Count);

                App.Ui(() =>
                {
                    WhenOpen<DSCConfigurationDlg>(d => shown = Field<ComboBox>(d, "ConfigComboBox").Text);
                    // Reopened through ConfigDSC directly; the combo must show the saved name.
                    f.ConfigDSC();
                });
                Assert.Equal("my_dsc", shown);
            }
            finally { DSCConfigurationDlg.SuppressDiscardMsg = false; f.m_DSCConfig = oldConfig; f.m_definedDSCConfigs = oldList; }
        }
    }
}
