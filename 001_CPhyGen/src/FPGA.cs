/*
 * Names the FPGA's register indices, module IDs, bit masks, bit-field positions and memory offsets
 * as integer constants, for use when reading and writing the hardware by name. There is no
 * behaviour: every member is a public const int on the one class. The constants come in three
 * kinds that must not be mixed up: register or module indices; single-bit masks written as (1 <<
 * n) and OR-ed into a register value; and field start positions such as TP_LANE_SEL0 = 7, which a
 * value is shifted by. Several values depend on one another, so changing one can move or overlap
 * others.
 */
using System;

/// <summary>
/// Before editing, check these dependent values. The PG_*_OFF chain builds each offset from the
/// previous one plus that field's width, so inserting or resizing a field moves all later offsets.
/// MIN_PG_BLOCK_REC_LEN 4 records times REC_BYTE_LEN 32 equals MIN_PG_BLOCK_BYTE_LEN 128. An insert
/// block holds at most IBLK_MAX_REC_CNT 2048 times IBLK_REC_LEN 32 = 65536 bytes. INF_LOOP_CNT = 1
/// &lt;&lt; 23 is one above MAX_LOOP_CNT = 8388607, so every real count leaves bit 23 clear.
/// </summary>
public class FPGA
{
    // FPGA top level nodes
    public const int DBG_CNT_INX = 3,
        HOST_CTL_INX = 4;
    public const int HOST_MEMIO_CTL_INX = 19;
    // FPGA memory-mapped registers
    // FPGA registers
    public const int TP_SEL_INX = 20,
        GLOBAL_CTL_INX = 21, DDS_FTW_INX = 22, DDS_CTL_INX = 26, ADDR_INX = 28,
        ADC_CTL_INX = 29, PG_EMB_CTL_BASE_INX = 30;
    public const int SESSION_ID_INX = 47, MEASCLK_CTL_INX = 53, MEASCLK_CNT_INX = 54;
    /// <summary>
    /// The index space splits at 128: every control register named here is below it, and the
    /// constant registers run from MAGIC_INX = 128 up to GND_INX = 255.
    /// </summary>
    public const int TX_RECONFIG_INX = 60, TX_RECONFIG2_INX = 61,
        RX_RECONFIG_INX = 62, RX_RECONFIG2_INX = 63,
        PROCESS_CTL_INX = 65, REPL_CTL_INX = 66, INSERT_BLK_INX = 67, DUT_RESP_INX = 68,
        INSERT_BLK_LEN_INX = 69, LANE_MAP_INX = 70, PROC_CAPT_FIFO_INX = 71,
        CAPT_CTL_INX = 73, WDATA_INX = 74;

    // constant registers
    public const int MAGIC_INX = 128, VERSION_INX = 129,
        ABUS_INX = 130, DBUS_INX = 131, BUS_CTL_INX = 132,
        STATUS_INX = 134, MODULE_STATUS_INX = 135, TP_DATA_INX = 139, RDATA_INX = 140,
        GUTS_STATUS_INX = 148, GLOBAL_STATUS_INX = 149, RX_RECONFIG_STATUS_INX = 150,
        TX_RECONFIG_STATUS_INX = 151, RX_DESERIAL_STATUS_INX = 152, ADC_DATA_INX = 153,
        DUT_RESP_STATUS_INX = 154, PG_EMB_STATUS_BASE_INX = 160,
        MEAS_CLKS_CNT_INX = 179, VARIANT_INX = 189, GND_INX = 255;
    // FPGA module IDs (top-level nodes of FPGA memory map)
    public const int REGFILE_ID = 0, CLKCTL_ID = 1, LPCTN_ID = 2, DDSCTL_ID = 3,
        VOLTCTL_ID = 6, SYMTOSTATE_ID = 10, PGRECPART_ID = 11,
        LPSEGGEN_ID = 12, HSSEGGEN_ID = 13, BLKINSERT_ID = 14, BLKINSERTMEM_ID = 15,
        PG_EMB_BASE_ID = 20, GUTS_ID = 57,
        REGFILE_IN_ID = 58, REGFILE_BUS_ID = 59, REGFILE_FIN_ID = 60, REGFILE_FOUT_ID = 61,
        REGFILE_DATA_ID = 62, MEASCLKS_ID = 89, DUMMY_ID = 126;

    // FPGA constants
    public const int GUI_RESET_BIT = (1 << 0), GUI_HAS_CONTROL_BIT = (1 << 2), STATUS_RESET_BIT = (1 << 3);
    /// <summary>
    /// These continue the same run of single-bit masks: bits 0, 2 and 3 on the line above, bits 4
    /// to 6 here, with bit 1 unnamed.
    /// </summary>
    public const int RESET_CTN = (1 << 4), READ_CTN_STATUS = (1 << 5), DDS_FTW_WRITE = (1 << 6);
    /// <summary>
    /// Unlike the masks around them, these are bit positions: a lane number is placed as lane
    /// &lt;&lt; TP_LANE_SEL0, with bits 7 and 8 before SUBLINK_MASK0 starts at 9, and the sublink
    /// field has bits 9 to 12 before HS_ACT_MASK0 at 13.
    /// </summary>
    public const int TP_LANE_SEL0 = 7, SUBLINK_MASK0 = 9, HS_ACT_MASK0 = 13;
    // DIRECT_BITS
    public const int ENABLE_OUTPUT = (1 << 19);
    /// <summary>
    /// Written in decimal, but each is a single bit following ENABLE_OUTPUT's bit 19: 1048576 = 1
    /// &lt;&lt; 20, 2097152 = 1 &lt;&lt; 21, 134217728 = 1 &lt;&lt; 27, up to 1073741824 = 1
    /// &lt;&lt; 30. Bit 31 (0x80000000) exceeds int.MaxValue, so it needs unchecked to become the
    /// int -2147483648.
    /// </summary>
    public const int GEN_SIM_DATA = 1048576, GEN_SIM_HS_MODE = 2097152,
        HOST_FLUSH = 134217728, READ_EEPROM = 268435456, WRITE_EEPROM = 536870912,
        WRITE_THRESH0_DAC = 1073741824, WRITE_THRESH1_DAC = unchecked((int)0x80000000);

    // STATUS INX constants
    public const int STATUS_TX_PLL_LOCKED = 1, STATUS_RX_PLL_LOCKED = 2,
        STATUS_LPCTN0 = 2,
        STATUS_JUMPERS0 = (1 << 12), STATUS_JUMPERS1 = (1 << 13), STATUS_JUMPERS2 = (1 << 14), STATUS_JUMPERS3 = (1 << 15);

    // PROCESS_CTL_INX register constants
    public const int PC_ACT_LANE0 = (0 << 0),
        PC_FORCE_ALL_LP11 = (1 << 2), PC_FORCE_ALL_INH = (1 << 3),
        PC_WRITE_HOST_RESET_REC = (1 << 4), PC_RESET_PG_FRONT_END = (1 << 5),
        PC_HOST_EVT = (1 << 6), PC_RESET_PROC_STATS = (1 << 7),
        PC_READ_PROC_STATS = (1 << 8),
        PC_WRITE_BTA_RESP_TIMEOUT = (1 << 9), PC_WRITE_EXT_EVT_TIMEOUT = (1 << 10),
        PC_HOST_TRIG = (1 << 11), PC_ENABLE_WAIT_EVENTS = (1 << 12), PC_WRITE_BTA_ACK_TIMEOUT = (1 << 13),
        PC_WRITE_FINE_DLYS = (1 << 14), PC_READ_FINE_DLYS = (1 << 15), PC_WRITE_TRIG_PULSE_CNT = (1 << 16),
        PC_WRITE_TRIG_CMD = (1 << 17), PC_RESET_FIFO_OUT = (1 << 18), PC_BYPASS_SYM_MAPPING = (1 << 19),
        PC_FORCE_OUTPUT_PATTERN = (1 << 20), PC_RESET_WAIT_EVT_STATE = (1 << 21);
    // REPL_CTL_INX register constants
    public const int IBLK_INSERT_ENABLE = (1 << 0), IBLK_INIT_STATE = (1 << 1),
        IBLK_LOOP = (1 << 2), IBLK_WAIT = (1 << 3), IBLK_DISCARD = (1 << 4),
        IBLK_RESET_STATE = (1 << 5), IBLK_READ_STATE = (1 << 6), IBLK_FORCE_INSERT = (1 << 7),
        IBLK_REARM = (1 << 8);
    // LOADER_CTL_INX register constants
    public const int HMC_SET_READ_MODE = (1 << 8), HMC_INIT = (1 << 9),
        TX_REF_CLK_SEL0 = 22;

    // DUT_RESP_INX register constants
    public const int DUT_RESP_FIFO_EMPTY = (1 << 0), DUT_RESP_SM_STATE0 = 1,
        DUT_RESP_FIFO_RDUSED0 = 16;
    // special DUT_RESP_INX constants
    public const int DUT_READ_FIFO = (1 << 0), DUT_ASSERT_FIFO = (1 << 1),
        DUT_CAPTURE_RESET = (1 << 2), DUT_CAPTURE_ENABLE = (1 << 3);


    // STREAM_CAPT_CTL_INX register constants
    public const int STREAM_CAPT_RESET = (1 << 0),
        STREAM_CAPT_FIFO_READ = (1 << 1), STREAM_CAPT_LANE_BIT0 = 2,
        STREAM_CAPT_FIFO_ASSERT = (1 << 6), STREAM_CAPT_ASSERT_TP = (1 << 7);

    // PROC_CAPT_INX register constants
    public const int PROC_CAPT_RESET = (1 << 0), PROC_CAPT_ENABLE = (1 << 1),
        PROC_CAPT_READ = (1 << 2), PROC_CAPT_ASSERT = (1 << 3), PROC_CAPT_SEL0 = 8;

    // TRIG_CMD_INX command constants
    public const int TRIG_CMD_NONE = 0, TRIG_CMD_LOW = 1, TRIG_CMD_HIGH = 2,
        TRIG_CMD_TOGGLE = 3, TRIG_CMD_PULSE = 4, TRIG_CMD_CNT = 5;

    // PG_EMB_ID register offsets
    public const int PG_LPST_OFF = 0x0,
        PG_LPREPL_OFF = 0x60,
        PG_TRIGCMD_OFF = 0xE8,
        PG_TRIGCMDSYM_OFF = PG_TRIGCMD_OFF + 3,
        PG_DISCARD_OFF = PG_TRIGCMDSYM_OFF + 3,
        PG_SERCMD_OFF = PG_DISCARD_OFF + 2,
        PG_RECTYPE_OFF = PG_SERCMD_OFF + 3,
        PG_INSERT_OFF = PG_RECTYPE_OFF + 2,
        PG_SINGLE_SYM_REC_OFF = PG_INSERT_OFF + 1,
        PG_RAW_STATE_OFF = PG_SINGLE_SYM_REC_OFF + 1,
        PG_STCNT_OFF = PG_RAW_STATE_OFF + 1;

    // PG_LPREPL_OFF contents
    public const int MAX_LP_REPL_BITS = 14;

    // PG_RECTYPE_OFF contents
    public const int RECTYPE_LP = 0, RECTYPE_HS = 1, RECTYPE_PACKED_LP = 2;
    // PG_SERCMD_OFF message types
    public const int SERMODE_LP = 0, SERMODE_BTA = 1, SERMODE_HS = 3;
    /// <summary>
    /// These codes go in the PG_SERCMD_OFF field, which the offset chain places at 0xE8 + 3 + 3 + 2
    /// = 240 (0xF0); the values 0 to 6 all fit in three bits.
    /// </summary>
    public const int SERCMD_NONE = 0, SERCMD_BTA = 1, SERCMD_WAITFOR_EVT = 2,
        SERCMD_WAITFOR_HOST = 3, SERCMD_WAIT_BTA = 4, SERCMD_WAIT_AT_END = 5, SERCMD_WAIT_ULPS = 6;
    /// <summary>
    /// Keeps the low three bits, enough for each SERCMD_ value above; for example (x &amp;
    /// SERCMD_MASK) == SERCMD_WAIT_BTA tests for 4.
    /// </summary>
    public const int SERCMD_MASK = 7;

    // PG_INSERT_OFF contents
    public const int IBLK_SAW_INSERT = 1, IBLK_DID_INSERT = 2,
        IBLK_WAITING = 4, IBLK_INSERTING = 8;

    // STAT_WAITING_XXX and STAT_SAW_XXX contents
    public const int STAT_WAITING_BTA_ACK = (1 << 0), STAT_WAITING_BTA_RESP = (1 << 1),
        STAT_WAITING_EVT = (1 << 2), STAT_WAITING_HOST = (1 << 3),
        STAT_WAITING_AT_END = (1 << 4), STAT_WAITING_ULPS = (1 << 5),
        STAT_SAW_BTA_ACK = (1 << 8), STAT_SAW_BTA_RESP = (1 << 9), STAT_SAW_EXT_EVT = (1 << 10),
        STAT_SAW_HOST_EVT = (1 << 11),
        STAT_BTA_ACK_TIMEOUT = (1 << 12), STAT_BTA_RESP_TIMEOUT = (1 << 13),
        STAT_EXT_EVT_TIMEOUT = (1 << 14);


    /// <summary>
    /// Same values as STATUS_TX_PLL_LOCKED (1) and STATUS_RX_PLL_LOCKED (2); the front-end state
    /// bits follow at bits 2 to 4.
    /// </summary>
    public const int TX_PLL_LOCKED = (1 << 0), RX_PLL_LOCKED = (1 << 1),
        PG_FRONT_END_WAIT_START = (1 << 2), PG_FRONT_END_RUNNING = (1 << 3),
        PG_FRONT_END_WAIT_END = (1 << 4);

    /// <summary>
    /// Bit positions, not masks: JUMPERS0 = 12 matches STATUS_JUMPERS0 = 1 &lt;&lt; 12, so the four
    /// jumper bits 12 to 15 read as (status &gt;&gt; JUMPERS0) &amp; 0xF.
    /// </summary>
    public const int GPINPUT0 = 5, GPOUTPUT0 = 7, JUMPERS0 = 12;



    /// <summary>
    /// These loader indices reuse numbers named earlier: LOADER_CTL_INX = 30 equals
    /// PG_EMB_CTL_BASE_INX, DDRIO_STATUS_INX = 160 equals PG_EMB_STATUS_BASE_INX, and LOADER_ID =
    /// 20 equals PG_EMB_BASE_ID, so a raw index alone does not say which name applies.
    /// </summary>
    public const int LOADER_CTL_INX = 30, DDRIO_CTL_INX = 31,
        DDRBW_TEST_INX = 32, DDRBW_CTL_INX = 33,
        DDRBR_TEST_INX = 34, DDRBR_CTL_INX = 35, DDRBR_ADDR_INX = 36, DDRBR_LEN_INX = 37;
    // READ-ONLY REGISTERS
    public const int DDRIO_STATUS_INX = 160, FIFO_ERR_INX = 161, DDRBW_STATUS_INX = 162;

    // FPGA loader module IDs (top-level nodes of FPGA memory map)
    public const int LOADER_ID = 20, LOADER_SEQRAM_ID = 21, DDRMEMCTRL_ID = 22,
        DDRMEMCTRL2_ID = 23, DDRBLKWRITER_ID = 24, DDRBLKREADER_ID = 25, DDRIO_ID = 26,
        PG_EMB_ID = 27;

    // Loader Function Memory Map - 128 registers
    // LOADER_ID registers
    // Loader control register constants
    public const int LDR_GO = (1 << 0), LDR_WRITE_START_ADDR = (1 << 1), LDR_WRITE_HOST_BR_ADDR = (1 << 2),
        LDR_CLEAR_EVENTS = (1 << 3), LDR_SET_EVENTS = (1 << 4), LDR_RESET_BRANCH_MASKS = (1 << 5),
        LDR_READ_BRANCH_MASKS = (1 << 6), LDR_HOST_EXIT = (1 << 7), LDR_WRITE_HOST_EXIT_ADDR = (1 << 8);
    // Loader control register constants
    public const int HOST_DDR_ACCESS = (1 << 0),
        RESET_REFRESH_ERR = (1 << 1), MEM_RESET = (1 << 2), DDRIO_RESET_FIFOS = (1 << 6);
    // DDRBR register constants
    public const int DDRBR_RESET = (1 << 0), DDRBR_PNTEST_EN = (1 << 1),
        DDRBR_READ_EN = (1 << 2), DDRBR_READ_STATUS = (1 << 3);
    // DDRBW register constants
    public const int DDRBW_RESET = (1 << 0), DDRBW_TEST_ENABLE = (1 << 1), DDRBW_FOVF_MASK = (1 << 7),
        DDRBW_IDLE_MASK = (1 << 6), DDRBW_ALMOST_FULL_MASK = (1 << 5), DDRBW_STATE_MASK = 0x07;
    // DDRBR_STATUS register constants
    public const int DDRBR_STATUS_ERR = (1 << 0), DDRBR_STATUS_IDLE = (1 << 1);
    /// <summary>
    /// Read and write bits alternate from bit 0 for the W, REQ and R FIFOs in turn.
    /// </summary>
    public const int DDRIO_WFIFO_READ = (1 << 0), DDRIO_WFIFO_WRITE = (1 << 1),
        DDRIO_REQFIFO_READ = (1 << 2), DDRIO_REQFIFO_WRITE = (1 << 3),
        DDRIO_RFIFO_READ = (1 << 4), DDRIO_RFIFO_WRITE = (1 << 5);
    // Loader DDR instruction list I/O memory constants
    public const int LDI_DDR_ADDR = 0x0, LDI_DDR_LEN = 0x1c,
        LDI_LOOP_CNT0 = 0x38, LDI_LOOP_CNT1 = 0x50, LDI_LOOP_CNT2 = 0x68,
        LDI_BR_CODE = 0x80, LDI_LS = 0x84, LDI_LE = 0x87, LDI_HOST_EXIT = 0x8a,
        LDI_CLR_EVTS = 0x8c, LDI_NOP = 0x8d, LDI_BR_USE_HOST_BR_ADDR = 0x8e,
        LDIW /* instruction word */= 0x90, LDID /* ddr-backed ptr flag */ = 0x1 << 13,
        MAX_LOOP_CNT = (1 << 23) - 1, INF_LOOP_CNT = 1 << 23,
        // Start of Loader instruction I/O word list
        LDI_IOW = 0xa0, LDI_IO_BYTES = 0x14;
    // branch instruction fields
    public const int BR_ADDR_OFF = 0, BR_COND_OFF = 16, BR_IN_LOOP_OFF = 21;
    // BR_CODE constants
    public const int BR_CODE_NOP = 0, BR_CODE_BR0 = 1, BR_CODE_BR1 = 2, BR_CODE_BR2 = 3,
        BR_CODE_BR3 = 4, BR_CODE_CALL = 5, BR_CODE_RET = 6, BR_CODE_RSV = 7;
    /// <summary>
    /// With BR_COND_OFF = 16 and BR_IN_LOOP_OFF = 21, the condition field has bits 16 to 20, room
    /// for values up to 31, so BR_EVT_EXIT_EVENT = 14 fits. Putting address 0x40, event 14 and the
    /// in-loop bit at their offsets gives 0x40 | (14 &lt;&lt; 16) | (1 &lt;&lt; 21) = 0x2E0040.
    /// </summary>
    public const int BR_EVT_GPI0 = 0, BR_EVT_GPI1 = 1, BR_EVT_TRIG_OUT = 2,
        BR_EVT_PG_EVT3 = 3, BR_EVT_PG_EVT4 = 4,
        BR_EVT_PG_EVT5 = 5,
        BR_EVT_EXIT_EVENT = 14;

    // PG record and insert block sizes
    public const int REC_BYTE_LEN = 32, MIN_PG_BLOCK_REC_LEN = 4, MIN_PG_BLOCK_BYTE_LEN = 128,
        IBLK_MAX_REC_CNT = 2048, IBLK_REC_LEN = 32;
}
