/*
 * Holds named string arguments and converts them to numbers on request. Arg is a name/value record
 * with display and behaviour flags. ArgList keeps Args in insertion order and finds them by exact,
 * case-sensitive name, taking the first match. Its parse helpers pass the stored string to
 * BelriTia.Util parsers. Overloads that take a default return the value directly and ignore parse
 * failure. Overloads with a ref parameter return 0 on success, or a negative code plus a message
 * written into the shared ERR fields.
 */
using System;
using System.Collections.Generic;



    /// <summary>
    /// One named argument whose value is always kept as text; conversion happens only in ArgList's
    /// parse helpers.
    /// </summary>
    public class Arg
    {
        // arg parsing stuff
        public bool m_enabled;
        public bool m_visible;
        public bool m_custom;
        public string m_name;
        public string m_value;

        // arg gui stuff

        public Type m_argType;

        public int m_action;

        // constructor
        public Arg()
        {
            // The default constructor gives every field an explicit value, including an int
            // argument type and action 0.
            m_enabled = true;
            m_visible = true;
            m_custom = false;
            m_name = "";
            m_value = "";
            m_argType = typeof(int);
            m_action = 0;
        }
        /// <summary>
        /// Fields not assigned here keep their language defaults: m_custom false, m_argType null
        /// and m_action 0.
        /// </summary>
        public Arg(string name, string value)
        {
            m_enabled = true;
            m_visible = true;
            m_name = name;
            m_value = value;
        }
        /// <summary>
        /// Same as the two-argument form, but the caller chooses visibility and enablement.
        /// </summary>
        public Arg(string name, string value, bool visible, bool enabled)
        {
            m_visible = visible;
            m_enabled = enabled;
            m_name = name;
            m_value = value;
        }

    }

    /// <summary>
    /// Ordered collection of Args; indexes returned by FindArgIndex stay valid only until the list
    /// is cleared.
    /// </summary>
    public class ArgList
    {
        /// <summary>
        /// Read-only indexer; an out-of-range index throws from List rather than returning an error
        /// code.
        /// </summary>
        public Arg this[int index]
        {
            get { return m_argList[index]; }
        }
        public int Count
        {
            get { return m_argList.Count; }
        }

        public List<Arg> m_argList = new List<Arg>();

        public ArgList()
        {
            Clear();
        }
        public void Clear()
        {
            m_argList.Clear();
        }
        public void Add(Arg arg)
        {
            m_argList.Add(arg);
        }
        /// <summary>
        /// Linear scan with ordinal, case-sensitive comparison. With duplicate names the earliest
        /// one wins, and -1 means no match.
        /// </summary>
        public int FindArgIndex(string argName)
        {
            for (int i = 0; i < m_argList.Count; i++)
                if (m_argList[i].m_name == argName)
                    return i;
            return -1;
        }
        /// <summary>
        /// Returns -1 for a bad index instead of throwing, and 0 after storing the new text.
        /// </summary>
        public int SetArgValue(int index, string argValue)
        {
            if (index < 0 || index >= m_argList.Count)
                return -1;
            m_argList[index].m_value = argValue;
            return 0;
        }
        public int SetArgValue(string argName, string argValue)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
                return -1;
            return SetArgValue(index, argValue);
        }
        /// <summary>
        /// A missing name yields null, so callers can tell it apart from an argument whose value is
        /// an empty string.
        /// </summary>
        public string FindArgValue(string argName)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
                return null;
            return m_argList[index].m_value;
        }
        /// <summary>
        /// val starts at defVal, and defVal is also passed as the parser's default. The parser's
        /// success flag is discarded, so callers cannot tell a parsed value from the fallback.
        /// </summary>
        public int ParseIntArg(string argName, int defVal)
        {
            int val = defVal;
            BelriTia.Util.ParseInt(FindArgValue(argName), defVal, ref val);
            return val;
        }
        /// <summary>
        /// Every failure in the int variants uses code -1; only the message tells a missing name
        /// from bad text.
        /// </summary>
        public int ParseIntArg(string argName, ref int argVal)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
            {
                ERR.m_errorMsg = "Error: can't find argument " + argName;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            return ParseIntArg(index, ref argVal);
        }
        /// <summary>
        /// The index is checked before the lookup, so a stale index becomes an error code, not an
        /// exception.
        /// </summary>
        public int ParseIntArg(int argIndex, ref int argVal)
        {
            if (argIndex < 0 || argIndex >= m_argList.Count)
            {
                ERR.m_errorMsg = "Error: argument index out of range";
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            if (BelriTia.Util.ParseInt(m_argList[argIndex].m_value, 0, ref argVal) == false)
            {
                ERR.m_errorMsg = "Error: can't parse argument " + m_argList[argIndex].m_name;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            return 0;
        }
        /// <summary>
        /// Same pattern as ParseIntArg with a default, but the text goes through the radix-aware
        /// parser.
        /// </summary>
        public int ParseIntRadixArg(string argName, int defVal)
        {
            int val = defVal;
            BelriTia.Util.ParseIntRadix(FindArgValue(argName), defVal, ref val);
            return val;
        }
        /// <summary>
        /// Unlike the plain int variants, the radix variants use distinct codes: -193 for a missing
        /// name, -192 for a bad index and -172 for bad text.
        /// </summary>
        public int ParseIntRadixArg(string argName, ref int argVal)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
            {
                ERR.m_errorMsg = "Error: can't find argument " + argName;
                ERR.m_errorCode = -193;
                return ERR.m_errorCode;
            }
            return ParseIntRadixArg(index, ref argVal);
        }
        /// <summary>
        /// With setErrIfArgNotFound false, a missing name returns 0 and leaves argVal and ERR
        /// untouched. The caller's preset value then serves as the default.
        /// </summary>
        public int ParseIntRadixArg(string argName, bool setErrIfArgNotFound, ref int argVal)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
            {
                if (setErrIfArgNotFound == true)
                {
                    ERR.m_errorMsg = "Error: can't find argument " + argName;
                    ERR.m_errorCode = -193;
                    return ERR.m_errorCode;
                }
                return 0;
            }
            return ParseIntRadixArg(index, ref argVal);
        }
        public int ParseIntRadixArg(int argIndex, ref int argVal)
        {
            if (argIndex < 0 || argIndex >= m_argList.Count)
            {
                ERR.m_errorMsg = "Error: argument index out of range";
                ERR.m_errorCode = -192;
                return ERR.m_errorCode;
            }
            if (BelriTia.Util.ParseIntRadix(m_argList[argIndex].m_value, 0, ref argVal) == false)
            {
                ERR.m_errorMsg = "Error: can't parse argument " + m_argList[argIndex].m_name;
                ERR.m_errorCode = -172;
                return ERR.m_errorCode;
            }
            return 0;
        }
        /// <summary>
        /// Double parsing mirrors the int index variant, with 0.0 as the parser default and -1 for
        /// every failure.
        /// </summary>
        public int ParseDoubleArg(int argIndex, ref double argVal)
        {
            if (argIndex < 0 || argIndex >= m_argList.Count)
            {
                ERR.m_errorMsg = "Error: argument index out of range";
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            if (BelriTia.Util.ParseDouble(m_argList[argIndex].m_value, 0.0, ref argVal) == false)
            {
                ERR.m_errorMsg = "Error: can't parse argument " + m_argList[argIndex].m_name;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            return 0;
        }
        public int ParseDoubleArg(string argName, ref double argVal)
        {
            int index = FindArgIndex(argName);
            if (index == -1)
            {
                ERR.m_errorMsg = "Error: can't find argument " + argName;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            return ParseDoubleArg(index, ref argVal);
        }

    }
