using System;
using System.Windows.Forms;
using System.IO;
using BelriTia;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        public int UIProcessRPCCmd(int cmd, byte[] args, out byte[] resp)
        {
            int ret = 0, argInt = 0;
            bool argBool = false;
            String argStr = "", argStr2 = "";
            String argStr4 = "";
            uint argUInt = 0;

            ERR.m_errorCode = 0;
            ERR.m_errorMsg = "";
            G.mainFrm.Status("");

            m_dsiToPG.SetAbort(false);

            resp = null;
            switch (cmd)
            {
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_GUI_UP:
                    if (m_RPCConfigDlg != null)
                        m_RPCConfigDlg.Close();
                    m_RPCConfigDlg = new ConfigDlg(m_pgConfig, m_CPhyTiming.m_maxSkewDelay);
                    m_RPCConfigDlg.Show();
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_GUI_DOWN:
                    if (m_RPCConfigDlg != null)
                    {
                        // We need to update values if the user changed them in the GUI
                        m_RPCConfigDlg.OKButton_Click(null, null);
                        ProcessConfigDlgResult(m_RPCConfigDlg);
                        ret = ERR.m_errorCode;
                        m_RPCConfigDlg = null;
                    }
                    break;

                case NativeMethods.RPC_CMD_CLK_FREQ:
                case NativeMethods.RPC_CMD_GPO_PERIOD:
                case NativeMethods.RPC_CMD_GPO_POST_ACTIVE_PERIOD:
                    ret = UISetConfig(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_GP0_POST_ACTIVE_DELAY:
                case NativeMethods.RPC_CMD_GPO_DELAY:
                    ret = UISetConfig(cmd, args, 1);
                    break;
                case NativeMethods.RPC_CMD_GP0_POST_ACTIVE_ENABLE:
                case NativeMethods.RPC_CMD_GPO_ENABLE:
                    ret = UISetConfig(cmd, args, 2);
                    break;
                case NativeMethods.RPC_CMD_GPI_PULLUP_ENABLE1:
                case NativeMethods.RPC_CMD_GPI_PULLUP_ENABLE2:
                case NativeMethods.RPC_CMD_GPO_STATIC_OUTPUT:
                    ret = UISetConfig(cmd, args, 0);
                    break;
                case NativeMethods.RPC_CMD_GPI_RISING_SAMPLE_PERIOD:
                case NativeMethods.RPC_CMD_GPI_FALLING_SAMPLE_PERIOD:
                case NativeMethods.RPC_CMD_GPI_ENABLE1:
                case NativeMethods.RPC_CMD_GPI_ENABLE2:
                case NativeMethods.RPC_CMD_VSYNC_DEBOUNCE_PERIOD:
                case NativeMethods.RPC_CMD_HSYNC_DEBOUNCE_PERIOD:
                    ret = UISetConfig(cmd, args, 1);
                    break;
                case NativeMethods.RPC_CMD_PHY_LANE_MAP:
                    ret = UISetLaneMap(args);
                    break;
                case NativeMethods.RPC_CMD_SWAP_PKT_BYTE_ORDER:
                    ret = UISetConfig(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LANE_MAP:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_USE_HS_RT:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_USE_LP_RT:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_DESCRIBE:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_HSBRS:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPBRR:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPMIN:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_ACT_GAP:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LP_PKT_MIN_TA_GAP:
                    ret = UISetTiming(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LP_MIN_DGR:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_F3:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_F6:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_DGR:
                    ret = UISetTiming(cmd, args, 1);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_DG:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPBRI:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPAC_N1:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_F4:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_F5:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LP_TRIES:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_MIN_ACT_GAP_N:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LP_PKT_MIN_TA_GAP_N:
                    ret = UISetTiming(cmd, args, 2);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPX:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPSTOUT:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPXC:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPMAX:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPAC_N:
                    ret = UISetTiming(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPXM:
                    ret = UISetTiming(cmd, args, 5);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPAC_USE1:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPAC_USE2:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LP_TA:
                    ret = UISetTiming(cmd, args, 4);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPTO1:
                    ret = UISetTiming(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_IDX:
                    ret = UISetTiming(cmd, args, -1);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_HSBR:
                    ret = UISetTiming(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPFREQ:
                    ret = UISetTiming(cmd, args, 1);
                    break;
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_HSBR_ONLY:
                case NativeMethods.RPC_CMD_CPHY_TIMINGS_SET_LPFREQ_ONLY:
                    ret = UISetTiming(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_DSC_PATH_FN:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_DEL:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_RENAME:
                    ret = UISetDSCConfig(cmd, args, 4);
                    break;
                case NativeMethods.RPC_CMD_DSC_COMPRESS_FILE:
                case NativeMethods.RPC_CMD_DSC_UNCOMPRESS_FILE:
                    ret = UISetDSCConfig(cmd, args, 6);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_NEW:
                    ret = UISetDSCConfig(cmd, args, -1);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SAVE:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SLICE_WIDTH:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SLICE_HEIGHT:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_ENABLE_422:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE_YUV_INPUT:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE_BLOCK_PREDICTION:
                case NativeMethods.RPC_CMD_DSC_CONFIGS_ONE_CHUNK_PER_PACKET:
                    ret = UISetDSCConfig(cmd, args, 3);
                    break;

                case NativeMethods.RPC_CMD_ConnectPG:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    ret = G.mainFrm.Connect(argInt);
                    break;
                case NativeMethods.RPC_CMD_DisconnectPG:
                    G.mainFrm.Disconnect();
                    break;
                case NativeMethods.RPC_CMD_ShowMessage:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    bool bRetVal = MsgBox.m_autoResponseEnable;
                    MsgBox.m_autoResponseEnable = false;
                    try
                    {
                        if (!MsgBox.OKCancel(argStr, "RPC User Message"))
                            return ERR.m_CMD_aborted;
                    }
                    finally { MsgBox.m_autoResponseEnable = bRetVal; }
                    break;

                case NativeMethods.RPC_CMD_SET_STANDARD:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    if (argInt != NativeMethods.DPHYsetCPhy && argInt != NativeMethods.DPHYsetMIPIDSI2CSI2)
                    {
                        return ERR.m_BAD_RPC_ARGS;
                    }
                    SetStandard(argInt, true, false);
                    break;
                case NativeMethods.RPC_CMD_SET_BOOLEANS:
                    ret = UIGetRPCArgs(args, ref argInt, ref argBool);
                    if (ret < 0)
                        return ret;
                    if (argInt == NativeMethods.OMBinsertPktLoop)
                        m_loop = argBool;
                    else if (argInt == NativeMethods.OMBholdLastSymbolTestMode)
                        m_enableHoldLastSymbolTestMode = argBool;
                    else if (argInt == NativeMethods.OMBrunPGonExtEvt)
                        m_runPGOnExtEvt = argBool;
                    else if (argInt == NativeMethods.OMBdisableEvtTOut)
                        SetDisableEventTimeout(argBool);
                    else if (argInt == NativeMethods.OMBinsertOK)
                        m_insertOK = argBool;
                    else if (argInt == NativeMethods.OMBenableVideoModeInMacro)
                        m_enableVideoModeInMacro = argBool;
                    else if (argInt == NativeMethods.OMBsinglePktPerHSBurst)
                        m_singlePktPerHSBurst = argBool;
                    else if (argInt == NativeMethods.OMBallowImageRescaling)
                        m_allowImageRescaling = argBool;
                    else if (argInt == NativeMethods.OMBenableEoTp)
                        m_enableEoTp = argBool;
                    else if (argInt == NativeMethods.OMBscramble)
                        m_scramble = argBool;
                    else if (argInt == NativeMethods.OMBautoSendPPS)
                        m_autoSendPPS = argBool;
                    else if (argInt == NativeMethods.OMBcompressExceptionUsePred1)
                        m_compressExceptionUsePred1 = argBool;
                    else if (argInt == NativeMethods.OMBrawIsBayer)
                        m_rawIsBayer = argBool;
                    else if (argInt == NativeMethods.OMBwmPartEnable)
                        m_wmPartEnable = argBool;
                    else if (argInt == NativeMethods.OMBwmQuantToLineLenMultiple)
                        m_wmQuantToLineLenMultiple = argBool;                        
                    else if (argInt == NativeMethods.OMBcontinueCmdSendingOnInserterOverrun)
                        m_discardDuringInsert = argBool;
                    else 
                    {
                        return ERR.m_BAD_RPC_ARGS;
                    }
                    break;

                case NativeMethods.RPC_CMD_ABORT:
                    PGAbortButton_Click(null, null);
                    ret = ERR.m_errorCode;
                    break;
                case NativeMethods.RPC_CMD_RESTART:
                    RestartButton_Click(null, null);
                    ret = ERR.m_errorCode;
                    break;

                case NativeMethods.RPC_CMD_IsPGConnected:
                    ret = G.m_serNum > 0 ? 1 : 0;
                    break;
                case NativeMethods.RPC_CMD_IsPGRunning:
                    ret = G.m_inst.IsPGRunning() ? 1 : 0;
                    break;
                case NativeMethods.RPC_CMD_GetCtnMask:
                    ret = m_inst.GetCtnMask();
                    break;
                case NativeMethods.RPC_CMD_ResetCtn:
                    ret = m_inst.ResetCtn();
                    break;

                case NativeMethods.RPC_CMD_RpcMacroStart:
                    RPCMacroStart();
                    break;
                case NativeMethods.RPC_CMD_RpcMacroSend:
                    ret = RPCMacroSend();
                    break;
                case NativeMethods.RPC_CMD_RpcMacroDefine:
                case NativeMethods.RPC_CMD_SET_BAYER_TYPE:
                case NativeMethods.RPC_CMD_LoadCfgFile:
                case NativeMethods.RPC_CMD_SaveCfgFile:
                case NativeMethods.RPC_CMD_ScriptWriteCurrent:
                    ret = UINamedCmds(cmd, args, 4, ref resp);
                    break;
                case NativeMethods.RPC_CMD_AssignButton:
                    {
                        int page = 0, button = 0;

                        ret = MyMarshal.ParseArgs(args, ref page, ref button, ref argStr, ref argStr2);
                        if (ret == ERR.m_ERR_insufficient_args)
                            return ERR.m_UNDERFLOW_ERROR;
                        if (ret < 0)
                            return ERR.m_CORRUPT_ARGS_ERROR;

                        if (page < -1 || page >= NativeMethods.UI_BUTTON_PAGE_COUNT)
                            return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: button page number ({0}) is out of valid range 0-{1} (or -1)",
                                page, NativeMethods.UI_BUTTON_PAGE_COUNT));

                        if (button < -1 || button >= BUTTON_COUNT)
                            return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: button number ({0}) is out of valid range 0-{1} (or -1)",
                                button, BUTTON_COUNT));

                        ret = AssignButton(page, button, argStr, argStr2);
                        UpdateCmdButtonLabels();
                    }
                    break;
                case NativeMethods.RPC_CMD_CmdSelect:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    int foundAt = m_curCmdList.FindIndex(delegate(Cmd x) { return x.name == argStr; });
                    if (foundAt == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: can't select nonexistent command: " + argStr);

                    CmdNameCombo.SelectedIndex = foundAt;
                    break;

                case NativeMethods.RPC_CMD_CmdDel:
                    ret = UIGetRPCArgs(args, ref argStr);
                    if (ret < 0)
                        return ret;
                    DelCmd(argStr, false, false);
                    break;
                case NativeMethods.RPC_CMD_CmdSort:
                    ret = UIGetRPCArgs(args, ref argInt);
                    if (ret < 0)
                        return ret;
                    m_sortCmdList = argInt != 0;
                    if (m_sortCmdList)
                        m_curCmdList.Sort(Util.CompareByName<Cmd>);
                    break;
                case NativeMethods.RPC_CMD_CmdDelAll:
                    DelAllCmds(false, false);
                    break;

                case NativeMethods.RPC_CMD_SaveRpcMacroMeasurement:
                    ret = RPCMacroMeasure();
                    break;
                case NativeMethods.RPC_CMD_RenameRpcMacroComponentCmd:
                    ret = UIGetRPCArgs(args, ref argInt, ref argStr);
                    if (ret < 0)
                        return ret;
                    ret = RenameRPCMacroComponentCmd(argInt, argStr);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_PHY_TYPE:
                    ret = UISetCPhyOption(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_TEST_MODE:
                    ret = UISetCPhyOption(cmd, args, 5);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_PRE_LENGTH:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_SYNC_LENGTH:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_USER_LENGTH:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_END_LENGTH:
                    ret = UISetCPhyOption(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_PREAMBLE:
                    ret = UISetCPhyOption(cmd, args, 2);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SAVE:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_DEL:
                    ret = UISetCPhyOption(cmd, args, 4);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_NEW:
                    ret = UISetCPhyOption(cmd, args, -1);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_POST_LENGTH:
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SORT:
                    ret = UISetCPhyOption(cmd, args, 3);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_SEQ:
                    ret = UISetCPhySeq(args);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_PARAM:
                    ret = UISetCPhyParam(args);
                    break;
                case NativeMethods.RPC_CMD_CmdCount:
                    ret = UINamedCmds(cmd, args, -1, ref resp);
                    break;
                case NativeMethods.RPC_CMD_CmdDescribeIndexed:
                    ret = UINamedCmds(cmd, args, 3, ref resp);
                    break;
                case NativeMethods.RPC_CMD_CmdDescribeNamed:
                    ret = UINamedCmds(cmd, args, 4, ref resp);
                    break;
                case NativeMethods.RPC_CMD_ListCmdByIndex:
                    ret = UINamedCmds(cmd, args, 3, ref resp);
                    break;
                case NativeMethods.RPC_CMD_ListCmdNamed:
                    ret = UINamedCmds(cmd, args, 4, ref resp);
                    break;
                case NativeMethods.RPC_CMD_CmdSelectSend:
                    ret = UINamedCmds(cmd, args, 4, ref resp);
                    break;
                case NativeMethods.RPC_CMD_CmdSelectSendIndexed:
                    ret = UINamedCmds(cmd, args, 3, ref resp);
                    break;
                case NativeMethods.RPC_CMD_GP_INPUT:
                    {
                        ret = G.m_inst.GetGPInput();
                        break;
                    }
                case NativeMethods.RPC_CMD_WRITE_GP_SWITCHES:
                    {
                        ret = MyMarshal.ParseArgs(args, ref argStr, ref argInt, ref argStr4);
                        if (ret == ERR.m_ERR_insufficient_args)
                            return ERR.m_UNDERFLOW_ERROR;
                        if (ret < 0)
                            return ERR.m_CORRUPT_ARGS_ERROR;

                        if (argInt == 0 && File.Exists(argStr))
                            File.Delete(argStr);
                        ret = G.m_inst.GetGPInput();
                        if (ret < 0)
                            return ret;
                        argUInt = (uint)ret;
                        if (argStr4 != "")
                            ret = FileIO.FileAppendString(argStr, "\r\n// " + argStr4);

                        ret = FileIO.FileAppendString(argStr, argUInt.ToString("X2") + "h");
                        break;
                    }                    
                case NativeMethods.RPC_CMD_ResetStatusBar:
                    StatusReset();
                    break;

                case NativeMethods.RPC_CMD_GET_DSI_RESPONSE_WT:
                    if (m_inst.IsPGRunning() || m_dsiToPG.IsDUTResponseData())
                        m_dsiToPG.ReadDUTResponse();
                    int[] respData = m_dsiToPG.m_DUTRespData;
                    MyMarshal.MarshalArgsWT(out resp, true, respData);
                    break;
                case NativeMethods.RPC_CMD_SAVE_DSI_RESPONSE:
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
                    string text = FileIO.FormatIntListData(m_dsiToPG.m_DUTRespData, true, m_dsiToPG.m_DUTRespData.Length, 2, ref lineIncomp);

                    ret = FileIO.FileAppendString(argStr, text);

                    break;
                case NativeMethods.RPC_CMD_FrameCaptureCmd:
                    ret = UIFrameCmd(cmd, args);
                    break;
                case NativeMethods.RPC_CMD_FrameNoCaptureCmd:
                    ret = UIFrameCmd(cmd, args);
                    break;

                default:
                    return ERR.m_BAD_RPC_CMD;
            }
            return ret;
        }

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
        public int GetCmdFromIndex(int cmdIndex, ref Cmd cmd)
        {
            if (cmdIndex < 0 || cmdIndex >= m_curCmdList.Count)
                return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: named Cmd index out of range (" + cmdIndex.ToString() + ")");

            cmd = m_curCmdList[cmdIndex];
            return 0;
        }
        public int UIGetArgs(byte[] args, int argType, out ArgsAll argsAll)
        {
            int ret;
            argsAll = new ArgsAll();

            if (argType == NativeMethods.CALLING_CONVENTION_NO_ARGS)
                return 0;
            else if (argType == NativeMethods.CALLING_CONVENTION_1_INT_ARG)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argi);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == NativeMethods.CALLING_CONVENTION_1_STR_ARG)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argStr);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == NativeMethods.CALLING_CONVENTION_1_FLT_ARG)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argf);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == NativeMethods.CALLING_CONVENTION_1_BOOL_ARG)
            {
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
            else if (argType == NativeMethods.CALLING_CONVENTION_1_INT_1_INT_ARG)
            {
                ret = MyMarshal.ParseArgs(args, ref argsAll.argi, ref argsAll.argi2);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;
            }
            else if (argType == NativeMethods.CALLING_CONVENTION_TWO_STR_ARGS)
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


        public int UIFrameCmd(int rpcCmd, byte[] args)
        {
            int dataType = 0, bufNum = 0;
            string fileName = "";
            int ret;
            if (rpcCmd == NativeMethods.RPC_CMD_FrameCaptureCmd)
            {
                ret = MyMarshal.ParseArgs(args, ref bufNum, ref dataType, ref fileName);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;

                if (bufNum < 0 || bufNum >= NativeMethods.UI_FRAME_BUFFERS)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: buffer number ({0}) is out of valid range 0-{1}", bufNum, NativeMethods.UI_FRAME_BUFFERS - 1));

                // Mask VC and CC bits:
                dataType &= 0x3f;

                Cmd cmd = new Cmd();
                cmd.cmdDef = CmdDefs.FindCmdDef(dataType, m_standard);
                if (cmd.cmdDef == null)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: unknown dataType {0})", dataType));
                cmd.fileName = fileName;

                int formatCode = 0;
                G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref formatCode);
                if (formatCode < 0)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: can't map dataType {0}) to video format", dataType));

                FrameData[] frameData = null;
                ret = BuildFrameData(cmd, 1, formatCode, dataType, false, false, 0, 0, m_bayerType, false, m_allowImageRescaling,
                    false, m_frameTiming, ref frameData);
                if (ret < 0)
                    return ret;
                    
                m_userFrames[bufNum] = frameData[0];
            }
            else if (rpcCmd == NativeMethods.RPC_CMD_FrameNoCaptureCmd)
            {
                ret = MyMarshal.ParseArgs(args, ref bufNum);
                if (ret == ERR.m_ERR_insufficient_args)
                    return ERR.m_UNDERFLOW_ERROR;
                if (ret < 0)
                    return ERR.m_CORRUPT_ARGS_ERROR;

                if (bufNum < 0 || bufNum >= NativeMethods.UI_FRAME_BUFFERS)
                    return ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: buffer number ({0}) is out of valid range 0-{1}", bufNum, NativeMethods.UI_FRAME_BUFFERS - 1));

                m_userFrames[bufNum] = null;
            }
            return 0;
        }

        public int UISetLaneMap(byte[] args)
        {
            int laneMap = 0;
            int ret = MyMarshal.ParseArgs(args, ref laneMap);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;
            if (laneMap == -1)
                laneMap = NativeMethods.CPHY_NATIVE_LANE_ORDER;

            for (int i = 0; i < NativeMethods.DCS_CMD_MAX_LANES; i++)
            {
                int index = laneMap >> (4 * i) & 0xf;
                if (index < 0 || index >= NativeMethods.DCS_CMD_MAX_LANES)
                    return ERR.m_BAD_RPC_ARGS;
                ((ComboBox)m_RPCConfigDlg.GetControl("PhyLane" + i.ToString() + "Combo")).SelectedIndex = index;
            }
            return 0;
        }
        public int UISetCPhyOption(int cmdCode, byte[] args, int argType)
        {
            int ret;
            ArgsAll argsAll;
            ret = UIGetArgs(args, argType, out argsAll);
            if (ret < 0)
                return ret;

            switch (cmdCode)
            {
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_PHY_TYPE:
                    m_CPhyTiming.m_allLanesCommon = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_TEST_MODE:
                    if (argsAll.argi < 0 || argsAll.argi >= m_CPhyTiming.m_preSyncPost.Length)
                        return ERR.m_BAD_RPC_ARGS;
                    m_CPhyTiming.m_default[argsAll.argi] = argsAll.argi2 != 0;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_PRE_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrPreLength = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_USER_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrUserLength = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_END_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrEndLength = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_SYNC_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_tgrPostLength = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_PREAMBLE:
                    m_CPhyTiming.SetMaxSkewDelay(argsAll.argb ? 1.5e-8 : 0.0);
                    break;

                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE:
                    int index = m_definedCPhyTimings.FindIndex(delegate(CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    if (index == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error: can't select nonexistent CPhy configuration: " + argsAll.argStr);
                    SetCPhyTiming(m_definedCPhyTimings[index]);
                    break;

                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SAVE:
                    // We save a new configuration, which could already be defined
                    // We should overwrite
                    index = m_definedCPhyTimings.FindIndex(delegate (CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    if (index >= 0)
                        m_definedCPhyTimings.RemoveAt(index);
                    // we make a copy of the new config
                    Util.AddItemToSortedList(new CPhyTiming(argsAll.argStr, m_CPhyTiming), m_definedCPhyTimings,
                                "CPhy timing list", false, ref m_sortCPhyTimings);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_DEL:
                    index = m_definedCPhyTimings.FindIndex(delegate (CPhyTiming x) { return x.m_name == argsAll.argStr; });
                    if (index >= 0)
                        m_definedCPhyTimings.RemoveAt(index);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_NEW:
                    m_definedCPhyTimings.Clear();
                    break;

                case NativeMethods.RPC_CMD_CPHY_OPTIONS_USE_TGR_POST_LENGTH:
                    for (int i = 0; i < m_CPhyTiming.m_preSyncPost.Length; i++)
                        m_CPhyTiming.m_preSyncPost[i].m_applyToNonTGRPkts = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SORT:
                    m_sortCPhyTimings = argsAll.argi != 0;
                    if (m_sortCPhyTimings)
                        m_definedCPhyTimings.Sort(Util.CompareByName<CPhyTiming>);
                    break;
                default:
                    return ERR.m_BAD_RPC_ARGS;
            }
            m_needSetupPG = true;
            return 0;
        }

        public int UISetCPhySeq(byte[] args)
        {
            int ret;
            int index = 0;
            int argInt2 = 0;
            byte[] bytes = new byte[0];
            ret = MyMarshal.ParseArgs(args, ref index, ref argInt2, ref bytes);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;

            if (index < 0 || index >= m_CPhyTiming.m_preSyncPost.Length)
                return ERR.m_BAD_RPC_ARGS;

            int[] intArr = new int[bytes.Length];
            for (int i = 0; i < intArr.Length; i++)
                intArr[i] = bytes[i];

            switch (argInt2)
            {
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(0, intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE_2:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(1, intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE_3:
                    m_CPhyTiming.m_preSyncPost[index].SetPreambleSeg(2, intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_POSTAMBLE:
                    m_CPhyTiming.m_preSyncPost[index].SetPostamble(intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_SYNC:
                    m_CPhyTiming.m_preSyncPost[index].SetSync(intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_SYNC_1:
                    m_CPhyTiming.m_preSyncPost[index].SetSync1(intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_SYNC_2:
                    m_CPhyTiming.m_preSyncPost[index].SetSync2(intArr, intArr.Length);
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_SYNC_3:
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
            ret = MyMarshal.ParseArgs(args, ref index, ref argInt2, ref argInt3);
            if (ret == ERR.m_ERR_insufficient_args)
                return ERR.m_UNDERFLOW_ERROR;
            if (ret < 0)
                return ERR.m_CORRUPT_ARGS_ERROR;

            if (argInt2 < 0)
                return ERR.m_BAD_RPC_ARGS;
            if (argInt3 < 0)
                return ERR.m_BAD_RPC_ARGS;

            switch (index)
            {
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_LPX_IDX:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.idxLPX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.idxLPX] = argInt3;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_LPSTOUT_IDX:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.idxLPSTOUT] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.idxLPSTOUT] = argInt3;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_LPXC_IDX:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.idxLPXC] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.idxLPXC] = argInt3;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_LPXM_IDX:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.idxLPMAX] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.idxLPMAX] = argInt3;
                    break;
                case NativeMethods.RPC_CMD_CPHY_OPTIONS_SET_LPAC_N1_IDX:
                    m_CPhyTiming.m_userSetInNs[CPhyTiming.idxLPAQMIN] = argInt2;
                    m_CPhyTiming.m_userSetInLPUI[CPhyTiming.idxLPAQMIN] = argInt3;
                    break;
                default:
                    return ERR.m_BAD_RPC_ARGS;
            }

            m_CPhyTiming.ComputeActual(m_CPhyTiming.m_hsBitRate, m_CPhyTiming.m_lpFreq);

            m_needSetupPG = true;
            return 0;
        }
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
                case NativeMethods.RPC_CMD_LoadCfgFile:
                    if (!G.mainFrm.ReadCfgFile(argsAll.argStr, false))
                        ret = ERR.m_EXCEPTION_CAUGHT;
                    break;
                case NativeMethods.RPC_CMD_SaveCfgFile:
                    if (!G.mainFrm.SaveCfgFile(argsAll.argStr))
                        ret = ERR.m_EXCEPTION_CAUGHT;
                    break;
                case NativeMethods.RPC_CMD_ScriptWriteCurrent:
                    ret = ScriptWriteCurrentState(argsAll.argStr);
                    break;

                case NativeMethods.RPC_CMD_RpcMacroDefine:
                    ret = RPCMacroDefine(argsAll.argStr, true);
                    break;

                case NativeMethods.RPC_CMD_SET_BAYER_TYPE:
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

                case NativeMethods.RPC_CMD_CmdCount:
                    return m_curCmdList.Count;
                case NativeMethods.RPC_CMD_CmdDescribeIndexed:
                    ret = GetCmdFromIndex(argsAll.argi, ref cmd);
                    if (ret < 0)
                        return ret;
                    MyMarshal.MarshalArgsWT(out resp, true, cmd.name);
                    break;
                case NativeMethods.RPC_CMD_CmdDescribeNamed:
                    ret = GetCmdFromName(argsAll.argStr, ref cmd);
                    if (ret < 0)
                        return ret;
                    ret = ScriptWriteCmd(cmd, false, ref str);
                    MyMarshal.MarshalArgsWT(out resp, true, str);
                    break;
                case NativeMethods.RPC_CMD_ListCmdByIndex:
                    ret = GetCmdFromIndex(argsAll.argi, ref cmd);
                    if (ret < 0)
                        return ret;
                    ret = ScriptWriteCmd(cmd, false, ref str);
                    MyMarshal.MarshalArgsWT(out resp, true, str);
                    break;
                case NativeMethods.RPC_CMD_ListCmdNamed:
                    ret = ProcessRPCScript(argsAll.argStr, false);
                    break;

                // Actually send the command (not the next iteration)
                case NativeMethods.RPC_CMD_CmdSelectSend:
                    ret = GetCmdFromName(argsAll.argStr, ref cmd);
                    if (ret < 0)
                        return ret;
                    SendCommand(cmd, false, m_loop);
                    break;
                // Actually send the command (not the next iteration)
                case NativeMethods.RPC_CMD_CmdSelectSendIndexed:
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

        public int UISetDSCConfig(int cmd, byte[] args, int argType)
        {
            ArgsAll argsAll;
            int foundAt;
            int ret = UIGetArgs(args, argType, out argsAll);
            if (ret < 0)
                return ret;
            switch (cmd)
            {
                case NativeMethods.RPC_CMD_DSC_CONFIGS_RENAME:
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt >= 0)
                        m_definedDSCConfigs.RemoveAt(foundAt);
                    m_DSCConfig.name = argsAll.argStr;
                    Util.AddItemToSortedList(new DSCConfig(m_DSCConfig), m_definedDSCConfigs, "DSC Config list", false, ref m_sortDSCConfigs);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE:
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt == -1)
                        return ERR.RErr(ERR.m_BAD_RPC_ARGS, "Error can't select non-existent DSC Config " + argsAll.argStr);
                    m_DSCConfig = new DSCConfig(m_definedDSCConfigs[foundAt]);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_DEL:
                    foundAt = m_definedDSCConfigs.FindIndex(delegate(DSCConfig x) { return x.name == argsAll.argStr; });
                    if (foundAt >= 0)
                        m_definedDSCConfigs.RemoveAt(foundAt);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_NEW:
                    m_definedDSCConfigs.Clear();
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SORT:
                    m_sortDSCConfigs = argsAll.argi != 0;
                    if (m_sortDSCConfigs)
                        m_definedDSCConfigs.Sort(Util.CompareByName<DSCConfig>);
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_DSC_PATH_FN:
                    m_DSCConfig.configFn = argsAll.argStr;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SLICE_WIDTH:
                    m_DSCConfig.sliceWidth = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_SLICE_HEIGHT:
                    m_DSCConfig.sliceHeight = argsAll.argi;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_ENABLE_422:
                    m_DSCConfig.enable422 = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE_YUV_INPUT:
                    m_DSCConfig.useYUVInput = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_USE_BLOCK_PREDICTION:
                    m_DSCConfig.useBlockPrediction = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_DSC_CONFIGS_ONE_CHUNK_PER_PACKET:
                    m_DSCConfig.oneChunkPerPacket = argsAll.argi != 0;
                    break;
                case NativeMethods.RPC_CMD_DSC_COMPRESS_FILE:
                    ret = DSCCompressFileVerbose(argsAll.argStr, argsAll.argStr2);
                    break;
                case NativeMethods.RPC_CMD_DSC_UNCOMPRESS_FILE:
                    ret = DSCUncompressFileVerbose(argsAll.argStr, argsAll.argStr2);
                    break;

                default:
                    return ERR.m_BAD_RPC_CMD;
            }
            return ret;
        }
    }
}
