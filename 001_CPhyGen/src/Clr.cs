using System;
using System.Drawing;

/// <summary>
/// The theme colours. They are saved in App.Config and edited with the colour dialog; ColorMgr
/// applies them to forms and menus.
/// </summary>
static class Clr
{
    public static Color FormBgClr = Color.FromArgb(64, 64, 64);
    public static Color FormFgClr = Color.White;
    public static Color ChildBgClr = Color.FromArgb(80, 80, 80);
    public static Color ButtonBgClr = Color.FromArgb(100, 100, 100);
    public static Color ButtonFgClr = Color.White;
    public static Color ListBoxBgClr = Color.White;
    public static Color ListBoxFgClr = Color.Black;

    public static Color MenuBgClr = Color.FromArgb(48, 48, 48);
    public static Color MenuItemBgClr = Color.FromArgb(48, 48, 48);
    public static Color MenuItemFgClr = Color.White;
    public static Color MenuItemHiliteBgClr = Color.FromArgb(0, 90, 160);
    public static Color MenuItemHiliteFgClr = Color.White;
    public static Color ToolStripBorderClr = Color.FromArgb(80, 80, 80);
    public static Color ToolStripSeparatorClr = Color.FromArgb(110, 110, 110);

    public static Color TabBgClr = Color.FromArgb(80, 80, 80);
    public static Color TabTextClr = Color.White;
    public static Color TabHiliteBgClr = Color.FromArgb(110, 110, 110);
    public static Color TabHiliteTextClr = Color.White;

    public static Color GridHdrBgClr = Color.FromArgb(80, 80, 80);
    public static Color GridHdrFgClr = Color.White;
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
