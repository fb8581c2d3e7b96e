/*
 * Handles the form's configuration controls and the actions behind them for the pattern generator.
 * It parses the HS rate and LP frequency boxes, keeps the lane and sub-link combo boxes
 * consistent, opens the configuration dialogs and applies their results, enables or disables
 * controls while the instrument is busy, works out bytes per pixel for the current command, and
 * compresses or uncompresses DSC files. State lives in form fields such as m_hsBitRate,
 * m_lpClkFreq, m_laneCnt and m_subLinkCnt, and m_needSetupPG is raised whenever a change affects
 * the generator setup. Combo handlers do nothing while m_lock is set. Failures return negative
 * codes with ERR's message, which is shown on the status line.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using BelriTia;
using CustomControls;
using Util = BelriTia.Util;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        #region Functions
        /// <summary>
        /// When focus leaves an argument box, the command is re-extracted into m_saveCmd. It is
        /// redisplayed with the modified flag only when extraction returns 0, so a failed
        /// extraction leaves the display unchanged.
        /// </summary>
        void ArgTextBox_Leave(object sender, EventArgs e)
        {
            UpdateStatusMsg();
            if (ExtractCmd(ref m_saveCmd, false, true) == 0)
                DisplayCmd(m_saveCmd, m_cmdModified);
        }

        /// <summary>
        /// Takes the rate in bits per second, or reads it from the text box in MHz when fromTextBox
        /// is set ("2.5" becomes 2.5e6). The instrument writes the accepted rate into m_hsBitRate,
        /// and a negative check only reports its message. On a parse failure the error code becomes
        /// -108 and the old rate stays. In every case the box is rewritten from m_hsBitRate with
        /// two decimals, so invalid text is replaced.
        /// </summary>
        void SetHSBitRate(double hsBitRate, bool fromTextBox, bool clearStatus)
        {
            if (clearStatus)
                UpdateStatusMsg();

            try
            {
                if (fromTextBox)
                    hsBitRate = Convert.ToDouble(HSBitRateTextBox.Text) * 1e6;
                if (m_inst.CheckUserHSBitRate(hsBitRate, ref m_hsBitRate) < 0)
                    G.mainFrm.Status(ERR.m_errorMsg);

                // Timing is recomputed after every check, unlike SetLPFreq, which recomputes only
                // when the frequency changes.
                m_CPhyTiming.ComputeActual(m_hsBitRate, m_lpClkFreq);
            }
            catch
            {
                ERR.m_errorCode = -108;
                G.mainFrm.Status(string.Format("Error: invalid HS symbol rate {0}", HSBitRateTextBox.Text));
            }
            HSBitRateTextBox.Text = (m_hsBitRate / 1e6).ToString("F2");
        }

        /// <summary>
        /// Works like SetHSBitRate but checks the 0.2 to 30 MHz range itself, bounds included. A
        /// value outside the range falls back to the current m_lpClkFreq. For example, "45" gives
        /// 45e6, which exceeds 30e6, so the old value is kept and redisplayed.
        /// </summary>
        void SetLPFreq(double freq, bool fromTextBox)
        {
            UpdateStatusMsg();

            try
            {
                if (fromTextBox)
                    freq = Convert.ToDouble(LPFreqTextBox.Text) * 1e6;

                if (freq < .2e6 || freq > 30e6)
                {
                    ERR.m_errorCode = -108;
                    G.mainFrm.Status(string.Format(
                            "Error: LP frequency out of range.(Valid range: 0.2-30 MHz))", freq));
                    freq = m_lpClkFreq;
                }

                // Only a real change raises m_needSetupPG and recomputes timing, so leaving the
                // box without editing it changes nothing.
                if (m_lpClkFreq != freq)
                {
                    m_needSetupPG = true;
                    m_lpClkFreq = freq;
                    m_CPhyTiming.ComputeActual(m_hsBitRate, m_lpClkFreq);
                }
            }
            catch
            {
                ERR.m_errorCode = -108;
                G.mainFrm.Status(string.Format("Error: invalid LP frequency {0}", LPFreqTextBox.Text));
            }
            LPFreqTextBox.Text = (m_lpClkFreq / 1e6).ToString("F2");
        }

        void HSBitRateTextBox_Leave(object sender, EventArgs e)
        {
            // The 0 is ignored because fromTextBox is true and the value is read from the box.
            SetHSBitRate(0, true, true);
        }


        void LPFreqTextBox_Leave(object sender, EventArgs e)
        {
            // The 0 is ignored because the frequency is parsed from LPFreqTextBox.
            SetLPFreq(0, true);
        }

        private void DTModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns at once while m_lock is set, so no state is touched.
            if (m_lock)
                return;

            UpdateStatusMsg();
            // When nothing is selected (-1), the first entry is selected so that m_DTMode always
            // holds a valid index.
            if (DTModeComboBox.SelectedIndex == -1)
                DTModeComboBox.SelectedIndex = 0;

            if (m_DTMode != DTModeComboBox.SelectedIndex)
            {
                m_DTMode = DTModeComboBox.SelectedIndex;
            }

            DisplayCurrentCmdArguments();
        }

        private void LaneCntComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock)
                return;

            UpdateStatusMsg();
            if (LaneCntComboBox.SelectedIndex == -1)
                LaneCntComboBox.SelectedIndex = 0;

            // The lane count is the index plus one, so index 0 means 1 lane. A change raises
            // m_needSetupPG and passes the count on to G.m_dphyPkt.
            if (m_laneCnt != LaneCntComboBox.SelectedIndex + 1)
            {
                m_needSetupPG = true;
                m_laneCnt = LaneCntComboBox.SelectedIndex + 1;
                G.m_dphyPkt.LaneCnt = m_laneCnt;
            }

            int subLinkCntIndex = 0;

            // The sub-link list is rebuilt for the lane count. It always holds 1, adds 2 below 3
            // lanes, and adds 4 only for 1 lane. So 1 lane gives [1,2,4], 2 lanes give [1,2], and
            // 3 or more give [1]. The previous m_subLinkCnt is kept if it is still offered;
            // otherwise index 0 selects 1.
            SubLinkCntComboBox.Items.Clear();
            SubLinkCntComboBox.Items.Add(1);
            if (m_laneCnt < 3)
            {
                SubLinkCntComboBox.Items.Add(2);
                if (m_subLinkCnt == 2)
                    subLinkCntIndex = 1;
            }
            if (m_laneCnt == 1)
            {
                SubLinkCntComboBox.Items.Add(4);
                if (m_subLinkCnt == 4)
                    subLinkCntIndex = 2;
            }

            // Assigning the selection after Items.Clear raises the sub-link handler, which sets
            // m_subLinkCnt to the value now shown. For example, it drops to 1 when 4 is no longer
            // offered.
            SubLinkCntComboBox.SelectedIndex = subLinkCntIndex;

            DisplayCurrentCmdArguments();

        }

        private void SubLinkCntComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_lock) return;

            UpdateStatusMsg();

            int index = SubLinkCntComboBox.SelectedIndex;
            if (index == -1) index = 0;
            
            // The item is read instead of the index because the same index stands for different
            // counts depending on the lane count. Only an int item updates m_subLinkCnt.
            object item = SubLinkCntComboBox.Items[index];

            if (item is int) m_subLinkCnt = (int)item;
            
            // Setup is flagged even when the selected count did not change.
            m_needSetupPG = true;
        }

        public void ConfigureInst()
        {
            // All controls and the abort button are disabled while SetupInst runs. Re-enabling
            // afterwards restores the saved HS box state and turns abort back on.
            EnableAllControlsAndAbort(false, false);
            G.mainFrm.Status("Configuring instrument...");
            SetupInst();
            EnableAllControlsAndAbort(true, true);
            G.mainFrm.UpdateMenus();
        }

        /// <summary>
        /// When the dialog reports no change, m_dsiToPG is set back to the stored m_pgConfig.
        /// Otherwise a new HWConfig is built from the dialog's config. Either way the result is
        /// sent to the hardware.
        /// </summary>
        void ProcessConfigDlgResult(ConfigDlg dlg)
        {
            //when canceled, restore timing on the Dsi PG board
            if (!dlg.m_changed)
            {
                m_dsiToPG.SetHWConfig(m_pgConfig);
            }
            else
            {
                m_pgConfig = new HWConfig(dlg.m_config);
            }
            m_dsiToPG.SendHWConfig(m_pgConfig);

            // The instrument is set up again only when a serial number is present (nonzero) and
            // the generator is idle.
            if (G.m_serNum != 0 && m_inst.IsPGIdle())
                SetupInst();
        }

        void HostEvtButton_Click(object sender, EventArgs e)
        {
            m_inst.HostEvent();
            G.mainFrm.Status("Host event sent.");
        }

        void ConfigButton_Click(object sender, EventArgs e)
        {
            G.mainFrm.Status("");

            // The dialog gets the current hardware config and the C-PHY maximum skew delay. Its
            // result is processed after the modal dialog closes.
            ConfigDlg configDlg = new ConfigDlg(m_pgConfig, m_CPhyTiming.m_maxSkewDelay);
            configDlg.ShowDialog(this);
            ProcessConfigDlgResult(configDlg);

        }

        private void TimingConfigButton_Click(object sender, EventArgs e)
        {
            TimingConfigurationDlg.SuppressDiscardMsg = m_suppressDiscardTimingMsg;

            // If the current command has no pixel size, bytesPerPix stays 0, because
            // GetCurrentBytesPerPix clears it first.
            double bytesPerPix = 0;
            GetCurrentBytesPerPix(null, true, ref bytesPerPix);
            TimingConfigurationDlg timingConfigDlg = new TimingConfigurationDlg(m_standard,
                    m_frameTiming, m_definedFrameTimings, m_laneCnt, bytesPerPix);

            timingConfigDlg.m_sortTimings = m_sortFrameTimings;
            timingConfigDlg.ShowDialog(this);

            //process TimingConfigDlg results
            if (timingConfigDlg.m_changed)
            {
                m_sortFrameTimings = timingConfigDlg.m_sortTimings;
                m_definedFrameTimings = timingConfigDlg.m_definedFrameTimings;
                SetFrameTiming(timingConfigDlg.m_frameTiming);
            }
        }

        public void ConfigDSC()
        {
            DSCConfigurationDlg dlg = new DSCConfigurationDlg(m_DSCConfig, m_definedDSCConfigs);

            dlg.m_sortConfigs = m_sortDSCConfigs;
            dlg.ShowDialog(this);

            // As with frame timings, the dialog's lists and selection replace the form's only when
            // m_changed is set.
            if (dlg.m_changed)
            {
                m_sortDSCConfigs = dlg.m_sortConfigs;
                m_definedDSCConfigs = dlg.m_definedConfigs;
                m_DSCConfig = dlg.m_config;
                DisplayCurrentCmdArguments();
            }
        }


        public void ConfigCPhyTiming()
        {
            // Every defined timing first receives the current HS rate and LP frequency, so the
            // dialog works with the link's present rates.
            foreach (CPhyTiming timing in m_definedCPhyTimings)
            {
                timing.m_hsBitRate = m_hsBitRate;
                timing.m_lpFreq = m_lpClkFreq;
            }

            CPhyConfiguration dlg = new CPhyConfiguration(m_CPhyTiming, m_definedCPhyTimings,
                        m_sortCPhyTimings, m_standard);
            dlg.ShowDialog(this);

            //process CPhyConfiguration results
            if (dlg.m_changed)
            {
                m_sortCPhyTimings = dlg.m_sortTimings;
                m_definedCPhyTimings = dlg.m_definedTimings;
                SetCPhyTiming(dlg.m_timing);
            }
        }

        /// <summary>
        /// For a ".dsc" file (any case), bits per pixel come from the parsed file. Otherwise they
        /// come from the BITS_PER_PIXEL setting of the given config. Either value is divided by 8,
        /// so 12 bits gives 1.5 bytes. Returns 0, or a negative code from parsing, a null config or
        /// a missing setting.
        /// </summary>
        public int GetDSCCompressionBytesPerPix(string imageFn, DSCConfig dscConfig, ref double bytesPerPix)
        {
            if (imageFn != null && Path.GetExtension(imageFn).ToUpper() == ".DSC")
            {
                DSCImage dscImg = null;
                int retVal = DSCCodec.ParseDSCFile(imageFn, true, ref dscImg);
                if (retVal < 0)
                {
                    return retVal;
                }
                bytesPerPix = dscImg.bitsPerPixel / 8.0;
            }
            else
            {
                if (dscConfig == null)
                {
                    return ERR.RErr(-1, "Error: compression configuration is null ");
                }
                int bitsPerPix = 0;
                if (!dscConfig.ParseConfigForSetting("BITS_PER_PIXEL", true, ref bitsPerPix))
                {
                    return ERR.m_errorCode;
                }
                bytesPerPix = bitsPerPix / 8.0;
            }

            return 0;
        }

        /// <summary>
        /// Clears bytesPerPix first and optionally replaces cmd with the current command.
        /// Write-memory commands use m_wmVideoFormat; others ask the packet builder. A CSI
        /// compression command's bit count takes priority. Next, a positive video format is used,
        /// through GetDSCCompressionBytesPerPix for DSC or FrameConvert's average otherwise.
        /// Anything else is reported as a non-video command, and a zero result is also an error.
        /// </summary>
        public int GetCurrentBytesPerPix(Cmd cmd, bool getCurrentCmd, ref double bytesPerPix)
        {
            bytesPerPix = 0;
            int videoFormat = 0;
            int retVal = 0;

            if (getCurrentCmd)
            {
                cmd = GetCurrentCmd();
            }

			if (cmd == null || cmd.cmdDef == null) {
				return ERR.RErr (-1, "GetCurrentBytesPerPix: received null command");
			}

            int cmdCode = cmd.cmdDef.cmdCode;
            int bitsPerPixel = 0;

            if (cmd.IsWriteMemCmd(m_standard)) {
                videoFormat = m_wmVideoFormat;
            }
            else {
                G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref videoFormat);
            }
            
            if (G.m_dphyPkt.IsCSICompressionVideoCmd(cmdCode, m_standard, ref bitsPerPixel))
            {
                bytesPerPix = bitsPerPixel / 8.0;
            }
            else if (videoFormat > 0)
            {
                if (videoFormat == (int)VideoFormat.DSCCompression)
                {
                    retVal = GetDSCCompressionBytesPerPix(cmd.fileName, m_DSCConfig, ref bytesPerPix);
                    if (retVal < 0)
                    {
                        return retVal;
                    }
                }
                else
                {
                    bytesPerPix = FrameConvert.AvgBytesPerPixel(videoFormat);
                }
            }
            else
            {
                return ERR.RErr(-1, "GetCurrentBytesPerPix: received non-video command");
            }

            if (bytesPerPix == 0)
            {
                return ERR.RErr(-1, "Error: can't determine pixel size for current video format");
            }
            return 0;
        }

        /// <summary>
        /// Walks child controls recursively. Labels are skipped and Panels are recursed into.
        /// Matching is by exact type name, so a type derived from Panel under another name is
        /// switched as a whole.
        /// </summary>
        public void EnableControls(Control control, bool enabled)
        {
            foreach (Control c in control.Controls)
            {
                if (c.GetType().Name == "Label")
                    continue;
                else if (c.GetType().Name == "Panel")
                    EnableControls(c, enabled);
                else
                    c.Enabled = enabled;
            }
        }

        public void EnableAllControlsAndAbort(bool enabled, bool abortEnabled)
        {
            // The status timer stops while controls are disabled and restarts when they are
            // enabled again.
            m_globalCtlEnable = enabled;
            if (!enabled)
            {
                m_statusTimer.Stop();
            }
            else
            {
                m_statusTimer.Start();
            }

            // The HS box's own state is saved before the blanket disable. The enable pass would
            // otherwise turn it on when it should stay off.
            if (!enabled) m_hsBitRateTextBoxEnable = HSBitRateTextBox.Enabled;

            EnableControls(this, enabled);

            // The abort button follows abortEnabled rather than enabled, and ResetStatusButton is
            // always left enabled.
            StopPGButton.Enabled = abortEnabled;
            ResetStatusButton.Enabled = true;

            if (enabled)
            {
                HSBitRateTextBox.Enabled = m_hsBitRateTextBoxEnable;
                EnableMacroButtons(m_macro);

                // Under the generic standard these four controls stay disabled even when
                // everything else is enabled.
                if (m_standard == DSIToPG.GENERIC_STANDARD)
                {
                    //these controls will be enabled by CSI support
                    DTModeComboBox.Enabled = false;
                    LPFreqTextBox.Enabled = false;
                    TimingConfigButton.Enabled = false;
                    MacroButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// For a non-video command (format below 0), the rate is simply m_hsBitRate. Otherwise
        /// m_frameTiming is updated in place with the DSI flag, bytes per pixel and lane count, and
        /// its HS bit rate is returned. This changes the form's frame timing as a side effect.
        /// </summary>
        int GetHSSymRateForCmd(Cmd cmd, bool getCurrentCmd, ref double hsSymRate)
        {
            int videoFormat = 0;
            if (getCurrentCmd)
                cmd = GetCurrentCmd();
            G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref videoFormat);

            //default if non-video command is current command
            if (videoFormat < 0)
            {
                hsSymRate = m_hsBitRate;
            }
            else
            {
                double bytesPerPix = 0;
                int retVal = GetCurrentBytesPerPix(cmd, getCurrentCmd, ref bytesPerPix);
                if (retVal < 0)
                {
                    return retVal;
                }
                m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                hsSymRate = m_frameTiming.HSBitRate;        //return bit rate
            }
            return 0;
        }

        private void SetFrameTiming(FrameTiming timing)
        {
            // A null timing gives a default FrameTiming, so m_frameTiming is never null
            // afterwards.
            if (timing == null)
                m_frameTiming = new FrameTiming();
            else
                m_frameTiming = new FrameTiming(timing);
            DisplayCurrentCmdArguments();
        }

        private void SetCPhyTiming(CPhyTiming timing)
        {
            // The timing is always rebuilt with the current HS rate and LP frequency, optionally
            // based on the given timing. It is then handed to the packet builder and flags setup.
            if (timing == null)
                m_CPhyTiming = new CPhyTiming("", m_hsBitRate, m_lpClkFreq);
            else
                m_CPhyTiming = new CPhyTiming("", m_hsBitRate, m_lpClkFreq, timing);
            

            G.m_dphyPkt.SetCPhyTiming(m_CPhyTiming);
            m_needSetupPG = true;
        }

        private void BTACombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Marks the command as modified unless the change happened while m_lock was set.
            if (!m_lock) SetCmdModified(true);
        }

        private void DTModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_lock) SetCmdModified(true);
        }

        void CmdNameCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void RestartButton_Click(object sender, EventArgs e)
        {
            SendCommand(null, true, false);
        }

        private void GetDUTRespButton_Click(object sender, EventArgs e)
        {
            m_dsiToPG.ReadDUTResponse();
            // The status tick runs at once so the new DUT response appears without waiting for the
            // timer.
            statusTimerTick(null, null);
            
        }

        public void StatusReset()
        {
            // Clears instrument status and DUT capture, then refreshes the status display
            // immediately.
            m_inst.ResetAllStatus();

            m_dsiToPG.ResetDUTCapture();
            statusTimerTick(null, null);
            G.mainFrm.Status("Status reset.");

        }

        void StatusResetButton_Click(object sender, EventArgs e)
        {
            StatusReset();
        }

        void TrigEvtButton_Click(object sender, EventArgs e)
        {
            // The status message reports only this first trigger call; the result of the second
            // call is not checked.
            if (m_inst.SendTrigCmd(4) < 0)
                G.mainFrm.Status("Error sending trigger pulse.");
            else
                G.mainFrm.Status("Trigger pulse sent.");

            m_inst.SendTrigCmd((int)TrigCmdCode.Trig);
        }

        public void PGAbort()
        {
            //abort compression routine.
            DSCCodec.m_abort = true;
            m_dsiToPG.SetAbort(true);
            if (!m_sendingCmd)
            {
                StopPG(false);
            }
        }

        void PGAbortButton_Click(object sender, EventArgs e)
        {
            PGAbort();
        }

        private void ViewDUTResponseButton_Click(object sender, EventArgs e)
        {
            DataDisplayDlg displayDlg = new DataDisplayDlg("DUT Response", null,
                 m_dsiToPG.m_DUTRespData, 2, true, 256);
             displayDlg.ShowDialog();
        }

        public void ShowTestPatOptions()
        {
            TestPatHelpDlg dlg = new TestPatHelpDlg("Test Pattern Naming Syntax");
            dlg.ShowDialog();
        }

        public void ShowKeyOptions()
        {
            KeyHelpDlg keyDlg = new KeyHelpDlg("Keyboard Functions");
            keyDlg.ShowDialog();
        }

        public void ShowImageKeyPress()
        {
            // Names starting with "USERFRAME" (any case) are refused. Test pattern names and
            // existing files are shown at the active size from m_frameTiming, and the status is
            // cleared after the dialog closes.
            string saveImgFn = FileNameTextBox.Text;

            if (saveImgFn.ToUpper().StartsWith("USERFRAME"))
            {
                G.mainFrm.Status(string.Format("Display of USERFRAME buffer is not supported."));
                return;
            }

            if (FrameConvert.IsTestPatName(saveImgFn) || File.Exists(saveImgFn))
            {
                string statusMsg = "Preparing image for display...";

                ImageViewDlg imageDlg = new ImageViewDlg(G.mainFrm.Status, statusMsg,
                    saveImgFn, saveImgFn, m_frameTiming.HActivePix, m_frameTiming.VActiveLines);

                imageDlg.ShowDialog();

                G.mainFrm.Status(string.Format(""));
            }
            else
            {
                G.mainFrm.Status(string.Format("Image file \"{0}\" does not exist", saveImgFn));
            }

        }

        public void DSCCompressFile()
        {
            string srcFn = FileNameTextBox.Text;
            string dscFn = "";
            // The save dialog opens in the source file's folder with a .dsc filter. Cancelling
            // reports and stops.
            if (!FileIO.BrowseSaveFile(FileIO.GetDir(srcFn), ".dsc", ref dscFn, new string[] { "dsc" }))
            {
                G.mainFrm.Status("Canceled.");
                return;
            }

            DSCCompressFileVerbose(srcFn, dscFn);
        }

        public int DSCCompressFileVerbose(string srcFn, string dscFn)
        {
            G.mainFrm.Status(string.Format("Compressing frame..."));
            // Reports progress and the outcome on the status line and passes the return code
            // through unchanged.
            int retVal = DSCCompressFile(srcFn, dscFn);
            if (retVal < 0)
            {
                G.mainFrm.Status(ERR.m_errorMsg);
                return retVal;
            }

            G.mainFrm.Status("Frame compressed and saved to " + dscFn);
            return retVal;
        }

        public int DSCCompressFile(string srcFn, string dscFn)
        {
            Cmd cmd = new Cmd();

            //find compressed pixel stream command
            if (m_standard != STD.DSI)
            {
                return ERR.RErr(-1, "Error: DSC compression is only supported in the DSI standard");
            }
            if (Path.GetExtension(dscFn).ToUpper() != ".DSC")
            {
                return ERR.RErr(-1, "Error: compression file must have .DSC extension.");
            }
            cmd.cmdDef = CmdDefs.FindCmdDef("Compressed Pixel Stream", m_standard);
            if (cmd.cmdDef == null)
            {
                return ERR.RErr(-1, "Internal error: can't find compressed pixel stream command definition");
            }
            cmd.fileName = srcFn;

            FrameData[] frameData = null;

            // Builds one frame in DSC format using the current frame timing and rescaling setting.
            // The first frame's dscImage is then written out.
            int retVal = BuildFrameData(cmd, 1, (int)VideoFormat.DSCCompression, 
                0, false, false, 0, 0, m_bayerType, false, 
                m_allowImageRescaling, false, m_frameTiming, ref frameData);

            if (retVal < 0)
            {
                return ERR.RErr(-1, string.Format("Error {0} building compressed frame: {1}",
                    retVal, ERR.m_errorMsg));
            }

            retVal = DSCCodec.WriteDSCFile(frameData[0].dscImage, dscFn);
            return retVal;
        }

        public void DSCUncompressFile()
        {
            string dscFn = FileNameTextBox.Text;
            string dstFn = "";
            if (!FileIO.BrowseSaveFile(FileIO.GetDir(dscFn), "", ref dstFn, new string[0]))
            {
                G.mainFrm.Status("Canceled.");
                return;
            }

            DSCUncompressFileVerbose(dscFn, dstFn);
        }

        public int DSCUncompressFileVerbose(string dscFn, string dstFn)
        {
            G.mainFrm.Status(string.Format("Uncompressing frame..."));
            // Reports progress and the outcome on the status line and returns the code unchanged.
            int retVal = DSCUncompressFile(dscFn, dstFn);
            if (retVal < 0)
            {
                G.mainFrm.Status(ERR.m_errorMsg); ;
                return retVal;
            }

            G.mainFrm.Status("Frame uncompressed and saved to " + dstFn);
            return retVal;
        }

        public int DSCUncompressFile(string dscFn, string dstFn)
        {
            if (Path.GetExtension(dscFn).ToUpper() != ".DSC")
            {
                return ERR.RErr(-1,
                    string.Format("Error uncompressing frame:  source file must have \"dsc\" extension"));
            }

            // Destination extensions are compared upper-case against this list, so ".tif" is
            // rejected while ".tiff" is accepted.
            string[] supportedExtensions = new string[]
            {
                ".BMP",
                ".DPX",
                ".JPG",
                ".TIFF",
                ".PNG",
                ".GIF",
            };

            string ext = Path.GetExtension(dstFn).ToUpper();
            if (!supportedExtensions.Contains<string>(ext))
            {
                return ERR.RErr(-1,
                    string.Format("Error uncompressing frame:  unsupported destination file extension (expected dpx, bmp, jpg, tiff, png, gif)"));
            }

            // Decoding always produces DPX. It goes straight to the destination for ".dpx", and
            // otherwise to a temporary file that is converted afterwards.
            string dpxFn = FileIO.TempFileWithExt(".dpx");
            if (ext == ".DPX")
            {
                dpxFn = dstFn;
            }

            // Abort state is on only while decoding, and an ABORT_FLAG result is reported as
            // "Aborted." rather than as an error.
            SetAbortProcessState(true);
            int retVal = DSCCodec.DSCDecode(G.mainFrm.Status, "Decoding DSC file...", dscFn, dpxFn, true, ext != ".DPX");
            SetAbortProcessState(false);
            if (retVal < 0)
            {
                if (retVal == (int)CmdRetVal.ABORT_FLAG)
                    return ERR.RErr(retVal, "Aborted.");
                else
                return ERR.RErr(-1,
                    string.Format("Error {0} uncompressing frame: {1}", retVal, ERR.m_errorMsg));
            }
            
            if (ext != ".DPX")
            {
                retVal = DSCCodec.FileConvertImage(dpxFn, dstFn);
                if (retVal < 0)
                    return ERR.RErr(-1,
                        string.Format("Error {0} saving uncompressed frame to file", retVal));
            }
            return retVal;
        }
        #endregion Functions

        #region Generated code

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
