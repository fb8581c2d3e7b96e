/*
 * Lets the user edit a private copy of a C-PHY timing in a dialog built entirely in code, and
 * manage a list of named timings. SetData pushes a timing into the controls. GetData reads the
 * controls back into a fresh copy and recomputes its actual values, and UpdateConfigCombo uses
 * GetData to find which list entry, if any, equals the edited state. The sequence text boxes show
 * one lane at a time, so every lane switch first commits the visible text into m_timing through
 * GetSeqs. m_settingData is raised around programmatic control changes so the event handlers
 * ignore them. m_changed is set only by a validated OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;
using CustomControls;

namespace CPhyGen
{
    /// <summary>
    /// Edits a copy of the C-PHY timing: symbol sequences per lane, TGR lengths, the LP/HS
    /// transition parameters, and the named timings list. definedTimings is kept by reference,
    /// so Save and Delete change the caller's list directly, as in TimingConfigurationDlg.
    /// </summary>
    public class CPhyConfiguration : Form
    {
        /// <summary>
        /// Working copy. It is replaced when a list entry is selected, after a save, and by OK,
        /// whose result the caller reads once m_changed is true.
        /// </summary>
        public CPhyTiming m_timing;
        public List<CPhyTiming> m_definedTimings;
        public bool m_sortTimings = true;
        public bool m_changed = false;

        /// <summary>
        /// Compared with DSIToPG.DSI_STANDARD in InitializeComponent to decide whether the TA_GO
        /// and TA_GET rows can be edited.
        /// </summary>
        int m_standard;
        /// <summary>
        /// Lane whose sequences the text boxes currently show. SetData and the all-lanes handler
        /// force it to 0 whenever all lanes are common.
        /// </summary>
        int m_laneInx = 0;
        /// <summary>
        /// While true, the change handlers and UpdateActual return at once, so filling controls
        /// from code neither reloads a timing nor recurses.
        /// </summary>
        bool m_settingData = false;
        /// <summary>
        /// Name of the list entry the edit came from, offered as the default in the Save prompt. It
        /// keeps its last value when the state matches no entry.
        /// </summary>
        string m_derivedTimingName = "";

        /// <summary>
        /// Order matches m_seqTextBoxes and the branches of GetSeqs: 0 to 2 are the preamble
        /// segments, 3 is sync, 4 to 6 are sync 1 to 3, and 7 is the postamble.
        /// </summary>
        static readonly string[] SEQ_NAMES = { "Preamble start", "Preamble user", "Preamble end",
                                               "Sync", "Sync 1", "Sync 2", "Sync 3", "Postamble" };
        static readonly string[] PARAM_NAMES = { "LPX", "HS_PREPARE", "HS_EXIT", "TA_GO", "TA_GET", "WAKEUP" };

        ComboBox ConfigComboBox;
        CheckBox SortCheckBox;
        CheckBox AllLanesCommonCheckBox;
        ComboBox LaneComboBox;
        TextBox[] m_seqTextBoxes = new TextBox[8];
        CheckBox TGREnableCheckBox;
        CheckBox ApplyToNonTGRCheckBox;
        NumericUpDown TGRPreLengthUpDown;
        NumericUpDown TGRUserLengthUpDown;
        NumericUpDown TGREndLengthUpDown;
        NumericUpDown TGRPostLengthUpDown;
        /// <summary>
        /// Parallel per-parameter arrays: index i in each belongs to the row labelled
        /// PARAM_NAMES[i].
        /// </summary>
        NumericUpDown[] m_UIUpDowns = new NumericUpDown[CPhyTiming.PARAM_CNT];
        NumericUpDown[] m_LPUIUpDowns = new NumericUpDown[CPhyTiming.PARAM_CNT];
        NumericUpDown[] m_nsUpDowns = new NumericUpDown[CPhyTiming.PARAM_CNT];
        Label[] m_actualLabels = new Label[CPhyTiming.PARAM_CNT];
        CheckBox LaneDelaysCheckBox;
        CheckBox DisableHS000CheckBox;
        ToolStripStatusLabel StatusLabel;

        /// <summary>
        /// The timing is copied, so Cancel leaves the caller's object as it was. SetData must run
        /// before UpdateConfigCombo because that method reads the controls through GetData.
        /// </summary>
        public CPhyConfiguration(CPhyTiming timing, List<CPhyTiming> definedTimings, bool sortTimings, int standard)
        {
            m_timing = new CPhyTiming(timing.m_name, timing);
            m_definedTimings = definedTimings;
            m_sortTimings = sortTimings;
            m_standard = standard;
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
            SetData(m_timing);
            UpdateConfigCombo();
        }

        /// <summary>
        /// Unpacks 3 bits per symbol, least significant first. For example, pat 19 (binary 010011)
        /// with symCnt 2 gives 19&amp;7=3, then 19&gt;&gt;3=2, producing "3 2". A count of 0 gives
        /// "NULL", which ParseSeq reads back as no symbols.
        /// </summary>
        static string SeqToString(ulong pat, int symCnt)
        {
            if (symCnt == 0)
                return "NULL";
            string str = "";
            for (int i = 0; i < symCnt; i++)
            {
                str += (pat & 7).ToString() + (i < symCnt - 1 ? " " : "");
                pat >>= 3;
            }
            return str;
        }

        /// <summary>
        /// Symbols are the digits 0 to 4; spaces and commas separate them. "NULL" or an empty
        /// field is a sequence of no symbols.
        /// </summary>
        static bool ParseSeq(string text, out int[] syms)
        {
            List<int> list = new List<int>();
            syms = null;
            // The NULL test ignores case and surrounding blanks. Otherwise each digit is its own
            // symbol, so "0123" and "0 1 2 3" both give four symbols, and any other character such
            // as "x" fails.
            if (text.Trim().ToUpper() != "NULL")
            {
                foreach (char c in text)
                {
                    if (c == ' ' || c == ',' || c == '\t')
                        continue;
                    if (c < '0' || c > '4')
                        return false;
                    list.Add(c - '0');
                }
            }
            // Twenty-one symbols of 3 bits fill 63 bits, within the ulong patterns that
            // SeqToString unpacks.
            if (list.Count > 21)
                return false;
            syms = list.ToArray();
            return true;
        }

        /// <summary>
        /// Fills the eight boxes from one lane's PreSyncPost in SEQ_NAMES order.
        /// </summary>
        void SetSeqs(PreSyncPost pre)
        {
            for (int i = 0; i < 3; i++)
                m_seqTextBoxes[i].Text = SeqToString(pre.m_preamblePat[i], pre.m_preambleSymCnt[i]);
            m_seqTextBoxes[3].Text = SeqToString(pre.m_syncPat, pre.m_syncSymCnt);
            m_seqTextBoxes[4].Text = SeqToString(pre.m_syncPat1, pre.m_sync1SymCnt);
            m_seqTextBoxes[5].Text = SeqToString(pre.m_syncPat2, pre.m_sync2SymCnt);
            m_seqTextBoxes[6].Text = SeqToString(pre.m_syncPat3, pre.m_sync3SymCnt);
            m_seqTextBoxes[7].Text = SeqToString(pre.m_postamblePat, pre.m_postambleSymCnt);
        }

        /// <summary>
        /// Reads the sequence fields into pre; on a bad field nothing is changed and false is
        /// returned, after telling the user when showErr is set.
        /// </summary>
        bool GetSeqs(PreSyncPost pre, bool showErr)
        {
            // Parsing into a copy means a failure at any field leaves pre untouched.
            PreSyncPost tmp = new PreSyncPost(pre);
            for (int i = 0; i < m_seqTextBoxes.Length; i++)
            {
                int[] syms;
                // Only the sync 1 to 3 setters return a status, so for the other fields stat stays
                // 0 and passes the check below.
                int stat = 0;
                if (!ParseSeq(m_seqTextBoxes[i].Text, out syms))
                {
                    if (showErr)
                        MsgBox.OK("Error: " + SEQ_NAMES[i] + " must be up to 21 symbols from 0 to 4, or NULL.");
                    return false;
                }
                if (i < 3)
                    tmp.SetPreambleSeg(i, syms, syms.Length);
                else if (i == 3)
                    tmp.SetSync(syms, syms.Length);
                else if (i == 4)
                    stat = tmp.SetSync1(syms, syms.Length);
                else if (i == 5)
                    stat = tmp.SetSync2(syms, syms.Length);
                else if (i == 6)
                    stat = tmp.SetSync3(syms, syms.Length);
                else
                    tmp.SetPostamble(syms, syms.Length);
                if (stat < 0)
                {
                    if (showErr)
                        MsgBox.OK("Error: " + SEQ_NAMES[i] + " must have 0 or 7 symbols.");
                    return false;
                }
            }
            // Only the sequence fields are copied back, so pre's TGR settings are not affected
            // here.
            pre.m_preamblePat = tmp.m_preamblePat;
            pre.m_preambleSymCnt = tmp.m_preambleSymCnt;
            pre.m_syncPat = tmp.m_syncPat;
            pre.m_syncSymCnt = tmp.m_syncSymCnt;
            pre.m_syncPat1 = tmp.m_syncPat1;
            pre.m_sync1SymCnt = tmp.m_sync1SymCnt;
            pre.m_syncPat2 = tmp.m_syncPat2;
            pre.m_sync2SymCnt = tmp.m_sync2SymCnt;
            pre.m_syncPat3 = tmp.m_syncPat3;
            pre.m_sync3SymCnt = tmp.m_sync3SymCnt;
            pre.m_postamblePat = tmp.m_postamblePat;
            pre.m_postambleSymCnt = tmp.m_postambleSymCnt;
            return true;
        }

        /// <summary>
        /// Assigning an out-of-range Value to a NumericUpDown throws ArgumentOutOfRangeException,
        /// so stored values are clamped first. For example, a TGR length of 300 shows as 255, and a
        /// negative value shows as 0 since Minimum is left at 0.
        /// </summary>
        static decimal Clip(int val, NumericUpDown upDn)
        {
            return Math.Min(upDn.Maximum, Math.Max(upDn.Minimum, val));
        }

        void SetData(CPhyTiming timing)
        {
            m_settingData = true;
            AllLanesCommonCheckBox.Checked = timing.m_allLanesCommon;
            // Keeps the lane currently shown unless all lanes are common, in which case only lane
            // 0 is edited.
            m_laneInx = timing.m_allLanesCommon ? 0 : m_laneInx;
            LaneComboBox.SelectedIndex = m_laneInx;
            LaneComboBox.Enabled = !timing.m_allLanesCommon;
            SetSeqs(timing.m_preSyncPost[m_laneInx]);

            // The TGR controls are loaded from lane 0 only; GetData writes them back to every
            // lane.
            PreSyncPost pre = timing.m_preSyncPost[0];
            TGREnableCheckBox.Checked = pre.m_tgrEnable;
            ApplyToNonTGRCheckBox.Checked = pre.m_applyToNonTGRPkts;
            TGRPreLengthUpDown.Value = Clip(pre.m_tgrPreLength, TGRPreLengthUpDown);
            TGRUserLengthUpDown.Value = Clip(pre.m_tgrUserLength, TGRUserLengthUpDown);
            TGREndLengthUpDown.Value = Clip(pre.m_tgrEndLength, TGREndLengthUpDown);
            TGRPostLengthUpDown.Value = Clip(pre.m_tgrPostLength, TGRPostLengthUpDown);

            for (int i = 0; i < CPhyTiming.PARAM_CNT; i++)
            {
                m_UIUpDowns[i].Value = Clip(timing.m_userSetInUI[i], m_UIUpDowns[i]);
                m_LPUIUpDowns[i].Value = Clip(timing.m_userSetInLPUI[i], m_LPUIUpDowns[i]);
                m_nsUpDowns[i].Value = Clip(timing.m_userSetInNs[i], m_nsUpDowns[i]);
            }
            LaneDelaysCheckBox.Checked = timing.m_maxSkewDelay > 0;
            DisableHS000CheckBox.Checked = timing.m_disableHS000;
            m_settingData = false;
            // Called after the guard is lowered, because UpdateActual does nothing while
            // m_settingData is set.
            UpdateActual();
        }

        /// <summary>
        /// Builds a new timing from m_timing and the controls. With all lanes common, lane 0's
        /// sequences are copied to every lane.
        /// </summary>
        bool GetData(out CPhyTiming timing, bool showErr)
        {
            timing = new CPhyTiming(m_timing.m_name, m_timing);
            // Only the lane on screen is read from the text boxes. The other lanes keep m_timing's
            // sequences, which each lane switch has already committed.
            if (!GetSeqs(timing.m_preSyncPost[m_laneInx], showErr))
                return false;
            timing.m_allLanesCommon = AllLanesCommonCheckBox.Checked;
            for (int lane = 0; lane < timing.m_preSyncPost.Length; lane++)
            {
                // With all lanes common, m_laneInx is 0, so lane 0 holds the entered text and
                // every other lane becomes a copy of it before the TGR fields are set.
                if (timing.m_allLanesCommon && lane > 0)
                    timing.m_preSyncPost[lane] = new PreSyncPost(timing.m_preSyncPost[0]);
                PreSyncPost pre = timing.m_preSyncPost[lane];
                pre.m_tgrEnable = TGREnableCheckBox.Checked;
                pre.m_applyToNonTGRPkts = ApplyToNonTGRCheckBox.Checked;
                pre.m_tgrPreLength = (int)TGRPreLengthUpDown.Value;
                pre.m_tgrUserLength = (int)TGRUserLengthUpDown.Value;
                pre.m_tgrEndLength = (int)TGREndLengthUpDown.Value;
                pre.m_tgrPostLength = (int)TGRPostLengthUpDown.Value;
            }
            for (int i = 0; i < CPhyTiming.PARAM_CNT; i++)
            {
                timing.m_userSetInUI[i] = (int)m_UIUpDowns[i].Value;
                timing.m_userSetInLPUI[i] = (int)m_LPUIUpDowns[i].Value;
                timing.m_userSetInNs[i] = (int)m_nsUpDowns[i].Value;
            }
            // Lane delays are enabled by a nonzero skew delay; an enabled timing keeps its own.
            if (!LaneDelaysCheckBox.Checked)
                timing.m_maxSkewDelay = 0.0;
            else if (timing.m_maxSkewDelay <= 0)
                timing.m_maxSkewDelay = 1.5e-8;
            timing.m_disableHS000 = DisableHS000CheckBox.Checked;
            // Actual values are computed with m_timing's HS bit rate and LP frequency.
            timing.ComputeActual(m_timing.m_hsBitRate, m_timing.m_lpFreq);
            return true;
        }

        /// <summary>
        /// Builds a throwaway copy that takes only the parameter fields from the controls, so it
        /// works even when a sequence box holds unparsable text.
        /// </summary>
        void UpdateActual()
        {
            if (m_settingData)
                return;
            CPhyTiming timing = new CPhyTiming(m_timing.m_name, m_timing);
            for (int i = 0; i < CPhyTiming.PARAM_CNT; i++)
            {
                timing.m_userSetInUI[i] = (int)m_UIUpDowns[i].Value;
                timing.m_userSetInLPUI[i] = (int)m_LPUIUpDowns[i].Value;
                timing.m_userSetInNs[i] = (int)m_nsUpDowns[i].Value;
            }
            timing.ComputeActual(m_timing.m_hsBitRate, m_timing.m_lpFreq);
            for (int i = 0; i < CPhyTiming.PARAM_CNT; i++)
                m_actualLabels[i].Text = (timing.m_actual[i] * 1e9).ToString("F1");
        }

        /// <summary>
        /// Rebinds the list and selects the entry equal to m_timing, or shows "&lt;custom&gt;".
        /// </summary>
        void UpdateConfigCombo()
        {
            // Guarded so that rebinding and setting SelectedIndex do not make
            // ConfigComboBox_SelectedIndexChanged load an entry over the edit.
            m_settingData = true;
            CPhyTiming cur;
            int inx = -1;
            // Errors are not shown here; if a field does not parse, inx stays -1 and the combo
            // shows "<custom>".
            if (GetData(out cur, false))
                inx = m_definedTimings.FindIndex(delegate(CPhyTiming x) { return x.IsEqual(cur); });
            // Clearing the DataSource first makes the combo re-read the list after it has been
            // sorted, added to or shrunk in place.
            ConfigComboBox.DataSource = null;
            ConfigComboBox.DataSource = m_definedTimings;
            ConfigComboBox.SelectedIndex = inx;
            if (inx < 0)
                ConfigComboBox.Text = "<custom>";
            else
                m_derivedTimingName = m_definedTimings[inx].m_name;
            m_settingData = false;
        }

        private void ConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_settingData || ConfigComboBox.SelectedIndex < 0)
                return;
            // Entries are only read here. m_timing is rebuilt from the selected entry with the
            // current bit rate and LP frequency passed in, so editing never alters the list item.
            CPhyTiming timing = m_definedTimings[ConfigComboBox.SelectedIndex];
            m_derivedTimingName = timing.m_name;
            m_timing = new CPhyTiming(timing.m_name, m_timing.m_hsBitRate, m_timing.m_lpFreq, timing);
            SetData(m_timing);
        }

        private void SortCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_settingData)
                return;
            // Sorting happens in place on the shared list. Unchecking leaves the current order as
            // it is.
            m_sortTimings = SortCheckBox.Checked;
            if (m_sortTimings)
                m_definedTimings.Sort(Util.CompareByName<CPhyTiming>);
            UpdateConfigCombo();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            StatusLabel.Text = "";
            CPhyTiming timing;
            // Unparsable sequences stop the save, with a message shown to the user.
            if (!GetData(out timing, true))
                return;

            TextFieldEntry dlg = new TextFieldEntry("Name CPhy Timing", "Save CPhy timing as:",
                        "Timing Name", TextFieldEntry.ENTRY_FIELD_STRING, m_derivedTimingName);
            dlg.ShowDialog(this);
            if (dlg.m_changed == false)
            {
                StatusLabel.Text = "Save canceled.";
                return;
            }
            string name = (string)dlg.m_value;
            timing.m_name = name;
            // Names are matched exactly, with case sensitivity, so "A" and "a" are saved as
            // separate entries.
            int inx = m_definedTimings.FindIndex(delegate(CPhyTiming x) { return x.m_name == name; });
            if (inx >= 0)
            {
                if (!MsgBox.OKCancel(string.Format("Replace existing CPhy timing definition for {0}?", name),
                     "Confirm", MsgBox.Icon.Warning))
                {
                    StatusLabel.Text = "Save canceled.";
                    return;
                }
                // Replaces the entry at the same position, so the list order is kept.
                m_definedTimings[inx] = timing;
            }
            else
            {
                // m_sortTimings is passed by ref, so it may come back changed; the checkbox is
                // synced to it below under the guard.
                Util.AddItemToSortedList(timing, m_definedTimings, "CPhy timing list", true, ref m_sortTimings);
            }
            // Another copy is made, so later edits to m_timing do not reach the entry just stored
            // in the list.
            m_timing = new CPhyTiming(name, timing);
            m_derivedTimingName = name;
            m_settingData = true;
            SortCheckBox.Checked = m_sortTimings;
            m_settingData = false;
            UpdateConfigCombo();
            StatusLabel.Text = string.Format(inx >= 0 ? "Saved changes to CPhy timing ({0})." : "New CPhy timing saved ({0}).", name);
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Nothing is selected when the state shows "<custom>", so there is nothing to delete.
            int inx = ConfigComboBox.SelectedIndex;
            if (inx < 0)
                return;
            string name = m_definedTimings[inx].m_name;
            if (!MsgBox.OKCancel(string.Format("Delete CPhy timing definition {0}?", name), "Confirm", MsgBox.Icon.Warning))
                return;
            // Only the list entry is removed; m_timing and the controls keep their values, so the
            // rebind may then show "<custom>".
            m_definedTimings.RemoveAt(inx);
            UpdateConfigCombo();
            StatusLabel.Text = string.Format("CPhy timing deleted ({0}).", name);
        }

        private void AllLanesCommonCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_settingData)
                return;
            // Before switching to lane 0, the lane on screen is committed; if its text is invalid,
            // the handler returns after the error message.
            if (AllLanesCommonCheckBox.Checked && m_laneInx != 0)
            {
                if (!GetSeqs(m_timing.m_preSyncPost[m_laneInx], true))
                    return;
                m_laneInx = 0;
                m_settingData = true;
                // The guard keeps LaneComboBox_SelectedIndexChanged from committing the boxes a
                // second time.
                LaneComboBox.SelectedIndex = 0;
                m_settingData = false;
                SetSeqs(m_timing.m_preSyncPost[0]);
            }
            LaneComboBox.Enabled = !AllLanesCommonCheckBox.Checked;
        }

        private void LaneComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting the lane already shown does nothing.
            if (m_settingData || LaneComboBox.SelectedIndex == m_laneInx)
                return;
            // Commits the old lane's text first. On bad text the selection is moved back, so the
            // user stays on the lane that needs fixing.
            if (!GetSeqs(m_timing.m_preSyncPost[m_laneInx], true))
            {
                m_settingData = true;
                LaneComboBox.SelectedIndex = m_laneInx;
                m_settingData = false;
                return;
            }
            m_laneInx = LaneComboBox.SelectedIndex;
            SetSeqs(m_timing.m_preSyncPost[m_laneInx]);
        }

        /// <summary>
        /// Shared by all three columns of every parameter row.
        /// </summary>
        private void ParamUpDown_ValueChanged(object sender, EventArgs e)
        {
            UpdateActual();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            CPhyTiming timing;
            if (!GetData(out timing, true))
                return;
            // A negative CheckLegal result shows ERR.m_errorMsg and keeps the dialog open, with
            // m_timing and m_changed unchanged.
            if (CPhyTiming.CheckLegal(timing) < 0)
            {
                MsgBox.OK(ERR.m_errorMsg);
                return;
            }
            m_timing = timing;
            m_changed = true;
            Close();
        }

        /// <summary>
        /// Closing here leaves m_changed false, so the caller keeps its own timing. Saves and
        /// deletes already made to the list remain.
        /// </summary>
        private void CnclButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        Label AddLabel(Control parent, string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            // The 3-pixel offset lines label text up with a box placed at the same y.
            label.Location = new Point(x, y + 3);
            label.Text = text;
            parent.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// Minimum stays at the NumericUpDown default of 0 with no decimals, so every field holds a
        /// non-negative integer.
        /// </summary>
        NumericUpDown AddUpDown(Control parent, int x, int y, int max)
        {
            NumericUpDown upDn = new NumericUpDown();
            upDn.Location = new Point(x, y);
            upDn.Size = new Size(80, 20);
            upDn.Maximum = max;
            parent.Controls.Add(upDn);
            return upDn;
        }

        CheckBox AddCheckBox(Control parent, string text, int x, int y)
        {
            CheckBox cb = new CheckBox();
            cb.AutoSize = true;
            cb.Location = new Point(x, y);
            cb.Text = text;
            parent.Controls.Add(cb);
            return cb;
        }

        /// <summary>
        /// Buttons are always added to the form itself, not to a group.
        /// </summary>
        Button AddButton(string text, int x, int y, EventHandler click)
        {
            Button btn = new Button();
            btn.Location = new Point(x, y);
            btn.Size = new Size(75, 23);
            btn.Text = text;
            btn.Click += click;
            Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// Creates every control and fills every array slot, which SetData and GetData rely on, so
        /// it must run first in the constructor. The lane combo is a drop-down list of Lane 0 to 3.
        /// Each TGR length is limited to 0 to 255, the UI columns to 100000 and the ns column to
        /// 100000000. The TA_GO and TA_GET rows are disabled unless m_standard is the DSI standard.
        /// Cancel is also the form's CancelButton, so Escape takes the same path.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            AddLabel(this, "Timing:", 12, 12);
            ConfigComboBox = new ComboBox();
            ConfigComboBox.Location = new Point(70, 12);
            ConfigComboBox.Size = new Size(200, 21);
            ConfigComboBox.SelectedIndexChanged += ConfigComboBox_SelectedIndexChanged;
            Controls.Add(ConfigComboBox);
            AddButton("Save...", 280, 11, SaveButton_Click);
            AddButton("Delete", 360, 11, DeleteButton_Click);
            SortCheckBox = AddCheckBox(this, "Sort list", 445, 14);
            SortCheckBox.Checked = m_sortTimings;
            SortCheckBox.CheckedChanged += SortCheckBox_CheckedChanged;

            GroupBox seqGroup = new GroupBox();
            seqGroup.Text = "Symbol sequences";
            seqGroup.Location = new Point(12, 45);
            seqGroup.Size = new Size(300, 290);
            Controls.Add(seqGroup);
            AllLanesCommonCheckBox = AddCheckBox(seqGroup, "All lanes common", 10, 20);
            AllLanesCommonCheckBox.CheckedChanged += AllLanesCommonCheckBox_CheckedChanged;
            LaneComboBox = new ComboBox();
            LaneComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            LaneComboBox.Location = new Point(180, 18);
            LaneComboBox.Size = new Size(100, 21);
            for (int i = 0; i < 4; i++)
                LaneComboBox.Items.Add("Lane " + i.ToString());
            LaneComboBox.SelectedIndexChanged += LaneComboBox_SelectedIndexChanged;
            seqGroup.Controls.Add(LaneComboBox);
            for (int i = 0; i < m_seqTextBoxes.Length; i++)
            {
                int y = 50 + 29 * i;
                AddLabel(seqGroup, SEQ_NAMES[i], 10, y);
                m_seqTextBoxes[i] = new TextBox();
                m_seqTextBoxes[i].Location = new Point(110, y);
                m_seqTextBoxes[i].Size = new Size(170, 20);
                seqGroup.Controls.Add(m_seqTextBoxes[i]);
            }

            GroupBox tgrGroup = new GroupBox();
            tgrGroup.Text = "TGR";
            tgrGroup.Location = new Point(325, 45);
            tgrGroup.Size = new Size(200, 180);
            Controls.Add(tgrGroup);
            TGREnableCheckBox = AddCheckBox(tgrGroup, "TGR enable", 10, 20);
            ApplyToNonTGRCheckBox = AddCheckBox(tgrGroup, "Apply to non-TGR packets", 10, 43);
            AddLabel(tgrGroup, "Pre length", 10, 70);
            TGRPreLengthUpDown = AddUpDown(tgrGroup, 105, 70, 255);
            AddLabel(tgrGroup, "User length", 10, 96);
            TGRUserLengthUpDown = AddUpDown(tgrGroup, 105, 96, 255);
            AddLabel(tgrGroup, "End length", 10, 122);
            TGREndLengthUpDown = AddUpDown(tgrGroup, 105, 122, 255);
            AddLabel(tgrGroup, "Post length", 10, 148);
            TGRPostLengthUpDown = AddUpDown(tgrGroup, 105, 148, 255);

            LaneDelaysCheckBox = AddCheckBox(this, "Enable lane delays", 335, 240);
            DisableHS000CheckBox = AddCheckBox(this, "Disable HS 000 SP", 335, 265);

            GroupBox paramGroup = new GroupBox();
            paramGroup.Text = "Parameters (total = UI + LP UI + ns)";
            paramGroup.Location = new Point(12, 345);
            paramGroup.Size = new Size(513, 210);
            Controls.Add(paramGroup);
            AddLabel(paramGroup, "HS UI", 110, 15);
            AddLabel(paramGroup, "LP UI", 200, 15);
            AddLabel(paramGroup, "ns", 290, 15);
            AddLabel(paramGroup, "Actual (ns)", 380, 15);
            bool isDSI = (m_standard == DSIToPG.DSI_STANDARD);
            for (int i = 0; i < CPhyTiming.PARAM_CNT; i++)
            {
                int y = 38 + 27 * i;
                AddLabel(paramGroup, PARAM_NAMES[i], 10, y);
                m_UIUpDowns[i] = AddUpDown(paramGroup, 110, y, 100000);
                m_LPUIUpDowns[i] = AddUpDown(paramGroup, 200, y, 100000);
                m_nsUpDowns[i] = AddUpDown(paramGroup, 290, y, 100000000);
                m_actualLabels[i] = AddLabel(paramGroup, "", 380, y);
                m_UIUpDowns[i].ValueChanged += ParamUpDown_ValueChanged;
                m_LPUIUpDowns[i].ValueChanged += ParamUpDown_ValueChanged;
                m_nsUpDowns[i].ValueChanged += ParamUpDown_ValueChanged;
                // Bus turnaround exists only on DSI links.
                if (!isDSI && (i == CPhyTiming.TA_GO_INX || i == CPhyTiming.TA_GET_INX))
                {
                    m_UIUpDowns[i].Enabled = false;
                    m_LPUIUpDowns[i].Enabled = false;
                    m_nsUpDowns[i].Enabled = false;
                }
            }

            Button okButton = AddButton("OK", 369, 565, OKButton_Click);
            Button cnclButton = AddButton("Cancel", 450, 565, CnclButton_Click);
            CancelButton = cnclButton;

            StatusStrip statusStrip = new StatusStrip();
            StatusLabel = new ToolStripStatusLabel();
            statusStrip.Items.Add(StatusLabel);
            Controls.Add(statusStrip);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(537, 620);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CPhyConfiguration";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "CPhy Timing Configuration";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
