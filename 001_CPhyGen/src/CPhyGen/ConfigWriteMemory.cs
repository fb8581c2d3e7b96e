/*
 * Shows the write-memory partition settings in a modal dialog and hands the edited values back
 * through public fields. The constructor clamps the incoming values into the controls' ranges and
 * converts the interval from seconds to microseconds. OK converts the interval back, maps both
 * combo boxes to their format codes, stores everything in the m_ fields and sets m_changed. Cancel
 * only closes, so the fields keep their defaults and m_changed stays false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// WriteMemory (DCS write memory) settings: image partitioning, partition length and
    /// interval, the image decode format and the RGB bit order. OK sets m_changed.
    /// </summary>
    public class ConfigWriteMemory : Form
    {
        public bool m_changed = false;
        public bool m_enable;
        public bool m_quantizeToLineLengthMultiple;
        public int m_partitionLength;
        public double m_partitionInterval;
        public int m_decodeFmt;
        public int m_RGBBitOrder;

        /// <summary>
        /// DECODE_FMTS and DECODE_FMT_NAMES are parallel arrays, so a combo index selects both the
        /// shown name and the code; a new format must go at the same position in both.
        /// </summary>
        static readonly int[] DECODE_FMTS = { RPCDefs.FMT_RGB565_16, RPCDefs.FMT_RGB666_18, RPCDefs.FMT_RGB666_24,
            RPCDefs.FMT_RGB888_24, RPCDefs.FMT_YCBCR_420_12, RPCDefs.FMT_YCBCR_422_16, RPCDefs.FMT_RGB101010_30,
            RPCDefs.FMT_RGB121212_36, RPCDefs.FMT_YCBCR_422_LOOSE_20, RPCDefs.FMT_YCBCR_422_24, RPCDefs.FMT_DSC_COMPRESSED };
        static readonly string[] DECODE_FMT_NAMES = { "RGB565 (16 bit)", "RGB666 (18 bit)", "RGB666 (24 bit)",
            "RGB888 (24 bit)", "YCbCr 4:2:0 (12 bit)", "YCbCr 4:2:2 (16 bit)", "RGB101010 (30 bit)",
            "RGB121212 (36 bit)", "YCbCr 4:2:2 loose (20 bit)", "YCbCr 4:2:2 (24 bit)", "DSC compressed" };

        CheckBox EnableCheckBox;
        CheckBox QuantizeCheckBox;
        NumericUpDown PartLenUpDown;
        NumericUpDown PartIntervalUpDown;
        ComboBox DecodeFmtComboBox;
        ComboBox RGBBitOrderComboBox;

        /// <summary>
        /// wmPartInterval is in seconds and edited in microseconds.
        /// </summary>
        public ConfigWriteMemory(bool wmPartEnable, bool wmQuantToLineLenMultiple, int wmPartLen,
            double wmPartInterval, int wmVideoFormat, int wmRGBBitOrder)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);

            EnableCheckBox.Checked = wmPartEnable;
            QuantizeCheckBox.Checked = wmQuantToLineLenMultiple;
            // NumericUpDown throws when Value falls outside Minimum..Maximum, so the length is
            // clamped to 1..64000 first: 0 becomes 1 and 100000 becomes 64000.
            PartLenUpDown.Value = Math.Min(PartLenUpDown.Maximum, Math.Max(PartLenUpDown.Minimum, wmPartLen));
            // Seconds become microseconds rounded to the control's 2 decimal places, with
            // negatives set to 0 and large values capped at 1000000; e.g. 0.0000125 s shows as
            // 12.5.
            PartIntervalUpDown.Value = Math.Min(PartIntervalUpDown.Maximum, (decimal)Math.Round(Math.Max(0.0, wmPartInterval) * 1e6, 2));
            // An unknown format code gives IndexOf -1, which Max turns into index 0 (RGB565).
            DecodeFmtComboBox.SelectedIndex = Math.Max(0, Array.IndexOf(DECODE_FMTS, wmVideoFormat));
            // Any value other than Annex A is shown as Legacy.
            RGBBitOrderComboBox.SelectedIndex = (wmRGBBitOrder == RPCDefs.WM_BIT_ORDER_DCS_ANNEX_A) ? 1 : 0;
            // Setting Checked raises CheckedChanged only when the value changes, so the enables
            // are set explicitly here for the unchanged case.
            UpdateEnables();
        }

        void UpdateEnables()
        {
            QuantizeCheckBox.Enabled = EnableCheckBox.Checked;
            PartLenUpDown.Enabled = EnableCheckBox.Checked;
            PartIntervalUpDown.Enabled = EnableCheckBox.Checked;
        }

        private void EnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnables();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            m_enable = EnableCheckBox.Checked;
            m_quantizeToLineLengthMultiple = QuantizeCheckBox.Checked;
            m_partitionLength = (int)PartLenUpDown.Value;
            // Microseconds back to seconds: 12.5 becomes 0.0000125.
            m_partitionInterval = (double)PartIntervalUpDown.Value * 1e-6;
            // The index is always valid because the constructor selected one and a DropDownList
            // can't be cleared by the user.
            m_decodeFmt = DECODE_FMTS[DecodeFmtComboBox.SelectedIndex];
            m_RGBBitOrder = (RGBBitOrderComboBox.SelectedIndex == 1) ? RPCDefs.WM_BIT_ORDER_DCS_ANNEX_A : RPCDefs.WM_BIT_ORDER_LEGACY;
            m_changed = true;
            Close();
        }

        private void CnclButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shifts the label 3 pixels down so its text lines up with the control placed at the same
        /// y.
        /// </summary>
        void AddLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(x, y + 3);
            label.Text = text;
            Controls.Add(label);
        }

        void InitializeComponent()
        {
            SuspendLayout();
            EnableCheckBox = new CheckBox();
            EnableCheckBox.AutoSize = true;
            EnableCheckBox.Location = new Point(12, 12);
            EnableCheckBox.Text = "Enable image partitioning";
            EnableCheckBox.CheckedChanged += EnableCheckBox_CheckedChanged;
            Controls.Add(EnableCheckBox);

            QuantizeCheckBox = new CheckBox();
            QuantizeCheckBox.AutoSize = true;
            QuantizeCheckBox.Location = new Point(30, 36);
            QuantizeCheckBox.Text = "Quantize to line length multiple";
            Controls.Add(QuantizeCheckBox);

            AddLabel("Partition length (bytes)", 30, 64);
            PartLenUpDown = new NumericUpDown();
            PartLenUpDown.Location = new Point(200, 64);
            PartLenUpDown.Size = new Size(100, 20);
            PartLenUpDown.Minimum = 1;
            PartLenUpDown.Maximum = 64000;
            Controls.Add(PartLenUpDown);

            AddLabel("Partition interval (us)", 30, 92);
            PartIntervalUpDown = new NumericUpDown();
            PartIntervalUpDown.Location = new Point(200, 92);
            PartIntervalUpDown.Size = new Size(100, 20);
            PartIntervalUpDown.DecimalPlaces = 2;
            PartIntervalUpDown.Maximum = 1000000;
            Controls.Add(PartIntervalUpDown);

            AddLabel("Image decode format", 12, 126);
            DecodeFmtComboBox = new ComboBox();
            DecodeFmtComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DecodeFmtComboBox.Location = new Point(140, 126);
            DecodeFmtComboBox.Size = new Size(160, 21);
            DecodeFmtComboBox.Items.AddRange(DECODE_FMT_NAMES);
            Controls.Add(DecodeFmtComboBox);

            AddLabel("RGB bit order", 12, 154);
            RGBBitOrderComboBox = new ComboBox();
            RGBBitOrderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            RGBBitOrderComboBox.Location = new Point(140, 154);
            RGBBitOrderComboBox.Size = new Size(160, 21);
            RGBBitOrderComboBox.Items.AddRange(new string[] { "Legacy", "DCS Annex A" });
            Controls.Add(RGBBitOrderComboBox);

            Button okButton = new Button();
            okButton.Location = new Point(144, 190);
            okButton.Size = new Size(75, 23);
            okButton.Text = "OK";
            okButton.Click += OKButton_Click;
            Controls.Add(okButton);
            Button cnclButton = new Button();
            cnclButton.Location = new Point(225, 190);
            cnclButton.Size = new Size(75, 23);
            cnclButton.Text = "Cancel";
            cnclButton.Click += CnclButton_Click;
            Controls.Add(cnclButton);
            CancelButton = cnclButton;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(314, 225);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigWriteMemory";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "WriteMemory Configuration";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
