/*
 * Lets the user edit thirteen theme colours held in Clr through a column of clickable swatches.
 * The constructor copies Clr's current colours into m_colors, and each swatch click changes only
 * that working copy and the swatch itself. OK writes every entry back to Clr in one pass and
 * closes the form; Cancel or closing the window drops the copy, leaving Clr as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Edits the theme colours kept in Clr (the ones saved in App.Config). Each swatch opens a
    /// colour dialog; OK writes the colours back to Clr, Cancel leaves Clr unchanged.
    /// </summary>
    public class ColorOptionsDlg : Form
    {
        /// <summary>
        /// Row labels. Their order must match both m_colors and the indices used in OKButton_Click,
        /// because a swatch's position is what links the three.
        /// </summary>
        static readonly string[] CLR_NAMES = { "Form background", "Form text", "Button background", "Button text",
            "Menu bar background", "Menu item background", "Menu item text", "Menu item highlight background",
            "Menu item highlight text", "Tab text", "Tab background", "Tab highlight background", "Tab highlight text" };

        Color[] m_colors;
        Label[] m_swatches = new Label[CLR_NAMES.Length];

        public ColorOptionsDlg()
        {
            m_colors = new Color[] { Clr.FormBgClr, Clr.FormFgClr, Clr.ButtonBgClr, Clr.ButtonFgClr,
                Clr.MenuBgClr, Clr.MenuItemBgClr, Clr.MenuItemFgClr, Clr.MenuItemHiliteBgClr,
                Clr.MenuItemHiliteFgClr, Clr.TabTextClr, Clr.TabBgClr, Clr.TabHiliteBgClr, Clr.TabHiliteTextClr };
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
            // Swatches are coloured last, after ColorMgr.UpdateColors has themed the form.
            for (int i = 0; i < m_swatches.Length; i++)
                m_swatches[i].BackColor = m_colors[i];
        }

        private void Swatch_Click(object sender, EventArgs e)
        {
            // The sender is found by reference in m_swatches. That index selects both the m_colors
            // entry and the CLR_NAMES row.
            int inx = Array.IndexOf(m_swatches, sender);
            ColorDialog dlg = new ColorDialog();
            dlg.Color = m_colors[inx];
            dlg.FullOpen = true;
            // Cancelling the colour dialog leaves the working copy and the swatch unchanged.
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            m_colors[inx] = dlg.Color;
            m_swatches[inx].BackColor = dlg.Color;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Indices follow CLR_NAMES order. For example, index 9 is "Tab text" and goes to
            // TabTextClr.
            Clr.FormBgClr = m_colors[0];
            Clr.FormFgClr = m_colors[1];
            Clr.ButtonBgClr = m_colors[2];
            Clr.ButtonFgClr = m_colors[3];
            Clr.MenuBgClr = m_colors[4];
            Clr.MenuItemBgClr = m_colors[5];
            Clr.MenuItemFgClr = m_colors[6];
            Clr.MenuItemHiliteBgClr = m_colors[7];
            Clr.MenuItemHiliteFgClr = m_colors[8];
            Clr.TabTextClr = m_colors[9];
            Clr.TabBgClr = m_colors[10];
            Clr.TabHiliteBgClr = m_colors[11];
            Clr.TabHiliteTextClr = m_colors[12];
            Close();
        }

        private void CnclButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        void InitializeComponent()
        {
            SuspendLayout();
            int y = 12;
            for (int i = 0; i < CLR_NAMES.Length; i++, y += 26)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(12, y + 3);
                label.Text = CLR_NAMES[i];
                Controls.Add(label);
                m_swatches[i] = new Label();
                m_swatches[i].BorderStyle = BorderStyle.FixedSingle;
                m_swatches[i].Cursor = Cursors.Hand;
                m_swatches[i].Location = new Point(200, y);
                m_swatches[i].Size = new Size(60, 20);
                m_swatches[i].Click += Swatch_Click;
                Controls.Add(m_swatches[i]);
            }

            Button okButton = new Button();
            okButton.Location = new Point(104, y + 8);
            okButton.Size = new Size(75, 23);
            okButton.Text = "OK";
            okButton.Click += OKButton_Click;
            Controls.Add(okButton);
            Button cnclButton = new Button();
            cnclButton.Location = new Point(185, y + 8);
            cnclButton.Size = new Size(75, 23);
            cnclButton.Text = "Cancel";
            cnclButton.Click += CnclButton_Click;
            Controls.Add(cnclButton);
            CancelButton = cnclButton;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(274, y + 43);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ColorOptionsDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Color Options";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
