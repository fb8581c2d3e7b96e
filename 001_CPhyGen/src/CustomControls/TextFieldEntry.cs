/*
 * A small modal dialog for one value. The constructor lays out the controls and fills the text box
 * from the value passed in. OKButton_Click checks and converts the text according to m_fieldType
 * before closing, while Cancel or the close box leave m_value as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CustomControls
{
    /// <summary>
    /// One-field entry dialog. After ShowDialog, m_changed is true if OK was pressed and m_value
    /// holds the entry: an int for ENTRY_FIELD_INT, a string for ENTRY_FIELD_STRING.
    /// </summary>
    public class TextFieldEntry : Form
    {
        public const int ENTRY_FIELD_INT = 1;
        public const int ENTRY_FIELD_STRING = 2;

        public bool m_changed = false;
        /// <summary>
        /// Holds the value passed to the constructor until OK replaces it.
        /// </summary>
        public object m_value;

        int m_fieldType;
        string m_fieldName;
        Label PromptLabel = new Label();
        Label FieldLabel = new Label();
        TextBox ValueTextBox = new TextBox();
        Button OKButton = new Button();
        Button CnclButton = new Button();

        public TextFieldEntry(string title, string prompt, string fieldName, int fieldType, object value)
        {
            m_fieldType = fieldType;
            m_fieldName = fieldName;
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
            ValueTextBox.SetBounds(105, 39, 243, 20);
            // A null value starts with an empty box.
            ValueTextBox.Text = (value == null) ? "" : value.ToString();
            OKButton.SetBounds(182, 80, 80, 28);
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            CnclButton.SetBounds(268, 80, 80, 28);
            CnclButton.Text = "Cancel";
            CnclButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { PromptLabel, FieldLabel, ValueTextBox, OKButton, CnclButton });
            // Enter runs the same checks as clicking OK.
            AcceptButton = OKButton;
            CancelButton = CnclButton;
            ColorMgr.UpdateColors(this);
        }

        void OKButton_Click(object sender, EventArgs e)
        {
            if (m_fieldType == ENTRY_FIELD_INT)
            {
                int val;
                // Trims, then parses, so " 42 " gives 42. "4.2" or "" shows the message and keeps
                // the dialog open with focus back on the box.
                if (!int.TryParse(ValueTextBox.Text.Trim(), out val))
                {
                    MsgBox.OK(m_fieldName + " must be an integer.");
                    ValueTextBox.Focus();
                    return;
                }
                m_value = val;
            }
            else
                m_value = ValueTextBox.Text.Trim();

            m_changed = true;
            DialogResult = DialogResult.OK;
        }
    }
}
