using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using BelriTia;
using System.Runtime.Serialization;

namespace CPhyGen
{
    public class VideoSupport
    {
        // hblankModes
        public const int AUTO_BLANK_MODE = 0;
        public const int LP11_BLANK_MODE = 1;
        public const int HS_BLANK_MODE = 2;

        // segment indexes, offsets inside a lane
        public const int SEG_SYNC = 0;
        public const int SEG_HBP = 1;
        public const int SEG_HFP = 2;
        public const int SEG_VBLANK = 3;
        public const int SEG_VBLANK_INTERLACE1 = 4;
        public const int SEG_VBLANK_INTERLACE2 = 5;
        public const int SEG_CNT = 6; // number of different segment types

        public int m_VC; // virtual channel
        public int m_standard; // CSI, DSI
        public bool m_scramble; // true for CPHY scrambling.
        public bool m_autoSendPPS; // auto insert PPS SP before the first line

        public FrameTiming m_frameTiming; // note this is different from sensor resolution support
        public CPhyData m_phyData; // VALTAVIK 2nd/3rd generation...
        public int m_bitsPerPix; // color resolution
        public int m_firstActLineInx; // usually the same as 1+vsync+vbp unless we have DSC and actual line doesn't start after VSync
        public int m_firstVFPLineInx; // The next line after last ACT or after last ACT DSC

        // derived fields
        public int m_lineSerUI; // bits in HS frame per line (sync + HBP + 1 act + HFP)
        public int m_shortPktBurstSerUI; // when LS-LE is implemented, this is used.
        public int m_actPayloadBytes; // bytes in active video line
        public int m_hblankPayloadBytesWithFSFE; // Hblank lines need FS,LS and VC 
        public int m_hblankPayloadBytes; // Hblank lines don't need FS, LS and VC 
        public int m_hblankSerUIWithFSFE;       // SerUI with FS,LS and VC in the calc.
        public int m_hblankSerUI; // SerUI removing LP01,A5 and LP00 occupy to implement HS mode (or LP11 mode)
        public int m_vblankSerUI;
        public bool m_interlaced;
        public int m_realUIPerLine = 0; // After adjusting for HS or LP11, this value per line should be the same whether the line is blank or active
        public bool m_isDSC;
        public int m_dscPayloadLen = 0; // actually this might need update whenever color/res update (only chunk size to update)
        public int m_dscPktsPerLine = 1; // accommodate the dscPictureWidth (chunks)

        public byte[] m_pktBuf; // Temp space for building pkt

        public FrameData m_frameData;

        public int m_frameInx; // which frame the CPhyGen is on
        public int m_dupFrameCnt = 1; //num of duplicate frames ( 1- to -> 5)
        public int m_lineInx; // which line the CPhyGen is on
        public int m_actLineInx; // which actual line (0=first ACT line) the CPhyGen is on
        public int m_subLinkInx; // index of subLink (serializers)

        public int[] m_implSegBlankMode = new int[SEG_CNT];  // [size(segTypes)]=[SEG_SYNC,SEG_HBP,SEG_HFP,SEG_VBLANK,SEG_VBLANK_INTERLACE1,SEG_VBLANK_INTERLACE2] = [auto/LP11/HS-each seg]
        public int[] m_segBlankBytes = new int[SEG_CNT];   // [size(segTypes)]=[SEG_SYNC,SEG_HBP,SEG_HFP,SEG_VBLANK,SEG_VBLANK_INTERLACE1,SEG_VBLANK_INTERLACE2] = [HS-each seg]
        public int[] m_segSerUIInLP11 = new int[SEG_CNT];   // [size(segTypes)]=[SEG_SYNC,SEG_HBP,SEG_HFP,SEG_VBLANK,SEG_VBLANK_INTERLACE1,SEG_VBLANK_INTERLACE2] = [HS-each seg]

        /// <summary>
        /// Builds the "HSync too short" error. Pixels are converted to serializer UI, then divided
        /// by the replication count to get line UI, then converted to ns using HSBitRate. Example:
        /// 250 UI at 2.5e9 gives 100 ns.
        /// </summary>
        public int RetInitErr(string blankType, int needPix)
        {
            int needSerUI = SerUIFromPix(needPix) / m_phyData.m_hsReplCnt;
            int ns = (int)(1.0e9 * needSerUI / m_frameTiming.HSBitRate);
            return ERR.RErr(-1, "Error: HSync is too short to implement " + blankType + " blanking (need approx. " + needPix + " more pixels = " + ns + " ns)");
        }

        /// <summary>
        /// Sets up line timing for one sub-link. Returns 0 on success or a negative error code.
        /// retryInx and needPixSoFar are only passed by the recursive retry below; an outside
        /// caller passes 0 for both.
        /// </summary>
        public int Init(int standard, bool scramble, bool autoSendPPS, int bitsPerPixel, FrameTiming timing, CPhyData phyData, int subLinkInx, int retryInx, int needPixSoFar)
        {
            int err = 0;
            m_standard = standard;
            // Scrambling is kept only for standard 0; any other standard forces it off even if
            // scramble is true.
            m_scramble = scramble & (standard == DSIToPG.DSI_STANDARD);
            m_autoSendPPS = autoSendPPS;
            m_VC = timing.GetVirtChan();
            m_frameTiming = timing;
            m_phyData = phyData;
            m_bitsPerPix = bitsPerPixel;
            m_dupFrameCnt = timing.dupFrameCnt;
            m_subLinkInx = subLinkInx;

            // Scratch buffer reused by every packet compile on this object, so only one packet can
            // be held in it at a time.
            m_pktBuf = new byte[500000];

            // All later blanking figures are derived from this full-line budget, so HTotalPix must
            // already include sync, back porch, active and front porch.
            m_lineSerUI = SerUIFromPix(m_frameTiming.HTotalPix); // complete HFP+Sync+HBP+Act line in bits
            m_shortPktBurstSerUI = SerUIInHSBurst(0); // even in LP11 mode, there's a mode switch when transitioning from SP to LPDT

            // The division truncates. For example, 1001 pixels at 10 bpp gives 1251 bytes, not
            // 1252.
            m_actPayloadBytes = m_frameTiming.HActivePix * m_bitsPerPix / 8; // need to round up

            int vblankLines = m_frameTiming.VSyncLines + m_frameTiming.VBackPorchLines + m_frameTiming.VFrontPorchLines;
            // Only standard 1 derives blanking budgets and may retry. The other branch only sets
            // line indexes.
            if (m_standard == DSIToPG.CSI_STANDARD)
            {
                // Fewer than 2 lines would leave no room for both a sync start and a sync end.
                if (vblankLines < 2) // at least a VSync start and end
                    return ERR.RErr(-1, "Error: Vertical blanking must have at least 2 lines");

                m_firstActLineInx = vblankLines - 1; // can be optimized to VSyncLines+VBP for CSI
                m_firstVFPLineInx = m_frameTiming.VTotalLines - 1; // vertical front porch
                // Compute Blanking fields
                m_vblankSerUI = SerUIInHSBurst(m_actPayloadBytes);
                // Hblank is what remains of the line once the active-line burst is taken out. It
                // can go negative when the active payload nearly fills the line, and the checks
                // below catch that.
                m_hblankSerUI = m_lineSerUI - m_vblankSerUI; // for LP11 mode, hblank = lineSerUI
                if (timing.useLSLE)
                    m_hblankSerUI -= 2 * m_shortPktBurstSerUI; // LS and LE are short packets
                int overheadSerUI = m_phyData.SOTEOTSerUI();
                int hblankPayloadSerUI = m_hblankSerUI - overheadSerUI;
                // Truncates to whole bytes, so a partial byte left at the end of the budget is
                // dropped rather than overfilled.
                int hblankPayloadBytes = HSBytesFromSerUI(hblankPayloadSerUI);
                // The result can be negative. In HS mode, that negative value is what triggers a
                // retry below.
                m_hblankPayloadBytes = hblankPayloadBytes - G.m_dphyPkt.m_hsLongPktOvh; // FS/FE overheads must be removed
                // This variant also reserves one short-packet burst, so its budget is always
                // smaller than m_hblankSerUI.
                m_hblankSerUIWithFSFE = m_hblankSerUI - m_shortPktBurstSerUI; // remove FE 
                hblankPayloadSerUI = m_hblankSerUIWithFSFE - overheadSerUI;
                hblankPayloadBytes = HSBytesFromSerUI(hblankPayloadSerUI);
                m_hblankPayloadBytesWithFSFE = hblankPayloadBytes - G.m_dphyPkt.m_hsLongPktOvh; // FS/FE overheads must be removed

                // Add Blanking adjustment
                bool retry = false;
                string blankType = "";
                int needPix = 0;
                if (m_frameTiming.HSyncBlankMode == VideoSupport.HS_BLANK_MODE)
                {
                    // Worked example: -6 bytes at 24 bpp gives pixDel = 6*8/24 = 2. Adding the 3
                    // turnaround pixels gives needPix = 5.
                    if (m_hblankPayloadBytesWithFSFE < 0)
                    {
                        int byteDel = -m_hblankPayloadBytesWithFSFE;
                        int pixDel = byteDel * 8 / m_bitsPerPix;
                        needPix = 3 + pixDel; // need at least 3 pixels to turn around to LP11 mode
                        blankType = "HS";
                        retry = true;
                    }
                }
                else // VideoSupport.LP11_BLANK_MODE or Auto
                {
                    // The threshold is in serializer UI. With 20 UI available, serUIDel = 11, and
                    // that is converted to whole pixels rounded up.
                    if (m_hblankSerUIWithFSFE < 31) // LP11 mode must be at least 4 cycles long; 8 bytes for 4 cycle SoT
                    {
                        int serUIDel = 31 - m_hblankSerUIWithFSFE;
                        int pixDel = PixFromSerUICeil(serUIDel);
                        needPix = 1 + pixDel;  // might need 1 extra pixel to round to next byte to exit LP11 mode
                        blankType = "LP11";
                        retry = true;
                    }

                }
                // A retry widens HSync and runs Init again on this same object. The nested call
                // overwrites every derived field, so on success the fields describe the widened
                // timing, not the caller's.
                if (retry)
                {
                    // This running total is what the final error reports, so the message gives the
                    // growth over all retries, not just the last step.
                    needPixSoFar += needPix;
                    // Recursion stops after retryInx 4, which means at most five Init passes. The
                    // error here reports only this step's shortfall.
                    if (retryInx >= 4)
                        return RetInitErr(blankType, needPix);
                        
                    // retry by adjusting hsw and restarting init.
                    FrameTiming nextTiming = new FrameTiming(timing);
                    // HTotalPix and HSyncPix grow by the same amount, so active width and porches
                    // stay unchanged. The extra +1 adds margin over needPix.
                    nextTiming.HTotalPix += needPix+1;
                    nextTiming.HSyncPix += needPix+1;
                    // A failure deeper in the recursion is passed up unchanged.
                    if ((err=Init(standard, scramble, autoSendPPS, bitsPerPixel, nextTiming, phyData, subLinkInx, retryInx + 1, needPixSoFar)) < 0)
                        return err;
                    // Even when widening succeeds, the caller gets an error unless auto-widening
                    // is allowed. The fields still hold the widened result.
                    if (!timing.autoMinLP11Blanking)
                        return RetInitErr(blankType, needPixSoFar);
                }
            }
            else
            {
                // For standard 0, the first active line follows sync and back porch directly, and
                // the front porch occupies the last VFrontPorchLines lines.
                m_firstActLineInx = m_frameTiming.VSyncLines + m_frameTiming.VBackPorchLines;
                m_firstVFPLineInx = m_frameTiming.VTotalLines - m_frameTiming.VFrontPorchLines;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of SerUIFromPix, rounded up. A leftover that is not a whole UI is dropped before
        /// rounding, so the result can be one pixel short in rare cases.
        /// </summary>
        public int PixFromSerUICeil(int serUI) // return pixels (rounded up to next byte if required)
        {
            int serUIInUI = serUI / m_phyData.m_hsReplCnt; // round down to UI before calculations; might be a small error that can't be fixed
            int byteCnt = m_phyData.PktBytesInUICeil(serUIInUI); // round up to next byte if partial byte
            // Example: 3 bytes at 10 bpp gives ceil(24/10) = 3 pixels.
            return (int)Math.Ceiling(8.0 * byteCnt / m_bitsPerPix);
        }

        /// <summary>
        /// Pixels are truncated to bytes first, then rounded up to whole packet UI, then scaled by
        /// the replication count. The result is always a multiple of m_hsReplCnt.
        /// </summary>
        public int SerUIFromPix(int pix) // return serializer UI for the corresponding pixels (always
        {
            return m_phyData.m_hsReplCnt * m_phyData.UIInPktCeil(pix * m_bitsPerPix / 8); // byte alignment (<-> CSi-2)
        }

        public int HSBytesFromSerUI(int serUI)
        {
            // Truncates in both steps, so this never returns more bytes than fit in serUI.
            return m_phyData.PktBytesInUITrunc(serUI / m_phyData.m_hsReplCnt);
        }

        public int UIInHSBurst(int pktPayloadBytes)
        {
            return SerUIInHSBurst(pktPayloadBytes) / m_phyData.m_hsReplCnt;
        }

        /// <summary>
        /// A payload of 0 means a short packet. Any other value is a long packet with header and
        /// footer overhead added. Start and end overhead is always included.
        /// </summary>
        public int SerUIInHSBurst(int pktPayloadBytes)
        {
            int UIInPkt;
            if (pktPayloadBytes == 0)
                UIInPkt = m_phyData.UIInPktCeil(G.m_dphyPkt.m_hsShortPktLen);
            else
                UIInPkt = m_phyData.UIInPktCeil(G.m_dphyPkt.m_hsLongPktOvh + pktPayloadBytes);
            return UIInPkt * m_phyData.m_hsReplCnt + m_phyData.SOTEOTSerUI();
        }

        /// <summary>
        /// hdrArg is sent as two bytes, low byte first. Bits above 16 are dropped.
        /// </summary>
        public int CompileShortHSPacket(int hdrArg, int cmdCode, bool addSOT, bool addEOT)
        {
            List<int> pktMarks = new List<int>();
            byte[] payload = new byte[2];
            payload[0] = (byte)(hdrArg & 0xff);
            payload[1] = (byte)((hdrArg >> 8) & 0xff);

            int i = G.m_dphyPkt.AddShortPkt(m_VC, m_standard, cmdCode, payload, 2, true, m_pktBuf, pktMarks, 0); // build pkt data in m_pktBuf
            if (i < 0)
                return i;
            return m_phyData.AddHSBurst(m_pktBuf, pktMarks, i, addSOT, addEOT);
        }

        public int CompileHSBlankingPacket(int payloadLen, bool addSOT, bool addEOT)
        {
            List<int> pktMarks = new List<int>();
            // Blanking packets use data type 25 for standard 0 and 17 otherwise. The payload stays
            // all zeros.
            int cmdCode = (m_standard == DSIToPG.DSI_STANDARD) ? 25 : 17;
            byte[] payload = new byte[payloadLen];
            // The packet is built from offset 0 of the shared m_pktBuf, overwriting any earlier
            // packet.
            int i = G.m_dphyPkt.AddLongPkt(m_VC, m_standard, cmdCode, payload, 0, payloadLen, true, m_scramble, m_pktBuf, pktMarks, 0);


            if (i < 0)
                return i;

            return m_phyData.AddHSBurst(m_pktBuf, pktMarks, i, addSOT, addEOT);
        }

    }
    public class DPhyConst
    {
        public const int LPDT_CMD = 135;      // 10000111 Low Speed Data Transmission command
        public const int ULPS_CMD = 120;      // 01111000
        public const int RESET_TRIGGER_CMD = 70;  // Deprecated - 01000110
        public const int TRIGGER1_CMD = 186;  //   10111010 First Trigger command 2lane
        public const int TRIGGER2_CMD = 132;  //   10000100 Second Trigger command
        public const int TRIGGER3_CMD = 5;    //   00000101 Third Trigger command
    }
    public class ConfTestParams
    {
        // Requirements of a state to be a test configuration state
        // Command LPDT --> Payload == HSStart --> Optionally Payload = HSEndBits  --> Test Data starts
        public const int HS_START = 0xb8; // start of HS serial pattern

        public bool LPRaw = false; // if true - use alternate LP TX
        public bool rawClock = false; // if true - PPI Provides Serial data already sync'ed to Clk

        // For Enabling HS transmissions
        // Default values are filled in constructor.
        public bool enable = false;	// whether this state is enable as a test configuration state

        public byte LPDTCmd = DPhyConst.LPDT_CMD;	// command byte to start entry into the Test configuration state The LPDT mode
        // after the command byte will try to HS link in the target device

        public byte HSEndBits = 0x00; // pattern to indicate the end of the data stream (AA, BB are HS End Syms for CPHY)
        public bool addHSEnd = false; // Sends  HSEndBits at the end

        public byte[] HSStart;		// the hs data start sequence.  pattern to indicate the start of the data stream (B6, B8 are HS Start Syms for CPHY)

        public int pulseWidthMultiplier = 1; // used for making subsequent pulse width divisible by 2


        public ConfTestParams()
        {
            HSStart = new byte[8];
            for (int i = 0; i < 8; ++i)
                HSStart[i] = (byte)HS_START;
        }
        public ConfTestParams(ConfTestParams p)
        {
            LPRaw = p.LPRaw;
            rawClock = p.rawClock;
            enable = p.enable;
            HSEndBits = p.HSEndBits;
            addHSEnd = p.addHSEnd;
            HSStart = new byte[p.HSStart.Length];
            Array.Copy(p.HSStart, HSStart, p.HSStart.Length);
            LPDTCmd = p.LPDTCmd;
            pulseWidthMultiplier = p.pulseWidthMultiplier;
        }
    }
    /// <summary>
    /// Fields tagged OptionalField may be absent from older serialized data. SetDefaults runs
    /// before deserialization so those fields keep defaults when absent.
    /// </summary>
    [Serializable]
    public class PreSyncPost
    {
        public ulong[] m_preamblePat = new ulong[3]; // preamble: start, receiverEnter, user
        public ulong m_postamblePat; // postamble: src shadow --> RX state
        public ulong m_syncPat; // assumes uses the same syncPat for preamble and pkt SOT.
        public int[] m_preambleSymCnt = new int[3]; // 1 to 7 symbols for start and user,
        [OptionalField(VersionAdded = 0x00000002)]
        public bool m_tgrEnable = false; // T(G)PRG protocol enable
        [OptionalField(VersionAdded = 0x00000002)]
        public int m_tgrPreLength = 63; // T(G)PRG protocol preamble length.
        [OptionalField(VersionAdded = 0x00000005)]
        public int m_tgrUserLength = 0;
        [OptionalField(VersionAdded = 0x00000005)]
        public int m_tgrEndLength = 0;
        [OptionalField(VersionAdded = 0x00000002)]
        public int m_tgrPostLength = 31; // T(G)PRG protocol postamble length.
        public int m_postambleSymCnt; // assumes uses same postamble for postamble, pkt EOT and 01 mode transition.
        public int m_syncSymCnt;
        [OptionalField(VersionAdded = 0x00000002)]
        public ulong m_syncPat2; // syncpat2 for TGR mode
        [OptionalField(VersionAdded = 0x00000003)]
        public bool m_applyToNonTGRPkts = false; // apply pre/post set to non-TGR pkts
        [OptionalField(VersionAdded = 0x00000004)]
        public ulong m_syncPat1 = 0;
        [OptionalField(VersionAdded = 0x00000004)]
        public ulong m_syncPat3 = 0;
        [OptionalField(VersionAdded = 0x00000004)]
        public int m_sync1SymCnt = 7;
        [OptionalField(VersionAdded = 0x00000004)]
        public int m_sync2SymCnt = 7;
        [OptionalField(VersionAdded = 0x00000004)]
        public int m_sync3SymCnt = 7;

        public PreSyncPost()
        {
            Default();
        }

        /// <summary>
        /// A null source gives the same result as the default constructor.
        /// </summary>
        public PreSyncPost(PreSyncPost preSyncPost)
        {
            if (preSyncPost == null)
            {
                Default();
                return;
            }
            Array.Copy(preSyncPost.m_preamblePat, m_preamblePat, m_preamblePat.Length);
            m_postamblePat = preSyncPost.m_postamblePat;
            m_syncPat = preSyncPost.m_syncPat;
            Array.Copy(preSyncPost.m_preambleSymCnt, m_preambleSymCnt, m_preambleSymCnt.Length);
            m_postambleSymCnt = preSyncPost.m_postambleSymCnt;
            m_syncSymCnt = preSyncPost.m_syncSymCnt;
            m_tgrEnable = preSyncPost.m_tgrEnable;
            m_tgrPreLength = preSyncPost.m_tgrPreLength;
            m_tgrUserLength = preSyncPost.m_tgrUserLength;
            m_tgrEndLength = preSyncPost.m_tgrEndLength;
            m_tgrPostLength = preSyncPost.m_tgrPostLength;
            m_syncPat2 = preSyncPost.m_syncPat2;
            m_applyToNonTGRPkts = preSyncPost.m_applyToNonTGRPkts;
            m_syncPat1 = preSyncPost.m_syncPat1;
            m_syncPat3 = preSyncPost.m_syncPat3;
            m_sync1SymCnt = preSyncPost.m_sync1SymCnt;
            m_sync2SymCnt = preSyncPost.m_sync2SymCnt;
            m_sync3SymCnt = preSyncPost.m_sync3SymCnt;
        }

        /// <summary>
        /// Runs before stored values are applied, so this only sets defaults for fields the stream
        /// may lack. Fields present in the stream override them.
        /// </summary>
        [OnDeserializing()]
        private void SetDefaults(StreamingContext sc)
        {
            SetSync1(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            SetSync2(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            SetSync3(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            m_tgrEnable = false;
            m_tgrPreLength = 63;
            m_tgrUserLength = 0;
            m_tgrEndLength = 0;
            m_tgrPostLength = 31;
            m_applyToNonTGRPkts = false;
        }

        /// <summary>
        /// The argument must not be null. All three preamble segments are compared.
        /// </summary>
        public bool IsEqual(PreSyncPost preSyncPost)
        {
            for (int i = 0; i < 3; ++i)
            {
                if (m_preambleSymCnt[i] != preSyncPost.m_preambleSymCnt[i])
                    return false;
                if (m_preamblePat[i] != preSyncPost.m_preamblePat[i])
                    return false;
            }
            if (m_postambleSymCnt != preSyncPost.m_postambleSymCnt)
                return false;
            if (m_postamblePat != preSyncPost.m_postamblePat)
                return false;
            if (m_syncSymCnt != preSyncPost.m_syncSymCnt)
                return false;
            if (m_syncPat != preSyncPost.m_syncPat)
                return false;
            if (m_tgrEnable != preSyncPost.m_tgrEnable)
                return false;
            if (m_tgrPreLength != preSyncPost.m_tgrPreLength)
                return false;
            if (m_tgrPostLength != preSyncPost.m_tgrPostLength)
                return false;
            if (m_tgrUserLength != preSyncPost.m_tgrUserLength)
                return false;
            if (m_tgrEndLength != preSyncPost.m_tgrEndLength)
                return false;
            if (m_syncPat2 != preSyncPost.m_syncPat2)
                return false;
            if (m_applyToNonTGRPkts != preSyncPost.m_applyToNonTGRPkts)
                return false;
            if (m_syncPat1 != preSyncPost.m_syncPat1)
                return false;
            if (m_syncPat3 != preSyncPost.m_syncPat3)
                return false;
            if (m_sync1SymCnt != preSyncPost.m_sync1SymCnt)
                return false;
            if (m_sync2SymCnt != preSyncPost.m_sync2SymCnt)
                return false;
            if (m_sync3SymCnt != preSyncPost.m_sync3SymCnt)
                return false;

            return true;
        }

        public void Default()
        {
            SetPreambleSeg(0, new int[] { 0x3, 0x3, 0x3, 0x3, 0x3, 0x3, 0x3 }, 7);
            // Segment 1 is empty by default, so it adds no bits to the preamble.
            SetPreambleSeg(1, null, 0); // default null
            SetPreambleSeg(2, new int[] { 0x3, 0x3, 0x3, 0x3, 0x3, 0x3, 0x3 }, 7);
            SetPostamble(new int[] { 0x4, 0x4, 0x4, 0x4, 0x4, 0x4, 0x4 }, 7);
            SetSync(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            SetSync1(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            SetSync2(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            SetSync3(new int[] { 0x3, 0x4, 0x4, 0x4, 0x4, 0x4, 0x3 }, 7);
            m_tgrEnable = false;
            m_tgrPreLength = 63;
            m_tgrUserLength = 0;
            m_tgrEndLength = 0;
            m_tgrPostLength = 31;
            m_applyToNonTGRPkts = false;
        }

        public void SetPreambleSeg(int subSeg, int[] syms, int symCnt)
        {
            m_preamblePat[subSeg] = PackSyms(syms, symCnt, ref m_preambleSymCnt[subSeg]);
        }

        public void SetPostamble(int[] syms, int symCnt)
        {
            m_postamblePat = PackSyms(syms, symCnt, ref m_postambleSymCnt);
        }

        public void SetSync(int[] syms, int symCnt)
        {
            m_syncPat = PackSyms(syms, symCnt, ref m_syncSymCnt);
        }

        /// <summary>
        /// Only a count of 0 or LONGEOT is accepted. Any other count returns -1 and leaves the
        /// pattern and count unchanged. The same rule applies to SetSync2 and SetSync3.
        /// </summary>
        public int SetSync1(int[] syms, int symCnt)
        {
            int dummy = 0;
            switch (symCnt)
            {
                case 0:
                case (int)CPhyGenInstV10.SyncSymCnt.LONGEOT:
                    m_syncPat1 = PackSyms(syms, symCnt, ref dummy);
                    m_sync1SymCnt = symCnt;
                    break;
                default:
                    return -1;
            }
            return 0;
        }

        public int SetSync2(int[] syms, int symCnt)
        {
            int dummy = 0;
            switch (symCnt)
            {
                case 0:
                case (int)CPhyGenInstV10.SyncSymCnt.LONGEOT:
                    m_syncPat2 = PackSyms(syms, symCnt, ref dummy);
                    m_sync2SymCnt = symCnt;
                    break;
                default:
                    return -1;
            }
            return 0;
        }

        public int SetSync3(int[] syms, int symCnt)
        {
            int dummy = 0;
            switch (symCnt)
            {
                case 0:
                case (int)CPhyGenInstV10.SyncSymCnt.LONGEOT:
                    m_syncPat3 = PackSyms(syms, symCnt, ref dummy);
                    m_sync3SymCnt = symCnt;
                    break;
                default:
                    return -1;
            }
            return 0;
        }

        /// <summary>
        /// Packs 3 bits per symbol, with the first symbol in the lowest bits. Counts are capped at
        /// 21, and 21*3 = 63 bits fits a ulong. Example: {3,4} packs to 3 | 4&lt;&lt;3 = 35. syms
        /// may be null only when symCnt is 0 or less.
        /// </summary>
        public ulong PackSyms(int[] syms, int symCnt, ref int packedSymCnt)
        {
            if (symCnt > 21)
                symCnt = 21; // sync pattern is cut to 21 symbols (max of syms[])
            ulong dat = 0;
            for (int i = 0; i < symCnt; ++i)
                dat |= ((ulong)syms[i]) << (3 * i); // pack 3 bits per syms[].  
            packedSymCnt = symCnt;
            return dat;
        }

        /// <summary>
        /// Total symbols sent before the data: all three preamble segments plus sync. TGR repeat
        /// counts are not included.
        /// </summary>
        public int GetStartHSBurstSymCnt()
        {
            int symCnt = 0;
            for (int i = 0; i < 3; ++i)
                symCnt += m_preambleSymCnt[i];
            symCnt += m_syncSymCnt;
            return symCnt;
        }

        public int GetEndHSBurstSymCnt()
        {
            return m_postambleSymCnt;
        }

        /// <summary>
        /// Slides a window of m_syncSymCnt symbols one symbol at a time, dropping the oldest 3 bits
        /// and adding the next symbol at the top. On success, symInx is where the match starts.
        /// </summary>
        public bool FindSyncPos(byte[] syms, int symCnt, ref int symInx)
        {
            // use for post analysis or soft detect when bit position of HS is not known.
            if (symCnt < m_syncSymCnt)
                return false;
            ulong check = CPhyMap.PackSyms21(syms, m_syncSymCnt);
            int symInxNext = m_syncSymCnt; // assume that sync pattern appears at the front of the packet.  
            for (symInx = 0; symInx < symCnt - m_syncSymCnt; ++symInx)
            {
                if (check == m_syncPat)
                    return true;
                check = (check | ((ulong)syms[symInxNext++] << (3 * m_syncSymCnt))) >> 3;
            }
            return false;
        }

        /// <summary>
        /// Reads 3-bit symbols from the lane and keeps a ulong window of them. bitPos advances by 3
        /// for each symbol shifted out. Returns false once the lane runs out of data.
        /// </summary>
        public bool FindSyncPos(CPhySeg phySeg, int laneInx, ref int bitPos)
        {
            // use for post analysis or soft detect when bit position of HS is not known.
            int bitPosInUllongCnt = 0;
            ulong bitPosInUllong = 0;
            int symVal = 0;
            int symUnitCnt = 0;
            ulong syncPatMask = Util.ULMask(m_syncSymCnt);
            int syncBitsPerUllong = 3 * m_syncSymCnt;

            if (phySeg.m_HSSeg == false)
                return false;

            phySeg.InitReadOut(0);
            for (bitPos = 0; true; )
            {
                if (phySeg.ReadNextHSSyms(laneInx, ref symVal, ref symUnitCnt) == false)
                    return false;
                bitPosInUllong = bitPosInUllong | ((ulong)symVal << bitPosInUllongCnt);
                bitPosInUllongCnt += symUnitCnt;

                for (; bitPosInUllongCnt >= syncBitsPerUllong; bitPosInUllongCnt -= 3)
                {
                    if ((bitPosInUllong & syncPatMask) == m_syncPat)
                        return true;
                    bitPosInUllong = bitPosInUllong >> 3;
                    bitPos += 3;
                }
            }
        }

        /// <summary>
        /// With TGR enabled or applied to all packets, each segment repeats its length field plus 1
        /// times. So the defaults of 63, 0 and 0 give 64, 1 and 1 copies. Empty segments are
        /// skipped.
        /// </summary>
        public int AddPreamble(BitPack bp)
        {
            int err = 0;
            for (int i = 0; i < 3; ++i)
            {
                int repeatCnt = 1;
                if (m_tgrEnable || m_applyToNonTGRPkts)
                {
                    if (i == 0) repeatCnt = m_tgrPreLength + 1;
                    else if (i == 1) repeatCnt = m_tgrUserLength + 1; // full mode preamble
                    else if (i == 2) repeatCnt = m_tgrEndLength + 1; // full mode preamble
                }
                int bitCnt = 3 * m_preambleSymCnt[i];
                if (bitCnt > 0)
                {
                    for (int j = 0; j < repeatCnt; ++j)
                        if ((err = bp.AddData(m_preamblePat[i], bitCnt)) < 0)
                            return err;
                }
            }
            return 0;
        }

        public int AddSync(BitPack bp)
        {
            int err = 0;
            int bitCnt = 3 * m_syncSymCnt;
            if (bitCnt > 0)
                if ((err = bp.AddData(m_syncPat, bitCnt)) < 0)
                    return err;
            return 0;
        }

        public int AddSync1(BitPack bp)
        {
            int err = 0;
            int bitCnt = 3 * m_sync1SymCnt;
            if (bitCnt > 0)
                if ((err = bp.AddData(m_syncPat1, bitCnt)) < 0)
                    return err;
            return 0;
        }

        public int AddSync2(BitPack bp)
        {
            int err = 0;
            int bitCnt = 3 * m_sync2SymCnt;
            if (bitCnt > 0)
                if ((err = bp.AddData(m_syncPat2, bitCnt)) < 0)
                    return err;
            return 0;
        }

        public int AddSync3(BitPack bp)
        {
            int err = 0;
            int bitCnt = 3 * m_sync3SymCnt;
            if (bitCnt > 0)
                if ((err = bp.AddData(m_syncPat3, bitCnt)) < 0)
                    return err;
            return 0;
        }

        /// <summary>
        /// A postamble count of 0 adds nothing. With TGR, the default length of 31 gives 32 copies.
        /// </summary>
        public int AddPostamble(BitPack bp)
        {
            int err = 0;
            int bitCnt = 3 * m_postambleSymCnt; // postamble can be 0 if postamble is not allowed by SerDes
            if (bitCnt > 0)
            {
                int repeatCnt = m_tgrEnable || m_applyToNonTGRPkts ? (m_tgrPostLength + 1) : 1;
                for (int i = 0; i < repeatCnt; ++i)
                {
                    if ((err = bp.AddData(m_postamblePat, bitCnt)) < 0)
                        return err;
                }
            }
            return 0;
        }
    }

    [Serializable]
    public class CPhyTiming
    {
        public double m_maxSkewDelay; // observed max lane-to-lane delay  = MAX[abs(lane0-lane1),abs(lane0-lane2),abs(lane1-lane2)]
        public int m_maxSkewDelayUI; // max skew delay converted to UI units (to compare against m_serUI[LP])

        public string m_name;

        public int m_hsReplCnt;

        // Transition sequences are a series of LP states and timing.  Derived from VALTAVIK timing.
        // [1] = LPX number of state periods
        // [2] = HS_PREPARE number of state periods
        // [3] = HS_PREPARE number ns delay
        // [4] = HS_EXIT number of state periods
        // [5] = HS_EXIT number ns delay
        public int[] m_userSetInUI = new int[PARAM_CNT];   // [6] = [LPX, HS_PREPARE, HS_EXIT, TA_GO, TA_GET, WAKEUP]
        public int[] m_userSetInNs = new int[PARAM_CNT];   // [1] = not used (LPX)
        public int[] m_userSetInLPUI = new int[PARAM_CNT]; // [2] = not used (HS_PREPARE)
        // [4] = not used (HS_EXIT)
        public int[] m_serUI = new int[PARAM_CNT];  // [6]; actual count UI
        public double[] m_actual = new double[PARAM_CNT];  // [6]; m_actual = m_UI / m_HS...
        public int m_lpdtCmd = DPhyConst.LPDT_CMD; // same as configTest for DPHY
        public int m_lpdtCmdLen = 8; // 8 bits for CPhy, 6 bits for DPhy but the bitpack takes 8
        /// <summary>
        /// Index 0 applies to all lanes and indexes 1 to 3 to individual lanes. CopyTiming copies
        /// all four.
        /// </summary>
        public PreSyncPost[] m_preSyncPost = new PreSyncPost[4]; // 0 for all lanes, 1-3 for lanes 0-2

        public bool m_allLanesCommon = true;
        public bool[] m_default = new bool[4]; // tell cphy gen to use lane0's preSyncPost for all.
        public const int LPX_INX = 0;
        public const int HS_PREPARE_INX = 1;
        public const int HS_EXIT_INX = 2;
        public const int TA_GO_INX = 3;
        public const int TA_GET_INX = 4;
        public const int WAKEUP_INX = 5;
        public const int PARAM_CNT = 6;

        [OptionalField(VersionAdded = 0x00000002)]
        public bool m_disableHS000 = false;     // if true, SP: disable HS Mode 000 10-symbol SP

        public double m_hsBitRate;
        public double m_serBitRate;
        public double m_lpFreq;

        public CPhyTiming(string name, double hsBitRate, double lpFreq)
        {
            Init(name, hsBitRate, lpFreq);
        }

        public CPhyTiming(string name, CPhyTiming timing)
        {
            CopyTiming(timing);
            m_name = name;
        }

        public CPhyTiming(string name, double hsBitRate, double lpFreq, CPhyTiming timing)
        {
            CopyTiming(timing);
            m_name = name;
            ComputeActual(hsBitRate, lpFreq);
        }

        public override string ToString()
        {
            return m_name;
        }

        /// <summary>
        /// When the source's m_default is null, it is replaced on the source itself before copying.
        /// Derived UI counts are recomputed rather than copied.
        /// </summary>
        public void CopyTiming(CPhyTiming timing)
        {
            Array.Copy(timing.m_userSetInUI, m_userSetInUI, 6);
            Array.Copy(timing.m_userSetInLPUI, m_userSetInLPUI, 6);
            Array.Copy(timing.m_userSetInNs, m_userSetInNs, 6);

            m_name = timing.m_name;
            m_lpdtCmd = timing.m_lpdtCmd;
            m_lpdtCmdLen = timing.m_lpdtCmdLen;
            m_allLanesCommon = timing.m_allLanesCommon;
            m_maxSkewDelay = timing.m_maxSkewDelay;
            m_maxSkewDelayUI = timing.m_maxSkewDelayUI;
            m_disableHS000 = timing.m_disableHS000;
            if (timing.m_default == null)
                timing.m_default = new bool[4];
            Array.Copy(timing.m_default, m_default, m_default.Length);
            for (int i = 0; i < 4; ++i)
                m_preSyncPost[i] = new PreSyncPost(timing.m_preSyncPost[i]);
            ComputeActual(timing.m_hsBitRate, timing.m_lpFreq);
        }

        /// <summary>
        /// Bit rates, m_maxSkewDelayUI and m_disableHS000 are not compared.
        /// </summary>
        public bool IsEqual(CPhyTiming timing)
        {
            for (int i = 0; i < 6; ++i)
                if (timing.m_userSetInLPUI[i] != m_userSetInLPUI[i] ||
                    timing.m_userSetInNs[i] != m_userSetInNs[i] ||
                    timing.m_userSetInUI[i] != m_userSetInUI[i])
                    return false;
            if (timing.m_lpdtCmd != m_lpdtCmd || timing.m_lpdtCmdLen != m_lpdtCmdLen)
                return false;
            for (int i = 0; i < m_preSyncPost.Length; ++i)
            {
                if (!m_preSyncPost[i].IsEqual(timing.m_preSyncPost[i]))
                    return false;
            }
            if (timing.m_maxSkewDelay != m_maxSkewDelay)
                return false;
            if (timing.m_allLanesCommon != m_allLanesCommon)
                return false;
            for (int i = 0; i < timing.m_default.Length; ++i)
                if (timing.m_default[i] != m_default[i])
                    return false;
            return true;
        }

        public void Init(string name, double hsBitRate, double lpFreq)
        {
            
            m_userSetInUI[LPX_INX] = 0;  m_userSetInLPUI[LPX_INX] = 1; m_userSetInNs[LPX_INX] = 0;
            m_userSetInUI[HS_PREPARE_INX] = 0; m_userSetInLPUI[HS_PREPARE_INX] = 0; m_userSetInNs[HS_PREPARE_INX] = 50;
            m_userSetInUI[HS_EXIT_INX] = 0; m_userSetInLPUI[HS_EXIT_INX] = 0; m_userSetInNs[HS_EXIT_INX] = 120;
            m_userSetInUI[WAKEUP_INX] = 0; m_userSetInLPUI[WAKEUP_INX] = 0; m_userSetInNs[WAKEUP_INX] = 1000000; // 1 ms
            m_userSetInUI[TA_GO_INX] = 0; m_userSetInLPUI[TA_GO_INX] = 4; m_userSetInNs[TA_GO_INX] = 0;
            m_userSetInUI[TA_GET_INX] = 0; m_userSetInLPUI[TA_GET_INX] = 5; m_userSetInNs[TA_GET_INX] = 0;

            m_name = name;
            m_allLanesCommon = true;
            for (int i = 0; i < m_default.Length; ++i)
                m_default[i] = true;
            m_preSyncPost = new PreSyncPost[4];
            for (int i = 0; i < 4; ++i)
                m_preSyncPost[i] = new PreSyncPost(); // default syncpat for all lanes
            ComputeActual(hsBitRate, lpFreq);
        }

        /// <summary>
        /// Converts each parameter to serializer UI as UI/rate + LPUI/lpFreq + ns. Example: 50 ns
        /// at hsBitRate 1e9 with replCnt 2 gives serBitRate 2e9, so 100 serUI. m_actual then holds
        /// that rounded count back as seconds.
        /// </summary>
        public void ComputeActual(double hsBitRate, double lpFreq)
        {
            m_hsBitRate = hsBitRate;
            m_lpFreq = lpFreq;
            m_hsReplCnt = CPhyGenInst.GetBitRateRepl(hsBitRate);
            m_serBitRate = m_hsReplCnt * hsBitRate;
            // Must run after m_hsBitRate is set, because the skew-to-UI conversion uses it.
            SetMaxSkewDelay(m_maxSkewDelay);
            for (int i = 0; i < 6; ++i)
            {
                double sec = m_userSetInUI[i] / m_hsBitRate + m_userSetInLPUI[i] / m_lpFreq + m_userSetInNs[i] * 1e-9;
                m_serUI[i] = (int)Math.Round(m_serBitRate * sec);
                m_actual[i] = m_serUI[i] / m_serBitRate;
            }
        }

        public void SetMaxSkewDelay(double maxSkewDelay)
        {
            m_maxSkewDelay = maxSkewDelay;
            m_maxSkewDelayUI = TimeToUICeil(maxSkewDelay);
        }

        /// <summary>
        /// Rounds up, so any nonzero skew counts as at least one UI.
        /// </summary>
        public int TimeToUICeil(double time)
        {
            return (int)Math.Ceiling(time * m_hsBitRate);
        }

        public int TimeToUI(double time)
        {
            return (int)Math.Round(time * m_hsBitRate);
        }

        public double UIToTime(int UI)
        {
            return UI / m_hsBitRate;
        }

        public int TimeToSerUI(double time)
        {
            return (int)Math.Round(time * m_serBitRate);
        }

        public double SerUIToTime(int serUI)
        {
            return serUI / m_serBitRate;
        }

        /// <summary>
        /// Equal to dividing by m_hsReplCnt and rounding. Example: 7 serUI with a replication count
        /// of 2 gives Math.Round(3.5) = 4, since .NET rounds to even.
        /// </summary>
        public int SerUIToUI(int serUI)
        {
            return (int)Math.Round(serUI * m_hsBitRate / m_serBitRate);
        }

        public int UIToSerUI(int UI)
        {
            return (int)Math.Round(UI * m_serBitRate / m_hsBitRate);
        }

        /// <summary>
        /// When all lanes share one setting, no lane is checked. Otherwise lanes 1 to 3 must match
        /// lane 0's symbol counts, and each sync1 to sync3 count must be 0 or LONGEOT.
        /// </summary>
        public static int CheckLegal(CPhyTiming timing)
        {
            PreSyncPost stat = timing.m_preSyncPost[0];
            int laneCnt = timing.m_allLanesCommon ? 1 : 4;
            for (int lane = 1; lane < laneCnt; ++lane)
            {
                PreSyncPost lsst = timing.m_preSyncPost[lane];
                if (lane > 0)
                {
                    if (lsst.m_preambleSymCnt[0] != stat.m_preambleSymCnt[0])
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: start preamble for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_preambleSymCnt[1] != stat.m_preambleSymCnt[1])
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: user preamble for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_preambleSymCnt[2] != stat.m_preambleSymCnt[2])
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: end preamble for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_postambleSymCnt != stat.m_postambleSymCnt)
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: postamble for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_syncSymCnt != stat.m_syncSymCnt)
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: sync for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_sync1SymCnt != stat.m_sync1SymCnt)
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: sync1 for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_sync2SymCnt != stat.m_sync2SymCnt)
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: sync2 for lane {0} must have the same symbol count as lane 0", lane));
                    if (lsst.m_sync3SymCnt != stat.m_sync3SymCnt)
                        return ERR.RErr(-1, string.Format("CPhy Timing Error: sync3 for lane {0} must have the same symbol count as lane 0", lane));
                }
                if (lsst.m_sync1SymCnt != 0 && lsst.m_sync1SymCnt != (int)CPhyGenInstV10.SyncSymCnt.LONGEOT)
                    return ERR.RErr(-1, string.Format("CPhy Timing Error: sync1 for lane {0} must have 0 or 7 symbols", lane));
                if (lsst.m_sync2SymCnt != 0 && lsst.m_sync2SymCnt != (int)CPhyGenInstV10.SyncSymCnt.LONGEOT)
                    return ERR.RErr(-1, string.Format("CPhy Timing Error: sync1 for lane {0} must have 0 or 7 symbols", lane));
                if (lsst.m_sync3SymCnt != 0 && lsst.m_sync3SymCnt != (int)CPhyGenInstV10.SyncSymCnt.LONGEOT)
                    return ERR.RErr(-1, string.Format("CPhy Timing Error: sync1 for lane {0} must have 0 or 7 symbols", lane));
            }
            return 0;
        }
    }
}
