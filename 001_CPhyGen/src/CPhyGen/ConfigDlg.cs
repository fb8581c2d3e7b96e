/*
 * Edits a copy of an HWConfig in a fixed grid of controls. There are per-lane HS low/high
 * voltages, skew delays and lane mapping, plus LP voltages, contention thresholds, BTA wait time
 * and trigger pulse width. The constructor builds the controls, with the delay range taken from
 * maxSkewDelay, then loads the values, scaling units and clamping each into its control's range.
 * OK builds a further copy from the controls, converts the units back, and only then replaces
 * m_config and sets m_changed; Cancel just closes. In common mode lanes 1-3 follow lane 0's HS
 * voltages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Edits a copy of the PG hardware config. OK fills m_config from the controls and sets
    /// m_changed. The remote control path looks controls up by name, so the names are fixed.
    /// </summary>
    public class ConfigDlg : Form
    {
        const int LANE_CNT = 4;

        /// <summary>
        /// Replaced only on OK; until then it is the copy made in the constructor.
        /// </summary>
        public HWConfig m_config;
        public bool m_changed = false;

        NumericUpDown[] m_HSLowUpDowns = new NumericUpDown[LANE_CNT];
        NumericUpDown[] m_HSHighUpDowns = new NumericUpDown[LANE_CNT];
        NumericUpDown[] m_delayUpDowns = new NumericUpDown[LANE_CNT];
        ComboBox[] m_laneCombos = new ComboBox[LANE_CNT];
        CheckBox AllHSCommonCheckBox;
        CheckBox ForceTestPatternCheckBox;
        NumericUpDown LPLowUpDown;
        NumericUpDown LPHighUpDown;
        NumericUpDown LP0ContUpDown;
        NumericUpDown LP1ContUpDown;
        NumericUpDown BTAWaitTimeUpDown;
        NumericUpDown TrigPulseWidthUpDown;
        Button OKButton;
        Button CnclButton;

        /// <summary>
        /// Lane delays are edited in ps and limited to 0 .. maxSkewDelay; with no skew delay
        /// they are disabled.
        /// </summary>
        public ConfigDlg(HWConfig pgConfig, double maxSkewDelay)
        {
            m_config = new HWConfig(pgConfig);
            // The controls must exist before SetData fills them.
            InitializeComponent(maxSkewDelay);
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
            SetData(m_config, maxSkewDelay);
        }

        /// <summary>
        /// Searches child controls recursively by Name and returns the first match, or null if none
        /// matches. This is why every control that must be found is given an explicit Name.
        /// </summary>
        public Control GetControl(string name)
        {
            Control[] ctls = Controls.Find(name, true);
            return ctls.Length > 0 ? ctls[0] : null;
        }

        public Control GetHSLowVoltageUpDown(int lane)
        {
            return (lane >= 0 && lane < LANE_CNT) ? m_HSLowUpDowns[lane] : null;
        }

        public Control GetHSHighVoltageUpDown(int lane)
        {
            return (lane >= 0 && lane < LANE_CNT) ? m_HSHighUpDowns[lane] : null;
        }

        public Control GetDelayUpDown(int lane)
        {
            return (lane >= 0 && lane < LANE_CNT) ? m_delayUpDowns[lane] : null;
        }

        /// <summary>
        /// Rounds to the control's decimal places, then clamps into Minimum..Maximum, because
        /// NumericUpDown throws when Value is set outside that range. For example, 1.456 V in an HS
        /// box (2 places, 0..1.3) rounds to 1.46 and is clamped to 1.3.
        /// </summary>
        static decimal ToDec(double val, NumericUpDown upDn)
        {
            decimal d = (decimal)Math.Round(val, upDn.DecimalPlaces);
            return Math.Min(upDn.Maximum, Math.Max(upDn.Minimum, d));
        }

        void SetData(HWConfig config, double maxSkewDelay)
        {
            AllHSCommonCheckBox.Checked = config.allHSCommon;
            for (int i = 0; i < LANE_CNT; i++)
            {
                m_HSLowUpDowns[i].Value = ToDec(config.HSLowVoltages[i], m_HSLowUpDowns[i]);
                m_HSHighUpDowns[i].Value = ToDec(config.HSHighVoltages[i], m_HSHighUpDowns[i]);
                // Delays are stored in seconds and shown in ps, so 2.5e-11 s shows as 25.
                m_delayUpDowns[i].Value = ToDec(config.delays[i] * 1e12, m_delayUpDowns[i]);
                m_delayUpDowns[i].Enabled = maxSkewDelay > 0;
                // laneMap has one 4-bit field per lane, with lane i at bit 4*i, but only the
                // field's low two bits are read. For example, 0x0123 maps lane 0 to 3, lane 1 to
                // 2, lane 2 to 1 and lane 3 to 0.
                m_laneCombos[i].SelectedIndex = (config.laneMap >> (4 * i)) & 0x3;
            }
            LPLowUpDown.Value = ToDec(config.LPLowVoltage, LPLowUpDown);
            LPHighUpDown.Value = ToDec(config.LPHighVoltage, LPHighUpDown);
            LP0ContUpDown.Value = ToDec(config.lp0ContThresh, LP0ContUpDown);
            LP1ContUpDown.Value = ToDec(config.lp1ContThresh, LP1ContUpDown);
            // Both times are stored in seconds and shown in microseconds.
            BTAWaitTimeUpDown.Value = ToDec(config.BTAWaitTimeout * 1e6, BTAWaitTimeUpDown);
            TrigPulseWidthUpDown.Value = ToDec(config.trigPulseWidth * 1e6, TrigPulseWidthUpDown);
            // Runs after every lane is loaded, so with the common option set, lanes 1-3 end up
            // showing lane 0's voltages.
            UpdateHSCommon();
        }

        /// <summary>
        /// With common HS voltages only lane 0's voltages can be edited; the others follow it.
        /// </summary>
        void UpdateHSCommon()
        {
            bool common = AllHSCommonCheckBox.Checked;
            // Starts at 1 because lane 0 stays editable and is the source of the common values.
            for (int i = 1; i < LANE_CNT; i++)
            {
                m_HSLowUpDowns[i].Enabled = !common;
                m_HSHighUpDowns[i].Enabled = !common;
                if (common)
                {
                    m_HSLowUpDowns[i].Value = m_HSLowUpDowns[0].Value;
                    m_HSHighUpDowns[i].Value = m_HSHighUpDowns[0].Value;
                }
            }
        }

        public void OKButton_Click(object sender, EventArgs e)
        {
            HWConfig config = new HWConfig(m_config);
            // Copies lane 0's voltages to lanes 1-3 again before they are read, so common mode
            // always saves equal voltages.
            UpdateHSCommon();
            config.allHSCommon = AllHSCommonCheckBox.Checked;
            int laneMap = 0;
            for (int i = 0; i < LANE_CNT; i++)
            {
                config.HSLowVoltages[i] = (double)m_HSLowUpDowns[i].Value;
                config.HSHighVoltages[i] = (double)m_HSHighUpDowns[i].Value;
                config.delays[i] = (double)m_delayUpDowns[i].Value * 1e-12;
                // Rebuilds the 4-bit-per-lane map, the inverse of the read in SetData.
                laneMap |= m_laneCombos[i].SelectedIndex << (4 * i);
            }
            config.laneMap = laneMap;
            config.LPLowVoltage = (double)LPLowUpDown.Value;
            config.LPHighVoltage = (double)LPHighUpDown.Value;
            config.lp0ContThresh = (double)LP0ContUpDown.Value;
            config.lp1ContThresh = (double)LP1ContUpDown.Value;
            config.BTAWaitTimeout = (double)BTAWaitTimeUpDown.Value * 1e-6;
            config.trigPulseWidth = (double)TrigPulseWidthUpDown.Value * 1e-6;

            // Assigned only after every field has been read, so m_config changes in one step.
            m_config = config;
            m_changed = true;
            Close();
        }

        private void CnclButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void AllHSCommonCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateHSCommon();
        }

        /// <summary>
        /// Lane 0's changes are copied to the other lanes only while common mode is on.
        /// </summary>
        private void HSLane0UpDown_ValueChanged(object sender, EventArgs e)
        {
            if (AllHSCommonCheckBox.Checked)
                UpdateHSCommon();
        }

        NumericUpDown AddUpDown(string name, int x, int y, double min, double max, int decimals, double increment)
        {
            NumericUpDown upDn = new NumericUpDown();
            upDn.Name = name;
            upDn.Location = new Point(x, y);
            upDn.Size = new Size(70, 20);
            upDn.DecimalPlaces = decimals;
            upDn.Minimum = (decimal)min;
            upDn.Maximum = (decimal)max;
            upDn.Increment = (decimal)increment;
            Controls.Add(upDn);
            return upDn;
        }

        void AddLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(x, y + 3);
            label.Text = text;
            Controls.Add(label);
        }

        /// <summary>
        /// Lays out the rows top-down with a running y. The delay maximum is maxSkewDelay in ps,
        /// floored and never below 0, so with no skew delay the range is 0..0.
        /// </summary>
        void InitializeComponent(double maxSkewDelay)
        {
            SuspendLayout();
            int y = 12;
            AddLabel("Lane", 12, y);
            AddLabel("HS Low (V)", 110, y);
            AddLabel("HS High (V)", 190, y);
            AddLabel("Delay (ps)", 270, y);
            AddLabel("Maps to", 350, y);
            for (int i = 0; i < LANE_CNT; i++)
            {
                y += 26;
                AddLabel("Lane " + i.ToString(), 12, y);
                m_HSLowUpDowns[i] = AddUpDown("HSLow" + i.ToString() + "UpDown", 110, y, 0.0, 1.3, 2, 0.01);
                m_HSHighUpDowns[i] = AddUpDown("HSHigh" + i.ToString() + "UpDown", 190, y, 0.0, 1.3, 2, 0.01);
                m_delayUpDowns[i] = AddUpDown("Delay" + i.ToString() + "UpDown", 270, y, 0.0, Math.Max(0.0, Math.Floor(maxSkewDelay * 1e12)), 0, 10);
                ComboBox combo = new ComboBox();
                combo.Name = "PhyLane" + i.ToString() + "Combo";
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.Location = new Point(350, y);
                combo.Size = new Size(70, 21);
                for (int j = 0; j < LANE_CNT; j++)
                    combo.Items.Add("Lane " + j.ToString());
                Controls.Add(combo);
                m_laneCombos[i] = combo;
            }
            m_HSLowUpDowns[0].ValueChanged += HSLane0UpDown_ValueChanged;
            m_HSHighUpDowns[0].ValueChanged += HSLane0UpDown_ValueChanged;

            y += 30;
            AllHSCommonCheckBox = new CheckBox();
            AllHSCommonCheckBox.Name = "AllHSCommonCheckBox";
            AllHSCommonCheckBox.Text = "All HS voltages common";
            AllHSCommonCheckBox.AutoSize = true;
            AllHSCommonCheckBox.Location = new Point(12, y);
            AllHSCommonCheckBox.CheckedChanged += AllHSCommonCheckBox_CheckedChanged;
            Controls.Add(AllHSCommonCheckBox);

            // HWConfig holds no test pattern setting, so this one stays disabled.
            ForceTestPatternCheckBox = new CheckBox();
            ForceTestPatternCheckBox.Name = "ForceTestPatternCheckBox";
            ForceTestPatternCheckBox.Text = "Force test pattern";
            ForceTestPatternCheckBox.AutoSize = true;
            ForceTestPatternCheckBox.Location = new Point(230, y);
            ForceTestPatternCheckBox.Enabled = false;
            Controls.Add(ForceTestPatternCheckBox);

            y += 32;
            AddLabel("LP Low (V)", 12, y);
            LPLowUpDown = AddUpDown("LPLowUpDown", 140, y, 0.0, 1.5, 2, 0.01);
            AddLabel("LP High (V)", 230, y);
            LPHighUpDown = AddUpDown("LPHighUpDown", 350, y, 0.0, 1.5, 2, 0.01);
            y += 26;
            AddLabel("LP0 contention (V)", 12, y);
            LP0ContUpDown = AddUpDown("LP0ContUpDown", 140, y, 0.0, 1.5, 2, 0.01);
            AddLabel("LP1 contention (V)", 230, y);
            LP1ContUpDown = AddUpDown("LP1ContUpDown", 350, y, 0.0, 1.5, 2, 0.01);
            y += 26;
            AddLabel("BTA wait time (us)", 12, y);
            BTAWaitTimeUpDown = AddUpDown("BTAWaitTimeUpDown", 140, y, 0.0, 100000.0, 2, 1);
            AddLabel("Trig pulse width (us)", 230, y);
            TrigPulseWidthUpDown = AddUpDown("TrigPulseWidthUpDown", 350, y, 0.01, 1000.0, 2, 1);

            y += 40;
            OKButton = new Button();
            OKButton.Name = "OKButton";
            OKButton.Text = "OK";
            OKButton.Location = new Point(264, y);
            OKButton.Size = new Size(75, 23);
            OKButton.Click += OKButton_Click;
            Controls.Add(OKButton);
            CnclButton = new Button();
            CnclButton.Name = "CnclButton";
            CnclButton.Text = "Cancel";
            CnclButton.Location = new Point(345, y);
            CnclButton.Size = new Size(75, 23);
            CnclButton.Click += CnclButton_Click;
            Controls.Add(CnclButton);

            CancelButton = CnclButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(434, y + 35);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "PG Hardware Configuration";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
