/*
 * Parses a text script into a list of named commands and the byte buffers they carry. ReadScript
 * walks the file line by line: a '#' line starts a new command through NewCurrentCmd, and the
 * lines after it are read as hex bytes or as file segments and appended to the current buffer
 * m_curData, which AddDataFile also fills. NewCurrentCmd closes the previous buffer into
 * m_dataList and, for a data command, records an Arg whose value is that buffer's future index,
 * which keeps m_argList and m_dataList paired. Errors set ERR.m_errorMsg and return -1.
 */
using System;
using System.Collections.Generic;
using BelriTia;

// Script - this is a class for organizing  and grabbing FPGA scripts from text files.
//   This can be used from CPhyGen client to avoid a lot of hard coding

public class Script
{
    //
    // Data structures
    //
    public const int MODE_UNINITIALIZED = -1, MODE_ARG_VAL = 0, MODE_HEX_BYTE = 1, MODE_FILE = 2;
    public const int ACTION_NONE = 0, ACTION_TIMING_CONFIG = 1, ACTION_PG_CONFIG = 2, ACTION_ADD_CMD = 3, ACTION_SEND_DATA = 4;
    public ArgList m_argList = new ArgList();
    public int m_curMode;
    public byte[] m_curData;
    /// <summary>
    /// m_curDataInx counts the bytes filled so far; m_curData is usually larger, and NewCurrentCmd
    /// trims it to this count before storing it.
    /// </summary>
    public int m_curDataInx;
    public List<byte[]> m_dataList = new List<byte[]>();
    public Script() { }
    public int NewCurrentCmd(int newMode, int action, string name)
    {
        Arg newArg = new Arg();
        newArg.m_name = name;
        // The previous buffer is closed only when the previous mode was a data mode; it is trimmed
        // to the bytes actually filled, so a capacity of 8 with 5 bytes written stores a 5-byte
        // array.
        if (m_curMode == MODE_HEX_BYTE || m_curMode == MODE_FILE)
        {
            Array.Resize(ref m_curData, m_curDataInx);
            m_dataList.Add(m_curData);
        }
        if (newMode == MODE_HEX_BYTE || newMode == MODE_FILE)
        {
            // Only the two data modes add an Arg. Its value is the current count of m_dataList,
            // which is the index this command's buffer receives when the next call closes it; the
            // first data command gets "0".
            newArg.m_value = m_dataList.Count.ToString();
            newArg.m_argType = typeof(byte[]);
            newArg.m_action = action;
            m_argList.Add(newArg);
            // Each data command starts with a fresh 4-byte buffer that grows by doubling.
            this.m_curData = new byte[4];
            this.m_curDataInx = 0;
        }
        this.m_curMode = newMode;
        return 0;
    }
    public int ReadScript(string scriptFn)
    {
        int hval = 0;
        string[] fields;
        int segOffset = 0, segLen = 0, exitVal = 0;
        string datan = "", segFn = "";
        m_argList.Clear();
        m_dataList.Clear();
        // Resetting to MODE_UNINITIALIZED makes the first directive skip the buffer-closing step,
        // so data left from an earlier call is not stored again.
        m_curMode = MODE_UNINITIALIZED;
        string[] strings = FileIO.SplitFileByLine(scriptFn);
        if (strings == null)
        {
            // no error - empty file (with no directives)
            return 0;
        }
        for (int lineInx = 0; lineInx < strings.Length; lineInx++)
        {
            // Messages give a 1-based line index and quote the raw line.
            string errPre = string.Format("Error parsing script {0} at line {1}:", scriptFn, (lineInx + 1).ToString());
            string errPost = string.Format("\"{0}\"", strings[lineInx]);
            fields = FileIO.SplitLineIntoTokens(strings[lineInx], true);
            // Blank lines and lines whose first token begins with // are skipped in every mode.
            if (fields.Length == 0 || fields[0].StartsWith("//")) continue;
            // # or #FPGA
            if (fields[0] == "#")
            {
                // The whole first token is compared, so '#' must be a token of its own; a '#' with
                // nothing after it is an error. A third token becomes the command's name, and any
                // tokens after it are ignored.
                if (fields.Length == 1)
                {
                    ERR.m_errorMsg = errPre + string.Format("\nExpected script command") + errPost;
                    return -1;
                }
                else if (fields.Length >= 3)
                {
                    datan = fields[2];
                }
                else
                {
                    datan = "";
                }
                // Directive names match case-insensitively; PG_CONFIG and the SEND_ forms get an
                // empty name even when one is given.
                switch (fields[1].ToUpper())
                {
                    case "TIMING_CONFIG":
                        NewCurrentCmd(MODE_ARG_VAL, ACTION_TIMING_CONFIG, datan);
                        break;
                    case "PG_CONFIG":
                        NewCurrentCmd(MODE_ARG_VAL, ACTION_PG_CONFIG, "");
                        break;
                    case "ADD_HEX_CMD":
                        NewCurrentCmd(MODE_HEX_BYTE, ACTION_ADD_CMD, datan);
                        break;
                    case "SEND_HEX_DATA":
                        NewCurrentCmd(MODE_HEX_BYTE, ACTION_SEND_DATA, "");
                        break;
                    case "ADD_FILE_CMD":
                        NewCurrentCmd(MODE_FILE, ACTION_ADD_CMD, datan);
                        break;
                    case "SEND_FILE_DATA":
                        NewCurrentCmd(MODE_FILE, ACTION_SEND_DATA, "");
                        break;
                    default:
                        {
                            ERR.m_errorMsg = errPre + string.Format("\nInvalid script command: {0}\n", fields[1].ToUpper()) + errPost;
                            return -1;
                        }
                }
                continue;
            }
            else if (m_curMode == MODE_UNINITIALIZED)
            {
                // Any data line before the first directive is an error.
                ERR.m_errorMsg = errPre + string.Format("\nExpected single-char token: '#'\n") + errPost;
                return -1;
            }
            // must be a hexbyte or file
            else if (m_curMode == MODE_HEX_BYTE)
            {
                for (int fieldInx = 0; fieldInx < fields.Length; fieldInx++)
                {
                    // expand memory if needed
                    if (m_curDataInx == m_curData.Length)
                    {
                        // Capacity doubles when full (4, 8, 16 ...), and the check comes before
                        // each write, so the index never passes the end of the buffer.
                        Array.Resize(ref m_curData, 2 * m_curData.Length);
                    }
                    if (!Util.ParseHexInt(fields[fieldInx], ref hval))
                    {
                        ERR.m_errorMsg = errPre + string.Format("\nInvalid hex value: {0}\n", fields[fieldInx]) + errPost;
                        return -1;
                    }
                    else
                    {
                        // Only the low 8 bits are kept, so a parsed value above 0xFF is truncated;
                        // 0x1FF stores 0xFF.
                        m_curData[m_curDataInx++] = (byte)hval;
                    }
                }
                continue;
            }
            else if (m_curMode == MODE_FILE)
            {
                // A file line is a name, then an optional offset that defaults to 0, then an
                // optional length.
                segFn = fields[0];
                segOffset = 0;
                if (fields.Length > 1)
                {
                    if (!Util.ParseIntRadix(fields[1], 0, ref segOffset))
                    {
                        ERR.m_errorMsg = errPre + string.Format("\nInvalid file offset: {0}\n", fields[1]) + errPost;
                        return -1;
                    }
                }
                // A length of -1 makes AddDataFile read the rest of the file from the offset.
                segLen = -1;
                if (fields.Length > 2)
                {
                    if (!Util.ParseIntRadix(fields[2], 0, ref segLen))
                    {
                        ERR.m_errorMsg = errPre + string.Format("\nInvalid segment length: {0}\n", fields[2]) + errPost;
                        return -1;
                    }
                }
                // A failure stops parsing at once and leaves the current buffer unclosed; the next
                // ReadScript call resets the state.
                exitVal = AddDataFile(segFn, segOffset, segLen);
                if (exitVal < 0)
                {
                    return exitVal;
                }
                continue;
            }
        }
        // Closing with MODE_UNINITIALIZED stores the last command's buffer; without it the final
        // data command's Arg would point at an index that was never added.
        NewCurrentCmd(MODE_UNINITIALIZED, ACTION_NONE, "");
        return 0;
    }
    // len of -1 means the rest of the file from fileOffset
    public int AddDataFile(string fn, int fileOffset, int len)
    {
        // Expects m_curData to have been allocated by NewCurrentCmd entering a data mode;
        // ReadScript calls this only in MODE_FILE.
        if (!System.IO.File.Exists(fn))
        {
            ERR.m_errorMsg = string.Format("Can't open file {0}", fn);
            return -1;
        }
        if (len == -1)
        {
            // If fileOffset is past the end of the file, len comes out negative, and the steps
            // below copy nothing and return 0.
            len = FileIO.FileLen(fn) - fileOffset;
        }
        if (m_curDataInx + len > m_curData.Length)
        {
            // Grows to twice the required size: 3 bytes used plus a 10-byte segment gives 26,
            // leaving room for later segments.
            Array.Resize(ref m_curData, 2 * (m_curDataInx + len));
        }
        if (len > 0)
        {
            if (FileIO.FileReadBytes(fn, fileOffset, m_curData, m_curDataInx, len) < 0)
            {
                ERR.m_errorMsg = string.Format("Can't read file {0}", fn);
                return -1;
            }
            // The index advances only after a successful read, so consecutive segments are packed
            // back to back.
            m_curDataInx += len;
        }
        return 0;
    }
}
