/*
 * Edits one video frame timing for a DSI or CSI link and manages a named list of timing
 * definitions. SetData writes a FrameTiming into the controls. GetData parses them back, checks
 * them and recomputes derived values through FrameTiming's update methods. Almost every field's
 * Leave event and every selector's change event calls CheckDefaultTiming, which does a
 * GetData/SetData round trip and then calls UpdateConfigCombo so the combo shows the matching
 * definition or "<custom>". Because writing controls raises those same events, m_settingData makes
 * the handlers return early while code fills the form. OK hands the parsed timing back through
 * m_frameTiming and m_changed, and Save adds it to the shared list or replaces an entry there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelriTia;
using CustomControls;

namespace CPhyGen
{
	public partial class TimingConfigurationDlg : Form
	{
        /// <summary>
        /// Working timing shown in the dialog; after OK it holds the result. The code mostly swaps
        /// in new objects rather than editing the stored one, but SetData does overwrite
        /// useSyncPulses and baseParamInx on it in some cases.
        /// </summary>
        public FrameTiming m_frameTiming;
        /// <summary>
        /// The caller's own list object, assigned by reference in the constructor, so Save's Insert
        /// and Remove change it in place; the list editor can swap in a different list.
        /// </summary>
        public List<FrameTiming> m_definedFrameTimings;
        /// <summary>
        /// Set only by OK; a caller can test it to tell OK apart from Cancel before reading
        /// m_frameTiming.
        /// </summary>
        public bool m_changed;
        /// <summary>
        /// True while the fields match no definition in the list; it drives the MODIFIED label and
        /// the discard prompts.
        /// </summary>
        public bool m_configModified;
        /// <summary>
        /// Re-entrancy guard: while true, SetData, UpdateConfigCombo, CheckDefaultTiming and the
        /// combo handler return at once, so events raised by writing controls are ignored.
        /// </summary>
        public bool m_settingData;

        /// <summary>
        /// Sort option handed to the list editor and to AddItemToSortedList, which can change it by
        /// ref.
        /// </summary>
        public bool m_sortTimings = true;

        /// <summary>
        /// Combo text recorded when the fields first turn "&lt;custom&gt;"; it is the default name
        /// offered by Save.
        /// </summary>
        public string m_derivedTimingName = "";
        /// <summary>
        /// Lane count passed to every timing computation.
        /// </summary>
        int m_laneCnt;
        public int m_standard;
        public bool m_isDSI;
        /// <summary>
        /// Bytes per pixel for HS symbol-rate conversions; when it is 0 and the base parameter is
        /// the symbol rate, outside DSI burst mode, SetData shows "N/A" for the other rates.
        /// </summary>
        public double m_bytesPerPix;

        /// <summary>
        /// Static, so it holds across every dialog instance; when true, both discard confirmations
        /// are skipped and the discard goes ahead.
        /// </summary>
        public static bool SuppressDiscardMsg { get; set; }

        /// <summary>
        /// Only wires events and stores arguments here; controls are first filled in
        /// ConfigDlg_Load.
        /// </summary>
        public TimingConfigurationDlg( int standard, FrameTiming timing,
			List<FrameTiming> definedTimings, int laneCnt, double bytesPerPix)
		{
			InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            BelriTia.ColorMgr.UpdateColors(this);

            // Leaving any timing field triggers a recompute; the three rate fields below have
            // their own handlers, but each of them also calls CheckDefaultTiming.
            VSyncLinesTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            VBPorchLinesTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            VFPorchLinesTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            VActiveLinesTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            HSyncPixTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            HBPorchPixTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            HFPorchPixTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            HActivePixTextBox.Leave += new EventHandler(ArgTextBox_Leave);
            FrameRateTextBox.Leave += new EventHandler(ArgTextBox_Leave);

            PixClkTextBox.Leave += new EventHandler(PixClkTextBox_Leave);
            LineTimeTextBox.Leave += new EventHandler(LineTimeTextBox_Leave);
            HSBitRateTextBox.Leave += new EventHandler(MinHSBitRateTextBox_Leave);

            // Return moves focus to the next control, which raises Leave and so recomputes the
            // timing as if Tab had been pressed.
            VSyncLinesTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            VBPorchLinesTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            VFPorchLinesTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            VActiveLinesTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            HSyncPixTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            HBPorchPixTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            HFPorchPixTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            HActivePixTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            FrameRateTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);

            PixClkTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            LineTimeTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);
            HSBitRateTextBox.KeyDown += new KeyEventHandler(ArgTextBox_KeyDown);

            m_definedFrameTimings = definedTimings;
            // The dialog edits its own FrameTiming built from the argument, so Cancel leaves the
            // caller's object as it was.
            m_frameTiming = new FrameTiming( timing);
            m_laneCnt = laneCnt;
            m_bytesPerPix = bytesPerPix;
            m_standard = standard;
            m_isDSI = (standard == DSIToPG.DSI_STANDARD);
        }


        /// <summary>
        /// Keeps the flag and the visible MODIFIED label in step; both are always set here.
        /// </summary>
        void SetConfigModified( bool modified)
        {
            m_configModified = modified;
            ModifiedLabel.Visible = modified;
        }

        /// <summary>
        /// Rebinds the combo to the list and selects the definition matching selectedConfig. With
        /// leaveCustom true, a timing that matches nothing is shown as "&lt;custom&gt;" and marked
        /// modified. With leaveCustom false, the caller is asked before discarding, or the first
        /// definition is selected.
        /// </summary>
        void UpdateConfigCombo( FrameTiming selectedConfig, bool leaveCustom)
        {
            // Ignore text box changed events
            if( m_settingData)
                return;
            // Held true while the combo is rebound and cleared, so the SelectedIndexChanged events
            // this raises do not load a definition.
            m_settingData = true;
            int selTimingInx = CheckForTimingMatch( selectedConfig);

            // Setting DataSource to null first makes the combo drop and rebuild its items, which
            // picks up entries added, removed or renamed in the list.
            ConfigComboBox.DataSource = null;
            ConfigComboBox.DataSource = m_definedFrameTimings;

            // No matching definition and the caller wants to keep the edits: show "<custom>" and
            // flag the timing as modified.
            if ((selTimingInx < 0) && leaveCustom)
            {
                // Records the name the fields came from, but never overwrites it with the
                // "<custom>" placeholder.
                if (ConfigComboBox.Text != "<custom>")
                    m_derivedTimingName = ConfigComboBox.Text;

                ConfigComboBox.SelectedIndex = -1;
                ConfigComboBox.Text = "<custom>";
                m_settingData = false;
                SetConfigModified( true);
            }
            else
            {
                // Cleared while the guard is still set. The guard is dropped before the next
                // selection, so that selection does raise the load handler.
                ConfigComboBox.SelectedIndex = -1;
                m_settingData = false;
                if (selTimingInx >= 0)
                {
                    // Cleared before SelectedItem is set so that
                    // ConfigComboBox_SelectedIndexChanged loads the definition without asking to
                    // discard. The handler then replaces m_frameTiming with a copy, so later edits
                    // do not change the stored entry.
                    SetConfigModified( false);
                    ConfigComboBox.SelectedItem = m_definedFrameTimings[selTimingInx];
                }
                else
                {
                    ConfigComboBox.Text = "<custom>";
                    // Reached only with leaveCustom false and no match. If the user cancels, the
                    // fields stay as they are and remain flagged as modified.
                    if (m_configModified && !SuppressDiscardMsg &&
                             !MsgBox.OKCancel( string.Format( "OK to discard current frame timing definition?"),
                             "Confirm", MsgBox.Icon.Warning))
                    {
                        SetConfigModified( true);
                    }
                    else
                    {
                        // Otherwise fall back to the first definition, which the load handler
                        // brings into the fields; an empty list leaves "<custom>" showing.
                        if (m_definedFrameTimings.Count > 0)
                            ConfigComboBox.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a blanking-mode token to the index used by the blanking combos: 0 Auto, 1 LP11, 2
        /// HS blanking. Names are matched without regard to case, so "lp11_blank_mode" gives 1. Any
        /// other token must parse to 0, 1 or 2; "3" returns false and leaves blankMode unchanged.
        /// </summary>
        bool ParseBlankingMode( string token, ref int blankMode)
        {
            int mode = 0;

            if (token.ToUpper() == "AUTO_BLANK_MODE")
                mode = 0;
            else if (token.ToUpper() == "HS_BLANK_MODE")
                mode = 2;
            else if (token.ToUpper() == "LP11_BLANK_MODE")
                mode = 1;
            else
            {
                // When the token is not a number, mode ends up outside 0 to 2 and the switch
                // rejects it.
                Util.ParseInt( token, -1, ref mode);
                switch (mode)
                {
                    case 0: break;
                    case 2: break;
                    case 1: break;
                    default: return false;
                }
            }
            blankMode = mode;
            return true;
        }

        /// <summary>
        /// Returns the index of the first definition equal to timing, or -1, including for an empty
        /// list. The first pass looks only at entries with the same name, so if two entries hold
        /// identical parameters, the one whose name matches wins. The second pass accepts any name.
        /// </summary>
        int CheckForTimingMatch( FrameTiming timing)
        {
            FrameTiming listTiming;

            // Check if matches selected timing first for efficiency
            for (int i = 0; i < 2; i++)
            {
                for (int t = 0; t < m_definedFrameTimings.Count; t++)
                {
                    listTiming = m_definedFrameTimings[t];
                    // If i == 0, only compare timings with same name, if i == 1, then compare all timings
                    if (((i == 1) || (timing.name == listTiming.name)))
                    {
                        // A reference match covers a timing that is itself in the list, as after
                        // Save. Otherwise IsEqual compares with the DSI flag for this dialog's
                        // standard.
                        if (((object)timing == (object)listTiming) || timing.IsEqual( listTiming, m_standard == DSIToPG.DSI_STANDARD))
                            return t;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Parses the fields into a copy, derives the dependent values, writes them back to the
        /// form and re-matches the combo. On a parse or range error, GetData has already shown a
        /// message and m_frameTiming is left unchanged.
        /// </summary>
        private void CheckDefaultTiming()
        {
            if (m_settingData)
                return;
            FrameTiming timing = new FrameTiming( m_frameTiming);
            if (!GetData( timing, true))
                return;
            // GetData names the copy after the combo text, which may be "<custom>", so the name of
            // the timing being edited is put back.
            timing.name = m_frameTiming.name;
            m_frameTiming = timing;
            SetData( m_frameTiming);
            // leaveCustom is true, so an edit that no longer matches any definition leaves
            // "<custom>" rather than prompting.
            UpdateConfigCombo( m_frameTiming, true);
        }

        /// <summary>
        /// Tab-style navigation on Return; the Leave event of the control losing focus does the
        /// recompute.
        /// </summary>
        private void ArgTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                this.SelectNextControl( (Control)sender, true, true, false, true);
        }

        /// <summary>
        /// Fills in totals and the rate values not chosen as the base parameter. Example with base
        /// 2: HTotal 96+640+48+16 = 800 and VTotal 2+480+33+10 = 525; at 59.94 Hz, pixClk =
        /// 800*525*59.94 = 25,174,800 Hz and lineTime = 800/25,174,800, about 31.78 us. Returns 0,
        /// or -136 after restoring the three rates if a computation throws.
        /// </summary>
        public static int DeriveTimingParams( FrameTiming timing, int laneCnt, double bytesPerPix)
        {
            int baseParam = timing.baseParamInx;

            // Totals are always recomputed as sync + active + back porch + front porch, even for
            // an index outside 0 to 3, which changes nothing else.
            timing.HTotalPix = timing.HSyncPix + timing.HActivePix + timing.HBackPorchPix + timing.HFrontPorchPix;
            timing.VTotalLines = timing.VSyncLines + timing.VActiveLines + timing.VBackPorchLines + timing.VFrontPorchLines;
            int ppl = timing.HTotalPix;

            // Save original params
            double origPixClk = timing.pixClk;
            double origFrameRate = timing.frameRate;
            double origLineTime = timing.lineTime;

            try
            {
                // Base 0 takes line time as the input, base 1 the pixel clock, base 2 the frame
                // rate and base 3 the HS symbol rate; the remaining rates follow from ppl and
                // VTotal. The divisions are floating point, so a zero total or line time gives
                // infinity or NaN rather than an exception.
                if (baseParam == 0)
                {
                    timing.pixClk = ppl / timing.lineTime;
                    timing.frameRate = timing.pixClk / (ppl * timing.VTotalLines);
                }
                else if (baseParam == 1)
                {
                    timing.frameRate = timing.pixClk / (ppl * timing.VTotalLines);
                    timing.lineTime = ppl / timing.pixClk;
                }
                else if (baseParam == 2)
                {
                    timing.pixClk = ppl * timing.VTotalLines * timing.frameRate;
                    timing.lineTime = ppl / timing.pixClk;
                }
                else if (baseParam == 3)
                {
                    // Note, the min Tx sym rate has already been computed based on the payload for each pkt type...
                    // Can't rely on if some formats have to be padded for multi-lane, since may also need to pad
                    // for Rx (like RGB888)...
                    // Just use the bytes/pix multiplied by the pixCount, then divide by the num lanes...
                    if (bytesPerPix < 0)
                        bytesPerPix = 3;
                    // A negative bytesPerPix is replaced by 3 just above, before the pixel clock
                    // is computed from the symbol rate and lane count.
                    timing.pixClk = timing.ComputePixClkFromHSBitRate( bytesPerPix, timing.HSBitRate, laneCnt);
                    timing.frameRate = timing.pixClk / (ppl * timing.VTotalLines);
                    timing.lineTime = ppl / timing.pixClk;
                }
            }
            catch
            {
                // Puts back the values saved before the try block, so a failed derivation does not
                // leave a half-updated timing.
                timing.pixClk = origPixClk;
                timing.frameRate = origFrameRate;
                timing.lineTime = origLineTime;
                return -136;
            }
            return 0;
        }

        /// <summary>
        /// Parses into a new default FrameTiming rather than a copy, so any field GetData does not
        /// write takes the default constructor's value. On an error, the dialog stays open.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            FrameTiming newTiming = new FrameTiming();
            if( !GetData( newTiming, true))
                return;
            m_frameTiming = newTiming;
            m_changed = true;
            Close();
        }

        /// <summary>
        /// Closes without setting m_changed, so the caller keeps its own timing.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows only the first error: printErr is cleared after one message, and GetData returns
        /// that flag as its success result.
        /// </summary>
        private void CheckParseErr(bool success, ref bool printErr, string fieldName)
        {
            if( !success & printErr)
            {
                printErr = false;
                MsgBox.OK("Error parsing " + fieldName + ".");
            }
        }

        private void CheckFieldVal(bool success, ref bool printErr, string errMsg)
        {
            if (!success & printErr)
            {
                printErr = false;
                MsgBox.OK("Error: " + errMsg + ".");
            }
        }

        /// <summary>
        /// Reads every control into frameTiming, shows at most one error, applies the
        /// base-parameter choice and calls UpdateTiming to derive the rest. Returns true only if
        /// every parse and range check passed; the object is still filled and updated on failure,
        /// so callers throw it away.
        /// </summary>
        private bool GetData( FrameTiming frameTiming, bool printErr)
        {
            // This can be "<custom>"; CheckDefaultTiming puts the real name back, but OK and Save
            // keep it or replace it.
            frameTiming.name = ConfigComboBox.Text;

            // The field's current value is passed along with the text, so an empty or bad entry
            // keeps what frameTiming already held while stat still reports the failure.
            bool stat = Util.ParseInt(VSyncLinesTextBox.Text, frameTiming.VSyncLines, ref frameTiming.VSyncLines);
            CheckParseErr(stat, ref printErr, "VSyncLines");
            stat = Util.ParseInt(VBPorchLinesTextBox.Text, frameTiming.VBackPorchLines, ref frameTiming.VBackPorchLines);
            CheckParseErr(stat, ref printErr, "VBPorchLines");
            stat = Util.ParseInt(VFPorchLinesTextBox.Text, frameTiming.VFrontPorchLines, ref frameTiming.VFrontPorchLines);
            CheckParseErr(stat, ref printErr, "VFPorchLines");
            stat = Util.ParseInt(VActiveLinesTextBox.Text, frameTiming.VActiveLines, ref frameTiming.VActiveLines);
            CheckParseErr(stat, ref printErr, "VActiveLines");
            stat = Util.ParseInt(VTotalLinesTextBox.Text, frameTiming.VTotalLines, ref frameTiming.VTotalLines);
            CheckParseErr(stat, ref printErr, "VTotalLines");

            stat = Util.ParseInt(HSyncPixTextBox.Text, frameTiming.HSyncPix, ref frameTiming.HSyncPix);
            CheckParseErr(stat, ref printErr, "HSyncPix");
            stat = Util.ParseInt(HBPorchPixTextBox.Text, frameTiming.HBackPorchPix, ref frameTiming.HBackPorchPix);
            CheckParseErr(stat, ref printErr, "HBPorchPix");
            stat = Util.ParseInt(HFPorchPixTextBox.Text, frameTiming.HFrontPorchPix, ref frameTiming.HFrontPorchPix);
            CheckParseErr(stat, ref printErr, "HFPorchPix");
            stat = Util.ParseInt(HActivePixTextBox.Text, frameTiming.HActivePix, ref frameTiming.HActivePix);
            CheckParseErr(stat, ref printErr, "HActivePix");
            stat = Util.ParseInt(HTotalPixTextBox.Text, frameTiming.HTotalPix, ref frameTiming.HTotalPix);
            CheckParseErr(stat, ref printErr, "HTotalPix");

            // The totals checked here are the values shown in the read-only total boxes, that is,
            // those written by the last SetData, not sums of the fields just parsed.
            CheckFieldVal(frameTiming.HTotalPix > 0, ref printErr, "Invalid HTotal");
            CheckFieldVal(frameTiming.HActivePix > 0, ref printErr, "Invalid HActive");
            CheckFieldVal(frameTiming.VTotalLines > 0, ref printErr, "Invalid VTotal");
            CheckFieldVal(frameTiming.VActiveLines > 0, ref printErr, "Invalid VActive");

            frameTiming.continuous = Combo1.SelectedIndex == 1;

            if (m_standard == DSIToPG.DSI_STANDARD)
            {
                frameTiming.useSyncPulses = Combo2.SelectedIndex == 1;
                frameTiming.burstMode = Combo3.SelectedIndex == 1;
                frameTiming.topFieldFirst = TopFieldFirstCheckBox.Checked;
                frameTiming.HSyncBlankMode = HSBlankModeComboBox.SelectedIndex;
                frameTiming.HBPBlankMode = HBPBlankModeComboBox.SelectedIndex;
                frameTiming.HFPBlankMode = HFPBlankModeComboBox.SelectedIndex;
                frameTiming.VBlankMode = VBlankModeComboBox.SelectedIndex;
                frameTiming.enable3D = Enable3DCB.Checked;
                frameTiming.stream3DMode = 0;
                if( frameTiming.enable3D)
                {
                    // 0 means 3D off; when on, the combo index is shifted by one (Portrait 1,
                    // Landscape 2), and SetData subtracts the one again.
                    frameTiming.stream3DMode = 1 + Stream3DModeCombo.SelectedIndex;
                    frameTiming.displayOrientation = DisplayOrientationCombo.SelectedIndex;
                    frameTiming.LROrder = LROrderCombo.SelectedIndex;
                    frameTiming.VSync3D = VSync3DCB.Checked;
                    frameTiming.format3D = Format3DCombo.SelectedIndex;
                    stat = Util.ParseInt(InterFrameVActTB.Text, frameTiming.interFrameVAct, ref frameTiming.interFrameVAct);
                    CheckParseErr(stat, ref printErr, "Inter-Frame VAct");
                }
            }
            else if (m_standard == DSIToPG.CSI_STANDARD)
            {
                // In CSI mode the same three combos mean LS/LE use and frame and line numbering.
                // The porch blanking modes are not read, and 3D is forced off.
                frameTiming.useLSLE = Combo2.SelectedIndex == 1;
                frameTiming.frameIncr = Combo3.SelectedIndex == 1;
                frameTiming.lineIncr = Combo4.SelectedIndex == 1;
                frameTiming.HSyncBlankMode = HSBlankModeComboBox.SelectedIndex;
                frameTiming.VBlankMode = VBlankModeComboBox.SelectedIndex;
                frameTiming.enable3D = false;
                frameTiming.autoMinLP11Blanking = AutoMinBlankingCheckBox.Checked;
            }
            frameTiming.advanceFrameOnExtEvt = AdvanceFrameOnExtEvtCheckBox.Checked;
            frameTiming.subLinkImageMode = SubLinkImageModeComboBox.SelectedIndex;

            // Only the enabled rate field is parsed. SetData enables just the one for the base
            // parameter, plus the symbol rate in DSI burst mode, so text such as "N/A" is only
            // ever in disabled fields.
            if (FrameRateTextBox.Enabled)
            {
                stat = Util.ParseDouble(FrameRateTextBox.Text, frameTiming.frameRate, ref frameTiming.frameRate);
                CheckParseErr(stat, ref printErr, "Frame Rate");
                CheckFieldVal(frameTiming.frameRate > 0, ref printErr, "Invalid Frame Rate");
            }

            if (LineTimeTextBox.Enabled)
            {
                // The field is in microseconds and the factor converts to seconds; the pixel clock
                // and symbol rate fields below are in MHz and Msps and are scaled by 1,000,000,
                // the reverse of SetData's display.
                stat = Util.ParseDouble(LineTimeTextBox.Text, frameTiming.lineTime, 0.000001, ref frameTiming.lineTime);
                CheckParseErr(stat, ref printErr, "Line Time");
                CheckFieldVal(frameTiming.lineTime > 0, ref printErr, "Invalid Line Time");
            }

            if (PixClkTextBox.Enabled)
            {
                stat = Util.ParseDouble(PixClkTextBox.Text, frameTiming.pixClk, 1000000, ref  frameTiming.pixClk);
                CheckParseErr(stat, ref printErr, "Pix Clk");
                CheckFieldVal(frameTiming.pixClk > 0, ref printErr, "Invalid Pix Clk");
            }

            if (HSBitRateTextBox.Enabled)
            {
                stat = Util.ParseDouble(HSBitRateTextBox.Text, frameTiming.HSBitRate, 1000000, ref frameTiming.HSBitRate);
                CheckFieldVal(frameTiming.HSBitRate > 0, ref printErr, "Invalid HS Sym Rate");
                CheckParseErr(stat, ref printErr, "HS Sym Rate");
            }

            // Save current param selection as saved.
            int savedInx = frameTiming.baseParamInx;

            // In DSI burst mode the symbol-rate radio cannot be the base parameter, and any
            // unmatched radio state falls back to index 0.
            bool baseIs3 = m_isDSI && frameTiming.burstMode;
            if (BaseParam0Radio.Checked)
                frameTiming.baseParamInx = 0;
            else if (BaseParam1Radio.Checked)
                frameTiming.baseParamInx = 1;
            else if (BaseParam2Radio.Checked)
                frameTiming.baseParamInx = 2;
            else if (baseIs3 == false && BaseParam3Radio.Checked)
                frameTiming.baseParamInx = 3;
            else
                frameTiming.baseParamInx = 0;

            // Save selected base param if needed later
            int selectInx = frameTiming.baseParamInx;

            // If the sym rate isn't enabled, the sym rate cannot be used as the
            // param selection, so revert to default option and use its computed sym rate
            if ((frameTiming.baseParamInx == 3) && (HSBitRateTextBox.Enabled == false))
            {
                // The symbol-rate radio was just chosen, so its field is still disabled and holds
                // no user value. The timing is first derived with the previous base parameter to
                // get a symbol rate, and only then switched to the new selection.
                frameTiming.baseParamInx = savedInx;
                frameTiming.UpdateTimingDelinkOpt( false, m_bytesPerPix, m_laneCnt);
                frameTiming.baseParamInx = selectInx;
            }

            // If the selected param(s) for frame rate and line time are enabled, we can't
            // use them have their values derived using other selections, so revert
            // to default option and compute their values with their selected params
            if (((frameTiming.baseParamInx == 0) && (LineTimeTextBox.Enabled == false)) ||
               ((frameTiming.baseParamInx == 2) && (FrameRateTextBox.Enabled == false)) ||
               ((frameTiming.baseParamInx == 1) && (PixClkTextBox.Enabled == false)))
            {
                // The same for the other three: after a radio switch, the newly chosen field was
                // not editable and was not parsed. Values are derived from the old base parameter
                // first, so the new base starts from consistent numbers. In OK and Save the old
                // index is the default constructor's.
                frameTiming.baseParamInx = savedInx;
                frameTiming.UpdateTimingDelinkOpt( m_isDSI, m_bytesPerPix, m_laneCnt);
                frameTiming.baseParamInx = selectInx;
            }
            frameTiming.UpdateTiming(m_isDSI, m_bytesPerPix, m_laneCnt);
            // printErr is still true only if no error message was shown.
            return printErr;
        }

        /// <summary>
        /// Writes a timing into the controls and sets which fields and options are editable for the
        /// standard and the base parameter. It runs under m_settingData, so none of the change
        /// events it raises leads to a recompute.
        /// </summary>
        private void SetData(FrameTiming timing)
        {
            if (m_settingData)
                return;
            m_settingData = true;

            if (m_standard == DSIToPG.DSI_STANDARD)
            {
                VSyncLinesTextBox.Text = timing.VSyncLines.ToString("F0");
                VBPorchLinesTextBox.Text = timing.VBackPorchLines.ToString("F0");
                VFPorchLinesTextBox.Text = timing.VFrontPorchLines.ToString("F0");
                HSyncPixTextBox.Text = timing.HSyncPix.ToString("F0");
                HBPorchPixTextBox.Text = timing.HBackPorchPix.ToString("F0");
                HFPorchPixTextBox.Text = timing.HFrontPorchPix.ToString("F0");
                TopFieldFirstCheckBox.Checked = timing.topFieldFirst;
                HSBlankModeComboBox.SelectedIndex = timing.HSyncBlankMode;
                HBPBlankModeComboBox.SelectedIndex = timing.HBPBlankMode;
                HFPBlankModeComboBox.SelectedIndex = timing.HFPBlankMode;
                VBlankModeComboBox.SelectedIndex = timing.VBlankMode;
                SubLinkImageModeComboBox.SelectedIndex = timing.subLinkImageMode;
                TopFieldFirstCheckBox.Enabled = true;

                HSBlankModeComboBox.Enabled = true;
                HBPBlankModeComboBox.Enabled = true;
                HFPBlankModeComboBox.Enabled = true;
                VBlankModeComboBox.Enabled = true;
                AutoMinBlankingCheckBox.Enabled = false;
                AutoMinBlankingCheckBox.Checked = false;

                Enable3DCB.Checked = timing.enable3D;
                if( timing.enable3D)
                {
                    Stream3DModeCombo.SelectedIndex = timing.stream3DMode - 1;
                }
                else
                    Stream3DModeCombo.SelectedIndex = 0;
                DisplayOrientationCombo.SelectedIndex = timing.displayOrientation;
                LROrderCombo.SelectedIndex = timing.LROrder;
                VSync3DCB.Checked = timing.VSync3D;
                Format3DCombo.SelectedIndex = timing.format3D;
                InterFrameVActTB.Text = timing.interFrameVAct.ToString();
                Stream3DModeCombo.Enabled = timing.enable3D;
                DisplayOrientationCombo.Enabled = timing.enable3D;
                LROrderCombo.Enabled = timing.enable3D;
                VSync3DCB.Enabled = timing.enable3D;
                Format3DCombo.Enabled = timing.enable3D;
                // The inter-frame VAct field is editable only with 3D on, 3D VSync off and format
                // index 1, which is "Frame".
                InterFrameVActTB.Enabled = (timing.enable3D && (timing.VSync3D == false) && (timing.format3D == 1));
            }
            else   // CSI-2
            {
                // CSI has no separate porches, so all blanking is folded into the sync field and
                // the porch fields are zeroed and locked. Example: HSync 96, HBP 48, HFP 16 shows
                // as HSync 160, and the next GetData stores it that way with HTotal unchanged.
                int combinedVBlank = timing.VSyncLines + timing.VBackPorchLines + timing.VFrontPorchLines;
                int combinedHBlank = timing.HSyncPix + timing.HBackPorchPix + timing.HFrontPorchPix;
                VSyncLinesTextBox.Text = combinedVBlank.ToString("F0");
                VBPorchLinesTextBox.Text = 0.ToString();
                VFPorchLinesTextBox.Text = 0.ToString();
                HSyncPixTextBox.Text = combinedHBlank.ToString("F0");
                HBPorchPixTextBox.Text = 0.ToString();
                HFPorchPixTextBox.Text = 0.ToString();
                VBPorchLinesTextBox.Enabled = false;
                VFPorchLinesTextBox.Enabled = false;
                HBPorchPixTextBox.Enabled = false;
                HFPorchPixTextBox.Enabled = false;
                TopFieldFirstCheckBox.Checked = false;
                HSBlankModeComboBox.SelectedIndex = timing.HSyncBlankMode;
                HBPBlankModeComboBox.SelectedIndex = 0;
                HFPBlankModeComboBox.SelectedIndex = 0;
                VBlankModeComboBox.SelectedIndex = timing.VBlankMode;

                TopFieldFirstCheckBox.Enabled = false;
                HSBlankModeComboBox.Enabled = true;
                HBPBlankModeComboBox.Enabled = false;
                HFPBlankModeComboBox.Enabled = false;
                VBlankModeComboBox.Enabled = true;
                AutoMinBlankingCheckBox.Enabled = true;
				AutoMinBlankingCheckBox.Checked = timing.autoMinLP11Blanking;

                Enable3DCB.Enabled = false;
                Enable3DCB.Checked = false;
                Stream3DModeCombo.Enabled = false;
                DisplayOrientationCombo.Enabled = false;
                LROrderCombo.Enabled = false;
                VSync3DCB.Enabled = false;
                Format3DCombo.Enabled = false;
                InterFrameVActTB.Enabled = false;                
            }

            VActiveLinesTextBox.Text = timing.VActiveLines.ToString("F0");
            HActivePixTextBox.Text = timing.HActivePix.ToString("F0");
            HTotalPixTextBox.Text = timing.HTotalPix.ToString("F0");
            VTotalLinesTextBox.Text = timing.VTotalLines.ToString("F0");
            AdvanceFrameOnExtEvtCheckBox.Checked = timing.advanceFrameOnExtEvt;

            Combo1.SelectedIndex = timing.continuous ? 1 : 0;

            if (m_standard == DSIToPG.DSI_STANDARD)
            {
                ComboLabel2.Text = "Sync Mode";
                Combo2.Items.Clear();
                if (timing.burstMode)
                {
                    // Burst mode offers only "Events", and the timing is forced to match, so that
                    // index 0 below is valid for the one-item list.
                    timing.useSyncPulses = false;
                    Combo2.Items.Add("Events");
                }
                else
                {
                    Combo2.Items.Add("Events");
                    Combo2.Items.Add("Pulses");
                }
                ComboLabel3.Text = "Burst Mode";
                Combo3.Items.Clear();
                Combo3.Items.Add("Non-burst");
                Combo3.Items.Add("Burst");
                Combo4.Visible = false;
                ComboLabel4.Visible = false;
                Combo2.SelectedIndex = timing.useSyncPulses ? 1 : 0;
                Combo3.SelectedIndex = timing.burstMode ? 1 : 0;
            }
            else if( m_standard == DSIToPG.CSI_STANDARD)
            {
                ComboLabel2.Text = "Use LS/LE";
                Combo2.Items.Clear();
                Combo2.Items.Add("No");
                Combo2.Items.Add("Yes");
                
                ComboLabel3.Text = "Frame Numbering";
                Combo3.Items.Clear();
                Combo3.Items.Add("0");
                Combo3.Items.Add("1,2,3...");
                
                ComboLabel4.Text = "Line Numbering";
                Combo4.Items.Clear();
                Combo4.Items.Add("0");
                Combo4.Items.Add("1,2,3...");
                Combo4.Visible = true;
                ComboLabel4.Visible = true;
                Combo2.SelectedIndex = (timing.useLSLE ? 1 : 0);
                Combo3.SelectedIndex = (timing.frameIncr ? 1 : 0);
                Combo4.SelectedIndex = (timing.lineIncr ? 1 : 0);
            }

            bool baseIs3 = m_isDSI && (timing.burstMode == true);
            // Without bytes per pixel, the rates cannot be shown for a symbol-rate base, so all
            // three show "N/A" and stay disabled.
            if ((m_bytesPerPix == 0) && (timing.baseParamInx == 3) && (baseIs3 == false))
            {
                FrameRateTextBox.Text = "N/A";
                LineTimeTextBox.Text = "N/A";
                PixClkTextBox.Text = "N/A";
            }
            else
            {
                FrameRateTextBox.Text = timing.frameRate.ToString("F4");
                LineTimeTextBox.Text = (1000000.0 * timing.lineTime).ToString("F4");
                PixClkTextBox.Text = (timing.pixClk / 1000000.0).ToString("F4");
            }
			
			// In DSI burst mode a stored symbol-rate base is changed to line time on the timing
			// itself, matching GetData's fallback.
			if (baseIs3 && timing.baseParamInx == 3)
				timing.baseParamInx = 0;// revert to param 0
				
            BaseParam3Radio.Enabled = (baseIs3 == false);

			int selectInx = timing.baseParamInx;

            double maxHsBitRate;
			// Burst mode shows the stored symbol rate as an editable input. Otherwise it is
			// computed from the timing when bytes per pixel is positive or it is the base, and
			// shown as "N/A" when neither holds.
			if (baseIs3)
			{
				HSBitRateTextBox.Text = (timing.HSBitRate / 1000000.0).ToString("F4");
			}
			else if (m_bytesPerPix > 0 || selectInx == 3)
			{								
	            maxHsBitRate = timing.ComputeHSBitRateFromTiming( m_bytesPerPix, m_laneCnt);
				HSBitRateTextBox.Text = (maxHsBitRate / 1000000.0).ToString("F4");
			}
			else
			{
				HSBitRateTextBox.Text = "N/A";
			}               

            // Checking a radio raises CheckedChanged, which does nothing here because of the
            // guard.
            if( selectInx == 0)
                BaseParam0Radio.Checked = true;
            if( selectInx == 1)
                BaseParam1Radio.Checked = true;
            if( selectInx == 2)
                BaseParam2Radio.Checked = true;
            if( selectInx == 3)
                BaseParam3Radio.Checked = true;

            // Exactly one rate field is editable, the chosen base parameter; the symbol rate is
            // also editable in DSI burst mode.
            LineTimeTextBox.Enabled = (selectInx == 0);
            PixClkTextBox.Enabled = (selectInx == 1);
            FrameRateTextBox.Enabled = (selectInx == 2);
            HSBitRateTextBox.Enabled = (baseIs3 || (selectInx == 3));

            m_settingData = false;
        }

        /// <summary>
        /// SetData fills the form, then CheckDefaultTiming reparses it, derives the rates and binds
        /// the combo to the list for the first time, selecting the matching definition or showing
        /// "&lt;custom&gt;".
        /// </summary>
        private void ConfigDlg_Load(object sender, EventArgs e)
        {
            SetData(m_frameTiming);
            CheckDefaultTiming();
        }

        /// <summary>
        /// Loads the selected definition into the form; index -1, as with "&lt;custom&gt;" or typed
        /// text, is ignored.
        /// </summary>
        private void ConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignore text box changed events
            if (m_settingData)
                return;

            if (ConfigComboBox.SelectedIndex >= 0)
            {
                // If the user answers No, the combo keeps its new selection, but the form and
                // m_frameTiming keep the edited values.
                if (m_configModified && !SuppressDiscardMsg && !MsgBox.YesNo(string.Format("OK to discard current timing configuration settings?"),
                                    "Confirm", MsgBox.Icon.Warning))
                    return;
                SetConfigModified( false);
                FrameTiming timing = m_definedFrameTimings[ConfigComboBox.SelectedIndex];
                // A copy, so edits in the dialog do not change the list entry until Save replaces
                // it.
                m_frameTiming = new FrameTiming( timing);
                SetData( m_frameTiming);
            }
        }

        // ListDlg Callbacks
        public void TimingRenameCallback( FrameTiming timing, string name)
        {
            // Called by the list editor when an entry is renamed.
            timing.name = name;
        }

        // ListDlg Callbacks
        public List<FrameTiming> TimingListDefaultCallback()
        {
            // Built-in definitions offered by the list editor: five common progressive formats,
            // each with frame rate as the base parameter, non-burst and continuous.
            List<FrameTiming> defaultList = new List<FrameTiming>();
            FrameTiming newTiming = new FrameTiming();

            newTiming.name = "640x480p";
            newTiming.HSyncPix = 96;
            newTiming.HBackPorchPix = 48;
            newTiming.HFrontPorchPix = 16;
            newTiming.HActivePix = 640;
            newTiming.VSyncLines = 2;
            newTiming.VBackPorchLines = 33;
            newTiming.VFrontPorchLines = 10;
            newTiming.VActiveLines = 480;
            newTiming.frameRate = 59.94;
            newTiming.baseParamInx = 2;
            newTiming.burstMode = false;
            newTiming.continuous = true;
            defaultList.Add( newTiming);

            newTiming = new FrameTiming();
            newTiming.name = "720x480p";
            newTiming.HSyncPix = 62;
            newTiming.HBackPorchPix = 60;
            newTiming.HFrontPorchPix = 16;
            newTiming.HActivePix = 720;
            newTiming.VSyncLines = 6;
            newTiming.VBackPorchLines = 31;
            newTiming.VFrontPorchLines = 8;
            newTiming.VActiveLines = 480;
            newTiming.frameRate = 59.94;
            newTiming.baseParamInx = 2;
            newTiming.burstMode = false;
            newTiming.continuous = true;
            defaultList.Add( newTiming);

            newTiming = new FrameTiming();
            newTiming.name = "1280x720p";
            newTiming.HSyncPix = 40;
            newTiming.HBackPorchPix = 220;
            newTiming.HFrontPorchPix = 440;
            newTiming.HActivePix = 1280;
            newTiming.VSyncLines = 5;
            newTiming.VBackPorchLines = 20;
            newTiming.VFrontPorchLines = 5;
            newTiming.VActiveLines = 720;
            newTiming.frameRate = 59.94;
            newTiming.baseParamInx = 2;
            newTiming.burstMode = false;
            newTiming.continuous = true;
            defaultList.Add( newTiming);

            newTiming = new FrameTiming();
            newTiming.name = "1440x480p";
            newTiming.HSyncPix = 124;
            newTiming.HBackPorchPix = 120;
            newTiming.HFrontPorchPix = 32;
            newTiming.HActivePix = 1440;
            newTiming.VSyncLines = 6;
            newTiming.VBackPorchLines = 9;
            newTiming.VFrontPorchLines = 30;
            newTiming.VActiveLines = 480;
            newTiming.frameRate = 59.94;
            newTiming.baseParamInx = 2;
            newTiming.burstMode = false;
            newTiming.continuous = true;
            defaultList.Add( newTiming);

            newTiming = new FrameTiming();
            newTiming.name = "1920x1080p";
            newTiming.HSyncPix = 44;
            newTiming.HBackPorchPix = 148;
            newTiming.HFrontPorchPix = 638;
            newTiming.HActivePix = 1920;
            newTiming.VSyncLines = 5;
            newTiming.VBackPorchLines = 36;
            newTiming.VFrontPorchLines = 4;
            newTiming.VActiveLines = 1080;
            newTiming.frameRate = 24;
            newTiming.baseParamInx = 2;
            newTiming.burstMode = false;
            newTiming.continuous = true;
            defaultList.Add( newTiming);

            // Derives totals and the other rates for each entry using this dialog's standard,
            // bytes per pixel and lane count.
            foreach (FrameTiming timing in defaultList)
            {
                timing.UpdateTiming( m_isDSI, m_bytesPerPix, m_laneCnt);
            }

            return defaultList;
        }

        /// <summary>
        /// Runs the list editor; if it is accepted, adopts its list and sort option and re-matches
        /// the current timing, which shows "&lt;custom&gt;" if its definition was removed.
        /// </summary>
        private void EditTimingListButton_Click(object sender, EventArgs e)
        {
            ListDlg<FrameTiming> dlg = new ListDlg<FrameTiming>( m_definedFrameTimings, m_sortTimings, TimingRenameCallback, TimingListDefaultCallback);

            dlg.ShowDialog();
            if (dlg.m_cancel == false)
            {
                m_definedFrameTimings = dlg.m_list;
                m_sortTimings = dlg.m_sort;
                UpdateConfigCombo( m_frameTiming, true);
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";
            FrameTiming newTiming = new FrameTiming();
            // The form is parsed before asking for a name, so a bad field stops the save after one
            // error message.
            if( !GetData( newTiming, true))
                return;
            m_frameTiming = newTiming;

            TextFieldEntry dlg = new TextFieldEntry("Name Frame Timing", "Save frame timing as:",
                        "Timing Name", TextFieldEntry.ENTRY_FIELD_STRING, m_derivedTimingName);

            dlg.ShowDialog( this);
            if (dlg.m_changed == false)
            {
                toolStripStatusLabel1.Text = "Save canceled.";
                return;
            }
            string configName = (string)dlg.m_value;
            m_frameTiming.name = configName;
            // Names are compared by exact, case-sensitive equality.
            FrameTiming timing = m_definedFrameTimings.Find( delegate( FrameTiming x) { return x.name == configName; }); 
            if( timing != null)
            {
                if (!MsgBox.OKCancel(string.Format("Replace existing frame timing definition for {0}?", configName),
                     "Confirm", MsgBox.Icon.Warning))
                {
                    toolStripStatusLabel1.Text = "Save canceled.";
                    return;
                }
                // The index is taken before Remove so that the replacement keeps the old entry's
                // place in the list.
                int inx = m_definedFrameTimings.FindIndex( delegate( FrameTiming x) { return x.name == configName; }); 
                m_definedFrameTimings.Remove( timing);
                m_definedFrameTimings.Insert( inx, m_frameTiming);
            }
            else
            {
                // A new name goes through AddItemToSortedList, which may change m_sortTimings by
                // ref.
                Util.AddItemToSortedList( m_frameTiming, m_definedFrameTimings, "Frame timing list", true, ref m_sortTimings);
            }

            // The saved object is now in the list, so it matches by reference and is selected, and
            // MODIFIED is cleared.
            UpdateConfigCombo( m_frameTiming, false);
            if (timing == null)
                toolStripStatusLabel1.Text = string.Format("New frame timing saved ({0}).", configName);
            else
                toolStripStatusLabel1.Text = string.Format("Saved changes to frame timing ({0}).", configName);
        }

        /// <summary>
        /// Each field-leave and option-change handler below just recomputes the timing and
        /// re-matches the combo.
        /// </summary>
        private void LineTimeTextBox_Leave(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void PixClkTextBox_Leave(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void MinHSBitRateTextBox_Leave(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void ArgTextBox_Leave(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Combo1_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Combo2_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Combo3_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Combo4_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void ClkOffCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void TopFieldFirstCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void HSBlankModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void HBPBlankModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void HFPBlankModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void VBlankModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void TurnClkOnOffDuringLP11CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Enable3DCB_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void VSync3DCB_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        private void Format3DCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }

        /// <summary>
        /// Each radio handler acts only on the radio becoming checked; the radio being unchecked
        /// raises CheckedChanged too, and handling both would recompute twice.
        /// </summary>
        private void BaseParam0Radio_CheckedChanged(object sender, EventArgs e)
        {
            if( BaseParam0Radio.Checked)
                CheckDefaultTiming();
        }

        private void BaseParam1Radio_CheckedChanged(object sender, EventArgs e)
        {
            if( BaseParam1Radio.Checked)
                CheckDefaultTiming();
        }

        private void BaseParam2Radio_CheckedChanged(object sender, EventArgs e)
        {
            if( BaseParam2Radio.Checked)
                CheckDefaultTiming();
        }

        private void BaseParam3Radio_CheckedChanged(object sender, EventArgs e)
        {
            if( BaseParam3Radio.Checked)
                CheckDefaultTiming();
        }

        private void SubLinkImageModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultTiming();
        }
	}
}
