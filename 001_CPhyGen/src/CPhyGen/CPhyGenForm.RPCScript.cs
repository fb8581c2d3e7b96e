/*
 * Records GUI settings as script text, runs such scripts line by line, and manages the RPC server
 * that takes remote commands. The ScriptWrite methods emit '# COMMAND value' lines and '//'
 * comment lines through ScriptWriteLine, and do nothing but return ERR.OK when ScriptRecording is
 * off. ProcessRPCScript splits a file or a string into lines and passes each to
 * ProcessRPCScriptLine. That method tokenizes the line, resolves the command name through RPCCmds
 * or RPCDefs, fills a typed argument template from GetRPCCmdArgTypes or
 * GetRPCCmdArgTypesForNonPktCmd, and hands the filled array to ParseComplete for dispatch through
 * an RPCScript built on ProcessRPCCmd. Remote requests reach RPCCallback from the RPCServer that
 * SetRPCPort creates. ERR.m_errorCode and ERR.m_errorMsg are shared error state, cleared at the
 * start of each callback and each script line.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using BelriTia;
using CPhyGenCtlRPC;

namespace CPhyGen {
    partial class CPhyGenForm : System.Windows.Forms.Form {

        //################################################################
        public int ScriptWriteDSCConfig() {
            // Writes the DSC settings held in m_DSCConfig as five '# SET_DSC_...' lines. Because
            // it returns ERR.OK while recording is off, callers can invoke it without checking
            // ScriptRecording first.
            if (!ScriptRecording)
                return ERR.OK;

            // The section heading is a '//' line, which ProcessRPCScriptLine returns on without
            // running anything when the script is replayed.
            int ret = ScriptWriteLine("// DSC CONFIGURATION", true, false);

            // Each command line is '# ', then the command name, then its value, which is the token
            // order that ProcessRPCScriptLine expects on replay.
            string cmd = "# SET_DSC_SLICE_WIDTH " + m_DSCConfig.sliceWidth.ToString();
            ret = ScriptWriteLine(cmd);
            if (ret < 0) return ret;

            cmd = "# SET_DSC_SLICE_HEIGHT " + m_DSCConfig.sliceHeight.ToString();
            ret = ScriptWriteLine(cmd);
            if (ret < 0) return ret;

            // Booleans are written as 1 or 0. For example, useBlockPrediction true gives '#
            // SET_DSC_USE_BLOCK_PREDICTION 1'.
            cmd = "# SET_DSC_USE_BLOCK_PREDICTION " +
                (m_DSCConfig.useBlockPrediction ? "1" : "0");
            ret = ScriptWriteLine(cmd);
            if (ret < 0) return ret;

            cmd = "# SET_DSC_ONE_CHUNK_PER_PACKET " +
                (m_DSCConfig.oneChunkPerPacket ? "1" : "0");
            ret = ScriptWriteLine(cmd);
            if (ret < 0) return ret;

            // The file name is written between double quotes. For example, configFn cfg\a.cfg
            // gives '# SET_DSC_CONFIG_FILENAME "cfg\a.cfg"'.
            cmd = "# SET_DSC_CONFIG_FILENAME \"" +
                m_DSCConfig.configFn + "\"";
            ret = ScriptWriteLine(cmd);
            if (ret < 0) return ret;

            return ERR.OK;
        }//end ScriptWriteDSCConfig()

        //################################################################
        public int ScriptWriteTimingInfo() {
            // Writes m_frameTiming in this order: the common values, then the DSI or CSI lines,
            // then the external-event flag, then the master selection. valTmp receives the text
            // from each GetRPCScriptString call below and is reused for every blanking-mode,
            // 3D-format and master line.
            string valTmp = "";
            if (!ScriptRecording)
                return ERR.OK;

            int ret = ScriptWriteLine("// TIMING CONFIGURATION", true, false);
            // HTOTAL and VTOTAL are written only as '//' lines. They are recorded for the reader,
            // but nothing is sent for them when the script is replayed.
            string cmt = "// HTOTAL " + m_frameTiming.HTotalPix.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "// VTOTAL " + m_frameTiming.VTotalLines.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // After each '#' line, any negative ScriptWriteLine result is returned at once and the
            // remaining lines are not written.
            cmt = "# SET_TIMING_HSYNC " + m_frameTiming.HSyncPix.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "# SET_TIMING_HACTIVE " + m_frameTiming.HActivePix.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "# SET_TIMING_VSYNC " + m_frameTiming.VSyncLines.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "# SET_TIMING_VACTIVE " + m_frameTiming.VActiveLines.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // Line time is scaled by 1e6, printed with four decimals and given an E-6 suffix, so
            // the text still reads in seconds. For example, lineTime 1.48148e-5 gives
            // '14.8148E-6'.
            cmt = "# SET_TIMING_LINE_TIME " + (m_frameTiming.lineTime * 1e6).ToString("F4") +
                "E-6";
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // Pixel clock is scaled by 1e-6 and given an E+6 suffix. For example, pixClk 148500000
            // gives '148.5000E+6'.
            cmt = "# SET_TIMING_PIX_CLK " + (m_frameTiming.pixClk * 1e-6).ToString("F4") +
                "E+6";
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // Frame rate and HS symbol rate are printed unscaled with four decimals. For example,
            // 60 gives '60.0000'.
            cmt = "# SET_TIMING_FRAME_RATE " + m_frameTiming.frameRate.ToString("F4");
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "# SET_TIMING_HS_SYM_RATE " + m_frameTiming.HSBitRate.ToString("F4");
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            cmt = "# SET_TIMING_ENABLE_CONTINUOUS_MODE " +
                (m_frameTiming.continuous ? "1" : "0");
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // These are the DSI lines: porches, pulse and burst modes, field order, four blanking
            // modes and the 3D block. m_isDSI and m_isCSI are tested separately, so if both were
            // set, both blocks would be written.
            if (m_isDSI) {
                cmt = "# SET_TIMING_HBPORCH " + m_frameTiming.HBackPorchPix.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_HFPORCH " + m_frameTiming.HFrontPorchPix.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_VBPORCH " + m_frameTiming.VBackPorchLines.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_VFPORCH " + m_frameTiming.VFrontPorchLines.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_ENABLE_DSI_PULSE_MODE " +
                    (m_frameTiming.useSyncPulses ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_ENABLE_DSI_BURST_MODE " +
                (m_frameTiming.burstMode ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_TOP_FIELD_FIRST " +
                    (m_frameTiming.topFieldFirst ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                // GetRPCScriptString puts the script text for HSyncBlankMode into valTmp, with
                // 0x8000 passed as its second argument. The other three blanking modes below
                // follow the same pattern.
                GetRPCScriptString(m_frameTiming.HSyncBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_HSYNC_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                GetRPCScriptString(m_frameTiming.HBPBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_HBPORCH_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                GetRPCScriptString(m_frameTiming.HFPBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_HFPORCH_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                GetRPCScriptString(m_frameTiming.VBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_VERTICAL_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                // In DSI mode the 3D enable flag is written every time. The other 3D parameters
                // are written only when it is on, so a script recorded with 3D off sets only this
                // one.
                cmt = "# SET_3D_PARAMETER PARAM_3D_ENABLE " + (m_frameTiming.enable3D ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                if (m_frameTiming.enable3D) {
                    // stream3DMode 1 maps to PORTRAIT_MODE and any other value to LANDSCAPE_MODE.
                    // Just below, displayOrientation 0 maps to PORTRAIT_MODE, so the two fields
                    // encode portrait with different numbers.
                    cmt = "# SET_3D_PARAMETER PARAM_3D_STREAM_MODE " +
                        (m_frameTiming.stream3DMode == 1 ? "PORTRAIT_MODE" : "LANDSCAPE_MODE");
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                    cmt = "# SET_3D_PARAMETER PARAM_3D_DISPLAY_ORIENTATION " +
                        (m_frameTiming.displayOrientation == 0 ? "PORTRAIT_MODE" : "LANDSCAPE_MODE");
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                    // LROrder 0 gives LEFT_FIRST, and any nonzero value gives RIGHT_FIRST.
                    cmt = "# SET_3D_PARAMETER PARAM_3D_LR_ORDER " +
                        (m_frameTiming.LROrder == 0 ? "LEFT_FIRST" : "RIGHT_FIRST");
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                    // format3D is converted with 0x40 as the second argument, not the 0x8000 used
                    // for the blanking modes.
                    GetRPCScriptString(m_frameTiming.format3D, 0x40, ref valTmp);
                    cmt = "# SET_3D_PARAMETER PARAM_3D_FORMAT " + valTmp;
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                    cmt = "# SET_3D_PARAMETER PARAM_3D_VSYNC " +
                        (m_frameTiming.VSync3D ? "1" : "0");
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                    cmt = "# SET_3D_PARAMETER PARAM_3D_INTER_FRAME_VACT " +
                        m_frameTiming.interFrameVAct.ToString();
                    ret = ScriptWriteLine(cmt);
                    if (ret < 0)
                        return ret;

                }
            }

            // These are the CSI lines. The HSync and vertical blanking modes are written here as
            // well as in the DSI block, from the same fields and with the same conversion.
            if (m_isCSI) {
                cmt = "# SET_TIMING_ENABLE_CSI_LSLE_MODE " +
                    (m_frameTiming.useLSLE ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_ENABLE_CSI_FRAME_NUMBERING " +
                (m_frameTiming.frameIncr ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                cmt = "# SET_TIMING_ENABLE_CSI_LINE_NUMBERING " +
                (m_frameTiming.lineIncr ? "1" : "0");
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                GetRPCScriptString(m_frameTiming.HSyncBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_HSYNC_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;

                GetRPCScriptString(m_frameTiming.VBlankMode, 0x8000, ref valTmp);
                cmt = "# SET_TIMING_VERTICAL_BLANKING_MODE " + valTmp;
                ret = ScriptWriteLine(cmt);
                if (ret < 0)
                    return ret;
            }

            // This line is written whatever the interface type and always comes before the master
            // line, which ends the section.
            cmt = "# SET_ADVANCE_FRAME_ON_EXTERNAL_EVENT " +
                (m_frameTiming.advanceFrameOnExtEvt ? "1" : "0");
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            // Master parameter set must be last, because it is used to set timings,
            // so all timing parameters should be set before master is set.
            GetRPCScriptString(m_frameTiming.baseParamInx, 0x8, ref valTmp);
            // The text after SET_TIMING_MASTER is baseParamInx converted by the GetRPCScriptString
            // call just above, with 0x8 as its second argument.
            cmt = "# SET_TIMING_MASTER " + valTmp ;
            ret = ScriptWriteLine(cmt);
            if (ret < 0)
                return ret;

            return ERR.OK;
        }//end ScriptWriteTimingInfo()

        //################################################################
        public int ScriptWriteSystemInfo() {

            // Writes a header block with the creation time, the program version and the connected
            // instrument. Like the other writers, it does nothing unless ScriptRecording is set.
            if (!ScriptRecording)
                return ERR.OK;

            // The date uses the short date format of the current culture. TimeOfDay prints as a
            // TimeSpan with fractional seconds, such as 14:03:27.1234567.
            DateTime dt = DateTime.Now;
            string cmt = "// Script file created " + dt.ToShortDateString() + " " + dt.TimeOfDay.ToString();
            int ret = ScriptWriteLine(cmt, false, true);
            if (ret < 0) {
                return ret;
            }

            // The version is read from the metadata of the running assembly, so it records the
            // build that wrote the script.
            cmt = "// CPhyGenCtl version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ret = ScriptWriteLine(cmt);
            if (ret < 0) {
                return ret;
            }

            // Write serial number and FPGA revision of instrument being used to generate script
            if (G.m_serNum == 0) {
                // A zero G.m_serNum takes this branch, which writes one comment and makes no FPGA
                // query.
                cmt = "// No CPhyGen instrument connected";
                ret = ScriptWriteLine(cmt);
                if (ret < 0) {
                    return ret;
                }
            } else {
                cmt = "// Connected to CPhyGen instrument serial # " + G.m_serNum.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0) {
                    return ret;
                }

                float fpgaVersion = 0;
                // The FPGA version is queried live, with 0 as the first argument. A failure goes
                // through ScriptError with a context phrase instead of being returned as is.
                ret = G.m_comm.GetFPGAVersion(0, ref fpgaVersion);
                if (ret < 0) {
                    return ScriptError(ret, " reading instrument version");
                }

                cmt = "// Instrument version is: " + fpgaVersion.ToString();
                ret = ScriptWriteLine(cmt);
                if (ret < 0) {
                    return ret;
                }
            }
            return ERR.OK;
        } // end ScriptWriteSystemInfo()

        //################################################################
        public bool GetRPCEnable() {
            return m_RPCEnable;
        }

        //################################################################
        public int SetRPCEnable(bool enable) {
            // Stores the flag and then rebuilds the server on the current port. Turning it off
            // disposes any running server, and turning it on starts one.
            m_RPCEnable = enable;
            return SetRPCPort(m_RPCPort);
        }

        //################################################################
        public int SetRPCEnable(bool enable, int port) {
            // Works like the one-argument form but also replaces the port. For example, (true, 0)
            // ends with m_RPCEnable false, m_RPCPort 0 and an error result.
            m_RPCEnable = enable;
            return SetRPCPort(port);
        }

        //################################################################
        public int GetRPCPort() {
            return m_RPCPort;
        }

        //################################################################
        public int SetRPCPort(int port) {
            // clean up old RPC server if there was one
            if (m_RPCServer != null) {
                // Disposal happens on every call, even when the port is unchanged, so an enabled
                // server is always torn down and created again.
                m_RPCServer.Dispose();
                m_RPCServer = null;
            }

            // A positive port is stored even while RPC is disabled, so a later SetRPCEnable(true)
            // starts the server on it.
            if (port > 0) {
                m_RPCPort = port;
                if (m_RPCEnable) {
                    m_RPCServer = new RPCServer(port, RPCCallback);
                    // If the new server does not report Ready, enabling is turned back off and an
                    // error naming the port is returned.
                    if (!m_RPCServer.Ready) {
                        m_RPCEnable = false;
                        return ERR.RErr(-1, "Error creating RPC server for port " + port.ToString() + ".  Is is in use?");
                    }
                }
            } else {
                //if listen enabled but port number invalid
                m_RPCPort = 0;
                // A zero or negative port clears the stored port. This is an error only when RPC
                // was enabled, and in that case enabling is turned off.
                if (m_RPCEnable) {
                    m_RPCEnable = false;
                    return ERR.RErr(-1, "Error creating RPC server for port " + port.ToString() + ".  Invalid port number.");
                }
            }

            return ERR.OK;

        } // end SetRPCPort()
          //################################################################
        public void SetInt32(byte[] dst, int dstOff, int val) {
            // Writes val low byte first, whatever the host byte order. For example, 0x12345678
            // becomes 78 56 34 12 and -2 becomes FE FF FF FF. dst must have room at dstOff through
            // dstOff+3, or an IndexOutOfRangeException is thrown.
            for (int k = 0; k < 4; ++k)
                dst[dstOff+k] = (byte)((val >> (8 * k)) & 255); // assumes little-endian
        }

        //################################################################
        public void SetBytes(byte[] dst, int dstOff, byte[] src, int srcLength) {
            // Copies srcLength bytes one element at a time. Both arrays must hold enough bytes,
            // and a srcLength of 0 copies nothing.
            for (int k = 0; k < srcLength; ++k)
                dst[dstOff+k] = src[k];
        }

        //################################################################
        public int RPCCallback(int cmd, byte[] args, ref byte[] resp) {
            // The RPCServer calls this for each remote request. The return value is the command's
            // result code, and ProcessRPCCmd fills resp for every command except code 3.
            byte[] temp = new byte[1];
            int ret;

            try {

                // Error state is reset first, so a message left by an earlier command is not
                // reported for this one.
                ERR.m_errorCode = ERR.OK;
                ERR.m_errorMsg = "";

                // Command code 3 is answered here. Its argument bytes are unpacked as one byte
                // array, and ComputeCRC's result over the whole array becomes the return value.
                // resp is left as given.
                if (cmd == 3) {
                    ret = MyMarshal.ParseArgs<byte[]>(args, ref temp);
                    if (ret < 0)
                        return ret;

                    ret = VALTAVIKSupport.ComputeCRC(temp, 0, temp.Length);
                } else {
                    ret = ProcessRPCCmd(cmd, args, ref resp);
                }
            } catch {
                // Any exception, whether from unpacking or from command processing, becomes -1, so
                // it does not escape to the caller.
                return -1;
            }
            return ret;

        } // end RPCCallback()

        //################################################################
        public int GetRPCScriptCmdCode(string token) {
            object classValue = null;
            // Upper-casing makes command names case insensitive. The name is matched against the
            // fields of a new RPCCmds instance, and the field's value is the code. An unknown name
            // returns ERR.SYNTAXERR.
            token = token.ToUpper();
            if (Util.FindFieldValueInClass(new RPCCmds(), token, ref classValue))
                return (int)classValue;
            return ERR.SYNTAXERR;

        } // end GetRPCScriptCmdCode()

        //################################################################
        public int GetRPCScriptDefsCode(string token) {
            object classValue = null;
            // This is the same lookup against RPCDefs. An unknown name gives -1, which has no case
            // in GetRPCCmdArgTypesForNonPktCmd and so yields a null template.
            token = token.ToUpper();
            if (Util.FindFieldValueInClass(new RPCDefs(), token, ref classValue))
                return (int)classValue;

            return -1;
        } // end GetRPCScriptDefsCode()
          //################################################################
        public bool InitDefaultArgs(int cmdCode, int argCnt, object[] args) {
            // Returns false for every input and leaves args as they are.
            return false;
        }

		//################################################################
        public object[] GetRPCCmdArgTypesForNonPktCmd(int nonPktCmd) {
            // Builds the argument template for a command listed in RPCDefs.NonPktCmds. Slot 0
            // holds the code, and each later slot holds a 0, an empty string or a one-byte array
            // whose type tells ProcessRPCScriptLine how to read the matching token. The array is
            // one longer than the argument count, and a code with no case gives null.
            object[] args = null;

            switch (nonPktCmd) {

            // commands with no arguments
            case 258:
            case 260:
            case 261:
            case 262:
            case 263:
            case 270:
            case 277:
            case 289:
                args = new object[1];
                args[0] = nonPktCmd;
                break;

            // arguments INT
            case 264:
            case 266:
            case 272:
            case 288:
                args = new object[2];
                args[0] = nonPktCmd;
                args[1] = 0;
                break;

            // arguments INT, INT
            case 265:
            case 276:
            case 286:
            case 287:
            case 267:
            case 268:
            case 269:
                args = new object[3];
                args[0] = nonPktCmd;
                args[1] = 0;
                args[2] = 0;
                break;

            // arguments INT, INT, INT
            case 275:
                args = new object[4];
                args[0] = nonPktCmd;
                args[1] = 0;
                args[2] = 0;
                args[3] = 0;
                break;

            // arguments INT, BYTES
            case 282:
            // The byte array has to be the last slot, because the line parser joins every
            // remaining token of the line into it.
            case 281:
                args = new object[3];
                args[0] = nonPktCmd;
                args[1] = 0;
                args[2] = new byte[1];
                break;

            // arguments STRING
            case 507:
            case 509:
                args = new object[2];
                args[0] = nonPktCmd;
                args[1] = "";
                break;

            } // end switch (nonPktCmd)

            return args;
		} // end GetRPCCmdArgTypesForNonPktCmd()
          //################################################################

        public object[] GetRPCCmdArgTypes(int cmdCode) {
            // Uses the same template scheme for commands named in RPCCmds. For example, a code in
            // the INT list yields {code, 0}, so a single integer token completes the command. A
            // code with no case returns null, which the line parser reports as an unsupported
            // command.
            object[] args = null;

            switch (cmdCode) {

            // VALTAVIK packet command
            case 1:
                // Codes 1, 2 and 4 have fixed layouts that ParseComplete unpacks by position, each
                // ending with a string and a byte array. Changing a layout here requires the same
                // change to the casts in ParseComplete.
                args = new object[11];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = 0;
                args[4] = 0;
                args[5] = 0;
                args[6] = 0;
                args[7] = 0;
                args[8] = 0;
                args[9] = "";
                args[10] = new byte[1];
                break;

            // Add VALTAVIK packet command
            case 2:
                args = new object[12];
                args[0] = cmdCode;
                args[1] = "";
                args[2] = 0;
                args[3] = 0;
                args[4] = 0;
                args[5] = 0;
                args[6] = 0;
                args[7] = 0;
                args[8] = 0;
                args[9] = 0;
                args[10] = "";
                args[11] = new byte[1];
                break;

            // Impaired VALTAVIK packet command
            case 4:
                args = new object[15];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = 0;
                args[4] = 0;
                args[5] = 0;
                args[6] = 0;
                args[7] = 0;
                args[8] = 0;
                args[9] = 0;
                args[10] = 0;
                args[11] = 0;
                args[12] = 0;
                args[13] = "";
                args[14] = new byte[1];
                break;

            // list of commands with no arguments
            case 640:
            case 642:
            case 644:
            case 1281:
            case 1283:
            case 1284:
            case 8:
            case 409:
            case 522:
            case 419:
            case 352:
            case 353:
            case 10:
            case 774:
            case 771:
                args = new object[1];
                args[0] = cmdCode;
                break;

            // Boolean parameters
            case 261:
            // The slot starts as false, so its token is parsed as a bool and not as an integer.
            case 262:
            case 518:
            case 412:
            case 396:
            case 397:
            case 398:
            case 399:
            case 400:
            case 415:
            case 405:
                args = new object[2];
                args[0] = cmdCode;
                args[1] = false; // Boolean argument
                break;

            // arguments INT
            case 1280:
            case 260:
            case 273:
            case 11:
            case 1025:
            case 257:
            case 275:
            case 1153:
            case 385:
            case 386:
            case 387:
            case 388:
            case 389:
            case 390:
            case 391:
            case 392:
            case 928:
            case 930:
            case 931:
            case 401:
            case 402:
            case 403:
            case 404:
            case 514:
            case 516:
            case 524:
            case 525:
            case 517:
            case 9:
            case 410:
            case 523:
            case 420:
            case 526:
            case 421:
            case 422:
            case 423:
            case 424:
            case 425:
            case 426:
            case 274:
            case 6:
            case 414:
            case 897:
                args = new object[2];
                args[0] = cmdCode;
                args[1] = 0;
                break;

            // arguments FLOAT
            case 258:
            // The 0f literal makes the slot a float, so the token is parsed as a floating-point
            // value and not as an int.
            case 259:
            case 265:
            case 266:
            case 269:
            case 270:
            case 271:
            case 272:
            case 393:
            case 394:
            case 395:
            case 411:
            case 929:
                args = new object[2];
                args[0] = cmdCode;
                args[1] = 0f;
                break;

            // arguments STRING
            case 1286:
            case 1285:
            case 1024:
            case 1026:
            case 1288:
            case 7:
            case 1154:
            case 5:
            case 406:
            case 407:
            case 408:
            case 519:
            case 520:
            case 521:
            case 416:
            case 417:
            case 418:
            case 427:
            case 641:
            case 1282:
                args = new object[2];
                args[0] = cmdCode;
                args[1] = "";
                break;

            // arguments INT, INT
            case 1152:
            case 413:
            case 515:
                args = new object[3];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                break;

            // arguments INT, FLOAT
            case 263:
            case 264:
            case 267:
                args = new object[3];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0f;
                break;

            // arguments INT, STRING
            case 643:
                args = new object[3];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = "";
                break;

            // Arguments STRING, STRING
            case 428:
            case 429:
                args = new object[3];
                args[0] = cmdCode;
                args[1] = "";
                args[2] = "";
                break;

            // Arguments INT, INT, INT
            case 513:
                args = new object[4];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = 0;
                break;

            // Arguments INT, INT, STRING
            case 896:
                args = new object[4];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = "";
                break;

            // Arguments INT, INT, STRING, STRING
            case 1287:
                args = new object[5];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = "";
                args[4] = "";
                break;

            // Arguments STRING, INT, STRING
            case 775:
                args = new object[4];
                args[0] = cmdCode;
                args[1] = "";
                args[2] = 0;
                args[3] = "";
                break;

            // Arguments STRING, INT, STRING
            case 773:
                args = new object[4];
                args[0] = cmdCode;
                args[1] = "";
                args[2] = 0;
                args[3] = "";
                break;

            // Arguments INT, INT, BYTES
            case 512:
                // The placeholder here is an empty byte array, unlike the one-byte arrays in the
                // other templates. Like those, it must stay in the last slot.
                args = new object[4];
                args[0] = cmdCode;
                args[1] = 0;
                args[2] = 0;
                args[3] = new byte[0];
                break;

            } // end switch (cmdCode)

            return args;
        } // end GetRPCCmdArgTypes()

        //################################################################
        public int BuildError(string baseErr, string msg, string token, string lineLoc, int errCode) {

            ERR.m_errorMsg = baseErr + "\n" + msg + ": " + token + " \n" + lineLoc;
            ERR.m_errorCode = errCode;
            return ERR.m_errorCode;
        } // end BuildError()

        //################################################################
        public int ParseComplete(object[] args, ref string errMsg, ref string statusMsg) {
            // A new RPCScript wrapping ProcessRPCCmd is created for each command. The command's
            // messages come back through errMsg and statusMsg, which are cleared first.
            RPCScript script = new RPCScript(ProcessRPCCmd);
            errMsg = "";
            statusMsg = "";

            // Slot 0 holds the command code in every template, because both template builders put
            // it there.
            int cmdCode = (int)args[0];

            // The three packet commands are unpacked by position. One integer slot (slot 3 for
            // codes 1 and 4, slot 4 for code 2) becomes a bool through != 0, so 0 is false and any
            // other value is true.
            if (cmdCode == 1) {
                return script.VALTAVIKCmd((int)args[1], (int)args[2], (int)args[3] != 0,
                    (int)args[4], (int)args[5], (int)args[6], (int)args[7], (int)args[8],
                    (string)args[9], (byte[])args[10],
                    ref errMsg, ref statusMsg);

            } else if (cmdCode == 2) {
                return script.AddVALTAVIKCmd((string)args[1],
                        (int)args[2], (int)args[3], (int)args[4] != 0,
                        (int)args[5], (int)args[6], (int)args[7], (int)args[8], (int)args[9],
                        (string)args[10], (byte[])args[11],
                        ref errMsg, ref statusMsg);
            } else if (cmdCode == 4) {
                return script.ImpairedVALTAVIKCmd(
                        (int)args[1], (int)args[2], (int)args[3] != 0,
                        (int)args[4], (int)args[5], (int)args[6], (int)args[7], (int)args[8],
                        (int)args[9], (int)args[10], (int)args[11], (int)args[12],
                        (string)args[13], (byte[])args[14],
                        ref errMsg, ref statusMsg);
            } else if (args.Length == 1) {
                // All other commands are dispatched by array length to the RPCCmd overload that
                // takes 0 to 4 arguments. Any other length returns -1.
                return script.RPCCmd(cmdCode, ref errMsg, ref statusMsg);
            } else if (args.Length == 2) {
                return script.RPCCmd(cmdCode, (object)args[1], ref errMsg, ref statusMsg);
            } else if (args.Length == 3) {
                return script.RPCCmd(cmdCode, (object)args[1], (object)args[2], ref errMsg, ref statusMsg);
            } else if (args.Length == 4) {
                return script.RPCCmd(cmdCode, (object)args[1], (object)args[2], (object)args[3], ref errMsg, ref statusMsg);
            } else if (args.Length == 5) {
                return script.RPCCmd(cmdCode,
                    (object)args[1], (object)args[2], (object)args[3], (object)args[4],
                    ref errMsg, ref statusMsg);
            }
            return -1;
        } // end ParseComplete()

        //################################################################
        public int ProcessRPCScript(string script, bool isFileName) {

            if(script == null || script.Length == 0) {
                // Null or empty input fails with -1 and leaves the ERR state unchanged.
                return -1;
            }

            // Check for common.02 bug where ProcessFile was called passing in the "script"
            // i.e. RPC commands, instead of a filename passing in the filename
            if (isFileName && script[0] == '#') {

                // Text whose first character is '#' is run as script text even when the caller
                // said it was a file name.
                isFileName = false;
            }

            // split the file into lines
            string[] lines;
            // source names the origin in error messages, such as 'file run.txt' or 'script'.
            string source = isFileName ? "file " + script : "script";
            if (isFileName) {
                if (File.Exists(script) == false) {
                    // A missing file sets code -105 and a message in ERR, but the method returns
                    // -1.
                    ERR.m_errorMsg = "Error: can't open script file: " + script;
                    ERR.m_errorCode = -105;
                    return -1;
                }
                lines = FileIO.SplitFileByLine(script);

            } else {
                // Text input has CRLF turned into LF and ' \n ' appended before it is split on LF.
                // For example, '# A\r\n# B' becomes the lines '# A', '# B ' and ' '.
                script = script.Replace("\r\n", "\n") + " \n ";
                lines = script.Split('\n');
            }
            // A null result from the file splitter is treated as an empty script and succeeds.
            if (lines == null)
                return ERR.OK;

            // The working directory is saved so the finally block can restore it whether the
            // script succeeds, fails or is aborted.
            string saveDir = Directory.GetCurrentDirectory();
            if (isFileName) {
                //change current directory to directory of the script file so we can find file names
                //that are supplied relative to the script file
                string scriptDir = Path.GetDirectoryName(script);
                if (!string.IsNullOrEmpty(scriptDir))
                    Directory.SetCurrentDirectory(scriptDir);
            }

            // m_runningScript is set for the whole run and then restored to its earlier value
            // rather than cleared. A script started while another is running therefore leaves the
            // outer flag set when it returns.
            bool wasRunning = m_runningScript;
            m_runningScript = true;

            G.mainFrm.Status("Sending script file...");
            try {
                // process each line
                for (int lineNum = 0; lineNum < lines.Length; ++lineNum) {
                    // Line numbers in messages start at 1.
                    string baseErr = string.Format("Error parsing {0} at line {1}:", source, (lineNum + 1).ToString());
                    string lineLoc = string.Format("\"{0}\"", lines[lineNum]);

                    G.mainFrm.Status(string.Format("Processing script file, line {0} / {1}", lineNum + 1, lines.Length));

                    // The abort flag is checked before each line, so an abort stops the script at
                    // the next line boundary with ERR.ABORTED.
                    if (m_dsiToPG.m_abort) {
                        return ERR.RErr(ERR.ABORTED, "Script processing aborted.");
                    }

                    int asyncState = 0;
                    // asyncState receives the command code of the line just run, or 0 for a blank
                    // or comment line. A negative result ends the script, and the finally block
                    // restores the state.
                    int ret = ProcessRPCScriptLine(lines[lineNum], baseErr, lineLoc, ref asyncState);
                    if (ret < 0) {
                        return ret;
                    }

                    // When the line's command code is 1283, m_dsiToPG.SetAbort(false) is called
                    // after the line has run.
                    if (asyncState == 1283) {
                        m_dsiToPG.SetAbort(false);
                    }
                }
            } finally {
                m_runningScript = wasRunning;
                Directory.SetCurrentDirectory(saveDir);
            }
            return ERR.OK;
        } // end ProcessRPCScript()

        //################################################################
        public int ProcessRPCScriptLine(string RPCLine, string baseErr, string lineLoc, ref int cmdCode) {
            // Parses one line with three states. START expects '#' as the first token, CHOOSE_CMD
            // looks up the command and its template, and CHOOSE_ARG fills the template slots. When
            // the last slot is filled, the command is sent at once. For example, '# CMD 5' with a
            // two-slot template reads '#', resolves CMD, fills slot 1 from '5' and then sends.
            int STATE_START = 0;
            int STATE_CHOOSE_CMD = 1;
            int STATE_CHOOSE_ARG = 2;

            int state = STATE_START;
            int argInx = 0;
            string currCmd = "";
            string errMsg = null;
            string statusMsg = null;
            object[] args = null;
            bool lastArgByteArray = false;


            // ERR state is cleared for each line, so a failure message refers only to this line.
            ERR.m_errorCode = ERR.OK;
            ERR.m_errorMsg = "";

            // Split the line into tokens
            string[] tokens;
            tokens = FileIO.SplitLineIntoTokens(RPCLine, true /* skip over '//' comments */);

            // cmdCode is reported as 0 unless a command is resolved. A line with no tokens, or
            // whose first token starts with '//', does nothing.
            cmdCode = 0;
            if (tokens.Length == 0 || tokens[0].StartsWith("//")) {

                return ERR.OK;
            }

            lastArgByteArray = false;

            for (int k = 0; k < tokens.Length; ++k) {

                if (state == STATE_START) {
                    // '#' must be the first token. Reaching START again after a command completes
                    // means a surplus token, which is rejected here.
                    if (k != 0) {
                        return BuildError(baseErr, "Unexpected additional argument #" + k.ToString() + ":", tokens[k], lineLoc, ERR.SYNTAXERR);
                    }

                    if (tokens[k] != "#") {
                        return BuildError(baseErr, "Expected '#'", tokens[k], lineLoc, ERR.SYNTAXERR);
                    }
                    state = STATE_CHOOSE_CMD;
                    continue;

                } else if (state == STATE_CHOOSE_CMD) {
                    // Command (and def) tokens are case insensitive
                    if (RPCDefs.NonPktCmds.Contains<string>(tokens[k].ToUpper()))
                    {
                        // Names listed in RPCDefs.NonPktCmds take their code from RPCDefs and
                        // their template from the non-packet table. All other names use RPCCmds
                        // and GetRPCCmdArgTypes. Either path gives a null template for an unknown
                        // name.
                        cmdCode = GetRPCScriptDefsCode(tokens[k]);
                        args = GetRPCCmdArgTypesForNonPktCmd(cmdCode);
                    } else {
                        cmdCode = GetRPCScriptCmdCode(tokens[k]);
                        args = GetRPCCmdArgTypes(cmdCode);
                    }
                    state = STATE_CHOOSE_ARG;
                    // argInx starts at 1 because slot 0 holds the command code. A zero-argument
                    // command has a one-slot template, so the completion check below sends it on
                    // this same token.
                    argInx = 1;
                    currCmd = tokens[k];
                    if (args == null) {
                        return BuildError(baseErr, "Unsupported command", currCmd, lineLoc, ERR.SYNTAXERR);
                    }

                } else if (state == STATE_CHOOSE_ARG) {
                    // Def tokens are case insensitive
                    if (Util.FindFieldValueInClass(new RPCDefs(), tokens[k], ref args[argInx]) == false) {
                        // This token is not an RPCDefs name, so it is parsed by the type of the
                        // placeholder already in the slot. For a byte-array slot, the rest of the
                        // line is first joined into this token with single spaces; for example,
                        // the tokens 'ab' and 'cd' become 'ab cd'.
                        if (args[argInx].GetType().Name.ToUpper() == "BYTE[]") {

                            // Concatenate the rest of the tokens together as a text string
                            int nextInx = k + 1;
                            while (nextInx < tokens.Length) {
                                tokens[k] += " " + tokens[nextInx++];
                            }

                            // This marks that every remaining token has been used, so the loop
                            // ends once this argument is handled.
                            lastArgByteArray = true;
                        } // end if (args[argInx].GetType().Name.ToUpper() == "BYTE[]")

                        // ParseStringAsType replaces the placeholder with the parsed value. A
                        // negative result becomes a syntax error that names the token number
                        // (starting at 1) and the expected type.
                        int ret = MyMarshal.ParseStringAsType(tokens[k], ref args[argInx]);
                        if (ret < 0) {

                            return BuildError(baseErr, "Can't parse token number " + (k + 1).ToString() + " as " + args[argInx].GetType().Name, tokens[k], lineLoc, ERR.SYNTAXERR);
                        }
                    }
                    argInx++; // next arg
                } // end if (state == STATE_CHOOSE_ARG)

                // We've got all args for the current command?
                if (args != null && argInx == args.Length) {
                    // All slots are filled, so the command runs now, before any later token on the
                    // line is read.
                    int resp = ParseComplete(args, ref errMsg, ref statusMsg);
                    // An abort is returned unchanged, so ProcessRPCScript stops without wrapping
                    // it in a parse message.
                    if (resp == ERR.ABORTED)
                        return ERR.ABORTED;
                    // Non-negative results and -175 count as success. Any other negative result
                    // becomes an error whose text gives the code and, where ERR has a field with
                    // that value, the field's name.
                    if (resp < 0 && resp != -175) { 
                        // try to get name of error code
                        string errName = "";
                        Util.FindIntFieldNameInClass(new ERR(), resp, ref errName);
                        
                        // build a message which says: Error *code (name)*
                        string msg;
                        // -999 is reported without its number. The command's errMsg is appended if
                        // it is not empty; otherwise its statusMsg is appended.
                        if (resp != -999) {
                            msg = string.Format("Error {0} ({1}) sending command", resp, errName);
                        } else {
                            msg = "Error sending command";
                        }                        
                        if (errMsg != "") {
                            msg = msg +"\n"+ errMsg;
                        } else {
                            msg = msg +"\n"+ statusMsg;
                        }
                        // The returned code is ERR.SYNTAXERR whatever resp was. resp survives only
                        // in the message text.
                        return BuildError(baseErr, msg, "", lineLoc, ERR.SYNTAXERR);
                    }
                    // Resetting to START means any further token on this line hits the
                    // extra-argument error.
                    state = STATE_START;
                    args = null;
                }

                // The byte array argument took the rest of the line
                if (lastArgByteArray)
                    break;

            } // end for (k)

            // The tokens ran out before every slot was filled, so no command was sent for this
            // line.
            if (state == STATE_CHOOSE_ARG) {
                return BuildError(baseErr, "Not enough arguments for command", currCmd, lineLoc, ERR.SYNTAXERR);
            }
            return ERR.OK;
        } // end ProcessRPCScriptLine()
        

        //################################################################
        public int UIGetRPCArgs(byte[] args, ref int arg1) {
            // Unpacks one int. A format mismatch becomes ERR.CMDFMTERR, any other negative result
            // becomes -172, and non-negative results pass through. The other overloads below map
            // results the same way.
            int ret = MyMarshal.ParseArgs<int>(args, ref arg1);
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND){ // servers should return this if the RPC command doesn't exist
                return ERR.CMDFMTERR;
            } else if (ret < 0){
                return -172;
            }
            return ret;
        }

        //################################################################
        public int UIGetRPCArgs(byte[] args, ref int arg1, ref int arg2) {
            int ret = MyMarshal.ParseArgs<int, int>(args, ref arg1, ref arg2);
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND){ // servers should return this if the RPC command doesn't exist
                return ERR.CMDFMTERR;
            } else if (ret < 0) {
                return -172;
            }
            return ret;
        }

        //################################################################
        public int UIGetRPCArgs(byte[] args, ref int arg1, ref bool arg2) {
            int ret;

            int temp = 0;
            // The second value is first read as a bool. If the format does not match, the pair is
            // read again as two ints, and any nonzero second int becomes true; for example, 0
            // gives false and 2 gives true. Only a failure of this second read is then mapped to
            // ERR.CMDFMTERR.
            ret = MyMarshal.ParseArgs<int, bool>(args, ref arg1, ref arg2);
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND)
            {
                ret = MyMarshal.ParseArgs<int, int>(args, ref arg1, ref temp);
                arg2 = (temp != 0);
            }
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND){ // servers should return this if the RPC command doesn't exist
                return ERR.CMDFMTERR;
            } else if (ret < 0) {
                return -172;
            }
            return ret;
        }
        //################################################################
        public int UIGetRPCArgs(byte[] args, ref string arg1) {
            // Unpacks one string and maps the result the same way as the int overloads.
            int ret = MyMarshal.ParseArgs<string>(args, ref arg1);
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND){ // servers should return this if the RPC command doesn't exist
                return ERR.CMDFMTERR;
            } else if (ret < 0) {
                return -172;
            }
            return ret;
        }

        //################################################################
        public int UIGetRPCArgs(byte[] args, ref int arg1, ref string arg2) {
            // Unpacks an int followed by a string and maps failures the same way as the other
            // overloads.
            int ret = MyMarshal.ParseArgs<int,string>(args, ref arg1, ref arg2);
            if (ret == ERR.INCORRECT_FORMAT_FOR_COMMAND){ // servers should return this if the RPC command doesn't exist
                return ERR.CMDFMTERR;
            } else if (ret < 0) {
                return -172;
            }
            return ret;
        }

    } // end partial
} // end namespace CPhyGen
