/*
 * Assigns the integer code for each remote-procedure-call command the program can issue, as public
 * int constants on a class derived from RPCBaseCmds. The class adds no methods and no state. Codes
 * fall into numeric blocks, most starting at or just above a multiple of 128 (256, 384, 512, 640,
 * 768, 896, 1024, 1152, 1280), with smaller sub-blocks at multiples of 32 such as 352, 416 and
 * 928. Several names share one value and so stand for the same command.
 */
using CPhyGenCtlRPC;

namespace CPhyGen
{
	public class RPCCmds : RPCBaseCmds
	{
		/// <summary>
		/// The lowest block runs from 1 to 12. Every code is below 256, so it cannot collide with
		/// the blocks that follow.
		/// </summary>
		public const int	SEND_VALTAVIK_CMD = 1;
		public const int	ADD_VALTAVIK_CMD = 2;
		public const int	COMPUTE_CRC = 3;
		public const int	SEND_IMPAIRED_VALTAVIK_CMD = 4;
		public const int	SEND_NAMED_CMD_FROM_NAME = 5;
		public const int	SEND_NAMED_CMD_FROM_INDEX = 6;
		public const int	DELETE_NAMED_CMD = 7;
		public const int	DELETE_ALL_NAMED_CMDS = 8;
		public const int	SET_SORT_CMDS = 9;
		public const int	GET_NAMED_CMD_COUNT = 10;
		public const int	GET_NAMED_CMD_NAME = 11;
		public const int	SELECT_NAMED_CMD = 12;

		/// <summary>
		/// This block starts at 257, one above 256, and runs to 275. Two pairs of names in it share
		/// a value.
		/// </summary>
		public const int	SET_DT_MODE = 257;
		public const int	SET_LP_FREQ = 258;
		public const int	SET_HS_SYM_RATE = 259;
		public const int	SET_LANE_CNT = 260;
		public const int	SET_FORCE_TEST_PATTERN = 261;
		/// <summary>
		/// Has the same value as SET_FORCE_TEST_PATTERN, so both names send code 261. A switch over
		/// these codes can use only one of them as a case label, because C# rejects duplicate case
		/// values.
		/// </summary>
		public const int	SET_ENABLE_FORCE_TEST_PATTERN = 261;
		public const int	SET_ALL_HS_VOLT_COMMON = 262;
		/// <summary>
		/// This is an alias of SET_ALL_HS_VOLT_COMMON: both are 262, so the voltage setters that
		/// follow start at 263.
		/// </summary>
		public const int	SET_ENABLE_ALL_HS_VOLT_COMMON = 262;

		public const int	SET_HS_LOW_VOLT = 263;
		public const int	SET_HS_HIGH_VOLT = 264;
		public const int	SET_LP_LOW_VOLT = 265;
		public const int	SET_LP_HIGH_VOLT = 266;
		public const int	SET_LANE_DELAY = 267;

		/// <summary>
		/// No constant takes 268, so the codes jump from SET_LANE_DELAY (267) to 269.
		/// </summary>
		public const int	SET_LP_LOW_CONT_THRESH = 269;
		public const int	SET_LP_HIGH_CONT_THRESH = 270;

		public const int	SET_BTA_WAIT_TIME = 271;
		public const int	SET_TRIG_PULSE_WIDTH = 272;
		public const int	SET_LANE_MAP = 273;
		public const int	FORCE_TRIG = 274;
		public const int	SET_SUBLINK_COUNT = 275;

		/// <summary>
		/// This sub-block starts at 352 (256 + 96) and holds only these two edit-configuration
		/// codes.
		/// </summary>
		public const int	START_EDIT_CONFIG = 352;
		public const int	END_EDIT_CONFIG = 353;

		/// <summary>
		/// The timing block runs from 384 (3 × 128) to 415. Values for some of these setters are
		/// listed in RPCDefs under matching names, such as the SUBLINK_, MASTER_ and blank-mode
		/// constants.
		/// </summary>
		public const int	SET_TIMING_SUBLINK_IMAGE_MODE = 384;
		public const int	SET_TIMING_HSYNC = 385;
		public const int	SET_TIMING_HBPORCH = 386;
		public const int	SET_TIMING_HFPORCH = 387;
		public const int	SET_TIMING_HACTIVE = 388;
		public const int	SET_TIMING_VSYNC = 389;
		public const int	SET_TIMING_VBPORCH = 390;
		public const int	SET_TIMING_VFPORCH = 391;
		public const int	SET_TIMING_VACTIVE = 392;      
		public const int	SET_TIMING_LINE_TIME = 393;
		public const int	SET_TIMING_PIX_CLK = 394;
		public const int	SET_TIMING_FRAME_RATE = 395;
		public const int	SET_TIMING_ENABLE_DSI_PULSE_MODE = 396;
		public const int	SET_TIMING_ENABLE_DSI_BURST_MODE = 397;
		public const int	SET_TIMING_ENABLE_CSI_LSLE_MODE = 398;
		public const int	SET_TIMING_ENABLE_CSI_FRAME_NUMBERING = 399;
		public const int	SET_TIMING_ENABLE_CSI_LINE_NUMBERING = 400;
		public const int	SET_TIMING_HSYNC_BLANKING_MODE = 401;
		public const int	SET_TIMING_HBPORCH_BLANKING_MODE = 402;
		public const int	SET_TIMING_HFPORCH_BLANKING_MODE = 403;
		public const int	SET_TIMING_VERTICAL_BLANKING_MODE = 404;
		public const int	SET_TIMING_TOP_FIELD_FIRST = 405;
		/// <summary>
		/// SELECT_TIMING_CONFIG and SET_TIMING_CONFIG are both 406, so they are one code under two
		/// names. The CPHY block repeats this pattern at 519.
		/// </summary>
		public const int	SELECT_TIMING_CONFIG = 406;
		public const int	SET_TIMING_CONFIG = 406;
		public const int	SAVE_TIMING_CONFIG = 407;
		public const int	DELETE_TIMING_CONFIG = 408;
		public const int	DELETE_ALL_TIMING_CONFIGS = 409;
		public const int	SET_SORT_TIMING_CONFIGS = 410;
		public const int	SET_TIMING_HS_SYM_RATE = 411;
		public const int	SET_TIMING_ENABLE_CONTINUOUS_MODE = 412;
		public const int	SET_3D_PARAMETER = 413;
		public const int	SET_TIMING_MASTER = 414;
		public const int	SET_ADVANCE_FRAME_ON_EXTERNAL_EVENT = 415;

		/// <summary>
		/// The DSC block starts at 416 (384 + 32) and runs to 429, continuing directly from the
		/// timing block's last code, 415.
		/// </summary>
		public const int	SELECT_DSC_CONFIG = 416;
		public const int	SAVE_DSC_CONFIG = 417;
		public const int	DELETE_DSC_CONFIG = 418;
		public const int	DELETE_ALL_DSC_CONFIGS = 419;
		public const int	SET_SORT_DSC_CONFIGS = 420;
		public const int	SET_DSC_SLICE_WIDTH = 421;
		public const int	SET_DSC_SLICE_HEIGHT = 422;
		public const int	SET_DSC_ENABLE_422 = 423;
		public const int	SET_DSC_USE_YUV_INPUT = 424;
		public const int	SET_DSC_USE_BLOCK_PREDICTION = 425;
		public const int SET_DSC_ONE_CHUNK_PER_PACKET = 426;
		public const int SET_DSC_CONFIG_FILENAME = 427;
		public const int DSC_COMPRESS_FILE = 428;
		public const int DSC_UNCOMPRESS_FILE = 429;

		/// <summary>
		/// The CPHY block starts at 512 (4 × 128). Its codes are not listed in numeric order below.
		/// </summary>
		public const int	SET_CPHY_SYMBOL_SEQUENCE = 512;
		public const int	SET_CPHY_PARAMETER = 513;
		public const int	SET_CPHY_ALL_LANES_COMMON = 514;
		public const int SET_CPHY_LANE_DEFAULT = 515;


		public const int	SET_TGR_PRE_LENGTH = 516;

		/// <summary>
		/// 524 and 525 are placed beside SET_TGR_PRE_LENGTH (516) rather than in numeric order. The
		/// next code by value after them is SET_APPLY_TO_NON_TGR_BURSTS at 526.
		/// </summary>
		public const int SET_TGR_PRE_USER_LENGTH = 524;
		public const int SET_TGR_PRE_END_LENGTH = 525;

		public const int	SET_TGR_POST_LENGTH = 517;
		public const int SET_ENABLE_LANE_DELAYS = 518;

		public const int	SELECT_CPHY_CONFIG = 519;
		/// <summary>
		/// Both names take 519.
		/// </summary>
		public const int	SET_CPHY_CONFIG = 519;
		public const int	SAVE_CPHY_CONFIG = 520;
		public const int	DELETE_CPHY_CONFIG = 521;
		public const int	DELETE_ALL_CPHY_CONFIGS = 522;
		public const int	SET_SORT_CPHY_CONFIGS = 523;

		public const int SET_APPLY_TO_NON_TGR_BURSTS = 526;

		/// <summary>
		/// The macro block starts at 640 (5 × 128) and covers codes 640 to 644.
		/// </summary>
		public const int	START_MACRO = 640;
		public const int	END_MACRO = 641;
		public const int	MEASURE_MACRO = 642;
		public const int	RENAME_MACRO_COMPONENT_COMMAND = 643;

		public const int	SEND_MACRO = 644;

		/// <summary>
		/// The status and query block starts at 768 (6 × 128) and covers codes 768 to 776.
		/// </summary>
		public const int	IS_INST_CONNECTED = 768;
		public const int	IS_PROGRAM_RUNNING = 769;
		public const int	GET_LP_CONTENTION = 770;
		public const int	RESET_LP_CONTENTION = 771;

		public const int GET_DUT_RESPONSE = 772;
		public const int SAVE_DUT_RESPONSE = 773;

		public const int GET_INST_GP_INPUT_STATE = 774;
		public const int SAVE_INST_GP_INPUT_STATE = 775;

		public const int STATUS_RESET = 776;

		/// <summary>
		/// The frame block starts at 896 (7 × 128). The write-memory setters start a sub-block at
		/// 928 (896 + 32).
		/// </summary>
		public const int LOAD_FRAME = 896;
		public const int DEALLOC_FRAME = 897;
		public const int SET_WM_PARTITION_LENGTH = 928;
		public const int SET_WM_PARTITION_INTERVAL = 929;

		public const int SET_WM_IMAGE_DECODE_FORMAT = 930;
		/// <summary>
		/// This is an alias with the same value, 930, as SET_WM_IMAGE_DECODE_FORMAT.
		/// </summary>
		public const int SET_WM_BMP_DECODE_FORMAT = 930;

		public const int SET_WM_RGB_BIT_ORDER = 931;

		/// <summary>
		/// This block starts at 1024 (8 × 128) and holds the three command-string codes, 1024 to
		/// 1026.
		/// </summary>
		public const int GET_RPC_CMD_STRING_FROM_NAME = 1024;
		public const int GET_RPC_CMD_STRING_FROM_INDEX = 1025;
		public const int EXECUTE_RPC_CMD_STRING = 1026;

		/// <summary>
		/// This block starts at 1152 (9 × 128).
		/// </summary>
		public const int SET_OPTION = 1152;
		/// <summary>
		/// RPCDefs marks STD_DSI and STD_CSI as the values chosen with this command.
		/// </summary>
		public const int SET_VALTAVIK_STANDARD = 1153;
		public const int SET_BAYER_ENCODE_TYPE = 1154;

		/// <summary>
		/// The instrument and program-control block starts at 1280 (10 × 128) and covers codes 1280
		/// to 1288. It is the highest block in the class.
		/// </summary>
		public const int	INST_CONNECT = 1280;
		public const int	INST_DISCONNECT = 1281;
		public const int	USER_WAIT = 1282;
		public const int	STOP_PG = 1283;
		public const int	RESTART_PG = 1284;
		public const int	LOAD_CONFIG = 1285;	
		public const int	SAVE_CONFIG = 1286;
		public const int ASSIGN_BUTTON = 1287;

		public const int WRITE_CURRENT_STATE = 1288;

   	}
}
