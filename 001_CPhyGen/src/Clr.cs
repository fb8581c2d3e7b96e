using System;
using System.Drawing;

/// <summary>
/// The theme colours. They are saved in App.Config and edited with the colour dialog; ColorMgr
/// applies them to forms and menus.
/// </summary>
static class Clr
{
    public static Color FormBgClr = Color.FromArgb(240, 240, 240);
    public static Color FormFgClr = Color.Black;
    public static Color ChildBgClr = Color.FromArgb(250, 250, 250);
    public static Color ButtonBgClr = Color.FromArgb(225, 225, 225);
    public static Color ButtonFgClr = Color.Black;
    public static Color ListBoxBgClr = Color.White;
    public static Color ListBoxFgClr = Color.Black;

    public static Color MenuBgClr = Color.FromArgb(240, 240, 240);
    public static Color MenuItemBgClr = Color.FromArgb(240, 240, 240);
    public static Color MenuItemFgClr = Color.Black;
    public static Color MenuItemHiliteBgClr = Color.FromArgb(204, 232, 255);
    public static Color MenuItemHiliteFgClr = Color.Black;
    public static Color ToolStripBorderClr = Color.FromArgb(200, 200, 200);
    public static Color ToolStripSeparatorClr = Color.FromArgb(190, 190, 190);

    public static Color TabBgClr = Color.FromArgb(225, 225, 225);
    public static Color TabTextClr = Color.Black;
    public static Color TabHiliteBgClr = Color.White;
    public static Color TabHiliteTextClr = Color.Black;

    public static Color GridHdrBgClr = Color.FromArgb(225, 225, 225);
    public static Color GridHdrFgClr = Color.Black;
    public static Color GridHiliteClr = Color.FromArgb(0, 120, 215);

    /// <summary>
    /// Multiplies R, G and B by scale (clipped to 0-255); alpha is kept.
    /// </summary>
    public static Color ScaleClr(Color clr, double scale)
    {
        return Color.FromArgb(clr.A, Scale(clr.R, scale), Scale(clr.G, scale), Scale(clr.B, scale));
    }

    static int Scale(int c, double scale)
    {
        return Math.Max(0, Math.Min(255, (int)Math.Round(c * scale)));
    }
}
