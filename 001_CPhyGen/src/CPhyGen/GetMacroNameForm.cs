/*
 * Modal dialog that asks for a macro name. The editable combo offers the names of commands that
 * have a macroList, and the preset name is shown when the form loads. Save rejects a blank name
 * and otherwise stores the trimmed text. Save and Discard set buttonInx and a DialogResult, which
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Asks for the name to save a macro under; the existing macros are offered for replacing.
    /// The caller sets name before ShowDialog. Afterwards buttonInx is 0 for Save (name holds the
    /// entry), 1 for Cancel and 2 for Discard.
    /// </summary>
    public class GetMacroNameForm : Form
    {
        public string name = "";
        /// <summary>
        /// Defaults to 1, so closing by Cancel, Esc or the title bar reads as Cancel.
        /// </summary>
        public int buttonInx = 1;

        Label NameLabel = new Label();
        ComboBox NameCombo = new ComboBox();
        Button SaveButton = new Button();
        Button CnclButton = new Button();
        Button DiscardButton = new Button();

        public GetMacroNameForm(List<Cmd> cmdList)
        {
            Text = "Save Macro";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 110);

            NameLabel.SetBounds(12, 15, 80, 18);
            NameLabel.Text = "Macro name:";
            NameCombo.SetBounds(95, 12, 253, 21);
            NameCombo.DropDownStyle = ComboBoxStyle.DropDown;
            // Only commands with a macroList are offered as names to replace.
            foreach (Cmd cmd in cmdList)
                if (cmd.macroList != null)
                    NameCombo.Items.Add(cmd.name);
            SaveButton.SetBounds(96, 70, 80, 28);
            SaveButton.Text = "Save";
            SaveButton.Click += new EventHandler(SaveButton_Click);
            CnclButton.SetBounds(182, 70, 80, 28);
            CnclButton.Text = "Cancel";
            CnclButton.DialogResult = DialogResult.Cancel;
            DiscardButton.SetBounds(268, 70, 80, 28);
            DiscardButton.Text = "Discard";
            DiscardButton.Click += new EventHandler(DiscardButton_Click);
            Controls.AddRange(new Control[] { NameLabel, NameCombo, SaveButton, CnclButton, DiscardButton });
            AcceptButton = SaveButton;
            CancelButton = CnclButton;
            Load += new EventHandler(GetMacroNameForm_Load);
            ColorMgr.UpdateColors(this);
        }

        void GetMacroNameForm_Load(object sender, EventArgs e)
        {
            // The name is set on Load rather than in the constructor, so a value assigned after
            // construction but before ShowDialog is still the one shown.
            NameCombo.Text = name;
        }

        void SaveButton_Click(object sender, EventArgs e)
        {
            // Trimmed, so "  foo " is saved as "foo" and text of only spaces counts as blank.
            string newName = NameCombo.Text.Trim();
            if (newName == "")
            {
                MsgBox.OK("Please enter a macro name.");
                return;
            }
            name = newName;
            buttonInx = 0;
            DialogResult = DialogResult.OK;
        }

        void DiscardButton_Click(object sender, EventArgs e)
        {
            buttonInx = 2;
            // Abort tells a discard apart from the Cancel result of CnclButton.
            DialogResult = DialogResult.Abort;
        }
    }
}
