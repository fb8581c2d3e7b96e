/*
 * Keeps a registry of named, typed settings and saves them to, or loads them from, a text settings
 * file. Each entry holds a current value, a default value, a type code from MyMarshal.OrdType, and
 * flags for saving, loading and placement in the internal section. Names are upper-cased when
 * stored and when looked up, so access ignores case. WriteFile writes a fixed header, then public
 * entries, then an INTERNAL section. ReadFile walks the file line by line, tracking radix and
 * multi-line array state and noting unknown names. Both record only the first error in the ERR
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using BelriTia;

    /********************
    ARG MAP CLASSES
    *********************/
    public class ArgMapping
    {
        // class: ArgMap
        public class ArgMap
        {
            /// <summary>
            /// Stored upper-cased so FindMap can compare with a plain equality after upper-casing
            /// its argument.
            /// </summary>
            public string m_name;
            public object m_value;
            public object m_defaultValue;
            /// <summary>
            /// Type code fixed at registration; setters and typed getters reject values whose
            /// OrdType differs.
            /// </summary>
            public int m_type;
            public bool m_saveEnable;
            public bool m_loadEnable;
            /// <summary>
            /// Reset at the start of ReadFile and set when a file line assigns this entry, so it
            /// reflects only the latest read.
            /// </summary>
            public bool m_loaded;
            /// <summary>
            /// Internal entries are written after the "# INTERNAL" line but load the same way as
            /// any other entry.
            /// </summary>
            public bool m_internal;

        }
        /************
        args mapping layer
        *************/
        // _private data
        private List<ArgMap> m_map = new List<ArgMap>();
        /// <summary>
        /// Names found in the file with no registered entry, collected by the latest ReadFile.
        /// </summary>
        private List<string> m_unknown = new List<string>();

        // **** public member functions
        public ArgMapping()
        {
        }
        /// <summary>
        /// Shorthand that registers a saveable, loadable, non-internal entry.
        /// </summary>
        public int AddMap(string name, object defaultValue)
        {
            return AddMap(name, defaultValue, true, true, false);
        }
        /// <summary>
        /// The type is inferred from the default value. An OrdType result of 0 is rejected with -1
        /// and nothing is added.
        /// </summary>
        public int AddMap(string name, object defaultValue, bool saveEnable, bool loadEnable, bool internalVal)
        {
            int type = MyMarshal.OrdType(defaultValue);
            return type == 0 ? -1 : AddMap(name, type, defaultValue, saveEnable, loadEnable, internalVal);
        }
        /// <summary>
        /// There is no duplicate check. A second entry with the same name is added, but FindMap
        /// always returns the earlier one.
        /// </summary>
        public int AddMap(string name, int type, object defaultValue, bool saveEnable, bool loadEnable, bool internalFlag)
        {
            ArgMap cMap = new ArgMap();
            cMap.m_name = name.ToUpper();
            cMap.m_type = type;
            cMap.m_value = defaultValue;
            cMap.m_defaultValue = defaultValue;
            cMap.m_saveEnable = saveEnable;
            cMap.m_loadEnable = loadEnable;
            cMap.m_internal = internalFlag;
            m_map.Add(cMap);
            return 0;
        }
        /// <summary>
        /// Removes only the first entry with the matching name and reports whether one was found.
        /// </summary>
        public bool RemoveMap(string name)
        {
            for (int ii = 0; ii < m_map.Count; ii++)
            {
                if (m_map[ii].m_name == name.ToUpper())
                {
                    m_map.Remove(m_map[ii]);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Also forgets the unknown names from the last read.
        /// </summary>
        public void Clear()
        {
            m_map.Clear();
            m_unknown.Clear();
        }
        /// <summary>
        /// Returns the live list rather than a copy; the next ReadFile clears it in place.
        /// </summary>
        public List<string> GetUnknownArgs()
        {
            return m_unknown;
        }
        public ArgMap FindMap(string name)
        {
            for (int ii = 0; ii < m_map.Count; ii++)
            {
                if (m_map[ii].m_name == name.ToUpper())
                    return m_map[ii];
            }
            return null;
        }
        /// <summary>
        /// The status code is discarded, so a missing name or type mismatch yields default(T), for
        /// example 0 for int.
        /// </summary>
        public T GetValue<T>(string name)
        {
            T val = default(T);
            GetValue(name, ref val);
            return val;
        }
        /// <summary>
        /// The type check uses OrdType of the value the caller passes in, so the ref variable's
        /// current contents must already have the entry's type. The result is -193 for a missing
        /// name and -176 for a mismatch.
        /// </summary>
        public int GetValue<T>(string name, ref T value)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            if (MyMarshal.OrdType(value) != map.m_type)
                return -176;
            value = (T)map.m_value;
            return 0;
        }
        /// <summary>
        /// Untyped access skips the type check and hands back the stored object as is.
        /// </summary>
        public int GetValue(string name, ref object value)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            value = map.m_value;
            return 0;
        }
        /// <summary>
        /// Replaces only the current value; the default stays as registered, and a type mismatch
        /// leaves the entry unchanged with -176.
        /// </summary>
        public int SetValue(string name, object value)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            if (MyMarshal.OrdType(value) != map.m_type)
                return -176;
            map.m_value = value;
            return 0;
        }
        public T GetDefaultValue<T>(string name)
        {
            T val = default(T);
            GetDefaultValue(name, ref val);
            return val;
        }
        /// <summary>
        /// Default-value access follows the same lookup and type-check rules as GetValue.
        /// </summary>
        public int GetDefaultValue<T>(string name, ref T defaultValue)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            if (MyMarshal.OrdType(defaultValue) != map.m_type)
                return -176;
            defaultValue = (T)map.m_defaultValue;
            return 0;
        }
        public int GetDefaultValue(string name, ref object defaultValue)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            defaultValue = map.m_defaultValue;
            return 0;
        }
        public int SetDefaultValue(string name, object defaultValue)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            if (MyMarshal.OrdType(defaultValue) != map.m_type)
                return -176;
            map.m_defaultValue = defaultValue;
            return 0;
        }
        public int GetSaveEnable(string name, ref bool saveEnable)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            saveEnable = map.m_saveEnable;
            return 0;
        }
        /// <summary>
        /// These flags take effect on the next WriteFile or ReadFile. Disabling load makes ReadFile
        /// skip the entry's lines without reporting an error.
        /// </summary>
        public int SetSaveEnable(string name, bool saveEnable)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            map.m_saveEnable = saveEnable;
            return 0;
        }
        public int GetLoadEnable(string name, ref bool loadEnable)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            loadEnable = map.m_loadEnable;
            return 0;
        }
        public int SetLoadEnable(string name, bool loadEnable)
        {
            ArgMap map = FindMap(name);
            if (map == null)
                return -193;
            map.m_loadEnable = loadEnable;
            return 0;
        }
        /// <summary>
        /// Returns -194 if the user declines to overwrite an existing file. Otherwise the old file
        /// is deleted and the new one is built by successive appends.
        /// </summary>
        public int WriteFile(string fn, bool interact)
        {
            int rc = 0;
            int rc2 = 0;
            bool isInternal = false;
            string[] objectStrs = null;
            if (File.Exists(fn))
            {
                if (interact)
                {
                    if (MsgBox.YesNo("Okay to overwrite file " + fn + "?", "Warning", MsgBox.Icon.Warning) == false)
                        return -194;
                }
                File.Delete(fn);
            }
            // The header is written as lines starting with "//", which ReadFile skips, so it never
            // affects loading.
            FileIO.FileAppendString(fn, "// Brightwave Labs Settings file", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// The settings file format associates application variables (called parameters)", true);
            FileIO.FileAppendString(fn, "// with values in text readable form.  It may also contain commands which", true);
            FileIO.FileAppendString(fn, "// affect how the settings file is interpreted.  Please see the User's Manual for ", true);
            FileIO.FileAppendString(fn, "// more information on your application's supported parameters and their types.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// General syntax is as follows:", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 1) Comment lines begin with \"//\" and are ignored.", true);
            FileIO.FileAppendString(fn, "// ", true);
            FileIO.FileAppendString(fn, "// 2) Blank (or empty) lines consisting only of spaces and tabs are ignored.", true);
            FileIO.FileAppendString(fn, "// ", true);
            FileIO.FileAppendString(fn, "// 3) Command lines begin with the '#' character, followed by a space,", true);
            FileIO.FileAppendString(fn, "// followed by the command or parameter, followed by the command arguments", true);
            FileIO.FileAppendString(fn, "// or parameter value(s) (separated by spaces).", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 4) Only one command or parameter may be defined per line.  However, parameters", true);
            FileIO.FileAppendString(fn, "// that define an array of values may span multiple lines.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 5) Command and parameter names are case insensitive.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 6) The RADIX comamnd can be used to set the default radix (hexadecimal or", true);
            FileIO.FileAppendString(fn, "// decimal) of integer values.  By default the RADIX is decimal.  The RADIX ", true);
            FileIO.FileAppendString(fn, "// command has the following syntax: \"# RADIX HEX\" or \"# RADIX DEC\".", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 7) Individual integer value settings can override the default radix by appending", true);
            FileIO.FileAppendString(fn, "// them with an 'h' (hexadecimal), 'd' (decimal), or 'b' (binary).  For example", true);
            FileIO.FileAppendString(fn, "// \"32h\" represents the value 50.", true);
            FileIO.FileAppendString(fn, "// ", true);
            FileIO.FileAppendString(fn, "// 8) Boolean values are case insensitive.  True can be represented by the ", true);
            FileIO.FileAppendString(fn, "// absence of a value (implicit true), \"T\", \"TRUE\", or any non-zero integer ", true);
            FileIO.FileAppendString(fn, "// value.  False can be represented by \"F\", \"FALSE\", or zero.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 9) String values should have double-quotes around its text.  A null string", true);
            FileIO.FileAppendString(fn, "// can be represented by a pair of double-quotes, e.g. \"\".  File name settings", true);
            FileIO.FileAppendString(fn, "// have should be a full path name with single backslashes, e.g. \"c:\\settings.txt\".", true);
            FileIO.FileAppendString(fn, "// ", true);
            FileIO.FileAppendString(fn, "// 10) String constants may be defined in your application's User's Manual", true);
            FileIO.FileAppendString(fn, "// that can be used instead of numeric values for command arguements or", true);
            FileIO.FileAppendString(fn, "// parameter values.  String constants are case insensitive and are not", true);
            FileIO.FileAppendString(fn, "// enclosed in quotes.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 11) Applications use a special settings file called default.cfg to save", true);
            FileIO.FileAppendString(fn, "// and restore settings at launch and shutdown.  This file is generally located ", true);
            FileIO.FileAppendString(fn, "// in the application directory under \"c:\\Documents and Settings\\All Users\\Application Data\"", true);
            FileIO.FileAppendString(fn, "// ", true);
            FileIO.FileAppendString(fn, "// 12) To accommodate the definition of undocumented and internal ", true);
            FileIO.FileAppendString(fn, "// application parameters, the application appends these parameters", true);
            FileIO.FileAppendString(fn, "// to the end of the settings file, preceding the section by the ", true);
            FileIO.FileAppendString(fn, "// \"# INTERNAL\" command.  The user should not modify parameters", true);
            FileIO.FileAppendString(fn, "// defined in this section.", true);
            FileIO.FileAppendString(fn, "//", true);
            FileIO.FileAppendString(fn, "// 13) Parameters not present in the settings file upon application start", true);
            FileIO.FileAppendString(fn, "// use their default values.  Parameters not present in the settings file ", true);
            FileIO.FileAppendString(fn, "// upon user-requested load maintain their current values.", true);
            FileIO.FileAppendString(fn, "// ", true);
            // Two passes keep internal entries after public ones. For example, with public A and
            // save-enabled internal B, pass 0 writes "# A ..." and notes B. Pass 1 then writes "#
            // INTERNAL" and "# B ...". If nothing internal is save-enabled, pass 1 stops before
            // writing the marker.
            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == 1)
                {
                    if (isInternal == false)
                        break;
                    FileIO.FileAppendString(fn, "# INTERNAL", true);
                }
                for (int ii = 0; ii < m_map.Count; ii++)
                {
                    // Save-disabled entries are skipped before the internal check, so they never
                    // cause the INTERNAL section to appear.
                    if (m_map[ii].m_saveEnable == false)
                        continue;
                    if (m_map[ii].m_internal == true)
                    {
                        isInternal = true;
                        if (pass == 0)
                            continue;
                    }
                    else if (pass == 1) continue;
                    // On a conversion error the entry is skipped and later entries are still
                    // written; only the first error code and message are kept.
                    rc2 = MyMarshal.WriteObjectToStringArray(m_map[ii].m_value, ref objectStrs);
                    if (rc2 < 0)
                    {
                        if (rc == 0)
                        {
                            rc = rc2;
                            ERR.m_errorMsg = string.Format("Error {0} writing parameter {1} to settings file.", rc2, m_map[ii].m_name);
                            ERR.m_errorCode = rc2;
                        }
                        continue;
                    }
                    // The first string goes on the "# NAME" line, and any further strings go on
                    // their own lines. ReadFile appends those lines as array continuation values.
                    string tokenStr = "# " + m_map[ii].m_name.ToUpper() + " " + objectStrs[0];
                    FileIO.FileAppendString(fn, tokenStr, true);
                    for (int jj = 1; jj < objectStrs.Length; jj++)
                        FileIO.FileAppendString(fn, objectStrs[jj], true);
                }
            }
            return rc;
        }
        /// <summary>
        /// Records a three-line message (context, reason, quoted line) only when no error is
        /// pending, so the first error in a read wins. It returns rc unchanged.
        /// </summary>
        public int SetErr(int rc, string baseErr, string err, string lineLoc)
        {
            if (ERR.m_errorCode == 0)
            {
                ERR.m_errorMsg = baseErr + "\n" + err + "\n" + lineLoc;
                ERR.m_errorCode = rc;
            }
            return rc;
        }
        /// <summary>
        /// Errors do not stop the read; later lines are still applied, and the return value is the
        /// first error code or 0.
        /// </summary>
        public int ReadFile(string fn)
        {
            int rc = 0;
            string[] tokens = null;
            bool radixHex = false;
            bool parsingArray = false;
            string cmdOrArg = "";
            ArgMap curMap = null;
            // Clearing these first means m_loaded marks exactly the entries this file assigned.
            // Entries the file omits keep their current values.
            m_unknown.Clear();
            for (int ii = 0; ii < m_map.Count; ii++)
                m_map[ii].m_loaded = false;
            // error initially cleared
            ERR.m_errorCode = 0;
            if (!File.Exists(fn))
            {
                ERR.m_errorMsg = string.Format("Error: can't read settings file {0}.", fn);
                ERR.m_errorCode =  - 105;
                return ERR.m_errorCode;
            }
            // A null line list is treated as an empty file and returns success.
            string[] fileLines = FileIO.SplitFileByLine(fn);
            if (fileLines == null)
                return 0;
            for (int lineNum = 0; lineNum < fileLines.Length; lineNum++)
            {
                string baseErr = string.Format("Error parsing file {0} at line {1}:", fn, (lineNum + 1).ToString());
                string lineLoc = string.Format("\"{0}\"", fileLines[lineNum]);
                tokens = FileIO.SplitLineIntoTokens(fileLines[lineNum], true);
                // handle array initialization
                if (tokens.Length == 0)
                    continue;
                // Blank and comment lines are skipped before the array check, so they do not end a
                // multi-line array.
                if (tokens[0].StartsWith("//"))
                    continue;
                // While an array parameter is open, any line not starting with "#" adds more
                // elements. Element 0 of the parsed result holds the new items, which are
                // appended. For example, 4 stored items plus 3 parsed ones are resized to 7, with
                // slots 4 to 6 filled. A parse failure records an error but leaves array mode on.
                if (parsingArray == true && tokens[0] != "#")
                {
                    // parse the raw value and append the array with it
                    string arrayValStr = fileLines[lineNum];
                    object tmpObject = curMap.m_defaultValue;
                    rc = MyMarshal.ParseObjectFromString(arrayValStr, radixHex == true ? 16 : 10, ref tmpObject);
                    if (rc < 0)
                    {
                        SetErr(rc, baseErr, "can't parse parameter value", lineLoc);
                        continue;
                    }
                    int oldArrayCount = MyMarshal.GetLengthOfObjectArray(curMap.m_value);
                    MyMarshal.GetElemInObjectArray(tmpObject, 0, ref tmpObject);
                    int arrayCount = MyMarshal.GetLengthOfObjectArray(tmpObject);
                    MyMarshal.ResizeObjectArray(oldArrayCount + arrayCount, ref curMap.m_value);
                    for (int ii = oldArrayCount; ii < oldArrayCount + arrayCount; ii++)
                    {
                        object tmp = null;
                        MyMarshal.GetElemInObjectArray(tmpObject, ii - oldArrayCount, ref tmp);
                        MyMarshal.SetElemInObjectArray(curMap.m_value, ii, tmp);
                    }
                    continue;
                }
                // handle main parser
                if (tokens[0] != "#")
                {
                    SetErr(-1, baseErr, "expected first token to be \"#\"", lineLoc);
                    continue;
                }
                // Any "#" line closes an open array, including RADIX and INTERNAL commands.
                parsingArray = false;
                cmdOrArg = tokens[1].ToUpper();
                // ** handle these special commands
                if (cmdOrArg == "RADIX")
                {
                    string radixStr = tokens[2].ToUpper();
                    if (radixStr == "HEX")
                        radixHex = true;
                    else if (radixStr == "DEC")
                        radixHex = false;
                    else
                        SetErr(-1, baseErr, "unknown value for RADIX command", lineLoc);
                    continue;
                }
                else if (cmdOrArg == "INTERNAL")
                    continue;
                // ** find the map object corresponding to the argument
                curMap = FindMap(cmdOrArg);
                // Unknown names are both listed in m_unknown and reported as an error, but parsing
                // continues.
                if (curMap == null)
                {
                    m_unknown.Add(cmdOrArg);
                    SetErr(-1, baseErr, "unknown command/parameter name", lineLoc);
                    continue;
                }
                // _don't _bother to process the command if it is disabled
                if (curMap.m_loadEnable == false)
                    continue;
                // ** compose the string with the value(s) to parse
                if (tokens.Length < 3)
                {
                    // a boolean parameter with no value is implicitly true
                    if (curMap.m_defaultValue is bool)
                    {
                        curMap.m_value = true;
                        curMap.m_loaded = true;
                    }
                    else
                        SetErr(-1, baseErr, "can't parse parameter value", lineLoc);
                    continue;
                }
                // The value start is found in the raw line by searching for the first value token
                // after the name. This way the value's original spacing is passed to the parser
                // instead of rejoined tokens.
                int valPos = fileLines[lineNum].IndexOf(tokens[1]);
                valPos += tokens[1].Length;
                valPos = fileLines[lineNum].IndexOf(tokens[2], valPos);
                // include the opening quote of string args
                if (curMap.m_type == 1 || curMap.m_type == 13)
                    valPos--;
                // This catches a failed search, which gives a negative index, and a position past
                // the end of the line.
                if (valPos < 0 || valPos >= fileLines[lineNum].Length)
                {
                    SetErr(-1, baseErr, "can't parse parameter value", lineLoc);
                    continue;
                }
                string valStr = fileLines[lineNum].Substring(valPos);
                // The registered default is passed as the template, so the parsed type follows the
                // entry's default rather than its current value.
                object tmpObj = curMap.m_defaultValue;
                rc = MyMarshal.ParseObjectFromString(valStr, radixHex == true ? 16 : 10, ref tmpObj);
                if (rc < 0)
                {
                    SetErr(rc, baseErr, "can't parse parameter value", lineLoc);
                    continue;
                }
                // An array result replaces the current value with its first element and opens
                // array mode. Following non-"#" lines are then appended to it.
                if (MyMarshal.IsArray(tmpObj) == true)
                {
                    MyMarshal.GetElemInObjectArray(tmpObj, 0, ref curMap.m_value);
                    parsingArray = true;
                }
                else
                    curMap.m_value = tmpObj;
                curMap.m_loaded = true;
            }
            return ERR.m_errorCode;
        }
    }
