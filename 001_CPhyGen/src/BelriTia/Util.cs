using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelriTia
{
    public static class Util
    {
        public delegate void CallbackS(string text);
        public delegate int CallbackSBRetI(string text, bool abort);
        public delegate int CallbackOORetI(object arg1, object arg2);
        public delegate void ResizeArrayCallback<T>(ref T[] array, int newSize);

        private const int EM_SETTABSTOPS = 0xCB;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref int lParam);

        #region Parsing
        /// <summary>
        /// Decimal integer. False (val unchanged) for null, empty or bad text.
        /// </summary>
        public static bool ParseInt(string text, ref int val)
        {
            int v;
            if (text == null || !int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return false;
            val = v;
            return true;
        }

        /// <summary>
        /// Null or blank text gives defVal and true; bad text gives defVal and false.
        /// </summary>
        public static bool ParseInt(string text, int defVal, ref int val)
        {
            val = defVal;
            if (text == null || text.Trim() == "")
                return true;
            return ParseInt(text, ref val);
        }

        /// <summary>
        /// Integer in decimal, or by override "0x1F" / "1Fh" (hex), "31d" (decimal), "101b"
        /// (binary); a suffix counts only when the digits before it suit its base, so under
        /// radix 16 "1b" is binary 1 but "ab" is 0xAB. Values up to 0xFFFFFFFF wrap into int.
        /// </summary>
        private static bool ParseIntBase(string text, int radix, ref int val)
        {
            if (text == null)
                return false;
            string s = text.Trim();
            bool neg = false;
            if (s.StartsWith("-") || s.StartsWith("+"))
            {
                neg = s[0] == '-';
                s = s.Substring(1);
            }
            if (s.Length == 0)
                return false;
            int b = radix;
            if (s.Length > 2 && (s.StartsWith("0x") || s.StartsWith("0X")))
            {
                b = 16;
                s = s.Substring(2);
            }
            else if (s.Length > 1)
            {
                char suf = char.ToLower(s[s.Length - 1]);
                int sb = (suf == 'h') ? 16 : (suf == 'd') ? 10 : (suf == 'b') ? 2 : 0;
                if (sb != 0 && DigitsValid(s.Substring(0, s.Length - 1), sb))
                {
                    b = sb;
                    s = s.Substring(0, s.Length - 1);
                }
            }
            if (!DigitsValid(s, b))
                return false;
            long v = 0;
            foreach (char c in s)
            {
                v = v * b + Convert.ToInt32(c.ToString(), 16);
                if (v > uint.MaxValue)
                    return false;
            }
            if (neg)
            {
                v = -v;
                if (v < int.MinValue)
                    return false;
            }
            val = (int)v;
            return true;
        }

        private static bool DigitsValid(string s, int b)
        {
            if (s.Length == 0)
                return false;
            foreach (char c in s)
            {
                int d = Uri.IsHexDigit(c) ? Convert.ToInt32(c.ToString(), 16) : 99;
                if (d >= b)
                    return false;
            }
            return true;
        }

        public static bool ParseIntRadix(string text, ref int val)
        {
            return ParseIntBase(text, 10, ref val);
        }

        /// <summary>
        /// Null or blank text gives defVal and true; bad text gives defVal and false.
        /// </summary>
        public static bool ParseIntRadix(string text, int defVal, ref int val)
        {
            val = defVal;
            if (text == null || text.Trim() == "")
                return true;
            return ParseIntBase(text, 10, ref val);
        }

        /// <summary>
        /// Hex digits with or without a "0x" prefix, e.g. "FF" or "0x1F".
        /// </summary>
        public static bool ParseHexInt(string text, ref int val)
        {
            if (text == null)
                return false;
            string s = text.Trim();
            if (s.StartsWith("0x") || s.StartsWith("0X"))
                s = s.Substring(2);
            uint v;
            if (!uint.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out v))
                return false;
            val = (int)v;
            return true;
        }

        /// <summary>
        /// Parsed in the current culture (as the dialogs print), else in invariant form.
        /// </summary>
        public static bool ParseDouble(string text, ref double val)
        {
            double v;
            if (text == null)
                return false;
            string s = text.Trim();
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out v) &&
                !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return false;
            val = v;
            return true;
        }

        public static bool ParseDouble(string text, double defVal, ref double val)
        {
            return ParseDouble(text, defVal, 1.0, ref val);
        }

        /// <summary>
        /// The parsed value is multiplied by scale (display units to stored units, e.g. MHz
        /// 1000000); blank text gives defVal and true, bad text gives defVal and false.
        /// </summary>
        public static bool ParseDouble(string text, double defVal, double scale, ref double val)
        {
            val = defVal;
            if (text == null || text.Trim() == "")
                return true;
            double v = 0.0;
            if (!ParseDouble(text, ref v))
                return false;
            val = v * scale;
            return true;
        }

        /// <summary>
        /// Values separated by spaces, tabs or commas ("//" starts a comment), each checked
        /// against minVal..maxVal. Returns the count, or a negative error with ERR set.
        /// </summary>
        public static int ParseIntRadixList(string text, string errPre, int radix, int minVal, int maxVal, out int[] vals)
        {
            int cmt = text.IndexOf("//");
            if (cmt >= 0)
                text = text.Substring(0, cmt);
            string[] tokens = text.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            vals = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!ParseIntBase(tokens[i], radix, ref vals[i]))
                    return ERR.RErr(-1, (errPre + " can't parse value: " + tokens[i]).Trim());
                if (vals[i] < minVal || vals[i] > maxVal)
                    return ERR.RErr(-1, (errPre + " value out of range (" + minVal + " to " + maxVal + "): " + tokens[i]).Trim());
            }
            return vals.Length;
        }

        public static int ParseIntRadixList(string text, string errPre, out int[] vals)
        {
            return ParseIntRadixList(text, errPre, 10, int.MinValue, int.MaxValue, out vals);
        }

        public static int ParseIntList(string text, string errPre, int radix, out int[] vals)
        {
            return ParseIntRadixList(text, errPre, radix, int.MinValue, int.MaxValue, out vals);
        }

        public static int ParseByteRadixList(string text, string errPre, int radix, out byte[] bytes)
        {
            int[] vals;
            int rc = ParseIntRadixList(text, errPre, radix, 0, 255, out vals);
            bytes = new byte[vals.Length];
            for (int i = 0; i < vals.Length; i++)
                bytes[i] = (byte)vals[i];
            return rc;
        }
        #endregion

        #region Numbers and bits
        public static void PackInt32(byte[] buf, int offset, int val)
        {
            buf[offset] = (byte)val;
            buf[offset + 1] = (byte)(val >> 8);
            buf[offset + 2] = (byte)(val >> 16);
            buf[offset + 3] = (byte)(val >> 24);
        }

        public static int UnpackInt32(byte[] buf, int offset)
        {
            return buf[offset] | (buf[offset + 1] << 8) | (buf[offset + 2] << 16) | (buf[offset + 3] << 24);
        }

        public static ulong ULMask(int bitCnt)
        {
            return (bitCnt >= 64) ? ulong.MaxValue : (bitCnt <= 0) ? 0 : (1UL << bitCnt) - 1;
        }

        public static uint UIMask(int bitCnt)
        {
            return (uint)ULMask(Math.Min(bitCnt, 32));
        }

        public static int IMask(int bitCnt)
        {
            return (int)UIMask(bitCnt);
        }

        public static void Clip(int min, int max, ref int val)
        {
            if (val < min)
                val = min;
            else if (val > max)
                val = max;
        }

        public static T ClipVal<T>(T min, T max, T val) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0)
                return min;
            if (val.CompareTo(max) > 0)
                return max;
            return val;
        }

        /// <summary>
        /// True when a and b agree to the given number of significant digits.
        /// </summary>
        public static bool IsEqual(double a, double b, int digits)
        {
            double mag = Math.Max(Math.Abs(a), Math.Abs(b));
            return Math.Abs(a - b) <= mag * Math.Pow(10.0, -digits);
        }

        public static void Swap<T>(ref T a, ref T b, bool doSwap)
        {
            if (!doSwap)
                return;
            T t = a;
            a = b;
            b = t;
        }
        #endregion

        #region Named lists and class fields
        private static string GetName(object item)
        {
            if (item == null)
                return "";
            Type t = item.GetType();
            foreach (string n in new string[] { "name", "m_name", "Name" })
            {
                FieldInfo fi = t.GetField(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (fi != null)
                    return (fi.GetValue(item) as string) ?? "";
                PropertyInfo pi = t.GetProperty(n, BindingFlags.Public | BindingFlags.Instance);
                if (pi != null)
                    return (pi.GetValue(item, null) as string) ?? "";
            }
            return item.ToString();
        }

        public static int CompareByName<T>(T a, T b)
        {
            return string.Compare(GetName(a), GetName(b), StringComparison.CurrentCultureIgnoreCase);
        }

        public static T GetNamedListItem<T>(List<T> list, string name, bool ignoreCase)
        {
            foreach (T item in list)
            {
                if (string.Compare(GetName(item), name, ignoreCase) == 0)
                    return item;
            }
            return default(T);
        }

        /// <summary>
        /// An entry of the same name is replaced in place (after asking, when confirm is set);
        /// a new one goes to its sorted position when sorted is set, else to the end.
        /// </summary>
        public static void AddItemToSortedList<T>(T item, List<T> list, string listName, bool confirm, ref bool sorted)
        {
            string name = GetName(item);
            int inx = list.FindIndex(x => string.Compare(GetName(x), name, true) == 0);
            if (inx >= 0)
            {
                if (confirm && !MsgBox.YesNo(string.Format("Replace {0} in {1}?", name, listName), "Confirm", MsgBox.Icon.Warning))
                    return;
                list[inx] = item;
                return;
            }
            if (sorted)
            {
                inx = list.FindIndex(x => CompareByName(item, x) < 0);
                if (inx >= 0)
                {
                    list.Insert(inx, item);
                    return;
                }
            }
            list.Add(item);
        }

        private static FieldInfo[] GetClassFields(object obj)
        {
            return obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        }

        /// <summary>
        /// Name of the first int constant of obj's class (or its bases) equal to val.
        /// </summary>
        public static bool FindIntFieldNameInClass(object obj, int val, ref string fieldName)
        {
            foreach (FieldInfo fi in GetClassFields(obj))
            {
                if (fi.FieldType == typeof(int) && (fi.IsLiteral || fi.IsInitOnly) && (int)fi.GetValue(obj) == val)
                {
                    fieldName = fi.Name;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Value of the field named name (case insensitive); value is left as is if none.
        /// </summary>
        public static bool FindFieldValueInClass(object obj, string name, ref object value)
        {
            foreach (FieldInfo fi in GetClassFields(obj))
            {
                if (string.Compare(fi.Name, name, true, CultureInfo.InvariantCulture) == 0)
                {
                    value = fi.GetValue(obj);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region UI and system
        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
        }

        public static void SleepDoEvents(int ms)
        {
            Application.DoEvents();
            Thread.Sleep(ms);
        }

        public static bool IsControlKeyPressed()
        {
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        public static bool Is32BitProcess()
        {
            return IntPtr.Size == 4;
        }

        /// <summary>
        /// The VC++ 2015 runtime the codec needs exists only on Windows; elsewhere it is not used.
        /// </summary>
        public static bool HasVS2015Runtime()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
                return true;
            string key = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\" + (Is32BitProcess() ? "x86" : "x64");
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key))
            {
                if (rk != null && Convert.ToInt32(rk.GetValue("Installed", 0)) == 1)
                    return true;
            }
            return System.IO.File.Exists(System.IO.Path.Combine(Environment.SystemDirectory, "vcruntime140.dll"));
        }

        /// <summary>
        /// All controls below the collection, depth first.
        /// </summary>
        public static Control[] BuildControlList(Control.ControlCollection controls)
        {
            List<Control> list = new List<Control>();
            foreach (Control ctl in controls)
            {
                list.Add(ctl);
                list.AddRange(BuildControlList(ctl.Controls));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Enter in any text box of the form moves the focus on, which raises its Leave.
        /// </summary>
        public static void SetDefaultTextBoxKeyDown(Control form)
        {
            foreach (Control ctl in BuildControlList(form.Controls))
            {
                if (ctl is TextBox)
                {
                    ctl.KeyDown += delegate (object sender, KeyEventArgs e)
                    {
                        if (e.KeyCode == Keys.Return)
                            form.SelectNextControl((Control)sender, true, true, true, true);
                    };
                }
            }
        }

        /// <summary>
        /// Tab stops every tabChars characters (4 dialog units per character).
        /// </summary>
        public static void SetTabStops(IntPtr handle, int tabChars)
        {
            int tabs = tabChars * 4;
            try
            {
                SendMessage(handle, EM_SETTABSTOPS, 1, ref tabs);
            }
            catch (DllNotFoundException) { }        // Mono without user32
            catch (EntryPointNotFoundException) { }
        }

        /// <summary>
        /// Word-wraps text into lines of at most maxLineLen characters (longer words stay whole).
        /// </summary>
        public static string BuildMultilineTooltipString(string text, int maxLineLen)
        {
            string result = "";
            string line = "";
            foreach (string word in text.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > maxLineLen)
                {
                    result += line + "\n";
                    line = "";
                }
                line += (line.Length > 0 ? " " : "") + word;
            }
            return result + line;
        }
        #endregion
    }
}
