/*
 * Shows a modal one-choice picker with a prompt, a drop-down list of names, and OK/Cancel buttons.
 * The caller reads m_changed and m_value after ShowDialog. m_value keeps the value passed in
 * unless OK is pressed while an item is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// One-choice entry dialog. After ShowDialog, m_changed is true if OK was pressed and m_value
    /// is the index of the chosen name.
    /// </summary>
    public class ComboFieldEntry : Form
    {
        public bool m_changed = false;
        /// <summary>
        /// Starts as the caller's value even if it is out of range, so a cancelled dialog hands it
        /// back unchanged.
        /// </summary>
        public int m_value;

        Label PromptLabel = new Label();
        Label FieldLabel = new Label();
        ComboBox ValueCombo = new ComboBox();
        Button OKButton = new Button();
        Button CnclButton = new Button();

        public ComboFieldEntry(string title, string prompt, string fieldName, string[] names, int value)
        {
            m_value = value;

            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 120);

            PromptLabel.SetBounds(12, 12, 336, 18);
            PromptLabel.Text = prompt;
            FieldLabel.SetBounds(12, 42, 90, 18);
            FieldLabel.Text = fieldName + ":";
            ValueCombo.SetBounds(105, 39, 243, 21);
            ValueCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ValueCombo.Items.AddRange(names);
            // An out-of-range start value leaves nothing selected. For example, value -1, or value
            // 5 with three names, shows an empty box.
            if (value >= 0 && value < names.Length)
                ValueCombo.SelectedIndex = value;
            OKButton.SetBounds(182, 80, 80, 28);
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            CnclButton.SetBounds(268, 80, 80, 28);
            CnclButton.Text = "Cancel";
            // Cancel closes through its DialogResult alone, so m_changed stays false.
            CnclButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { PromptLabel, FieldLabel, ValueCombo, OKButton, CnclButton });
            AcceptButton = OKButton;
            CancelButton = CnclButton;
            ColorMgr.UpdateColors(this);
        }

        void OKButton_Click(object sender, EventArgs e)
        {
            // With no selection OK is ignored and the dialog stays open; this only happens when
            // the start value was out of range and nothing was picked.
            if (ValueCombo.SelectedIndex < 0)
                return;
            m_value = ValueCombo.SelectedIndex;
            m_changed = true;
            DialogResult = DialogResult.OK;
        }
    }
}
