using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelriTia;
using CPhyGen;
using CustomControls;
using Xunit;

namespace CPhyGen.Tests
{
    public class LinkTimingTests
    {
        static readonly string[] LinkFields = { "m_laneCnt", "m_subLinkCnt", "m_DTMode", "m_hsBitRate", "m_lpClkFreq" };

        /// <summary>Runs a with the link settings of the form restored afterwards through its own controls.</summary>
        static void KeepingLink(Action<CPhyGenForm, ComboBox, ComboBox, TextBox, TextBox> a)
        {
            CPhyGenForm f = App.Form;
            object[] old = LinkFields.Select(n => (object)f.GetType().GetField(n).GetValue(f)).ToArray();
            App.Ui(() =>
            {
                ComboBox lanes = UiDrive.F<ComboBox>(f, "LaneCntComboBox"), subs = UiDrive.F<ComboBox>(f, "SubLinkCntComboBox");
                TextBox hs = UiDrive.F<TextBox>(f, "HSBitRateTextBox"), lp = UiDrive.F<TextBox>(f, "LPFreqTextBox");
                try { a(f, lanes, subs, hs, lp); }
                finally
                {
                    App.Main.Disconnect();
                    for (int i = 0; i < old.Length; i++)
                        f.GetType().GetField(LinkFields[i]).SetValue(f, old[i]);
                    UiDrive.Call(f, "InitOtherFormState");
                }
            });
        }

        [Fact]
        public void LinkSettingsReachTheInstrumentOnTheNextSend()
        {
            Cmd c = UiDrive.AddCmd("lnk", "Reset Trigger");
            try
            {
                KeepingLink((f, lanes, subs, hs, lp) =>
                {
                    Assert.Equal(0, App.Main.Connect(1234));
                    lanes.SelectedIndex = 1;
                    Assert.Equal(new object[] { 1, 2 }, subs.Items.Cast<object>());
                    subs.SelectedIndex = 1;
                    UiDrive.F<ComboBox>(f, "DTModeComboBox").SelectedIndex = 0;
                    hs.Text = "1500";
                    UiDrive.Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                    lp.Text = "20";
                    UiDrive.Call(f, "LPFreqTextBox_Leave", lp, EventArgs.Empty);
                    Assert.Equal(new object[] { 2, 2, 0, 1.5e9, 20e6 }, LinkFields.Select(n => f.GetType().GetField(n).GetValue(f)));
                    Assert.True(UiDrive.F<bool>(f, "m_needSetupPG"));

                    UiDrive.Call(f, "SendCommand", c);
                    Assert.Equal("Command sent (lnk).", App.Main.GetStatus());
                    double rate = 0;
                    Assert.Equal(0, G.m_inst.MeasHSBitRate(ref rate));
                    Assert.Equal(1500, rate, 0);
                    Assert.Equal(4, G.m_inst.m_activeLaneCnt);  // 2 lanes on each of 2 sub-links
                    Assert.False(UiDrive.F<bool>(f, "m_needSetupPG"));
                });
            }
            finally { UiDrive.RemoveCmds("lnk"); }
        }

        [Fact]
        public void LinkSettingsOutOfRangeAreRejected()
        {
            KeepingLink((f, lanes, subs, hs, lp) =>
            {
                // HS above the instrument maximum is clipped to it, with an error.
                hs.Text = "5000";
                UiDrive.Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                Assert.StartsWith("Error: HS bit rate out-of-range", App.Main.GetStatus());
                Assert.Equal(2.6e9, f.m_hsBitRate);
                Assert.Equal("2600.00", hs.Text);
                hs.Text = "fast";
                UiDrive.Call(f, "HSBitRateTextBox_Leave", hs, EventArgs.Empty);
                Assert.Equal("Error: invalid HS symbol rate fast", App.Main.GetStatus());
                Assert.Equal("2600.00", hs.Text);

                // LP outside 0.2-30 MHz keeps the previous frequency.
                double lpOld = f.m_lpClkFreq;
                lp.Text = "50";
                UiDrive.Call(f, "LPFreqTextBox_Leave", lp, EventArgs.Empty);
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
            object oldTiming = UiDrive.F<object>(f, "m_frameTiming"), oldList = UiDrive.F<object>(f, "m_definedFrameTimings");
            string shown = null;
            try
            {
                App.Ui(() =>
                {
                    UiDrive.WhenOpen<TimingConfigurationDlg>(d =>
                    {
                        UiDrive.WhenOpen<ListDlg<FrameTiming>>(l => { UiDrive.Click(l, "DefaultsButton"); UiDrive.Click(l, "OKButton"); });
                        UiDrive.Click(d, "EditTimingListButton");
                        ComboBox combo = UiDrive.F<ComboBox>(d, "ConfigComboBox");
                        combo.SelectedIndex = combo.FindStringExact("1280x720p");
                        TextBox rate = UiDrive.F<TextBox>(d, "FrameRateTextBox");
                        rate.Text = "30";
                        UiDrive.Call(d, "ArgTextBox_Leave", rate, EventArgs.Empty);
                        UiDrive.Enter("720p30");
                        UiDrive.Click(d, "SaveButton");
                        UiDrive.Click(d, "OKButton");
                    });
                    UiDrive.Call(f, "TimingConfigButton_Click", null, EventArgs.Empty);
                });
                FrameTiming t = UiDrive.F<FrameTiming>(f, "m_frameTiming");
                Assert.Equal(new object[] { "720p30", 1980, 750, 30.0 }, new object[] { t.name, t.HTotalPix, t.VTotalLines, t.frameRate });
                Assert.Equal(44.55e6, t.pixClk, 0);
                Assert.Contains(UiDrive.F<List<FrameTiming>>(f, "m_definedFrameTimings"), x => x.name == "720p30");

                // Opened again, the dialog shows the form's timing as that named entry.
                App.Ui(() =>
                {
                    UiDrive.WhenOpen<TimingConfigurationDlg>(d => shown = UiDrive.F<ComboBox>(d, "ConfigComboBox").Text);
                    UiDrive.Call(f, "TimingConfigButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal("720p30", shown);
            }
            finally { UiDrive.Set(f, "m_frameTiming", oldTiming); UiDrive.Set(f, "m_definedFrameTimings", oldList); }
        }

        [Fact]
        public void DSCDialogSavesANamedConfigTheFormUses()
        {
            CPhyGenForm f = App.Form;
            DSCConfig oldConfig = f.m_DSCConfig;
            List<DSCConfig> oldList = f.m_definedDSCConfigs;
            string shown = null;
            DSCConfigurationDlg.SuppressDiscardMsg = true;
            try
            {
                App.Ui(() =>
                {
                    UiDrive.WhenOpen<DSCConfigurationDlg>(d =>
                    {
                        UiDrive.WhenOpen<ListDlg<DSCConfig>>(l => { UiDrive.Click(l, "DefaultsButton"); UiDrive.Click(l, "OKButton"); });
                        UiDrive.Click(d, "EditConfigListButton");
                        ComboBox combo = UiDrive.F<ComboBox>(d, "ConfigComboBox");
                        combo.SelectedIndex = combo.FindStringExact("8bpc_10bpp");
                        TextBox height = UiDrive.F<TextBox>(d, "SliceHeightTextBox");
                        height.Text = "16";
                        UiDrive.Call(d, "ArgTextBox_Leave", height, EventArgs.Empty);
                        UiDrive.Enter("my_dsc");
                        UiDrive.Click(d, "SaveButton");
                        UiDrive.Click(d, "OKButton");
                    });
                    ToolStripMenuItem item = App.Main.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                        .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(m => m.Text.StartsWith("Configure DSC"));
                    item.PerformClick();
                });
                Assert.Equal("my_dsc", f.m_DSCConfig.name);
                Assert.Equal(16, f.m_DSCConfig.sliceHeight);
                Assert.EndsWith("rc_8bpc_10bpp.cfg", f.m_DSCConfig.configFn);
                Assert.Equal(13, f.m_definedDSCConfigs.Count);

                App.Ui(() =>
                {
                    UiDrive.WhenOpen<DSCConfigurationDlg>(d => shown = UiDrive.F<ComboBox>(d, "ConfigComboBox").Text);
                    f.ConfigDSC();
                });
                Assert.Equal("my_dsc", shown);
            }
            finally { DSCConfigurationDlg.SuppressDiscardMsg = false; f.m_DSCConfig = oldConfig; f.m_definedDSCConfigs = oldList; }
        }
    }
}
