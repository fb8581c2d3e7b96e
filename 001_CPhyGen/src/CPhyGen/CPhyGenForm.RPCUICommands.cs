/*
 * Turns remote command codes into actions on the form's state, its dialogs and the instrument.
 * UIProcessRPCCmd resets the shared error state and abort flag, then switches on the code, acting
 * inline or passing the raw argument bytes to a family handler such as UISetCPhyOption,
 * UISetDSCConfig, UINamedCmds or UIFrameCmd. Most handlers decode through UIGetArgs, which parses
 * by an argument-shape code into an ArgsAll. The int return carries a status or a queried value,
 * and data-producing commands also marshal bytes into resp. Some commands depend on earlier ones:
 * UISetLaneMap needs the dialog opened by START_EDIT_CONFIG.
 */
using System;
using System.Windows.Forms;
using System.IO;
using BelriTia;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        /// <summary>
        /// Dispatches one command. Returns are mixed: many branches give a status code, but the
        /// query commands (connection state, running state, contention mask, GP input, named
        /// command count, Bayer index) give the queried value itself, so a caller must know which
        /// command it sent to read the result. Argument-parse failures return early and skip the
        /// rest of that case.
        /// </summary>
        public int UIProcessRPCCmd(int cmd, byte[] args, out byte[] resp)
        {
            // Scratch argument holders shared by the inline cases; each case parses only the ones
            // it needs, and their starting values matter only as ref targets for the parser.
            int ret = 0, argInt = 0;
            bool argBool = false;
            String argStr = "", argStr2 = "";
            String argStr4 = "";
            uint argUInt = 0;

            // Clears the shared error state first, so the cases that later read ERR.m_errorCode
            // (END_EDIT_CONFIG, STOP_PG, RESTART_PG) report only what this command set, not a
            // leftover from an earlier one.
            ERR.m_errorCode = 0;
            ERR.m_errorMsg = "";
            G.mainFrm.Status("");

            // Clears any abort request left on m_dsiToPG before the new command runs.
            m_dsiToPG.SetAbort(false);

            // resp stays null unless the command produces data; here only GET_DUT_RESPONSE and
            // some UINamedCmds queries marshal into it.
            resp = null;
            switch (cmd)
            {
                case RPCCmds.START_EDIT_CONFIG:
                    // Any open RPC configuration dialog is closed before a new one is made, so
                    // m_RPCConfigDlg tracks at most one; the new dialog starts from m_pgConfig and
                    // the current maximum skew delay of m_CPhyTiming.
                    if (m_RPCConfigDlg != null)
                        m_RPCConfigDlg.Close();
                    m_RPCConfigDlg = new ConfigDlg(m_pgConfig, m_CPhyTiming.m_maxSkewDelay);
                    m_RPCConfigDlg.Show();
                    break;
                case RPCCmds.END_EDIT_CONFIG:
                    // With no dialog open this returns 0 and does nothing. Otherwise
                    // ProcessConfigDlgResult applies the dialog, the error code it leaves becomes
                    // the reply, and the field is cleared, so UISetLaneMap fails again until
                    // another START_EDIT_CONFIG.
                    if (m_RPCConfigDlg != null)
                    {
                        // We need to update values if the user changed them in the GUI
                        m_RPCConfigDlg.OKButton_Click(null, null);
                        ProcessConfigDlgResult(m_RPCConfigDlg);
                        ret = ERR.m_errorCode;
                        m_RPCConfigDlg = null;
                    }
                    break;

                // These setters differ only in argument shape; the constant passed tells
                // UISetConfig how to decode args, such as one int, one float, one bool or the
                // DUAL_INT_FLOAT pair.
                case RPCCmds.SET_DT_MODE:
                case RPCCmds.SET_LANE_CNT:
                case RPCCmds.FORCE_TRIG:
                    ret = UISetConfig(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_LP_FREQ:
                case RPCCmds.SET_HS_SYM_RATE:
                    ret = UISetConfig(cmd, args, SINGLE_FLOAT);
                    break;
                case RPCCmds.SET_FORCE_TEST_PATTERN:
                case RPCCmds.SET_ALL_HS_VOLT_COMMON:
                    ret = UISetConfig(cmd, args, SINGLE_BOOL);
                    break;
                case RPCCmds.SET_HS_LOW_VOLT:
                case RPCCmds.SET_HS_HIGH_VOLT:
                case RPCCmds.SET_LANE_DELAY:
                    ret = UISetConfig(cmd, args, DUAL_INT_FLOAT);
                    break;
                case RPCCmds.SET_LP_LOW_VOLT:
                case RPCCmds.SET_LP_HIGH_VOLT:
                case RPCCmds.SET_LP_LOW_CONT_THRESH:
                case RPCCmds.SET_LP_HIGH_CONT_THRESH:
                case RPCCmds.SET_BTA_WAIT_TIME:
                case RPCCmds.SET_TRIG_PULSE_WIDTH:
                    ret = UISetConfig(cmd, args, SINGLE_FLOAT);
                    break;
                case RPCCmds.SET_LANE_MAP:
                    ret = UISetLaneMap(args);
                    break;
                case RPCCmds.SET_SUBLINK_COUNT:
                    ret = UISetConfig(cmd, args, SINGLE_INT);
                    break;
                // Timing edits go to UISetTiming with the argument shape chosen per group here; a
                // new command code with no case in this switch falls to the default and returns
                // ERR.m_BAD_RPC_CMD.
                case RPCCmds.SET_TIMING_SUBLINK_IMAGE_MODE:
                case RPCCmds.SET_TIMING_HSYNC:
                case RPCCmds.SET_TIMING_HBPORCH:
                case RPCCmds.SET_TIMING_HFPORCH:
                case RPCCmds.SET_TIMING_HACTIVE:
                case RPCCmds.SET_TIMING_VSYNC:
                case RPCCmds.SET_TIMING_VBPORCH:
                case RPCCmds.SET_TIMING_VFPORCH:
                case RPCCmds.SET_TIMING_VACTIVE:
                    ret = UISetTiming(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_TIMING_LINE_TIME:
                case RPCCmds.SET_TIMING_PIX_CLK:
                case RPCCmds.SET_TIMING_FRAME_RATE:
                case RPCCmds.SET_TIMING_HS_SYM_RATE:
                    ret = UISetTiming(cmd, args, SINGLE_FLOAT);
                    break;
                case RPCCmds.SET_TIMING_ENABLE_DSI_PULSE_MODE:
                case RPCCmds.SET_TIMING_ENABLE_DSI_BURST_MODE:
                case RPCCmds.SET_TIMING_ENABLE_CSI_LSLE_MODE:
                case RPCCmds.SET_TIMING_ENABLE_CSI_FRAME_NUMBERING:
                case RPCCmds.SET_TIMING_ENABLE_CSI_LINE_NUMBERING:
                case RPCCmds.SET_TIMING_TOP_FIELD_FIRST:
                case RPCCmds.SET_TIMING_ENABLE_CONTINUOUS_MODE:
                case RPCCmds.SET_ADVANCE_FRAME_ON_EXTERNAL_EVENT:
                    ret = UISetTiming(cmd, args, SINGLE_BOOL);
                    break;
                case RPCCmds.SET_TIMING_HSYNC_BLANKING_MODE:
                case RPCCmds.SET_TIMING_HBPORCH_BLANKING_MODE:
                case RPCCmds.SET_TIMING_HFPORCH_BLANKING_MODE:
                case RPCCmds.SET_TIMING_VERTICAL_BLANKING_MODE:
                case RPCCmds.SET_SORT_TIMING_CONFIGS:
                    ret = UISetTiming(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_3D_PARAMETER:
                    ret = UISetTiming(cmd, args, DUAL_INT);
                    break;
                case RPCCmds.SELECT_TIMING_CONFIG:
                case RPCCmds.SAVE_TIMING_CONFIG:
                case RPCCmds.DELETE_TIMING_CONFIG:
                    ret = UISetTiming(cmd, args, SINGLE_STRING);
                    break;
                case RPCCmds.SET_TIMING_MASTER:
                    ret = UISetTiming(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.DELETE_ALL_TIMING_CONFIGS:
                    ret = UISetTiming(cmd, args, NO_ARGS);
                    break;
                case RPCCmds.SET_WM_PARTITION_LENGTH:
                    ret = UISetTiming(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_WM_PARTITION_INTERVAL:
                    ret = UISetTiming(cmd, args, SINGLE_FLOAT);
                    break;
                case RPCCmds.SET_WM_IMAGE_DECODE_FORMAT:
                case RPCCmds.SET_WM_RGB_BIT_ORDER:
                    ret = UISetTiming(cmd, args, SINGLE_INT);
                    break;
                // DSC configuration commands share UISetDSCConfig; the compress and uncompress
                // commands take two strings, the rest one string, one int or nothing.
                case RPCCmds.SELECT_DSC_CONFIG:
                case RPCCmds.SET_DSC_CONFIG_FILENAME:
                case RPCCmds.DELETE_DSC_CONFIG:
                case RPCCmds.SAVE_DSC_CONFIG:
                    ret = UISetDSCConfig(cmd, args, SINGLE_STRING);
                    break;
                case RPCCmds.DSC_COMPRESS_FILE:
                case RPCCmds.DSC_UNCOMPRESS_FILE:
                    ret = UISetDSCConfig(cmd, args, DUAL_STRING);
                    break;
                case RPCCmds.DELETE_ALL_DSC_CONFIGS:
                    ret = UISetDSCConfig(cmd, args, NO_ARGS);
                    break;
                case RPCCmds.SET_SORT_DSC_CONFIGS:
                case RPCCmds.SET_DSC_SLICE_WIDTH:
                case RPCCmds.SET_DSC_SLICE_HEIGHT:
                case RPCCmds.SET_DSC_ENABLE_422:
                case RPCCmds.SET_DSC_USE_YUV_INPUT:
                case RPCCmds.SET_DSC_USE_BLOCK_PREDICTION:
                case RPCCmds.SET_DSC_ONE_CHUNK_PER_PACKET:
                    ret = UISetDSCConfig(cmd, args, SINGLE_INT);
                    break;

                // The int argument goes straight to Connect, whose result becomes the reply.
                case RPCCmds.INST_CONNECT:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    ret = G.mainFrm.Connect(argInt);
                    break;
                case RPCCmds.INST_DISCONNECT:
                    G.mainFrm.Disconnect();
                    break;
                case RPCCmds.USER_WAIT:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    // Auto-response is switched off so the OK/Cancel box waits for an operator;
                    // the finally block restores the saved setting on the OK path and on the early
                    // return, where Cancel yields ERR.m_CMD_aborted.
                    bool bRetVal = MsgBox.m_autoResponseEnable;
                    MsgBox.m_autoResponseEnable = false;
                    try
                    {
                        if (!MsgBox.OKCancel(argStr, "RPC User Message"))
                            return ERR.m_CMD_aborted;
                    }
                    finally { MsgBox.m_autoResponseEnable = bRetVal; }
                    break;

                case RPCCmds.SET_VALTAVIK_STANDARD:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    // Only STD_DSI and STD_CSI are accepted; any other value is rejected before
                    // SetStandard runs, leaving the current standard as it was.
                    if (argInt != RPCDefs.STD_DSI && argInt != RPCDefs.STD_CSI)
                    {
                        return ERR.m_BAD_RPC_ARGS;
                    }
                    SetStandard(argInt, true, false);
                    break;
                case RPCCmds.SET_OPTION:
                    // Takes an option id and a bool. Each id writes one flag; only the
                    // event-timeout option goes through a setter, SetDisableEventTimeout, instead
                    // of a direct field write.
                    ret = UIGetRPCArgs(args, ref argInt, ref argBool);
                    if (ret < 0)
                        return ret;
                    if (argInt == RPCDefs.OPT_LOOP_COMMANDS)
                        m_loop = argBool;
                    else if (argInt == RPCDefs.OPT_ENABLE_HOLD_LAST_SYMBOL_TEST_MODE)
                        m_enableHoldLastSymbolTestMode = argBool;
                    else if (argInt == RPCDefs.OPT_WAIT_ON_EXT_EVENT_TO_START)
                        m_runPGOnExtEvt = argBool;
                    else if (argInt == RPCDefs.OPT_DISABLE_EVENT_TIMEOUT)
                        SetDisableEventTimeout(argBool);
                    else if (argInt == RPCDefs.OPT_ENABLE_CMD_INSERTION)
                        m_insertOK = argBool;
                    else if (argInt == RPCDefs.OPT_ENABLE_VIDEO_MODE_IN_MACROS)
                        m_enableVideoModeInMacro = argBool;
                    else if (argInt == RPCDefs.OPT_SEND_SINGLE_PKT_PER_HS_BURST)
                        m_singlePktPerHSBurst = argBool;
                    else if (argInt == RPCDefs.OPT_ALLOW_IMAGE_RESCALING)
                        m_allowImageRescaling = argBool;
                    else if (argInt == RPCDefs.OPT_ENABLE_EOT_PKTS)
                        m_enableEoTp = argBool;
                    else if (argInt == RPCDefs.OPT_ENABLE_DSI_SCRAMBLING)
                        m_scramble = argBool;
                    else if (argInt == RPCDefs.OPT_SEND_PPS_WITH_COMPRESSED_VIDEO)
                        m_autoSendPPS = argBool;
                    else if (argInt == RPCDefs.OPT_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION)
                        m_compressExceptionUsePred1 = argBool;
                    else if (argInt == RPCDefs.OPT_ENCODE_RAW_FORMAT_AS_BAYER)
                        m_rawIsBayer = argBool;
                    else if (argInt == RPCDefs.OPT_ENABLE_WM_PARTITIONING)
                        m_wmPartEnable = argBool;
                    else if (argInt == RPCDefs.OPT_WM_QUANTIZE_TO_LINE_LENGTH_MULTIPLE)
                        m_wmQuantToLineLenMultiple = argBool;                        
                    else if (argInt == RPCDefs.OPT_DISCARD_DURING_INSERTION)
                        m_discardDuringInsert = argBool;
                    else 
                    {
                        // An unknown option id returns ERR.m_BAD_RPC_ARGS with no flag changed.
                        return ERR.m_BAD_RPC_ARGS;
                    }
                    break;

                case RPCCmds.STOP_PG:
                    // Reuses the form's button handlers with null sender and arguments; their
                    // failures reach the caller only through ERR.m_errorCode, which was cleared at
                    // entry, so 0 means no error was recorded by this command.
                    PGAbortButton_Click(null, null);
                    ret = ERR.m_errorCode;
                    break;
                case RPCCmds.RESTART_PG:
                    RestartButton_Click(null, null);
                    ret = ERR.m_errorCode;
                    break;

                case RPCCmds.IS_INST_CONNECTED:
                    // Query results come back in the return value, 1 or 0; a G.m_serNum above zero
                    // counts as connected.
                    ret = G.m_serNum > 0 ? 1 : 0;
                    break;
                case RPCCmds.IS_PROGRAM_RUNNING:
                    ret = G.m_inst.IsPGRunning() ? 1 : 0;
                    break;
                case RPCCmds.GET_LP_CONTENTION:
                    // Returns the contention mask itself, so the caller reads bits from the reply
                    // rather than a status.
                    ret = m_inst.GetCtnMask();
                    break;
                case RPCCmds.RESET_LP_CONTENTION:
                    ret = m_inst.ResetCtn();
                    break;

                case RPCCmds.START_MACRO:
                    // START_MACRO replies 0 regardless; END_MACRO is routed below to UINamedCmds
                    // because it needs a string argument for RPCMacroDefine.
                    RPCMacroStart();
                    break;
                case RPCCmds.SEND_MACRO:
                    ret = RPCMacroSend();
                    break;
                case RPCCmds.END_MACRO:
                case RPCCmds.SET_BAYER_ENCODE_TYPE:
                case RPCCmds.LOAD_CONFIG:
                case RPCCmds.SAVE_CONFIG:
                case RPCCmds.WRITE_CURRENT_STATE:
                    ret = UINamedCmds(cmd, args, SINGLE_STRING, ref resp);
                    break;
                case RPCCmds.ASSIGN_BUTTON:
                    {
                        int page = 0, button = 0;

                        // Arguments are page, button and two strings. The insufficient-args code
                        // from ParseArgs becomes ERR.m_UNDERFLOW_ERROR and any other negative
                        // becomes ERR.m_CORRUPT_ARGS_ERROR, the same mapping UIGetArgs uses.
                        ret = MyMarshal.ParseArgs(args, ref page, ref button, ref argStr, ref argStr2);
                        if (ret == ERR.m_ERR_insufficient_args)
                            return ERR.m_UNDERFLOW_ERROR;
                        if (ret < 0)
                            return ERR.m_CORRUPT_ARGS_ERROR;

                        // Page and button each accept -1 up to one below BUTTON_PAGES or
                        // BUTTON_COUNT, and -1 is passed on to AssignButton; if BUTTON_PAGES were
                        // 4, page 3 would pass and page 4 would be rejected.
                        if (page < -1 || page >= BUTTON_PAGES)
                            return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: button page number ({0}) is out of valid range 0-{1} (or -1)",
                                page, BUTTON_PAGES));

                        if (button < -1 || button >= BUTTON_COUNT)
                            return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: button number ({0}) is out of valid range 0-{1} (or -1)",
                                button, BUTTON_COUNT));

                        ret = AssignButton(page, button, argStr, argStr2);
                        // Labels are refreshed even when AssignButton returned an error, and that
                        // error is still the reply.
                        UpdateCmdButtonLabels();
                    }
                    break;
                case RPCCmds.SELECT_NAMED_CMD:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    // Exact, case-sensitive name match; the position found is used directly as the
                    // combo index, which relies on CmdNameCombo listing commands in the same order
                    // as m_curCmdList.
                    int foundAt = m_curCmdList.FindIndex(delegate(Cmd x) { return x.name == argStr; });
                    if (foundAt == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: can't select nonexistent command: " + argStr);

                    CmdNameCombo.SelectedIndex = foundAt;
                    break;

                case RPCCmds.DELETE_NAMED_CMD:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    // DelCmd's result is not checked, so the reply is whatever non-negative value
                    // the parse left in ret.
                    DelCmd(argStr, false, false);
                    break;
                case RPCCmds.SET_SORT_CMDS:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    // Nonzero turns sorting on and sorts the list by name at once; zero only
                    // clears the flag and keeps the current order.
                    m_sortCmdList = argInt != 0;
                    if (m_sortCmdList)
                        m_curCmdList.Sort(Util.CompareByName<Cmd>);
                    break;
                case RPCCmds.DELETE_ALL_NAMED_CMDS:
                    DelAllCmds(false, false);
                    break;

                case RPCCmds.MEASURE_MACRO:
                    ret = RPCMacroMeasure();
                    break;
                case RPCCmds.RENAME_MACRO_COMPONENT_COMMAND:
                    // An int and a string go to RenameRPCMacroComponentCmd, whose result is the
                    // reply.
                    ret = UIGetRPCArgs(args, ref argInt, ref argStr);
                    if (ret < 0)
                        return ret;
                    ret = RenameRPCMacroComponentCmd(argInt, argStr);
                    break;
                // C-PHY options go to UISetCPhyOption; symbol sequences and parameters have their
                // own parsers because their layouts (int, int, byte array; three ints) match none
                // of the shared shapes.
                case RPCCmds.SET_CPHY_ALL_LANES_COMMON:
                    ret = UISetCPhyOption(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_CPHY_LANE_DEFAULT:
                    ret = UISetCPhyOption(cmd, args, DUAL_INT);
                    break;
                case RPCCmds.SET_TGR_PRE_LENGTH:
                case RPCCmds.SET_TGR_POST_LENGTH:
                case RPCCmds.SET_TGR_PRE_USER_LENGTH:
                case RPCCmds.SET_TGR_PRE_END_LENGTH:
                    ret = UISetCPhyOption(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_ENABLE_LANE_DELAYS:
                    ret = UISetCPhyOption(cmd, args, SINGLE_BOOL);
                    break;
                case RPCCmds.SELECT_CPHY_CONFIG:
                case RPCCmds.SAVE_CPHY_CONFIG:
                case RPCCmds.DELETE_CPHY_CONFIG:
                    ret = UISetCPhyOption(cmd, args, SINGLE_STRING);
                    break;
                case RPCCmds.DELETE_ALL_CPHY_CONFIGS:
                    ret = UISetCPhyOption(cmd, args, NO_ARGS);
                    break;
                case RPCCmds.SET_APPLY_TO_NON_TGR_BURSTS:
                case RPCCmds.SET_SORT_CPHY_CONFIGS:
                    ret = UISetCPhyOption(cmd, args, SINGLE_INT);
                    break;
                case RPCCmds.SET_CPHY_SYMBOL_SEQUENCE:
                    ret = UISetCPhySeq(args);
                    break;
                case RPCCmds.SET_CPHY_PARAMETER:
                    ret = UISetCPhyParam(args);
                    break;
                // Named-command queries and sends all go through UINamedCmds, each case choosing
                // index addressing (SINGLE_INT) or name addressing (SINGLE_STRING).
                case RPCCmds.GET_NAMED_CMD_COUNT:
                    ret = UINamedCmds(cmd, args, NO_ARGS, ref resp);
                    break;
                case RPCCmds.GET_NAMED_CMD_NAME:
                    ret = UINamedCmds(cmd, args, SINGLE_INT, ref resp);
                    break;
                case RPCCmds.GET_RPC_CMD_STRING_FROM_NAME:
                    ret = UINamedCmds(cmd, args, SINGLE_STRING, ref resp);
                    break;
                case RPCCmds.GET_RPC_CMD_STRING_FROM_INDEX:
                    ret = UINamedCmds(cmd, args, SINGLE_INT, ref resp);
                    break;
                case RPCCmds.EXECUTE_RPC_CMD_STRING:
                    ret = UINamedCmds(cmd, args, SINGLE_STRING, ref resp);
                    break;
                case RPCCmds.SEND_NAMED_CMD_FROM_NAME:
                    ret = UINamedCmds(cmd, args, SINGLE_STRING, ref resp);
                    break;
                case RPCCmds.SEND_NAMED_CMD_FROM_INDEX:
                    ret = UINamedCmds(cmd, args, SINGLE_INT, ref resp);
                    break;
                case RPCCmds.GET_INST_GP_INPUT_STATE:
                    {
                        // Returns the GP input state directly as the reply.
                        ret = G.m_inst.GetGPInput();
                        break;
                    }
                case RPCCmds.SAVE_INST_GP_INPUT_STATE:
                    {
                        // Arguments are a file name, a mode int and a comment string. Mode 0
                        // deletes any existing file so the value starts a fresh file; any other
                        // mode appends to it.
                        ret = MyMarshal.ParseArgs(args, ref argStr, ref argInt, ref argStr4);
                        if (ret == ERR.m_ERR_insufficient_args)
                            return ERR.m_UNDERFLOW_ERROR;
                        if (ret < 0)
                            return ERR.m_CORRUPT_ARGS_ERROR;

                        if (argInt == 0 && File.Exists(argStr))
                            File.Delete(argStr);
                        ret = G.m_inst.GetGPInput();
                        // A negative reading is returned before anything is written.
                        if (ret < 0)
                            return ret;
                        argUInt = (uint)ret;
                        // An empty comment string adds no comment line.
                        if (argStr4 != "")
                            ret = FileIO.FileAppendString(argStr, "\r\n// " + argStr4);

                        // The value is written as uppercase hex with at least two digits and an h
                        // suffix: a reading of 10 becomes 0Ah and 419 becomes 1A3h. The reply is
                        // this append's result, replacing that of the comment append.
                        ret = FileIO.FileAppendString(argStr, argUInt.ToString("X2") + "h");
                        break;
                    }                    
                case RPCCmds.STATUS_RESET:
                    StatusReset();
                    break;

                case RPCCmds.GET_DUT_RESPONSE:
                    // New data is read only while the generator runs or response data is pending;
                    // otherwise the m_DUTRespData already held is returned as it is.
                    if (m_inst.IsPGRunning() || m_dsiToPG.IsDUTResponseData())
                        m_dsiToPG.ReadDUTResponse();
                    int[] respData = m_dsiToPG.m_DUTRespData;
                    // The int array is marshaled into resp and ret stays 0.
                    MyMarshal.MarshalArgsWT(out resp, true, respData);
                    break;
                case RPCCmds.SAVE_DUT_RESPONSE:
                    // Same file name, mode and comment layout as SAVE_INST_GP_INPUT_STATE, with
                    // the same mode-0 delete rule.
                    ret = MyMarshal.ParseArgs(args, ref argStr, ref argInt, ref argStr4);
                    if (ret == ERR.m_ERR_insufficient_args)
                        return ERR.m_UNDERFLOW_ERROR;
                    if (ret < 0)
                        return ERR.m_CORRUPT_ARGS_ERROR;

                    if (m_inst.IsPGRunning() || m_dsiToPG.IsDUTResponseData())
                        m_dsiToPG.ReadDUTResponse();

                    if (argInt == 0 && File.Exists(argStr))
                        File.Delete(argStr);
                    if (argStr4 != "")
                        ret = FileIO.FileAppendString(argStr, "\r\n// " + argStr4);
                    bool lineIncomp = false;
                    // The whole response array is formatted by FileIO.FormatIntListData; the
                    // line-incomplete flag it reports is not used here.
                    string text = FileIO.FormatIntListData(m_dsiToPG.m_DUTRespData, true, m_dsiToPG.m_DUTRespData.Length, 2, ref lineIncomp);

                    ret = FileIO.FileAppendString(argStr, text);

                    break;
                case RPCCmds.LOAD_FRAME:
                    ret = UIFrameCmd(cmd, args);
                    break;
                case RPCCmds.DEALLOC_FRAME:
                    ret = UIFrameCmd(cmd, args);
                    break;

                default:
                    // Unknown codes return ERR.m_BAD_RPC_CMD before the shared return.
                    return ERR.m_BAD_RPC_CMD;
            }
            return ret;
        }

        /// <summary>
        /// Linear search for the first command whose name equals cmdName exactly; cmd is set to
        /// null first, so on failure the caller holds null along with the ERR.RErr result.
        /// </summary>
        public int GetCmdFromName(String cmdName, ref Cmd cmd)
        {
            cmd = null;
            for (int i = 0; i < m_curCmdList.Count; i++)
            {
                if (m_curCmdList[i].name == cmdName)
                {
                    cmd = m_curCmdList[i];
                    return 0;
                }
            }
            return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: can't find named Cmd definition (" + cmdName + ")");
        }
        /// <summary>
        /// Bounds-checks against m_curCmdList.Count; on failure cmd keeps whatever the caller
        /// passed in.
        /// </summary>
        public int GetCmdFromIndex(int cmdIndex, ref Cmd cmd)
        {
            if (cmdIndex < 0 || cmdIndex >= m_curCmdList.Count)
                return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: named Cmd index out of range (" + cmdIndex.ToString() + ")");

            cmd = m_curCmdList[cmdIndex];
            return 0;
        }
        /// <summary>
        /// Decodes args by argType into a new ArgsAll, so fields a shape does not use keep their
        /// defaults. Returns 0 on success, ERR.m_UNDERFLOW_ERROR on too few arguments,
        /// ERR.m_CORRUPT_ARGS_ERROR on other parse failures, and ERR.m_bad_calling_convention for
        /// an unknown shape code.
        /// </summary>
        public int UIGetArgs(byte[] args, int argType, out ArgsAll argsAll)
        {
            int ret;
            argsAll = new ArgsAll();

            // NO_ARGS ignores whatever bytes were sent.
            if (argType == NO_ARGS)
                return 0;
            else if (argType == SINGLE_INT)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argi);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == SINGLE_STRING)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argStr);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == SINGLE_FLOAT)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argf);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == SINGLE_BOOL)
            {
                // A bool is tried first; if that read reports insufficient arguments, the bytes
                // are reread as an int and any nonzero value counts as true, so 2 gives true and 0
                // false. Only a shortfall on the int read becomes underflow; other failures are
                // corrupt-argument errors.
                ret = MyMarshal.ParseArgs(args, ref argsAll.argb);
                if (ret == ERR.m_ERR_insufficient_args)
                {
                    ret = MyMarshal.ParseArgs(args, ref argsAll.argi);
                    if (ret == ERR.m_ERR_insufficient_args)
                        return ERR.m_UNDERFLOW_ERROR;
                    argsAll.argb = argsAll.argi != 0;
                }
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == DUAL_INT)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argi, ref argsAll.argi2);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == DUAL_STRING)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argStr, ref argsAll.argStr2);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else
                return ERR.m_bad_calling_convention;
            return 0;
        }


        /// <summary>
        /// LOAD_FRAME builds one frame from a file into m_userFrames[bufNum]; DEALLOC_FRAME empties
        /// that slot. Valid slots run 0 to USER_FRAME_CNT - 1, and any other command code does
        /// nothing and returns 0.
        /// </summary>
        public int UIFrameCmd(int rpcCmd, byte[] args)
        {
            int dataType = 0, bufNum = 0;
            string fileName = "";
            int ret;
            if (rpcCmd == RPCCmds.LOAD_FRAME)
            {
                // Argument order is buffer number, data type, file name.
                ret = MyMarshal.ParseArgs(args, ref bufNum, ref dataType, ref fileName);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;

                if (bufNum < 0 || bufNum >= USER_FRAME_CNT)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: buffer number ({0}) is out of valid range 0-{1}", bufNum, USER_FRAME_CNT - 1));

                // Mask VC and CC bits:
                dataType &= 0x3f;

                // A temporary Cmd carries the definition found for the masked data type under the
                // current standard, plus the file name, into the format lookup and frame builder;
                // with the mask, a data type of 0x6C is looked up as 0x2C.
                Cmd cmd = new Cmd();
                cmd.cmdDef = CmdDefs.FindCmdDef(dataType, m_standard);
                if (cmd.cmdDef == null)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: unknown dataType {0})", dataType));
                cmd.fileName = fileName;

                int formatCode = 0;
                // GetVideoFormat leaves a negative formatCode when the data type has no video
                // format.
                G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref formatCode);
                if (formatCode < 0)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: can't map dataType {0}) to video format", dataType));

                FrameData[] frameData = null;
                // One frame is built using the current Bayer type, rescaling option and frame
                // timing; on error the slot keeps its old contents.
                ret = BuildFrameData(cmd, 1, formatCode, dataType, false, false, 0, 0, m_bayerType, false, m_allowImageRescaling,
                    false, m_frameTiming, ref frameData);
                if (ret < 0)
                    return ret;
                    
                // Replaces any frame already held in the slot.
                m_userFrames[bufNum] = frameData[0];
            }
            else if (rpcCmd == RPCCmds.DEALLOC_FRAME)
            {
                ret = MyMarshal.ParseArgs(args, ref bufNum);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;

                if (bufNum < 0 || bufNum >= USER_FRAME_CNT)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: buffer number ({0}) is out of valid range 0-{1}", bufNum, USER_FRAME_CNT - 1));

                m_userFrames[bufNum] = null;
            }
            return 0;
        }

        /// <summary>
        /// Writes a lane map into the lane combo boxes of the open RPC configuration dialog, not
        /// into the configuration directly, so it returns -174 unless START_EDIT_CONFIG has opened
        /// that dialog.
        /// </summary>
        public int UISetLaneMap(byte[] args)
        {
            int laneMap = 0;
            int ret = MyMarshal.ParseArgs(args, ref laneMap);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;
            // -1 selects NativeMethods.CPHY_NATIVE_LANE_ORDER in place of a caller-supplied map.
            if (laneMap == -1)
                laneMap = NativeMethods.CPHY_NATIVE_LANE_ORDER;
            if (m_RPCConfigDlg == null)
                return (-174);

            // Each lane reads one 4-bit field, lane 0 in the lowest bits, since the shift binds
            // before the mask: for laneMap 0x0012 lane 0 gets index 2, lane 1 gets 1, later lanes
            // 0. An index at or above DCS_CMD_MAX_LANES returns ERR.m_BAD_RPC_ARGS after earlier
            // lanes' combos were already changed.
            for (int i = 0; i < NativeMethods.DCS_CMD_MAX_LANES; i++)
            {
                int index = laneMap >> (4 * i) & 0xf;
                if (index < 0 || index >= NativeMethods.DCS_CMD_MAX_LANES)
                    return ERR.m_BAD_RPC_ARGS;
                ((ComboBox)m_RPCConfigDlg.GetControl("PhyLane" + i.ToString() + "Combo")).SelectedIndex = index;
            }
            return 0;
        }
        /// <summary>
        /// Applies one C-PHY option to m_CPhyTiming or to the saved list m_definedCPhyTimings, then
        /// sets m_needSetupPG; error returns leave that flag as it was.
        /// </summary>
        public int UISetCPhyOption(int cmdCode, byte[] args, int argType)
        {
            int ret;
            ArgsAll argsAll;
            ret = UIGetArgs(args, argType, out argsAll);
            if (ret < 0)
                return ret;

            switch (cmdCode)
            {
                case RPCCmds.SET_CPHY_ALL_LANES_COMMON:
                    m_CPhyTiming.m_allLanesCommon = argsAll.argi != 0;
                    break;
                case RPCCmds.SET_CPHY_LANE_DEFAULT:
                    // argi picks the lane entry and a nonzero argi2 marks it default; argi is
                    // checked against the length of m_preSyncPost.
                    if (argsAll.argi < 0 || argsAll.argi >= m_CPhyTiming.m_preSyncPost.Length)
                        return ERR.m_BAD_RPC_ARGS;
                    m_CPhyTiming.m_default[argsAll.argi] = argsAll.argi2 != 0;
                    break;
                case RPCCmds.SET_TGR_PRE_LENGTH:
                    // TGR lengths are written to every m_preSyncPost entry; these commands have no
                    // per-lane form.
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrPreLength = argsAll.argi;
                    break;
                case RPCCmds.SET_TGR_PRE_USER_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrUserLength = argsAll.argi;
                    break;
                case RPCCmds.SET_TGR_PRE_END_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrEndLength = argsAll.argi;
                    break;
                case RPCCmds.SET_TGR_POST_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrPostLength = argsAll.argi;
                    break;
                case RPCCmds.SET_ENABLE_LANE_DELAYS:
                    // true sets the maximum skew delay to 1.5e-8 and false to 0.0;
                    // START_EDIT_CONFIG hands this same skew value to the dialog.
                    m_CPhyTiming.SetMaxSkewDelay(argsAll.argb ? 1.5e-8 : 0.0);
                    break;

                case RPCCmds.SELECT_CPHY_CONFIG:
                    // Exact name match; SetCPhyTiming makes the found entry current.
                    int index = m_definedCPhyTimings.FindIndex(delegate(CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    if (index == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: can't select nonexistent CPhy configuration: " + argsAll.argStr);
                    SetCPhyTiming(m_definedCPhyTimings[index]);
                    break;

                case RPCCmds.SAVE_CPHY_CONFIG:
                    // We save a new configuration, which could already be defined
                    // We should overwrite
                    index = m_definedCPhyTimings.FindIndex(delegate (CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    // Dropping a same-named entry first keeps names unique in the list before
                    // Util.AddItemToSortedList inserts the new entry built from the current
                    // timing.
                    if (index >= 0)
                        m_definedCPhyTimings.RemoveAt(index);
                    // we make a copy of the new config
                    Util.AddItemToSortedList(new CPhyTiming(argsAll.argStr, m_CPhyTiming), m_definedCPhyTimings,
                                "CPhy timing list", false, ref m_sortCPhyTimings);
                    break;
                case RPCCmds.DELETE_CPHY_CONFIG:
                    index = m_definedCPhyTimings.FindIndex(delegate (CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    // Deleting an unknown name is not an error and still sets m_needSetupPG.
                    if (index >= 0)
                        m_definedCPhyTimings.RemoveAt(index);
                    break;
                case RPCCmds.DELETE_ALL_CPHY_CONFIGS:
                    m_definedCPhyTimings.Clear();
                    break;

                case RPCCmds.SET_APPLY_TO_NON_TGR_BURSTS:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_applyToNonTGRPkts = argsAll.argi != 0;
                    break;
                case RPCCmds.SET_SORT_CPHY_CONFIGS:
                    // Same rule as for named commands: on sorts at once, off keeps the current
                    // order.
                    m_sortCPhyTimings = argsAll.argi != 0;
                    if (m_sortCPhyTimings)
                        m_definedCPhyTimings.Sort(Util.CompareByName<CPhyTiming>);
                    break;
                default:
                    return ERR.m_BAD_RPC_ARGS;
            }
            // Reached only by cases that succeeded.
            m_needSetupPG = true;
            return 0;
        }

        public int UISetCPhySeq(byte[] args)
        {
            int ret;
            int index = 0;
            int argInt2 = 0;
            byte[] bytes = new byte[0];
            // Arguments are a lane entry index, a sequence kind and a byte array of symbols.
            ret = MyMarshal.ParseArgs(args, ref index, ref argInt2, ref bytes);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;

            if (index < 0 || index >= m_CPhyTiming.m_preSyncPost.Length)
                return ERR.m_BAD_RPC_ARGS;

            // Each byte is widened one to one, so bytes {3, 1, 4} become ints {3, 1, 4}; an empty
            // array gives an empty sequence.
            int[] intArr = new int[bytes.Length];
            for (int i = 0; i < intArr.Length; i++)
                intArr[i] = bytes[i];

            // The three preamble kinds map to preamble segments 0, 1 and 2 (start, user, end);
            // sync and postamble kinds have their own setters. Unknown kinds return
            // ERR.m_BAD_RPC_ARGS before m_needSetupPG is set.
            switch (argInt2)
            {
                case RPCDefs.CPHY_SEQ_START_PREAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(0, intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_USER_PREAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(1, intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_END_PREAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(2, intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_POSTAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPostamble(intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_SYNC:
                    m_CPhyTiming.m_preSyncPost[index].SetSync(intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_SYNC1:
                    m_CPhyTiming.m_preSyncPost[index].SetSync1(intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_SYNC2:
                    m_CPhyTiming.m_preSyncPost[index].SetSync2(intArr, intArr.Length);
                    break;
                case RPCDefs.CPHY_SEQ_SYNC3:
                    m_CPhyTiming.m_preSyncPost[index].SetSync3(intArr, intArr.Length);
                    break;
                default:
                    return ERR.m_BAD_RPC_ARGS;
            }

            m_needSetupPG = true;
            return 0;
        }
        public int UISetCPhyParam(byte[] args)
        {
            int ret;
            int index = 0, argInt2 = 0, argInt3 = 0;
            // Arguments are a parameter id, then two values stored at that parameter's slot in
            // m_userSetInNs and m_userSetInLPUI.
            ret = MyMarshal.ParseArgs(args, ref index, ref argInt2, ref argInt3);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;

            // Negative values are rejected before anything is stored.
            if (argInt2 < 0)
                return ERR.m_BAD_RPC_ARGS;
            if (argInt3 < 0)
                return ERR.m_BAD_RPC_ARGS;

            // Each id maps to one CPhyTiming slot index; unknown ids return ERR.m_BAD_RPC_ARGS.
            switch (index)
            {
                case RPCDefs.CPHY_PARAM_HS_PREPARE:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.HS_PREPARE_INX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.HS_PREPARE_INX] = argInt3;
                    break;
                case RPCDefs.CPHY_PARAM_HS_EXIT:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.HS_EXIT_INX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.HS_EXIT_INX] = argInt3;
                    break;
                case RPCDefs.CPHY_PARAM_TA_GO:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.TA_GO_INX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.TA_GO_INX] = argInt3;
                    break;
                case RPCDefs.CPHY_PARAM_TA_GET:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.TA_GET_INX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.TA_GET_INX] = argInt3;
                    break;
                case RPCDefs.CPHY_PARAM_WAKEUP:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.WAKEUP_INX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.WAKEUP_INX] = argInt3;
                    break;
                default:
                    return ERR.m_BAD_RPC_ARGS;
            }

            // Recomputes the actual timings from the new user values at the current HS bit rate
            // and LP frequency, so the derived values match what was just stored.
            m_CPhyTiming.ComputeActual(m_CPhyTiming.m_hsBitRate, m_CPhyTiming.m_lpFreq);

            m_needSetupPG = true;
            return 0;
        }
        /// <summary>
        /// Handles configuration files, macros, the Bayer encode type and named-command queries and
        /// sends. After decoding, the reply is a status for most codes but a value for the command
        /// count and Bayer type cases.
        /// </summary>
        public int UINamedCmds(int cmdCode, byte[] args, int argType, ref byte[] resp)
        {
            int ret = 0;
            String str = "";
            Cmd cmd = null;

            ArgsAll argsAll;
            ret = UIGetArgs(args, argType, out argsAll);
            if (ret < 0)
                return ret;

            switch (cmdCode)
            {
                case RPCCmds.LOAD_CONFIG:
                    // A false result from ReadCfgFile or SaveCfgFile becomes
                    // ERR.m_EXCEPTION_CAUGHT, with no further detail.
                    if (!G.mainFrm.ReadCfgFile(argsAll.argStr, false))
                        ret = ERR.m_EXCEPTION_CAUGHT;
                    break;
                case RPCCmds.SAVE_CONFIG:
                    if (!G.mainFrm.SaveCfgFile(argsAll.argStr))
                        ret = ERR.m_EXCEPTION_CAUGHT;
                    break;
                case RPCCmds.WRITE_CURRENT_STATE:
                    ret = ScriptWriteCurrentState(argsAll.argStr);
                    break;

                case RPCCmds.END_MACRO:
                    ret = RPCMacroDefine(argsAll.argStr, true);
                    break;

                case RPCCmds.SET_BAYER_ENCODE_TYPE:
                    // The trimmed string must equal one entry of FrameConvert.BAYER_TYPE_NAMES
                    // exactly; the matching index is stored and returned, so matching the third
                    // name returns 2. No match gives ERR.m_CORRUPT_ARGS_ERROR.
                    for (int i = 0; i < FrameConvert.BAYER_TYPE_NAMES.Length; i++)
                    {
                        if (FrameConvert.BAYER_TYPE_NAMES[i] == argsAll.argStr.Trim())
                        {
                            m_bayerType = i;
                            return i;
                        }
                    }
                    ret = ERR.m_CORRUPT_ARGS_ERROR;
                    break;

                case RPCCmds.GET_NAMED_CMD_COUNT:
                    // Returns the count itself rather than a status.
                    return m_curCmdList.Count;
                case RPCCmds.GET_NAMED_CMD_NAME:
                    // resp is filled only after the index lookup succeeds.
                    ret = GetCmdFromIndex(argsAll.argi, ref cmd);
                    if (ret < 0)
                        return ret;
                    MyMarshal.MarshalArgsWT(out resp, true, cmd.name);
                    break;
                case RPCCmds.GET_RPC_CMD_STRING_FROM_NAME:
                    ret = GetCmdFromName(argsAll.argStr, ref cmd);
                    if (ret < 0)
                        return ret;
                    // ScriptWriteCmd fills str; resp is marshaled from str and the reply is
                    // ScriptWriteCmd's result.
                    ret = ScriptWriteCmd(cmd, false, ref str);
                    MyMarshal.MarshalArgsWT(out resp, true, str);
                    break;
                case RPCCmds.GET_RPC_CMD_STRING_FROM_INDEX:
                    ret = GetCmdFromIndex(argsAll.argi, ref cmd);
                    if (ret < 0)
                        return ret;
                    ret = ScriptWriteCmd(cmd, false, ref str);
                    MyMarshal.MarshalArgsWT(out resp, true, str);
                    break;
                case RPCCmds.EXECUTE_RPC_CMD_STRING:
                    // The string runs through ProcessRPCScript, whose result is the reply.
                    ret = ProcessRPCScript(argsAll.argStr, false);
                    break;

                // Actually send the command (not the next iteration)
                case RPCCmds.SEND_NAMED_CMD_FROM_NAME:
                    ret = GetCmdFromName(argsAll.argStr, ref cmd);
                    if (ret < 0)
                        return ret;
                    // m_loop, set by OPT_LOOP_COMMANDS, is passed to SendCommand; its result is
                    // not checked, so the reply is the lookup's 0.
                    SendCommand(cmd, false, m_loop);
                    break;
                // Actually send the command (not the next iteration)
                case RPCCmds.SEND_NAMED_CMD_FROM_INDEX:
                    ret = GetCmdFromIndex(argsAll.argi, ref cmd);
                    if (ret < 0)
                        return ret;
                    SendCommand(cmd, false, m_loop);
                    break;
                default:
                    return ERR.m_BAD_RPC_CMD;
            }
            return ret;
        }

        /// <summary>
        /// Edits m_DSCConfig, the working DSC configuration, or the saved list m_definedDSCConfigs.
        /// Field setters change only the working one; the list changes only through save and delete
        /// commands.
        /// </summary>
        public int UISetDSCConfig(int cmd, byte[] args, int argType)
        {
            ArgsAll argsAll;
            int foundAt;
            int ret = UIGetArgs(args, argType, out argsAll);
            if (ret < 0)
                return ret;
            switch (cmd)
            {
                // The working configuration takes the given name before a new DSCConfig built from
                // it is added, and a same-named entry is removed first so names stay unique.
                case RPCCmds.SAVE_DSC_CONFIG:
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt >= 0)
                        m_definedDSCConfigs.RemoveAt(foundAt);
                    m_DSCConfig.name = argsAll.argStr;
                    Util.AddItemToSortedList(new DSCConfig(m_DSCConfig), m_definedDSCConfigs, "DSC Config list", false, ref m_sortDSCConfigs);
                    break;
                case RPCCmds.SELECT_DSC_CONFIG:
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error can't select non-existent DSC Config " + argsAll.argStr);
                    // The working configuration becomes a new DSCConfig built from the stored
                    // entry, not the stored entry itself.
                    m_DSCConfig = new DSCConfig(m_definedDSCConfigs[foundAt]);
                    break;
                case RPCCmds.DELETE_DSC_CONFIG:
                    // Unknown names are ignored and the reply is 0.
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt >= 0)
                        m_definedDSCConfigs.RemoveAt(foundAt);
                    break;
                case RPCCmds.DELETE_ALL_DSC_CONFIGS:
                    m_definedDSCConfigs.Clear();
                    break;
                case RPCCmds.SET_SORT_DSC_CONFIGS:
                    // Same sort rule as the other lists: on sorts at once, off keeps the current
                    // order.
                    m_sortDSCConfigs = argsAll.argi != 0;
                    if (m_sortDSCConfigs)
                        m_definedDSCConfigs.Sort(Util.CompareByName<DSCConfig>);
                    break;
                case RPCCmds.SET_DSC_CONFIG_FILENAME:
                    m_DSCConfig.configFn = argsAll.argStr;
                    break;
                case RPCCmds.SET_DSC_SLICE_WIDTH:
                    m_DSCConfig.sliceWidth = argsAll.argi;
                    break;
                case RPCCmds.SET_DSC_SLICE_HEIGHT:
                    m_DSCConfig.sliceHeight = argsAll.argi;
                    break;
                case RPCCmds.SET_DSC_ENABLE_422:
                    m_DSCConfig.enable422 = argsAll.argi != 0;
                    break;
                case RPCCmds.SET_DSC_USE_YUV_INPUT:
                    m_DSCConfig.useYUVInput = argsAll.argi != 0;
                    break;
                case RPCCmds.SET_DSC_USE_BLOCK_PREDICTION:
                    m_DSCConfig.useBlockPrediction = argsAll.argi != 0;
                    break;
                case RPCCmds.SET_DSC_ONE_CHUNK_PER_PACKET:
                    m_DSCConfig.oneChunkPerPacket = argsAll.argi != 0;
                    break;
                case RPCCmds.DSC_COMPRESS_FILE:
                    // The two strings go in order to the verbose compress or uncompress helper,
                    // whose result is the reply.
                    ret = DSCCompressFileVerbose(argsAll.argStr, argsAll.argStr2);
                    break;
                case RPCCmds.DSC_UNCOMPRESS_FILE:
                    ret = DSCUncompressFileVerbose(argsAll.argStr, argsAll.argStr2);
                    break;

                default:
                    return ERR.m_BAD_RPC_CMD;
            }
            return ret;
        }
    }
}
