using System;
using System.Runtime.InteropServices;
using CPhyGen;

namespace BelriTia
{
    /// <summary>
    /// Win32 calls, and the codes that UIProcessRPCCmd routes on. Each RPC_CMD_* is the RPCCmds code
    /// whose handler it reaches; the UISetConfig and UISetTiming groups switch on the code itself,
    /// so there only the argument kind of the case matters.
    /// </summary>
    static class NativeMethods
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllPathAndName);

        // argument kinds of UIGetArgs (CPhyGenForm NO_ARGS..DUAL_STRING)
        public const int CALLING_CONVENTION_NO_ARGS = CPhyGenForm.NO_ARGS;
        public const int CALLING_CONVENTION_1_FLT_ARG = CPhyGenForm.SINGLE_FLOAT;
        public const int CALLING_CONVENTION_1_BOOL_ARG = CPhyGenForm.SINGLE_BOOL;
        public const int CALLING_CONVENTION_1_INT_ARG = CPhyGenForm.SINGLE_INT;
        public const int CALLING_CONVENTION_1_STR_ARG = CPhyGenForm.SINGLE_STRING;
        public const int CALLING_CONVENTION_1_INT_1_INT_ARG = CPhyGenForm.DUAL_INT;
        public const int CALLING_CONVENTION_TWO_STR_ARGS = CPhyGenForm.DUAL_STRING;

        public const int UI_BUTTON_PAGE_COUNT = CPhyGenForm.BUTTON_PAGES;
        public const int UI_FRAME_BUFFERS = CPhyGenForm.USER_FRAME_CNT;
        public const int DCS_CMD_MAX_LANES = 4;
        public const int CPHY_NATIVE_LANE_ORDER = 0x3210;

        public const int DPHYsetCPhy = RPCDefs.STD_DSI;
        public const int DPHYsetMIPIDSI2CSI2 = RPCDefs.STD_CSI;

        // option numbers of SET_OPTION
        public const int OMBinsertPktLoop = RPCDefs.OPT_LOOP_COMMANDS;
        public const int OMBrunPGonExtEvt = RPCDefs.OPT_WAIT_ON_EXT_EVENT_TO_START;
        public const int OMBdisableEvtTOut = RPCDefs.OPT_DISABLE_EVENT_TIMEOUT;
        public const int OMBinsertOK = RPCDefs.OPT_ENABLE_CMD_INSERTION;
        public const int OMBcontinueCmdSendingOnInserterOverrun = RPCDefs.OPT_DISCARD_DURING_INSERTION;
        public const int OMBenableEoTp = RPCDefs.OPT_ENABLE_EOT_PKTS;
        public const int OMBrawIsBayer = RPCDefs.OPT_ENCODE_RAW_FORMAT_AS_BAYER;
        public const int OMBcompressExceptionUsePred1 = RPCDefs.OPT_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION;
        public const int OMBwmPartEnable = RPCDefs.OPT_ENABLE_WM_PARTITIONING;
        public const int OMBenableVideoModeInMacro = RPCDefs.OPT_ENABLE_VIDEO_MODE_IN_MACROS;
        public const int OMBsinglePktPerHSBurst = RPCDefs.OPT_SEND_SINGLE_PKT_PER_HS_BURST;
        public const int OMBallowImageRescaling = RPCDefs.OPT_ALLOW_IMAGE_RESCALING;
        public const int OMBwmQuantToLineLenMultiple = RPCDefs.OPT_WM_QUANTIZE_TO_LINE_LENGTH_MULTIPLE;
        public const int OMBholdLastSymbolTestMode = RPCDefs.OPT_ENABLE_HOLD_LAST_SYMBOL_TEST_MODE;
        public const int OMBautoSendPPS = RPCDefs.OPT_SEND_PPS_WITH_COMPRESSED_VIDEO;
        public const int OMBscramble = RPCDefs.OPT_ENABLE_DSI_SCRAMBLING;

        // named commands
        public const int RPC_CMD_CmdSelectSend = RPCCmds.SEND_NAMED_CMD_FROM_NAME;
        public const int RPC_CMD_CmdSelectSendIndexed = RPCCmds.SEND_NAMED_CMD_FROM_INDEX;
        public const int RPC_CMD_CmdDel = RPCCmds.DELETE_NAMED_CMD;
        public const int RPC_CMD_CmdDelAll = RPCCmds.DELETE_ALL_NAMED_CMDS;
        public const int RPC_CMD_CmdSort = RPCCmds.SET_SORT_CMDS;
        public const int RPC_CMD_CmdCount = RPCCmds.GET_NAMED_CMD_COUNT;
        public const int RPC_CMD_CmdDescribeIndexed = RPCCmds.GET_NAMED_CMD_NAME;
        public const int RPC_CMD_CmdSelect = RPCCmds.SELECT_NAMED_CMD;
        public const int RPC_CMD_CmdDescribeNamed = RPCCmds.GET_RPC_CMD_STRING_FROM_NAME;
        public const int RPC_CMD_ListCmdByIndex = RPCCmds.GET_RPC_CMD_STRING_FROM_INDEX;
        public const int RPC_CMD_ListCmdNamed = RPCCmds.EXECUTE_RPC_CMD_STRING;

        // PG configuration (UISetConfig; int, float, bool, int+float)
        public const int RPC_CMD_CLK_FREQ = RPCCmds.SET_DT_MODE;
        public const int RPC_CMD_GPO_PERIOD = RPCCmds.SET_LANE_CNT;
        public const int RPC_CMD_GPO_POST_ACTIVE_PERIOD = RPCCmds.FORCE_TRIG;
        public const int RPC_CMD_SWAP_PKT_BYTE_ORDER = RPCCmds.SET_SUBLINK_COUNT;
        public const int RPC_CMD_GP0_POST_ACTIVE_DELAY = RPCCmds.SET_LP_FREQ;
        public const int RPC_CMD_GPO_DELAY = RPCCmds.SET_HS_SYM_RATE;
        public const int RPC_CMD_GPI_RISING_SAMPLE_PERIOD = RPCCmds.SET_LP_LOW_VOLT;
        public const int RPC_CMD_GPI_FALLING_SAMPLE_PERIOD = RPCCmds.SET_LP_HIGH_VOLT;
        public const int RPC_CMD_GPI_ENABLE1 = RPCCmds.SET_LP_LOW_CONT_THRESH;
        public const int RPC_CMD_GPI_ENABLE2 = RPCCmds.SET_LP_HIGH_CONT_THRESH;
        public const int RPC_CMD_VSYNC_DEBOUNCE_PERIOD = RPCCmds.SET_BTA_WAIT_TIME;
        public const int RPC_CMD_HSYNC_DEBOUNCE_PERIOD = RPCCmds.SET_TRIG_PULSE_WIDTH;
        public const int RPC_CMD_GP0_POST_ACTIVE_ENABLE = RPCCmds.SET_FORCE_TEST_PATTERN;
        public const int RPC_CMD_GPO_ENABLE = RPCCmds.SET_ALL_HS_VOLT_COMMON;
        public const int RPC_CMD_GPI_PULLUP_ENABLE1 = RPCCmds.SET_HS_LOW_VOLT;
        public const int RPC_CMD_GPI_PULLUP_ENABLE2 = RPCCmds.SET_HS_HIGH_VOLT;
        public const int RPC_CMD_GPO_STATIC_OUTPUT = RPCCmds.SET_LANE_DELAY;
        public const int RPC_CMD_PHY_LANE_MAP = RPCCmds.SET_LANE_MAP;
        public const int RPC_CMD_CPHY_TIMINGS_GUI_UP = RPCCmds.START_EDIT_CONFIG;
        public const int RPC_CMD_CPHY_TIMINGS_GUI_DOWN = RPCCmds.END_EDIT_CONFIG;

        // frame timing and write memory (UISetTiming)
        public const int RPC_CMD_CPHY_TIMINGS_SET_LANE_MAP = RPCCmds.SET_TIMING_SUBLINK_IMAGE_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_USE_HS_RT = RPCCmds.SET_TIMING_HSYNC;
        public const int RPC_CMD_CPHY_TIMINGS_USE_LP_RT = RPCCmds.SET_TIMING_HBPORCH;
        public const int RPC_CMD_CPHY_TIMINGS_DESCRIBE = RPCCmds.SET_TIMING_HFPORCH;
        public const int RPC_CMD_CPHY_TIMINGS_SET_HSBRS = RPCCmds.SET_TIMING_HACTIVE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPBRR = RPCCmds.SET_TIMING_VSYNC;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPMIN = RPCCmds.SET_TIMING_VBPORCH;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_ACT_GAP = RPCCmds.SET_TIMING_VFPORCH;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LP_PKT_MIN_TA_GAP = RPCCmds.SET_TIMING_VACTIVE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LP_MIN_DGR = RPCCmds.SET_TIMING_LINE_TIME;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_F3 = RPCCmds.SET_TIMING_PIX_CLK;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_F6 = RPCCmds.SET_TIMING_FRAME_RATE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_DGR = RPCCmds.SET_TIMING_HS_SYM_RATE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_DG = RPCCmds.SET_TIMING_ENABLE_DSI_PULSE_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPBRI = RPCCmds.SET_TIMING_ENABLE_DSI_BURST_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPAC_N1 = RPCCmds.SET_TIMING_ENABLE_CSI_LSLE_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_F4 = RPCCmds.SET_TIMING_ENABLE_CSI_FRAME_NUMBERING;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_F5 = RPCCmds.SET_TIMING_ENABLE_CSI_LINE_NUMBERING;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LP_TRIES = RPCCmds.SET_TIMING_TOP_FIELD_FIRST;
        public const int RPC_CMD_CPHY_TIMINGS_SET_MIN_ACT_GAP_N = RPCCmds.SET_TIMING_ENABLE_CONTINUOUS_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LP_PKT_MIN_TA_GAP_N = RPCCmds.SET_ADVANCE_FRAME_ON_EXTERNAL_EVENT;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPX = RPCCmds.SET_TIMING_HSYNC_BLANKING_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPSTOUT = RPCCmds.SET_TIMING_HBPORCH_BLANKING_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPXC = RPCCmds.SET_TIMING_HFPORCH_BLANKING_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPMAX = RPCCmds.SET_TIMING_VERTICAL_BLANKING_MODE;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPAC_N = RPCCmds.SET_SORT_TIMING_CONFIGS;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPTO1 = RPCCmds.SET_TIMING_MASTER;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPXM = RPCCmds.SET_3D_PARAMETER;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPAC_USE1 = RPCCmds.SELECT_TIMING_CONFIG;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPAC_USE2 = RPCCmds.SAVE_TIMING_CONFIG;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LP_TA = RPCCmds.DELETE_TIMING_CONFIG;
        public const int RPC_CMD_CPHY_TIMINGS_IDX = RPCCmds.DELETE_ALL_TIMING_CONFIGS;
        public const int RPC_CMD_CPHY_TIMINGS_SET_HSBR = RPCCmds.SET_WM_PARTITION_LENGTH;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPFREQ = RPCCmds.SET_WM_PARTITION_INTERVAL;
        public const int RPC_CMD_CPHY_TIMINGS_SET_HSBR_ONLY = RPCCmds.SET_WM_IMAGE_DECODE_FORMAT;
        public const int RPC_CMD_CPHY_TIMINGS_SET_LPFREQ_ONLY = RPCCmds.SET_WM_RGB_BIT_ORDER;

        // DSC configurations; the router's SAVE and the handler's SORT are one code
        public const int RPC_CMD_DSC_CONFIGS_USE = RPCCmds.SELECT_DSC_CONFIG;
        public const int RPC_CMD_DSC_CONFIGS_RENAME = RPCCmds.SAVE_DSC_CONFIG;
        public const int RPC_CMD_DSC_CONFIGS_DEL = RPCCmds.DELETE_DSC_CONFIG;
        public const int RPC_CMD_DSC_CONFIGS_NEW = RPCCmds.DELETE_ALL_DSC_CONFIGS;
        public const int RPC_CMD_DSC_CONFIGS_SAVE = RPCCmds.SET_SORT_DSC_CONFIGS;
        public const int RPC_CMD_DSC_CONFIGS_SORT = RPCCmds.SET_SORT_DSC_CONFIGS;
        public const int RPC_CMD_DSC_CONFIGS_SLICE_WIDTH = RPCCmds.SET_DSC_SLICE_WIDTH;
        public const int RPC_CMD_DSC_CONFIGS_SLICE_HEIGHT = RPCCmds.SET_DSC_SLICE_HEIGHT;
        public const int RPC_CMD_DSC_CONFIGS_ENABLE_422 = RPCCmds.SET_DSC_ENABLE_422;
        public const int RPC_CMD_DSC_CONFIGS_USE_YUV_INPUT = RPCCmds.SET_DSC_USE_YUV_INPUT;
        public const int RPC_CMD_DSC_CONFIGS_USE_BLOCK_PREDICTION = RPCCmds.SET_DSC_USE_BLOCK_PREDICTION;
        public const int RPC_CMD_DSC_CONFIGS_ONE_CHUNK_PER_PACKET = RPCCmds.SET_DSC_ONE_CHUNK_PER_PACKET;
        public const int RPC_CMD_DSC_CONFIGS_DSC_PATH_FN = RPCCmds.SET_DSC_CONFIG_FILENAME;
        public const int RPC_CMD_DSC_COMPRESS_FILE = RPCCmds.DSC_COMPRESS_FILE;
        public const int RPC_CMD_DSC_UNCOMPRESS_FILE = RPCCmds.DSC_UNCOMPRESS_FILE;

        // C-PHY timing
        public const int RPC_CMD_CPHY_OPTIONS_SET_SEQ = RPCCmds.SET_CPHY_SYMBOL_SEQUENCE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_PARAM = RPCCmds.SET_CPHY_PARAMETER;
        public const int RPC_CMD_CPHY_OPTIONS_PHY_TYPE = RPCCmds.SET_CPHY_ALL_LANES_COMMON;
        public const int RPC_CMD_CPHY_OPTIONS_TEST_MODE = RPCCmds.SET_CPHY_LANE_DEFAULT;
        public const int RPC_CMD_CPHY_OPTIONS_USE_PRE_LENGTH = RPCCmds.SET_TGR_PRE_LENGTH;
        public const int RPC_CMD_CPHY_OPTIONS_USE_SYNC_LENGTH = RPCCmds.SET_TGR_POST_LENGTH;
        public const int RPC_CMD_CPHY_OPTIONS_USE_PREAMBLE = RPCCmds.SET_ENABLE_LANE_DELAYS;
        public const int RPC_CMD_CPHY_OPTIONS_USE = RPCCmds.SELECT_CPHY_CONFIG;
        public const int RPC_CMD_CPHY_OPTIONS_SAVE = RPCCmds.SAVE_CPHY_CONFIG;
        public const int RPC_CMD_CPHY_OPTIONS_DEL = RPCCmds.DELETE_CPHY_CONFIG;
        public const int RPC_CMD_CPHY_OPTIONS_NEW = RPCCmds.DELETE_ALL_CPHY_CONFIGS;
        public const int RPC_CMD_CPHY_OPTIONS_SORT = RPCCmds.SET_SORT_CPHY_CONFIGS;
        public const int RPC_CMD_CPHY_OPTIONS_USE_TGR_USER_LENGTH = RPCCmds.SET_TGR_PRE_USER_LENGTH;
        public const int RPC_CMD_CPHY_OPTIONS_USE_TGR_END_LENGTH = RPCCmds.SET_TGR_PRE_END_LENGTH;
        public const int RPC_CMD_CPHY_OPTIONS_USE_TGR_POST_LENGTH = RPCCmds.SET_APPLY_TO_NON_TGR_BURSTS;

        // sequence kinds of SET_CPHY_SYMBOL_SEQUENCE
        public const int RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE = RPCDefs.CPHY_SEQ_START_PREAMBLE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE_2 = RPCDefs.CPHY_SEQ_USER_PREAMBLE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_PREAMBLE_3 = RPCDefs.CPHY_SEQ_END_PREAMBLE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_POSTAMBLE = RPCDefs.CPHY_SEQ_POSTAMBLE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_SYNC = RPCDefs.CPHY_SEQ_SYNC;
        public const int RPC_CMD_CPHY_OPTIONS_SET_SYNC_1 = RPCDefs.CPHY_SEQ_SYNC1;
        public const int RPC_CMD_CPHY_OPTIONS_SET_SYNC_2 = RPCDefs.CPHY_SEQ_SYNC2;
        public const int RPC_CMD_CPHY_OPTIONS_SET_SYNC_3 = RPCDefs.CPHY_SEQ_SYNC3;

        // parameter numbers of SET_CPHY_PARAMETER
        public const int RPC_CMD_CPHY_OPTIONS_SET_LPX_IDX = RPCDefs.CPHY_PARAM_HS_PREPARE;
        public const int RPC_CMD_CPHY_OPTIONS_SET_LPSTOUT_IDX = RPCDefs.CPHY_PARAM_HS_EXIT;
        public const int RPC_CMD_CPHY_OPTIONS_SET_LPXC_IDX = RPCDefs.CPHY_PARAM_TA_GO;
        public const int RPC_CMD_CPHY_OPTIONS_SET_LPXM_IDX = RPCDefs.CPHY_PARAM_TA_GET;
        public const int RPC_CMD_CPHY_OPTIONS_SET_LPAC_N1_IDX = RPCDefs.CPHY_PARAM_WAKEUP;

        // RPC macros
        public const int RPC_CMD_RpcMacroStart = RPCCmds.START_MACRO;
        public const int RPC_CMD_RpcMacroDefine = RPCCmds.END_MACRO;
        public const int RPC_CMD_SaveRpcMacroMeasurement = RPCCmds.MEASURE_MACRO;
        public const int RPC_CMD_RenameRpcMacroComponentCmd = RPCCmds.RENAME_MACRO_COMPONENT_COMMAND;
        public const int RPC_CMD_RpcMacroSend = RPCCmds.SEND_MACRO;

        // status and I/O
        public const int RPC_CMD_IsPGConnected = RPCCmds.IS_INST_CONNECTED;
        public const int RPC_CMD_IsPGRunning = RPCCmds.IS_PROGRAM_RUNNING;
        public const int RPC_CMD_GetCtnMask = RPCCmds.GET_LP_CONTENTION;
        public const int RPC_CMD_ResetCtn = RPCCmds.RESET_LP_CONTENTION;
        public const int RPC_CMD_GET_DSI_RESPONSE_WT = RPCCmds.GET_DUT_RESPONSE;
        public const int RPC_CMD_SAVE_DSI_RESPONSE = RPCCmds.SAVE_DUT_RESPONSE;
        public const int RPC_CMD_GP_INPUT = RPCCmds.GET_INST_GP_INPUT_STATE;
        public const int RPC_CMD_WRITE_GP_SWITCHES = RPCCmds.SAVE_INST_GP_INPUT_STATE;
        public const int RPC_CMD_ResetStatusBar = RPCCmds.STATUS_RESET;

        // frame buffers
        public const int RPC_CMD_FrameCaptureCmd = RPCCmds.LOAD_FRAME;
        public const int RPC_CMD_FrameNoCaptureCmd = RPCCmds.DEALLOC_FRAME;

        // options and standard
        public const int RPC_CMD_SET_BOOLEANS = RPCCmds.SET_OPTION;
        public const int RPC_CMD_SET_STANDARD = RPCCmds.SET_VALTAVIK_STANDARD;
        public const int RPC_CMD_SET_BAYER_TYPE = RPCCmds.SET_BAYER_ENCODE_TYPE;

        // program control
        public const int RPC_CMD_ConnectPG = RPCCmds.INST_CONNECT;
        public const int RPC_CMD_DisconnectPG = RPCCmds.INST_DISCONNECT;
        public const int RPC_CMD_ShowMessage = RPCCmds.USER_WAIT;
        public const int RPC_CMD_ABORT = RPCCmds.STOP_PG;
        public const int RPC_CMD_RESTART = RPCCmds.RESTART_PG;
        public const int RPC_CMD_LoadCfgFile = RPCCmds.LOAD_CONFIG;
        public const int RPC_CMD_SaveCfgFile = RPCCmds.SAVE_CONFIG;
        public const int RPC_CMD_AssignButton = RPCCmds.ASSIGN_BUTTON;
        public const int RPC_CMD_ScriptWriteCurrent = RPCCmds.WRITE_CURRENT_STATE;
    }
}
