using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace BelriTia
{
    public static class FileIO
    {
        #region Text files
        /// <summary>
        /// Appends text and a line end, creating the file if needed. Empty text is written as an
        /// empty line only with writeAlways; otherwise the file is just created. Returns the
        /// characters written, or a negative error.
        /// </summary>
        public static int FileAppendString(string fn, string text, bool writeAlways = false)
        {
            try
            {
                string s = (text == "" && !writeAlways) ? "" : text + Environment.NewLine;
                File.AppendAllText(fn, s);
                return s.Length;
            }
            catch (Exception e)
            {
                return ERR.RErr(-1, "Error: can't write file " + fn + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// Lines of a text file, or null if it can't be read.
        /// </summary>
        public static string[] SplitFileByLine(string fn)
        {
            try
            {
                return File.ReadAllLines(fn);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Splits at spaces and tabs. A double-quoted string is one token without its quotes.
        /// With skipComments, "//" outside quotes ends the line.
        /// </summary>
        public static string[] SplitLineIntoTokens(string line, bool skipComments)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
                {
                    i++;
                }
                else if (c == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0)
                        end = line.Length;
                    tokens.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else if (skipComments && string.CompareOrdinal(line, i, "//", 0, 2) == 0)
                {
                    break;
                }
                else
                {
                    int start = i;
                    while (i < line.Length && line[i] != ' ' && line[i] != '\t' && line[i] != '\r' && line[i] != '\n' && line[i] != '"')
                        i++;
                    tokens.Add(line.Substring(start, i - start));
                }
            }
            return tokens.ToArray();
        }

        /// <summary>
        /// True if the file holds only printable ASCII, tabs, line ends and form feeds.
        /// </summary>
        public static bool IsASCIIFile(string fn)
        {
            try
            {
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int b;
                    while ((b = fs.ReadByte()) >= 0)
                    {
                        if (b >= 0x7f || (b < 0x20 && b != '\t' && b != '\n' && b != '\r' && b != '\f'))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The first count values separated by spaces, in hex (maxHexDigits digits) or decimal.
        /// A hex value with bits above those digits (e.g. the 100h start-of-response flag) shows
        /// its low digits after an asterisk, "*55" for 155h, and sets marked.
        /// </summary>
        public static string FormatIntListData(int[] data, bool hex, int count, int maxHexDigits, ref bool marked)
        {
            StringBuilder sb = new StringBuilder();
            uint mask = Util.UIMask(4 * maxHexDigits);
            for (int i = 0; i < count && i < data.Length; i++)
            {
                if (i > 0)
                    sb.Append(' ');
                if (!hex)
                {
                    sb.Append(data[i]);
                    continue;
                }
                if (((uint)data[i] & ~mask) != 0)
                {
                    sb.Append('*');
                    marked = true;
                }
                sb.Append(((uint)data[i] & mask).ToString("X" + maxHexDigits));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Up to maxCnt bytes separated by spaces, in hex ("X2") or decimal; truncated sets
        /// the flag and ends the text with "...".
        /// </summary>
        public static string FormatByteListData(byte[] data, bool hex, int maxCnt, ref bool truncated)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0)
                    sb.Append(' ');
                if (i >= maxCnt)
                {
                    sb.Append("...");
                    truncated = true;
                    break;
                }
                sb.Append(hex ? data[i].ToString("X2") : data[i].ToString());
            }
            return sb.ToString();
        }
        #endregion

        #region Binary files
        /// <summary>
        /// File length, or 0 if missing or unreadable.
        /// </summary>
        public static int FileLen(string fn)
        {
            try
            {
                return (int)new FileInfo(fn).Length;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int FileReadBytes(string fn, out byte[] data)
        {
            return FileReadBytes(fn, 0, 0, out data);
        }

        /// <summary>
        /// Reads len bytes from fileOffset (len 0: the rest of the file). Returns the count.
        /// </summary>
        public static int FileReadBytes(string fn, int fileOffset, int len, out byte[] data)
        {
            data = null;
            int fileLen = FileLen(fn);
            if (len == 0)
                len = Math.Max(fileLen - fileOffset, 0);
            byte[] buf = new byte[len];
            int rc = FileReadBytes(fn, fileOffset, buf, 0, len);
            if (rc >= 0)
                data = buf;
            return rc;
        }

        /// <summary>
        /// Reads exactly len bytes from fileOffset into buf at bufOffset; a short file is an error.
        /// </summary>
        public static int FileReadBytes(string fn, int fileOffset, byte[] buf, int bufOffset, int len)
        {
            int rc = FileReadUpToBytes(fn, fileOffset, buf, bufOffset, len);
            if (rc >= 0 && rc < len)
                return ERR.RErr(ERR.STATUS_FILE_TOO_SHORT, "Error: file " + fn + " is too short");
            return rc;
        }

        /// <summary>
        /// Reads at most len bytes from fileOffset into buf at bufOffset. Returns the count.
        /// </summary>
        public static int FileReadUpToBytes(string fn, int fileOffset, byte[] buf, int bufOffset, int len)
        {
            try
            {
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(fileOffset, SeekOrigin.Begin);
                    int total = 0, n;
                    while (total < len && (n = fs.Read(buf, bufOffset + total, len - total)) > 0)
                        total += n;
                    return total;
                }
            }
            catch (Exception e)
            {
                return ERR.RErr(ERR.STATUS_FILE_OPEN_FAILED, "Error: can't read file " + fn + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// Creates or overwrites fn with the first len bytes of data. Returns len.
        /// </summary>
        public static int FileWriteBytes(string fn, byte[] data, int len)
        {
            return WriteBytes(fn, data, len, FileMode.Create);
        }

        public static int FileAppendBytes(string fn, byte[] data, int len)
        {
            return WriteBytes(fn, data, len, FileMode.Append);
        }

        private static int WriteBytes(string fn, byte[] data, int len, FileMode mode)
        {
            try
            {
                using (FileStream fs = new FileStream(fn, mode, FileAccess.Write))
                    fs.Write(data, 0, len);
                return len;
            }
            catch (Exception e)
            {
                return ERR.RErr(-1, "Error: can't write file " + fn + " (" + e.Message + ")");
            }
        }

        public static int FileModifiedDate(string fn, out DateTime mtime)
        {
            mtime = DateTime.MinValue;
            if (!File.Exists(fn))
                return ERR.RErr(ERR.STATUS_FILE_OPEN_FAILED, "Error: can't find file " + fn);
            mtime = File.GetLastWriteTime(fn);
            return 0;
        }
        #endregion

        #region Names and housekeeping
        /// <summary>
        /// Folder of the program, without a trailing separator.
        /// </summary>
        public static string AppDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// Folder part of fn including its trailing separator, or "" if fn has none.
        /// </summary>
        public static string GetDir(string fn)
        {
            int inx = fn.LastIndexOfAny(new char[] { '\\', '/' });
            return (inx < 0) ? "" : fn.Substring(0, inx + 1);
        }

        public static string ReplaceExt(string fn, string newExt)
        {
            return Path.ChangeExtension(fn, newExt);
        }

        /// <summary>
        /// A new empty file in the temp folder.
        /// </summary>
        public static string TempFile()
        {
            return Path.GetTempFileName();
        }

        /// <summary>
        /// An unused name in the temp folder ending in ext (e.g. ".bmp"); no file is created.
        /// </summary>
        public static string TempFileWithExt(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>
        /// A missing file is no error. With setErr false a failure leaves ERR untouched, so a
        /// pending error message survives the clean-up.
        /// </summary>
        public static void Delete(string fn, bool setErr = true)
        {
            try
            {
                File.Delete(fn);
            }
            catch (Exception e)
            {
                if (setErr)
                    ERR.RErr(-1, "Error: can't delete file " + fn + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// Copies src even while another process holds it open for writing.
        /// </summary>
        public static void Copy(string src, string dst)
        {
            try
            {
                using (FileStream fin = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (FileStream fout = new FileStream(dst, FileMode.Create, FileAccess.Write))
                    fin.CopyTo(fout);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gives Everyone full control of fn (the settings file in the shared data folder).
        /// </summary>
        public static void GrantFullAccess(string fn)
        {
            try
            {
                FileSecurity sec = File.GetAccessControl(fn);
                sec.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                           FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(fn, sec);
            }
            catch (Exception) { }       // no ACLs (e.g. Mono) or no right to change them
        }
        #endregion

        #region Browse dialogs
        private static string BuildFilter(string[] exts, bool allFiles)
        {
            List<string> parts = new List<string>();
            if (exts != null)
            {
                foreach (string ext in exts)
                {
                    string e = ext.TrimStart('.');
                    parts.Add(e.ToUpper() + " files (*." + e + ")|*." + e);
                }
            }
            if (allFiles || parts.Count == 0)
                parts.Add("All files (*.*)|*.*");
            return string.Join("|", parts.ToArray());
        }

        /// <summary>
        /// Open dialog starting at initFn (its folder and name); filters for exts, plus "All
        /// files" with allFiles. False if cancelled.
        /// </summary>
        public static bool BrowseOpenFile(string initFn, bool allFiles, ref string fn, params string[] exts)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = BuildFilter(exts, allFiles);
                if (!string.IsNullOrEmpty(initFn))
                {
                    string dir = GetDir(initFn);
                    if (dir != "" && Directory.Exists(dir))
                        dlg.InitialDirectory = dir;
                    dlg.FileName = Path.GetFileName(initFn);
                }
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                fn = dlg.FileName;
                return true;
            }
        }

        /// <summary>
        /// Save dialog in initDir, adding defExt (e.g. ".dsc") to a name typed without one.
        /// False if cancelled.
        /// </summary>
        public static bool BrowseSaveFile(string initDir, string defExt, ref string fn, string[] exts)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = BuildFilter(exts, true);
                if (!string.IsNullOrEmpty(defExt))
                {
                    dlg.DefaultExt = defExt.TrimStart('.');
                    dlg.AddExtension = true;
                }
                if (!string.IsNullOrEmpty(initDir) && Directory.Exists(initDir))
                    dlg.InitialDirectory = initDir;
                if (!string.IsNullOrEmpty(fn))
                    dlg.FileName = fn;
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                fn = dlg.FileName;
                return true;
            }
        }
        #endregion
    }
}
