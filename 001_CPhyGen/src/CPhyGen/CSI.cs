/*
 * Defines the numeric packet, sync and command codes for CSI and DSI links as two classes of int
 * constants. The classes hold no state and have no methods. Because the members are const, their
 * values are compiled into any code that references them, so changing one means rebuilding that
 * code too.
 */
namespace CPhyGen
{
    // Contains constant definitions for CSI-over-DPHY
    public class CSI
    { 
  
        /// <summary>
        /// The four frame and line start/end codes take the values 0 to 3, below the range that
        /// begins with the null packet code.
        /// </summary>
        public const int FRAME_START = 0;
        public const int FRAME_END = 1;
        public const int LINE_START = 2;
        public const int LINE_END = 3;

        public const int NULL_PKT = 0x10;
        public const int BLANKING_PKT = 0x11;

        // A generic long packet as defined in the VALTAVIK specification
        public const int LONG_PKT = 0x12;
        /// <summary>
        /// Pixel-stream codes are grouped by format family (YUV, RGB, RAW, then user 8-bit), with
        /// gaps between some values, for example none at 0x1B or at 0x25 to 0x27.
        /// </summary>
        public const int PIXEL_STREAM_YUV420_8 = 0x18;
        public const int PIXEL_STREAM_YUV420_10 = 0x19;
        public const int PIXEL_STREAM_YUV420L_8 = 0x1A;
        public const int PIXEL_STREAM_YUV420S_8 = 0x1C;
        public const int PIXEL_STREAM_YUV420S_10 = 0x1D;
        public const int PIXEL_STREAM_YUV422_8 = 0x1E;
        public const int PIXEL_STREAM_YUV422_10 = 0x1F;
        public const int PIXEL_STREAM_RGB444 = 0x20;
        public const int PIXEL_STREAM_RGB555 = 0x21;
        public const int PIXEL_STREAM_RGB565 = 0x22;
        public const int PIXEL_STREAM_RGB666 = 0x23;
        public const int PIXEL_STREAM_RGB888 = 0x24;
        public const int PIXEL_STREAM_RAW6 = 0x28;
        public const int PIXEL_STREAM_RAW7 = 0x29;
        public const int PIXEL_STREAM_RAW8 = 0x2A;
        public const int PIXEL_STREAM_RAW10 = 0x2B;
        public const int PIXEL_STREAM_RAW12 = 0x2C;
        public const int PIXEL_STREAM_RAW14 = 0x2D;
        public const int PIXEL_STREAM_RAW16 = 0x2E;
        public const int PIXEL_STREAM_RAW20 = 0x2F;
        public const int USER_8BIT_TYPE1 = 0x30;
        public const int USER_8BIT_TYPE2 = 0x31;
        public const int USER_8BIT_TYPE3 = 0x32;
        public const int USER_8BIT_TYPE4 = 0x33;
        public const int USER_8BIT_TYPE5 = 0x34;
        public const int USER_8BIT_TYPE6 = 0x35;
        public const int USER_8BIT_TYPE7 = 0x36;
        public const int USER_8BIT_TYPE8 = 0x37;
        /// <summary>
        /// The codes from 0xF3 upward sit above every packet-type code in this class and appear in
        /// DSI with the same names and values; changing one side alone makes the two classes
        /// differ.
        /// </summary>
        public const int CUSTOM_LONG_COMMAND = 0xF3;
        public const int RAW_COMPRESSED_10_8_10 = 0xF4;
        public const int RAW_COMPRESSED_10_7_10 = 0xF5;
        public const int RAW_COMPRESSED_10_6_10 = 0xF6;
        public const int RAW_COMPRESSED_12_8_12 = 0xF7;
        public const int RAW_COMPRESSED_12_7_12 = 0xF8;
        public const int RAW_COMPRESSED_12_6_12 = 0xF9;
        public const int RPC_SCRIPT = 0xFA;
        public const int CUSTOM_COMMAND = 0xFC;
        public const int MACRO = 0xFD;
        public const int NON_PKT_CMD = 0xFE;
        public const int CUSTOM_DCS_COMMAND = 0xFF;
    }

    // Contains constant definitions for DSI-over-DPHY
    public class DSI
    {
        // Sync codes for DSI
        public const int VSYNC_START = 0x01;
        /// <summary>
        /// The four DSI sync codes share the low nibble 1 and differ only in the high nibble, 0x0
        /// to 0x3.
        /// </summary>
        public const int VSYNC_END = 0x11;
        public const int HSYNC_START = 0x21;
        public const int HSYNC_END = 0x31;

        // Packet codes
        public const int EOT_PKT = 0x08;
        public const int DCS_SHORT_WRITE = 0x05;
        public const int DCS_LONG_WRITE = 0x39;
        public const int DCS_READ = 0x06;
        public const int NULL_PKT = 0x09;
        public const int BLANKING_PKT = 0x19;
        public const int GENERIC_SHORT_WRITE = 0x03;
        public const int GENERIC_LONG_WRITE = 0x29;
        public const int GENERIC_READ = 0x04;
        public const int DCS_WRITE_MEMORY_START = 0x2C;
        public const int DCS_WRITE_MEMORY_CONTINUE = 0x3C;
        public const int ACK_AND_ERROR_REPORT = 0x02;
        public const int GENERIC_SHORT_LONG_READ_RESPONSE = 0x10;
        public const int GENERIC_LONG_READ_RESPONSE = 0x1A;
        public const int DCS_SHORT_LONG_READ_RESPONSE = 0x20;
        public const int DCS_LONG_READ_RESPONSE = 0x1C;
        public const int LOOSE_PIXEL_STREAM_20_YCBCR_422 = 0x0C;
        public const int PACKED_PIXEL_STREAM_24_YCBCR_422 = 0x1C;
        public const int PACKED_PIXEL_STREAM_16_YCBCR_422 = 0x2C;
        public const int PACKED_PIXEL_STREAM_101010 = 0x0D;
        public const int PACKED_PIXEL_STREAM_121212 = 0x1D;
        public const int PACKED_PIXEL_STREAM_12_YCBCR_420 = 0x3D;
        public const int PACKED_PIXEL_STREAM_565 = 0x0E;
        public const int PACKED_PIXEL_STREAM_666 = 0x1E;
        public const int LOOSE_PIXEL_STREAM_666 = 0x2E;
        public const int PACKED_PIXEL_STREAM_888 = 0x3E;
        public const int COMPRESSED_PIXEL_STREAM = 0x0B;
        public const int PICTURE_PARAMETER_SET = 0x0A;
        /// <summary>
        /// These match the CSI codes of the same names one for one, from 0xF3 through 0xFF.
        /// </summary>
        public const int CUSTOM_LONG_COMMAND = 0xF3;
        public const int RPC_SCRIPT = 0xFA;
        public const int CUSTOM_COMMAND = 0xFC;
        public const int MACRO = 0xFD;
        public const int NON_PKT_CMD = 0xFE;
        public const int CUSTOM_DCS_COMMAND = 0xFF;
    }

}
