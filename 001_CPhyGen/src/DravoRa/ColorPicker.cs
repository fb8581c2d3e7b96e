/*
 * Declares color picker options (z-axis channel, color set, sort order) and the color-changed
 * event delegate.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace DravoRa {
    /// <summary>
    /// Underlying values follow declaration order: red 0, blue 1, green 2.
    /// </summary>
    public enum ZAxis {
        red,
        blue,
        green
    };


    public enum ColorSet {
        System,
        Web,
        Custom
    };


    public enum ColorSortOrder {
        Name,
        Brightness,
        Hue,
        Saturation,
        Distance,
        Unsorted
    };


    public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);
}
