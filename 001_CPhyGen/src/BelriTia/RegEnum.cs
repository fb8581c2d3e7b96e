/*
 * Gives names to register indices. Most take the value of an FPGA index constant, so they follow
 * any change there; the others are fixed numbers written here.
 */
using System;

namespace BelriTia
{
    /// <summary>
    /// FPGA register indices (word addresses of the register file) used by PELNOFENComm.
    /// </summary>
    public static class RegEnum
    {
        public const int REG_TEST_POINT_SEL = FPGA.TP_SEL_INX;
        public const int REG_MAGIC_WORD = FPGA.MAGIC_INX;
        public const int REG_JTAG_ID = FPGA.VERSION_INX;
        public const int REG_CLK_FREQ_MEAS = FPGA.MEASCLK_CTL_INX;
        public const int REG_ADC_REG_TEST = FPGA.ADC_DATA_INX;
        /// <summary>
        /// Plain numbers, not taken from FPGA.
        /// </summary>
        public const int REG_STREAM_ACTL = 72;
        public const int REG_CLK_SELECT = 75;
        public const int REG_DATAPATH_RESET = 76;

        // DDR block writer and reader
        public const int REG_DDR_TEST_DATA_PAT = FPGA.DDRBW_TEST_INX;
        /// <summary>
        /// Takes FPGA's DDR block writer control index.
        /// </summary>
        public const int REG_FMC_PERIPH_IRQ = FPGA.DDRBW_CTL_INX;
        public const int REG_DDR_TEST_RD_DATA_PAT = FPGA.DDRBR_TEST_INX;
        public const int REG_MEMC_AXI_RD_ADDR = FPGA.DDRBR_ADDR_INX;
        public const int REG_MEMC_AXI_RD_COUNT = FPGA.DDRBR_LEN_INX;
        public const int REG_MEMB_STATUS = FPGA.DDRIO_STATUS_INX;
        public const int REG_MEMC_AXI_STREAM_STATUS = FPGA.FIFO_ERR_INX;
        public const int REG_MEMC_AXI_WRITE_STATUS = FPGA.DDRBW_STATUS_INX;
        /// <summary>
        /// 163 to 167 are plain numbers, so moving FPGA's DDR indices does not move them.
        /// </summary>
        public const int REG_MEMC_AXI_READ_STATUS = 163;
        public const int REG_MEMC_AXI_STATUS = 164;
        public const int REG_DDR_TEST_ERR_COUNT = 165;
        public const int REG_DDR_TEST_ERR_MASK = 166;
        public const int REG_DDR_TEST_CMP_WORD = 167;

        // stream capture (read with ReadFPGAWord)
        public const long REG_STREAM_CAPT_STATUS = 168;
        /// <summary>
        /// Declared long, unlike the int indices above, so using them where an int is needed takes
        /// a cast; words 0 to 5 sit at 169 to 174, right after the status at 168.
        /// </summary>
        public const long REG_STREAM_CAPT_RD_WORD0 = 169;
        public const long REG_STREAM_CAPT_RD_WORD1 = 170;
        public const long REG_STREAM_CAPT_RD_WORD2 = 171;
        public const long REG_STREAM_CAPT_RD_WORD3 = 172;
        public const long REG_STREAM_CAPT_RD_WORD4 = 173;
        public const long REG_STREAM_CAPT_RD_WORD5 = 174;
    }
}
