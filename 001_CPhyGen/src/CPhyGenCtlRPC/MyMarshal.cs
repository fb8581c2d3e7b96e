using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Packs RPC arguments and responses into byte buffers and reads them back; client and server
/// use this same class. A buffer is a sequence of values, each one type byte (the OrdType code)
/// followed by its data, little-endian: bool and byte 1 byte, int, uint and float 4, long and
/// double 8, a string an Int32 byte count and its UTF-8 bytes, an array an Int32 element count
/// and the elements' data without type bytes. Also converts values to and from script and
/// settings-file text.
/// </summary>
public static class MyMarshal
{
    // Return codes. The program's ERR uses the same values (INCORRECT_FORMAT_FOR_COMMAND and
    // m_ERR_insufficient_args).
    private const int WRONG_TYPE = -7;
    private const int INSUFFICIENT_ARGS = -8;
    private const int CORRUPT_ARGS = -9;

    // Type codes; an array's code is ARRAY plus its element's code, so string[] is 13.
    private const int STRING = 1, BOOL = 2, BYTE = 3, INT = 4, UINT = 5, LONG = 6, FLOAT = 7, DOUBLE = 8;
    private const int ARRAY = 12;
    private static readonly Type[] m_types = { null, typeof(string), typeof(bool), typeof(byte), typeof(int),
        typeof(uint), typeof(long), typeof(float), typeof(double) };

    #region type codes
    /// <summary>
    /// The type code of a value (of T when the value is null), or 0 for an unsupported type.
    /// </summary>
    public static int OrdType<T>(T value)
    {
        return OrdType(value != null ? value.GetType() : typeof(T));
    }

    private static int OrdType(Type t)
    {
        int offset = 0;
        if (t.IsArray)
        {
            if (t.GetArrayRank() != 1)
                return 0;
            t = t.GetElementType();
            offset = ARRAY;
        }
        for (int ii = 1; ii < m_types.Length; ii++)
        {
            if (m_types[ii] == t)
                return ii + offset;
        }
        return 0;
    }

    private static Type TypeOfOrd(int code)
    {
        if (code > 0 && code < m_types.Length)
            return m_types[code];
        if (code > ARRAY && code < ARRAY + m_types.Length)
            return m_types[code - ARRAY].MakeArrayType();
        return null;
    }
    #endregion

    #region marshalling
    public static int MarshalArgs<T1>(out byte[] argBuf, T1 a1)
    {
        return MarshalValues(out argBuf, new object[] { a1 }, new Type[] { typeof(T1) });
    }

    public static int MarshalArgs<T1, T2>(out byte[] argBuf, T1 a1, T2 a2)
    {
        return MarshalValues(out argBuf, new object[] { a1, a2 }, new Type[] { typeof(T1), typeof(T2) });
    }

    public static int MarshalArgs<T1, T2, T3>(out byte[] argBuf, T1 a1, T2 a2, T3 a3)
    {
        return MarshalValues(out argBuf, new object[] { a1, a2, a3 }, new Type[] { typeof(T1), typeof(T2), typeof(T3) });
    }

    public static int MarshalArgs<T1, T2, T3, T4>(out byte[] argBuf, T1 a1, T2 a2, T3 a3, T4 a4)
    {
        return MarshalValues(out argBuf, new object[] { a1, a2, a3, a4 },
            new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) });
    }

    /// <summary>
    /// Packs one value of any supported type. With withType the value carries its type byte, as
    /// in MarshalArgs; without, only its data is written.
    /// </summary>
    public static void MarshalArgsWT(out byte[] argBuf, bool withType, object value)
    {
        argBuf = null;
        int code = OrdType(value);
        if (code == 0)
            return;
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
        {
            if (withType)
                writer.Write((byte)code);
            WriteData(writer, code, value);
            writer.Flush();
            argBuf = stream.ToArray();
        }
    }

    /// <summary>
    /// Returns the buffer length, or WRONG_TYPE (and a null buffer) for an unsupported value.
    /// </summary>
    private static int MarshalValues(out byte[] argBuf, object[] values, Type[] types)
    {
        argBuf = null;
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
        {
            for (int ii = 0; ii < values.Length; ii++)
            {
                int code = OrdType(values[ii] != null ? values[ii].GetType() : types[ii]);
                if (code == 0)
                    return WRONG_TYPE;
                writer.Write((byte)code);
                WriteData(writer, code, values[ii]);
            }
            writer.Flush();
            argBuf = stream.ToArray();
        }
        return argBuf.Length;
    }

    private static void WriteData(BinaryWriter writer, int code, object value)
    {
        if (code > ARRAY)
        {
            Array array = (Array)value;
            int count = array == null ? 0 : array.Length;
            writer.Write(count);
            for (int ii = 0; ii < count; ii++)
                WriteData(writer, code - ARRAY, array.GetValue(ii));
            return;
        }
        switch (code)
        {
            case STRING:
                byte[] bytes = Encoding.UTF8.GetBytes((string)value ?? "");
                writer.Write(bytes.Length);
                writer.Write(bytes);
                break;
            case BOOL: writer.Write((bool)value); break;
            case BYTE: writer.Write((byte)value); break;
            case INT: writer.Write((int)value); break;
            case UINT: writer.Write((uint)value); break;
            case LONG: writer.Write((long)value); break;
            case FLOAT: writer.Write((float)value); break;
            case DOUBLE: writer.Write((double)value); break;
        }
    }
    #endregion

    #region unmarshalling
    /// <summary>
    /// The ParseArgs overloads read the buffer's first values into the arguments, which are set
    /// only if all of them are read. They return the number of bytes read, INSUFFICIENT_ARGS
    /// when the buffer ends first, WRONG_TYPE when a value has another type than its argument
    /// (an int is accepted for a bool, non-zero being true), or CORRUPT_ARGS.
    /// </summary>
    public static int ParseArgs<T1>(byte[] args, ref T1 a1)
    {
        object[] vals;
        int ret = ParseValues(args, out vals, typeof(T1));
        if (ret >= 0)
            a1 = (T1)vals[0];
        return ret;
    }

    public static int ParseArgs<T1, T2>(byte[] args, ref T1 a1, ref T2 a2)
    {
        object[] vals;
        int ret = ParseValues(args, out vals, typeof(T1), typeof(T2));
        if (ret >= 0)
        {
            a1 = (T1)vals[0];
            a2 = (T2)vals[1];
        }
        return ret;
    }

    public static int ParseArgs<T1, T2, T3>(byte[] args, ref T1 a1, ref T2 a2, ref T3 a3)
    {
        object[] vals;
        int ret = ParseValues(args, out vals, typeof(T1), typeof(T2), typeof(T3));
        if (ret >= 0)
        {
            a1 = (T1)vals[0];
            a2 = (T2)vals[1];
            a3 = (T3)vals[2];
        }
        return ret;
    }

    public static int ParseArgs<T1, T2, T3, T4>(byte[] args, ref T1 a1, ref T2 a2, ref T3 a3, ref T4 a4)
    {
        object[] vals;
        int ret = ParseValues(args, out vals, typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        if (ret >= 0)
        {
            a1 = (T1)vals[0];
            a2 = (T2)vals[1];
            a3 = (T3)vals[2];
            a4 = (T4)vals[3];
        }
        return ret;
    }

    private static int ParseValues(byte[] args, out object[] vals, params Type[] types)
    {
        vals = new object[types.Length];
        if (args == null)
            return INSUFFICIENT_ARGS;
        using (BinaryReader reader = new BinaryReader(new MemoryStream(args, false), Encoding.UTF8))
        {
            for (int ii = 0; ii < types.Length; ii++)
            {
                if (reader.BaseStream.Position >= args.Length)
                    return INSUFFICIENT_ARGS;
                int code = reader.ReadByte();
                Type type = TypeOfOrd(code);
                if (type == null)
                    return CORRUPT_ARGS;
                bool intAsBool = (types[ii] == typeof(bool) && code == INT);
                if (types[ii] != typeof(object) && types[ii] != type && !intAsBool)
                    return WRONG_TYPE;
                try
                {
                    vals[ii] = ReadData(reader, code);
                }
                catch (EndOfStreamException)
                {
                    return CORRUPT_ARGS;
                }
                if (vals[ii] == null)
                    return CORRUPT_ARGS;
                if (intAsBool)
                    vals[ii] = (int)vals[ii] != 0;
            }
            return (int)reader.BaseStream.Position;
        }
    }

    /// <summary>
    /// Returns null when a count or length is negative or larger than the bytes left.
    /// </summary>
    private static object ReadData(BinaryReader reader, int code)
    {
        long left = reader.BaseStream.Length - reader.BaseStream.Position;
        if (code > ARRAY)
        {
            int count = reader.ReadInt32();
            if (count < 0 || count > left)
                return null;
            Array array = Array.CreateInstance(m_types[code - ARRAY], count);
            for (int ii = 0; ii < count; ii++)
            {
                object elem = ReadData(reader, code - ARRAY);
                if (elem == null)
                    return null;
                array.SetValue(elem, ii);
            }
            return array;
        }
        switch (code)
        {
            case STRING:
                int len = reader.ReadInt32();
                if (len < 0 || len > left - 4)
                    return null;
                return Encoding.UTF8.GetString(reader.ReadBytes(len));
            case BOOL: return reader.ReadBoolean();
            case BYTE: return reader.ReadByte();
            case INT: return reader.ReadInt32();
            case UINT: return reader.ReadUInt32();
            case LONG: return reader.ReadInt64();
            case FLOAT: return reader.ReadSingle();
            case DOUBLE: return reader.ReadDouble();
        }
        return null;
    }
    #endregion

    #region text conversion
    /// <summary>
    /// Parses one script token as the type of value's current content (a byte array takes a
    /// list of values, or NULL for none). Integers are decimal unless suffixed h (hex), b
    /// (binary) or prefixed 0x. Returns WRONG_TYPE if the text doesn't parse.
    /// </summary>
    public static int ParseStringAsType(string text, ref object value)
    {
        int code = OrdType(value);
        object parsed;
        if (code > ARRAY)
            parsed = ParseArray(SplitTokens(text), code - ARRAY, 10);
        else
            parsed = ParseToken(text.Trim(), code, 10);
        if (parsed == null)
            return WRONG_TYPE;
        value = parsed;
        return 0;
    }

    /// <summary>
    /// Parses settings-file text as the type of value's current content, with radix 10 or 16
    /// for integers without a suffix. A scalar replaces value; an array is returned wrapped as
    /// element 0 of an object array.
    /// </summary>
    public static int ParseObjectFromString(string text, int radix, ref object value)
    {
        int code = OrdType(value);
        List<string> tokens = SplitTokens(text);
        object parsed;
        if (code > ARRAY)
        {
            parsed = ParseArray(tokens, code - ARRAY, radix);
            if (parsed != null)
                parsed = new object[] { parsed };
        }
        else
            parsed = ParseToken(tokens.Count == 0 ? "" : tokens[0], code, radix);
        if (parsed == null)
            return WRONG_TYPE;
        value = parsed;
        return 0;
    }

    /// <summary>
    /// Writes a value as settings-file text: one string for a scalar, an array as lines of up to
    /// 16 elements.
    /// </summary>
    public static int WriteObjectToStringArray(object value, ref string[] objectStrs)
    {
        int code = OrdType(value);
        if (code == 0)
            return WRONG_TYPE;
        if (code < ARRAY)
        {
            objectStrs = new string[] { FormatValue(value) };
            return 0;
        }
        Array array = (Array)value;
        List<string> lines = new List<string>();
        StringBuilder line = new StringBuilder();
        for (int ii = 0; ii < array.Length; ii++)
        {
            if (line.Length > 0)
                line.Append(' ');
            line.Append(FormatValue(array.GetValue(ii)));
            if ((ii + 1) % 16 == 0)
            {
                lines.Add(line.ToString());
                line.Clear();
            }
        }
        if (line.Length > 0 || lines.Count == 0)
            lines.Add(line.ToString());
        objectStrs = lines.ToArray();
        return 0;
    }

    private static string FormatValue(object value)
    {
        if (value is string)
            return "\"" + value + "\"";
        if (value is bool)
            return (bool)value ? "TRUE" : "FALSE";
        if (value is float)
            return ((float)value).ToString("R", CultureInfo.InvariantCulture);
        if (value is double)
            return ((double)value).ToString("R", CultureInfo.InvariantCulture);
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits at spaces, tabs and commas; a double-quoted string is one token (quotes kept). A
    /// "//" outside quotes ends the text.
    /// </summary>
    private static List<string> SplitTokens(string text)
    {
        List<string> tokens = new List<string>();
        int ii = 0;
        while (ii < text.Length)
        {
            char c = text[ii];
            if (char.IsWhiteSpace(c) || c == ',')
                ii++;
            else if (c == '"')
            {
                int end = text.IndexOf('"', ii + 1);
                end = end < 0 ? text.Length : end + 1;
                tokens.Add(text.Substring(ii, end - ii));
                ii = end;
            }
            else if (string.CompareOrdinal(text, ii, "//", 0, 2) == 0)
                break;
            else
            {
                int start = ii;
                while (ii < text.Length && !char.IsWhiteSpace(text[ii]) && text[ii] != ',' && text[ii] != '"')
                    ii++;
                tokens.Add(text.Substring(start, ii - start));
            }
        }
        return tokens;
    }

    private static Array ParseArray(List<string> tokens, int code, int radix)
    {
        if (tokens.Count == 1 && tokens[0].ToUpper() == "NULL")
            tokens.Clear();
        Array array = Array.CreateInstance(m_types[code], tokens.Count);
        for (int ii = 0; ii < tokens.Count; ii++)
        {
            object elem = ParseToken(tokens[ii], code, radix);
            if (elem == null)
                return null;
            array.SetValue(elem, ii);
        }
        return array;
    }

    /// <summary>
    /// Returns null if the token doesn't parse as the type.
    /// </summary>
    private static object ParseToken(string token, int code, int radix)
    {
        long val;
        double dval;
        switch (code)
        {
            case STRING:
                if (token.Length >= 2 && token[0] == '"' && token[token.Length - 1] == '"')
                    return token.Substring(1, token.Length - 2);
                return token.Trim('"');
            case BOOL:
                string upper = token.ToUpper();
                if (upper == "" || upper == "T" || upper == "TRUE")
                    return true;
                if (upper == "F" || upper == "FALSE")
                    return false;
                if (ParseInteger(token, radix, out val))
                    return val != 0;
                return null;
            case BYTE:
                if (ParseInteger(token, radix, out val) && val >= byte.MinValue && val <= byte.MaxValue)
                    return (byte)val;
                return null;
            case INT:
                // up to 32 bits, so a hex mask such as FFFFFFFFh fits
                if (ParseInteger(token, radix, out val) && val >= int.MinValue && val <= uint.MaxValue)
                    return unchecked((int)val);
                return null;
            case UINT:
                if (ParseInteger(token, radix, out val) && val >= 0 && val <= uint.MaxValue)
                    return (uint)val;
                return null;
            case LONG:
                if (ParseInteger(token, radix, out val))
                    return val;
                return null;
            case FLOAT:
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out dval))
                    return (float)dval;
                return null;
            case DOUBLE:
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out dval))
                    return dval;
                return null;
        }
        return null;
    }

    /// <summary>
    /// A "0x" prefix or "h" suffix means hex. With radix 10 a "b" suffix means binary and a "d"
    /// suffix decimal (in hex both are digits).
    /// </summary>
    private static bool ParseInteger(string token, int radix, out long val)
    {
        val = 0;
        string digits = token.Trim();
        bool negative = digits.StartsWith("-");
        if (negative || digits.StartsWith("+"))
            digits = digits.Substring(1);
        if (digits.StartsWith("0x") || digits.StartsWith("0X"))
        {
            digits = digits.Substring(2);
            radix = 16;
        }
        else if (digits.EndsWith("h") || digits.EndsWith("H"))
        {
            digits = digits.Substring(0, digits.Length - 1);
            radix = 16;
        }
        else if (radix == 10 && (digits.EndsWith("b") || digits.EndsWith("B")))
        {
            digits = digits.Substring(0, digits.Length - 1);
            radix = 2;
        }
        else if (radix == 10 && (digits.EndsWith("d") || digits.EndsWith("D")))
            digits = digits.Substring(0, digits.Length - 1);
        if (digits.Length == 0)
            return false;
        try
        {
            if (radix == 10)
            {
                if (!long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out val))
                    return false;
            }
            else
                val = Convert.ToInt64(digits, radix);
        }
        catch (Exception)
        {
            return false;
        }
        if (negative)
            val = -val;
        return true;
    }
    #endregion

    #region object arrays
    public static bool IsArray(object value)
    {
        return value is Array;
    }

    public static int GetLengthOfObjectArray(object value)
    {
        Array array = value as Array;
        return array == null ? 0 : array.Length;
    }

    public static void GetElemInObjectArray(object array, int index, ref object elem)
    {
        elem = ((Array)array).GetValue(index);
    }

    public static void SetElemInObjectArray(object array, int index, object elem)
    {
        ((Array)array).SetValue(elem, index);
    }

    /// <summary>
    /// Replaces value by an array of the same element type and the new length, keeping the
    /// leading elements.
    /// </summary>
    public static void ResizeObjectArray(int length, ref object value)
    {
        Array array = (Array)value;
        Array resized = Array.CreateInstance(array.GetType().GetElementType(), length);
        Array.Copy(array, resized, Math.Min(array.Length, length));
        value = resized;
    }
    #endregion
}
