/////////////////////////////////////////////////////////////////////////////////////
//
// CPhyData.cs -- Object that accepts commands that build CPhy Data,
//                supporting the CPhyGen software.
//
//   public methods
//
//    int EstRecCnt ()
//    int AddSync1 (bool checkAlign)
//    int BuildVecData (bool addLP11IfReq, int extraRecCnt)
//
/////////////////////////////////////////////////////////////////////////////////////
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BelriTia;
using CPhyGen;
using System.Windows.Forms;
using System.IO;

namespace CPhyGen
  {
  /// <summary>
  /// Builds a C-PHY output program as a list of CPhySeg segments. Component and file commands, TGR
  /// and PN patterns, and escape bursts all append to the newest segment in m_phySegs.
  /// GetCurHSPhySeg and GetCurLPPhySeg start a new segment when the needed kind differs.
  /// BuildVecData then packs every segment into 32-byte records in m_vecData. The static
  /// Write*Record methods decode such records back into text or per-lane bytes.
  /// </summary>
  public class CPhyData
    {
    // File Command state
    public int m_fileCmdCurArg;
    /// <summary>
    /// Index of the line holding the pending command. InitErr points error messages back to it when
    /// that command's data is flushed later.
    /// </summary>
    public int m_fileCmdCurCmdLineInx;
    public int m_fileCmdNestLvl;
    public double m_fileCmdCurDur;
    /// <summary>
    /// Number of data elements collected so far for the pending command, in m_fileCmdCurStreamB or
    /// m_fileCmdCurStreamI.
    /// </summary>
    public int m_fileCmdCurStreamInx;

    // note: these constants should be mapped to the file command names below

    public const int CMD_HS_BYTES =               0;
    /// <summary>
    /// The values index m_fileCmds, and AddFileCmd resolves names with Array.IndexOf, so the two
    /// lists must stay in step. Several constants are also used as plain numbers: CMD_PH (12) as a
    /// bit width and byte offset, CMD_IF (14) and CMD_WAIT_BTA (28) as field widths,
    /// CMD_LPDT_PACKET (24) as a shift, and CMD_POSTAMBLE (10) as the FILE nesting limit.
    /// Renumbering them changes those uses too.
    /// </summary>
    public const int CMD_HS_BYTES_PLUS_CRC =      1;
    public const int CMD_HS_SYMBOLS =             2;
    public const int CMD_HS_STATES =              3;
    public const int CMD_LP_STATES =              4;
    public const int CMD_LP_ESC_BYTES =           5;
    public const int CMD_HS_BURST_ENTRY =         6;
    public const int CMD_PREAMBLE =               7;
    public const int CMD_SYNC =                   8;
    public const int CMD_SYNC2 =                  9;
    public const int CMD_POSTAMBLE =             10;
    public const int CMD_HS_BURST_EXIT =         11;
    public const int CMD_PH =                    12;
    public const int CMD_PAYLOAD =               13;
    public const int CMD_IF =                    14;
    public const int CMD_ENDIF =                 15;
    public const int CMD_FILE =                  16;
    public const int CMD_SYNC1 =                 17;
    public const int CMD_SYNC3 =                 18;
    public const int CMD_RADIX =                 19;
    public const int CMD_LOOP_START =            20;
    public const int CMD_LOOP_END =              21;
    public const int CMD_LP_ESC_BYTES_PLUS_ECC = 22;
    public const int CMD_LP_ESC_BYTES_PLUS_CRC = 23;
    public const int CMD_LPDT_PACKET =           24;
    public const int CMD_LS =                    25;
    public const int CMD_LE =                    26;
    public const int CMD_BTA =                   27;
    public const int CMD_WAIT_BTA =              28;
 

    /// <summary>
    /// "LS" and "LE" are short names for LOOP_START and LOOP_END. IF, ENDIF and the loop markers
    /// are consumed before the command lookup.
    /// </summary>
    public string[] m_fileCmds = new string[] {
        "HS_BYTES", "HS_BYTES_PLUS_CRC", "HS_SYMBOLS", "HS_STATES",
        "LP_STATES", "LP_ESC_BYTES", "HS_BURST_ENTRY",
        "PREAMBLE", "SYNC", "SYNC2", "POSTAMBLE", "HS_BURST_EXIT",
        "PH", "PAYLOAD", "IF", "ENDIF", "FILE", "SYNC1", "SYNC3", "RADIX",
        "LOOP_START", "LOOP_END",
        "LP_ESC_BYTES_PLUS_ECC", "LP_ESC_BYTES_PLUS_CRC", "LPDT_PACKET", "LS", "LE",
        "BTA", "WAIT_BTA"};

    // these commands expect data lines following the command
    public int[] m_fileCmdsWithData = new int[] {0, 1, 2, 3, 4, 5, CMD_PH, CMD_PAYLOAD, CMD_LP_ESC_BYTES_PLUS_ECC, CMD_LP_ESC_BYTES_PLUS_CRC, CMD_LPDT_PACKET};

    /// <summary>
    /// Commands 0 to 3 take a lane-group token. The position of each token in m_laneGroupArgs
    /// equals its ARG_ constant, so DEMUX is 4 and ACT is 5.
    /// </summary>
    public int[] m_laneGroupCmds = new int[] {0, 1, 2, 3};
    public string[] m_laneGroupArgs = new string[] {"0", "1", "2", "3", "DEMUX", "ACT" };

    /// <summary>
    /// Each entry holds its own IF value ANDed with its parent, so the top entry alone decides
    /// whether lines run. An index of -1 means no IF is open, and at most 20 levels are allowed.
    /// </summary>
    public bool[] m_IFEnableStack = new bool[20];
    public int m_IFEnableStackInx = -1;

    public const int ARG_NONE = -1;
    public const int ARG_0 = 0;
    public const int ARG_1 = 1;
    public const int ARG_2 = 2;
    public const int ARG_3 = 3;
    public const int ARG_DEMUX = 4;
    public const int ARG_ACT = 5;

    public int m_fileCmdCurCmd = -1;
    public string m_fileCmdCurCmdFn = "";
    public string m_fileCmdCurCmdLine = "";
    public bool m_fileCmdHexRadix = true;
    /// <summary>
    /// Both buffers start with 1000 entries and grow in AddFileCmd. The int buffer holds LP_STATES
    /// values and the byte buffer holds every other command's data.
    /// </summary>
    public int[] m_fileCmdCurStreamI = new int[1000];
    public byte[] m_fileCmdCurStreamB = new byte[1000];
    /// <summary>
    /// After a single-lane command for a lane below the last active one, the next command must be
    /// the same command for the next lane with the same element count. With 4 active lanes,
    /// "HS_BYTES 0" must be followed by 1, then 2, then 3.
    /// </summary>
    public int m_fileCmdExpCmd = -1;
    public int m_fileCmdExpLane = -1;
    public int m_fileCmdExpElemCnt;
    /// <summary>
    /// Each loop-start entry packs the file nesting level above bit 24 and the line index in the
    /// low 24 bits. m_fileCmdLoopCounts holds the passes still to run.
    /// </summary>
    public int m_fileCmdLoopLvl = -1;
    public int[] m_fileCmdLoopStarts = new int[20];
    public int[] m_fileCmdLoopCounts = new int[20];
    public string m_baseErr = "";
    public string m_lineLoc = "";

    public bool m_fileCmdPad;
    public bool m_fileCmdScramble;

    public bool m_fileCmdAbort;

    public const int DCD_MODE_CMD = 1;
    public const int DCD_TRIG_CMD = 2;
    public const int DCD_BTA = 3;
    public const int DCD_WAIT_BTA = 4;
    public const int DCD_WAIT_EVT = 5;
    public const int DCD_WAIT_HOST = 6;
    public const int DCD_MODE_HS = 0;
    public const int DCD_MODE_HS_RAW = 1;
    public const int DCD_MODE_LP = 2;
    public const int DCD_MODE_LP_ESC = 3;

    /// <summary>
    /// These bits build the command bytes in WriteLPRecordToFile.
    /// </summary>
    public const int CMD_BYTE_FLAG = 0x80;
    public const int CMD_ARG_SHIFT = 4;

    public const int SAMP_CNT_SHIFT = 4;
    public const int SAMPCNT_1 = (0);
    public const int SAMPCNT_HS_REPL = (16);

    /// <summary>
    /// These are 3-bit per-lane LP state codes. The *_L0 forms below are 12-bit words holding that
    /// state in lane 0 and 7 (LP11) in lanes 1 to 3; for example, 0xff9 = 0xff8 | LP01.
    /// </summary>
    public const int LP00 = 0;
    public const int LP01 = 1;
    public const int LP10 = 4;
    public const int LP11 = 7;

    public const int LP00_L0 = 0xff8;
    public const int LP01_L0 = 0xff9;
    public const int LP10_L0 = 0xffc;
    public const int LP11_L0 = 0xfff;

    /// <summary>
    /// SERIALIZER_CMD_REPL is the replication count given to command symbols.
    /// NICE_SMALL_SERIALIZER_REPL (32) also serves as the record size in bytes in every record
    /// build and decode path.
    /// </summary>
    public const int SERIALIZER_CMD_REPL = 31;
    public const int NICE_SMALL_SERIALIZER_REPL = 32;
    public const int MIN_ALIGNED_SERIALIZER_REPL = 16;

    public const int INITIAL_HS_SEG_SIZE = (65536);
    public const int INITIAL_LP_SEG_SIZE = (4096);

    public int m_activeLaneCnt;
    public bool m_newPHFmt;
    /// <summary>
    /// These counters are filled by the UpdateAvgRecOccupancy* methods, reset at the start of
    /// BuildVecData and checked at its end.
    /// </summary>
    public long m_occRecInCnt;
    public long m_occRecOutCnt;
    public long m_occSampCnt;
    public double m_occMaxOutSampRate;
    public double m_occMaxInFreq;
    /// <summary>
    /// Serializer UI lengths of a full SOT and a full EOT. MeasureSOTEOT sets them whenever the
    /// timing changes.
    /// </summary>
    public int m_SOTSerUI;
    public int m_EOTSerUI;

    public List<CPhySeg> m_phySegs = new List<CPhySeg>();

    /// <summary>
    /// Values above 1 raise the HS per-record symbol limit to 48 and make AddMark and AddEscBurst
    /// add symbols without command 8.
    /// </summary>
    public int m_subLinkCnt = 1;

    /// <summary>
    /// SetLinkParams derives both replication counts from the HS bit rate.
    /// </summary>
    public int m_hsReplCnt = 1;
    public int m_packedLPReplCnt = 1;

    public byte[] m_vecData;
    public CPhyTiming m_timing;

    /// <summary>
    /// AddFileCmd checks this flag on each line after Application.DoEvents, so a UI handler can
    /// stop a long file while it runs.
    /// </summary>
    public void SetAbort (bool abort)
      {
      m_fileCmdAbort = abort;
      return;
      }

    /// <summary>
    /// Applies one file command with the data collected for it. dataIn is int[] for LP_STATES and
    /// byte[] for every other command. In order, the method checks lane sequencing, appends ECC or
    /// CRC, pads and scrambles, and then dispatches by command. serUI is the LP symbol length
    /// derived from dur.
    /// </summary>
    public int AddComponentFileCmd (int compCmd, int arg, double dur, object dataIn, int dataCnt, bool pad, bool scramble)
      {
      int retVal = 0;
      CPhySeg phySeg = null;
      int serUI = m_timing.TimeToSerUI(dur); // for LP commands

      byte[] compData = dataIn as byte[];
      int[] compInts = dataIn as int[];

      // Only byte data is checked against the expected element count.
      if (m_fileCmdExpCmd >= 0)
        {
        if (compCmd != m_fileCmdExpCmd || arg != m_fileCmdExpLane)
          {
          return BuildErr("Error: expected " + m_fileCmds[m_fileCmdExpCmd] +
                " command for lane " + m_fileCmdExpLane);
          }
        if (compData != null && m_fileCmdExpElemCnt != dataCnt)
          {
          return BuildErr("Error: expected " + m_fileCmds[m_fileCmdExpCmd] +
                " command to have " + m_fileCmdExpElemCnt + " elements");
          }
        }
      int laneStart = 0;
      int laneMulti = 0;

      // The old expectation is cleared before a new one may be set below.
      m_fileCmdExpCmd = -1;

      if (m_laneGroupCmds.Contains(compCmd))
        {
        if (arg == ARG_ACT)
          {
          laneStart = 0;
          laneMulti = m_activeLaneCnt;
          }
        else if (arg == ARG_0 || arg == ARG_1 || arg == ARG_2 || arg == ARG_3)
          {
          laneStart = arg;
          laneMulti = 1;
          // Example with 4 active lanes: lane 1 sets an expectation for lane 2, lane 3 sets none,
          // and with 2 active lanes a command for lane 2 or 3 is skipped and returns 0. For
          // commands outside the lane group, laneMulti stays 0.
          if (laneStart < m_activeLaneCnt - 1)
            {
            m_fileCmdExpCmd = compCmd;
            m_fileCmdExpLane = laneStart + 1;
            m_fileCmdExpElemCnt = dataCnt;
            }
          else if (laneStart >= m_activeLaneCnt)
            {
            return (0);
            }
          }
        }

      int calcCRC, i;

      // The ECC input is exactly 3 bytes. The ECC becomes the fourth byte, and the array is grown
      // if it has no room.
      if (compCmd == CMD_LP_ESC_BYTES_PLUS_ECC)
        {
        if (dataCnt != 3)
          {
          return BuildErr("Error: byte count for command must be 3");
          }
        calcCRC = VALTAVIKSupport.ComputeECC (compData, 0);
        if (dataCnt + 1 > compData.Length)
          {
          Array.Resize(ref compData, dataCnt + 1);
          }
        compData[dataCnt++] = (byte) calcCRC;
        }

      // The 16-bit CRC is appended low byte first. The check wants one more spare byte than the
      // two written; AddFileCmd keeps 3 spare bytes in its byte buffer.
      if (compCmd == CMD_HS_BYTES_PLUS_CRC || compCmd == CMD_PAYLOAD || compCmd == CMD_LP_ESC_BYTES_PLUS_CRC)
        {
        calcCRC = VALTAVIKSupport.ComputeCRC (compData, 0, dataCnt);
        if (dataCnt + 2 >= compData.Length)
          {
          return BuildErr ("Internal Error: not enough bytes in array for File Command");
          }
        compData[dataCnt++] = (byte) (calcCRC & 0xff);
        compData[dataCnt++] = (byte) (calcCRC >> 8 & 0xff);
        }

      // With PAD or SCRAMBLE an odd count gets a zero byte, so a 5-byte packet becomes 6 and
      // scrambling then covers all 6.
      if (scramble || pad)
        {
        if ((dataCnt & 0x1) == 1)
          {
          if (dataCnt + 1 >= compData.Length)
            {
            return BuildErr("Internal Error: not enough bytes in array for File Command");
            }
          compData[dataCnt++] = (0);
          }
        }
    
      if (scramble)
        {
        VALTAVIKSupport.ScramblePkt (ref compData, 0, dataCnt);
        }

      if (compCmd == CMD_HS_BYTES || compCmd == CMD_HS_BYTES_PLUS_CRC)
        {
        // DEMUX hands the whole stream to AddHSData at once and returns. Otherwise each lane in
        // the group gets the same byte list and the count must be even.
        if (arg != ARG_DEMUX && (dataCnt & 0x1) != 0)
          {
          return BuildErr("Error: byte count for command must be even");
          }
        phySeg = GetCurHSPhySeg(true, false); // must be HS_BYTES as command arg
        if (arg == ARG_DEMUX)
          {
          retVal = phySeg.AddHSData(compData, null, dataCnt, null);
          return retVal;
          }
        for(int lane = laneStart; lane < laneStart + laneMulti; ++lane)
          {
          retVal = phySeg.AddHSDataToLane(lane, compData, dataCnt);
          }
        }
      else if (compCmd == CMD_HS_SYMBOLS || compCmd == CMD_HS_STATES)
        {
        // HS_STATES uses a raw-state segment and HS_SYMBOLS a compiled one. Each byte is added as
        // a 3-bit value to every lane in the group.
        phySeg = GetCurHSPhySeg(true, compCmd == CMD_HS_STATES);
        for(int byteInx = 0; byteInx < dataCnt; ++byteInx)
          {
          for(int lane = laneStart; lane < laneStart + laneMulti; ++lane)
            {
            phySeg.m_hsData[lane].AddData(compData[byteInx], 3);
            }
          }
        }
      else if (compCmd == CMD_LP_STATES)
        {
        phySeg = GetCurLPPhySeg(true);

        // With ACT each value's low 3 bits are copied into every active lane's 3-bit field and
        // LP11 fills the rest. With 2 lanes, value 1 gives 1 | 1<<3 | 7<<6 | 7<<9 = 0xFC9.
        if (arg == ARG_ACT)
          {
          for(int state = 0; state < dataCnt; ++state)
            {
            int statusPkt = 0;
            int newVal = compInts[state] & 0x7;

            for(int segLane = 0; segLane < 4; ++segLane)
              {
              if (segLane < m_activeLaneCnt)
                {
                statusPkt |= newVal << 3 * segLane;
                }
              else
                {
                statusPkt |= LP11 << 3 * segLane;  // L0_LP11
                }
              }
            compInts[state] = statusPkt;
            }
          }
        else
          {
          // Otherwise each input has one hex nibble per lane, and the low 3 bits of each nibble
          // are repacked into 3-bit fields. For example, 0x7701 gives lanes 1, 0, 7, 7, which is
          // 0xFC1.
          for(int state = 0; state < dataCnt; ++state)
            {
            int statusPkt = 0;

            for(int segLane = 0; segLane < 4; ++segLane)
              {
              statusPkt |= ((compInts[state] >> 4 * segLane) & 0x7) << 3 * segLane;
              }

            compInts[state] = statusPkt;
            }
          }

        // Each state is held for serUI, and the loop stops at the first negative result.
        for (int stateByteInx = 0; stateByteInx < dataCnt; ++stateByteInx)
          {
          retVal = phySeg.AddLPSym(compInts[stateByteInx], serUI, 0);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else if (compCmd == CMD_LPDT_PACKET)
        {
        AddEscBurst (135, compData, dataCnt, serUI);  // LPDT escape command
        }
      else if (compCmd == CMD_LP_ESC_BYTES || compCmd == CMD_LP_ESC_BYTES_PLUS_ECC || compCmd == CMD_LP_ESC_BYTES_PLUS_CRC)
        {
        retVal = AddEscData(compData, dataCnt, serUI);
        }
      else if (compCmd == CMD_HS_BURST_ENTRY)
        {
        retVal = AddSOT(true, false, false);
        }
      else if (compCmd == CMD_PREAMBLE)
        {
        retVal = AddSOT(false, true, false);
        }
      else if (compCmd == CMD_SYNC)
        {
        retVal = AddSOT(false, false, true);
        }
      else if (compCmd == CMD_SYNC1)
        {
        // SYNC1, SYNC2 and SYNC3 ignore the lane group and append to every active lane through
        // that lane's m_preSyncPost entry.
        phySeg = GetCurHSPhySeg(true, false); // must not be RawHS
        for (int lane = 0; lane < m_activeLaneCnt; ++lane)
          {
          retVal = m_timing.m_preSyncPost[lane].AddSync1(phySeg.m_hsData[lane]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else if (compCmd == CMD_SYNC2)
        {
        phySeg = GetCurHSPhySeg(true, false); // must not be RawHS
        for (int lane = 0; lane < m_activeLaneCnt; ++lane)
          {
          retVal = m_timing.m_preSyncPost[lane].AddSync2(phySeg.m_hsData[lane]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else if (compCmd == CMD_SYNC3)
        {
        phySeg = GetCurHSPhySeg(true, false); // must not be RawHS
        for (int lane = 0; lane < m_activeLaneCnt; ++lane)
          {
          retVal = m_timing.m_preSyncPost[lane].AddSync3(phySeg.m_hsData[lane]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else if (compCmd == CMD_BTA)
        {
        retVal = AddBTA (false);
        }
      else if (compCmd == CMD_WAIT_BTA)
        {
        retVal = AddBTA (true);
        }
      else if (compCmd == CMD_POSTAMBLE)
        {
        retVal = AddEOT (true, false);
        }
      else if (compCmd == CMD_HS_BURST_EXIT)
        {
        retVal = AddEOT (false, true);
        }
      else if (compCmd == CMD_PH)
        {
        // The setting m_isCSI selects a 4-byte (CSI) or 3-byte (DSI) header check. Only the first
        // three bytes go to AddPktHdr.
        byte[] localHSData;
        List<int> localHSSSS;
        int phByteCnt;

        if (G.m_pgForm.m_isCSI)
          {
          if (dataCnt != 4)
            {
            return BuildErr(
                "Error: the PH command for CSI requires exactly 4 bytes of data");
            }
          }
        else
          {
          if (dataCnt != 3)
            {
            return BuildErr(
                "Error: the PH command for DSI requires exactly 3 bytes of data");
            }
          }

        // 100 bytes is scratch space for the built header. The empty SSS list is filled by
        // AddPktHdr.
        localHSData = new byte[100];
        localHSSSS = new List<int>(); // if list is empty, SSS will not be inserted in generated data stream

        phByteCnt = G.m_dphyPkt.AddPktHdr(0, (int)compData[0], (int)compData[1], (int)compData[2],
                            true, false, localHSData, localHSSSS, 0);
        phySeg = GetCurHSPhySeg(true, false);
        retVal = phySeg.AddHSData (localHSData, localHSSSS, phByteCnt,
                                   G.m_dphyPkt.m_CPhyTiming.m_preSyncPost);
        return retVal;
        }
      else if (compCmd == CMD_PAYLOAD)
        {
        // The CRC and padding were already appended above. A full EOT, postamble plus burst exit,
        // follows the payload.
        phySeg = GetCurHSPhySeg(true, false);
        retVal = phySeg.AddHSData (compData, null, dataCnt, null);
        if (retVal < 0)
          {
          return retVal;
          }
        retVal = AddEOT ();
        }
      return retVal;
      }

    /// <summary>
    /// Combines the file and line prefix and the quoted line set by InitErr with the message, and
    /// passes the result to ERR.RErr with code -1.
    /// </summary>
    public int BuildErr (string errMsg)
      {
      return ERR.RErr (-1, m_baseErr + "\n" + errMsg + "\n" + m_lineLoc);
      }

    /// <summary>
    /// The line number in the message is 1-based.
    /// </summary>
    public void InitErr (string fn, int lineInx, string fileLine)
      {
      m_baseErr = "Error parsing file " + fn + " at line " + (lineInx + 1) + ":";
      m_lineLoc = "\"" + fileLine + "\"";
      return;
      }

    /// <summary>
    /// Splits a line into tokens. Blank lines and lines starting with // set continueFlag. A line
    /// starting with "#" is upper-cased in full, including file names, so commands and arguments
    /// are case-insensitive. IF and ENDIF are handled here. Any other line is skipped while the
    /// innermost IF is false.
    /// </summary>
    public int ParseFileLine (string fileLine, ref bool continueFlag, out string[] tokens)
      {
      tokens = FileIO.SplitLineIntoTokens(fileLine, true);
      continueFlag = false;
      if (tokens.Length == 0 || tokens[0].StartsWith("//"))
        {
        continueFlag = true;
        return (0);
        }

      if (tokens[0] == "#")
        {
        if (tokens.Length < 2)
          {
          return BuildErr("Error: expected command to follow '#'");
          }
        for (var tokenInx = 0; tokenInx < tokens.Length; ++tokenInx)
          {
          tokens[tokenInx] = tokens[tokenInx].ToUpper();
          }
        if (tokens[1].ToUpper() == "IF")
          {
          int ifVal = 0;
          if (tokens.Length < 3 || !Util.ParseInt(tokens[2], ref ifVal) ||
              (ifVal != 0 && ifVal != 1))
            {
            return BuildErr("Error: expected argument 0 or 1 for IF command");
            }
          if (m_IFEnableStackInx == m_IFEnableStack.Length - 1)
            {
            return BuildErr("Error: reached maximum IF/ENDIF nesting level");
            }
          if (m_IFEnableStackInx >= 0)
            {
            // A nested IF is ANDed with its parent, so IF 0 followed by IF 1 stays disabled. IF
            // and ENDIF are processed even in disabled regions, which keeps the nesting balanced.
            m_IFEnableStack[m_IFEnableStackInx + 1] =
                ifVal == 1 && m_IFEnableStack[m_IFEnableStackInx];
            }
          else
            {
            m_IFEnableStack[m_IFEnableStackInx + 1] = (ifVal == 1);
            }
          m_IFEnableStackInx++;
          continueFlag = true;
          return(0);
          }
        else if (tokens[1] == "ENDIF")
          {
          if (m_IFEnableStackInx < 0)
            {
            return BuildErr("Error: unexpected ENDIF (no preceding IF)");
            }
          m_IFEnableStackInx--;
          continueFlag = true;
          return(0);
          }
        }

      if (m_IFEnableStackInx >= 0 && !m_IFEnableStack[m_IFEnableStackInx])
        {
        continueFlag = true;
        }
      return(0);
      }

    /// <summary>
    /// Every token from tokenStartInx on must be PAD or SCRAMBLE. The flags are only ever set here,
    /// so AddFileCmd clears them before each command.
    /// </summary>
    public int GetOptions (string[] tokens, int tokenStartInx, ref bool scramble, ref bool pad)
      {
      for (var argInx = tokenStartInx; argInx < tokens.Length; ++argInx)
        {
        if (tokens[argInx] == "PAD")
          {
          pad = true;
          }
        else if (tokens[argInx] == "SCRAMBLE")
          {
          scramble = true;
          }
        else
          {
          return BuildErr("Error: unsupported argument " + tokens[argInx] + " for command");
          }
        }
      return 0;
      }

    /// <summary>
    /// Runs a command file line by line. A "#" line starts a command, and the following data lines
    /// are collected for it. The command is carried out only when the next command or the end of
    /// the file arrives. init resets all parse state. A FILE command recurses with init false, so
    /// nested files share the radix, loops, IF stack and pending command.
    /// </summary>
    public int AddFileCmd(string fn, bool init)
      {
      bool continueFlag = false;
      string[] lineTokens = null;
      int retVal = 0;
      string[] fileLines;

      if (!File.Exists(fn))
        {
        return ERR.RErr (-1, "Error: file " + fn + " not found");
        }
      if (!FileIO.IsASCIIFile(fn))
        {
        return ERR.RErr(-1, "Error: file " + fn + " does not appear to be ASCII");
        }

      fileLines = FileIO.SplitFileByLine(fn);
      if (fileLines == null)
        {
        return(0);
        }

      if (init)
        {
        m_fileCmdCurCmd = -1;
        m_fileCmdCurArg = 0;
        m_fileCmdCurCmdLineInx = 0;
        m_fileCmdCurCmdFn = "";
        m_fileCmdCurDur = 0.0;
        m_fileCmdCurStreamInx = 0;
        m_fileCmdExpCmd = -1;
        m_IFEnableStackInx = -1;
        m_fileCmdNestLvl = 0;
        m_fileCmdHexRadix = true;
        m_fileCmdLoopLvl = -1;
        m_fileCmdAbort = false;
        }

      for (var lineInx = 0; lineInx < fileLines.Length; ++lineInx)
        {
        // DoEvents runs once per line, which lets SetAbort take effect while a file is being
        // processed.
        Application.DoEvents();
        if (m_fileCmdAbort)
          {
          return ERR.RErr(-1, "File command aborted.");
          }
        InitErr(fn, lineInx, fileLines[lineInx]);
        retVal = ParseFileLine(fileLines[lineInx], ref continueFlag, out lineTokens);
        if (retVal < 0)
          {
          return retVal;
          }
        if (continueFlag)
          {
          continue;
          }


        // The "#" must stand as a separate token, as in "# HS_BYTES".
        if (lineTokens[0].StartsWith("#") && lineTokens[0].Length > 1)
          {
          return BuildErr(
                "Error: invalid command syntax (need space following '#')");
          }
        else if (lineTokens[0] == "#")
          {
          var replCnt = 0;
          var newLevel = 0;
          if (lineTokens[1] == "LOOP_START" || lineTokens[1] == "LS")
            {
            if (lineTokens.Length < 3)
              {
              return BuildErr("Error: expected <loop count> after " +
                   lineTokens[1] + "component command.");
              }
            if (!Util.ParseIntRadix(lineTokens[2], ref replCnt))
              {
              return BuildErr(
                  "Error: can't parse <loop count> argument as integer: " +
                  lineTokens[2]);
              }
            if (replCnt <= 0)
              {
              return BuildErr(
                 "Error: <loop count> argument must be greater than zero: " +
                 lineTokens[2]);
              }
            // Loop counts from 1 to 0xFFFFFF are accepted.
            if (replCnt >= 0x1000000)
              {
              return BuildErr(
                "Error: <loop count> argument must be less than (1<<24): " +
                lineTokens[2]);
              }
            newLevel = ++m_fileCmdLoopLvl;
            if (newLevel >= m_fileCmdLoopStarts.Length)
              {
              return BuildErr(
                    "Error: loop nesting limit reached.");
              }
            m_fileCmdLoopStarts[m_fileCmdLoopLvl] =
                (m_fileCmdNestLvl << CMD_LPDT_PACKET) | lineInx;
            m_fileCmdLoopCounts[m_fileCmdLoopLvl] = replCnt;
            }
          else if (lineTokens[1] == "LOOP_END" || lineTokens[1] == "LE")
            {
            int loopLineInx;
            int loopNestLvl;

            if (m_fileCmdLoopLvl < 0)
              {
              return BuildErr("Error: found " + lineTokens[1] + " without LOOP_START");
              }
            loopLineInx = m_fileCmdLoopStarts[m_fileCmdLoopLvl] & 0xffffff;
            loopNestLvl = m_fileCmdLoopStarts[m_fileCmdLoopLvl] >> CMD_LPDT_PACKET;
            // LOOP_END must be in the same nested file as its LOOP_START.
            if (loopNestLvl != m_fileCmdNestLvl)
              {
              return BuildErr("Error: found " + lineTokens[1] + " without LOOP_START");
              }
            newLevel = --m_fileCmdLoopCounts[m_fileCmdLoopLvl];
            if (newLevel == 0) // done
              {
              m_fileCmdLoopLvl--;
              }
            else
              {
              // The for statement then steps to the line after LOOP_START, so the body repeats
              // without pushing a new level. A count of 3 runs the body three times, taking the
              // counter 3, 2, 1, 0. Loop markers do not flush the pending command, so data lines
              // repeated by a loop accumulate in one command.
              lineInx = loopLineInx;  // go back to loop start
              }
            }
          else
            {
            // A new command first flushes the pending one. Error messages are pointed at the old
            // command's line during the flush and then restored.
            if (m_fileCmdCurCmd >= 0)
              {
              InitErr(m_fileCmdCurCmdFn, m_fileCmdCurCmdLineInx, m_fileCmdCurCmdLine);
              if (m_fileCmdCurCmd == CMD_LP_STATES)
                {
                retVal = AddComponentFileCmd(m_fileCmdCurCmd, m_fileCmdCurArg, m_fileCmdCurDur,
                        m_fileCmdCurStreamI, m_fileCmdCurStreamInx, m_fileCmdPad, m_fileCmdScramble);
                }
              else
                {
                retVal = AddComponentFileCmd(m_fileCmdCurCmd, m_fileCmdCurArg, m_fileCmdCurDur,
                        m_fileCmdCurStreamB, m_fileCmdCurStreamInx, m_fileCmdPad, m_fileCmdScramble);
                }
              if (retVal < 0)
                {
                return retVal;
                }
              m_fileCmdCurCmd = -1;
              InitErr(fn, lineInx, fileLines[lineInx]);
              }

            m_fileCmdCurCmd = Array.IndexOf(m_fileCmds, lineTokens[1]);
            if (m_fileCmdCurCmd == -1)
              {
              return BuildErr("Error: unknown command: " + lineTokens[1]);
              }
            m_fileCmdCurStreamInx = 0;
            m_fileCmdCurCmdLineInx = lineInx;
            m_fileCmdCurCmdLine = fileLines[lineInx];
            m_fileCmdCurCmdFn = fn;
            m_fileCmdPad = false;
            m_fileCmdScramble = false;
            // Lane-group commands need a group token. Only HS_BYTES and HS_BYTES_PLUS_CRC accept
            // PAD and SCRAMBLE options after it.
            if (m_laneGroupCmds.Contains(m_fileCmdCurCmd))
              {
              if (lineTokens.Length < 3)
                {
                return BuildErr("Error: expected <lane_group> token");
                }
              m_fileCmdCurArg = Array.IndexOf(m_laneGroupArgs, lineTokens[2]);
              if (m_fileCmdCurArg == -1)
                {
                return BuildErr("Error: unknown <lane_group> token: " + lineTokens[2]);
                }
              if (m_fileCmdCurCmd == CMD_HS_BYTES || m_fileCmdCurCmd == CMD_HS_BYTES_PLUS_CRC)
                {
                retVal = GetOptions(
                            lineTokens, 3, ref m_fileCmdScramble, ref m_fileCmdPad);
                if (retVal < 0)
                  {
                  return retVal;
                  }
                }
              else
                {
                // Index 4 is DEMUX, which only the HS_BYTES forms support.
                if (m_fileCmdCurArg == 4)
                  {
                  return BuildErr(
                      "Error: <lane_group_with_mux> = \"DEMUX\" not supported for " + lineTokens[1]);
                  }
                if (lineTokens.Length > 3)
                  {
                  return BuildErr("Error: unsupported argument " + lineTokens[3] + " for command");
                  }
                }
              }
            else if (m_fileCmdCurCmd == CMD_PAYLOAD)
              {
              retVal = GetOptions(lineTokens, 2, ref m_fileCmdScramble, ref m_fileCmdPad);
              if (retVal < 0)
                {
                return retVal;
                }
              }
            else if (m_fileCmdCurCmd == CMD_LP_STATES || m_fileCmdCurCmd == CMD_LP_ESC_BYTES || m_fileCmdCurCmd == CMD_LP_ESC_BYTES_PLUS_ECC
                  || m_fileCmdCurCmd == CMD_LP_ESC_BYTES_PLUS_CRC || m_fileCmdCurCmd == CMD_LPDT_PACKET)
              {
              // LP commands take an optional ACT and then an optional duration in ns. The default
              // is one LP clock period. For example, "# LP_STATES ACT 50" gives 50e-9 s. Without
              // ACT, LP_STATES reads its data as per-lane nibbles.
              var initArgInx = 2;
              m_fileCmdCurArg = -1;
              if (initArgInx < lineTokens.Length && lineTokens[initArgInx] == "ACT")
                {
                m_fileCmdCurArg = ARG_ACT;
                ++initArgInx;
                }
              m_fileCmdCurDur = 1.0 / m_timing.m_lpFreq;
              if (initArgInx < lineTokens.Length)
                {
                var nsCnt = 0;
                if (!Util.ParseIntRadix(lineTokens[initArgInx], ref nsCnt))
                  {
                  return BuildErr(
                "Error: can't parse duration (in ns) as integer: " + lineTokens[initArgInx]);
                  }
                ++initArgInx;
                m_fileCmdCurDur = nsCnt * 1e-9;
                }
              }
            else if (m_fileCmdCurCmd == CMD_RADIX)
              {
              // The radix applies to data lines parsed afterwards and carries into and out of
              // nested files.
              if (lineTokens.Length < 3)
                {
                return BuildErr(
                    "Error: expected 10, 16, HEX, or DEC after RADIX component command.");
                }
              var radixStr = lineTokens[2];
              if (radixStr == "10" || radixStr == "DEC")
                {
                m_fileCmdHexRadix = false;
                }
              else if (radixStr == "16" || radixStr == "HEX")
                {
                m_fileCmdHexRadix = true;
                }
              else
                {
                return BuildErr (
                  "Error: expected 10, 16, HEX, or DEC after RADIX component command: " +
                  radixStr);
                }
              }
            else if (m_fileCmdCurCmd == CMD_FILE)
              {
              string subFn, baseDir;

              if (lineTokens.Length < 3)
                {
                return BuildErr(
                  "Error: expected filename argument for FILE component command.");
                }
              // The counter is raised before the check, so 10 nested FILE levels are allowed and
              // the eleventh is rejected.
              if (m_fileCmdNestLvl++ >= CMD_POSTAMBLE)  // 10
                {
                return BuildErr(
              "Error: maximum nesting level (10) reached for FILE command.");
                }
              baseDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fn));
              subFn = lineTokens[2];  // an absolute path is also OK for this argument
              // A name without ':' is joined to the directory of the including file; a
              // drive-letter path is used as given.
              if (!subFn.Contains(':'))
                {
                subFn = baseDir + System.IO.Path.DirectorySeparatorChar + subFn;
                }
              retVal = AddFileCmd (subFn, false);
              if (retVal < 0)
                {
                return retVal;
                }
              m_fileCmdNestLvl--;
              m_fileCmdCurCmd = -1; // we just ran a recursive AddFileCmd - signal that we are not expecting any data from the nested FILE command

              // at this point, the FILE command has already been processed
              }
            else
              {
              // Every remaining command takes no arguments.
              m_fileCmdCurArg = -1;
              if (lineTokens.Length > 2)
                {
                return BuildErr(
                   "Error: no arguments are expected for " +
                   lineTokens[1]);
                }
              }
            }
          }
        else
          { // not a '#' at beginning of line
          // A data line must follow a command that accepts data.
          if (m_fileCmdCurCmd == -1)
            {
            return BuildErr("Error: expected command to precede any data");
            }
          if (!m_fileCmdsWithData.Contains(m_fileCmdCurCmd))
            {
            return BuildErr(
                "Error: no data is expected for the current command: " +
                m_fileCmds[m_fileCmdCurCmd]);
            }

          if (m_fileCmdCurCmd == CMD_LP_STATES)
            {
            int[] parsedInts = null;
            // With ACT each value is one state, at most 0xff. Otherwise it packs four lane
            // nibbles, at most 0xffff.
            var maxVal = (m_fileCmdCurArg == ARG_ACT) ? 0xff : 0xffff;

            retVal = Util.ParseIntRadixList (fileLines[lineInx], "", m_fileCmdHexRadix ? 16 : 10, 0, maxVal, out parsedInts);
            if (retVal < 0)
              {
              return BuildErr(ERR.m_errorMsg);
              }
            // The buffer grows to twice its size plus the new values, so appends cost amortized
            // linear time.
            if (m_fileCmdCurStreamInx + parsedInts.Length > m_fileCmdCurStreamI.Length)
              {
              Array.Resize(ref m_fileCmdCurStreamI, 2 * m_fileCmdCurStreamI.Length +
                                 parsedInts.Length);
              }
            Array.Copy(parsedInts, 0, m_fileCmdCurStreamI, m_fileCmdCurStreamInx, parsedInts.Length);
            m_fileCmdCurStreamInx += parsedInts.Length;
            }
          else
            {
            byte[] parsedBytes = null;
            retVal = Util.ParseByteRadixList (fileLines[lineInx], "", m_fileCmdHexRadix ? 16 : 10, out parsedBytes);
            if (retVal < 0)
              {
              return BuildErr(ERR.m_errorMsg);
              }
            // The extra 3 entries keep room for the ECC, CRC and pad bytes that
            // AddComponentFileCmd appends in place.
            if (m_fileCmdCurStreamInx + parsedBytes.Length + 3 > m_fileCmdCurStreamB.Length)
              {
              Array.Resize(ref m_fileCmdCurStreamB, 2 * m_fileCmdCurStreamB.Length +
                                 parsedBytes.Length);
              }
            Array.Copy(parsedBytes, 0, m_fileCmdCurStreamB, m_fileCmdCurStreamInx, parsedBytes.Length);
            m_fileCmdCurStreamInx += parsedBytes.Length;
            }
          }
        }

      // This check also runs at the end of each nested file, so a loop cannot span files.
      if (m_fileCmdLoopLvl >= 0)
        {
        return BuildErr("Error: end of file reached with open loop(s) (need LOOP_END)");
        }

      // Flushes the last pending command of this file. After a nested FILE call the caller then
      // sets m_fileCmdCurCmd to -1.
      if (m_fileCmdCurCmd >= 0)
        {
        InitErr (fn, m_fileCmdCurCmdLineInx, m_fileCmdCurCmdLine);
        if (m_fileCmdCurCmd == CMD_LP_STATES)
          {
          retVal = AddComponentFileCmd(m_fileCmdCurCmd, m_fileCmdCurArg, m_fileCmdCurDur,
                  m_fileCmdCurStreamI, m_fileCmdCurStreamInx, m_fileCmdPad, m_fileCmdScramble);
          }
        else
          {
          retVal = AddComponentFileCmd(m_fileCmdCurCmd, m_fileCmdCurArg, m_fileCmdCurDur,
                  m_fileCmdCurStreamB, m_fileCmdCurStreamInx, m_fileCmdPad, m_fileCmdScramble);
          }
        if (retVal < 0)
          {
          return retVal;
          }
        }
      return (0);
      }

    /// <summary>
    /// Adds a repeating test pattern whose elements start at pkt[8]. Function 0 repeats bytes
    /// through AddHSData. Any other function repeats 3-bit symbols, and function 2 puts them in a
    /// raw-state segment.
    /// </summary>
    public int AddTGR(int function, int parmCnt, int loopCnt, byte[] pkt)
      {
      bool hsRawMode = (function == 2);
      int dataInx = 8; // send, data, dataRate, repl, <seq...>

      byte[] seqBytes;
      int seqInx;
      int retVal;
      CPhySeg phySeg;

      if (parmCnt <= 0)
        {
        return ERR.RErr (-108, "Error: TGR sequence requires at least one element");
        }

      phySeg = GetCurHSPhySeg(true, hsRawMode);

      if (function == 0)
        {
        // An odd element count is doubled so bytes come in pairs. With 3 elements, seqLen is 6,
        // and the pairs (p0,p1), (p2,p0), (p1,p2) are written once for each lane in turn.
        int seqLen = ((parmCnt & 1) != 0) ? 2 * parmCnt : parmCnt;
        seqBytes = new byte[seqLen * m_activeLaneCnt];
        seqInx = 0;
        for (var i = 0; i < seqLen; i += 2)
          {
          for (var lane = 0; lane < m_activeLaneCnt; ++lane)
            {
            seqBytes[seqInx++] = pkt[dataInx + i % parmCnt];
            seqBytes[seqInx++] = pkt[dataInx + (i + 1) % parmCnt];
            }
          }

        if (loopCnt == 0)
          {
          // The default repeat count is 1 + 64/parmCnt, doubled when both that count and parmCnt
          // are odd. For example, 3 elements give 22 repeats and 5 elements give 13, doubled to
          // 26.
          loopCnt = 1 + 64 / parmCnt;
          if ((parmCnt & 1) != 0 && (loopCnt & 1) != 0)
            {
            loopCnt *= 2;  // keep odd/even parity the same if parmCnt is odd
            }
          }
        else  // explicit loopCnt specified - confirm it is long enough
          {
          // An explicit count must give an even total of at least 64 bytes.
          var totalLen = loopCnt * parmCnt;
          if ((totalLen & 1) == 1)
            {
            return ERR.RErr (-108,
              "Error: total bytes for TGR data sequence must be even");
            }
          if (totalLen < 64)
           {
            return ERR.RErr (-108,
              "Error: total (loop unrolled) bytes for TGR data sequence must be >= 64");
            }
          }

        // Each pass emits seqLen/parmCnt repeats, so 3 elements with 22 repeats take 11 passes.
        for (var rep = 0; rep < loopCnt; rep += seqLen / parmCnt)
          {
          retVal = phySeg.AddHSData(seqBytes, null, seqBytes.Length, null);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else
        {
        if (loopCnt == 0)
          {
          // Addition binds tighter than &, so this is (16 + 256/parmCnt) rounded down to a
          // multiple of 16. For example, 3 elements give 101 & ~15 = 96, and 7 elements give 48,
          // raised to 64 because 48*7/16 = 21 is odd.
          loopCnt = 16 + 256 / parmCnt & ~0xf;
          if ((loopCnt * parmCnt / 16 & 1) == 1)
            {
            loopCnt += 16;  // keep odd parity from above...
            }
          }
        else  // explicit loopCnt specified - confirm it is long enough
          {
          var totalSyms = loopCnt * parmCnt;
          if (totalSyms < 256)
           {
            return ERR.RErr (-108,
              "Error: total (loop unrolled) symbols for TGR data sequence must be >= 256");
            }
          }
        for (var rep = 0; rep < loopCnt; ++rep)
          {
          for (var parm = 0; parm < parmCnt; ++parm)
            {
            for (var lane = 0; lane < m_activeLaneCnt; ++lane)
              {
              // Each element byte is added as one 3-bit symbol to every active lane.
              phySeg.m_hsData[lane].AddData(pkt[dataInx + parm], 3);
              }
            }
          }
        }
      return(0);
      }

    /// <summary>
    /// Generates a per-lane PN pattern with a two-tap LFSR and adds it as HS bytes. pnSel picks the
    /// taps and the default length of 2^n-1 16-bit words. Seeds are read for four lanes. A seed of
    /// -1 marks that lane in m_PRBSClkLaneMask.
    /// </summary>
    public int AddPNSeq(int pnSel, int[] seed, int wordCnt)
      {
      bool useDefLen = (wordCnt == 0);
      int tap1, tap2;



      if (pnSel == 2)
        {
        if (wordCnt == 0)
          {
          wordCnt = (1 << 18) - 1;
          }
        tap1 = 17;
        tap2 = 10;
        }
      else if (pnSel == 1)
        {
        if (wordCnt == 0)
          {
          wordCnt = (1 << 11) - 1;
          }
        tap1 = 10;
        tap2 = 8;
        }
      else if (pnSel == 0)
        {
        if (wordCnt == 0)
          {
          wordCnt = (1 << 9) - 1;
          }
        tap1 = 8;
        tap2 = 4;
        }
      else if (pnSel == 3)
        { // 7
        if (wordCnt == 0)
          {
          wordCnt = (1 << 7) - 1;
          }
        tap1 = 6; // 7
        tap2 = 0;
        }
      else
        {
        return ERR.RErr (-1, "Invalid PN sequence ID (" + pnSel + ").  Expected 0-2");
        }

      // The seeds are copied so the caller's array still holds -1 markers for the mask check
      // below.
      int[] localSeed = new int[] {seed[0], seed[1], seed[2], seed[3]};

      byte[] pnBytes = new byte[2 * wordCnt * m_activeLaneCnt];

      int seqInx = 0;

      // With the default length the generator runs twice. seqInx restarts at 0, so the second pass
      // overwrites the buffer with words that continue from the LFSR state left by the first.
      for (var seqCnt = 0; seqCnt < 2; ++seqCnt)
        {
        seqInx = 0;
        for (var wordInx = 0; wordInx < wordCnt; ++wordInx)
          {
          for (var lane = 0; lane < m_activeLaneCnt; ++lane)
            {
            // Each word is written low byte first, and the register is then stepped 16 times. Bits
            // above bit 15 are not masked off; only bits tap1, tap2 and the low 16 are read.
            pnBytes[seqInx++] = (byte) ((localSeed[lane] >> 0) & 255);
            pnBytes[seqInx++] = (byte) ((localSeed[lane] >> 8) & 255);

            for (var bit = 0; bit < 16; ++bit)
              {
              var calcBit = ((localSeed[lane] >> tap1) & 0x1) ^
                            ((localSeed[lane] >> tap2) & 1);
              localSeed[lane] = (localSeed[lane] << 1 | calcBit);
              }
            }
          }
        if (!useDefLen)  // only do second sequence if default length is used...
          {
          break;
          }
        }

      CPhySeg phySeg = GetCurHSPhySeg(true, false);
      var retVal = phySeg.AddHSData(pnBytes, null, seqInx, null);

      phySeg.m_PRBSClkLaneMask = 0;
      for (var lane = 0; lane < m_activeLaneCnt; ++lane)
        {
        // Lanes flagged here output the fixed PRBSPattern in BuildVecDataForHSPhySeg instead of
        // their data.
        if (seed[lane] == -1)
          {
          phySeg.m_PRBSClkLaneMask |= (1 << lane);
          }
        }

      return retVal;
      }

    /// <summary>
    /// Builds four LP words, entry[0] to entry[3], holding LP00, LP01, LP10 and LP11 in the lanes
    /// of laneMask and LP11 in the other lanes. It adds marks for entry[2] and entry[1], then the 8
    /// bits of 0x78 LSB first (1 gives entry[2], 0 gives entry[1]), each mark followed by entry[0].
    /// Then it adds an entry[0] command symbol with command 6, entry[2] for m_serUI[5] and entry[3]
    /// for m_serUI[0]. A mask with none of its low 4 bits set is rejected.
    /// </summary>
    public int AddULPS(int laneMask)
      {
      int retVal, pktInx;

      if ((laneMask & 0xf) == 0)
        {
        return ERR.RErr (-1, "AddULPS: error laneMask must have at least one bit set");
        }

      int spb = 3; // BitsPerLPSegmentSymbol = 3
      int[] S11out = new int[] {0, 1, 4, 7};
      int[] entry = new int[4];
      for (int segInx = 0; segInx < 4; ++segInx)
        {
        for (int laneInx = 0; laneInx < 4; ++laneInx)
          {
          if (laneMask.IsBitSet(laneInx))
            {
            entry[segInx] |= S11out[segInx] << laneInx * spb;
            }
          else
            {
            entry[segInx] |= 7 << laneInx * spb; // LP-11
            }
          }
        }

      CPhySeg phySeg = GetCurLPPhySeg(true);

      retVal = AddMark (phySeg, entry[2], entry[0], true);
      if (retVal < 0)
        {
        return retVal;
        }

      retVal = AddMark (phySeg, entry[1], entry[0], true);
      if (retVal < 0)
        {
        return retVal;
        }

      pktInx = 0x78;
      for(var burstInx = 0; burstInx < 8; ++burstInx)
        {
        var sym = (((pktInx & 0x1) == 1) ? entry[2] : entry[1]);

        retVal = AddMark (phySeg, sym, entry[0], true);
        if (retVal < 0)
          {
          return retVal;
          }
        pktInx >>= 1;
        }

      retVal = phySeg.AddLPSym(entry[0], SERIALIZER_CMD_REPL, 6);
      if (retVal < 0)
        {
        return retVal;
        }

      retVal = phySeg.AddLPSym(entry[2], m_timing.m_serUI[5], 0x0);
      if (retVal < 0)
        {
        return retVal;
        }

      retVal = phySeg.AddLPSym(entry[3], m_timing.m_serUI[0], 0x0);
      if (retVal < 0)
        {
        return retVal;
        }

      return (0);
      }

    public byte[] VecData
      {
      get { return m_vecData; }
      }

    public double HSBitRate
      {
      get { return m_timing.m_hsBitRate; }
      }

    /// <summary>
    /// Treats every 8 bytes of vecData as one record with one inhibit flag in inhData. Each run of
    /// records with inhibit 0 is an HS block, decoded when the flag rises again; a block still open
    /// at the end is not decoded. Returns -1 when state-to-symbol mapping fails, the negative
    /// RxMapData result on a decode error, and 0 otherwise.
    /// </summary>
    public int DecodeVecData (byte[] vecData, byte[] inhData)
      {
      int retVal = 0;
      int hsRecCnt = vecData.Length / 8;
      bool lastVal = true;
      int firstHS = 0;

      // collect HS block
      for (int recInx = 0; recInx < hsRecCnt; ++recInx)
        {
        bool inhibit = (inhData[recInx] == 1);
        if (!inhibit && lastVal)  // transition 1->0
          {
          firstHS = recInx;
          lastVal = inhibit;
          }
        else if (inhibit && !lastVal) // transition 0->1
          {
          lastVal = inhibit;
          int hsCnt = recInx - firstHS;
          byte[] rxStates = new byte[hsCnt];
          for (int stateInx = 0; stateInx < rxStates.Length; ++stateInx)
            {
            int recByteInx = 8 * (firstHS + stateInx);
            // The low 6 bits of a record's first byte hold three 2-bit levels, and pairwise
            // comparison gives a 3-bit state. For example, 0x24 gives levels 2, 1 and 0, which
            // makes state 6.
            int val3 = (vecData[recByteInx] >> 4) & 0x3;
            int val2 = (vecData[recByteInx] >> 2) & 0x3;
            int val1 = (vecData[recByteInx]) & 0x3;
            byte lp11States =  0;
            if (val3 > val2)
              {
              lp11States |= (byte)(1 << 2);
              }
            if (val2 > val1)
              {
              lp11States |= (byte)(1 << 1);
              }
            if (val1 > val3)
              {
              lp11States |= (int)(1 << 0);
              }
            rxStates[stateInx] = lp11States;
            }
          // prevLP11Sym starts as the complement of the first state.
          int prevLP11Sym = ~rxStates[0] & 0x07;
          byte[] syms = CPhyMap.MapStatesToSyms(rxStates, rxStates.Length, ref prevLP11Sym);
          if (syms == null)
            {
            return -1;
            }
          int symInx = 0;
          if (m_timing.m_preSyncPost[0].FindSyncPos(syms, syms.Length, ref symInx))
            {
            int[] rxStateBlock = new int[7];
            int hsSymsPerState = m_timing.m_preSyncPost[0].m_syncSymCnt;
            int dataSymCnt = syms.Length - (symInx + hsSymsPerState);
            byte[] decData = new byte[2 * (dataSymCnt / hsSymsPerState)];
            int decodedVal = 0;
            int decInx = 0;
            // Each step decodes a 7-symbol block into 16 bits, stored low byte first. The loop
            // stops 7 symbols before the end.
            for (int i = symInx + hsSymsPerState; i < syms.Length - rxStateBlock.Length;
                    i += hsSymsPerState)
              {
              for (int j = 0; j < rxStateBlock.Length; ++j)
                {
                rxStateBlock[j] = syms[i + j];
                }
              retVal = CPhyMap.RxMapData(rxStateBlock, ref decodedVal);
              if (retVal < 0)
                {
                return retVal;
                }
              decData[decInx++] = (byte)(decodedVal & 0xFF);
              decData[decInx++] = (byte)((decodedVal >> 8) & 0xFF);
              }
            }
          }
        }
      return 0;
      }

    /// <summary>
    /// 0xfc is the format byte that WriteBinGenFileHdr writes at offset 0. A read failure or empty
    /// file gives false.
    /// </summary>
    public static bool IsBinaryGenFile (string fn)
      {
      byte[] binaryFilePreamble;
      if (FileIO.FileReadBytes(fn, 0, 1, out binaryFilePreamble) < 0)
        {
        return false;
        }
      if (binaryFilePreamble == null || binaryFilePreamble.Length < 1)
        {
        return false;
        }
      return (binaryFilePreamble[0] == 0xfc);
      }

    /// <summary>
    /// In a packed LP record, bits 248-255 hold the symbol count and each lane has a 48-bit field
    /// of 3-bit symbols starting at bit 48*lane.
    /// </summary>
    public static int WritePackedLPRecord (RecParseArgs args)
      {
      int retVal;
      byte[] recData = args.recData;
      int recInx = args.recByteInx;
      
      var activeLaneCnt = args.activeLaneCnt;

      int packLPReplCnt = (int)recData.GetField (recInx, 248, 8);

      long[] laneSyms = new long[activeLaneCnt];
      for(int laneInx = 0; laneInx < activeLaneCnt; ++laneInx)
        {
        laneSyms[laneInx] = (long)recData.GetField (recInx, 48 * laneInx, 48);
        }

      retVal = WritePackedLPRecordToString(args, packLPReplCnt, laneSyms);
      if (retVal < 0)
        {
        return retVal;
        }
      retVal = WritePackedLPRecordToFile(args, packLPReplCnt, laneSyms);
      if (retVal < 0)
        {
        return retVal;
        }
      return 0;
      }

    /// <summary>
    /// Layout of a 32-byte LP record: up to eight 12-bit symbols from byte 0, eight 14-bit counts
    /// from byte 12, byte 29 with trigger command, trigger symbol and discard bits, byte 30 with
    /// serializer command, record type, insert, single-symbol and raw bits, and byte 31 with the
    /// symbol count. FinishRecord writes the same layout.
    /// </summary>
    public static int WriteLPRecord (RecParseArgs args)
      {
      int retVal;
      byte[] recData = args.recData;
      int recInx = args.recByteInx;
      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      int recNum = recInx / serReplCnt;

      int symCnt = (int)recData.GetField (recInx, 248, 8);
      int singleSymRec = (int)recData.GetField (recInx, 246, 1);
      int serCmd = (int)recData.GetField (recInx, 240, 3);
      int insert = (int)recData.GetField (recInx, 245, 1);
      int discard = (int)recData.GetField (recInx, 238, 1);
      int trigCmd = (int)recData.GetField (recInx, 232, 3);
      int trigCmdSym = (int)recData.GetField (recInx, 235, 3);

      int[] lpSyms = new int[8];
      int[] lpSymCnt = new int[8];

      for(int lpSym = 0; lpSym < symCnt; ++lpSym)
        {
        lpSyms[lpSym] = (int)recData.GetField (recInx, 12 * lpSym, 12);
        lpSymCnt[lpSym] = (int)recData.GetField (recInx + 12, 14 * lpSym, 14);
        }

      retVal = WriteLPRecordToString(args, symCnt, singleSymRec, serCmd, insert, discard,
          trigCmd, trigCmdSym, lpSyms, lpSymCnt);
      if (retVal < 0)
        {
        return retVal;
        }
      retVal = WriteLPRecordToFile(args, symCnt, trigCmd, serCmd, lpSyms, lpSymCnt);
      if (retVal < 0)
        {
        return retVal;
        }

      return 0;
      }

    /// <summary>
    /// Reads four 48-bit lane slots of 16 symbols each. A raw record uses them as states directly.
    /// Otherwise each 16-symbol chunk is decoded and mapped through args.curLaneStates, which
    /// carries each lane's state from record to record. A lane with more than 16 symbols uses the
    /// following slots. With 2 lanes, lane 1 starts at slot 2, so 16 symbols use slots 0 and 2 and
    /// 32 symbols use slots 0-1 and 2-3.
    /// </summary>
    public static int WriteHSRecord (RecParseArgs args)
      {
      int retVal;
      ulong[] laneSyms = new ulong[4];
      ulong[] decodeSyms = new ulong[4];
      ulong[] states = new ulong[4];
      byte[] recData = args.recData;
      int recInx = args.recByteInx;

      var activeLaneCnt = args.activeLaneCnt;

      int symCnt = (int)recData.GetField (recInx, 248, 8);
      int rawFlag = (int)recData.GetField (recInx, 247, 1);

      for(int laneInx = 0; laneInx < 4; ++laneInx)
        {
        laneSyms[laneInx] = (ulong)recData.GetField (recInx, 48 * laneInx, 48);
        }

      if (rawFlag == 1)
        {
        states = laneSyms;
        }
      else
        {
        int t = 0;
        for (int s = 0; s < activeLaneCnt; s++)
          {
          if (s == 1 && activeLaneCnt == 2) // skip the second lane used only for serializer in 1-lane mode
            {
            t = 2;
            }
          int symCntTemp = symCnt;
          while (symCntTemp > 0)
            {
            var thisSymCnt = ((symCntTemp > 16) ? 16 : symCntTemp);

            retVal = CPhyMap.DecodeSymsRel(laneSyms[t], thisSymCnt, ref decodeSyms[t]);
            if (retVal < 0)
              {
              return ERR.RErr(-1, "WriteHSRecord: error decoding relative symbols");
              }
            retVal = CPhyMap.MapSymsToStates(decodeSyms[t], thisSymCnt, ref states[t], ref args.curLaneStates[s]);
            if (retVal < 0)
              {
              return ERR.RErr(-1, "WriteHSRecord: error decoding symbols to states");
              }
            symCntTemp -= thisSymCnt;
            t++;
            }
          }
        }

      retVal = WriteHSRecordToString(args, rawFlag, laneSyms, decodeSyms, states, symCnt);
      if (retVal < 0)
        {
        return retVal;
        }
      retVal = WriteHSRecordToFile(args, rawFlag, states, symCnt);
      if (retVal < 0)
        {
        return retVal;
        }
      args.prevRawFlag = rawFlag;
      return 0;
      }

    /// <summary>
    /// Reads the whole file and parses its header. Records start right after the header. The
    /// integer division drops any partial record at the end.
    /// </summary>
    public int ReadGenFile(string fn, RecParseArgs args)
      {
      int retVal;

      var serReplCnt = NICE_SMALL_SERIALIZER_REPL;

      retVal = FileIO.FileReadBytes(fn, 0, 0, out args.recData);
      if (retVal < 0)
        {
        return retVal;
        }

      retVal = ParseBinaryGenFileHdr(args);
      if (retVal < 0)
        {
        return retVal;
        }

      args.recByteInx = args.hdrLen;
      args.recCnt = (args.recData.Length - args.hdrLen) / serReplCnt;
      return(0);
      }

    /// <summary>
    /// Walks args.recCnt 32-byte records and dispatches on the 2-bit type at bit 243. prevRecType
    /// lets WriteLPRecordToFile emit a mode byte when the record type changes. A range that runs
    /// past the data is rejected before any record is read.
    /// </summary>
    public static int WriteRecords (RecParseArgs args)
      {
      int retVal = 0;
      var serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      byte[] recData = args.recData;

      args.curLaneStates = new int[4];
      args.prevRecType = -1;  // also means the previous LP record hasn't been processed to output
      args.prevRawFlag = 0;

      if (args.recByteInx + serReplCnt * args.recCnt > recData.Length)
        {
        return ERR.RErr (-1, "WriteRecords: invalid decode data range");
        }

      for (int recInx = 0; recInx < args.recCnt; ++recInx)
        {
        int recType = (int)recData.GetField (args.recByteInx, 243, 2);
        if (recType == 1)
          {
          if (args.prevRecType != 1)
            {
            // Each run of HS records starts its decode with state 6 on every active lane.
            for (int i = 0; i < args.activeLaneCnt; ++i)
              {
              args.curLaneStates[i] = 6;
              }
            }
          retVal = WriteHSRecord(args);
          }
        else if (recType == 0)
          {
          retVal = WriteLPRecord(args);
          }
        else if (recType == 2)
          {
          retVal = WritePackedLPRecord(args);
          }
        if (retVal < 0)
          {
          return retVal;
          }
        args.recByteInx += serReplCnt;
        args.prevRecType = recType;
        }
      return 0;
      }

    /// <summary>
    /// Writes a 40-byte header: byte 0 format 0xfc, byte 1 version 1, byte 2 standard, byte 3 lane
    /// count, five int32 values (32, 0, 0, hsRepl, lpEscRepl) and two doubles.
    /// ParseBinaryGenFileHdr reads exactly this layout.
    /// </summary>
    public static int WriteBinGenFileHdr (string fn, int standard, double sampleRate,
                    double hsSymRate, int activeLaneCnt,
                    int hsRepl, int lpEscRepl)
      {
      byte constPreamble = 0x01;
      byte fileFormatByte = 0xfc;
      byte[] genHdr = new byte[64];
      int hdrInx = 0;

      int lpStdRepl, packedLPMaxVal, packedLPMinVal;
      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      lpStdRepl = lpEscRepl;

      packedLPMaxVal = 0;
      packedLPMinVal = 0;

      genHdr[0] = fileFormatByte;
      genHdr[1] = constPreamble;
      genHdr[2] = (byte)standard;
      genHdr[3] = (byte)activeLaneCnt;
      hdrInx = 4;
      Array.Copy (serReplCnt.GetBytes (), 0, genHdr, hdrInx, 4);
      hdrInx += 4;
      Array.Copy (packedLPMaxVal.GetBytes (), 0, genHdr, hdrInx, 4);
      hdrInx += 4;
      Array.Copy (packedLPMinVal.GetBytes (), 0, genHdr, hdrInx, 4);
      hdrInx += 4;
      Array.Copy (hsRepl.GetBytes (), 0, genHdr, hdrInx, 4);
      hdrInx += 4;
      Array.Copy (lpStdRepl.GetBytes (), 0, genHdr, hdrInx, 4);
      hdrInx += 4;
      Array.Copy (sampleRate.GetBytes (), 0, genHdr, hdrInx, 8);
      hdrInx += 8;
      Array.Copy (hsSymRate.GetBytes (), 0, genHdr, hdrInx, 8);
      hdrInx += 8;

      return FileIO.FileWriteBytes (fn, genHdr, hdrInx);
      }

    public static int WritePackedLPRecordToFile (RecParseArgs args, int symCnt, long[] laneSyms)
      {
      if (args.fn == "")
        {
        return(0);
        }
      return (0);
      }

    /// <summary>
    /// Appends only for binary output with a file name. It writes 0xA1 when the previous record was
    /// not LP, then at most one trigger or serializer command byte. Then, for each symbol and each
    /// repeat, it writes one byte per active lane with that lane's 3-bit state. For example, 0xFF9
    /// repeated twice on 2 lanes gives 1, 7, 1, 7.
    /// </summary>
    public static int WriteLPRecordToFile (RecParseArgs args, int symCnt, int trigCmd, int serCmd,
                    int[] lpSyms, int[] lpSymCnt)
      {
      int totalCnt;
      byte[] recBytes;
      int recInx;

      if (args.fn == "")
        {
        return(0);
        }

      if (!args.asciiFile)
        {
        totalCnt = 0;
        for(int symInx = 0; symInx < symCnt; ++symInx)
          {
          totalCnt += lpSymCnt[symInx];
          }
        recBytes = new byte[2 + args.activeLaneCnt * (totalCnt + 1)];
        recInx = 0;
        if (args.prevRecType != 0)
          {
          recBytes[recInx++] = (byte)(CMD_BYTE_FLAG | 0x21);
          }
        if (trigCmd != (0))
          {
          recBytes[recInx++] = (byte) (CMD_BYTE_FLAG | (trigCmd << CMD_ARG_SHIFT) | 0x02);
          }
        else if (serCmd != 0)
          {
          if (serCmd == 1)
            {
            recBytes[recInx++] = (byte)(CMD_BYTE_FLAG | 0x03);
            }
          else if (serCmd == 4)
            {
            recBytes[recInx++] = (byte)(CMD_BYTE_FLAG | 0x04);
            }
          else if (serCmd == 3)
            {
            recBytes[recInx++] = (byte)(CMD_BYTE_FLAG | 0x06);
            }
          else if (serCmd == 2)
            {
            recBytes[recInx++] = (byte)(CMD_BYTE_FLAG | 0x05);
            }
          }

        for(int symInx = 0; symInx < symCnt; ++symInx)
          {
          for(int laneInx = 0; laneInx < lpSymCnt[symInx]; ++laneInx)
            {
            for (int lane = 0; lane < args.activeLaneCnt; ++lane)
              {
              recBytes[recInx++] = (byte)(lpSyms[symInx] >> 3 * lane & 0x7);
              }
            }
          }
        FileIO.FileAppendBytes (args.fn, recBytes, recBytes.Length);
        }
      return (0);
      }

    public static int WriteHSRecordToFile (RecParseArgs args, int rawFlag, ulong[] recStates, int symCnt)
      {
      return(0);
      }

    /// <summary>
    /// Rejects data under 2 bytes, a first byte other than 0xfc (code -310), data shorter than the
    /// 40-byte header, and versions other than 1. hdrSampCnts[0] is fixed at 1, and entries 1 to 4
    /// come from offsets 8 to 20, skipping the int32 at offset 4.
    /// </summary>
    public static int ParseBinaryGenFileHdr (RecParseArgs args)
      {
      var hdrLenMinimum = 4 + 5 * 4 + 2 * 8;
      byte[] recData = args.recData;

      if (recData == null || recData.Length < 2)
        {
        return ERR.RErr (-1, "Invalid .gen file (too short).");
        }

      args.asciiFile = !(recData[0] == 0xfc);

      if (args.asciiFile)
        {
        return ERR.RErr(-310, "Gen file is not binary format (invalid format byte).");
        }

      args.hdrLen = hdrLenMinimum;
      if (recData.Length < args.hdrLen)
        {
        return ERR.RErr (-1, "Invalid binary .gen file (invalid header).");
        }

      args.hdrVersion = recData[1];
      if (args.hdrVersion != 1)
        {
        return ERR.RErr (-1, "Unsupported binary .gen file version (" + args.hdrVersion + ").");
        }
      args.hdrStandard = recData [2];
      args.activeLaneCnt = recData [3];
      args.hdrSampCnts = new int[5];

      args.hdrSampCnts[0] = 1;
      int hdrInx = 8;
      for (var i = 1; i < 5; ++i)
        {
        args.hdrSampCnts[i] = BitConverter.ToInt32(recData, hdrInx);
        hdrInx += 4;
        }
      args.hdrSampleRate = BitConverter.ToDouble(recData, hdrInx);
      hdrInx += 8;
      args.hdrHSSymRate = BitConverter.ToDouble(recData, hdrInx);
      hdrInx += 8;

      return 0;
      }

    public int ParseLPFileBytes (RecParseArgs args)
      {
      byte[] recData = args.recData;
      int recByteInx = args.recByteInx;
      int i = recData.Length;

      return(0);
      }

    /// <summary>
    /// Does nothing unless a text buffer is attached; otherwise it writes a separator line.
    /// </summary>
    public static int InitRecordToString (RecParseArgs args)
      {
      if (args.decStr == null)
        {
        return(0);
        }

      args.decStr.AppendLine("-----------------------------------------------------");

      return (0);
      }

    /// <summary>
    /// Prints each lane's 48-bit field as 3-bit symbols, at most 16 per lane. The lastSym counter
    /// is shared across lanes, so symCnt symbols are printed in total.
    /// </summary>
    public static int WritePackedLPRecordToString (RecParseArgs args, int symCnt, long[] laneSyms)
      {
      int recNum, lastSym;

      if (args.decStr == null)
        {
        return(0);
        }

      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      recNum = args.recByteInx / serReplCnt;

      var activeLaneCnt = laneSyms.Length;

      args.decStr.AppendLine("Rec #" + recNum + ": (PACKED LP)");
      args.decStr.AppendLine("Symbol count: " + symCnt ) ;

      lastSym = 0;

      for(var laneInx = 0; laneInx < activeLaneCnt; ++laneInx)
        {
        args.decStr.Append ("Segment " + laneInx + " Syms: ");
        for(int symInx = 0; symInx < 16; ++symInx)
          {
          if (lastSym < symCnt)
            {
            args.decStr.Append(((laneSyms[laneInx] >> 3 * symInx) & 7).ToString());
            if (++lastSym < symCnt - 1)
              {
              args.decStr.Append(", ");
              }
            }
          }
        args.decStr.AppendLine();
        }

      args.decStr.AppendLine();

      return 0;
      }

    /// <summary>
    /// Prints the raw 3-bit fields of each lane. For records that are not raw it also prints the
    /// decoded and state values, read from the same slot layout as WriteHSRecord.
    /// </summary>
    public static int WriteHSRecordToString (RecParseArgs args, int rawFlag,
                        ulong[] laneSyms, ulong[] decodeSyms, ulong[] states, int symCnt)
      {
      int recNum;

      if (args.decStr == null)
        {
        return(0);
        }

      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      recNum = args.recByteInx / serReplCnt;

      args.decStr.AppendLine("Rec #" + recNum + ": (HS)");
      args.decStr.AppendLine("Symbol count: " + symCnt) ;

      if (rawFlag != 0)
        {
        args.decStr.AppendLine("Flags: RawStates");
        }
      else
        {
        args.decStr.AppendLine("Flags: None");
        }

      int k = 0;
      for (var lane = 0; lane < args.activeLaneCnt; ++lane)
        {
        args.decStr.Append ("Lane " + lane + " Rel Syms: ");
        if (symCnt > 16)
          {
          args.decStr.AppendLine("");
          }
        for (int sym = 0; sym < symCnt; ++sym)
          {
          // Symbols past 16 continue in the next 48-bit word, so k moves on every 16 symbols and
          // once more at the end of each lane; in two-lane mode lane 1 starts at slot 2.
          args.decStr.Append(((laneSyms[k] >> 3 * (sym % 16)) & 7).ToString());
          if (sym < symCnt - 1)
            {
            args.decStr.Append(", ");
            }
          if (sym % 16 == 15 && sym < symCnt - 1)
            {
            k++;
            args.decStr.AppendLine();
            }
          }
        k = (args.activeLaneCnt == 2) ? 2 : k + 1;
        args.decStr.AppendLine();
        }

      if (rawFlag == 0)
        {
        k = 0;
        for (int lane = 0; lane < args.activeLaneCnt; ++lane)
          {
          args.decStr.Append ("Lane " + lane + " Act Syms: ");
          if (symCnt > 16)
            {
            args.decStr.AppendLine("");
            }
          for (int sym = 0; sym < symCnt; ++sym)
            {
            args.decStr.Append(((decodeSyms[k] >> 3 * (sym % 16)) & 7).ToString());
            if (sym < symCnt - 1)
              {
              args.decStr.Append(", ");
              }
            if (sym % 16 == 15 && sym < symCnt - 1)
              {
              k++;
              args.decStr.AppendLine();
              }
            }
          k = (args.activeLaneCnt == 2) ? 2 : k + 1;
          args.decStr.AppendLine();
          }
        k = 0;
        for (int lane = 0; lane < args.activeLaneCnt; ++lane)
          {
          args.decStr.Append ("Lane " + lane + " States: ");
          if (symCnt > 16)
            {
            args.decStr.AppendLine("");
            }
          for (int sym = 0; sym < symCnt; ++sym)
            {
            args.decStr.Append(((states[k] >> 3 * (sym % 16)) & 7).ToString());
            if (sym < symCnt - 1)
              {
              args.decStr.Append(", ");
              }
            if (sym % 16 == 15 && sym < symCnt - 1)
              {
              k++;
              args.decStr.AppendLine();
              }
            }
          k = (args.activeLaneCnt == 2) ? 2 : k + 1;
          args.decStr.AppendLine();
          }
        }
      args.decStr.AppendLine();

      return 0;
      }

    /// <summary>
    /// The flags line lists each set field separated by commas, or "None" when none is set. Lane
    /// symbols are read from the 3-bit field at 3*lane of each 12-bit symbol.
    /// </summary>
    public static int WriteLPRecordToString (RecParseArgs args, int symCnt, int singleSymRec,
                                      int serCmd, int insert, int discard,
                                      int trigCmd, int trigCmdSym,
                                      int[] lpSyms, int[] lpSymCnt)
      {
      int recNum;
      if (args.decStr == null)
        {
        return (0);
        }

      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      recNum = args.recByteInx / serReplCnt;

      var activeLaneCnt = args.activeLaneCnt;
      bool isFirstFlag = true;

      args.decStr.AppendLine("Rec #" + recNum + ": (LP)");
      args.decStr.AppendLine("Symbol count: " + symCnt) ;

      args.decStr.Append("Flags: ");
      if (singleSymRec != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("SingleSym");
        }
      if (serCmd != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("SerCmd (" + serCmd + ")");
        }
      if (insert != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("Insert");
        }
      if (discard != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("Discard");
        }
      if (trigCmd != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("TrigCmd (" + trigCmd + ")");
        }
      if (trigCmd != 0)
        {
        if (!isFirstFlag) args.decStr.Append(", ");
        isFirstFlag = false;
        args.decStr.Append("TrigCmdSym (" + trigCmdSym + ")");
        }
      if (isFirstFlag)
        {
        args.decStr.Append("None");
        }
      args.decStr.AppendLine();

      args.decStr.Append("Symbol Counts: ");
      for(int symInx = 0; symInx < symCnt; ++symInx)
        {
        args.decStr.Append(lpSymCnt[symInx]);
        if (symInx < symCnt - 1)
          {
          args.decStr.Append (", ");
          }
        }
      args.decStr.AppendLine();

      for(int laneInx = 0; laneInx < activeLaneCnt; ++laneInx)
        {
        args.decStr.Append ("Lane " + laneInx + " Syms: ");
        for(int symInx = 0; symInx < symCnt; ++symInx)
          {
          args.decStr.Append(((lpSyms[symInx] >> 3 * laneInx) & 0x7).ToString());
          if (symInx < symCnt - 1)
            {
            args.decStr.Append (", ");
            }
          }
          args.decStr.AppendLine();
        }

      args.decStr.AppendLine();

      return(0);
      }
    
    // ******** Public CPhySegmentList Functions ***********

    public CPhyData (int laneCnt, int subLinkCnt)
      {
      m_timing = new CPhyTiming("Default", 106.0, 10.0E6);
      Init(m_timing, laneCnt, subLinkCnt);
      }

    /// <summary>
    /// Copies only the timing and the lane and sub-link counts; Init starts with no segments.
    /// </summary>
    public CPhyData (CPhyData src)
      {
      m_timing = new CPhyTiming(src.m_timing.m_name, src.m_timing);
      Init(m_timing, src.m_activeLaneCnt, src.m_subLinkCnt);
      }

    public void Init()
      {
      Init(m_timing, m_activeLaneCnt, m_subLinkCnt);
      return;
      }

    /// <summary>
    /// Clears all segments and vector data, then re-measures SOT and EOT with the given timing.
    /// GC.Collect runs after the large segment and vector buffers are dropped.
    /// </summary>
    public void Init (CPhyTiming timing, int laneCnt, int subLinkCnt)
      {
      m_timing = timing;
      m_activeLaneCnt = laneCnt;
      m_subLinkCnt = subLinkCnt;
      m_phySegs.Clear();
      MeasureSOTEOT();
      m_vecData = null;
      GC.Collect();
      return;
      }

    /// <summary>
    /// The last segment in m_phySegs is the current one.
    /// </summary>
    public CPhySeg GetCurPhySeg()
      {
      if (m_phySegs.Count == 0)
        {
        return null;
        }
      return m_phySegs[m_phySegs.Count - 1];
      }

    /// <summary>
    /// Reuses the current LP segment unless it holds more than 1&lt;&lt;24 entries in m_lpData.
    /// With enableNew false it returns null instead of starting a new segment.
    /// </summary>
    public CPhySeg GetCurLPPhySeg(bool enableNew)
      {
      CPhySeg retSeg = GetCurPhySeg();
      if (retSeg != null && !retSeg.m_HSSeg && retSeg.m_lpData.Length > 16777216)  // (1 << 24)
        {
        retSeg = null;
        }
      if (retSeg == null || retSeg.m_HSSeg)
        {
        if (enableNew)
          {
          return NewPhySeg(false, false);
          }
        else
          {
          return null;
          }
        }
      return retSeg;
      }

    /// <summary>
    /// The current segment is reused only if it is HS with the same raw-state setting, so switching
    /// between raw and compiled data starts a new segment.
    /// </summary>
    public CPhySeg GetCurHSPhySeg(bool enableNew, bool rawStates)
      {
      CPhySeg retSeg = GetCurPhySeg();
      if (retSeg == null || !retSeg.m_HSSeg || retSeg.m_rawHSStates != rawStates)
        {
        if (enableNew)
          {
          return NewPhySeg(true, rawStates);
          }
        else
          {
          return null;
          }
        }
      return retSeg;
      }

    /// <summary>
    /// A new segment starts at lane 0's serializer UI position in the previous one, and the
    /// previous segment is closed here.
    /// </summary>
    public CPhySeg NewPhySeg(bool HSSeg, bool rawStates)
      {
      int startSerUI = 0;
      CPhySeg newPhySeg = GetCurPhySeg();
      if (newPhySeg != null)
        {
        startSerUI = newPhySeg.GetSerUIPos(0);
        newPhySeg.Close();
        }
      if (HSSeg)
        {
        newPhySeg = new CPhySeg (m_activeLaneCnt, startSerUI, m_hsReplCnt, rawStates, INITIAL_HS_SEG_SIZE);
        }
      else
        {
        newPhySeg = new CPhySeg (m_activeLaneCnt, startSerUI, INITIAL_LP_SEG_SIZE);
        }
      m_phySegs.Add(newPhySeg);
      return newPhySeg;
      }

    /// <summary>
    /// Does the same as NewPhySeg(true, rawStates).
    /// </summary>
    public CPhySeg NewHSPhySeg(bool rawStates)
      {
      int startSerUI = 0;
      CPhySeg retSeq = GetCurPhySeg();

      if (retSeq != null)
        {
        startSerUI = retSeq.GetSerUIPos(0);
        retSeq.Close();
        }
      retSeq = new CPhySeg(m_activeLaneCnt, startSerUI, m_hsReplCnt, rawStates, INITIAL_HS_SEG_SIZE);
      m_phySegs.Add(retSeq);
      return retSeq;
      }

    /// <summary>
    /// The next three helpers round a UI count to a multiple of 7. For example, UITrunc7(13) = 7,
    /// UIRound7(10) = 7 (7/2 is 3 in integer math) and UICeil7(8) = 14.
    /// </summary>
    public int UITrunc7(int UI)
      {
      return 7 * (UI / 7);
      }

    public int UIRound7(int UI)
      {
      return 7 * ((UI + 7/2) / 7);
      }

    public int UICeil7(int UI)
      {
      return 7 * ((UI + 7 - 1) / 7);
      }

    /// <summary>
    /// The multiple-of-8 versions: for example, UITrunc8(15) = 8, UIRound8(12) = 16 and UICeil8(9)
    /// = 16.
    /// </summary>
    public int UITrunc8(int UI)
      {
      return 8 * (UI / 8);
      }

    public int UIRound8(int UI)
      {
      return 8 * ((UI + 8/2) / 8);
      }

    public int UICeil8(int UI)
      {
      return 8 * ((UI + 8 - 1) / 8);
      }

    public int PktQuantUI(int UI)
      {
      return 7 * ((UI + 7/2) / 7);
      }

    /// <summary>
    /// Rounds up to a multiple of 2 bytes per active lane. With 4 lanes, 13 bytes become 16.
    /// </summary>
    public int BytesInPktCeil(int byteCnt)
      {
      int serBits = 2 * m_activeLaneCnt;
      return serBits * ((byteCnt + serBits - 1) / serBits);
      }

    /// <summary>
    /// Each 7 UI carries one 16-bit word per lane. With 2 lanes, 20 UI gives 2*(int)5.71 = 10
    /// bytes.
    /// </summary>
    public int PktBytesInUITrunc(int UI)
      {
      double retVal = m_activeLaneCnt * (UI / 7.0);
      return 2 * (int)retVal;
      }

    public int PktBytesInUIRound(int UI)
      {
      double retVal = m_activeLaneCnt * (UI / 7.0);
      return 2 * (int) (retVal + 0.5);
      }

    /// <summary>
    /// Adding 0.5 before Ceiling adds a word even when the division is exact. With 2 lanes, 21 UI
    /// gives Ceiling(6.5) = 7 words, which is 14 bytes.
    /// </summary>
    public int PktBytesInUICeil(int UI)
      {
      double retVal = m_activeLaneCnt * (UI / 7.0);

      return  2 * (int) (Math.Ceiling (retVal + 0.5));
      }

    public int UIInPktCeil(int pktBytes)
      {
      return UIInPktCeil(pktBytes, m_activeLaneCnt);
      }

    /// <summary>
    /// Converts bytes to 16-bit words, spreads them over the lanes rounding up, and gives 7 UI per
    /// word. With 2 lanes, 10 bytes give 5 words, 3 per lane and 21 UI.
    /// </summary>
    public static int UIInPktCeil(int pktBytes, int activeLaneCnt)
      {
      var worksPerLane = ((pktBytes + 1) / 2) / activeLaneCnt;

      var remainder = ((pktBytes + 1) / 2) % activeLaneCnt;
      if (remainder != 0)
        {
        worksPerLane++;
        }
      return 7 * worksPerLane;
      }

    /// <summary>
    /// The truncated version: with 2 lanes, 10 bytes give 2 words per lane and 14 UI.
    /// </summary>
    public int UIInPktTrunc(int pktBytes)
      {
      var wordsPerLane = ((pktBytes + 1) / 2) / m_activeLaneCnt;
      return (7 * wordsPerLane);
      }

    public int GetSerUIPos()
      {
      return GetSerUIPos(0);
      }

    /// <summary>
    /// Gives 0 when no segment exists yet.
    /// </summary>
    public int GetSerUIPos(int laneInx)
      {
      CPhySeg phySeg = GetCurPhySeg();
      if (phySeg != null)
        {
        return phySeg.GetSerUIPos(laneInx);
        }
      return 0;
      }

    /// <summary>
    /// An empty list counts as aligned.
    /// </summary>
    public bool IsAligned()
      {
      CPhySeg phySeg = GetCurPhySeg();
      if (phySeg == null)
        {
        return true;
        }
      return phySeg.IsAligned();
      }

    public int UIInPeriod(double period)
      {
      return (m_timing.TimeToUI(period));
      }

    /// <summary>
    /// Swaps in an empty segment list, builds a full SOT and records its end position, clears the
    /// list, builds a full EOT and records its end position, then restores the real segments. The
    /// values depend on m_timing, so Init, SetLinkParams and SetTiming call this again.
    /// </summary>
    public int MeasureSOTEOT()
      {
      int retVal;

      List<CPhySeg> tmpPhySegs = m_phySegs;
      m_phySegs = new List<CPhySeg>();

      AddSOT();
      m_SOTSerUI = this.GetSerUIPos();

      m_phySegs.Clear();

      AddEOT();
      m_EOTSerUI = this.GetSerUIPos();

      m_phySegs = tmpPhySegs;

      return 0;
      }

    private int SOTSerUI()
      {
      return m_SOTSerUI;
      }

    private int EOTSerUI()
      {
      return m_EOTSerUI;
      }

    /// <summary>
    /// Divides by the timing object's m_hsReplCnt, not this class's field.
    /// </summary>
    public int SOTEOTUI()
      {
      return SOTEOTSerUI() / m_timing.m_hsReplCnt;
      }

    public int SOTEOTSerUI()
      {
      return SOTSerUI() + EOTSerUI();
      }

    /// <summary>
    /// Keeps the lane count, sub-link count, header format and HS bit rate, and applies the new LP
    /// clock and timing.
    /// </summary>
    public int UpdateLinkParams (double lpClkFreq, CPhyTiming timing)
      {
      SetLinkParams (m_activeLaneCnt, m_subLinkCnt, m_newPHFmt, m_timing.m_hsBitRate, lpClkFreq, timing);
      return(0);
      }

    /// <summary>
    /// The packed LP replication is the HS bit rate times the HS replication divided by the LP
    /// clock, truncated. The timing is rebuilt as a "User" copy, so the caller's object is not
    /// kept.
    /// </summary>
    public void SetLinkParams (int activeLaneCnt, int subLinkCnt, bool newPHFmt,
      double hsBitRate, double lpClkFreq, CPhyTiming timing)
      {
      m_activeLaneCnt = activeLaneCnt;
      m_subLinkCnt = subLinkCnt;
      m_newPHFmt = newPHFmt;
      m_hsReplCnt = CPhyGenInst.GetBitRateRepl (hsBitRate);
      m_packedLPReplCnt = (int)(hsBitRate * m_hsReplCnt / lpClkFreq);
      m_timing = new CPhyTiming("User", hsBitRate, lpClkFreq, timing);
      MeasureSOTEOT();
      return;
      }

    public void SetTiming(CPhyTiming timing)
      {
      m_timing = new CPhyTiming ("User", timing);
      MeasureSOTEOT();
      return;
      }

    public CPhyTiming GetTiming()
      {
      return m_timing;
      }

    /// <summary>
    /// Estimates records for sizing the BuildVecData buffer: 1 + syms/limit per HS segment, with
    /// limits 64, 32, 16 and 16 for 1 to 4 lanes, and 1 + syms/8 per LP segment. For example, 2
    /// lanes with 100 HS symbols give 4 records. Lane counts outside 1 to 4 index past the table.
    /// </summary>
    public int EstRecCnt()
      {
      CPhySeg curSeg;

      int maxHSSymsInRec = new int[] {64, 32, 16, 16}[m_activeLaneCnt-1];

      int estRecCnt = 0;

      for (var segInx = 0; segInx < m_phySegs.Count; ++segInx)
        {
        curSeg = m_phySegs[segInx];
        int segSymCnt = curSeg.SymCnt();
        if (curSeg.m_HSSeg)
          {
          estRecCnt += 1 + (curSeg.SymCnt() / maxHSSymsInRec);
          }
        else
          {
          estRecCnt += 1 + (curSeg.SymCnt() / 8);
          }
        }
      return estRecCnt;
      }

    public bool NextSegIsLP(int phySegInx)
      {
      return (phySegInx < m_phySegs.Count - 1) && !m_phySegs[phySegInx+1].m_HSSeg;
      }

    public bool PrevSegIsLP(int phySegInx)
      {
      return (phySegInx > 0) && !m_phySegs[phySegInx-1].m_HSSeg;
      }

    /// <summary>
    /// Copies a 3-bit LP state into each active lane's field and ORs LP11_L0 into the inactive lane
    /// positions. With 4 lanes, state 1 gives 0x249.
    /// </summary>
    public int BuildActLPSym(int LPSym)
      {
      int actLPSym = LPSym;
      for(int lane = 1; lane < 4; ++lane)
        {
        if (lane < m_activeLaneCnt)
          {
          actLPSym |= LPSym << 3 * lane;
          }
        else
          {
          actLPSym |= (LP11_L0 << 3 * lane);
          }
        }
      return actLPSym;
      }

    /// <summary>
    /// Copies lanes from a record in rec1 into one in rec2, using the type in bits 3-4 of byte 30.
    /// For LP records, two passes of 48 bits each (bytes 0-5 and 6-11, four 12-bit symbols per
    /// pass) move the masked low bits of each symbol, shifted by 2*dstLPLaneStart. For HS records,
    /// 6-byte lane slots are copied to slot dstHSLaneStart; packLane1 first moves slot 2 into slot
    /// 1 in both records. Packed LP records are rejected.
    /// </summary>
    public static int MergeRec(byte[] rec1, int recInx1, int dstLPLaneStart, int dstHSLaneStart, int laneCnt, 
                                      byte[] rec2, int recInx2, bool packLane1)
      {
      int dataField = NICE_SMALL_SERIALIZER_REPL - 2;  // record type field is located at byte position 30
      int recType = (rec1[recInx1 + dataField] >> 3) & 0x3;

      if (recType == 0) // LP record
        {
        long mask = 0;
        long maskForDest = 0;
        long laneBits = (laneCnt == 2) ? 0xf : 0x3;
        int byteFieldShift = 2 * dstLPLaneStart;
        long shiftedLaneBits = (laneBits << byteFieldShift);
        for(int seg = 0; seg < 4; ++seg)
          {
          mask |= (laneBits << (12 * seg));
          maskForDest |= (shiftedLaneBits << (12 * seg));
          }

        dataField = 0;
        for (; dataField <= 6; dataField += 6)
          {
          var srcBits = BitConverter.ToInt64(rec1, recInx1 + dataField) & mask;
          var dstBits = BitConverter.ToInt64(rec2, recInx2 + dataField) & ~maskForDest;
          dstBits |= srcBits << byteFieldShift;


          byte[] newData = BitConverter.GetBytes (dstBits);
          ExtensionMethods.SetBytes(rec2, newData, recInx2 + dataField, 6);
          }
        }

      else if (recType == 1) // HS record
        {
        if (packLane1)
          {
          for(int i = 0; i < 6; ++i)
            {
            rec1[recInx1 + 6 + i] = rec1[recInx1 + 2 * 6 + i];
            rec2[recInx2 + 6 + i] = rec2[recInx2 + 2 * 6 + i];
            }
          }
        for(int i = 0; i < 6 * laneCnt; ++i)
          {
          rec2[recInx2 + 6 * dstHSLaneStart + i] = rec1[recInx1 + i];
          }
        }

      else
        {
        return ERR.RErr (-1, "MergeRec: PACKED_LP record type not supported.");
        }

      return (0);
      }

    /// <summary>
    /// Turns one LP segment into records. Command 0 symbols fill plain LP records of up to 8
    /// symbols. Command 8 symbols fill packed records of up to 32 three-bit symbols. A symbol with
    /// any other command gets its own single-symbol record with a 28-bit count. Moving between
    /// these kinds closes the open record first.
    /// </summary>
    public int BuildVecDataForLPPhySeg(int phySegInx, BelriTia.BitPack bp, ref int extraRecCnt)
      {
      int recInx;
      int lpSym = 0;
      int repl = 0;
      int cmds = 0;
      int[] newLPRecReplVals = new int[8];

      bool scanningPackedLPFlag = false;
      int recSymCnt = 0;

      recInx = bp.GetBytePos();

      CPhySeg phySeg = m_phySegs[phySegInx];
      phySeg.InitReadOut (0);

      while (phySeg.ReadNextLPSym (ref lpSym, ref repl, ref cmds))
        {
        // 16383 is the largest value a 14-bit count field holds. A longer symbol is forced onto
        // the single-symbol path by setting bit 0x200.
        if (repl > 16383)
          {
          cmds |= 0x200;
          }
        if (cmds == 0)
          {
          if (scanningPackedLPFlag)
            { // only final record in packed LP is allowed to have symCnt < 8
            FinishRecord(bp, ref recInx, ref recSymCnt, 2, true);
            scanningPackedLPFlag = false;
            }

          // While the caller still wants extra records, a long symbol is split into 32-count
          // records, each using up one extra. For example, repl 100 with 5 extra wanted gives
          // symsInExtraRecs 3, so two 32-count records are written and 36 remains for the normal
          // record.
          if (extraRecCnt > 0)
            {
            int symsInExtraRecs = repl / NICE_SMALL_SERIALIZER_REPL;
            if (symsInExtraRecs > extraRecCnt + 1)
              {
              symsInExtraRecs = extraRecCnt + 1;
              }

            for (int subRecInx = 0; subRecInx < symsInExtraRecs-1; ++subRecInx)
              {
              bp.AddData (lpSym, CMD_PH);
              newLPRecReplVals[recSymCnt++] = NICE_SMALL_SERIALIZER_REPL;
              FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
              repl -= NICE_SMALL_SERIALIZER_REPL;
              extraRecCnt = extraRecCnt - 1;
              }
            }

          bp.AddData (lpSym, CMD_PH); // [LPSym]
          newLPRecReplVals[recSymCnt] = repl;

          recSymCnt = recSymCnt + 1;
          // The record closes at 8 symbols. While extras are still wanted it closes after this one
          // symbol instead.
          if (recSymCnt == 8) // max symbols/record is 8
            {
            FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
            }
          else if (extraRecCnt > 0)
            {
            FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
            extraRecCnt = extraRecCnt - 1;
            }
          }
        else if (cmds == 8) // packed LP symbol
          {
          if (!scanningPackedLPFlag)
            {
            FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
            scanningPackedLPFlag = true;
            }
          bp.AddData (lpSym, 3);
          recSymCnt = recSymCnt + 1;
          // A packed record closes at 32 symbols, or at 16 while extra records are still wanted.
          if (recSymCnt == NICE_SMALL_SERIALIZER_REPL)
            {
            FinishRecord (bp, ref recInx, ref recSymCnt, 2, true);
            }
          else if (extraRecCnt > 0 && recSymCnt == 16)
            {
            FinishRecord (bp, ref recInx, ref recSymCnt, 2, true);
            extraRecCnt = extraRecCnt - 1;
            }
          }
        else // if it has any other commands it is treated as non-packed LP Segment
          {
          if (scanningPackedLPFlag)
            {
            FinishRecord (bp, ref recInx, ref recSymCnt, 2, true);
            }
          else
            {
            FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
            }
          scanningPackedLPFlag = false;
          // The count is written into a 28-bit field below, and values above 27 bits are rejected.
          if (repl > ((1<<27)-1))
            {
            return ERR.RErr (-108, "BuildVecs: replication count greater than maximum: " + repl);
            }

          if (extraRecCnt > 0)
            {
            int symsInExtraRecs = repl / NICE_SMALL_SERIALIZER_REPL;
            if (symsInExtraRecs > extraRecCnt + 1)
              {
              symsInExtraRecs = extraRecCnt + 1;
              }

            for (int subRecInx = 0; subRecInx < symsInExtraRecs-1; ++subRecInx)
              {
              bp.AddData (lpSym, CMD_PH);
              newLPRecReplVals[recSymCnt++] = NICE_SMALL_SERIALIZER_REPL;
              FinishLPRecord (bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
              repl -= NICE_SMALL_SERIALIZER_REPL;
              extraRecCnt = extraRecCnt - 1;
              }
            }

          bp.AddData (lpSym, CMD_PH); // [LPSym]
          // The 12-bit symbol is written at byte 0 and its 28-bit count from byte 12.
          bp.InitDataInx(recInx + CMD_PH);
          bp.UnckAddData (repl, CMD_WAIT_BTA);

          int serCmd = cmds & 0x07;                   // 0x07
          int trigCmd = (cmds & 0x01c0) >> 6;         // 256+128+64
          bool insert = (cmds & 0x10) == 0x10;        // 16
          bool insertDiscard = (cmds & 0x30) == 0x30; // 16+32
          if (serCmd != 0)
            {
            repl = SERIALIZER_CMD_REPL; // used for singleSym replication count
            }

          // Each symbol may carry only one of the insert, serializer and trigger commands.
          if ((insert && serCmd != 0) || (insert && trigCmd != 0) || (serCmd != 0 && trigCmd != 0))
            {
            return ERR.RErr (-108, "BuildVecs: multiple commands (insert, serCmd, trigCmd) for one symbol ");
            }

          // Setting the count to 1 keeps FinishRecord from treating the record as empty.
          recSymCnt = 1;
          FinishRecord (bp, ref recInx, ref recSymCnt, insert, insertDiscard, serCmd, 0, true, false, trigCmd, true);
          }
        }

      if (scanningPackedLPFlag)
        {
        FinishRecord(bp, ref recInx, ref recSymCnt, 2, true);
        }
      else
        {
        FinishLPRecord(bp, ref recInx, ref recSymCnt, 0, true, newLPRecReplVals);
        }
      return (0);
      }

    /// <summary>
    /// Turns one HS segment into type-1 records. The per-record symbol limit is 64, 32, 16 or 16
    /// for 1 to 4 lanes, and 48 with more than one sub-link. The reader returns up to 16 symbols
    /// per 48-bit slot. Compiled segments are converted from relative symbols before they are
    /// written.
    /// </summary>
    public int BuildVecDataForHSPhySeg (int phySegInx, CPhySegReader reader, BelriTia.BitPack bp, ref int extraRecCnt)
      {
      int recInx;
      int symCnt = 0;

      ulong[] laneSyms = new ulong[4];
      int[] laneSymCnts = new int[4];

      int[] maxRepByNumLanes = new int[] {0, 64, 32, 16, 16};
      int maxSymsInRec = maxRepByNumLanes[m_activeLaneCnt];
      ulong PRBSPattern = 0;

      recInx = bp.GetBytePos();

      // Builds 16 alternating 3-bit symbols, 7 then 4, shifted in from the top, which gives
      // 0xF3CF3CF3CF3C.
      for (int pattInx = 0; pattInx < 16; ++pattInx)
        {
        if ((pattInx & 0x1) == 0)
          {
          PRBSPattern = (PRBSPattern << 3) | 7;
          }
        else
          {
          PRBSPattern = (PRBSPattern << 3) | 4;
          }
        }

      if (m_subLinkCnt > 1) // for Dual CPHY  (2 lanes each with different clk)
        {
        maxSymsInRec = 48;
        }
      CPhySeg phySeg = m_phySegs[phySegInx];
      phySeg.InitReadOut (0);
      reader.NewSeg (phySeg);

      int symsAvail = reader.ReadSymsAvail();
      // A segment with fewer than 128 symbols available uses a 16-symbol limit per record.
      bool hsVal = symsAvail < CMD_BYTE_FLAG;
      int extraReserveSymCnt = -1;
      int symsLeftForRec = (hsVal ? 16 : maxSymsInRec);
      int maxSymsForCurRec = symsLeftForRec;
      // When extra records are wanted and the segment can fill a record, the limit is halved and
      // one extra is used up. The full limit returns after record number 1, so the first two
      // records are read at half size.
      if (extraRecCnt > 0 && symsAvail >= symsLeftForRec)
        {
        maxSymsForCurRec = symsLeftForRec/2;
        extraReserveSymCnt = 1;
        extraRecCnt--;
        }
      int recNum = 0;

      // first iteration processes extra records if any...

      recNum = 0;
      while (reader.ReadNextRecSyms (maxSymsForCurRec, laneSyms, laneSymCnts, ref symCnt))
        {

        if (!phySeg.m_rawHSStates)  // compile if required
          {
          for (int lane = 0; lane < 4; ++lane)
            {
            if (CPhyMap.CompileSymsRel (laneSyms[lane], laneSymCnts[lane], ref laneSyms[lane]) < 0)
              {
              return ERR.RErr (-108, "BuildVecDataForHSPhySeg: invalid CPhy symbol ");
              }
            }
          }

        int phyLane = 0;
        int recByteFieldInx = recInx;
        // Each lane fills successive 6-byte slots, one for each 16-symbol chunk. With 2 lanes and
        // up to 16 symbols, slot 1 is skipped so lane 1 lands in slot 2, the layout WriteHSRecord
        // decodes.
        for (int virtLane = 0; virtLane < m_activeLaneCnt; ++virtLane)
          {
          int allSymCnt = symCnt;
          while (allSymCnt > 0)
            {
            bp.InitDataInx (recByteFieldInx);

            ulong val = (((phySeg.m_PRBSClkLaneMask & (1 << virtLane)) != 0) ? PRBSPattern : laneSyms[phyLane]);
                             
            bp.UnckAddData (val, 3 * laneSymCnts[phyLane]);
            allSymCnt -= laneSymCnts[phyLane];
            phyLane++;
            recByteFieldInx += 6;
            }
          if (m_activeLaneCnt == 2 && symCnt <= 16) // skip lane 2 (we are using only two lanes for serializer selecting) in case 2 active lanes and symbols are <= 16
            {
            phyLane++;
            recByteFieldInx += 6;
            }
          }

        // The raw-state flag comes from the segment, so raw and compiled data never share a
        // record.
        FinishRecord(bp, ref recInx, ref symCnt, false, false, 0, 1, false, phySeg.m_rawHSStates, 0, true);
        if (recNum == extraReserveSymCnt)
          {
          maxSymsForCurRec = symsLeftForRec;
          }
        ++recNum;
        }

      return (0);
      }

    /// <summary>
    /// Checks that the last HS segment ends on a 16-bit boundary with equal byte counts on every
    /// lane. It then sizes the buffer at twice 32 bytes per estimated record, builds every segment
    /// in order and closes the packer into m_vecData. Finally it compares the achievable output
    /// sample rate with the serializer bit rate.
    /// </summary>
    public int BuildVecData(bool addLP11IfReq, int extraRecCnt)
      {
      int retVal;
      CPhySegReader segReader;

      segReader = new CPhySegReader(m_activeLaneCnt);

      // This is non-null only when the last segment is a compiled HS segment.
      CPhySeg hsHoldCheckSeg = GetCurHSPhySeg (false, false);
      if (hsHoldCheckSeg != null)
        {
        if (hsHoldCheckSeg.m_hsHoldByteValid)
          {
          return ERR.RErr (-1, $"BuildVecData: error HS mode data does not end in 16-bit multiple");
          }
        if (hsHoldCheckSeg.m_hsCurLane != 0)
          {
          return ERR.RErr (-1, "BuildVecData: error data lanes do not all have equal HS byte counts");
          }
        }

      int serReplCnt = NICE_SMALL_SERIALIZER_REPL;
      int estimatedRecCnt = EstRecCnt ();
      int initBuildBufSize = 2 * serReplCnt * estimatedRecCnt;

      m_occRecInCnt = 0;
      m_occRecOutCnt = 0;
      m_occSampCnt = 0;

      BelriTia.BitPack bp = new BelriTia.BitPack();
      bp.Init (initBuildBufSize, true);
      bp.CheckMemAvail (serReplCnt);

      for(int phySegInx = 0; phySegInx < m_phySegs.Count; ++phySegInx)
        {
        if (m_phySegs[phySegInx].m_HSSeg)
          {
          retVal = BuildVecDataForHSPhySeg (phySegInx, segReader, bp, ref extraRecCnt);
          }
        else
          {
          retVal = BuildVecDataForLPPhySeg (phySegInx, bp, ref extraRecCnt);
          }
        if (retVal < 0)
          {
          return retVal;
          }
        }

      if (addLP11IfReq)
        {
        int curByteInx = bp.GetBytePos();
        int curRec = curByteInx / serReplCnt;
        int extraRecs = 0;
        // The program is padded with LP11 single-symbol records to at least 4 records and to an
        // even count. For example, 2 records get 2 more and 5 records get 1.
        if (curRec < 4)
          {
          extraRecs = 4 - curRec;
          }
        else if ((curRec & 1) == 1)
          {
          extraRecs = 1;
          }
        int recInx = curByteInx;
        for(int ringRateAdj = 0; ringRateAdj < extraRecs; ++ringRateAdj)
          {
          AddSingleSymRec(bp, ref recInx, LP11_L0, serReplCnt);
          }
        }

      m_vecData = bp.Close (false, true, false);

      if (m_occSampCnt > 0)
        {
        double effDDRRecInFreq = G.m_inst.EffDDRRecInFreq();
        // Example: 10 input records, 20 output records and an effective DDR rate of 100e6 give
        // 200e6, which is under the 220e6 cap. With 300 samples the maximum output rate is
        // 200e6*300/20 = 3e9.
        double effRecInFreq = m_occRecOutCnt * effDDRRecInFreq / m_occRecInCnt;
        double maxSerRecInFreq = 220.0E6;
        if (effRecInFreq < maxSerRecInFreq)
          {
          maxSerRecInFreq = effRecInFreq;
          }
        m_occMaxOutSampRate = maxSerRecInFreq * m_occSampCnt / m_occRecOutCnt;

        if (m_occMaxOutSampRate < m_timing.m_serBitRate)
          {
          return ERR.RErr (-1, "Program cannot be sent by hardware at the current HS Sym Rate");
          }
        }
      return (0);
      }

    /// <summary>
    /// Counts one input record, and each symbol's samples are rounded up to 16-sample output
    /// records. The remainder modulo 16 of one symbol is taken off the next. For example, counts 20
    /// and 30 give 2+2 output records and 20+4+26 = 50 samples.
    /// </summary>
    public void UpdateAvgRecOccupancyForLP(int symCnt, params int[] replCnts)
      {
      if (symCnt < 1)
        {
        return;
        }
      m_occRecInCnt++;
      var updRepl = replCnts[0];
      for (var symInx = 0; symInx < symCnt; ++symInx)
        {
        m_occRecOutCnt += ((updRepl + 15) / 16);
        m_occSampCnt += updRepl;
        if (symInx < symCnt - 1)
          {
          var replMod16 = updRepl % 16;
          updRepl = replCnts[symInx + 1];
          updRepl -= replMod16;
          m_occSampCnt += replMod16;
          }
        }
      }

    /// <summary>
    /// Does the same as the LP version, with every symbol using packedLPReplCnt.
    /// </summary>
    public void UpdateAvgRecOccupancyForPackedLP(int symCnt, int packedLPReplCnt)
      {
      if (symCnt < 1)
        {
        return;
        }
      m_occRecInCnt++;
      var updRepl = packedLPReplCnt;
      for (var symInx = 0; symInx < symCnt; ++symInx)
        {
        m_occRecOutCnt += ((updRepl + 15) / 16);
        m_occSampCnt += updRepl;
        if (symInx < symCnt - 1)
          {
          var replMod16 = updRepl % 16;
          updRepl = packedLPReplCnt;
          updRepl -= replMod16;
          m_occSampCnt += replMod16;
          }
        }
      }

    /// <summary>
    /// An HS record holds symCnt*hsReplCnt samples, rounded up to 16-sample output records.
    /// </summary>
    public void UpdateAvgRecOccupancyForHS(int symCnt, int hsReplCnt)
      {
      if (symCnt < 1)
        {
        return;
        }
      m_occRecInCnt++;
      var updRepl = symCnt * hsReplCnt;
      m_occRecOutCnt += ((updRepl + 15) / 16);
      m_occSampCnt += updRepl;
      return;
      }


    /// <summary>
    /// Writes a 12-bit LP symbol with a 28-bit count at byte 12 and closes a type-0 single-symbol
    /// record. Occupancy is counted here because FinishRecord counts only types 1 and 2.
    /// </summary>
    public int AddSingleSymRec(BelriTia.BitPack bp, ref int recInx, int LPSym, int replCnt)
      {
      int symCnt = 1;

      bp.AddData(LPSym, CMD_PH); // [LPSym]
      bp.InitDataInx (recInx + CMD_PH);
      bp.UnckAddData (replCnt, CMD_WAIT_BTA);

      UpdateAvgRecOccupancyForLP (symCnt, replCnt);

      return FinishRecord (bp, ref recInx, ref symCnt, false, false, 0, 0, true, false, 0, true);
      }

    /// <summary>
    /// An empty record is skipped. Otherwise it counts occupancy and writes one 14-bit count per
    /// symbol from byte 12 before the header bytes.
    /// </summary>
    public int FinishLPRecord (BelriTia.BitPack bp, ref int recInx, ref int symCnt, int recType,
                                  bool check, int[] replCnts)
      {
      int retVal;

      if (symCnt == 0)
        {
        return (0);
        }

      UpdateAvgRecOccupancyForLP(symCnt, replCnts);

      bp.InitDataInx (recInx + CMD_PH);
      for(int updateSym = 0; updateSym < symCnt; ++updateSym)
        {
        bp.UnckAddData (replCnts[updateSym], CMD_IF);
        }

      retVal = FinishRecord(bp, ref recInx, ref symCnt, recType, check);
      return retVal;
      }

    /// <summary>
    /// Writes only byte 30 (type in bits 3-4) and byte 31 (symbol count), then advances one 32-byte
    /// record and zeroes symCnt. A count of 0 leaves everything untouched.
    /// </summary>
    public int FinishRecord (BelriTia.BitPack bp, ref int recInx, ref int symCnt, int recType, bool check)
      {
      if (symCnt == 0)
        {
        return (0);
        }

      bp.InitDataInx (recInx + 30);
      bp.UnckAddDataByte ((byte)(recType << 3));
      bp.UnckAddDataByte ((byte)symCnt);

      if (recType == 1)
        {
        UpdateAvgRecOccupancyForHS(symCnt, m_hsReplCnt);
        }
      else if (recType == 2)
        {
        UpdateAvgRecOccupancyForPackedLP(symCnt, m_packedLPReplCnt);
        }

      recInx += NICE_SMALL_SERIALIZER_REPL;
      symCnt = 0;

      if (check)
        {
        bp.CheckMemAvail (NICE_SMALL_SERIALIZER_REPL);
        }
      return (0);
      }

    /// <summary>
    /// Writes bytes 29 to 31 in the layout read by WriteLPRecord, then advances one record and
    /// zeroes symCnt as the short form does.
    /// </summary>
    public int FinishRecord (BelriTia.BitPack bp, ref int recInx, ref int symCnt, bool insert, bool insertDiscard, int serCmd, int recType,
                                    bool singleSymRec, bool rawHSStates, int trigCmd, bool check)
      {
      if (symCnt == 0)
        {
        return (0);
        }

      bp.InitDataInx (recInx + 29);
      // Byte 29 always has bit 0x08 set. insertDiscard adds 0x40, which WriteLPRecord reads as the
      // discard bit.
      int discard = (trigCmd) | 0x08;
      if (insertDiscard)
        {
        discard |= 0x40;
        }
      bp.UnckAddDataByte ((byte)discard);
      int byteField = (serCmd | (recType << 3));
      if (insert || insertDiscard)
        {
        byteField |= 0x20;
        }
      if (singleSymRec)
        {
        byteField |= 0x40;
        }
      if (rawHSStates)
        {
        byteField |= CMD_BYTE_FLAG;
        }
      bp.UnckAddDataByte ((byte)byteField);
      bp.UnckAddDataByte ((byte)symCnt);

      if (recType == 1)
        {
        UpdateAvgRecOccupancyForHS(symCnt, m_hsReplCnt);
        }
      else if (recType == 2)
        {
        UpdateAvgRecOccupancyForPackedLP(symCnt, m_packedLPReplCnt);
        }

      recInx += NICE_SMALL_SERIALIZER_REPL;
      symCnt = 0;

      if (check)
        {
        bp.CheckMemAvail (NICE_SMALL_SERIALIZER_REPL);
        }

      return (0);
      }

    /// <summary>
    /// The full form adds LP10, LP00, LP10 and a long LP00, then an LP00 command symbol with
    /// command 1. respOnly replaces all of this with one LP00 command symbol with command 4. Both
    /// forms end with a short LP00, LP10 and LP11.
    /// </summary>
    public int AddBTA (bool respOnly)
      {
      int repl;

      int retVal;
      int serUI = m_timing.m_serUI[0]; // normal length serializer symbol
      int longSerUI = m_timing.m_serUI[3];
      int shortSerUI = m_timing.m_serUI[4];

      CPhySeg phySeg = GetCurLPPhySeg(true);

      if (respOnly)
        {
        retVal = phySeg.AddLPSym(LP00_L0, SERIALIZER_CMD_REPL, 4);
        if (retVal < 0)
          {
          return retVal;
          }
        }
      else
        {
        repl = phySeg.AddLPSym (LP10_L0, serUI);
        if (repl < 0)
          {
          return repl;
          }

        repl = phySeg.AddLPSym (LP00_L0, serUI);
        if (repl < 0)
          {
          return repl;
          }
 
        repl = phySeg.AddLPSym (LP10_L0, serUI);
        if (repl < 0)
          {
          return repl;
          }
 
        repl = phySeg.AddLPSym (LP00_L0, longSerUI);
        if (repl < 0)
          {
          return repl;
          }

        retVal = phySeg.AddLPSym(LP00_L0, SERIALIZER_CMD_REPL, 1);
        if (retVal < 0)
          {
          return retVal;
          }
        }
 
      repl = phySeg.AddLPSym (LP00_L0, shortSerUI);
      if (repl < 0)
        {
        return repl;
        }
 
      repl = phySeg.AddLPSym (LP10_L0, serUI);
      if (repl < 0)
        {
        return repl;
        }
 
      repl = phySeg.AddLPSym (LP11_L0, serUI);
      if (repl < 0)
        {
        return repl;
        }

      return (0);
      }

    /// <summary>
    /// Adds the mark symbol and then the zero symbol, each for one normal serializer symbol. With a
    /// single-lane mark and one sub-link, both carry command 8, which BuildVecDataForLPPhySeg packs
    /// into packed LP records.
    /// </summary>
    public int AddMark (CPhySeg phySeg, int markSym, int zeroSym, bool isMultiLaneSym)
      {
      int retVal = 0;

      int serUI = m_timing.m_serUI[0]; // normal length serializer symbol

      if (isMultiLaneSym || m_subLinkCnt > 1)
        {
        retVal = phySeg.AddLPSym(markSym, serUI);
        }
      else
        {
        retVal = phySeg.AddLPSym(markSym, serUI, 8);
        }
      if (retVal < 0)
        {
        return retVal;
        }
      if (isMultiLaneSym || m_subLinkCnt > 1)
        {
        retVal = phySeg.AddLPSym(zeroSym, serUI);
        }
      else
        {
        retVal = phySeg.AddLPSym(zeroSym, serUI, 8);
        }
      if (retVal < 0)
        {
        return retVal;
        }
      return (0);
      }

    /// <summary>
    /// Sends each byte LSB first as 8 marks, LP10 for 1 and LP01 for 0, each followed by LP00. For
    /// example, 0x01 gives LP10 then seven LP01. Null or empty data adds nothing.
    /// </summary>
    public int AddEscData(byte [] burstData, int burstLen, int serUI)
      {
      if (burstData == null || burstData.Length == 0)
        {
        return (0);
        }

      if (serUI == 0)
        {
        serUI = m_timing.m_serUI[0]; // normal length serializer symbol
        }

      CPhySeg phySeg = GetCurLPPhySeg(true);

      int retVal;
      for(int byteInx = 0; byteInx < burstLen; ++byteInx)
        {
        int burstByte = burstData[byteInx];
        for(int bit = 0; bit < 8; ++bit)
          {
          // LP-10 for one bit time followed by one bit time of LP-00
          // LP-01 for one bit time followed by one bit time of LP-00
          int markSym = (burstByte & 0x1) == 1 ? LP10_L0 : LP01_L0;
          retVal = AddMark (phySeg, markSym, LP00_L0, false);
          if (retVal < 0)
            {
            return retVal;
            }
          burstByte >>= 1;
          }
        }
      return (0);
      }

    public int AddEscBurst(int escCmd, byte [] burstData, int burstLen)
      {
      return AddEscBurst(escCmd, burstData, burstLen, 0);
      }

    /// <summary>
    /// Adds the entry marks LP10 and LP01, the 8 bits of escCmd LSB first, the data bytes, and then
    /// LP10 and LP11.
    /// </summary>
    public int AddEscBurst(int escCmd, byte [] burstData, int burstLen, int LPSerUI)
      {
      if (LPSerUI == 0)
        {
        LPSerUI = m_timing.m_serUI[0]; // normal length serializer symbol
        }

      int retVal;
      int pktInx;

      CPhySeg phySeg = GetCurLPPhySeg(true);

      retVal = AddMark (phySeg, LP10_L0, LP00_L0, false);
      if (retVal < 0)
        {
        return retVal;
        }
      retVal = AddMark (phySeg, LP01_L0, LP00_L0, false);
      if (retVal < 0)
        {
        return retVal;
        }
      pktInx = escCmd;
      for(var burstInx = 0; burstInx < 8; ++burstInx)
        {
        // LP-10 for one bit time followed by one bit time of LP-00 for a bit value of 1/True
        // LP-01 for one bit time followed by one bit time of LP-00 for a bit value of 0/False
        int markSym = (pktInx & 0x1) == 1 ? LP10_L0 : LP01_L0;
        retVal = AddMark (phySeg, markSym, LP00_L0, false);
        if (retVal < 0)
          {
          return retVal;
          }
        pktInx >>= 1;
        }

      retVal = AddEscData(burstData, burstLen, LPSerUI);
      if (retVal < 0)
        {
        return retVal;
        }

      if (m_subLinkCnt > 1)
        {
        retVal = phySeg.AddLPSym(LP10_L0, LPSerUI);
        }
      else
        {
        retVal = phySeg.AddLPSym(LP10_L0, LPSerUI, 8);
        }
      if (retVal < 0)
        {
        return retVal;
        }
      if (m_subLinkCnt > 1)
        {
        retVal = phySeg.AddLPSym(LP11_L0, LPSerUI);
        }
      else
        {
        retVal = phySeg.AddLPSym(LP11_L0, LPSerUI, 8);
        }
      if (retVal < 0)
        {
        return retVal;
        }
      return (0);
      }

    public int AddLPRawBurst(int[] burstData, int burstLen, int replCnt, bool escapeMode)
      {
      // burst values are raw LPRX values, not actually timings:
      // 0 == LP00
      // 1 == LP01
      // 2 == LP11 (min)
      // 3 == LP11 (typ)
      // 4 == LP10
      // 5 == LP11 (max)
      // 6 == LP11
      // 7 == LP11

      int[] lpSyms = new int[] {LP00_L0, LP01_L0, LP11_L0, LP11_L0, LP10_L0, LP11_L0, LP11_L0, LP11_L0, };

      CPhySeg phySeg = GetCurLPPhySeg(true);

      if (escapeMode)
        {
        for(var burstByteInx = 0; burstByteInx < burstLen; ++burstByteInx)
          {
          // In escape mode each value's low 3 bits index lpSyms. Otherwise the value is masked to
          // 12 bits and used directly. Every symbol carries command 8.
          int val = lpSyms[burstData[burstByteInx] & 0x7];
          int retVal = phySeg.AddLPSym(val, replCnt, 8);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      else
        {
        for(var burstByteInx = 0; burstByteInx < burstLen; ++burstByteInx)
          {
          int val = burstData[burstByteInx] & LP11_L0;
          int retVal = phySeg.AddLPSym(val, replCnt, 8);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      return (0);
      }

    /// <summary>
    /// Bit 0x200 sends the symbol through the single-symbol path in BuildVecDataForLPPhySeg.
    /// </summary>
    public int AddLPSingleSymRec(int LPSym, int replCnt, int cmd)
      {
      CPhySeg phySeg = GetCurLPPhySeg(true);

      LPSym &= LP11_L0;
      return phySeg.AddLPSym(LPSym, replCnt, 0x200 | cmd);
      }

    public int AddSOT()
      {
      return AddSOT (true, true, true);
      }

    /// <summary>
    /// The burst-entry part adds LP state 1 for one serializer symbol and state 0 for
    /// LPBeforeEntry. LPBeforeEntry is T_PPI + T_HSEXIT minus the replicated skew-plus-tail length,
    /// but never less than the replicated skew. The skew is raised to at least the UI count of 5
    /// ns, with a minimum of 1. A raw HS segment of zeros, skew plus tail UI long, then follows on
    /// each lane.
    /// </summary>
    public int AddSOT(bool addHSBurstEntry, bool addPreamble, bool addSync)
      {
      int retVal;
      CPhySeg phySeg = null;
      if (addHSBurstEntry)
        {
        phySeg = GetCurLPPhySeg(true);

        int T_LPEntry = m_timing.m_serUI[0];  // normal length serializer symbol
        
        int T_PPI = m_timing.m_serUI[1];

        int T_HSEXIT = m_timing.TimeToSerUI(17E-9);
        
        int skewDelayUIs = m_timing.m_maxSkewDelayUI;
        int allow4UIs = m_timing.TimeToUICeil(5E-9);
        if (allow4UIs < 1)
          {
          allow4UIs = 1;
          }
        if (skewDelayUIs < allow4UIs)
          {
          skewDelayUIs = allow4UIs;
          }

        int minePreambleHeadSerUI = m_hsReplCnt * skewDelayUIs;

        int minePreambleTailSerUI = m_timing.TimeToUICeil(20E-9);
        int mineSkewFixHeadSerUI = skewDelayUIs + minePreambleTailSerUI;
        int mineSkewFixHeadOutSerUI = m_hsReplCnt * mineSkewFixHeadSerUI;
        int LPBeforeEntry = T_PPI + T_HSEXIT - mineSkewFixHeadOutSerUI;
        if (LPBeforeEntry < minePreambleHeadSerUI)
          {
          LPBeforeEntry = minePreambleHeadSerUI;
          }

        retVal = phySeg.AddActLPSym (1, T_LPEntry);
        if (retVal < 0)
          {
          return retVal;
          }
        
        retVal = phySeg.AddActLPSym (0, LPBeforeEntry);
        if (retVal < 0)
          {
          return retVal;
          }

        if (mineSkewFixHeadSerUI > 0)
          {
          phySeg = NewPhySeg (true, true);
          ulong zeroFill = 0x000000000000;
          for (var lane = 0; lane < m_activeLaneCnt; ++lane)
            {
            int hsUncpacked = mineSkewFixHeadSerUI;
            while (hsUncpacked > 0)
              {
              // The fill is written in chunks of up to 16 symbols (48 bits), so 40 becomes 16, 16
              // and 8.
              int byteSize = ((hsUncpacked >= 16) ? 16 : hsUncpacked);
              hsUncpacked -= byteSize;
              retVal = phySeg.m_hsData[lane].AddData(zeroFill, 3 * byteSize);
              }
            }
          }
        }

      // The timing is checked before any preamble or sync is added.
      if (addPreamble || addSync)
        {
        retVal = CPhyTiming.CheckLegal (m_timing);
        if (retVal < 0)
          {
          return retVal;
          }
        }
      
      if (addPreamble)
        {
        phySeg = GetCurHSPhySeg(true, false);
        for(var laneInx = 0; laneInx < m_activeLaneCnt; ++laneInx)
          {
          retVal = m_timing.m_preSyncPost[laneInx].AddPreamble(phySeg.m_hsData[laneInx]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      
      if (addSync)
        {
        phySeg = GetCurHSPhySeg(true, false);
        for(var laneInx = 0; laneInx < m_activeLaneCnt; ++laneInx)
          {
          retVal = m_timing.m_preSyncPost[laneInx].AddSync(phySeg.m_hsData[laneInx]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }
      return (0);
      }

    public int AddEOT ()
      {
      return AddEOT (true, true);
      }

    /// <summary>
    /// The postamble part aligns the lanes. When maxSkew is non-zero, lanes from index maxSkew
    /// upward get an extra 7-symbol postamble pattern, and every lane then gets the normal
    /// postamble. Burst exit adds a raw HS fill of ones for the skew length, then a new LP segment
    /// holding LP11 for the larger of T_LPExit + T_RESET and the replicated skew-plus-tail length.
    /// </summary>
    public int AddEOT(bool addPostamble, bool addHSBurstExit)
      {
      int retVal;
      CPhySeg phySeg = null;

      if (addPostamble)
        {
        retVal = CPhyTiming.CheckLegal(m_timing);
        if (retVal < 0)
          {
          return retVal;
          }
        phySeg = GetCurHSPhySeg(true, false);
        int maxSkew = 0;
        phySeg.HSAlignAndResetCurLane(ref maxSkew);
        if (maxSkew != 0)
          {
          for (var lane = maxSkew; lane < m_activeLaneCnt; ++lane)
            {
            var postAmbleBits = m_timing.m_preSyncPost[lane].m_postamblePat;
            var postambleSymCnt = m_timing.m_preSyncPost[lane].m_postambleSymCnt;
            if (postambleSymCnt != 7)
              {
              return ERR.RErr(-1, "AddEOT: error: postamble symbol count must be 7");
              }
            retVal = phySeg.m_hsData[lane].AddData(postAmbleBits, 3 * postambleSymCnt);
            if (retVal < 0)
              {
              return retVal;
              }
            }
          }

        for (var lane = 0; lane < m_activeLaneCnt; ++lane)
          {
          retVal = m_timing.m_preSyncPost[lane].AddPostamble(phySeg.m_hsData[lane]);
          if (retVal < 0)
            {
            return retVal;
            }
          }
        }

      if (addHSBurstExit)
        {
        int T_LPExit = m_timing.m_serUI[2];
        int T_RESET = m_timing.TimeToSerUI (8E-9);
        int serPreLP = T_LPExit + T_RESET;

        int maxSkewHSUIs = m_timing.m_maxSkewDelayUI;
        
        int T_PREAMBLE_TAIL = m_timing.TimeToUICeil (20E-9);
        int minePreambleHeadSerUI = m_hsReplCnt * (maxSkewHSUIs + T_PREAMBLE_TAIL);

        int serPostLP = serPreLP;
        if (serPostLP < minePreambleHeadSerUI)
          {
          serPostLP = minePreambleHeadSerUI;
          }

        if (maxSkewHSUIs > 0)
          {
          phySeg = NewPhySeg(true, true);
          ulong postFill = 0xffffffffffff;
          for (var lane = 0; lane < m_activeLaneCnt; ++lane)
            {
            int hsUncpacked = maxSkewHSUIs;
            while (hsUncpacked > 0)
              {
              int byteSize = ((hsUncpacked >= 16) ? 16 : hsUncpacked);
              hsUncpacked -= byteSize;
              retVal = phySeg.m_hsData[lane].AddData(postFill, 3 * byteSize);
              }
            }
          }

        phySeg = NewPhySeg(false, false);
        retVal = phySeg.AddLPSym(LP11_L0, serPostLP, 0);
        if (retVal < 0)
          {
          return retVal;
          }
        }

      return (0);
      }

    /// <summary>
    /// Adds LP11, LP00, LP11, LP00 to a new LP segment, each a single-symbol record of baseUI.
    /// </summary>
    public void TestLP(int baseUI)
      {
      int T_LPX = baseUI;
      
      CPhySeg phySeg = NewPhySeg(false, false);

      phySeg.AddLPSym(LP11_L0, T_LPX, 0x200);
      phySeg.AddLPSym(LP00_L0, T_LPX, 0x200);
      phySeg.AddLPSym(LP11_L0, T_LPX, 0x200);
      phySeg.AddLPSym(LP00_L0, T_LPX, 0x200);
      return;
      }

    public int AddHoldHSSymbol(int symCnt)
      {
      CPhySeg phySeg = GetCurHSPhySeg(true, false);
      // Symbol 7 is repeated symCnt times in a compiled HS segment.
      return phySeg.AddHSSym(7, symCnt, false);
      }

    public int AddSync1(bool checkAlign)
      {
      CPhySeg phySeg = GetCurHSPhySeg(true, false);
      return phySeg.AddSync1(m_timing.m_preSyncPost, checkAlign);
      }

    /// <summary>
    /// Zero-length data with both SOT and EOT, or with neither, adds nothing. Zero-length data with
    /// only one of them still adds it.
    /// </summary>
    public int AddHSBurst(byte[] pkt, List<int> pktSSS, int pktLen, bool addSOT, bool addEOT)
      {
      if (pktLen == 0)
        {
        if ((addSOT && addEOT) || (!addSOT && !addEOT))
          {
          return (0);
          }
        }

      if (addSOT)
        {
        GetCurLPPhySeg(true);
        AddSOT();
        }

      int retVal;
      retVal = GetCurHSPhySeg(true, false).AddHSData(pkt, pktSSS, pktLen, m_timing.m_preSyncPost);
      if (retVal < 0)
        {
        return retVal;
        }

      if (addEOT)
        {
        AddEOT();
        }

      return (0);
      }

    public int AddSerLPDelay(int LPSym, int serUICnt, int symCmd)
      {
      int maxInsert = 0;
      return AddSerLPDelay(LPSym, serUICnt, symCmd, ref maxInsert);
      }

    /// <summary>
    /// Zero adds nothing, and counts below 31 are rejected. When symCmd has the insert bit 0x10,
    /// the count is also reported through maxInsertSerUICnt.
    /// </summary>
    public int AddSerLPDelay(int LPSym, int serUICnt, int symCmd, ref int maxInsertSerUICnt)
      {
      if (serUICnt == 0)
        {
        return (0);
        }

      CPhySeg phySeg = GetCurLPPhySeg(true);

      if (serUICnt < SERIALIZER_CMD_REPL)
        {
        return ERR.RErr (-1, $"Symbol count too small in AddLPDelay ({serUICnt}). Must be at least {SERIALIZER_CMD_REPL}.");
        }
      if ((symCmd & 0x10) != 0)
        {
        maxInsertSerUICnt = serUICnt;
        }
      return phySeg.AddLPSym (LPSym, serUICnt, symCmd);
      }

    } // end of class CPhyData
  } // end of namespace CPhyGen
