/*
 * Builds a small fixed-size modal dialog in code that shows the program name and the version of
 * the executing assembly, with a single OK button. The controls are created as fields, positioned
 * in the constructor, and added to the form before ColorMgr.UpdateColors runs on it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Shows the program name and version.
    /// </summary>
    public class AboutBox : Form
    {
        Label NameLabel = new Label();
        Label VersionLabel = new Label();
        Button OKButton = new Button();

        public AboutBox()
        {
            Text = "About CPhyGenCtl";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 120);

            NameLabel.SetBounds(12, 15, 276, 20);
            NameLabel.Text = "CPhyGenCtl";
            NameLabel.Font = new Font(Font.FontFamily, 11, FontStyle.Bold);
            NameLabel.TextAlign = ContentAlignment.MiddleCenter;
            VersionLabel.SetBounds(12, 42, 276, 18);
            // Version.ToString on an assembly version gives the four dotted parts: major, minor,
            // build and revision.
            VersionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            VersionLabel.TextAlign = ContentAlignment.MiddleCenter;
            OKButton.SetBounds(110, 80, 80, 28);
            OKButton.Text = "OK";
            OKButton.DialogResult = DialogResult.OK;
            Controls.AddRange(new Control[] { NameLabel, VersionLabel, OKButton });
            AcceptButton = OKButton;
            // OK is both the accept and the cancel button, so Enter and Escape each close the
            // dialog with DialogResult.OK.
            CancelButton = OKButton;
            ColorMgr.UpdateColors(this);
        }
    }
}
