using System;
using BelriTia;

/// <summary>
/// Error codes and the last error. Codes are negative; 0 is success. The values follow the
/// literal codes used for the same causes elsewhere (-114 aborted, -172 argument can't be parsed,
/// -173 unknown command, ...). Util.FindIntFieldNameInClass names a code from these constants.
/// </summary>
public class ERR
{
    public const int OK = 0;
    public const int NO_ERROR = 0;

    public const int ABORTED = -114;
    public const int SYNTAXERR = -171;
    /// <summary>
    /// MyMarshal.ParseArgs result when an argument is not of the type asked for.
    /// </summary>
    public const int INCORRECT_FORMAT_FOR_COMMAND = -7;
    public const int CMDFMTERR = -176;

    // Instrument / send status
    public const int STATUS_PG_BUFFER_OVFL = -103;
    public const int STATUS_FILE_OPEN_FAILED = -105;
    public const int STATUS_FILE_TOO_SHORT = -106;
    public const int STATUS_ABORTED = -114;
    public const int STATUS_BTA_TIMEOUT = -115;
    public const int STATUS_NO_DEVICE = -124;
    public const int STATUS_INST_BUSY = -125;
    public const int STATUS_VIDEO_INVALID_ACTIVE_PIXEL_CNT = -130;
    public const int STATUS_DSI_RUNNING = -132;
    public const int STATUS_LONG_PKT_TOO_LONG = -145;
    public const int STATUS_SPLIT_VIDEO_INTO_PKTS_FAILED = -156;
    /// <summary>
    /// The error has already been reported; nothing more is printed.
    /// </summary>
    public const int STATUS_NO_ERROR_PRINT = -999;

    // RPC
    /// <summary>
    /// MyMarshal.ParseArgs result when the argument bytes run out before every argument is read.
    /// </summary>
    public const int m_ERR_insufficient_args = -8;
    public const int m_BAD_RPC_ARGS = -108;
    public const int m_CMD_aborted = -114;
    public const int m_CORRUPT_ARGS_ERROR = -172;
    public const int m_BAD_RPC_CMD = -173;
    public const int m_UNDERFLOW_ERROR = -179;
    public const int m_bad_calling_convention = -181;
    public const int m_EXCEPTION_CAUGHT = -182;

    public static int m_errorCode = 0;
    public static string m_errorMsg = "";

    /// <summary>
    /// Records the error and returns its code, so a caller can write return ERR.RErr(...).
    /// </summary>
    public static int RErr(int err, string str)
    {
        m_errorCode = err;
        m_errorMsg = str;
        return err;
    }

    /// <summary>
    /// "Error code (name)", the name being the constant above with that value, if any.
    /// </summary>
    public static string ErrID(int rc)
    {
        string name = "";
        Util.FindIntFieldNameInClass(new ERR(), rc, ref name);
        return String.Format("Error {0} ({1})", rc, name);
    }
}
