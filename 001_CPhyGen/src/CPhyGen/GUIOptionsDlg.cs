/*
 * Edits four bool options that the GUI uses to skip prompts. The constructor sets both the
 * checkboxes and the properties from its arguments. OK copies the checkbox states into the
 * properties and sets m_changed, while Cancel only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// The prompts the GUI may skip. OK sets m_changed; the caller then reads the properties.
    /// </summary>
    public class GUIOptionsDlg : Form
    {
        public bool m_changed = false;

        public bool SuppressDiscardCmdMsg { get; set; }
        public bool SuppressStopPGMsg { get; set; }
        public bool SuppressDiscardTimingMsg { get; set; }
        public bool DontAskForCompCmdNames { get; set; }

        CheckBox DiscardCmdCheckBox;
        CheckBox StopPGCheckBox;
        CheckBox DiscardTimingCheckBox;
        CheckBox CompCmdNamesCheckBox;

        public GUIOptionsDlg(bool suppressDiscardCmdMsg, bool suppressStopPGMsg, bool suppressDiscardTimingMsg,
            bool dontAskForMacroCompCmdNames)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);

            // The chained assignment gives the property and the checkbox the same value, so the
            // properties still hold the passed values after Cancel.
            DiscardCmdCheckBox.Checked = SuppressDiscardCmdMsg = suppressDiscardCmdMsg;
            StopPGCheckBox.Checked = SuppressStopPGMsg = suppressStopPGMsg;
            DiscardTimingCheckBox.Checked = SuppressDiscardTimingMsg = suppressDiscardTimingMsg;
            CompCmdNamesCheckBox.Checked = DontAskForCompCmdNames = dontAskForMacroCompCmdNames;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            SuppressDiscardCmdMsg = DiscardCmdCheckBox.Checked;
            SuppressStopPGMsg = StopPGCheckBox.Checked;
            SuppressDiscardTimingMsg = DiscardTimingCheckBox.Checked;
            DontAskForCompCmdNames = CompCmdNamesCheckBox.Checked;
            m_changed = true;
            Close();
        }

        private void CnclButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Adds an auto-sized checkbox at x 12; the callers stack them 24 pixels apart.
        /// </summary>
        CheckBox AddCheckBox(string text, int y)
        {
            CheckBox cb = new CheckBox();
            cb.AutoSize = true;
            cb.Location = new Point(12, y);
            cb.Text = text;
            Controls.Add(cb);
            return cb;
        }

        void InitializeComponent()
        {
            SuspendLayout();
            DiscardCmdCheckBox = AddCheckBox("Don't ask before discarding command changes", 12);
            StopPGCheckBox = AddCheckBox("Don't ask before stopping the pattern generator", 36);
            DiscardTimingCheckBox = AddCheckBox("Don't ask before discarding timing changes", 60);
            CompCmdNamesCheckBox = AddCheckBox("Don't ask for macro component command names", 84);

            Button okButton = new Button();
            okButton.Location = new Point(174, 118);
            okButton.Size = new Size(75, 23);
            okButton.Text = "OK";
            okButton.Click += OKButton_Click;
            Controls.Add(okButton);
            Button cnclButton = new Button();
            cnclButton.Location = new Point(255, 118);
            cnclButton.Size = new Size(75, 23);
            cnclButton.Text = "Cancel";
            cnclButton.Click += CnclButton_Click;
            Controls.Add(cnclButton);
            CancelButton = cnclButton;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(342, 153);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GUIOptionsDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "GUI Options";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
