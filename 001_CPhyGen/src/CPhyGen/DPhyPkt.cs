/*
 * Builds DSI and CSI packet byte streams, either in the legacy layout (a 4-byte header with ECC)
 * or in the new header layout (a header with a CRC, sent twice and framed by 0x55 sync sequences),
 * and also maps video format numbers to and from command codes. BuildPkt reads a command's
 * arguments or payload and dispatches to AddLongPkt, AddShortPkt or AddShortPeripheralPkt. Those
 * call BuildDataID and then AddPktHdr, which appends the payload, the checksum and, for DSI,
 * optional scrambling. BuildPkt then pads HS packets to an even length, applies injected errors
 * and custom header values, and reports the final header fields. The overhead fields are
 * recomputed only when NewPHFmt, LaneCnt or SetCPhyTiming is assigned, so change lanes or timing
 * through those members before building packets. Payload bytes come from the command's buffer,
 * from an ASCII hex file, from a binary file or from the PPS delegate.
 */
using System;
using System.Collections.Generic;

using BelriTia;

namespace CPhyGen
{
    public class DPhyPkt
    {
        /// <summary>
        /// Single cached frame: ReadAndCacheImageFile refills it and GetCachedFrame hands out this
        /// same object.
        /// </summary>
        public FrameData       m_frameData                 = new FrameData();
        /// <summary>
        /// Only m_preSyncPost[0] is consulted; a sync sequence is emitted and counted only where
        /// its symbol count equals 7. Replace this through SetCPhyTiming so the overhead fields are
        /// recomputed.
        /// </summary>
        public CPhyTiming      m_CPhyTiming    = new CPhyTiming("", 106.0, 10000000.0);
        private bool          m_newPHFmt                     = true;
        /// <summary>
        /// Number of lanes; each sync sequence takes 2 bytes per lane, and in the CSI new format
        /// every 2-byte header word is repeated once per lane.
        /// </summary>
        private int       m_laneCnt                       = 1;
        /// <summary>
        /// The initial values describe the legacy layout (4 header bytes, plus 2 checksum bytes for
        /// long packets). The NewPHFmt setter overwrites them, and the bounds checks in AddLongPkt
        /// and AddShortPkt read them.
        /// </summary>
        public int        m_hsPktHdrOvh                   = 4;
        public int        m_hsLongPktOvh                  = 6;
        public int        m_hsShortPktLen                 = 4;
        public int        m_hsLongPktOvhNonFirst          = 6;
        public int        m_hsShortPktLenNonFirst         = 4;
        public int        m_lpPktHdrOvh                   = 4;
        public int        m_lpLongPktOvh                  = 6;
        public int        m_lpShortPktLen                 = 4;
        /// <summary>
        /// Bytes taken by the sync1, sync2 and sync3 sequences: 2 per lane when the matching symbol
        /// count is 7, otherwise 0.
        /// </summary>
        public int        m_sync1SeqOvh                   = 2;
        public int        m_sync2SeqOvh                   = 2;
        public int        m_sync3SeqOvh                   = 2;
        private string    m_baseErr                       = "";
        private string    m_lineLoc                       = "";
        /// <summary>
        /// Used by ReadPayloadFile for PPS commands whose file is not binary; it fills ppsBuf, and
        /// its int result is returned unchanged as the read status.
        /// </summary>
        public delegate     int GenPPSFromFileDelegate(string fn, ref byte[] ppsBuf);
        public GenPPSFromFileDelegate   GenPPSFromFile;

        /// <summary>
        /// Assigning this property, even with its current value, recomputes every overhead field
        /// from the format, the lane count and the sync settings; LaneCnt and SetCPhyTiming depend
        /// on that side effect.
        /// </summary>
        public bool     NewPHFmt
        {
            get
            {
                return m_newPHFmt;
            }
            set
            {
                m_newPHFmt = value;

                // Example: with 2 lanes and a sync1 count of 7, m_sync1SeqOvh = 4; any other count
                // gives 0.
                m_sync1SeqOvh   = m_CPhyTiming.m_preSyncPost[0].m_sync1SymCnt == 7 ? 2 * m_laneCnt : 0;
                m_sync2SeqOvh   = m_CPhyTiming.m_preSyncPost[0].m_sync2SymCnt == 7 ? 2 * m_laneCnt : 0;
                m_sync3SeqOvh   = m_CPhyTiming.m_preSyncPost[0].m_sync3SymCnt == 7 ? 2 * m_laneCnt : 0;

                if (G.m_pgForm.m_isCSI)
                {
                    if (m_newPHFmt)
                    {
                        // The CSI new header is three 2-byte words, each repeated once per lane
                        // and sent twice, so it takes 12 bytes per lane, plus sync2. Example with
                        // 2 lanes and sync2 on: 24 + 4 = 28 header bytes and a long overhead of
                        // 30.
                        m_hsPktHdrOvh           = 12 * m_laneCnt + m_sync2SeqOvh;
                        m_hsShortPktLen         = m_hsPktHdrOvh;
                        m_hsLongPktOvh          = m_hsShortPktLen + 2;
                    }
                    else
                    {
                        // Legacy header: data ID, two parameter bytes and an ECC byte; long
                        // packets add 2 checksum bytes.
                        m_hsPktHdrOvh           = 4;
                        m_hsShortPktLen         = m_hsPktHdrOvh;
                        m_hsLongPktOvh          = m_hsShortPktLen + 2;
                    }
                    // In CSI the non-first and LP figures are copies of the HS ones computed
                    // above.
                    m_hsLongPktOvhNonFirst  = m_hsLongPktOvh;
                    m_hsShortPktLenNonFirst = m_hsShortPktLen;
                    m_lpPktHdrOvh           = m_hsPktHdrOvh;
                    m_lpShortPktLen         = m_hsShortPktLen;
                    m_lpLongPktOvh          = m_hsLongPktOvh;
                }
                else
                {
                    if (m_newPHFmt)
                    {
                        // The DSI new header is a 6-byte header sent twice, independent of the
                        // lane count, plus sync2. Long packets add the 2-byte checksum and sync3,
                        // and non-first packets add the sync1 lead-in. Example with 1 lane and all
                        // counts 7: header 14, long 18, long non-first 20, short non-first 16.
                        m_hsPktHdrOvh           = 12 + m_sync2SeqOvh;
                        m_hsShortPktLen         = m_hsPktHdrOvh;
                        m_hsLongPktOvh          = m_hsShortPktLen + 2 + m_sync3SeqOvh;
                        m_hsLongPktOvhNonFirst  = m_hsLongPktOvh + m_sync1SeqOvh;
                        m_hsShortPktLenNonFirst = m_hsShortPktLen + m_sync1SeqOvh;
                    }
                    else
                    {
                        m_hsPktHdrOvh           = 4;
                        m_hsShortPktLen         = m_hsPktHdrOvh;
                        m_hsLongPktOvh          = m_hsShortPktLen + 2;
                        // The legacy DSI header has no sync1 lead-in; the non-first fields are not
                        // rewritten in this branch.
                        m_sync1SeqOvh           = 0;
                    }
                    // DSI LP packets keep the 4-byte legacy header in both formats, matching the
                    // non-HS branch of AddPktHdr.
                    m_lpPktHdrOvh           = 4;
                    m_lpShortPktLen         = m_lpPktHdrOvh;
                    m_lpLongPktOvh          = m_lpShortPktLen + 2;
                }

            }
        }
        public int    LaneCnt
        {
            get
            {
                return m_laneCnt;
            }
            set
            {
                m_laneCnt = value;
                // Reassigning NewPHFmt to itself reruns the overhead calculation with the new lane
                // count.
                NewPHFmt = m_newPHFmt;
            }
        }

        public void SetCPhyTiming(CPhyTiming timing)
        {
            m_CPhyTiming = timing;
            // Same self-assignment trick: the sync counts of the new timing feed the overhead
            // fields.
            NewPHFmt = NewPHFmt;
        }

        public byte[]  ECCSyndromes =
        {
            0x7, 0xb, 0xd, 0xe, 0x13, 0x15, 0x16, 0x19, 0x1a, 0x1c, 0x23, 0x25,
            0x26, 0x29, 0x2a, 0x2c, 0x31, 0x32, 0x34, 0x38, 0x1f, 0x2f, 0x37, 0x3b,
            0x43, 0x45, 0x46, 0x49, 0x4a, 0x4c, 0x51, 0x52, 0x54, 0x58, 0x61, 0x62,
            0x64, 0x68, 0x70, 0x83, 0x85, 0x86, 0x89, 0x8a, 0x3d, 0x3e, 0x4f, 0x57,
            0x8c, 0x91, 0x92, 0x94, 0x98, 0xa1, 0xa2, 0xa4, 0xa8, 0xb0, 0xc1, 0xc2,
            0xc4, 0xc8, 0xd0, 0xe0
        };

        public DPhyPkt(GenPPSFromFileDelegate genPPSFromFile)
        {
             // The delegate may be null; ReadPayloadFile reports an error only when a non-binary
             // PPS file actually needs it.
             GenPPSFromFile = genPPSFromFile;
        }

        //----------------------------------------------------------------
        // Convert video format to DSI video Command Code
        public  bool   DSIVideoFormatToCmdCode(int format, ref int cmdCode)
        {
            // Inverse of DSIVideoCmdCodeToFormat: each of the ten formats here round-trips, e.g.
            // 13 -> 0x2C -> 13. Any other format sets cmdCode to -1 and returns false.
            switch (format)
            {
                case 1:
                    cmdCode     = 0x0E;
                    break;

                case 2:
                    cmdCode     = 0x1E;
                    break;

                case 3:
                    cmdCode     = 0x2E;
                    break;

                case 4:
                    cmdCode     = 0x3E;
                    break;

                case 23:
                    cmdCode     = 0x0D;
                    break;

                case 24:
                    cmdCode     = 0x1D;
                    break;

                case 25:
                    cmdCode     = 0x0C;
                    break;

                case 13:
                    cmdCode     = 0x2C;
                    break;

                case 26:
                    cmdCode     = 0x1C;
                    break;

                case 33:
                    cmdCode     = 0x0B;
                    break;

                default:
                    cmdCode     = -1;
                    return false;
            }
            return true;
        }

        //----------------------------------------------------------------
        // Test if a command is a video command

        public bool IsVideoCmd(Cmd cmd, int standard)
        {
            // Only the boolean matters here; because rawIsBayer changes just which format number
            // is picked and never whether a code matches, passing false is enough for the test.
            int format = 0;
            return GetVideoFormat(cmd, standard, false, ref format);
        }

        public bool GetVideoFormat(Cmd cmd, int standard, bool rawIsBayer, ref int format)
        {
            // A null command returns false and leaves format unchanged.
            if (cmd == null)
                return false;

            int cmdCode = cmd.cmdDef.cmdCode;

            if (standard == DSIToPG.DSI_STANDARD)		// if DSI
            {
                // Peripheral commands are rejected with format -1 before the code lookup, so their
                // codes are never read as video codes.
                if (CmdDefs.IsPeripheralCmd(cmd))
                {
                    format  = -1;
                    return false;
                }
                return DSIVideoCmdCodeToFormat(cmdCode, ref format);
            }
            else if (standard == DSIToPG.CSI_STANDARD)	// if CSI
                return CSIVideoCmdCodeToFormat(cmdCode, rawIsBayer, ref format);

            // Any standard other than DSI or CSI returns false and leaves format unchanged.
            return false;
        }
        //----------------------------------------------------------------
        // Convert DSI video Command Code to format
        // Used to map a VALTAVIK packet to a video format
        public bool   DSIVideoCmdCodeToFormat(int cmdCode, ref int format)
        {
            // Reverse of DSIVideoFormatToCmdCode; an unknown code sets format to -1 and returns
            // false.
            switch (cmdCode)
            {
                case 0x0E:
                    format  = 1;
                    break;

                case 0x1E:
                    format  = 2;
                    break;

                case 0x2E:
                    format  = 3;
                    break;

                case 0x3E:
                    format  = 4;
                    break;

                case 0x0D:
                    format  = 23;
                    break;

                case 0x1D:
                    format  = 24;
                    break;

                case 0x0C:
                    format  = 25;
                    break;

                case 0x2C:
                    format  = 13;
                    break;

                case 0x1C:
                    format  = 26;
                    break;

                case 0x0B:
                    format  = 33;
                    break;

                default:
                    format  = -1;
                    return false;
            }
            return true;
        }

        // Compressed CSI video command codes and their destination bit counts
        public  bool   IsCSICompressionVideoCmd(int cmdCode, int standard, ref int dstBitCnt)
        {
            // Returns false for any non-CSI standard without touching dstBitCnt. The codes
            // 0xF4-0xF6 and 0xF7-0xF9 give 8, 7 and 6 bits in the same order.
            if (standard != DSIToPG.CSI_STANDARD)
                return false;
            switch (cmdCode)
            {
                case 0xF4:
                    dstBitCnt = 8;
                    break;

                case 0xF5:
                    dstBitCnt = 7;
                    break;

                case 0xF6:
                    dstBitCnt = 6;
                    break;

                case 0xF7:
                    dstBitCnt = 8;
                    break;

                case 0xF8:
                    dstBitCnt = 7;
                    break;

                case 0xF9:
                    dstBitCnt = 6;
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// For 0x28-0x2F, rawIsBayer selects between two format numbers, e.g. 0x2B gives 30 when
        /// true and 20 when false. The compressed codes 0xF4-0xF6 always give 30 and 0xF7-0xF9
        /// always give 31, so CSIVideoFormatToCmdCode(30) yields 0x2B, not an 0xF* code.
        /// </summary>
        public  bool   CSIVideoCmdCodeToFormat(int cmdCode, bool rawIsBayer, ref int format)
        {
            switch (cmdCode)
            {
                case 0x28:
                    format  = rawIsBayer ? 27 : 17;
                    break;

                case 0x29:
                    format  = rawIsBayer ? 28 : 18;
                    break;

                case 0x2A:
                    format  = rawIsBayer ? 29 : 19;
                    break;

                case 0x2B:
                    format  = rawIsBayer ? 30 : 20;
                    break;

                case 0x2C:
                    format  = rawIsBayer ? 31 : 21;
                    break;

                case 0x2D:
                    format  = rawIsBayer ? 32 : 22;
                    break;

                case 0x2E:
                    format  = rawIsBayer ? 35 : 34;
                    break;

                case 0x2F:
                    format  = rawIsBayer ? 37 : 36;
                    break;

                case 0xF4:
                    format  = 30;
                    break;

                case 0xF5:
                    format  = 30;
                    break;

                case 0xF6:
                    format  = 30;
                    break;

                case 0xF7:
                    format  = 31;
                    break;

                case 0xF8:
                    format  = 31;
                    break;

                case 0xF9:
                    format  = 31;
                    break;

                // additional formats

                case 0x20:
                    format  = 5;
                    break;

                case 0x21:
                    format  = 6;
                    break;

                case 0x22:
                    format  = 7;
                    break;

                case 0x23:
                    format  = 8;
                    break;

                case 0x24:
                    format  = 9;
                    break;

                case 0x1a:
                    format  = 10;
                    break;

                case 0x1e:
                    format  = 13;
                    break;

                case 0x1f:
                    format  = 14;
                    break;

                default:
                    format  = -1;
                    return false;
            }
            return true;
        }

        //----------------------------------------------------------------
        // Convert video format to CSI video Command Code
        // Used for generation of a video packet from a format
        public  bool   CSIVideoFormatToCmdCode(int format, ref int cmdCode)
        {
            // Pairs such as 17 and 27 both map to 0x28, so going back needs rawIsBayer to choose
            // the format. Formats 11, 15, 12 and 16 give 0x18, 0x19, 0x1C and 0x1D, which
            // CSIVideoCmdCodeToFormat has no case for.
            switch (format)
            {
                case 17:
                    cmdCode     = 0x28;
                    break;

                case 18:
                    cmdCode     = 0x29;
                    break;

                case 19:
                    cmdCode     = 0x2A;
                    break;

                case 20:
                    cmdCode     = 0x2B;
                    break;

                case 21:
                    cmdCode     = 0x2C;
                    break;

                case 22:
                    cmdCode     = 0x2D;
                    break;

                case 34:
                    cmdCode     = 0x2E;
                    break;

                case 36:
                    cmdCode     = 0x2F;
                    break;

                case 27:
                    cmdCode     = 0x28;
                    break;

                case 28:
                    cmdCode     = 0x29;
                    break;

                case 29:
                    cmdCode     = 0x2A;
                    break;

                case 30:
                    cmdCode     = 0x2B;
                    break;

                case 31:
                    cmdCode     = 0x2C;
                    break;

                case 32:
                    cmdCode     = 0x2D;
                    break;

                case 35:
                    cmdCode     = 0x2E;
                    break;

                case 37:
                    cmdCode     = 0x2F;
                    break;

                case 5:
                    cmdCode     = 0x20;
                    break;

                case 6:
                    cmdCode     = 0x21;
                    break;

                case 7:
                    cmdCode     = 0x22;
                    break;

                case 8:
                    cmdCode     = 0x23;
                    break;

                case 9:
                    cmdCode     = 0x24;
                    break;

                case 11:
                    cmdCode     = 0x18;
                    break;

                case 15:
                    cmdCode     = 0x19;
                    break;

                case 10:
                    cmdCode     = 0x1A;
                    break;

                case 12:
                    cmdCode     = 0x1C;
                    break;

                case 16:
                    cmdCode     = 0x1D;
                    break;

                case 13:
                    cmdCode     = 0x1E;
                    break;

                case 14:
                    cmdCode     = 0x1F;
                    break;

                default:
                    cmdCode     = -1;
                    return false;
            }

            return true;
        }

        //----------------------------------------------------------------
        // Compute a packet header CRC. This CRC protects the packet header.
        public static int     ComputeDSIPHCRC(byte[] data, int payloadStart)
        {
            // A null buffer yields 0 instead of a CRC.
            if (data == null)
                return 0;

            // Bit-serial 12-bit CRC, LSB first, with the register preset to 0xFFF. Each bit XORs
            // the register's low bit with the data bit, shifts right, and folds the feedback into
            // bits 11, 7, 6, 5, 4 and 3. The four bytes from payloadStart are fed first.
            int     reg = 0xFFF;
            int     fb;
            byte    D;
            for (int i = 0; i < 4; i++)
            {
                D = data[payloadStart + i];
                for (int j = 0; j < 8; j++)
                {
                    fb  = (reg & 0x1) ^ (D & 0x1);
                    reg = (reg >> 1) ^ (fb << 11 | fb << 7 | fb << 6 | fb << 5 | fb << 4 | fb << 3);
                    D   = (byte)(D >> 1);
                }
            }
            // Next, the high nibble of data[5] is fed, indexed from the array start rather than
            // from payloadStart; AddPktHdr calls this with 0 and keeps its CRC slot in bytes 4 and
            // the low nibble of 5, so those bits are not inputs.
            D = (byte)((data[5] >> 4) & 0xF);
            for (int i = 0; i < 4; i++)
            {
                fb  = (reg & 0x1) ^ (D & 0x1);
                reg = (reg >> 1) ^ (fb << 11 | fb << 7 | fb << 6 | fb << 5 | fb << 4 | fb << 3);
                D   = (byte)(D >> 1);
            }
            return reg;
        }

        //----------------------------------------------------------------
        // Build a Data Identifier from a VC and a Command Code

        public int BuildDataID(int VC, int standard, int pktType, int hdrArgsLen)
        {
            // VC goes in bits 7:6. For DSI types 3, 4 and 5 the argument count occupies bits 5:4
            // and the type bits 3:0; otherwise the type fills bits 5:0. The byte cast keeps
            // success values in 0-255, so a negative result is the error path.
            int         dataID;

            if (standard == DSIToPG.DSI_STANDARD)
                if (pktType == 5 || pktType == 3 || pktType == 4)
                {
                    // hi order bits of command store the argument count
                    if (pktType == 5)
                    {
                        // Only type 5 stores count minus one. Example: VC 1, type 5, 2 args ->
                        // count 1 -> 0x40 | 0x10 | 0x05 = 0x55. A count of 0 or of 3 or more is
                        // rejected.
                        hdrArgsLen--;       // 00 corresponds to 1 arg
                        if (hdrArgsLen != 0 && hdrArgsLen != 1)
                            return (ERR.RErr(-1, "Error: invalid argument count for DCS Short Write packet (" + hdrArgsLen.ToString() + ")"));
                    }
                    // Types 3 and 4 store hdrArgsLen & 3 unadjusted, and long packets reach here
                    // with hdrArgsLen 0.
                    dataID    = (byte)((VC & 0x3) << 6  |  (hdrArgsLen & 0x3) << 4  |  pktType & 0xF);
                }
                else
                    dataID    = (byte)((VC & 0x3) << 6  |  pktType & 0x3F);
            else
            {
                dataID        = (byte)((VC & 0x3) << 6  |  pktType & 0x3F);
            }
            return dataID;
        }
        // Add a long packet to pkt and return the position after the added packet
        //
        // standard: DSI or CSI
        // pktType: CPhy DSI packet type
        // payloadLen: bytes in payload
        // scramble: TRUE for payload scrambling
        public int  AddLongPkt(int VC, int standard, int pktType, int payloadLen, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            // A negative data ID from BuildDataID is returned as the error; otherwise the packet
            // carries payloadLen zero bytes.
            int    dataID;

            dataID      = BuildDataID(VC, standard, pktType, 0);
            if (dataID < 0)
                return dataID;
                
            return AddLongPkt(dataID, payloadLen, isHSPkt, scramble, pkt, pktSSS, pktStart);
        }

        // Add a long packet to pkt and return the position after the added packet
        //
        // dataID: Data ID
        // payloadLen: bytes in payload
        // scramble: TRUE for payload scrambling
        public int  AddLongPkt(int dataID, int payloadLen, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart )
        {
            // A null payload makes the full overload write zero bytes instead of copying.
            return AddLongPkt(dataID, (byte[])null, 0, payloadLen, isHSPkt, scramble, pkt, pktSSS, pktStart);
        }

        // Add a long packet to pkt and return the position after the added packet
        //
        // standard: DSI or CSI
        // pktType: CPhy DSI packet type
        // payload: points to payload buffer
        // payloadStart: first byte to send
        // payloadLen: bytes in payload
        // scramble: TRUE for payload scrambling
        public int  AddLongPkt(int VC, int standard, int pktType, byte[] payload, int payloadStart, int payloadLen, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            // Same data ID build as the zero-payload overload, but real payload bytes are copied.
            int    dataID;

            dataID      = BuildDataID(VC, standard, pktType, 0);
            if (dataID < 0)
                return dataID;

            return AddLongPkt(dataID, payload, payloadStart, payloadLen, isHSPkt, scramble, pkt, pktSSS, pktStart );
        }

        // Add a long packet to pkt and return the position after the added packet
        //
        // dataID: Data ID
        // payload: points to payload buffer
        // payloadStart: first byte to send
        // payloadLen: bytes in payload
        // scramble: TRUE for payload scrambling
        public int  AddLongPkt(int dataID, byte[] payload, int payloadStart, int payloadLen, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart)
        {	
            int    pInx;
            // The bounds check uses the non-first HS overhead, which includes sync1 in the DSI new
            // format, even for the first packet.
            int    hdrLen = isHSPkt ? m_hsLongPktOvhNonFirst : m_lpLongPktOvh;

            // Both the output space and the source range are checked before any byte is written,
            // so a failure leaves pkt untouched.
            if (pkt.Length < pktStart + hdrLen + payloadLen)
                return ERR.RErr(-103, "");

            if (payload != null  && payload.Length < payloadStart + payloadLen)
                return ERR.RErr(-103, "");

            // The word count travels as two header bytes (low, then high), so it must fit in 16
            // bits.
            if (payloadLen > 0xFFFF)
            {
                ERR.m_errorMsg  = string.Format("Error: long packet payload (0x{0}) is too large. Must be less than 0xffff.", payloadLen.ToString("X"));
                ERR.m_errorCode = -145;
                return ERR.m_errorCode;
            }

            // Example: payloadLen 0x1234 gives param1 0x34 and param2 0x12. start marks the first
            // payload byte, so scrambling below covers the payload and checksum but not the
            // header.
            pInx        = AddPktHdr(0, dataID, payloadLen & 0xFF, payloadLen >> 8, isHSPkt, true, pkt, pktSSS, pktStart);
            int start   = pInx;

            // Copies payload[payloadStart .. payloadStart+payloadLen) or writes zeros; pInx ends
            // right after the payload.
            if (payload != null)
            {
                for (int i = payloadStart; i < payloadStart + payloadLen; i++)
                    pkt[pInx++]     = payload[i];
            }
            else
            {
                for (int i = 0; i < payloadLen; i++)
                    pkt[pInx++]     = 0;
            }

            // The checksum is computed over the source payload buffer. When payload is null, it
            // depends on how VALTAVIKSupport.ComputeCRC handles null.
            int CRC = VALTAVIKSupport.ComputeCRC(payload, payloadStart, payloadLen);
            // The 16-bit checksum is stored low byte first, directly after the payload.
            pkt[pInx++] = (byte)(CRC & 0xFF);
            pkt[pInx++] = (byte)((CRC >> 8) & 0xFF);

            // Scrambling happens only when both the argument and the DSI flag on G.m_pgForm are
            // set; it runs after the checksum is written, so the checksum is scrambled too.
            if (scramble && G.m_pgForm.m_isDSI)
                VALTAVIKSupport.ScramblePkt(ref pkt, start, pInx);

            return pInx;
        }

        /// <summary>
        /// Copies dataLen raw bytes with no header or checksum and returns the next free index, or
        /// -103 directly (not through ERR) when pkt is too short.
        /// </summary>
        public  int     AddData(byte[] data, int dataStart, int dataLen, byte[] pkt, int pktStart)
        {
            int     pInx    = pktStart;

            if (pkt.Length < pktStart + dataLen)
                return -103;

            for (int i = dataStart; i < dataStart + dataLen; i++)
                pkt[pInx++] = data[i];

            return pInx;
        }

        // Add a short DSI peripheral packet to pkt and return the position after the added packet
        //
        // VC: video packet VC
        // pktType: DCS packet type
        // hdrArgs: argument array
        // hdrArgsLen: argument byte count
        // standard: DSI or CSI
        public  int     AddShortPeripheralPkt(int VC, int standard, int pktType, byte[] hdrArgs, int hdrArgsLen, bool isHSPkt, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            // For DSI, type 16 becomes 17 for 0-1 arguments, 18 for exactly 2, and 26 for more;
            // type 32 likewise becomes 33, 34 or 28. Example: type 16 with 2 arguments -> 18.
            int     dataID;

            if (standard == DSIToPG.DSI_STANDARD)
            {
                if (pktType == 16)
                    if (hdrArgsLen <= 2)
                        pktType = hdrArgsLen == 2 ? pktType + 2 : pktType + 1;
                    else
                        pktType = 26;
                if (pktType == 32)
                    if (hdrArgsLen <= 2)
                        pktType = hdrArgsLen == 2 ? pktType + 2 : pktType + 1;
                    else
                        pktType = 28;
            }

            dataID      = BuildDataID(VC, standard, pktType, hdrArgsLen);
            if (dataID < 0)
                return dataID;

            // When hdrArgsLen exceeds 2, the raw AddShortPkt overload sends the arguments as a
            // long packet payload.
            return AddShortPkt(dataID, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
        }

        // Add a general short peripheral packet to pkt and return the position after the added packet
        //
        // VC: video packet VC
        // pktType: DCS packet type
        // hdrArgs: argument array
        // hdrArgsLen: argument byte count
        // standard: DSI or CSI
        public  int     AddShortPkt(int VC, int standard, int pktType, byte[] hdrArgs, int hdrArgsLen, bool isHSPkt, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            int     dataID;

            // Alternate long packet header
            if (standard == DSIToPG.DSI_STANDARD)
            {
                // A DSI type 3 with more than 2 argument bytes switches to type 0x29, so
                // BuildDataID uses the plain 6-bit layout for the long packet.
                if (pktType == 3  &&  hdrArgsLen > 2)
                    pktType = 0x29;		// Gen Long Write, send as long packet
            }

            dataID      = BuildDataID(VC, standard, pktType, hdrArgsLen);
            if (dataID < 0)
                return dataID;

            return AddShortPkt(dataID, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
        }

        // Add a short DSI peripheral packet to pkt and return the position after the added packet
        //
        // dataID: raw data ID
        // hdrArgs: argument array
        // hdrArgsLen: argument byte count
        public int  AddShortPkt(int dataID, byte[] hdrArgs, int hdrArgsLen, bool isHSPkt, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            int     param1, param2;
            // The HS length check uses the non-first short length, which for DSI includes the
            // sync1 lead-in.
            int     hdrLen = isHSPkt ? m_hsShortPktLenNonFirst : m_lpShortPktLen;

            // Alternate long packet header
            if (hdrArgsLen > 2)
                return AddLongPkt(dataID, hdrArgs, 0, hdrArgsLen, isHSPkt, false, pkt, pktSSS, pktStart);

            if (pkt.Length < pktStart + hdrLen)
                return -103;

            // Missing parameters are sent as 0, e.g. one argument gives param1 = hdrArgs[0] and
            // param2 = 0.
            param1      = hdrArgsLen < 1 ? 0 : hdrArgs[0];
            param2      = hdrArgsLen < 2 ? 0 : hdrArgs[1];

            return AddPktHdr(0, dataID, param1, param2, isHSPkt, false, pkt, pktSSS, pktStart);	
        }

        // Parse a byte parameter string, i.e. "1A 0 20 0x3F", writing to parms array starting at pInx.
        // pInx is advanced as bytes are added to param. The parms array is enlarged as needed.
        public  int ParseParms(string s, int startInx, ref byte[] parms, ref int pInx)
        {
            // Tokens are separated by spaces, commas or tabs, and each must parse to 0-255. Bytes
            // go to parms[startInx + pInx], and pInx advances by one per token.
            int         val = 0;
            string[]    tokens;
            char[]      sepChars    = { ' ', ',', '\x9' };

            if (s == null)
            {
                // A null string resets pInx to 0 instead of leaving it as it was, which discards
                // any count the caller had.
                pInx    = 0;
                return 0;
            }

            tokens      = s.Split(sepChars,StringSplitOptions.RemoveEmptyEntries);

            // Ensure there is enough space in the parameters array
            if (startInx + pInx + tokens.Length > parms.Length)
                Array.Resize<byte>(ref parms, startInx + pInx + tokens.Length);

            // Read the payload values and store in the packet
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!Util.ParseIntRadix(tokens[i], 0, ref val))
                {
                    ERR.m_errorMsg  = string.Format("Error: can't parse parameter {0} ({1})", i+1, s);
                    ERR.m_errorCode = -1;
                    return ERR.m_errorCode;
                }
                // On an error, the bytes parsed before the bad token are already stored and
                // counted in pInx; the caller is expected to stop on a negative return.
                if (val < 0 || val > 255)
                {
                    ERR.m_errorMsg  = string.Format("Error: parameter {0} is out-of-range ({1})", i+1, tokens[i]);
                    ERR.m_errorCode = -1;
                    return ERR.m_errorCode;
                }
                parms[startInx + pInx++]     = (byte)val;
            }
            return 0;
        }

        /// <summary>
        /// The error text is baseErr, then a line naming the token, then lineLoc; only values above
        /// 255 are rejected after parsing.
        /// </summary>
        public  int ParseHexByteToken(string token, string baseErr, string lineLoc, ref byte dataByte)
        {
            int     val = 0;

            if (!Util.ParseHexInt(token, ref val))
            {
                ERR.m_errorMsg  = baseErr + String.Format("\nInvalid hex value: {0}\n", token) + lineLoc;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            if (val > 255)
            {
                ERR.m_errorMsg  = baseErr + String.Format("\nHex value too large: {0}\n", token) + lineLoc;
                ERR.m_errorCode = -1;
                return ERR.m_errorCode;
            }
            dataByte                = (byte)val;
            return 0;
        }

        // Read data from an ASCII hex file fileName, returning the positional contents.
        // The data array is enlarged as needed.
        //
        // The hex file has a header line "#ASCII" (or "# ASCII"). Lines starting
        // with "//" are skipped.
        // 
        // Returns 0 on success, or -error on failure. hdrValid is true if the file contained
        // an ASCII hex header.
        public  int ReadHexFile(string hexFn, ref bool hdrValid, ref byte[] data, int startOff)
        {
            // When the file fails FileIO.IsASCIIFile, this returns 0 with hdrValid false and data
            // untouched, and ReadPayloadFile then reads it as binary.
            int             dInx = 0;
            string[]        lines, tokens = null;
            string          baseErr, lineLoc;

            hdrValid    = false;
            
            if (!FileIO.IsASCIIFile(hexFn))
                return 0;

            if ((lines = FileIO.SplitFileByLine(hexFn)) == null)
                return -1;
            
            for (int lineInx = 0; lineInx < lines.Length; lineInx++)
            {
                baseErr     = String.Format("Error parsing file {0} at line {1}:", hexFn, (lineInx+1).ToString());
                lineLoc     = String.Format("\"{0}\"", lines[lineInx]);

                // The true flag splits '#' into its own token, so both "#ASCII" and "# ASCII" are
                // recognised below.
                tokens      = FileIO.SplitLineIntoTokens(lines[lineInx], true);     // split out '#', i.e. #ASCII -> #, ASCII
                if (tokens.Length == 0)
                    continue;

                if (tokens[0].StartsWith("//"))
                    continue;

                // Before the header is found, lines beginning with '#' are examined as header
                // candidates and all other non-comment lines are ignored. After it is found, later
                // '#' lines are parsed as hex tokens.
                if (tokens[0].StartsWith("#")  &&  !hdrValid)
                {
                    if (tokens[0] == "#ASCII")
                        hdrValid    = true;
                    else if (tokens.Length > 1  &&  tokens[0] == "#"  &&  tokens[1] == "ASCII")
                        hdrValid    = true;
                    if (hdrValid)
                    {
                        // Finding the header discards any earlier contents of data, starting a
                        // fresh 10000-byte buffer with writing at startOff, which leaves the first
                        // startOff bytes zero for the caller.
                        dInx        = startOff;
                        data        = new byte[10000];
                        continue;       // skip header lines
                    }
                    continue;
                }

                if (hdrValid)
                {
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        // Capacity doubles when full, e.g. 10000 -> 20000 bytes.
                        if (dInx == data.Length)
                            Array.Resize<byte>(ref data, 2 * data.Length);

                        // dInx advances inside the ref argument even when the parse fails; the
                        // error return makes that irrelevant.
                        if (ParseHexByteToken(tokens[i], baseErr, lineLoc, ref data[dInx++]) < 0)
                            return ERR.m_errorCode;
                    }
                }

            } // for each line

            // Trims data to the bytes written; when no header was found, dInx is 0 and data
            // becomes an empty array.
            Array.Resize<byte>(ref data, dInx);
            return 0;
        }
        public FrameData GetCachedFrame()
        {
            // Returns the cached object itself, so later calls to ReadAndCacheImageFile change
            // what the caller holds.
            return m_frameData;
        }

        public int ReadAndCacheImageFile(string fileName, int recodeFormat)
        {
            DateTime            mtime;

            // Only BMP or JPG files with a non-negative recodeFormat are cached; everything else
            // returns 0 without any work.
            if (recodeFormat >= 0 && FrameConvert.IsBMPOrJPG(fileName))
            {
                if (FileIO.FileModifiedDate(fileName, out mtime) < 0)
                    return -105;

                // Reloads when the format or file name differs or the file is newer than the
                // cached copy.
                if (m_frameData.videoFormat != recodeFormat || m_frameData.srcFileName != fileName || mtime > m_frameData.lastModifiedTime)
                {
                    m_frameData.videoFormat    = recodeFormat;
                    // srcFileName is updated only after a successful read, so a failed read leaves
                    // the cache marked stale and retries on the next call; the method still
                    // returns 0.
                    if (FrameConvert.ReadBMPOrJPG(m_frameData, fileName) >= 0)
                        m_frameData.srcFileName = fileName;
                }
            }
            return 0;
        }

        // This function reads the payload of cmd, from its payload buffer or its file.
        // When the command carries a DCS command, byte 0 of the returned payload holds
        // the DCS command and the payload follows it.
        public  int     ReadPayloadFile(Cmd cmd, ArgList argList, int standard, ref byte[] payloadBuf)
        {
            // For a DSI command with code 0x39, the DCS command byte must lead the payload, so one
            // extra slot (embDCSCmdCnt) is reserved at index 0.
            int     len, res, DCSCmd    = 0;
            int     embDCSCmdCnt;

            payloadBuf  = new byte[1];

            try
            {
                if (standard == DSIToPG.DSI_STANDARD && cmd.cmdDef.cmdCode == 0x39)
                    DCSCmd  = cmd.dcsCmdDef.DCSCmd;

                embDCSCmdCnt    = DCSCmd != 0 ? 1 : 0;

                if (cmd.payload != null)
                {
                    // With no segment and no DCS byte, payloadBuf refers to cmd.payload itself, so
                    // writes through it reach the command.
                    if (cmd.payloadSegLen <= 0 && DCSCmd == 0)
                    {
                        payloadBuf = cmd.payload;
                    }
                    else
                    {
                        // Example: segOff 4, segLen 10 and a DCS byte give an 11-byte buffer with
                        // payload[4..13] copied to indices 1..10. Without a segment, the whole
                        // payload is copied.
                        int     segOff  = cmd.payloadSegLen > 0 ? cmd.payloadSegOff : 0;
                        int     segLen  = cmd.payloadSegLen > 0 ? cmd.payloadSegLen : cmd.payload.Length;
                        if (segOff + segLen > cmd.payload.Length)
                            return ERR.RErr(-1, "Payload buffer index out-of-bounds for Cmd: " + cmd.name);

                        payloadBuf  = new byte[segLen + embDCSCmdCnt];
                        Array.Copy(cmd.payload, segOff, payloadBuf, embDCSCmdCnt, segLen);
                    }
                }
                else
                {
                    // For PPS (code 10), a non-binary file, or "RAMP" when no file name is set, is
                    // handed to the delegate, and its result returns at once without a DCS byte.
                    if (cmd.cmdDef.cmdCode == 10)     // PPS
                    {
                        string      localResultsFn  = cmd.fileName != null ? cmd.fileName : "RAMP";
                        FrameFileInfo    fileInfo        = new FrameFileInfo();
                        fileInfo.ParseFileType(localResultsFn, false, false);
                        if (!fileInfo.m_isBinary)
                        {
                            if (GenPPSFromFile == null)
                                return ERR.RErr(-1, "ReadPayloadFile: can't generate PPS from file (null delegate)");
                            return GenPPSFromFile(localResultsFn, ref payloadBuf);
                        }
                    }

                    // Read payload file, as ASCII hex or binary. When DCSCmd is non-zero,
                    // one leading byte is reserved for it.
                    bool    asciiHdrValid = false;
                    // A failed ASCII read is reported only when the header was recognised;
                    // otherwise control falls through to the binary read.
                    if (ReadHexFile(cmd.fileName, ref asciiHdrValid, ref payloadBuf, embDCSCmdCnt) < 0)
                        if (asciiHdrValid)
                            return ERR.RErr(ERR.m_errorCode, "ReadPayloadFile: error reading ASCII file for Cmd " + cmd.fileName + "\n" + ERR.m_errorMsg);
    
                    if (!asciiHdrValid)
                    {
                        // Read from a binary file
                        if ((len = FileIO.FileLen(cmd.fileName)) <= 0)
                            return ERR.RErr(-104, "Error: nonexistent or zero-length file " + cmd.fileName);

                        // The limit includes the reserved DCS byte, so a 65535-byte file with a
                        // DCS command is rejected.
                        if (len + embDCSCmdCnt >= 65536)
                            return ERR.RErr(-1, "Payload length to long for Cmd: " + cmd.name  + " (" + len.ToString() + " bytes)");

                        payloadBuf  = new byte[len + embDCSCmdCnt];
                        if ((res = FileIO.FileReadBytes(cmd.fileName, 0, payloadBuf, embDCSCmdCnt, len)) < 0)
                            return ERR.RErr(res, string.Format("Error: can't read file {0}", cmd.fileName));
                    }
                }
                
                // Fills the slot reserved at index 0 by every path that reaches this point.
                if (DCSCmd != 0)
                    payloadBuf[0]   = (byte)DCSCmd;
            }
            catch
            {
                // Any exception, such as a null cmdDef or dcsCmdDef, becomes an error result
                // instead of propagating.
                return ERR.RErr(-1, "ReadPayloadFile: error getting payload (" + cmd.fileName + ")");
            }
            return 0;
        }

        // Build a packet (either HS or LP) into a newly allocated packet buffer.
        public int BuildPkt(Cmd cmd, ArgList argList, int standard, bool isHSPkt, bool scramble, out byte[] pkt, out List<int> pktSSS, ref int dataID, ref int wordCount, ref int PHCRCOrECC, ref int checkSum)
        {
            int    pktBufCnt  = 0;

            pktSSS  = new List<int>();

            // Payload commands are sized by their buffer or file length; others by the
            // WordCount[15:0] argument. Each gets 2000 extra bytes for header, sync sequences,
            // checksum and filler.
            if (cmd.cmdDef.enableFn)
            {
                if (cmd.payload != null)
                    pktBufCnt   = cmd.payload.Length;
                else
                    pktBufCnt   = FileIO.FileLen(cmd.fileName);

                pkt = new byte[2000 + pktBufCnt];
            }
            else
           {
                int     wordCount2  = argList.ParseIntRadixArg("WordCount[15:0]", 0);
                pkt = new byte[wordCount2 + 2000];
            }

            return BuildPkt(cmd, argList, standard, isHSPkt, scramble, pkt, pktSSS, 0, ref dataID, ref wordCount, ref PHCRCOrECC, ref checkSum);
        }

        // Build a packet (either HS or LP) into pkt starting at pktStart.
        public int BuildPkt(Cmd cmd, ArgList argList, int standard, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            // Convenience overload for callers that do not need the header field values.
            int     dataID = 0, wordCount = 0, PHCRCOrECC = 0, checkSum = 0;

            return BuildPkt(cmd, argList, standard, isHSPkt, scramble, pkt, pktSSS, pktStart, ref dataID, ref wordCount, ref PHCRCOrECC, ref checkSum);
        }

        // Build a packet (either HS or LP) and return its header fields (data ID, word count,
        // PH CRC or ECC and checksum).
        public int BuildPkt(Cmd cmd, ArgList argList, int standard, bool isHSPkt, bool scramble, byte[] pkt, List<int> pktSSS, int pktStart,  ref int dataID, ref int wordCount, ref int PHCRCOrECC, ref int checkSum)
        {
            bool        res = true;
            int         pInx = pktStart;
            int         val = 0, virtChan = 0;
            // ParseParms grows hdrArgs as needed, but the direct writes in the DCS and default
            // branches need it to have room, which these 200 bytes provide.
            byte[]      hdrArgs = new byte[200];
            int         hdrArgsLen = 0;
            byte        cmdCode = (byte)cmd.cmdDef.cmdCode;
            byte[]      laPayload = null;

            // Fields start at -1 or at the command's custom values; UpdatePktHdrFields later
            // replaces them with the bytes actually written.
            InitPktHdrFields(cmd, isHSPkt, ref dataID, ref wordCount, ref PHCRCOrECC, ref checkSum);

            // The raw command code serves as the packet type unless a branch overrides it.
            // virtChan starts at 0 and is read from the optional "VC" argument.
            dataID = cmdCode;
            // default virtual channel
            argList.ParseIntRadixArg("VC", false, ref virtChan);

            // insert a delay cmd - don't generate any packet cycles
            if (cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
            {
                // A signal command writes no bytes: dataID becomes -1 and the result is 0, not
                // pktStart.
                dataID      = -1;
                return 0;
            }

            // commands sent as a long packet of WordCount zero bytes
            if ((standard == DSIToPG.DSI_STANDARD && (cmdCode == 9 || cmdCode == 25))
                || (standard == DSIToPG.CSI_STANDARD && (cmdCode == 16 || cmdCode == 17)))
            {
                // DSI codes 9 and 25 and CSI codes 16 and 17 send WordCount zero bytes as a long
                // packet.
                if (argList.ParseIntRadixArg("WordCount[15:0]", ref wordCount) < 0)
                    return ERR.m_errorCode;

                // check wordcount w/ the max numbers supported
                if (wordCount >= 65536)
                    return ERR.RErr(-145, "Error packet WordCount is greater than 64 KB: " + wordCount.ToString());

                laPayload = new byte[wordCount];
                pInx = AddLongPkt(virtChan, standard, (int)cmdCode, laPayload, 0, laPayload.Length, isHSPkt, false, pkt, pktSSS, pktStart);
            }
            // DSI/CSI load packet / Payload packet
            else if (cmd.cmdDef.enableFn)
            {
                // read the payload file
                if (ReadPayloadFile(cmd, argList, standard, ref laPayload) < 0)
                    return ERR.m_errorCode;

                // explicit data ID from the first argument
                if (cmdCode == 243)
                {
                    // For code 243 with a payload file, the first argument packs the type in bits
                    // 5:0 and the VC above them; e.g. 0x6A gives data type 0x2A and VC 1.
                    if (argList.ParseIntRadixArg(0, ref val) < 0)
                        return ERR.m_errorCode;

                    dataID = val & 0x3F;
                    virtChan = val >> 6;
                }

                // dataID here is the command code or the type from code 243, and BuildDataID
                // combines it with virtChan.
                pInx = AddLongPkt(virtChan, standard, dataID, laPayload, 0, laPayload.Length, isHSPkt, false, pkt, pktSSS, pktStart);
            }
            else
            {
                if (standard == DSIToPG.DSI_STANDARD && (cmdCode == 3 || cmdCode == 4))
                {
                    // DSI generic short packets take their parameter bytes from the second
                    // argument string.
                    if (ParseParms(cmd.argVals[1], 0, ref hdrArgs, ref hdrArgsLen) < 0)
                        return ERR.m_errorCode;

                    pInx = AddShortPkt(virtChan, standard, (int)cmdCode, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
                }
                else if (standard == DSIToPG.DSI_STANDARD && cmdCode == 16 || cmdCode == 32)
                {
                    // Peripheral types 16 and 32 are resized by argument count in
                    // AddShortPeripheralPkt.
                    if (ParseParms(cmd.argVals[1], 0, ref hdrArgs, ref hdrArgsLen) < 0)
                        return ERR.m_errorCode;

                    pInx = AddShortPeripheralPkt(virtChan, standard, cmdCode, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
                }

                else if (standard == DSIToPG.DSI_STANDARD && (cmdCode == 5 || cmdCode == 0x39 || cmdCode == 6)) // DCS short write, long write or read
                {
                    // DCS packets: the DCS command byte comes first, followed by the DCS-specific
                    // arguments that sit after the base command's own arguments in argList.
                    int             DCSCmd = 0;

                    if (argList.ParseIntRadixArg("DCSCmd[7:0]", ref DCSCmd) < 0)
                        return ERR.m_errorCode;

                    hdrArgs[hdrArgsLen++]   = (byte)DCSCmd;

                    // The DCS command byte is already in hdrArgs before this check runs.
                    if (cmd.dcsCmdDef == null)
                    {
                        ERR.m_errorMsg  = "Error: DCSCmdDesc is null";
                        return -1;
                    }

                    for (int i = cmd.cmdDef.argCnt; i < cmd.cmdDef.argCnt + cmd.dcsCmdDef.argCnt; i++)
                    {
                        Arg     arg     = argList[i];

                        if (arg.m_name == "Params[]")
                        {
                            if (ParseParms(arg.m_value, 0, ref hdrArgs, ref hdrArgsLen) < 0)
                                return ERR.m_errorCode;
                        }
                        else
                        {
                            if (argList.ParseIntRadixArg(i, ref val) < 0)
                                return ERR.m_errorCode;

                            // DCS 16-bit arguments are stored high byte first; e.g. 0x1234 adds
                            // 0x12 then 0x34.
                            if (arg.m_name.EndsWith("[15:0]"))
                                hdrArgs[hdrArgsLen++]   = (byte)((val >> 8) & 0xFF);

                            hdrArgs[hdrArgsLen++]   = (byte)(val & 0xFF);
                        }
                    }

                    pInx = AddShortPkt(virtChan, standard, cmdCode, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
                }
                else if (cmdCode == 252 || cmdCode == 243)
                {
                    // For codes 252 and 243 the first argument is the entire data ID byte, VC bits
                    // included, with no split.
                    if (argList.ParseIntRadixArg(0, ref val) < 0)
                        return ERR.m_errorCode;

                    dataID = val;
                    // Without a payload buffer, 252 parses its bytes from the second argument and
                    // 243 sends an empty long packet; otherwise the command's payload is used as
                    // is.
                    if (cmd.payload == null)
                    {
                        if (cmdCode == 252)
                        {
                            if (ParseParms(argList[1].m_value, 0, ref hdrArgs, ref hdrArgsLen) < 0)
                                return ERR.m_errorCode;
                        }
                        else
                        {
                            hdrArgs     = new byte[0];
                            hdrArgsLen  = 0;
                        }
                    }
                    else
                    {
                        hdrArgs     = cmd.payload;
                        hdrArgsLen  = hdrArgs.Length;
                    }

                    if (cmdCode == 243)
                        pInx = AddLongPkt(dataID, hdrArgs, 0, hdrArgsLen, isHSPkt, false, pkt, pktSSS, pktStart);
                    else
                        pInx = AddShortPkt(dataID, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
                }
                else
                {
                    // DSI code 8 always sends the two bytes 15 and 15.
                    if (standard == DSIToPG.DSI_STANDARD && cmd.cmdDef.cmdCode == 8)
                    {
                        hdrArgs[hdrArgsLen++]   = 15;
                        hdrArgs[hdrArgsLen++]   = 15;
                    }
                    else
                    {
                        // Other commands take arguments from index 1 onward, and 16-bit ones are
                        // stored low byte first, the reverse of the DCS branch.
                        for (int i = 1; i < cmd.cmdDef.argCnt; i++)
                        {
                            if (argList.ParseIntRadixArg(i, ref val) < 0)
                                return ERR.m_errorCode;

                            hdrArgs[hdrArgsLen++]   = (byte)(val & 0xFF);
                            if (argList[i].m_name.EndsWith("[15:0]"))
                                hdrArgs[hdrArgsLen++]   = (byte)((val >> 8) & 0xFF);
                        }
                    }
                    pInx = AddShortPkt(virtChan, standard, cmdCode, hdrArgs, hdrArgsLen, isHSPkt, pkt, pktSSS, pktStart);
                }

            }

            // wrap up gen packet sequence
            if (pInx < 0)
                return pInx;

            // The checks below run only on success; a negative pInx is returned before them.
            bool added = false;
            // An HS packet of odd length gets one zero filler byte, e.g. a legacy long packet with
            // 3 payload bytes is 4 + 3 + 2 = 9 bytes and becomes 10.
            if (isHSPkt && ((pInx - pktStart) & 0x1) == 1)
            {
                if ((pInx + 1) >= pkt.Length)
                    return -103;

                pkt[pInx++] = 0x00;	// stuff a byte at the end of the packet
                added = true;
            }

            // Flag 0x10 injects an error by XORing errByteMask into the byte at errByteOff from
            // the packet start; offsets past the end, filler included, are ignored.
            if ((cmd.hdrSetFlags & 0x10) != 0)
            {
                int     len = pInx - pktStart;
                if (cmd.errByteOff < len)
                    pkt[pktStart + cmd.errByteOff]  ^= (byte)cmd.errByteMask;
            }
            // Custom header values are written and read back before scrambling, so they are
            // scrambled along with the rest and the reported fields are pre-scramble values.
            if (res)
                UpdatePktHdrFields(cmd, isHSPkt, pkt, pktStart, pInx, added, ref dataID, ref wordCount, ref PHCRCOrECC, ref checkSum);
            
            // Only bytes after the full long-packet header length from HdrLen are scrambled, and
            // only when the packet is longer than that header.
            if (scramble && G.m_pgForm.m_isDSI)
                if ((pInx - pktStart) > HdrLen(isHSPkt, true, pktStart > 0))
                    VALTAVIKSupport.ScramblePkt(ref pkt, pktStart + HdrLen(isHSPkt, true, pktStart > 0), pInx);

            return pInx;
        }

        public void InitPktHdrFields(Cmd cmd, bool isHSPkt, ref int dataID, ref int wordCount, ref int PHCRCOrECC, ref int checkSum)
        {
            // -1 marks a field as unknown. Flag 0x4 selects a custom PH CRC for HS, 0x20 a custom
            // ECC for LP, and 0x8 a custom checksum.
            dataID      = -1;
            wordCount   = -1;
            PHCRCOrECC  = -1;
            if (isHSPkt)
            {
                if ((cmd.hdrSetFlags & 0x4) != 0)
                    PHCRCOrECC  = cmd.customPHCRC;
            }
            else
            {
                if ((cmd.hdrSetFlags & 0x20) != 0)
                    PHCRCOrECC  = cmd.customECC;
            }

            checkSum    = -1;
            if ((cmd.hdrSetFlags & 0x8) != 0)
                checkSum    = cmd.customCRC;
        }

        public void UpdatePktHdrFields(Cmd cmd, bool isHSPkt, byte[] pkt, int pktStart, int nextPktStart, bool hasFillerByte, ref int dataID, ref int wordCount, ref int PHCRCOrECC, ref int checkSum)
        {
            int         fillerByteCnt;
            bool        longPkt, oldFormat;

            // Video and write-memory commands leave the fields as the caller set them, and no
            // custom values are written into their bytes.
            if (IsVideoCmd(cmd, G.m_pgForm.m_standard) || cmd.IsWriteMemCmd(G.m_pgForm.m_standard))
                return;

            longPkt    = false;
            oldFormat   = false;
            // CSI uses the legacy layout only when the new format is off; DSI uses it also for
            // every LP packet.
            if (G.m_pgForm.m_isCSI)
            {
                oldFormat   = !m_newPHFmt;
                if (!oldFormat)
                {
                    // In the CSI new format, byte 0 is reserved, so the data ID is at byte 1. The
                    // CRC sits after two header words repeated per lane, at 4 × lanes.
                    // A packet that is not first has sync1 in front of it, so the header starts
                    // that many bytes later.
                    int     hInx = pktStart + (isHSPkt && pktStart > 0 ? m_sync1SeqOvh : 0);
                    // Example with 2 lanes: word count at +4/+5 and CRC at +8/+9 from hInx. A
                    // packet longer than 14 bytes per lane (two header copies plus sync2) counts
                    // as long.
                    dataID      = pkt[hInx + 1];
                    if ((cmd.hdrSetFlags & 0x4) != 0)
                    {
                        pkt[hInx + 4 * m_laneCnt + 1]      = (byte)((cmd.customPHCRC >> 8) & 0xFF);
                        pkt[hInx + 4 * m_laneCnt]          = (byte)(cmd.customPHCRC & 0xFF);
                    }
                    PHCRCOrECC  = (pkt[hInx + 4 * m_laneCnt + 1] << 8) + pkt[hInx + 4 * m_laneCnt];
                    longPkt     = (nextPktStart - hInx) > 14 * m_laneCnt;
                    if (longPkt)
                        wordCount   = (pkt[hInx + 2 * m_laneCnt + 1] << 8) + pkt[hInx + 2 * m_laneCnt];
                }
            }
            else
            {
                // DSI new layout: data ID in byte 0, the word count spread over the nibbles of
                // bytes 1-3, and the 12-bit CRC in byte 4 plus the low nibble of byte 5.
                oldFormat   = !isHSPkt || !m_newPHFmt;
                if (!oldFormat)
                {
                    int     hInx = pktStart;
                    int     min = m_hsShortPktLen;

                    if (pktStart > 0)
                    {
                        // A non-first packet starts with the sync1 lead-in, so the header and the
                        // short-packet minimum both shift by it.
                        hInx += m_sync1SeqOvh;
                        min     = m_hsShortPktLenNonFirst;
                    }

                    dataID      = pkt[hInx];
                    if ((cmd.hdrSetFlags & 0x4) != 0)
                    {
                        pkt[hInx + 4]       = (byte)(cmd.customPHCRC & 0xFF);
                        // The custom CRC replaces only the low nibble of byte 5; the high nibble
                        // written by AddPktHdr is kept.
                        pkt[hInx + 5]       = (byte)((pkt[hInx + 5] & 0xF0) + ((cmd.customPHCRC >> 8) & 0xF));
                    }
                    PHCRCOrECC   =  ((pkt[hInx + 5] & 0x0f) << 8) + pkt[hInx + 4];

                    // Both the span and min include sync1 for non-first packets, so anything
                    // beyond the short length is a long packet.
                    longPkt = (nextPktStart - pktStart) > min;
                    // Example: bytes 1-3 holding low nibble 4, 0x23 and low nibble 1 give 0x1000 +
                    // 0x230 + 0x4 = 0x1234.
                    if (longPkt)
                        wordCount   = ((pkt[hInx + 3] & 0xF) << 12) + ((pkt[hInx + 2] & 0xFF) << 4) + (pkt[hInx + 1] & 0xF);
                }
            }

            // Legacy layout: data ID, word count low, word count high, ECC; more than 4 bytes
            // means a long packet.
            if (oldFormat)
            {
                dataID      = pkt[pktStart];
                if ((cmd.hdrSetFlags & 0x20) != 0)
                    pkt[pktStart + 3]       = (byte)(cmd.customECC);
                PHCRCOrECC  = pkt[pktStart + 3];
                longPkt     = (nextPktStart - pktStart) > 4;
                if (longPkt)
                    wordCount   = (pkt[pktStart + 2] << 8) + pkt[pktStart + 1];
            }

            if (longPkt)
            {
                // The checksum is the last two bytes before any filler byte, low byte first; a
                // custom value is written the same way before being read back.
                fillerByteCnt   = hasFillerByte ? 1 : 0;
                if ((cmd.hdrSetFlags & 0x8) != 0)
                {
                    pkt[nextPktStart - fillerByteCnt - 1]      = (byte)((cmd.customCRC >> 8) & 0xFF);
                    pkt[nextPktStart - fillerByteCnt - 2]      = (byte)(cmd.customCRC & 0xFF);
                }
                checkSum            = (pkt[nextPktStart - fillerByteCnt - 1] << 8) + pkt[nextPktStart - fillerByteCnt - 2];
            }
        }

        public int AddSync1(byte[] pkt, List<int> pktSSS, int pktStart)
        {
            int     pInx = pktStart;

            // Writes 2 bytes of 0x55 per lane only for a non-first packet in the new format with a
            // sync1 count of 7; it does not check HS versus LP.
            if (m_newPHFmt  && pInx > 0 && m_CPhyTiming.m_preSyncPost[0].m_sync1SymCnt == 7)
            {
                // Entries in pktSSS hold the sync position in the low bits and a tag in the top
                // bits: 0x40000000 for sync1, int.MinValue for sync2, 0xC0000000 for sync3.
                pktSSS.Add(pInx | 0x40000000);
                for (int i = 0; i < m_laneCnt; i++)
                {
                    pkt[pInx++]     = 0x55;
                    pkt[pInx++]     = 0x55;
                }
            }
            return pInx;
        }

        // The sync3 sequence is only counted for DSI (non-CSI) packets
        public int HdrLen(bool isHSPkt, bool isLongPkt, bool isNonFirst)
        {
            int     len = 0;

            // LP packets and the legacy format have a 4-byte header.
            if (!isHSPkt || !m_newPHFmt)
                return 4;

            // Example: DSI, 1 lane, all counts 7, long and non-first gives 2 + 2 + 12 + 2 = 18;
            // CSI with 2 lanes and sync1 and sync2 on gives 4 + 4 + 24 = 32.
            if (isNonFirst && m_CPhyTiming.m_preSyncPost[0].m_sync1SymCnt == 7)
                len    += 2 * m_laneCnt;

            if (m_CPhyTiming.m_preSyncPost[0].m_sync2SymCnt == 7)
                len    += 2 * m_laneCnt;

            if (G.m_pgForm.m_isCSI)
                len    += 12 * m_laneCnt;
            else
            {
                len    += 12;
                if (isLongPkt && m_CPhyTiming.m_preSyncPost[0].m_sync3SymCnt == 7)
                    len    += 2 * m_laneCnt;
            }

            return len;
        }

        // Add a packet header, recording the positions of inserted sync sequences in pktSSS.
        // res: reserved header byte (CSI)
        // dataID: DataID
        // param1: up to 16 bits of data, always sent LSB first
        // param2: additional data for long packets
        public int AddPktHdr(int res, int dataID, int param1, int param2, bool isHSPkt, bool isLongPkt, byte[] pkt, List<int> pktSSS, int pktStart)
        {	
            // Returns the index after the header. In the new HS format that span includes the sync
            // sequences, whose positions are appended to pktSSS; the caller must make sure pkt has
            // room.
            int         pInx = pktStart;

            if (G.m_pgForm.m_isCSI)
            {
                if (m_newPHFmt && isHSPkt)
                {
                    // The sync1 lead-in goes only before a packet that does not start at index 0.
                    if (pInx > 0 && m_CPhyTiming.m_preSyncPost[0].m_sync1SymCnt == 7)
                    {
                        pktSSS.Add(pInx | 0x40000000);
                        for (int i = 0; i < m_laneCnt; i++)
                        {
                            pkt[pInx++]     = 0x55;
                            pkt[pInx++]     = 0x55;
                        }
                    }

                    byte[]      hdrData         = new byte[14];
                    hdrData[0]  = (byte)res;
                    hdrData[1]  = (byte)dataID;
                    hdrData[2]  = (byte)param1;
                    hdrData[3]  = (byte)param2;
                    // The CSI header CRC covers res, dataID, param1 and param2 and is stored low
                    // byte first.
                    int     CRC = VALTAVIKSupport.ComputeCRC(hdrData, 0, 4);
                    hdrData[4]  = (byte)(CRC & 0xFF);
                    hdrData[5]  = (byte)(CRC >> 8);

                    // Each of the three 2-byte words is written once per lane before the next
                    // word, e.g. 2 lanes: res,ID,res,ID,WC,WC,WC,WC,CRC,CRC,CRC,CRC (byte pairs).
                    for (int i = 0; i < 6; i += 2)
                        for (int ii = 0; ii < m_laneCnt; ii++)
                        {
                            pkt[pInx++]     = hdrData[i];
                            pkt[pInx++]     = hdrData[i + 1];
                        }

                    // Sync2 separates the two copies of the header.
                    if (m_CPhyTiming.m_preSyncPost[0].m_sync2SymCnt == 7)
                    {
                        pktSSS.Add(pInx | int.MinValue);
                        for (int i = 0; i < m_laneCnt; i++)
                        {
                            pkt[pInx++]     = 0x55;
                            pkt[pInx++]     = 0x55;
                        }
                    }

                    for (int i = 0; i < 6; i += 2)
                        for (int ii = 0; ii < m_laneCnt; ii++)
                        {
                            pkt[pInx++] = hdrData[i];
                            pkt[pInx++] = hdrData[i + 1];
                        }
                }
                else
                {
                    // Legacy header: the ECC is computed from the three bytes just written at
                    // pktStart. The res argument is not written here.
                    pkt[pInx++]     = (byte)dataID;
                    pkt[pInx++]     = (byte)param1;
                    pkt[pInx++]     = (byte)param2;
                    pkt[pInx++]     = VALTAVIKSupport.ComputeECC(pkt, pktStart);
                }
            }
            else
            {
                if (m_newPHFmt && isHSPkt)
                {
                    byte[]      hdr;
                    int         PHCRC;

                    if (pInx > 0 && m_CPhyTiming.m_preSyncPost[0].m_sync1SymCnt == 7)
                    {
                        pktSSS.Add(pInx | 0x40000000);
                        for (int i = 0; i < m_laneCnt; i++)
                        {
                            pkt[pInx++]     = 0x55;
                            pkt[pInx++]     = 0x55;
                        }
                    }

                    // WC_BITS is 0x888; its three nibbles fill the high nibbles of header bytes 1,
                    // 3 and 5.
                    const int   WC_BITS = 2184; // 8*273 = 2184
                    hdr         = new byte [6];

                    // The parameter nibbles are laid out so that UpdatePktHdrFields rebuilds the
                    // 16-bit word count from bytes 1-3.
                    hdr[0]      = (byte)dataID;
                    hdr[1]      = (byte)(param1.Field(0, 4) | WC_BITS.Field(0, 4) << 4);
                    hdr[2]      = (byte)(param1.Field(4, 4) | param2.Field(0, 4) << 4);
                    hdr[3]      = (byte)(param2.Field(4, 4) | WC_BITS.Field(4, 4) << 4);
                    hdr[4]      = (byte)(0);
                    hdr[5]      = (byte)(WC_BITS.Field(8, 4) << 4);

                    // Computed while byte 4 is 0 and byte 5 holds only the WC_BITS nibble;
                    // ComputeDSIPHCRC reads bytes 0-3 and that high nibble, so the CRC slot is not
                    // an input.
                    PHCRC       = ComputeDSIPHCRC(hdr, 0);

                    hdr[4]      = (byte)(PHCRC & 0xFF);
                    // The 12-bit CRC goes in byte 4 plus the low nibble of byte 5, beside the
                    // WC_BITS nibble.
                    hdr[5]      = (byte)(PHCRC.Field(8, 4) | WC_BITS.Field(8, 4) << 4);

                    // Send the packet header twice
                    for (int i = 0; i < 6; i++)
                        pkt[pInx++] = hdr[i];

                    // Sync2 sits between the two header copies, as HdrLen counts it.
                    if (m_CPhyTiming.m_preSyncPost[0].m_sync2SymCnt == 7)
                    {
                        pktSSS.Add(pInx | int.MinValue);
                        for (int i = 0; i < m_laneCnt; i++)
                        {
                            pkt[pInx++]     = 0x55;
                            pkt[pInx++]     = 0x55;
                        }
                    }

                    for (int i = 0; i < 6; i++)
                        pkt[pInx++] = hdr[i];

                    // Sync3 follows the second copy only for long packets; AddLongPkt passes true
                    // and AddShortPkt false.
                    if (isLongPkt && m_CPhyTiming.m_preSyncPost[0].m_sync3SymCnt == 7)
                    {
                        pktSSS.Add(pInx | unchecked((int)0xC0000000));
                        for (int i = 0; i < m_laneCnt; i++)
                        {
                            pkt[pInx++]     = 0x55;
                            pkt[pInx++]     = 0x55;
                        }
                    }
                }
                else
                {
                    // Same 4-byte legacy header as the CSI branch, used for DSI LP packets and the
                    // legacy format.
                    pkt[pInx++]     = (byte)dataID;
                    pkt[pInx++]     = (byte)param1;
                    pkt[pInx++]     = (byte)param2;
                    pkt[pInx++]     = VALTAVIKSupport.ComputeECC(pkt, pktStart);
                }
            }
            return pInx;
        }
 
    } // DPhyPkt

} // CPhyGen
