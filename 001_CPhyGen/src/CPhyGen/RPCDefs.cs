/*
 * Collects the numeric values that go with the RPC commands. These are option numbers; value sets
 * for sublink, timing-master, 3D, blanking, CPHY and trigger settings; write-memory format codes;
 * bit flags for CPHY trios; and command codes for DSI, CSI, pattern-generator, auxiliary and DCS
 * commands. All members are public constants except NonPktCmds, a static string array of command
 * names. DSI and CSI codes put a type mask in the high byte and a packet value in the low byte, so
 * the two families never overlap. There are no methods and no instance state, and callers read the
 * values as RPCDefs.NAME.
 */
using System;

namespace CPhyGen
{
	public class RPCDefs
	{
		// WRITE MEMORY packet bit ordering values
		public const int	WM_BIT_ORDER_LEGACY = 0x00;
		public const int	WM_BIT_ORDER_DCS_ANNEX_A = 0x01;

		/// <summary>
		/// The three sublink modes are numbered 0 to 2 with no gaps.
		/// </summary>
		public const int	SUBLINK_CLONE_IMAGE = 0;
		public const int	SUBLINK_UNIQUE_IMAGE = 1;
		public const int	SUBLINK_PARTITION_IMAGE = 2;


		public const int	DT_DEFAULT = 0x00;	// default
		public const int	DT_LP = 0x01;		// LP contents after start of SOT
		public const int	DT_HS = 0x02;		// HS contents after start of SOT

		/// <summary>
		/// Chosen with SET_VALTAVIK_STANDARD.
		/// </summary>
		public const int	STD_DSI = 0x00;
		/// <summary>
		/// Only two standards are defined, 0 and 1; any other standard value has no name here.
		/// </summary>
		public const int	STD_CSI = 0x01;


		// Image Timing Master Types
		public const int	MASTER_LINE_TIME = 0;
		/// <summary>
		/// There are four master types, 0 to 3, one each for line time, pixel clock, frame rate and
		/// HS bit rate.
		/// </summary>
		public const int	MASTER_PIX_CLK = 1;
		public const int	MASTER_FRAME_RATE = 2;
		public const int 	MASTER_HS_BIT_RATE = 3;


		// 3D Parameter Types
		public const int	PARAM_3D_ENABLE = 0;
		/// <summary>
		/// The parameter indexes run 0 to 6, one per 3D parameter.
		/// </summary>
		public const int	PARAM_3D_STREAM_MODE = 1;
		public const int	PARAM_3D_DISPLAY_ORIENTATION = 2;
		public const int	PARAM_3D_LR_ORDER = 3;
		public const int	PARAM_3D_FORMAT = 4;
		public const int	PARAM_3D_VSYNC = 5;
		public const int	PARAM_3D_INTER_FRAME_VACT = 6;
		/// <summary>
		/// This equals one past the last index (6), so it gives the number of 3D parameter types,
		/// 7, and can serve as an array size or loop bound.
		/// </summary>
		public const int	PARAM_3D_COUNT = 7;

		/// <summary>
		/// Each value set that follows is numbered from 0, so the sets overlap. A value such as 1
		/// means something only next to the parameter type it goes with.
		/// </summary>
		public const int	PORTRAIT_MODE = 0;
		public const int	LANDSCAPE_MODE = 1;

		public const int	LEFT_FIRST = 0;
		public const int	RIGHT_FIRST = 1;

		public const int	FORMAT_3D_LINE = 0;
		public const int	FORMAT_3D_FRAME = 1;
		public const int	FORMAT_3D_PIXEL = 2;


		// OPTIONS
		public const int OPT_LOOP_COMMANDS = 1;
		/// <summary>
		/// Option numbers start at 1, not 0.
		/// </summary>
		public const int OPT_WAIT_ON_EXT_EVENT_TO_START = 2;
		public const int OPT_DISABLE_EVENT_TIMEOUT = 3;
		public const int OPT_DISABLE_CMD_TIMEOUT = 3;		// for backwards compatibility
		public const int OPT_ENABLE_CMD_INSERTION = 4;
		public const int	OPT_DISCARD_DURING_INSERTION = 5;
		public const int	OPT_ENABLE_EOT_PKTS = 6;
		/// <summary>
		/// No option takes the number 7; the list jumps from 6 to 8.
		/// </summary>
		public const int OPT_ENCODE_RAW_FORMAT_AS_BAYER = 8;
		public const int OPT_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION = 9;
		public const int OPT_ENABLE_WM_PARTITIONING = 10;
		public const int OPT_ENABLE_VIDEO_MODE_IN_MACROS = 11;
		public const int OPT_SEND_SINGLE_PKT_PER_HS_BURST = 12;
		public const int OPT_ALLOW_IMAGE_RESCALING = 13;
		public const int OPT_WM_QUANTIZE_TO_LINE_LENGTH_MULTIPLE = 14;
		public const int OPT_ENABLE_HOLD_LAST_SYMBOL_TEST_MODE = 15;
		public const int OPT_SEND_PPS_WITH_COMPRESSED_VIDEO = 16;
		/// <summary>
		/// The highest option number defined here is 17.
		/// </summary>
		public const int OPT_ENABLE_DSI_SCRAMBLING = 17;

		// WRITE MEMORY format types
		public const int	FMT_RGB565_16 = 1;
		/// <summary>
		/// Format codes are sparse (1 to 4, 11, 13, 23 to 26, 33), so they cannot be assumed
		/// contiguous when looping or validating a range.
		/// </summary>
		public const int	FMT_RGB666_18 = 2;
		public const int	FMT_RGB666_24 = 3;
		public const int	FMT_RGB888_24 = 4;
		public const int	FMT_YCBCR_420_12 = 11;
		public const int	FMT_YCBCR_422_16 = 13;
		public const int	FMT_RGB101010_30 = 23;
		public const int	FMT_RGB121212_36 = 24;
		public const int	FMT_YCBCR_422_LOOSE_20 = 25;
		public const int	FMT_YCBCR_422_24 = 26;
		public const int	FMT_DSC_COMPRESSED = 33;

		// CPHY trios to enable
		public const int	CTN_TX0A = 0x01;
		/// <summary>
		/// Each trio value is a distinct single bit, so several combine with bitwise OR. For
		/// example, CTN_TX0A | CTN_TX0B | CTN_TX0C = 0x07 covers the three TX0 entries, and OR-ing
		/// all six gives 0x3F.
		/// </summary>
		public const int	CTN_TX0B = 0x02;
		public const int	CTN_TX0C = 0x04;
		public const int	CTN_TX1A = 0x08;
		public const int	CTN_TX1B = 0x10;
		public const int	CTN_TX1C = 0x20;

		// DSI command types
		public const int	DSI_CMD_MASK				= 0x0400;
		// CSI packet types
		public const int	CSI_CMD_MASK				= 0x0500;

		/// <summary>
		/// The CPHY parameter indexes run 0 to 4 with no gaps.
		/// </summary>
		public const int CPHY_PARAM_HS_PREPARE = 0;
		public const int CPHY_PARAM_HS_EXIT    = 1;
		public const int CPHY_PARAM_TA_GO      = 2;
		public const int CPHY_PARAM_TA_GET     = 3;
		public const int CPHY_PARAM_WAKEUP     = 4;

		//	Lane symbol types
		public const int CPHY_SEQ_START_PREAMBLE = 1;
		/// <summary>
		/// The symbol-sequence types run 1 to 8, and none is 0.
		/// </summary>
		public const int CPHY_SEQ_USER_PREAMBLE	 =	2;
		public const int CPHY_SEQ_END_PREAMBLE   =	3;
		public const int CPHY_SEQ_POSTAMBLE      =	4;
		public const int CPHY_SEQ_SYNC           =	5;
		/// <summary>
		/// The sync variants are not numbered by their suffix: SYNC2 is 6, SYNC1 is 7 and SYNC3 is
		/// 8. A suffix therefore cannot be turned into a value by arithmetic.
		/// </summary>
		public const int CPHY_SEQ_SYNC2          =	6;
		public const int CPHY_SEQ_SYNC1          =	7;
		public const int CPHY_SEQ_SYNC3          =	8;

		/// <summary>
		/// The blanking modes are 0 to 2, with 0 as the automatic mode.
		/// </summary>
		public const int	AUTO_BLANK_MODE = 0;
		public const int	LP11_BLANK_MODE = 1;
		public const int	HS_BLANK_MODE = 2;


		//	Trigger pulse types
		public const int	TRIG_CMD_LOW = 1;
		/// <summary>
		/// Trigger types begin at 1, and 0 has no name.
		/// </summary>
		public const int	TRIG_CMD_HIGH = 2;
		public const int	TRIG_CMD_TOGGLE = 3;
		public const int	TRIG_CMD_PULSE = 4;


		//  VALTAVIK DSI Command Types
		public const int	VSYNC_START					= 0x0401;
		public const int	VSYNC_END					= 0x0411;
		public const int	HSYNC_START					= 0x0421;
		public const int	HSYNC_END					= 0x0431;
		public const int	EOT_PKT					= 0x0408;
		public const int	COLOR_MODE_OFF					= 0x0402;
		public const int	COLOR_MODE_ON					= 0x0412;
		public const int	SHUT_DOWN_PERIPHERAL					= 0x0422;
		public const int	TURN_ON_PERIPHERAL					= 0x0432;
		public const int	DCS_READ					= 0x0406;
		public const int	GENERIC_SHORT_WRITE					= 0x0403;
		public const int	GENERIC_READ					= 0x0404;
		public const int	DCS_SHORT_WRITE					= 0x0405;
		public const int	SET_MAX_RETURN_PKT_SIZE					= 0x0437;
		public const int	SCRAMBLING_MODE					= 0x0427;

		public const int	DSI_NULL_PKT				    	= 0x0409;
		public const int	DSI_BLANKING_PKT					= 0x0419;
		public const int	GENERIC_LONG_WRITE					= 0x0429;
		public const int	DCS_LONG_WRITE					= 0x0439;
		/// <summary>
		/// Within each pixel-stream group the low nibble stays fixed and the value steps by 0x10,
		/// as in 0x040E, 0x041E, 0x042E and 0x043E.
		/// </summary>
		public const int	PACKED_PIXEL_STREAM_565					= 0x040E;	// 565, 16bpp
		public const int	PACKED_PIXEL_STREAM_666					= 0x041E;	// 666, 18bpp
		public const int	LOOSE_PIXEL_STREAM_666					= 0x042E;
		public const int	PACKED_PIXEL_STREAM_888					= 0x043E;
		public const int	LOOSE_PIXEL_STREAM_20_YCBCR_422					= 0x040C;
		public const int	PACKED_PIXEL_STREAM_24_YCBCR_422					= 0x041C;
		public const int	PACKED_PIXEL_STREAM_16_YCBCR_422					= 0x042C;
		public const int	PACKED_PIXEL_STREAM_101010					= 0x040D;
		public const int	PACKED_PIXEL_STREAM_121212					= 0x041D;
		public const int	PACKED_PIXEL_STREAM_12_YCBCR_420				= 0x043D;
		public const int	COMPRESSED_PIXEL_STREAM					= 0x040B;
		public const int	COMPRESSION_MODE					= 0x0407;
		public const int	PICTURE_PARAMETER_SET					= 0x040A;
		public const int	EXECUTE_QUEUE					= 0x0416;

		// CSI Packet Types
		public const int	FRAME_START					= 0x0500;
		public const int	FRAME_END					= 0x0501;
		public const int	LINE_START					= 0x0502;
		public const int	LINE_END					= 0x0503;
		/// <summary>
		/// The eight generic short packets take the consecutive low bytes 0x08 to 0x0F.
		/// </summary>
		public const int	GENERIC_SHORT_PKT1					= 0x0508;
		public const int	GENERIC_SHORT_PKT2					= 0x0509;
		public const int	GENERIC_SHORT_PKT3					= 0x050A;
		public const int	GENERIC_SHORT_PKT4					= 0x050B;
		public const int	GENERIC_SHORT_PKT5					= 0x050C;
		public const int	GENERIC_SHORT_PKT6					= 0x050D;
		public const int	GENERIC_SHORT_PKT7					= 0x050E;
		public const int	GENERIC_SHORT_PKT8					= 0x050F;
		public const int	CSI_NULL_PKT					= 0x0510;
		public const int	CSI_BLANKING_PKT					= 0x0511;
		public const int	LONG_PKT					= 0x0512;
		public const int	PIXEL_STREAM_YUV420L_8					= 0x051A;
		public const int	PIXEL_STREAM_YUV422_8					= 0x051E;
		public const int	PIXEL_STREAM_YUV422_10					= 0x051F;
		public const int	PIXEL_STREAM_RGB444					= 0x0520;
		public const int	PIXEL_STREAM_RGB555					= 0x0521;
		public const int	PIXEL_STREAM_RGB565					= 0x0522;
		public const int	PIXEL_STREAM_RGB666					= 0x0523;
		public const int	PIXEL_STREAM_RGB888					= 0x0524;
		public const int	PIXEL_STREAM_RAW6					= 0x0528;
		public const int	PIXEL_STREAM_RAW7					= 0x0529;
		public const int	PIXEL_STREAM_RAW8					= 0x052A;
		public const int	PIXEL_STREAM_RAW10					= 0x052B;
		public const int	PIXEL_STREAM_RAW12					= 0x052C;
		public const int	PIXEL_STREAM_RAW14					= 0x052D;
		public const int	PIXEL_STREAM_RAW16					= 0x052E;
		public const int	PIXEL_STREAM_RAW20					= 0x052F;
		/// <summary>
		/// The eight user types take the consecutive low bytes 0x30 to 0x37.
		/// </summary>
		public const int	USER_8BIT_TYPE1					= 0x0530;
		public const int	USER_8BIT_TYPE2					= 0x0531;
		public const int	USER_8BIT_TYPE3					= 0x0532;
		public const int	USER_8BIT_TYPE4					= 0x0533;
		public const int	USER_8BIT_TYPE5					= 0x0534;
		public const int	USER_8BIT_TYPE6					= 0x0535;
		public const int	USER_8BIT_TYPE7					= 0x0536;
		public const int	USER_8BIT_TYPE8					= 0x0537;

		/// <summary>
		/// The compressed-raw codes take low bytes 0xF4 to 0xF9, well above the other CSI codes.
		/// </summary>
		public const int	RAW_COMPRESSED_10_8_10				= 0x05F4;
		public const int	RAW_COMPRESSED_10_7_10				= 0x05F5;
		public const int	RAW_COMPRESSED_10_6_10				= 0x05F6;
		public const int	RAW_COMPRESSED_12_8_12				= 0x05F7;
		public const int	RAW_COMPRESSED_12_7_12				= 0x05F8;
		public const int	RAW_COMPRESSED_12_6_12				= 0x05F9;

		// Pattern Generator Command Indexes
		public const int	SEND_BTA						= 0x0102;
		public const int	RESET_TRIGGER						= 0x0104;
		public const int	TRIGGER1							= 0x0105;
		public const int	TRIGGER2							= 0x0106;
		public const int	TRIGGER3							= 0x0107;
		public const int	ESCAPE							= 0x0108;
		public const int	LP_DELAY							= 0x0109;
		public const int	ULPS							= 0x010A;
		public const int	PRBS9_SEQ							= 0x010B;
		public const int	PRBS11_SEQ							= 0x010C;
		public const int	PRBS18_SEQ							= 0x010D;
		public const int	WAIT_FOR_BTA					    = 0x010E;
		public const int	WAIT_EXT_EVENT				    	= 0x0110;
		public const int	CMD_INSERTION_POINT				    = 0x0112;
		public const int	ASSERT_TRIG						    = 0x0113;
		public const int	LP_DELAY_TO_POS					    = 0x0114;
		public const int	MARK_ZERO_POS					    = 0x0115;
		public const int	TGR_DATA_SEQ					    = 0x0119;
		public const int	TGR_SYM_SEQ					    	= 0x011A;
		public const int	TGR_STATE_SEQ					    = 0x011B;
		public const int	LP_DELAY_UI						    = 0x011E;
		public const int	LP_DELAY_TO_POS_UI				    = 0x011F;
		public const int	LOOP_START						    = 0x0120;
		public const int	LOOP_END							= 0x0121;

		// Auxiliary Chip Command Indexes
		public const int	GENERIC_SHORT_READ_RESPONSE		    = 0x01F5;
		public const int	GENERIC_LONG_READ_RESPONSE		    = 0x01F6;
		public const int	DCS_SHORT_READ_RESPONSE			    = 0x01F7;
		public const int	DCS_LONG_READ_RESPONSE			    = 0x01F8;
		public const int	ACK_AND_ERROR_REPORT				= 0x01F9;
		public const int	CUSTOM_LONG_COMMAND				    = 0x01FA;
		public const int	FILE_COMMAND						= 0x01FB;
		public const int	CUSTOM_COMMAND					    = 0x01FC;

		/// <summary>
		/// RPC_SCRIPT takes 0x01FD, the value right after CUSTOM_COMMAND.
		/// </summary>
		public const int 	RPC_SCRIPT							= 0x01FD;

		// DCS Command Indexes
		public const int	ENTER_IDLE_MODE					    = 0x0039;
		public const int	ENTER_INVERT_MODE				    = 0x0021;
		public const int	ENTER_NORMAL_MODE				    = 0x0013;
		public const int	ENTER_PARTIAL_MODE				    = 0x0012;
		public const int	ENTER_SLEEP_MODE				    = 0x0010;
		public const int	EXIT_IDLE_MODE					    = 0x0038;
		public const int	EXIT_INVERT_MODE					= 0x0020;
		public const int	EXIT_SLEEP_MODE					    = 0x0011;
		/// <summary>
		/// Zero is a real DCS index here, so 0 cannot act as a "no command" marker wherever these
		/// values are stored.
		/// </summary>
		public const int	NOP								    = 0x0000;
		public const int	SET_DISPLAY_OFF					    = 0x0028;
		public const int	SET_DISPLAY_ON					    = 0x0029;
		public const int	SET_TEAR_OFF						= 0x0034;
		public const int	SOFT_RESET						    = 0x0001;
		public const int	SET_ADDRESS_MODE					= 0x0036;
		public const int	SET_3D_CONTROL					    = 0x003D;
		public const int	SET_GAMMA_CURVE					    = 0x0026;
		public const int	SET_PIXEL_FORMAT					= 0x003A;
		public const int	SET_TEAR_ON						    = 0x0035;
		public const int	SET_VSYNC_TIMING					= 0x0040;
		/// <summary>
		/// The DCS entries are grouped by purpose, not sorted by value, so a value has to be looked
		/// up by name.
		/// </summary>
		public const int	SET_CABC_MIN_BRIGHTNESS			    = 0x005E;
		public const int	SET_DISPLAY_BRIGHTNESS			    = 0x0051;
		public const int	WRITE_CONTROL_DISPLAY				= 0x0053;
		public const int	WRITE_POWER_SAVE					= 0x0055;
		public const int	GET_ADDRESS_MODE					= 0x000B;
		public const int	GET_3D_CONTROL					    = 0x003F;
		public const int	GET_COMPRESSION_MODE				= 0x0003;
		public const int	GET_BLUE_CHANNEL					= 0x0008;
		public const int	GET_DIAGNOSTIC_RESULT				= 0x000F;
		public const int	GET_DISPLAY_MODE					= 0x000D;
		public const int	GET_GREEN_CHANNEL					= 0x0007;
		public const int	GET_PIXEL_FORMAT					= 0x000C;
		public const int	GET_POWER_MODE					    = 0x000A;
		public const int	GET_RED_CHANNEL					    = 0x0006;
		public const int	GET_SCANLINE						= 0x0045;
		public const int	GET_SIGNAL_MODE					    = 0x000E;
		public const int	READ_DDB_CONTINUE					= 0x00A8;
		public const int	READ_DDB_START					    = 0x00A1;
		public const int	READ_MEMORY_CONTINUE				= 0x003E;
		public const int	READ_MEMORY_START					= 0x002E;
		public const int	READ_PPS_CONTINUE					= 0x00A9;
		public const int	READ_PPS_START					    = 0x00A2;
		public const int	GET_CABC_MIN_BRIGHTNESS			    = 0x005F;
		public const int	GET_CONTROL_DISPLAY				    = 0x0054;
		public const int	GET_DISPLAY_BRIGHTNESS			    = 0x0052;
		public const int	GET_ERROR_COUNT_ON_DSI			    = 0x0005;
		public const int	GET_IMAGE_CHECKSUM_CT				= 0x0015;
		public const int	GET_IMAGE_CHECKSUM_RGB			    = 0x0014;
		public const int	GET_POWER_SAVE					    = 0x0056;
		public const int	SET_SCROLL_START					= 0x0037;
		public const int	SET_TEAR_SCANLINE					= 0x0044;
		public const int	SET_COLUMN_ADDRESS				    = 0x002A;
		public const int	SET_PAGE_ADDRESS					= 0x002B;
		public const int	SET_PARTIAL_COLUMNS				    = 0x0031;
		public const int	SET_PARTIAL_ROWS					= 0x0030;
		public const int	SET_SCROLL_AREA					    = 0x0033;
		public const int	WRITE_LUT							= 0x002D;
		public const int	WRITE_MEMORY_CONTINUE			    = 0x003C;
		/// <summary>
		/// WRITE_MEMORY_START (0x2C) and WRITE_MEMORY_CONTINUE (0x3C) differ only in the high
		/// nibble, like the READ_MEMORY pair 0x2E and 0x3E.
		/// </summary>
		public const int	WRITE_MEMORY_START				    = 0x002C;

		// Names of the commands that are not packets
		public static String[] NonPktCmds =  { "SEND_BTA", "RESET_TRIGGER", "TRIGGER1", "TRIGGER2", "TRIGGER3", "ESCAPE", "LP_DELAY", 
										"ULPS", "WAIT_FOR_BTA", "CLOCK_ON", "CLOCK_OFF", "WAIT_EXT_EVENT", "CMD_INSERTION_POINT", "ASSERT_TRIG",
										"LP_DELAY_TO_POS", "MARK_ZERO_POS", "PRBS9_SEQ", "PRBS11_SEQ", "PRBS18_SEQ", "TGR_DATA_SEQ",
										"TGR_BIT_SEQ", "FILE_COMMAND", "SKEW_CALIBRATION", "LP_DELAY_UI", "LP_DELAY_TO_POS_UI", "LOOP_START",
										"LOOP_END", "PG_FILE", "RPC_SCRIPT" };
	}

}
