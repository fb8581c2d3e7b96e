/*
 * Shows a fixed-size dialog that lists control-key shortcuts and what each one does. The
 * constructor sets up the form, fills a two-column list from the static table one row at a time,
 * and adds an OK button that closes the dialog. ColorMgr.UpdateColors is called last, after both
 * controls have been added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Lists the control-key functions handled by MainForm.ProcessCmdKey.
    /// </summary>
    public class KeyHelpDlg : Form
    {
        /// <summary>
        /// Each row holds a key, then its function text, and becomes one list line, so adding a row
        /// here adds a line to the dialog.
        /// </summary>
        static readonly string[,] m_keys = {
            { "Ctrl+C", "DSC-compress an image file (instrument connected)" },
            { "Ctrl+D", "Open the debug dialog" },
            { "Ctrl+H", "Open help" },
            { "Ctrl+I", "View the image or test pattern named in the file name box" },
            { "Ctrl+K", "Show this list of keyboard functions" },
            { "Ctrl+L", "Toggle the Loop option" },
            { "Ctrl+T", "Show the test pattern naming syntax" },
            { "Ctrl+U", "DSC-uncompress a .dsc file (instrument connected)" },
        };

        ListView KeyListView = new ListView();
        Button OKButton = new Button();

        public KeyHelpDlg(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 250);

            KeyListView.SetBounds(12, 12, 436, 190);
            KeyListView.View = View.Details;
            KeyListView.FullRowSelect = true;
            KeyListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            KeyListView.Columns.Add("Key", 70);
            KeyListView.Columns.Add("Function", 360);
            // GetLength(0) is the number of rows (eight here); column 0 becomes the item text and
            // column 1 its Function subitem.
            for (int i = 0; i < m_keys.GetLength(0); i++)
                KeyListView.Items.Add(new ListViewItem(new string[] { m_keys[i, 0], m_keys[i, 1] }));
            OKButton.SetBounds(190, 212, 80, 28);
            OKButton.Text = "OK";
            OKButton.DialogResult = DialogResult.OK;
            Controls.AddRange(new Control[] { KeyListView, OKButton });
            // The OK button is both the accept and the cancel button, so Enter and Escape also
            // close the dialog with DialogResult.OK.
            AcceptButton = OKButton;
            CancelButton = OKButton;
            ColorMgr.UpdateColors(this);
        }
    }
}
