using BelriTia;
using CPhyGen;

/// <summary>
/// The program's global objects. MainForm_Load creates them in this order: m_commSupport, m_comm,
/// m_inst, m_pgForm, m_dphyPkt, m_dsiToPG. They are fields, not properties, because m_serNum is
/// passed by ref and m_comm is locked.
/// </summary>
internal static class G
{
    public static MainForm mainFrm;
    public static CPhyGenForm m_pgForm;
    public static PELNOFENCommSupport m_commSupport;
    public static PELNOFENComm m_comm;
    public static CPhyGenInst m_inst;
    public static DPhyPkt m_dphyPkt;
    public static DSIToPG m_dsiToPG;

    /// <summary>
    /// Serial number of the connected instrument; 0 means offline.
    /// </summary>
    public static int m_serNum = 0;

    /// <summary>
    /// With serial 0, lets the FPGA transfers and the instrument check pass without USB (model
    /// debug).
    /// </summary>
    public static bool m_runInOffline = false;

    /// <summary>
    /// With serial 0, the PG program is written to m_runToFileFn instead of the instrument.
    /// </summary>
    public static bool m_runToFile = false;
    public static string m_runToFileFn = "";
    public static bool m_runToFileAscii = false;
    public static int m_runToFileMaxLen = 0;
}
