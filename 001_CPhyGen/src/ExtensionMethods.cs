using System;
using System.Text;
using System.Windows.Forms;

public static class ExtensionMethods
{
    private const int WM_SETREDRAW = 0x0B;

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    public static bool IsFlagSet(this int val, int flag)
    {
        return (val & flag) != 0;
    }

    public static bool IsBitSet(this int val, int bitInx)
    {
        return ((val >> bitInx) & 1) != 0;
    }

    /// <summary>
    /// bitCnt bits starting bitOff bits above the LSB of val.
    /// </summary>
    public static int Field(this int val, int bitOff, int bitCnt)
    {
        return (val >> bitOff) & (int)BelriTia.Util.UIMask(bitCnt);
    }

    public static int Clip(this int val, int min, int max)
    {
        return (val < min) ? min : (val > max) ? max : val;
    }

    /// <summary>
    /// Field of bitCnt (up to 64) bits at bit bitOff of the record starting at rec[byteOff];
    /// bits count LSB first, byte by byte (bit 8 is bit 0 of the second byte).
    /// </summary>
    public static ulong GetField(this byte[] rec, int byteOff, int bitOff, int bitCnt)
    {
        ulong val = 0;
        for (int i = bitCnt - 1; i >= 0; i--)
        {
            int bit = bitOff + i;
            val = (val << 1) | (ulong)((rec[byteOff + bit / 8] >> (bit % 8)) & 1);
        }
        return val;
    }

    /// <summary>
    /// Copies the first len bytes of src into dst at dstOff.
    /// </summary>
    public static void SetBytes(this byte[] dst, byte[] src, int dstOff, int len)
    {
        Array.Copy(src, 0, dst, dstOff, len);
    }

    public static byte[] GetBytes(this int val)
    {
        return BitConverter.GetBytes(val);
    }

    public static byte[] GetBytes(this float val)
    {
        return BitConverter.GetBytes(val);
    }

    public static byte[] GetBytes(this double val)
    {
        return BitConverter.GetBytes(val);
    }

    /// <summary>
    /// UTF-8 bytes of the text; GetString reverses it.
    /// </summary>
    public static byte[] GetBytes(this string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    public static string GetString(this byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Substring with start and length cut to the string, so it never throws; e.g.
    /// "abc".SafeSubString(2, 5) is "c" and a negative length gives "".
    /// </summary>
    public static string SafeSubString(this string s, int start, int len)
    {
        start = Math.Max(0, Math.Min(start, s.Length));
        len = Math.Max(0, Math.Min(len, s.Length - start));
        return s.Substring(start, len);
    }

    /// <summary>
    /// The first len characters (fewer if the string is shorter).
    /// </summary>
    public static string SafeBeginString(this string s, int len)
    {
        return s.SafeSubString(0, len);
    }

    /// <summary>
    /// Everything from index start on ("" past the end).
    /// </summary>
    public static string SafeEndString(this string s, int start)
    {
        start = Math.Max(0, start);
        return s.SafeSubString(start, s.Length - start);
    }

    public static void SuspendDrawing(this Control self)
    {
        try
        {
            SendMessage(self.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }
        catch (DllNotFoundException) { }        // Mono without user32
        catch (EntryPointNotFoundException) { }
    }

    public static void ResumeDrawing(this Control self)
    {
        try
        {
            SendMessage(self.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
        }
        catch (DllNotFoundException) { }
        catch (EntryPointNotFoundException) { }
        self.Refresh();
    }
}
