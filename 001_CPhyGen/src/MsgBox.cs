/*
 * Builds each message box as a form at run time: an optional icon, a word-wrapped label and a
 * right-aligned row of buttons. Every public method funnels into Show. Show takes the icon from
 * the flags' low eight bits and the default button from DEFAULT_BUTTON2, and maps the result to
 * true for OK or Yes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Message boxes drawn in the theme colours. The third argument is a flag: an icon (MsgBox.Icon,
/// MsgBoxExFlags, MsgBoxIcon; 1 = warning). While m_autoResponseEnable is set (during RPC) no box
/// is shown and the default answer is returned at once.
/// </summary>
static class MsgBox
{
    /// <summary>
    /// Colours for every box Show builds; they start as the system colours.
    /// </summary>
    public static Color m_backColor = SystemColors.Control;
    public static Color m_foreColor = SystemColors.ControlText;
    public static Color m_buttonBackColor = SystemColors.Control;
    public static Color m_buttonForeColor = SystemColors.ControlText;
    public static bool m_autoResponseEnable = false;

    public static class Icon
    {
        public const int Warning = 1;
        public const int Error = 2;
    }

    // The second button (No/Cancel) is the default answer.
    const int DEFAULT_BUTTON2 = 0x100;

    public static void OK(string msg, string title = "", int flags = 0)
    {
        Show(msg, title, MessageBoxButtons.OK, flags);
    }

    public static bool YesNo(string msg, string title = "", int flags = 0)
    {
        return Show(msg, title, MessageBoxButtons.YesNo, flags);
    }

    public static bool YesNo(string msg, string title, MessageBoxButtons buttons)
    {
        return Show(msg, title, buttons, 0);
    }

    /// <summary>
    /// Only Button2 makes the second button the default; any other value keeps the first.
    /// </summary>
    public static bool YesNo(string msg, string title, MessageBoxDefaultButton defButton)
    {
        return Show(msg, title, MessageBoxButtons.YesNo, DefaultFlag(defButton));
    }

    public static bool OKCancel(string msg, string title, int flags = 0)
    {
        return Show(msg, title, MessageBoxButtons.OKCancel, flags);
    }

    public static bool OKCancel(string msg, string title, MessageBoxButtons buttons)
    {
        return Show(msg, title, buttons, 0);
    }

    public static bool OKCancel(string msg, string title, MessageBoxDefaultButton defButton)
    {
        return Show(msg, title, MessageBoxButtons.OKCancel, DefaultFlag(defButton));
    }

    static int DefaultFlag(MessageBoxDefaultButton defButton)
    {
        return defButton == MessageBoxDefaultButton.Button2 ? DEFAULT_BUTTON2 : 0;
    }

    /// <summary>
    /// Returns true for OK or Yes.
    /// </summary>
    static bool Show(string msg, string title, MessageBoxButtons buttons, int flags)
    {
        // A box with just OK has no second button, so the default flag is ignored there.
        bool def2 = (flags & DEFAULT_BUTTON2) != 0 && buttons != MessageBoxButtons.OK;
        if (m_autoResponseEnable)
            return !def2;

        // Button sets other than YesNo and OKCancel fall back to a single OK button.
        string[] names = buttons == MessageBoxButtons.YesNo ? new string[] { "Yes", "No" }
                       : buttons == MessageBoxButtons.OKCancel ? new string[] { "OK", "Cancel" }
                       : new string[] { "OK" };
        DialogResult[] results = buttons == MessageBoxButtons.YesNo ? new DialogResult[] { DialogResult.Yes, DialogResult.No }
                               : new DialogResult[] { DialogResult.OK, DialogResult.Cancel };

        using (Form form = new Form())
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.ShowInTaskbar = false;
            form.BackColor = m_backColor;
            form.ForeColor = m_foreColor;

            int x = 16;
            // The icon comes from the low byte only, so the 0x100 flag doesn't change it. Values
            // other than 1 and 2 show no icon.
            int iconFlag = flags & 0xff;
            System.Drawing.Icon icon = iconFlag == Icon.Error ? SystemIcons.Error : iconFlag == Icon.Warning ? SystemIcons.Warning : null;
            if (icon != null)
            {
                PictureBox pic = new PictureBox();
                pic.Image = icon.ToBitmap();
                pic.SizeMode = PictureBoxSizeMode.AutoSize;
                pic.Location = new Point(16, 16);
                form.Controls.Add(pic);
                x = 16 + pic.Width + 12;
            }

            Label label = new Label();
            label.Text = msg;
            // Wraps at word breaks within 480 pixels and sizes the label to the measured text.
            label.Size = TextRenderer.MeasureText(msg, form.Font, new Size(480, 0), TextFormatFlags.WordBreak);
            label.Location = new Point(x, 16);
            form.Controls.Add(label);

            // Buttons are 75 wide on an 87-pixel pitch, so two buttons need at least 2 * 87 + 16 =
            // 190 pixels.
            int width = Math.Max(x + label.Width + 16, names.Length * 87 + 16);
            // Buttons sit below the taller of the label and a 32-pixel icon space.
            int top = Math.Max(label.Bottom, 16 + 32) + 16;
            for (int i = 0; i < names.Length; i++)
            {
                Button b = new Button();
                b.Text = names[i];
                b.DialogResult = results[i];
                b.Size = new Size(75, 25);
                // Right-aligns the row: with width 190 and two buttons, they land at x 16 and 103,
                // leaving 12 pixels on the right.
                b.Location = new Point(width - (names.Length - i) * 87, top);
                b.BackColor = m_buttonBackColor;
                b.ForeColor = m_buttonForeColor;
                form.Controls.Add(b);
                if (i == (def2 ? 1 : 0))
                {
                    form.AcceptButton = b;
                    form.ActiveControl = b;
                }
                // Esc presses the last button, so it answers No or Cancel, or OK in a one-button
                // box.
                if (i == names.Length - 1)
                    form.CancelButton = b;
            }
            form.ClientSize = new Size(width, top + 25 + 12);

            DialogResult r = form.ShowDialog();
            // Closing with the title-bar button gives Cancel, which counts as false.
            return r == DialogResult.OK || r == DialogResult.Yes;
        }
    }
}
