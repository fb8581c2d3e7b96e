/*
 * Records the generator's configuration and commands as lines of a text script. Recording is one
 * shared flag: StartScriptRecording picks the target file and turns the flag on, and
 * EndScriptRecording turns it off. Most writers here return 0 without writing while the flag is
 * off. ScriptWriteCurrentState dumps a snapshot in a fixed order: standard, instrument
 * configuration, timing, options, the DSI-only write-memory and DSC sections, then C-PHY
 * parameters. ScriptWriteCmd turns one command, or a macro of commands, into a "#
 * SEND_VALTAVIK_CMD" line. Writers return a negative code on failure, and each sequence stops at
 * the first negative result.
 */
using System;
using System.IO;
using CyUSB;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO.Ports;
using System.Runtime.Remoting.Messaging;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        /// <summary>
        /// Every path returns 0, so callers test ScriptRecording to see whether recording started.
        /// If recording is already on, nothing changes, so the current file is neither replaced nor
        /// truncated. A null fn opens a save dialog, and cancelling leaves recording off. The file
        /// name is stored before the flag is set, and ScriptWriteSystemInfo runs only after the
        /// flag is on.
        /// </summary>
        public int StartScriptRecording(String fn)
        {
            if (ScriptRecording)
                return 0;
            if (fn == null)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = "Script File Name";
                dlg.Filter = "All Files (*.*)|*.*|Text Files (*.txt)|*.txt";
                // FilterIndex is 1-based, so 1 selects the first filter, "All Files (*.*)".
                dlg.FilterIndex = 1;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    G.mainFrm.Status("Script recording canceled.");
                    return 0;
                }
                else
                {
                    fn = dlg.FileName;
                }
            }
            // Removes any existing file at that path before recording begins, so nothing from an
            // earlier file remains there.
            if (File.Exists(fn))
                File.Delete(fn);
            m_scriptRecordFn = fn;
            ScriptRecording = true;
            ScriptWriteSystemInfo();
            G.mainFrm.Status("Script recording...");
            G.mainFrm.DisplayScriptRecording();
            return 0;
        }


        /// <summary>
        /// Once the flag is cleared, the ScriptWrite* methods that check it return 0 without
        /// writing, and ScriptWriteCmd does the same when asked to write. Menus and the recording
        /// indicator are refreshed to match.
        /// </summary>
        public void EndScriptRecording()
        {
            ScriptRecording = false;
            G.mainFrm.UpdateMenus();
            G.mainFrm.DisplayScriptRecording();
            G.mainFrm.Status("Script recording complete.");
        }

        /// <summary>
        /// Shows rc and the message in the status bar and refreshes the menus and recording
        /// indicator. It returns ERR.STATUS_NO_ERROR_PRINT rather than rc, so a caller that returns
        /// this value passes on that constant, not the original code.
        /// </summary>
        public int ScriptError(int rc, String msgBase)
        {
            G.mainFrm.Status("Error " + rc.ToString() + " " + msgBase);
            G.mainFrm.UpdateMenus();
            G.mainFrm.DisplayScriptRecording();
            return ERR.STATUS_NO_ERROR_PRINT;
        }

        /// <summary>
        /// When no recording is active, this makes a one-shot snapshot file. It starts recording to
        /// fn (or to a dialog choice when fn is null), calls itself once with recording now on,
        /// then ends the recording. When a recording is already active, the snapshot is appended to
        /// it and recording stays on.
        /// </summary>
        public int ScriptWriteCurrentState(String fn)
        {
            int rc;
            if (!ScriptRecording)
            {
                StartScriptRecording(fn);
                // StartScriptRecording returns 0 even when the dialog is cancelled, so only the
                // flag shows whether a file was opened.
                if (!ScriptRecording)
                    return 0;
                rc = ScriptWriteCurrentState(null);
                EndScriptRecording();
                return 0;
            }

            // Only one standard line is written. DSI is tested before CSI, and if neither flag is
            // set and the standard is not generic, no standard line appears.
            if (m_isDSI)
            {
                rc = ScriptWriteLine("# SET_VALTAVIK_STANDARD STD_DSI");
                if (rc < 0) return rc;
            }
            else if (m_isCSI)
            {
                rc = ScriptWriteLine("# SET_VALTAVIK_STANDARD STD_CSI");
                if (rc < 0) return rc;
            }
            else if (m_standard == DSIToPG.GENERIC_STANDARD)
            {
                rc = ScriptWriteLine("# SET_VALTAVIK_STANDARD STD_GENERIC");
                if (rc < 0) return rc;
            }

            // Mask -1 has every bit set, so each masked block in the configuration and option
            // writers is emitted. A negative result stops the sequence and leaves only the earlier
            // sections in the file.
            rc = ScriptWritePGCfgInfo(true, -1);
            if (rc < 0) return rc;
            rc = ScriptWriteTimingInfo();
            if (rc < 0) return rc;
            rc = ScriptWriteOptionInfo(-1);
            if (rc < 0) return rc;
            if (m_isDSI)
            {
                rc = ScriptWriteWriteMemoryInfo();
                if (rc < 0) return rc;

                rc = ScriptWriteDSCConfig();
                if (rc < 0) return rc;

            }
            rc = ScriptWriteCPhyParameterInfo();
            if (rc < 0) return rc;

            // A bare "//" line ends the snapshot, written with the same flag pair the section
            // headers use.
            rc = ScriptWriteLine("//", true, false);
            if (rc < 0) return rc;
            return 0;
        }

        /// <summary>
        /// Writes cmd to the script only while recording. The generated text goes into a local
        /// string that is then dropped.
        /// </summary>
        public int ScriptWriteCmd(Cmd cmd)
        {
            String paramsString = "";
            return ScriptWriteCmd(cmd, true, ref paramsString);
        }
        
        /// <summary>
        /// Builds one script line from these fields in order: the command token, the DCS token or
        /// 0, BTA as 1 or 0, the DT mode, VC, then either an aliased write, a read count with two
        /// hex bytes, or three argument fields. After those come the quoted file name, then the
        /// params list, NULL or the payload bytes. With write false the line is built even when not
        /// recording and is only returned in cmdString. The work is done on a new Cmd built from
        /// cmdIn.
        /// </summary>
        public int ScriptWriteCmd(Cmd cmdIn, bool write, ref String cmdString)
        {
            String paramsString = null;
            int[] paramsVals = null;
            int paramsCnt = 0;
            int j, rc;
            int cmdCode;
            bool isRead = false;
            String aliasedWrite = "";

            if ((write == true) && (!ScriptRecording))
                return 0;

            Cmd cmd = new Cmd(cmdIn);

            // A macro becomes a START_MACRO line, one line per sub-command built by recursion, and
            // a SEND_MACRO line. cmdString collects them all, separated by newlines. If a
            // sub-command fails, the method returns at once, so SEND_MACRO is never written.
            if (cmd.macroList != null)
            {
                cmdString = "";
                cmdString += "# START_MACRO" + Environment.NewLine;
                if (write)
                {
                    rc = ScriptWriteLine("# START_MACRO", true, false);
                    if (rc < 0) return rc;
                }
                for (int i = 0; i < cmd.macroList.Count; i++)
                {
                    String macroCmdString = "";
                    // Each sub-command fills its own string, which is then appended. The recursion
                    // also covers macros nested inside macros.
                    rc = ScriptWriteCmd(cmd.macroList[i], write, ref macroCmdString);
                    if (rc < 0)
                        return rc;
                    cmdString += macroCmdString + Environment.NewLine;
                }
                cmdString += "# SEND_MACRO" + Environment.NewLine;
                if (write)
                {
                    rc = ScriptWriteLine("# SEND_MACRO", false, true);
                    if (rc < 0) return rc;
                }
                return 0;
            }

            if (cmd.cmdDef == null)
                return ScriptError(-1, " command definition is null");
            // paramsCnt from the parsed "Params[]" argument is what picks the short or long
            // variant in the branches below.
            rc = GetCmdParams(cmd, ref paramsString, ref paramsVals, ref paramsCnt);
            if (rc < 0)
                return ScriptError(rc, " parsing Params[] ");

            String sendCmd = "# SEND_VALTAVIK_CMD ";

            cmdCode = cmd.cmdDef.cmdCode;
            String cmdToken = "";
            // The signal sub-code is translated through a fixed table, not an offset. For example
            // 2 becomes 258, 22 becomes 267 and 28 becomes 507. Any sub-code not in the table
            // becomes -1 before the token lookup.
            if (cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
            {
                int nonPktCmd = cmd.cmdDef.nonPktCmd;
                switch (nonPktCmd)
                {
                    case 2:
                        cmdCode = 258;
                        break;
                    case 4:
                        cmdCode = 260;
                        break;
                    case 5:
                        cmdCode = 261;
                        break;
                    case 6:
                        cmdCode = 262;
                        break;
                    case 7:
                        cmdCode = 263;
                        break;
                    case 8:
                        cmdCode = 264;
                        break;
                    case 9:
                        cmdCode = 265;
                        break;
                    case 10:
                        cmdCode = 266;
                        break;
                    case 12:
                        cmdCode = 270;
                        break;
                    case 16:
                        cmdCode = 272;
                        break;
                    case 18:
                        cmdCode = 274;
                        break;
                    case 19:
                        cmdCode = 275;
                        break;
                    case 20:
                        cmdCode = 276;
                        break;
                    case 21:
                        cmdCode = 277;
                        break;
                    case 22:
                        cmdCode = 267;
                        break;
                    case 23:
                        cmdCode = 268;
                        break;
                    case 24:
                        cmdCode = 269;
                        break;
                    case 25:
                        cmdCode = 281;
                        break;
                    case 27:
                        cmdCode = 283;
                        break;
                    case 26:
                        cmdCode = 282;
                        break;
                    case 28:
                        cmdCode = 507;
                        break;
                    case 30:
                        cmdCode = 286;
                        break;
                    case 31:
                        cmdCode = 287;
                        break;
                    case 32:
                        cmdCode = 288;
                        break;
                    case 33:
                        cmdCode = 289;
                        break;
                    default:
                        cmdCode = -1;
                        break;
                }
            }
            else if (cmd.cmdDef.name == "Ack and Error Report")
                cmdCode = 505;
            else if (cmd.cmdDef.name == "Generic Short or Long Read Response")
            {
                // With at most two params the read form 501 is used. paramsString is cleared so
                // the values go out as a count plus two hex fields instead of a trailing list. For
                // example "1 2" gives count 2 and code 501, while "1 2 3" gives 502.
                if (paramsCnt <= 2)
                {
                    cmdCode = 501;
                    isRead = true;
                    paramsString = "";
                }
                else
                    cmdCode = 502;
            }
            else if (cmd.cmdDef.name == "Generic Long Read Response (from file)")
                cmdCode = 502;
            else if (cmd.cmdDef.name == "DCS Short or Long Read Response")
            {
                // Follows the same rule as the generic read response: two or fewer params gives
                // 503 in read form, and more gives 504.
                if (paramsCnt <= 2)
                {
                    cmdCode = 503;
                    isRead = true;
                    paramsString = "";
                }
                else
                    cmdCode = 504;
            }
            else if (cmd.cmdDef.name == "DCS Long Read Response (from file)")
                cmdCode = 504;
            else if (cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT)
                cmdCode = 509;
            else if (cmd.cmdDef.cmdCode == 243)
                cmdCode = 506;
            else if (cmd.cmdDef.cmdCode == 252)
                cmdCode = 508;
            else if ((cmd.dcsCmdDef != null) && (cmd.dcsCmdDef.DCSCmd == 0xFF))
            {
                // Every custom DCS command (DCSCmd 0xFF) maps to 508, and a fixed aliased-write
                // text replaces the three argument fields. Base code 5 is split by param count, 57
                // is always long and 6 is a read. Any other base code is reported as an error.
                if ((cmd.cmdDef.cmdCode == 5) && (paramsCnt <= 2))
                {
                    cmdCode = 508;
                    aliasedWrite = "DCS_SHORT_WRITE 0 0";
                }
                else if ((cmd.cmdDef.cmdCode == 5) && (paramsCnt > 2))
                {
                    cmdCode = 508;
                    aliasedWrite = "DCS_LONG_WRITE 0 0";
                }
                else if (cmd.cmdDef.cmdCode == 57)
                {
                    cmdCode = 508;
                    aliasedWrite = "DCS_LONG_WRITE 0 0";
                }
                else if (cmd.cmdDef.cmdCode == 6)
                {
                    cmdCode = 508;
                    aliasedWrite = "DCS_READ 0 0";
                }
                else
                    return ScriptError(rc, " unexpected custom DCS command ");
            }
            else
            {
                // Base code 3 becomes 41 when it has more than two params, and otherwise it is
                // written in read form, as code 4 always is. The code is then offset by 1024 for
                // DSI and 1280 for everything else. For example, DSI code 3 with four params gives
                // 41 + 1024 = 1065, and non-DSI code 4 gives 1284.
                if (cmd.cmdDef.cmdCode == 3)
                {
                    if (paramsCnt > 2)
                        cmdCode = 41;
                    else
                    {
                        isRead = true;
                        paramsString = "";
                    }
                }
                else if (cmd.cmdDef.cmdCode == 4)
                {
                    isRead = true;
                    paramsString = "";
                }
                cmdCode = cmdCode + (m_isDSI ? 1024 : 1280);
            }
            // The numeric code is turned into its script name. A failed lookup is reported through
            // ScriptError, and no line is written.
            rc = GetRPCScriptString(cmdCode, TOKEN_TYPE_SEND_VALTAVIK_CMD, ref cmdToken);
            if (rc < 0)
                return ScriptError(rc, " mapping cmdCode " + cmd.cmdDef.cmdCode.ToString() + " to name");
            sendCmd += cmdToken + " ";

            // The DCS field is "0" when there is no DCS definition or for custom DCS commands, and
            // otherwise it is the DCS command's name token.
            if (cmd.dcsCmdDef == null)
            {
                sendCmd += "0 ";
            }
            else
            {
                if (cmd.dcsCmdDef.DCSCmd == 0xFF)
                    cmdToken = "0";
                else
                {
                    rc = GetRPCScriptString(cmd.dcsCmdDef.DCSCmd, TOKEN_TYPE_SEND_VALTAVIK_CMD, ref cmdToken);
                    if (rc < 0)
                        return ScriptError(rc, " mapping dcsCmdCode " + cmd.dcsCmdDef.DCSCmd.ToString() + " to name");
                }
                sendCmd += cmdToken + " ";
            }

            sendCmd += cmd.BTA ? "1 " : "0 ";

            // The command's DT mode encoding is 0 for default, 1 for LP and any other value for
            // HS. It differs from the m_DTMode mapping in ScriptWritePGCfgInfo, where 1 means HS.
            if (cmd.DTMode  == 0)
                sendCmd += "DT_DEFAULT ";
            else if (cmd.DTMode == 1)
                sendCmd += "DT_LP ";
            else
                sendCmd += "DT_HS ";

            // VC starts at 0 and is written as 0 unless the parse assigns a value. It gets its own
            // field here, which is why the loop below skips the VC argument.
            int VC = 0;
            ArgList args = BuildBaseCmdArgList(cmd);
            ParseIntRadixArg(args, "VC", ref VC, true);
            sendCmd += VC.ToString() + " ";

            int argIndex = 0;
            if (aliasedWrite != "")
                sendCmd += aliasedWrite + " ";
            else if ((isRead == true))
            {
                // The read form writes the param count, then exactly two fields, each a hex byte
                // or a padding 0. For example, params [10] give "1 0Ah 0 ". After a successful
                // parse paramsCnt equals paramsVals.Length, so paramLim is min(count, 2).
                sendCmd += paramsCnt.ToString() + " ";
                int paramLim = Math.Min(paramsVals.Length, 2);
                for (j = 0; j < 2; j++)
                {
                    if (j < paramLim)
                        sendCmd += paramsVals[j].ToString("X2") + "h ";
                    else
                        sendCmd += "0 ";
                }
            }
            else
            {
                // Only the signal table yields these codes, because the other paths give 501 or
                // above, or 1024 or above. The first argument is scaled by 1000 and truncated, so
                // "2.5" becomes "2500".
                if ((cmdCode == 265) ||
                    (cmdCode == 274) ||
                    (cmdCode == 275) ||
                    (cmdCode == 276))
                {
                    double v = 0;
                    BelriTia.Util.ParseDouble(cmd.argVals[0],  ref v);
                    cmd.argVals[0] = "" + (int)(v * 1000.0);
                }
                // Exactly three argument fields are written. DCS arguments are read from argVals
                // after the base command's argCnt entries. Missing or empty arguments, and
                // "Params[]", become 0, since params are written at the end of the line. A VC
                // argument undoes the j step so it does not take up one of the three fields; for
                // example, arguments [VC, A, B] give "A B 0".
                for (j = 0; j < 3; j++)
                {
                    if (((cmd.dcsCmdDef == null) && (argIndex >= cmd.cmdDef.argCnt)) ||
                        ((cmd.dcsCmdDef != null) && (argIndex >= cmd.dcsCmdDef.argCnt)) ||
                        ((cmd.dcsCmdDef == null) && (cmd.argVals[argIndex] == "")) ||
                        ((cmd.dcsCmdDef != null) && (cmd.argVals[cmd.cmdDef.argCnt + argIndex] == "")))
                        sendCmd += "0 ";
                    else if (cmd.dcsCmdDef == null)
                    {
                        if (cmd.cmdDef.argNames[argIndex] == "Params[]")
                            sendCmd += "0 ";
                        else if (cmd.cmdDef.argNames[argIndex] == "VC")
                            j--;
                        else
                            sendCmd += cmd.argVals[argIndex] + " ";
                    }
                    else
                    {
                        if (cmd.dcsCmdDef.argNames[argIndex] == "Params[]")
                            sendCmd += "0 ";
                        else 
                            sendCmd += cmd.argVals[cmd.cmdDef.argCnt + argIndex] + " ";
                    }
                    argIndex++;
                }
            }
            // The file name is always quoted, and an empty pair of quotes is written when there is
            // none.
            sendCmd += "\"";
            if (cmd.fileName != null)
                sendCmd += cmd.fileName;
            sendCmd += "\" ";
            // The tail is the params text if any remains, otherwise NULL when there is no payload,
            // otherwise each payload byte as two hex digits with an "h". The read forms cleared
            // paramsString, so they fall through to the payload or NULL.
            if (paramsString != "")
                sendCmd += paramsString;
            else if (cmd.payload == null)
                sendCmd += "NULL ";
            else
            {
                for (j = 0; j < cmd.payload.Length; j++)
                {
                        sendCmd += cmd.payload[j].ToString("X2") + "h ";

                }
            }
            // cmdString receives the finished line whether or not it is written to the file.
            cmdString = sendCmd;
            if (write)
            {
                rc = ScriptWriteLine(sendCmd);
                if (rc < 0)
                    return rc;
            }
            return 0;
        }

        /// <summary>
        /// Takes the first "Params[]" argument as text. For a DCS command, the argument index is
        /// offset past the base command's argVals, so with a base argCnt of 3 and Params[] as DCS
        /// argument 1, it reads argVals[4]. For custom DCS (0xFF), argVals[1] is put in front, so
        /// it counts toward paramsCnt. paramsVals is reset to an empty array first. paramsCnt is
        /// set only after a successful parse; on a negative parse result it stays 0.
        /// </summary>
        public int GetCmdParams(Cmd cmd, ref String paramsString, ref int[] paramsVals, ref int paramsCnt)
        {

            int j;
            int rc = 0;
            paramsString = "";
            paramsCnt = 0;
            if (cmd.dcsCmdDef == null)
            {
                for (j = 0; j < cmd.cmdDef.argCnt; j++)
                {
                    if (cmd.cmdDef.argNames[j] == "Params[]")
                    {
                        paramsString = cmd.argVals[j];
                        break;
                    }
                }
            }
            else
            {
                if (cmd.dcsCmdDef.DCSCmd == 0xFF)
                    paramsString += cmd.argVals[1].ToString() + " ";
                for (j = 0; j < cmd.dcsCmdDef.argCnt; j++)
                {
                    if (cmd.dcsCmdDef.argNames[j] == "Params[]")
                    {
                        paramsString += cmd.argVals[cmd.cmdDef.argCnt + j];
                        break;
                    }
                }
            }
            paramsVals = new int[0];
            if (paramsString != null)
            {
                rc = BelriTia.Util.ParseIntList(paramsString, "Error: can't parse Param[]: ", 10, out paramsVals);
                if (rc < 0)
                    return rc;
                paramsCnt = paramsVals.Length;
            }
            return rc;
        }

        /// <summary>
        /// Writes the write-memory section. The partition interval is stored in seconds and written
        /// in microseconds with an E-6 suffix, so 0.0000125 becomes "12.50E-6". The two token
        /// lookups use locally defined type constants and share the token variable.
        /// </summary>
        public int ScriptWriteWriteMemoryInfo()
        {
            const int TOKEN_TYPE_SET_WM_IMAGE_DECODE_FORMAT = 256;
            const int SCRIPT_PARAM_MASK_RGB_BIT_ORDER = 0x40000;
            string token = "";

            if (!ScriptRecording)
                return 0;

            int rc;
            rc = ScriptWriteLine("// WRITE_MEMORY CONFIGURATION", true, false);
            if (rc < 0)
                return rc;

            string cmd = "# SET_OPTION OPT_ENABLE_WM_PARTITIONING " + (m_wmPartEnable ? "1" : "0");
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_OPTION OPT_WM_QUANTIZE_TO_LINE_LENGTH_MULTIPLE " + (m_wmQuantToLineLenMultiple ? "1" : "0");
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_WM_PARTITION_LENGTH " + m_wmPartLen.ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_WM_PARTITION_INTERVAL " + (1000000 * m_wmPartInterval).ToString("F2") + "E-6";
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            GetRPCScriptString(m_wmVideoFormat, TOKEN_TYPE_SET_WM_IMAGE_DECODE_FORMAT, ref token);
            cmd = "# SET_WM_IMAGE_DECODE_FORMAT " + token;
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            GetRPCScriptString(m_wmRGBBitOrder, SCRIPT_PARAM_MASK_RGB_BIT_ORDER, ref token);
            cmd = "# SET_WM_RGB_BIT_ORDER " + token;
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;
            return 0;
        }

        /// <summary>
        /// Loops over lanes, using m_preSyncPost.Length as the lane count, so m_default must have
        /// at least that many entries. For each lane it writes the default flag and seven symbol
        /// sequences, then shared timing values taken from array indices 1 to 5.
        /// </summary>
        public int ScriptWriteCPhyParameterInfo()
        {

            int rc;
            int j;
            if (!ScriptRecording)
                return 0;
            rc = ScriptWriteLine("// CPHY CONFIGURATION", true, false);
            if (rc < 0)
                return rc;
            if (rc < 0) return rc;

            string cmd = "# SET_CPHY_ALL_LANES_COMMON " + (m_CPhyTiming.m_allLanesCommon ? "1" : "0");
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;
            ulong pat;
            int i;
            for (j = 0; j < m_CPhyTiming.m_preSyncPost.Length; j++)
            {
                cmd = "# SET_CPHY_LANE_DEFAULT " + j.ToString() + " " + (m_CPhyTiming.m_default[j] ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_START_PREAMBLE");
                // Each pattern packs 3-bit symbols with the first symbol in the lowest bits. For
                // example, 0x2B (binary 101 011) with a count of 2 writes "3 5". A ulong holds at
                // most 21 symbols, and later symbols read as 0. Unlike the sequences below, an
                // empty start preamble gets no NULL.
                pat = m_CPhyTiming.m_preSyncPost[j].m_preamblePat[0];
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_preambleSymCnt[0]; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_USER_PREAMBLE");
                pat = m_CPhyTiming.m_preSyncPost[j].m_preamblePat[1];
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_preambleSymCnt[1]; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                // When the symbol count is 0 the loop never runs and i stays 0, so the sequence is
                // written as NULL.
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;


                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_END_PREAMBLE");
                pat = m_CPhyTiming.m_preSyncPost[j].m_preamblePat[2];
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_preambleSymCnt[2]; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_POSTAMBLE");
                pat = m_CPhyTiming.m_preSyncPost[j].m_postamblePat;
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_postambleSymCnt; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }

                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_SYNC");
                pat = m_CPhyTiming.m_preSyncPost[j].m_syncPat;
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_syncSymCnt; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_SYNC1");
                pat = m_CPhyTiming.m_preSyncPost[j].m_syncPat1;
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_sync1SymCnt; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_SYNC2");
                pat = m_CPhyTiming.m_preSyncPost[j].m_syncPat2;
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_sync2SymCnt; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = string.Format("# SET_CPHY_SYMBOL_SEQUENCE {0} {1} ", j, "CPHY_SEQ_SYNC3");
                pat = m_CPhyTiming.m_preSyncPost[j].m_syncPat3;
                for (i = 0; i < m_CPhyTiming.m_preSyncPost[j].m_sync3SymCnt; i++)
                {
                    cmd += (pat & 7).ToString() + " ";
                    pat >>= 3;
                }
                if (i == 0) cmd += "NULL";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

            }

            // Each timing parameter is written as its nanosecond value followed by its LP UI
            // value, taken from the same index in two parallel arrays.
            cmd = "# SET_CPHY_PARAMETER CPHY_PARAM_HS_PREPARE " + m_CPhyTiming.m_userSetInNs[1].ToString() + " " + m_CPhyTiming.m_userSetInLPUI[1].ToString();
            rc = ScriptWriteLine(cmd);
            


            if (rc < 0) return rc;


            cmd = "# SET_CPHY_PARAMETER CPHY_PARAM_HS_EXIT " + m_CPhyTiming.m_userSetInNs[2].ToString() + " " + m_CPhyTiming.m_userSetInLPUI[2].ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_CPHY_PARAMETER CPHY_PARAM_TA_GO " + m_CPhyTiming.m_userSetInNs[3].ToString() + " " + m_CPhyTiming.m_userSetInLPUI[3].ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_CPHY_PARAMETER CPHY_PARAM_TA_GET " + m_CPhyTiming.m_userSetInNs[4].ToString() + " " + m_CPhyTiming.m_userSetInLPUI[4].ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_CPHY_PARAMETER CPHY_PARAM_WAKEUP " + m_CPhyTiming.m_userSetInNs[5].ToString() + " " + m_CPhyTiming.m_userSetInLPUI[5].ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            // The TGR lengths come from lane 0 only, even when lanes are configured separately.
            cmd = "# SET_TGR_PRE_LENGTH " + m_CPhyTiming.m_preSyncPost[0].m_tgrPreLength.ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_TGR_PRE_USER_LENGTH " + m_CPhyTiming.m_preSyncPost[0].m_tgrUserLength.ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            cmd = "# SET_TGR_PRE_END_LENGTH " + m_CPhyTiming.m_preSyncPost[0].m_tgrEndLength.ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            
            cmd = "# SET_TGR_POST_LENGTH " + m_CPhyTiming.m_preSyncPost[0].m_tgrPostLength.ToString();
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;

            // Lane delays are recorded as enabled exactly when the maximum skew delay is positive.
            cmd = "# SET_ENABLE_LANE_DELAYS " + ((m_CPhyTiming.m_maxSkewDelay > 0) ? "1" : "0");
            rc = ScriptWriteLine(cmd);
            if (rc < 0) return rc;
            return 0;
        }

        /// <summary>
        /// Each option line is written only when its bit is set in optionMask, and -1 writes them
        /// all. Bit 128 controls both the loop and hold-last-symbol options. The DSI and CSI header
        /// lines are written whenever that standard is active, even if none of its option bits are
        /// set.
        /// </summary>
        public int ScriptWriteOptionInfo(int optionMask)
        {
            if (!ScriptRecording)
                return 0;
            int rc;
            rc = ScriptWriteLine("// OPTION CONFIGURATION", true, false);
            if (rc < 0)
                return rc;
            string cmd;
            if ((optionMask & 128) != 0)
            {
                cmd = "# SET_OPTION OPT_LOOP_COMMANDS " + (m_loop ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((optionMask & 128) != 0)
            {
                cmd = "# SET_OPTION OPT_ENABLE_HOLD_LAST_SYMBOL_TEST_MODE " + (m_enableHoldLastSymbolTestMode ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((optionMask & 8192) != 0)
            {
                cmd = "# SET_OPTION OPT_WAIT_ON_EXT_EVENT_TO_START " + (m_runPGOnExtEvt ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((optionMask & 1024) != 0)
            {
                cmd = "# SET_OPTION OPT_DISABLE_EVENT_TIMEOUT " + (m_disableEventTimeout ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }

            if ((optionMask & 64) != 0)
            {
                cmd = "# SET_OPTION OPT_ENABLE_CMD_INSERTION " + (m_insertOK ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((optionMask & 262144) != 0)
            {
                cmd = "# SET_OPTION OPT_DISCARD_DURING_INSERTION " + (m_discardDuringInsert ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }

            if ((optionMask & 2048) != 0)
            {
                cmd = "# SET_OPTION OPT_SEND_SINGLE_PKT_PER_HS_BURST " + (m_singlePktPerHSBurst ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((optionMask & 32768) != 0)
            {
                cmd = "# SET_OPTION OPT_ALLOW_IMAGE_RESCALING " + (m_allowImageRescaling ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if (m_isDSI)
            {
                rc = ScriptWriteLine("// DSI-only options", true, false);
                if (rc < 0)
                    return rc;

                // Bit 256 controls all three DSI options together.
                if ((optionMask & 256) != 0)
                {
                    cmd = "# SET_OPTION OPT_ENABLE_EOT_PKTS " + (m_enableEoTp ? "1" : "0");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                    cmd = "# SET_OPTION OPT_ENABLE_DSI_SCRAMBLING " + (m_scramble ? "1" : "0");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                    cmd = "# SET_OPTION OPT_SEND_PPS_WITH_COMPRESSED_VIDEO " + (m_autoSendPPS ? "1" : "0");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                }
            }

            if (m_isCSI)
            {
            
                    rc = ScriptWriteLine("// CSI-only options", true, false);
                    if (rc < 0)
                        return rc;
                    if ((optionMask & 131072) != 0)
                    {
                        cmd = "# SET_OPTION OPT_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION " + (m_compressExceptionUsePred1 ? "1" : "0");
                        rc = ScriptWriteLine(cmd);
                        if (rc < 0) return rc;
                    }
           
               // The Bayer flag and the encode type are written together, and m_bayerType must be
               // a valid index into BAYER_TYPE_NAMES.
               if ((optionMask & SCRIPT_PARAM_MASK_ENCODE_RAW_FORMAT_AS_BAYER) != 0)
               {
                    cmd = "# SET_OPTION OPT_ENCODE_RAW_FORMAT_AS_BAYER " + (m_rawIsBayer ? "1" : "0");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                    cmd = "# SET_BAYER_ENCODE_TYPE \"" + FrameConvert.BAYER_TYPE_NAMES[m_bayerType] + "\"";
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                }
            }
            return 0;
        }

        /// <summary>
        /// When bracketWidthEditConfig is true, the settings are wrapped in START_EDIT_CONFIG and
        /// END_EDIT_CONFIG. An early error return leaves the START line without a matching END.
        /// </summary>
        public int ScriptWritePGCfgInfo(bool bracketWidthEditConfig, int paramMask)

        {
            string DTMode = "";
            if (!ScriptRecording)
                return 0;

            int rc;
            if (bracketWidthEditConfig)
            {
                rc = ScriptWriteLine("// INSTRUMENT CONFIGURATION", true, false);
                if (rc < 0)
                    return rc;
                rc = ScriptWriteLine("# START_EDIT_CONFIG");
                if (rc < 0)
                    return rc;
            }
            string cmd;
            if ((paramMask & 1) != 0)
            {
                // 1 is written as HS and every other value as LP.
                DTMode = m_DTMode == 1 ? "DT_HS" : "DT_LP";
                cmd = "# SET_DT_MODE " + DTMode;
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }

            if ((paramMask & 4) != 0)
            {
                // Frequencies are written in MHz with an E+6 suffix, so 18,000,000 becomes
                // "18.00E+6".
                cmd = "# SET_LP_FREQ " + (.000001 * m_lpClkFreq).ToString("F2") + "E+6";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((paramMask & 2) != 0)
            {
                cmd = "# SET_HS_SYM_RATE " + (.000001 * m_hsBitRate).ToString("F2") + "E+6";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }

            if ((paramMask & 8) != 0)
            {
                cmd = "# SET_LANE_CNT " + m_laneCnt.ToString();
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if ((paramMask & 16) != 0)
            {
                cmd = "# SET_ENABLE_ALL_HS_VOLT_COMMON " + ((m_pgConfig.allHSCommon) ? "1" : "0");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
                // With common HS voltages only entry 0 is written; otherwise four entries are
                // written, so the voltage and delay arrays must hold four values.
                int nComp = m_pgConfig.allHSCommon ? 1 : 4;
                int j;
                for (j = 0; j < nComp; j++)
                {
                    cmd = "# SET_HS_LOW_VOLT " + j.ToString() + " " + m_pgConfig.HSLowVoltages[j].ToString("F2");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                }
                for (j = 0; j < nComp; j++)
                {
                    cmd = "# SET_HS_HIGH_VOLT " + j.ToString() + " " + m_pgConfig.HSHighVoltages[j].ToString("F2");
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                }
                cmd = "# SET_LP_LOW_VOLT " + m_pgConfig.LPLowVoltage.ToString("F2");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = "# SET_LP_HIGH_VOLT " + m_pgConfig.LPHighVoltage.ToString("F2");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
                for (j = 0; j < nComp; j++)
                {
                    // Delays are stored in seconds and written in picoseconds with no decimals, so
                    // 1.5e-10 becomes "150E-12".
                    cmd = "# SET_LANE_DELAY " + j.ToString() + " " + (1000000000000.0 * m_pgConfig.delays[j]).ToString("F0") + "E-12";
                    rc = ScriptWriteLine(cmd);
                    if (rc < 0) return rc;
                }
                cmd = "# SET_LP_LOW_CONT_THRESH " + m_pgConfig.lp0ContThresh.ToString("F2");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = "# SET_LP_HIGH_CONT_THRESH " + m_pgConfig.lp1ContThresh.ToString("F2");
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                // The BTA wait time is written in microseconds, so 0.0001 becomes "100.00E-6".
                cmd = "# SET_BTA_WAIT_TIME " + ((1000000.0 * m_pgConfig.BTAWaitTimeout).ToString("F2")) + "E-6";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                cmd = "# SET_TRIG_PULSE_WIDTH " + m_pgConfig.trigPulseWidth.ToString();
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;

                // The lane map is written as four hex digits with an "h" suffix, so 0x123 becomes
                // "0123h".
                cmd = "# SET_LANE_MAP " + m_pgConfig.laneMap.ToString("X4") + "h";
                rc = ScriptWriteLine(cmd);
                if (rc < 0) return rc;
            }
            if (bracketWidthEditConfig)
            {
                rc = ScriptWriteLine("# END_EDIT_CONFIG");
                if (rc < 0)
                    return rc;
            }
            return 0;
        }

    }
}
