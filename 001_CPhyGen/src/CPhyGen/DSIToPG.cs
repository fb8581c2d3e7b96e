/*
 * Turns packet requests, single-packet plays and whole video sequences into a pattern-generator
 * program, then downloads and runs it on the instrument behind m_inst. Compile methods append HS
 * bursts, escape bursts, LP delays, SOT/EOT and sync records to the shared m_phyData accumulator.
 * DefineBlock turns those records into a named block, and CompileBlockAndSeqLine adds a sequence
 * line that plays it. A program is built in a fixed order: InitProgram for the first line, then
 * packet or video blocks, then AddLastLine and SaveSubLink for each sublink, then RestoreSubLink
 * and EndAndRunProgram. For DSI video, InitDSIVideoState sizes every blanking segment before the
 * per-line compile, while CSI lines use sizes already stored on VideoSupport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Holds one program under construction at a time. m_phyData is cleared with Init between
    /// blocks, so any method that calls Init discards records that have not yet gone through
    /// DefineBlock.
    /// </summary>
    class DSIToPG
    {
        /// <summary>
        /// Standard selectors compared with G.m_pgForm.m_standard; only DSI_STANDARD is tested in
        /// this file, where it decides whether EoTp packets and SOT/EOT are placed around packets
        /// and video.
        /// </summary>
        public const int DSI_STANDARD = 0;
        public const int CSI_STANDARD = 1;
        public const int GENERIC_STANDARD = 2;
        /// <summary>
        /// Packet-type codes dispatched by AddPktData and PlayPkt. Several of these values are also
        /// passed as plain numbers elsewhere in this file: WAIT_EXT_EVENT as an LP-delay command,
        /// LOOP_END as a sync code and a video format, and LP_DELAY_TO_POS_UI as a minimum
        /// serial-UI margin.
        /// </summary>
        public const int LP_PKT = 0;
        public const int HS_PKT = 1;
        public const int BTA_PKT = 2;
        public const int RESET_TRIGGER_PKT = 4;
        public const int TRIGGER1_PKT = 5;
        public const int TRIGGER2_PKT = 6;
        public const int TRIGGER3_PKT = 7;
        public const int CUSTOM_ESCAPE_PKT = 8;
        public const int LP_DELAY = 9;
        public const int ENTER_ULPS = 10;
        public const int WAIT_FOR_BTA = 12;
        public const int WAIT_EXT_EVENT = 16;
        public const int CMD_INSERTION_POINT = 18;
        public const int ASSERT_TRIG = 19;
        public const int LP_DELAY_TO_POS = 20;
        public const int MARK_ZERO_POS = 21;
        public const int PRBS9_SEQ = 22;
        public const int PRBS11_SEQ = 23;
        public const int PRBS18_SEQ = 24;
        public const int TGR_DATA_SEQ = 25;
        public const int TGR_SYM_SEQ = 26;
        public const int TGR_STATE_SEQ = 27;
        public const int FILE_COMMAND = 28;
        public const int LP_DELAY_UI = 30;
        public const int LP_DELAY_TO_POS_UI = 31;
        public const int LOOP_START = 32;
        public const int LOOP_END = 33;

        public const int MACRO_SUPPORT_MASK = 0x1000; // pkt type can be ORed with this flag to indicate pkt should be formatted for macro recording

        /// <summary>
        /// Set by SetHWConfig from a new HWConfig built from the caller's object; SetupInst sends
        /// it to the instrument through SendHWConfig.
        /// </summary>
        public HWConfig m_pgConfig = new HWConfig();
        /// <summary>
        /// Record accumulator that every compile step writes to; SetupInst reconfigures its link
        /// parameters and most compile paths clear it with Init.
        /// </summary>
        public CPhyData m_phyData;
        /// <summary>
        /// Last DUT response words read by ReadDUTResponse; ResetDUTCapture empties it before each
        /// run.
        /// </summary>
        public int[] m_DUTRespData = new int[0];

        public PELNOFENComm m_comm;
        public CPhyGenInst m_inst;

        /// <summary>
        /// Bit rate last applied by ChangeBitRate in SetupInst; ClkSettingsChanged compares against
        /// it, and it stays 0 until a clock reconfiguration succeeds.
        /// </summary>
        double m_lastHSBitRate = 0;

        int m_prevBlkExtraRecCnt;

        // hold last symbol states
        public const int PROGRAM_NOT_IN_HOLD_LAST_SYMBOL_TEST_STATE = 0;
        /// <summary>
        /// States for hold-last-symbol test mode: PlayPkt starts in the looping state when the
        /// packet loops and in the end state otherwise, and AdvanceHoldLastSymbolLoopingState moves
        /// looping to end.
        /// </summary>
        public const int PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_LOOPING_STATE = 1;
        public const int PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_END_STATE = 2;
        /// <summary>
        /// The current state is reloaded from the initial state on every EndAndRunProgram,
        /// including restarts, so a restarted program begins in the same state as its first run.
        /// </summary>
        public int m_holdLastSymbolTestModeProgramState = 0;
        public int m_initialHoldLastSymbolTestModeProgramState = 0;

        /// <summary>
        /// Serial UI room for an inserted command, set while compiling the blanking that waits for
        /// insertion. DefineAndSendInsertBlock rejects longer insert blocks when testFit and
        /// discard-during-insert are both on. A value of 0 comes from blanking-packet replacement,
        /// and then any non-empty insert fails that test.
        /// </summary>
        public int m_maxInsertSerUI = 0;

        /// <summary>
        /// Counter behind the "FrameN" labels and block names made by AddFrameToSeq; PlayVideo sets
        /// it back to 0 for each sublink.
        /// </summary>
        public int m_uniqueFrameNum = 0;

        /// <summary>
        /// Set through SetAbort; the video compile loops and WaitForPGDone poll it and return -114
        /// when it is set.
        /// </summary>
        public bool m_abort = false;

        /// <summary>
        /// Serial UI position recorded by MarkZeroPos or a MARK_ZERO_POS packet; LP_DELAY_TO_POS
        /// delays are measured from it.
        /// </summary>
        public int m_zeroSerUIPos = 0;

        /// <summary>
        /// Progress callback taking a message and a level; this file passes levels 0, 1, 2 and 4.
        /// When it is null, no progress is reported and NotifyError returns the original code.
        /// </summary>
        public Util.CallbackOORetI m_notify = null;

        ///////////////////////////////////////////////////////////////////////////////////////////////////
        // BLANKING COMPILATION
        public int CSICompileHBlankLP11(VideoSupport vp, int serUI, int LPCmd)
        {
            // Fills CSI blanking with one LP delay of serUI serial UI under command LPCmd, with
            // hold state 4095. When LPCmd is one of the insertion-wait codes (WAIT_EXT_EVENT or
            // 48), the vertical blanking length becomes m_maxInsertSerUI, which
            // DefineAndSendInsertBlock later tests an inserted command against. Returns the
            // negative status of AddSerLPDelay, or 0.
            int i;
            i = vp.m_phyData.AddSerLPDelay(4095, serUI, LPCmd);
            if (i < 0) return i;
            if (LPCmd == WAIT_EXT_EVENT || LPCmd == 48) m_maxInsertSerUI = vp.m_vblankSerUI;
            return 0;
        }

        public int CSICompileHBlankSeg(VideoSupport vp)
        {
            // Emits the horizontal-blanking part of a CSI line. This is an optional frame short
            // packet on the first vertical front porch line, then the blanking itself, then an
            // optional frame packet on the first active line, then a line packet when LS/LE is on.
            // Both flags come from the line indices that CSICompileVideoFrame stores in vp before
            // the call.
            bool firstActLine = vp.m_lineInx == vp.m_firstActLineInx;
            bool veryFirstLine = vp.m_lineInx == vp.m_firstVFPLineInx;
            int i;

            // insert FS SS before inserting FS/FE
            if (veryFirstLine)
            {
                // The frame number sent is the next frame index when frameIncr is set and 0
                // otherwise; for example, frameInx 2 with frameIncr sends 3.
                int nextFI = vp.m_frameTiming.frameIncr ? vp.m_frameInx + 1 : 0;
                i = vp.CompileShortHSPacket(nextFI, 1, true, true);
                if (i < 0) return i;
            }

            // Mode 2 sends an HS blanking packet of m_hblankPayloadBytes. Any other mode replaces
            // the blanking with LP11 and uses m_hblankSerUIWithFSFE on the two lines that also
            // carry a frame short packet.
            if (vp.m_frameTiming.HSyncBlankMode == 2)
            {
                i = vp.CompileHSBlankingPacket(vp.m_hblankPayloadBytes, true, true);
                if (i < 0) return i;
            }
            else
            {
                // LP11 replacement
                int hb = (veryFirstLine || firstActLine) ? vp.m_hblankSerUIWithFSFE : vp.m_hblankSerUI;
                i = CSICompileHBlankLP11(vp, hb, 0 /* NOP */);
                if (i < 0) return i;
            }


            // The first active line gets a short packet with code 0, numbered from the next frame
            // index like the one above, but sent after the blanking rather than before it.
            if (firstActLine)
            {
                int nextFI = vp.m_frameTiming.frameIncr ? vp.m_frameInx + 1 : 0;
                i = vp.CompileShortHSPacket(nextFI, 0, true, true);
                if (i < 0) return i;
            }

            if (vp.m_frameTiming.useLSLE) // if LSLE is used, need to send LE and LS
            {
                // Line numbers follow the same rule as frame numbers: m_lineInx + 1 when lineIncr
                // is set, else 0. This code 2 packet opens the line, and the line compilers close
                // it with code 3.
                int nextLI = vp.m_frameTiming.lineIncr ? vp.m_lineInx + 1 : 0;
                i = vp.CompileShortHSPacket(nextLI, 2, true, true);
                if (i < 0) return i;
            }

            return 0;
        }

        public int CSICompileVBlankLine(VideoSupport vp)
        {
            // Compiles one CSI vertical blanking line. It sends the shared horizontal blanking,
            // then either an HS blanking packet sized like an active payload (mode 2) or LP11 for
            // the rest of the line, then the closing line packet.
            int i;

            i = CSICompileHBlankSeg(vp); if (i < 0) return i;

            if (vp.m_frameTiming.VBlankMode == 2)
            {
                i = vp.CompileHSBlankingPacket(vp.m_actPayloadBytes, true, true); if (i < 0) return i;
            }
            else
            {
                // the first vertical front porch line waits for a command insertion
                int lpBlankCode = 0;
                // Only the first vertical front porch line carries a command-insertion wait: 48
                // when the form discards during insertion, WAIT_EXT_EVENT otherwise. Through
                // CSICompileHBlankLP11 this also sets m_maxInsertSerUI, while every other blanking
                // line uses command 0.
                if (vp.m_lineInx == vp.m_firstVFPLineInx)
                {
                    if (G.m_pgForm.m_discardDuringInsert)
                        lpBlankCode = 48;
                    else
                        lpBlankCode = WAIT_EXT_EVENT;
                }

                i = CSICompileHBlankLP11(vp, vp.m_vblankSerUI, lpBlankCode); if (i < 0) return i;
            }

            if (vp.m_frameTiming.useLSLE) // if LSLE is used, need to send LE and LS
            {
                int nextLI = vp.m_frameTiming.lineIncr ? vp.m_lineInx + 1 : 0;
                i = vp.CompileShortHSPacket(nextLI, 3, true, true);
                if (i < 0) return i;
            }
            return 0;
        }

        public int CSICompileActiveLine(VideoSupport vp)
        {
            // Compiles one CSI active line: horizontal blanking, then one long packet holding the
            // frame's line data sent as an HS burst, then the closing line packet.
            int i;

            i = CSICompileHBlankSeg(vp); if (i < 0) return i;

            byte[] activeLineData = null;
            int activeLineDataStart = 0;
            // Line data is taken from the frame pixels at m_actLineInx * bytesPerLine, so
            // CSICompileVideoFrame must have set m_actLineInx before this call.
            i = GetVideoLineData(vp.m_frameData, vp, vp.m_actLineInx, ref activeLineData, ref activeLineDataStart);
            if (i < 0) return i;
            List<int> pktSSS = new List<int>();
            // AddLongPkt writes into m_pktBuf from offset 0 and returns the end offset or a
            // negative error. pktSSS collects the segment start positions that AddHSBurst needs.
            int pktStart = G.m_dphyPkt.AddLongPkt(
                vp.m_VC, vp.m_standard, vp.m_frameData.dataType,
                activeLineData, activeLineDataStart, vp.m_actPayloadBytes,
                true, vp.m_scramble, vp.m_pktBuf, pktSSS, 0);
            if (pktStart < 0) return pktStart;
            int videoErr = vp.m_frameData.videoErr;
            if (videoErr > 0)
            {
                int lineNumErr = (videoErr >> 16) - 1;
                if (vp.m_actLineInx == lineNumErr)
                {
                    int bitInx = videoErr & 0xffff;
                    int byteInx = bitInx >> 3;
                    int bitPosInByte = bitInx & 7;
                    if (byteInx < vp.m_actPayloadBytes)
                        vp.m_pktBuf[G.m_dphyPkt.m_hsShortPktLen + byteInx] ^= (byte)(1 << bitPosInByte);
                }
            }
            // The burst covers the buffer up to pktStart, the end offset returned by AddLongPkt
            // above.
            i = vp.m_phyData.AddHSBurst(vp.m_pktBuf, pktSSS, pktStart, true, true);
            if (i < 0) return i;

            if (vp.m_frameTiming.useLSLE) // if LSLE is used, need to send LE and LS
            {
                int nextLI = vp.m_frameTiming.lineIncr ? vp.m_lineInx + 1 : 0;
                i = vp.CompileShortHSPacket(nextLI, 3, true, true);
                if (i < 0) return i;
            }
            return 0;
        }

        public int CSICompileVideoFrame(VideoSupport vp, bool verbose, int totalLines, ref int totalLineInx)
        {
            // Walks every line of one frame, sets vp.m_lineInx and vp.m_actLineInx (-1 on blanking
            // lines), and dispatches to the active or blanking compiler. Progress is reported in
            // 1% steps of totalLineInx over totalLines, which the caller carries across frames
            // through the ref argument.
            int i;
            int lastPct = 0;

            for (int lineInx = 0; lineInx < vp.m_frameTiming.VTotalLines; lineInx++)
            {
                bool activeLine = lineInx >= vp.m_firstActLineInx && lineInx < vp.m_firstVFPLineInx;
                vp.m_lineInx = lineInx;
                vp.m_actLineInx = activeLine ? lineInx - vp.m_firstActLineInx : -1;

                if (verbose && m_notify != null)
                {
                    int pct = (int)(100.0 * totalLineInx / totalLines);
                    if (pct >= lastPct + 1)
                    {
                        lastPct = pct;
                        m_notify("Compiling video frame(s) (" + lastPct.ToString() + "%)", 4);
                    }
                    totalLineInx++;
                }
                // Pumps the UI message loop once per line so a cancel can set m_abort; an abort
                // returns -114 partway through the frame.
                Application.DoEvents();
                if (m_abort) return ERR.RErr(-114, "");

                if (activeLine)
                    i = CSICompileActiveLine(vp);
                else
                    i = CSICompileVBlankLine(vp);
                if (i < 0) return i;
            }

            return 0;
        }

        public int CSICompileVideoSeq(VideoSupport vp, FrameData[] frameData, bool addToSeq)
        {
            // Compiles each frame in turn. With addToSeq, the accumulator is cleared first, and
            // after each frame AddFrameToSeq turns its records into a block before clearing again,
            // so frames never share records. Without addToSeq, all frames stay in m_phyData for
            // the caller, which is how CompileVideoSeqToMacro uses it.
            int i;
            int nFrames = frameData.Length;
            // Total used for progress only; for example, 3 frames of 750 lines give 2250.
            int totalLines = nFrames * vp.m_frameTiming.VTotalLines;
            int totalLineInx = 0;
            bool verbose = true;
    
            if (addToSeq) m_phyData.Init();

            for (int frameInx = 0; frameInx < nFrames; frameInx++)
            {
                vp.m_frameData = frameData[frameInx];
                vp.m_frameInx = frameInx;

                i = CSICompileVideoFrame(vp, verbose, totalLines, ref totalLineInx);
                if (i < 0) return i;

                if (addToSeq)
                {
                    i = AddFrameToSeq(vp, frameInx == (nFrames - 1));
                    if (i < 0) return i;

                    m_phyData.Init();
                }
            } // for frameInx
            return 0;
        }

        /**********************************************************************
         * DSI VIDEO COMPILATION
         *********************************************************************/

        // segInx - 0 hsync blanking
        // segInx - 1 hbp blanking
        // segInx - 2 hfp blanking
        // segInx - 3 vertical blanking line
        // segInx - 4 second half of an interlace vertical blanking line
        // segInx - 5 first half of an interlace vertical blanking line
        public int InitDSIVideoState(FrameTiming timing, FrameData fd, VideoSupport vp)
        {
            // Sizes the six DSI blanking segments of a line and stores them with SetSegInfo,
            // choosing an LP11 gap (mode 1) or a blanking packet (mode 2) for each. A timing mode
            // of 2 forces a packet, mode 1 forces LP11 and fails with a percentage when the gap is
            // too short, and other modes try LP11 before falling back to a packet. lineLenRealUI
            // is the UI for HTotalPix pixels at bitsPerPixel, rounded up. Returns 0 or the
            // ERR.RErr result.
            int lineLenRealUI = vp.m_phyData.UIInPktCeil(
                (int)(timing.HTotalPix) * fd.bitsPerPixel / 8);
            // use the ceil since we might be oversubscribing a little bit
            int lineLenUI = lineLenRealUI;
            if (timing.burstMode)
            {
                // In burst mode the line length comes from the line time and HS bit rate instead,
                // passed through UICeil7. The pixel count that fits in that many UI is compared
                // with HTotalPix, and a shortfall is written out as a percentage through ERR.RErr.
                lineLenUI = (int)(timing.lineTime * vp.m_phyData.m_timing.m_hsBitRate);
                lineLenUI = vp.m_phyData.UICeil7(lineLenUI);
                int burstBytes = vp.m_phyData.PktBytesInUITrunc(lineLenUI);
                int burstPix = 8 * burstBytes / fd.bitsPerPixel;
                if (burstPix < timing.HTotalPix)
                {
                    int pctErr = 100 * burstPix / timing.HTotalPix;
                    ERR.RErr(-1, "HS Sym Rate is too slow to implement the current video timing ("
                        + pctErr.ToString() + ")");
                }
            }

            // With EoTp enabled, each LP11 gap also pays for an EoTp short packet; otherwise this
            // term is 0.
            int shortPktLen = G.m_pgForm.m_enableEoTp ? G.m_dphyPkt.m_hsShortPktLenNonFirst : 0;

            int soteot = m_phyData.SOTEOTSerUI();
            int replCnt = m_phyData.m_hsReplCnt;
            // blankRegionRealUI is the serial-UI cost of leaving HS for LP11. It is the short
            // packet plus the optional EoTp packet, times the replication count, plus the SOT/EOT
            // serial UI.
            int blankRegionRealUI = m_phyData.UIInPktCeil(G.m_dphyPkt.m_hsShortPktLen + shortPktLen) * replCnt + soteot;

            // FIRST BLANK is the hsync blanking
            bool useHSyncBlank = timing.HSyncBlankMode != 2;
            int HSyncBlankTime = timing.HSyncPix;
            if (!timing.useSyncPulses) HSyncBlankTime += timing.HBackPorchPix;
            // The first blank covers HSync, plus HBP when sync pulses are off, scaled to the line.
            // For example, lineLenRealUI 2200 with HSync 44 of HTotal 2200 pixels gives 44 UI
            // before UIRound7.
            int firstBlankTimeUI = lineLenRealUI * HSyncBlankTime / timing.HTotalPix;
            firstBlankTimeUI = m_phyData.UIRound7(firstBlankTimeUI);
            int firstBlankTotalUI = firstBlankTimeUI * replCnt;
            int blankRegionUI = blankRegionRealUI;
            // if LP11 doesn't fit, fall back to a blanking packet
            if (firstBlankTotalUI < blankRegionUI + LP_DELAY_TO_POS_UI)
            {
                // An LP11 gap must exceed that cost plus LP_DELAY_TO_POS_UI serial UI. With LP11
                // forced, the message gives the fraction reached; for example, 60 serial UI
                // against 100 needed reports 60%.
                if (timing.HSyncBlankMode == 1)
                {
                    int pctOver = 100 * firstBlankTotalUI / (blankRegionUI + LP_DELAY_TO_POS_UI);
                    return ERR.RErr(-1, "Can't implement HSync blanking with LP11 ("
                        + pctOver.ToString() + "%)");
                }
                useHSyncBlank = false;
            }
            int firstBlankTotalBytes = m_phyData.PktBytesInUITrunc(firstBlankTimeUI);
            int firstBlankDescriptorBytes = G.m_dphyPkt.m_hsShortPktLen + G.m_dphyPkt.m_hsLongPktOvhNonFirst + G.m_dphyPkt.m_sync1SeqOvh;
            // Falling back to a packet also needs room for its descriptor: the short packet, the
            // non-first long-packet overhead and the sync overhead.
            if (!useHSyncBlank && firstBlankTotalBytes < firstBlankDescriptorBytes)
            {
                int pctOver = 100 * firstBlankTotalBytes / firstBlankDescriptorBytes;
                return ERR.RErr(-1, "Can't implement HSync blanking with blanking packet ("
                    + pctOver.ToString() + "%)");
            }

            // SECOND BLANK is before the active area, after sync
            bool useHBackPorchBlank = timing.HBPBlankMode != 2;
            int HBackPorchBlankTime = timing.HBackPorchPix;
            // Without sync pulses the back porch is already inside the first blank, so the second
            // blank is 0 UI. The packet-fit check below then does not apply, because that segment
            // has no bytes.
            if (!timing.useSyncPulses) HBackPorchBlankTime = 0;
            int secondBlankTimeUI = lineLenRealUI * HBackPorchBlankTime / timing.HTotalPix;
            if (!timing.useSyncPulses) secondBlankTimeUI = 0;
            else secondBlankTimeUI = m_phyData.UIRound7(secondBlankTimeUI);
            int secondBlankTotalUI = replCnt * secondBlankTimeUI;
            // if LP11 doesn't fit, fall back to a blanking packet
            if (secondBlankTotalUI < blankRegionUI + LP_DELAY_TO_POS_UI)
            {
                if (timing.useSyncPulses && timing.HBPBlankMode == 1)
                {
                    int pctOver = 100 * secondBlankTotalUI / (blankRegionUI + LP_DELAY_TO_POS_UI);
                    return ERR.RErr(-1, "Can't implement HBP blanking with LP11 ("
                        + pctOver.ToString() + "%)");
                }
                useHBackPorchBlank = false;
            }
            int secondBlankTotalBytes = m_phyData.PktBytesInUITrunc(secondBlankTimeUI);
            int secondBlankDescriptorBytes = G.m_dphyPkt.m_hsShortPktLen + G.m_dphyPkt.m_hsLongPktOvhNonFirst + G.m_dphyPkt.m_sync1SeqOvh;
            if (!useHBackPorchBlank && secondBlankTotalBytes > 0 && secondBlankTotalBytes < secondBlankDescriptorBytes)
            {
                int pctOver = 100 * secondBlankTotalBytes / secondBlankDescriptorBytes;
                return ERR.RErr(-1, "Can't implement HBP blanking with blanking packet ("
                    + pctOver.ToString() + "%)");
            }

            // THIRD BLANK is after the active area
            bool useHFrntPorchBlank = timing.HFPBlankMode != 2;
            // The active area must be a whole number of bytes. For example, 1366 pixels at 18 bits
            // is 24588 bits, or 3073.5 bytes, and is rejected.
            if (timing.HActivePix * fd.bitsPerPixel % 8 != 0)
            {
                return ERR.RErr(-1, "Error: HActive must be an integral number of bytes");
            }
            // Active bytes count the long-packet overhead, the pixel payload and the sync
            // overhead.
            int videoActiveBytes = G.m_dphyPkt.m_hsLongPktOvh + timing.HActivePix * fd.bitsPerPixel / 8 + G.m_dphyPkt.m_sync1SeqOvh;
            // With video format LOOP_END and a DSC image, option 100 sends the whole line as one
            // packet. Otherwise each chunk gets its own packet, and each extra packet adds one
            // non-first long-packet overhead; for example, 4 chunks add three.
            if (fd.videoFormat == LOOP_END && fd.dscImage != null)
            {
                vp.m_isDSC = true;
                if (G.m_pgForm.GetOption(100))
                {
                    vp.m_dscPktsPerLine = 1;
                    vp.m_dscPayloadLen = fd.dscImage.chunksPerLine * fd.dscImage.chunkSize;
                }
                else
                {
                    vp.m_dscPktsPerLine = fd.dscImage.chunksPerLine;
                    vp.m_dscPayloadLen = fd.dscImage.chunkSize;
                    videoActiveBytes += G.m_dphyPkt.m_hsLongPktOvhNonFirst * (vp.m_dscPktsPerLine - 1);
                }
            }
            
            // The third blank is what remains of the line after the first two blanks and the
            // active area. As LP11 it needs at least the SOT/EOT cost plus LP_DELAY_TO_POS_UI
            // serial UI.
            int videoActiveRealTimeUI = m_phyData.BytesInPktCeil(videoActiveBytes - G.m_dphyPkt.m_sync1SeqOvh + shortPktLen);
            int videoActiveRealTotalUI = m_phyData.UIInPktCeil(videoActiveBytes);
            int videoActiveTotalUI = m_phyData.UIInPktCeil(videoActiveRealTimeUI);
            int thirdBlankTimeUI = lineLenUI - firstBlankTimeUI - secondBlankTimeUI - videoActiveTotalUI;
            int thirdBlankTotalUI = thirdBlankTimeUI * replCnt;
            if (thirdBlankTotalUI < soteot + LP_DELAY_TO_POS_UI)
            {
                if (timing.HFPBlankMode == 1)
                {
                    // A negative remainder in burst mode means the active data does not fit the
                    // line time at this rate.
                    if (thirdBlankTimeUI < 0 && timing.burstMode)
                    {
                        return ERR.RErr(-1, "HS Sym Rate is too slow for video burst mode implementation");
                    }
                    else
                    {
                        int pctOver = 100 * thirdBlankTimeUI * replCnt / (soteot + LP_DELAY_TO_POS_UI);
                        return ERR.RErr(-1, "Can't implement HFP blanking with LP11 ("
                            + pctOver.ToString() + "%)");
                    }
                }
                useHFrntPorchBlank = false;
            }
            if (!useHFrntPorchBlank)
            {
                // When a blanking packet is used, the remainder is recomputed from
                // videoActiveRealTotalUI, the active size without the EoTp term.
                thirdBlankTimeUI = lineLenUI - firstBlankTimeUI - secondBlankTimeUI - videoActiveRealTotalUI;
                if (thirdBlankTimeUI < 0 && timing.burstMode)
                {
                    return ERR.RErr(-1, "HS Sym Rate is too slow for video burst mode implementation");
                }
            }
            // The third blanking packet gets the padding left by rounding videoActiveBytes up with
            // BytesInPktCeil, plus the bytes that fit in the remaining UI.
            int thirdBlankTotalBytes = m_phyData.BytesInPktCeil(videoActiveBytes) - videoActiveBytes +
                m_phyData.PktBytesInUITrunc(thirdBlankTimeUI);
            int thirdBlankDescriptorBytes = G.m_dphyPkt.m_hsLongPktOvh + G.m_dphyPkt.m_sync1SeqOvh;
            if (!useHFrntPorchBlank && thirdBlankTotalBytes < thirdBlankDescriptorBytes)
            {
                int pctOver = 100 * thirdBlankTotalBytes / thirdBlankDescriptorBytes;
                return ERR.RErr(-1, "Can't implement HFP blanking with blanking packet ("
                    + pctOver.ToString() + "%)");
            }

            // FOURTH BLANK -- vertical blanking line; if no sync pulses, occupies the whole line
            int fourthBlankTimeUI = lineLenUI;
            // A vertical blanking line spans the whole line, minus the first blank when sync
            // pulses are sent in it.
            if (timing.useSyncPulses) fourthBlankTimeUI -= firstBlankTimeUI;
            bool useVBlank = timing.VBlankMode != 2;
            int fourthBlankTotalBytes = m_phyData.PktBytesInUITrunc(fourthBlankTimeUI);
            int fourthBlankDescriptorBytes = G.m_dphyPkt.m_hsShortPktLen + G.m_dphyPkt.m_hsLongPktOvhNonFirst + G.m_dphyPkt.m_sync1SeqOvh;

            // FIFTH BLANK -- first half of the line, SIXTH BLANK -- the remainder
            int fifthBlankTimeUI = lineLenUI / 2;
            // For interlaced lines, the fifth segment is half a line by integer division (for
            // example, 2201 UI gives 1100), and the sixth is the rest of the vertical blanking
            // segment.
            int sixthBlankTimeUI = fourthBlankTimeUI - fifthBlankTimeUI;
            int sixthBlankTotalBytes = m_phyData.PktBytesInUITrunc(sixthBlankTimeUI);
            int fifthBlankTotalBytes = m_phyData.PktBytesInUITrunc(fifthBlankTimeUI);
            int fifthBlankDescriptorBytes = G.m_dphyPkt.m_hsShortPktLen + G.m_dphyPkt.m_hsLongPktOvhNonFirst + G.m_dphyPkt.m_sync1SeqOvh;

            // Kept for the burst-mode line-length check in DSICompileVideoSeq.
            vp.m_realUIPerLine = lineLenUI;
            vp.m_interlaced = fd.interlaced;

            // store the data for the individual video segments
            SetSegInfo(vp, 0, firstBlankTimeUI, blankRegionUI, firstBlankTotalBytes, firstBlankDescriptorBytes, useHSyncBlank);
            SetSegInfo(vp, 1, secondBlankTimeUI, blankRegionUI, secondBlankTotalBytes, secondBlankDescriptorBytes, useHBackPorchBlank);
            SetSegInfo(vp, 2, thirdBlankTimeUI, soteot, thirdBlankTotalBytes, thirdBlankDescriptorBytes, useHFrntPorchBlank);
            SetSegInfo(vp, 3, fourthBlankTimeUI, blankRegionRealUI, fourthBlankTotalBytes, fourthBlankDescriptorBytes, useVBlank);
            SetSegInfo(vp, 4, sixthBlankTimeUI, blankRegionRealUI, sixthBlankTotalBytes, fifthBlankDescriptorBytes, useVBlank);
            SetSegInfo(vp, 5, fifthBlankTimeUI, blankRegionRealUI, fifthBlankTotalBytes, fifthBlankDescriptorBytes, useVBlank);

            return 0;
        }
        public void SetSegInfo(VideoSupport vp, int segInx, int UI, int SerUIOvh, int pktBytes, int pktByteOvh, bool useLP11)
        {
            // Records a segment's mode and usable size for AddDSIBlanking. The LP11 length is the
            // segment UI times the replication count minus the LP11 cost. The packet payload is
            // the bytes that fit minus the descriptor bytes. For example, 100 UI at replication 2
            // with a cost of 40 leaves 160 serial UI of LP11.
            if (useLP11)
                vp.m_implSegBlankMode[segInx] = 1;
            else
                vp.m_implSegBlankMode[segInx] = 2;
            vp.m_segSerUIInLP11[segInx] = UI * m_phyData.m_hsReplCnt - SerUIOvh;
            vp.m_segBlankBytes[segInx] = pktBytes - pktByteOvh;
        }

        public int NotifyError(int errCode, string errMsg)
        {
            // With a callback, the message is shown there and -999 is returned so callers do not
            // report it again; without one, the original code is passed back and the message is
            // dropped.
            if (m_notify != null)
            {
                m_notify(errMsg, 0);
                return -999; // signals notification already made
            }
            return errCode;
        }

        public int AddDSIBlanking(int segInx, VideoSupport vp, int symCmd, byte[] pkt, List<int> pktSSS, int pktStart)
        {
            // Appends one blanking segment to a DSI line and returns the buffer offset where the
            // next packet starts. In packet mode it appends a long blanking packet to pkt. In LP11
            // mode it flushes the packets gathered so far as an HS burst, then adds EOT, an LP
            // delay of the segment's serial UI under symCmd, and SOT, and returns 0.
            if (vp.m_implSegBlankMode[segInx] == 2) // regular blanking packet
            {
                pktStart = G.m_dphyPkt.AddLongPkt(vp.m_VC, 0, DSIToPG.TGR_DATA_SEQ, vp.m_segBlankBytes[segInx], true, vp.m_scramble, pkt, pktSSS, pktStart);
                return pktStart;
            }

            int i;

            // EOT optimization
            if (G.m_pgForm.m_enableEoTp)
            {
                // With EoTp enabled, the HS burst ends with an EoTp short packet before the link
                // drops to LP11.
                byte[] eot = new byte[2] { 0xf, 0xf };
                pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0, 8, eot, eot.Length, true, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
            }

            // HS replacement, LP11 filler
            i = m_phyData.AddHSBurst(pkt, pktSSS, pktStart, false, false);
            if (i < 0) return i;
            // Clearing pktStart and pktSSS after the flush lets the caller reuse the same buffer.
            // The returned 0 also tells DSICompileActiveLine that no packets are pending.
            pktStart = 0; pktSSS.Clear();

            // first add the EOT
            i = m_phyData.AddEOT();
            if (i < 0) return i;

            i = m_phyData.AddSerLPDelay(4095, vp.m_segSerUIInLP11[segInx], symCmd);
            if (i < 0) return i;

            i = m_phyData.AddSOT();
            if (i < 0) return i;

            return pktStart;
        }

        public int GetVideoLineData(FrameData frameData, VideoSupport vp, int activeLineInx, ref byte[] pixBuf, ref int pixBufOff)
        {
            pixBuf = frameData.pixels;
            pixBufOff = activeLineInx * frameData.bytesPerLine;
            return 0;
        }

        public int DSICompileActiveLine(int syncCmdCode, int activeLineInx, FrameData frameData, VideoSupport vp)
        {
            // Builds one DSI active line in vp.m_pktBuf. It adds a sync short packet and the HSync
            // blanking; with sync pulses, a short packet 49 and the HBP blanking; the video packet
            // or DSC chunk packets; optional bit-error injection; then the HFP blanking. Whatever
            // stays in the buffer is flushed as an HS burst.
            int i;
            int pktStart = 0;
            int packCode = 0;

            // send block and line info
            byte[] pkt = vp.m_pktBuf;
            List<int> pktSSS = new List<int>();

            // add blank before hsync start
            pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0 // DSI
                , syncCmdCode, null, 0, true, pkt, pktSSS, pktStart);
            if (pktStart < 0) return pktStart;

            // Segment 0 is the HSync blank; in its LP11 form it flushes the sync packet and
            // returns 0.
            pktStart = AddDSIBlanking(0, vp, 0 /*NOP*/, pkt, pktSSS, pktStart);
            if (pktStart < 0) return pktStart;

            if (vp.m_frameTiming.useSyncPulses)
            {
                pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0, 49, null, 0, true, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
                // add blank after hsync end
                pktStart = AddDSIBlanking(1, vp, 0 /* NOP */, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
            }

            // select the video packet
            if (!G.m_dphyPkt.DSIVideoFormatToCmdCode(frameData.videoFormat, ref packCode)) return -108;

            // get the line data for this video line
            byte[] activeLineData = null;
            int activeLineDataStart = 0;
            i = GetVideoLineData(frameData, vp, activeLineInx, ref activeLineData, ref activeLineDataStart);
            if (i < 0) return i;

            // videoStart tracks the end of the video packets, while pktStart stays at their start
            // for the error injection.
            int videoStart = pktStart;
            List<int> videoPktSSS = new List<int>();
            if (vp.m_isDSC)
            {
                // DSC sends m_dscPktsPerLine packets of m_dscPayloadLen bytes each, stepping
                // through the line data; videoPktSSS keeps each packet's start offset.
                for (int ch = 0; ch < vp.m_dscPktsPerLine; ch++)
                {
                    videoPktSSS.Add(videoStart);
                    videoStart = G.m_dphyPkt.AddLongPkt(vp.m_VC, 0 /*dsi*/, packCode, activeLineData, activeLineDataStart,
                        vp.m_dscPayloadLen, true, vp.m_scramble,
                        pkt, pktSSS, videoStart);
                    if (videoStart < 0) return videoStart;
                    activeLineDataStart += vp.m_dscPayloadLen;
                }
            }
            else
            {
                videoStart = G.m_dphyPkt.AddLongPkt(vp.m_VC, 0 /*dsi*/, packCode, activeLineData, activeLineDataStart,
                    frameData.bytesPerLine, true, vp.m_scramble,
                    pkt, pktSSS, videoStart);
                if (videoStart < 0) return videoStart;
            }

            // error injection
            int videoErr = frameData.videoErr;
            // videoErr is packed as in the CSI path. The header offset depends on whether the
            // video packet was first in the buffer: m_hsShortPktLen when pktStart is 0, the
            // non-first length otherwise.
            if (videoErr > 0)
            {
                int lineNumErr = (videoErr >> 16) - 1;
                if (activeLineInx == lineNumErr)
                {
                    int bitInx = videoErr & 0xffff;
                    int byteInx = bitInx >> 3;
                    int bitPosInByte = bitInx & 7;
                    int shortPktLength = pktStart == 0 ? G.m_dphyPkt.m_hsShortPktLen : G.m_dphyPkt.m_hsShortPktLenNonFirst;
                    if (vp.m_isDSC)
                    {
                        // For DSC, the byte index is split into chunk and offset; with a 100-byte
                        // payload, byte 250 lands in chunk 2 at offset 50. A chunk index past the
                        // last packet skips the injection.
                        int activeLineDataIndexAdjust = byteInx / vp.m_dscPayloadLen;
                        byteInx -= activeLineDataIndexAdjust * vp.m_dscPayloadLen;
                        if (activeLineDataIndexAdjust < vp.m_dscPktsPerLine)
                        {
                            int videoPktStart1 = videoPktSSS[activeLineDataIndexAdjust];
                            if (activeLineDataIndexAdjust > 0)
                                shortPktLength = G.m_dphyPkt.m_hsShortPktLenNonFirst;
                            pkt[videoPktStart1 + shortPktLength + byteInx] ^= (byte)(1 << bitPosInByte);
                        }
                    }
                    else if (byteInx < frameData.bytesPerLine)
                        pkt[pktStart + shortPktLength + byteInx] ^= (byte)(1 << bitPosInByte);
                }
            }
            // The HFP blank is appended after the video, so it starts from videoStart.
            pktStart = AddDSIBlanking(2, vp, 0 /* NOP */, pkt, pktSSS, videoStart);
            if (pktStart < 0) return pktStart;
            i = m_phyData.AddHSBurst(pkt, pktSSS, pktStart, false, false);
            if (i < 0) return i;
            // AddSync1 is added only when the buffer still held packets after the HFP blank, which
            // happens when that segment was a blanking packet.
            if (pktStart > 0)
                i = m_phyData.AddSync1(false);
            return i;
        }

        public int DSICompileVBlankLine(int syncCmdCode, bool specialInterlace, FrameData frameData,
            VideoSupport vp)
        {
            // Builds one DSI vertical blanking line. It adds the sync short packet; with sync
            // pulses, the HSync blank and a short packet 49; then the rest of the line as vertical
            // blanking carrying hostCmd. For specialInterlace, the first part goes out with sync
            // code LOOP_END over segment 4, then the real sync code is sent with segment 5 as the
            // trailing half line.
            int i;
            byte[] pkt = vp.m_pktBuf;
            List<int> pktSSS = new List<int>(); // segment start samples
            int pktStart = 0;

            int hostCmd = 0; // NOP
            // Only a VSS line (code 1) waits for command insertion: with 48 when the form discards
            // during insertion, WAIT_EXT_EVENT otherwise. m_maxInsertSerUI becomes the LP11 length
            // of segment 3, or 5 on special interlace lines, or 0 when that segment is a blanking
            // packet.
            if (syncCmdCode == 1) // VSS
            {
                if (G.m_pgForm.m_discardDuringInsert)
                    hostCmd = 48;
                else
                    hostCmd = WAIT_EXT_EVENT;
                int hostCmdSeg;
                if (specialInterlace)
                    hostCmdSeg = 5; // need to skip the new pre-vblank
                else
                    hostCmdSeg = 3;
                if (vp.m_implSegBlankMode[hostCmdSeg] == 2) // blanking packet replacement
                    m_maxInsertSerUI = 0;
                else
                    m_maxInsertSerUI = vp.m_segSerUIInLP11[hostCmdSeg];
            }

            int hsSyncCmd = syncCmdCode;
            int hsBlankSeg = 3;
            if (specialInterlace)
            {
                hsSyncCmd = LOOP_END;
                hsBlankSeg = 4;
            }
            byte[] pkt2 = null;
            int pkt2Len = 0;
            // In 3D timing the VSS packet carries a two-byte payload: the fixed byte 0x08, then
            // the value from Build3DParam.
            if (vp.m_frameTiming.Is3D() && hsSyncCmd == 1)
            {
                pkt2 = new byte[2];
                pkt2[0] = 0x08; pkt2[1] = (byte)vp.m_frameTiming.Build3DParam();
                pkt2Len = 2;
            }
            pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0, hsSyncCmd, pkt2, pkt2Len, true, pkt, pktSSS, pktStart);
            if (pktStart < 0) return pktStart;

            if (vp.m_frameTiming.useSyncPulses)
            {
                pktStart = AddDSIBlanking(0, vp, 0 /* NOP */, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;

                pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0, 49, null, 0, true, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
            }

            // the host command lets a pending command insertion take place during this blanking
            pktStart = AddDSIBlanking(hsBlankSeg, vp, hostCmd, pkt, pktSSS, pktStart);
            if (pktStart < 0) return pktStart;

            if (specialInterlace)
            {
                // add in a new pre-blanking, short packet only
                pktStart = G.m_dphyPkt.AddShortPkt(vp.m_VC, 0, syncCmdCode, null, 0, true, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
                pktStart = AddDSIBlanking(5, vp, 0 /* NOP */, pkt, pktSSS, pktStart);
                if (pktStart < 0) return pktStart;
            }

            i = m_phyData.AddHSBurst(pkt, pktSSS, pktStart, false, false);
            if (i < 0) return i;

            // Flushes and adds AddSync1 under the same rule as the active line.
            if (pktStart > 0)
                i = m_phyData.AddSync1(false);
            if (i < 0) return i;

            return 0;
        }

        
        public int DSICompileVideoSeq(VideoSupport vp, FrameData[] frameData, bool addToSeq)
        {
            // Compiles a DSI video sequence. It sizes the segments from the first frame, checks
            // the vertical timing, and computes where the sync and active lines fall. It then
            // optionally sends a PPS and builds every line of every frame, and with addToSeq each
            // frame becomes its own block through AddFrameToSeq.
            int i;
            int activeLineInx = 0;

            int totalLineInx = 0, lastPct = 0, totalLines;

            int curFrameInx = 0;
            FrameData curFrameData = frameData[0];

            FrameTiming timing = vp.m_frameTiming;

            // compute the required information to packetize the video stream
            i = InitDSIVideoState(timing, frameData[0], vp);
            // Segment sizes are computed from frame 0 only and used for every frame. A sizing
            // error is shown through NotifyError using the message ERR left behind.
            if (i < 0) return NotifyError(i, ERR.m_errorMsg);

            // preliminary sanity checking
            if (vp.m_interlaced)
            {
                // Interlaced timing splits each vertical region between two fields, so the sync,
                // back porch and active counts must be even. The front porch must be odd, because
                // its extra line goes into the second field.
                if (timing.VSyncLines < 2 || (timing.VSyncLines & 1) != 0)
                    return NotifyError(-128,
                        "Error: VSync must be even and greater than zero in interlace mode (each field uses half)");
                if (timing.useSyncPulses && (timing.VBackPorchLines < 2 || (timing.VBackPorchLines & 1) != 0))
                    return NotifyError(-152,
                        "Error: VBackPorch must be even and greater than zero in interlace mode (each field uses half)");
                if (!timing.useSyncPulses && (timing.VBackPorchLines & 1) != 0)
                    return NotifyError(-152,
                        "Error: VBackPorch must be even in interlace mode (each field uses half)");
                if ((timing.VActiveLines & 1) != 0)
                    return NotifyError(-206,
                        "Error: active lines must be even in interlace mode (each field uses half)");
                if ((timing.VFrontPorchLines & 1) != 1)
                    return NotifyError(-206, "Error: VFrontPorch must be odd in interlace mode");
            }
            else
            {
                if (timing.VSyncLines < 1)
                    return NotifyError(-128, "Error: VSync must have at least one line");
                if (timing.useSyncPulses && timing.VBackPorchLines < 1)
                    return NotifyError(-152, "Error: VBackPorch must have at least one line in pulse mode");
            }


            // compute boundaries within a video frame
            totalLineInx = 0; totalLines = frameData.Length * timing.VTotalLines;
            int vSyncStartLine = 0;
            // Without sync pulses vSyncEndLine is -1, which no line index matches, so no VSE is
            // sent. The -1 defaults for the second field do the same in progressive mode.
            int vSyncEndLine = timing.useSyncPulses ? timing.VSyncLines : -1;
            int vActiveStart = timing.VSyncLines + timing.VBackPorchLines,
                vActiveEnd = vActiveStart + timing.VActiveLines;
            int vSyncStart2 = -1, vSyncEnd2 = -1, vActiveStart2 = -1, vActiveEnd2 = -1;
            if (vp.m_interlaced)
            {
                int linesPerVSync = timing.VSyncLines / 2,
                    linesPerVBackPorch = timing.VBackPorchLines / 2,
                    linesPerVActive = timing.VActiveLines / 2,
                    linesPerVForePorch = (timing.VFrontPorchLines - 1) / 2;
                vSyncEndLine = timing.useSyncPulses ? linesPerVSync : -1;
                vActiveStart = linesPerVSync + linesPerVBackPorch;
                vActiveEnd = vActiveStart + linesPerVActive;
                vSyncStart2 = vActiveEnd + linesPerVForePorch;
                vSyncEnd2 = timing.useSyncPulses ? vSyncStart2 + linesPerVSync : -1;
                vActiveStart2 = vSyncStart2 + linesPerVSync + linesPerVBackPorch + 1;
                vActiveEnd2 = vActiveStart2 + linesPerVActive;
            }

            if (addToSeq) m_phyData.Init();

            // send the picture parameter set ahead of compressed video
            if (vp.m_autoSendPPS && frameData[0].dataType == 11 && frameData[0].dscImage != null)
            {
                // The PPS is built from the "Picture Parameter Set" command definition on vp.m_VC
                // with the DSC image's PPS buffer, and sent as an HS packet ending in EOT. Then
                // SOT is added so the video starts in HS. It is sent only when frame 0 has data
                // type 11 and a DSC image, and any exception becomes an error return.
                List<int> ppsSSS = new List<int>();
                try
                {
                    Cmd ppsCmd = new Cmd();
                    ppsCmd.cmdDef = CmdDefs.FindCmdDef("Picture Parameter Set", vp.m_standard);
                    ppsCmd.argVals[0] = vp.m_VC.ToString();
                    ppsCmd.DTMode = 2;
                    ppsCmd.payload = frameData[0].dscImage.ppsBuf;
                    byte[] ppsPkt = null;
                    int ppsLen = 0;
                    G.m_pgForm.BuildArgList(ppsCmd, ref ppsPkt, ref ppsSSS, ref ppsLen);
                    i = AddPktData(HS_PKT, vp.m_VC, false, ppsPkt, ppsSSS, ppsLen, false, false, true);
                    if (i < 0) return i;
                    i = m_phyData.AddSOT();
                    if (i < 0) return i;
                }
                catch (Exception e)
                {
                    return ERR.RErr(-1, "Error: picture parameter set could not be sent (" + e.Message + ")");
                }
            }

            int lineStart = 0, segStart = 0;
            for (; curFrameInx < frameData.Length; curFrameInx++)
            {
                curFrameData = frameData[curFrameInx];

                for (int lineInx = 0; lineInx < timing.VTotalLines; lineInx++)
                {
                    // update the status
                    if (m_notify != null)
                    {
                        int pct = (int)(100.0 * totalLineInx / totalLines);
                        if (pct >= lastPct + 10) { lastPct = pct; m_notify("Compiling Video Frame(s) (" + lastPct.ToString() + "%)", 4); }
                        totalLineInx++;
                    }

                    // see if the user hit the cancel button
                    Application.DoEvents();
                    if (m_abort) return ERR.RErr(-114, "");

                    lineStart = segStart;
                    segStart = m_phyData.GetSerUIPos();
                    if (lineInx > 0)
                    {
                        int hlineLen = vp.m_lineSerUI;
                        if (timing.burstMode) hlineLen = vp.m_realUIPerLine * m_inst.m_hsRepl;
                        if (segStart - lineStart != hlineLen)
                            return ERR.RErr(-1, "DSICompileVideoSeq: internal error: inconsistent line lengths");
                    }

                    // evaluate what kind of line we're about to build
                    bool activeLine1 = lineInx >= vActiveStart && lineInx < vActiveEnd,
                        activeLine2 = lineInx >= vActiveStart2 && lineInx < vActiveEnd2;

                    // active line
                    if (activeLine1 | activeLine2)
                    {
                        if (vp.m_interlaced)
                        {
                            if (vp.m_frameTiming.topFieldFirst)
                            {
                                if (activeLine1) activeLineInx = 2 * (lineInx - vActiveStart);
                                else activeLineInx = 2 * (lineInx - vActiveStart2) + 1;
                            }
                            else
                            {
                                if (activeLine2) activeLineInx = 2 * (lineInx - vActiveStart2);
                                else activeLineInx = 2 * (lineInx - vActiveStart) + 1;
                            }
                        }
                        else activeLineInx = lineInx - vActiveStart;
                        // Active lines are compiled with sync code LOOP_END.
                        i = DSICompileActiveLine(LOOP_END, activeLineInx, curFrameData, vp);
                        if (i < 0) return i;
                    }
                    // blanking line
                    else
                    {
                        // specialInterlace marks the second field's VSS and VSE lines, which get
                        // the half-line split in DSICompileVBlankLine.
                        bool specialInterlace = lineInx == vSyncStart2 || lineInx == vSyncEnd2;
                        int syncCmd = 0;
                        // Sync code 1 goes on VSS lines, 17 on VSE lines, and LOOP_END on every
                        // other blanking line.
                        if (lineInx == vSyncStartLine || lineInx == vSyncStart2) syncCmd = 1; // VSS
                        else if (lineInx == vSyncEndLine || lineInx == vSyncEnd2) syncCmd = 17; // VSE
                        else syncCmd = LOOP_END;
                        i = DSICompileVBlankLine(syncCmd, specialInterlace, curFrameData, vp);
                        if (i < 0) return i;
                    }
                } // for lineInx
                if (addToSeq)
                {
                    i = AddFrameToSeq(vp, curFrameInx == (frameData.Length - 1));
                    if (i < 0) return i;
                    m_phyData.Init();
                }
            } // for curFrameInx
            return 0;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////

        internal DSIToPG(PELNOFENComm comm, CPhyGenInst inst)
        {
            // Keeps the comm link and instrument references and creates an empty record
            // accumulator.
            m_comm = comm; m_inst = inst;
            m_phyData = new CPhyData(1, 1);
        }



        public void SetNotify(Util.CallbackOORetI notify)
        {
            m_notify = notify;
        }

        public void SetAbort(bool abort)
        {
            // Passes the flag on to m_phyData as well, so its own long operations see it.
            m_abort = abort;
            m_phyData.SetAbort(abort);
        }

        public int CheckForInsertion(bool codeOnly, int msTimeOut)
        {
            // Polls the instrument every 10 ms until it reports the insert code (codeOnly, after
            // clearing the insert status) or a completed insertion, then returns 0. Returns -161
            // if msTimeOut expires first.
            if (codeOnly) m_inst.ResetInsertStatus();
            Timeout toutTimer = new Timeout(msTimeOut);
            bool cond;
            while (true)
            {
                if (toutTimer.Expired())
                    return ERR.RErr(-161, "Error: command insertion failed (insert code not found in program stream).");
                if (codeOnly)
                    cond = m_inst.SawInsertCode();
                else
                    cond = m_inst.SawDidInsert();

                if (cond)
                    break;

                Thread.Sleep(10);
            }
            return 0;
        }


        public int DefineAndSendInsertBlock(bool insertUsingHostMode, bool testFit)
        {
            // Builds the accumulated records into an insert block and hands it to the instrument;
            // returns -155 when m_phyData is not aligned. The block is written at UI position
            // serPos divided by the replication count; for example, 1400 serial UI at replication
            // 2 goes to 700.
            if (!m_phyData.IsAligned())
                return -155;

            int status;
            int serPos = m_phyData.GetSerUIPos();
            int pos = serPos / m_phyData.m_hsReplCnt;
            // The fit test compares the insert size with m_maxInsertSerUI; for example, 1500
            // against 1000 reports 150%. It sets ERR.m_errorMsg and m_errorCode directly and
            // returns -162.
            if (testFit && G.m_pgForm.m_discardDuringInsert && serPos > m_maxInsertSerUI)
            {
                // the inserted command doesn't fit into the available blanking
                ERR.m_errorMsg = "Command insertion failed -- inserted command is too long ";
                if (m_maxInsertSerUI > 0)
                {
                    double pctOver = 100 * serPos / m_maxInsertSerUI;
                    ERR.m_errorMsg += "(" + pctOver.ToString() + "%)";
                }
                ERR.m_errorCode = -162;
                return ERR.m_errorCode;
            }

            // Insertion is disabled while the block is rewritten. Records are 32 bytes, and the
            // insert covers records 0 to recCount - 1.
            m_inst.EnableInsert(false);

            status = m_phyData.BuildVecData(false, 0);
            if (status < 0) return status;

            int recCount = m_phyData.VecData.Length / 32;
            status = m_inst.WriteIBlk(m_phyData.VecData, 0, recCount, pos, true);
            if (status < 0) return status;

            status = m_inst.InitInsert(false, false, 0, recCount - 1, 1);
            if (status < 0) return status;

            status = m_inst.ResetAllStatus();
            if (status < 0) return status;

            // Host mode forces the insert at once; otherwise insertion is armed and polled with
            // the form's command timeout.
            if (insertUsingHostMode) return m_inst.ForceInsert();

            status = m_inst.EnableInsert(true);
            if (status < 0) return status;

            status = CheckForInsertion(false, G.m_pgForm.m_cmdTimeoutInMs);
            // Insertion stays enabled afterwards only when event timeouts are disabled and the
            // poll failed.
            if (!G.m_pgForm.m_disableEventTimeout || status == 0) m_inst.EnableInsert(false);

            return status;
        }

        public void ResetDUTCapture()
        {
            // Clears the stored response and enables the DUT response FIFO; EndAndRunProgram calls
            // this before every run.
            m_DUTRespData = new int[0];
            m_inst.EnableDUTResponseFifo(true);
        }

        public int SendHWConfig(HWConfig hwConfig)
        {
            // Sends the lane map, voltages, trigger pulse width, three event timeouts and four
            // lane delays, stopping at the first negative status. Returns 0 without sending
            // anything when G.m_serNum is 0.
            if (G.m_serNum == 0) return 0;

            int status;
            // must be first command done
            status = m_inst.SetLaneMap(hwConfig.laneMap);
            if (status < 0) return status;

            status = m_inst.SetVoltages(hwConfig);
            if (status < 0) return status;

            status = m_inst.SetTrigPulseWidth(hwConfig.trigPulseWidth);
            if (status < 0) return status;

            bool disableTimeouts = G.m_pgForm.m_disableEventTimeout;

            // With event timeouts disabled on the form, each timeout is written as 0.0 instead of
            // the configured value.
            double timeout = disableTimeouts ? 0.0 : hwConfig.BTAAckTimeout;
            status = m_inst.WriteBTAAckTimeOut(timeout);
            if (status < 0) return status;

            timeout = disableTimeouts ? 0.0 : hwConfig.BTAWaitTimeout;
            status = m_inst.WriteBTARespTimeOut(timeout);
            if (status < 0) return status;

            timeout = disableTimeouts ? 0.0 : hwConfig.ExtEvtTimeout;
            status = m_inst.WriteExtEvtTimeOut(timeout);
            if (status < 0) return status;

            // lane delays are clipped to the range 0 .. max skew delay
            double maxSkewDelay = 0.0;
            // The skew limit comes from the instrument while the PG runs and from the timing in
            // m_phyData otherwise; the delays for lanes 0 to 3 are clipped to it.
            if (m_inst.IsPGRunning())
                maxSkewDelay = m_inst.GetMaxSkewDelay();
            else
                maxSkewDelay = m_phyData.m_timing.m_maxSkewDelay;

            for (int i = 0; i < 4; i++)
            {
                double lim = Util.ClipVal(0.0, maxSkewDelay, hwConfig.delays[i]);
                status = m_inst.SetLaneDly(i, lim, true);
                if (status < 0) return status;
            }

            return 0;
        }

        public bool ClkSettingsChanged(double hsBitRate)
        {
            // Compares the exact double value with the rate last applied by SetupInst.
            return hsBitRate != m_lastHSBitRate;
        }

        public void SetHWConfig(HWConfig pgConfig)
        {
            // Replaces m_pgConfig with a new HWConfig built from the argument; SetupInst sends it.
            m_pgConfig = new HWConfig(pgConfig);
        }

        public CPhyTiming UpdateCPhyTiming(CPhyTiming timing)
        {
            // A null timing leaves the current timing as it is; either way, the timing in use is
            // returned.
            if (timing != null)
                m_phyData.SetTiming(timing);
            return m_phyData.GetTiming();
        }

        public int UpdateLinkParams(double lpClkFreq, CPhyTiming timing)
        {
            return m_phyData.UpdateLinkParams(lpClkFreq, timing);
        }

        public int SetupInstForInsert(CPhyTiming timing)
        {
            // Updates only the LP frequency and timing in m_phyData; no session or clock setup is
            // done.
            return UpdateLinkParams(timing.m_lpFreq, timing);
        }

        public int SetupInst(int laneCnt, int subLinkCnt, double hsBitRate, double lpClkFreq,
            bool reconfigClk, HWConfig hwConfig, CPhyTiming timing)
        {
            // Error -148 from CheckSession opens a new session and forces a clock reconfiguration,
            // whatever reconfigClk says.
            int i = m_inst.CheckSession();
            if (i < 0 && i == -148)
            {
                i = m_inst.NewSession();
                reconfigClk = true;
            }

            SetHWConfig(hwConfig);

            // Link parameters go into m_phyData before m_packedLPReplCnt is read below.
            m_phyData.SetLinkParams(laneCnt, subLinkCnt, G.m_dphyPkt.NewPHFmt, hsBitRate, lpClkFreq, timing);

            // m_lastHSBitRate changes only after ChangeBitRate succeeds.
            if (reconfigClk)
            {
                i = m_inst.ChangeBitRate(hsBitRate);
                if (i < 0)
                    return i;
                m_lastHSBitRate = hsBitRate;
            }

            i = m_inst.SetLPRepl(m_phyData.m_packedLPReplCnt);
            if (i < 0) return i;

            i = m_inst.SetLPHostPatternToAllLP11();
            if (i < 0) return i;

            // enable the channels
            int subLinkMask = 0;
            // Sublink mask bits: one sublink enables bit 0, and two use bits 0 and 1 for
            // single-lane sublinks and bits 0 and 2 otherwise. Three and four sublinks enable bits
            // 0 to 2 and 0 to 3; any other count leaves the mask at 0.
            if (subLinkCnt == 1)
            {
                subLinkMask = 1;
            }
            else if (subLinkCnt == 2)
            {
                if (laneCnt == 1)
                {
                    subLinkMask = 1 | (1 << 1);
                }
                else
                {
                    subLinkMask = 1 | (1 << 2);
                }
            }
            else if (subLinkCnt == 3)
            {
                subLinkMask = 1 | (1 << 1) | (1 << 2);
            }
            else if (subLinkCnt == 4)
            {
                subLinkMask = 1 | (1 << 1) | (1 << 2) | (1 << 3);
            }

            i = m_inst.SetSublinkMask(subLinkMask);
            if (i < 0) return i;

            // number of active lanes
            i = m_inst.SetActiveLaneCnt(laneCnt * subLinkCnt);
            if (i < 0) return i;

            // The stored hardware config goes out after the sublink mask and active lane count are
            // set.
            i = SendHWConfig(m_pgConfig);
            if (i < 0) return i;

            i = m_inst.ResetWaitEvtState();

            return 0;
        }

        public int WaitForPGDone(int msTimeOut)
        {
            // Polls every 1 ms until the PG waits at its end and returns 0, or returns -114 on
            // abort and -115 on timeout. Each pass reports which wait state the PG is in and pumps
            // the UI message loop.
            Timeout toutTimer = new Timeout(msTimeOut);
            while (true)
            {
                if (m_inst.IsWaitingAtEnd()) break;
                if (m_abort) return -114;
                if (m_notify != null)
                {
                    if (m_inst.IsWaitingBTAAck())
                        m_notify("Waiting for BTA Ack...", 2);
                    else if (m_inst.IsWaitingBTAResp())
                        m_notify("Waiting for BTA Response...", 2);
                    else if (m_inst.IsWaitingExtEvt())
                        m_notify("Waiting for external event...", 2);
                    else if (m_inst.IsWaitingHost())
                        m_notify("Waiting for host event...", 2);
                    else
                        m_notify("Running PG...", 2);
                }
                if (toutTimer.Expired())
                    return -115;
                Application.DoEvents();
                Thread.Sleep(1);
            }
            return 0;
        }

        // kick different processors out of waiting states
        public int PreStopFireEvents()
        {
            // Does nothing when the PG is idle. A PG waiting in ULPS gets a host event first, then
            // event bit 0x4000 is set and host exit is requested; the returned status is that of
            // SetEvents.
            if (m_inst.IsPGIdle()) return 0;
            if (m_inst.IsWaitingULPS())
                m_inst.HostEvent();
            int status = m_inst.SetEvents(0x4000);
            m_inst.SetHostExit(true);
            return status;
        }

        public int StopPG(int waitTimeoutInMs)
        {
            // After the pre-stop events, waits up to waitTimeoutInMs in 10 ms steps for the PG to
            // reach a wait state. It stops the PG whether or not that happened, reads the DUT
            // response, and returns the status of StopPG.
            if (m_inst.IsPGIdle()) return 0;
            PreStopFireEvents();
            Timeout toutTimer = new Timeout(waitTimeoutInMs);
            while (true)
            {
                if (m_inst.IsWaitingAtEnd() || m_inst.IsWaiting() || toutTimer.Expired()) break;
                Util.Sleep(10);
            }
            int status = m_inst.StopPG();
            ReadDUTResponse();
            return status;
        }

        public int ReadDUTResponse()
        {
            int status = 0;
            // Replaces m_DUTRespData with whatever the instrument returns.
            status = m_inst.ReadDUTResponse(out m_DUTRespData);
            return status;
        }

        public bool IsDUTResponseData()
        {
            int count = 0;
            if (m_inst.GetDUTResponseCount(ref count) < 0) return false; // let caller deal with the error
            return count > 0;
        }

        /**********************************************************************
         * PLAY PACKET
         *********************************************************************/

        public void ResetZeroPos()
        {
            m_zeroSerUIPos = 0;
        }

        public void MarkZeroPos()
        {
            // Records the current serial UI position as the origin for LP_DELAY_TO_POS delays.
            m_zeroSerUIPos = m_phyData.GetSerUIPos();
        }

        public bool IsInfLoopCntTGROrPRBS(int pktDataType, byte[] pkt)
        {
            // Checks the count word of a TGR packet at offset 0, or the word at offset 16 of a
            // PRBS packet. A 0 there makes PlayPkt force an HS-only loop.
            if ((pktDataType == TGR_DATA_SEQ || pktDataType == TGR_SYM_SEQ || pktDataType == TGR_STATE_SEQ)
                && Util.UnpackInt32(pkt, 0) == 0) return true;
            if ((pktDataType == PRBS9_SEQ || pktDataType == PRBS11_SEQ || pktDataType == PRBS18_SEQ)
                && Util.UnpackInt32(pkt, 16) == 0) return true;
            return false;
        }

        public int AddPktData(int pktDataType, int VC, bool BTA, byte[] pkt, List<int> pktSSS, int pktLen,
            bool init, bool enableSOT, bool enableEOT)
        {
            // Appends one packet or sequence element to m_phyData, after Init when init is set.
            // The order is: EoTp short packet, SOT, the element itself, EOT, then BTA. SOT and EOT
            // apply only to HS packets and the TGR/PRBS types; unknown types return -1. Integer
            // fields are read from pkt as 4-byte words.
            int standard = G.m_pgForm.m_standard;
            int[] seed = new int[4];
            int needEOT = 0;
            int prbsCnt = 0;
            int status = 0;

            if (init) m_phyData.Init();

            bool eotOpt = G.m_pgForm.m_enableEoTp;
            // For a DSI HS packet with EoTp and enableEOT, the EoTp packet is appended to pkt at
            // pktLen, and pktLen moves past it, so the HS burst below includes it.
            if (pktDataType == DSIToPG.HS_PKT && standard == DSIToPG.DSI_STANDARD && eotOpt && pktDataType == DSIToPG.HS_PKT && enableEOT)
            {
                byte[] eot = new byte[2] { 0xf, 0xf };
                pktLen = G.m_dphyPkt.AddShortPkt(VC, standard, 8, eot, eot.Length, true, pkt, pktSSS, pktLen);
                if (pktLen < 0) return pktLen;
            }

            int[] paySoTTypesThatCanNeedSoT =
            {
                HS_PKT,
                TGR_DATA_SEQ,
                TGR_STATE_SEQ,
                TGR_SYM_SEQ,
                PRBS9_SEQ,
                PRBS11_SEQ,
                PRBS18_SEQ
            };

            // SOT is added here only when enableSOT is set; PlayPkt passes false when looping in
            // HS only, because its first line already added SOT.
            if (enableSOT && paySoTTypesThatCanNeedSoT.Contains(pktDataType))
            {
                status = m_phyData.AddSOT();
                if (status < 0) return status;
            }

            if (pktDataType == HS_PKT)
            {
                status = m_phyData.AddHSBurst(pkt, pktSSS, pktLen, false, false);
            }
            else if (pktDataType == LP_PKT)
            {
                status = m_phyData.AddEscBurst(0x87, pkt, pktLen);
            }
            else if (pktDataType == BTA_PKT)
            {
                BTA = true; // just add the BTA sequence as we usually would, no payload
            }
            else if (pktDataType == WAIT_FOR_BTA)
            {
                status = m_phyData.AddBTA(true); // compile the bta response wait point, no outgoing BTA
            }
            else if (pktDataType == RESET_TRIGGER_PKT)
            {
                status = m_phyData.AddEscBurst(0x46, null, 0);
            }
            else if (pktDataType == TRIGGER1_PKT)
            {
                status = m_phyData.AddEscBurst(0xba, null, 0);
            }
            else if (pktDataType == TRIGGER2_PKT)
            {
                status = m_phyData.AddEscBurst(0x84, null, 0);
            }
            else if (pktDataType == TRIGGER3_PKT)
            {
                status = m_phyData.AddEscBurst(0x05, null, 0);
            }
            else if (pktDataType == CUSTOM_ESCAPE_PKT)
            {
                // A custom escape uses the first byte of pkt as its escape code.
                status = m_phyData.AddEscBurst(pkt[0], null, 0);
            }
            else if (pktDataType == MARK_ZERO_POS)
            {
                // MARK_ZERO_POS adds no records; it only moves the LP_DELAY_TO_POS origin.
                m_zeroSerUIPos = m_phyData.GetSerUIPos();
                status = 0;
            }
            else if (pktDataType == ENTER_ULPS)
            {
                // The ULPS duration is the first word of pkt.
                int duration = Util.UnpackInt32(pkt, 0);
                status = m_phyData.AddULPS(duration);
            }
            else if (pktDataType == TGR_DATA_SEQ)
            {
                // pick up extra transition limit (TGR only)
                prbsCnt = Util.UnpackInt32(pkt, 0);
                // pick up leader seed (TGR only)
                int leaderSeed = Util.UnpackInt32(pkt, 4);

                // TGR packets carry the transition count at offset 0 and the leader seed at offset
                // 4; the three TGR types differ only in the mode 0, 1 or 2 passed to AddTGR.
                status = m_phyData.AddTGR(0, leaderSeed, prbsCnt, pkt);
            }
            else if (pktDataType == TGR_SYM_SEQ)
            {
                // pick up extra transition limit (TGR only)
                prbsCnt = Util.UnpackInt32(pkt, 0);
                // pick up leader seed (TGR only)
                int leaderSeed = Util.UnpackInt32(pkt, 4);

                status = m_phyData.AddTGR(1, leaderSeed, prbsCnt, pkt);
            }
            else if (pktDataType == TGR_STATE_SEQ)
            {
                // pick up extra transition limit (TGR only)
                prbsCnt = Util.UnpackInt32(pkt, 0);
                // pick up leader seed (TGR only)
                int leaderSeed = Util.UnpackInt32(pkt, 4);

                status = m_phyData.AddTGR(2, leaderSeed, prbsCnt, pkt);
            }
            else if (pktDataType == PRBS9_SEQ)
            {
                // PRBS packets carry four seed words at offsets 0 to 12 and the EOT flag at 16;
                // PRBS9, 11 and 18 pass modes 0, 1 and 2.
                for (int i = 0; i < 4; i++)
                    seed[i] = Util.UnpackInt32(pkt, 4 * i);
                needEOT = Util.UnpackInt32(pkt, 16);

                status = m_phyData.AddPNSeq(0, seed, needEOT);
            }
            else if (pktDataType == PRBS11_SEQ)
            {
                for (int i = 0; i < 4; i++)
                    seed[i] = Util.UnpackInt32(pkt, 4 * i);
                needEOT = Util.UnpackInt32(pkt, 16);

                status = m_phyData.AddPNSeq(1, seed, needEOT);
            }
            else if (pktDataType == PRBS18_SEQ)
            {
                for (int i = 0; i < 4; i++)
                    seed[i] = Util.UnpackInt32(pkt, 4 * i);
                needEOT = Util.UnpackInt32(pkt, 16);

                status = m_phyData.AddPNSeq(2, seed, needEOT);
            }
            else if (pktDataType == FILE_COMMAND)
            {
                try
                {
                    // The form's abort-process state is set only while the file is read, and the
                    // finally block clears it even when AddFileCmd throws.
                    G.m_pgForm.SetAbortProcessState(true);

                    // Layout: a 4-byte path length, then that many bytes of path text.
                    int pathLen = Util.UnpackInt32(pkt, 0);
                    byte[] pathStr = new byte[pathLen];
                    Buffer.BlockCopy(pkt, 4, pathStr, 0, pathLen);
                    string path = pathStr.GetString();

                    status = m_phyData.AddFileCmd(path, true);
                }
                finally
                {
                    G.m_pgForm.SetAbortProcessState(false);
                }
            }
            else if (LP_DELAY == pktDataType || LP_DELAY_UI == pktDataType)
            {
                // Both LP delay codes carry the delay in serial UI at offset 0 and the hold state
                // at offset 4, and both use command 0.
                int serUIDelay = Util.UnpackInt32(pkt, 0);
                int holdState = Util.UnpackInt32(pkt, 4);
                status = m_phyData.AddSerLPDelay(holdState, serUIDelay, 0);
            }
            else if (LP_DELAY_TO_POS == pktDataType || LP_DELAY_TO_POS_UI == pktDataType)
            {
                int serUIToWait = Util.UnpackInt32(pkt, 0);
                int holdState = Util.UnpackInt32(pkt, 4);
                // The delay runs from the current position to m_zeroSerUIPos plus the requested
                // offset. For example, zero at 1000, offset 5000 and position 5990 leave 10 serial
                // UI, which is below LP_DELAY_TO_POS_UI. It then returns -108, with the extra time
                // needed in microseconds in ERR.m_errorMsg.
                int serUITarget = m_zeroSerUIPos + serUIToWait;
                int serUIPos = m_phyData.GetSerUIPos();
                int serUIDelay = serUITarget - serUIPos;
                if (serUIDelay < LP_DELAY_TO_POS_UI)
                {
                    double serUINeedTime = (LP_DELAY_TO_POS_UI - serUIDelay) / m_inst.m_serialBitRate * 1000000;
                    ERR.m_errorMsg = "Insufficient time for LP_DELAY_TO_POS.  Need an additional " + serUINeedTime.ToString("F1") + " us";
                    return -108;
                }
                else if (serUIDelay > 134217727)
                {
                    // Delays above 134217727 serial UI are rejected the same way, and the message
                    // reports the excess time.
                    double serUINeedTime = (serUIDelay - 134217727) / m_inst.m_serialBitRate * 1000000;
                    ERR.m_errorMsg = "Maximum time exceeded for LP_DELAY_TO_POS.  Period too long by " + serUINeedTime.ToString("F1") + " us";
                    return -108;
                }
                status = m_phyData.AddSerLPDelay(holdState, serUIDelay, 0);
            }
            else if (pktDataType == CMD_INSERTION_POINT)
            {
                // Insertion points carry an idle delay, a hold state and a stop flag; a stop flag
                // of 0 waits with WAIT_EXT_EVENT, and any other value uses 48.
                int idleDelay = Util.UnpackInt32(pkt, 0);
                int holdState = Util.UnpackInt32(pkt, 4);
                int stopPG = Util.UnpackInt32(pkt, 8);
                status = m_phyData.AddSerLPDelay(holdState, idleDelay, stopPG == 0 ? WAIT_EXT_EVENT : 48);
            }
            else if (pktDataType == ASSERT_TRIG)
            {
                int idleDelay = Util.UnpackInt32(pkt, 0);
                int holdState = Util.UnpackInt32(pkt, 4);
                int trigCmd = Util.UnpackInt32(pkt, 8);
                // The trigger command word is turned into the LP-delay command by
                // CPhySeg.EncodeTrigCmd.
                status = m_phyData.AddSerLPDelay(holdState, idleDelay, CPhySeg.EncodeTrigCmd(trigCmd));
            }
            else if (pktDataType == WAIT_EXT_EVENT)
            {
                int holdState = Util.UnpackInt32(pkt, 0);
                // Wait points use a fixed LP_DELAY_TO_POS_UI delay with command 2 and the hold
                // state from offset 0.
                status = m_phyData.AddSerLPDelay(holdState, LP_DELAY_TO_POS_UI, 2);
            }
            else
            {
                status = -1;
            }

            if (status < 0) return status;

            // EOT uses the same type list as SOT, so types outside it stay in LP.
            if (enableEOT && paySoTTypesThatCanNeedSoT.Contains(pktDataType))
            {
                status = m_phyData.AddEOT();
                if (status < 0) return status;
            }

            // BTA comes last, after any EOT; a BTA_PKT only sets this flag and adds no payload.
            if (BTA)
            {
                status = m_phyData.AddBTA(false);
                return status;
            }

            return status;
        }

        public int CheckLicense(bool compressOptionRequired)
        {
            // Returns -6 when compression is required and the license option check fails, and 0
            // otherwise; InitProgramOpen calls it with false.
            bool valid = false;
            if (compressOptionRequired && !License.CheckLicenseOption(G.m_serNum, 5, valid))
                return ERR.RErr(-6, "Error: instrument is not licensed for CSI compression");

            return 0;

        }

        public int GetSerUIPos()
        {
            return m_phyData.GetSerUIPos();
        }

        public int GetUIPos()
        {
            // UI position is the serial UI divided by the replication count; for example, 700
            // serial UI at replication 2 is 350.
            return m_phyData.GetSerUIPos() / m_phyData.m_hsReplCnt;
        }

        public int InitProgram(bool loop, bool addSOT)
        {
            // Opens and closes the first line in one call. Opening adds an initial LP11 block, an
            // optional external-event wait and optional SOT, and closing compiles them as
            // "FirstLine".
            int status = InitProgramOpen(addSOT);
            if (status < 0) return status;

            status = InitProgramClose(loop);
            return status;
        }

        public int InitProgramOpen(bool addSOT)
        {
            // Building needs an idle PG and returns -132 otherwise. Insertion is disabled and
            // status cleared before the program structures are reset.
            if (!m_inst.IsPGIdle())
                return -132;

            int status = CheckLicense(false);
            if (status < 0) return status;

            status = m_inst.EnableInsert(false);
            if (status < 0) return status;

            status = m_inst.ResetAllStatus();
            if (status < 0) return status;

            status = AddFirstLine(addSOT);
            return status;
        }

        public int InitProgramClose(bool loop)
        {
            // Compiles the records gathered since InitProgramOpen, so callers can add their own
            // records between the two steps.
            return CompileFirstLine(loop);
        }

        public int TryBuildVecData(bool addLP11IfReq, int extraRecCnt, ref byte[] vecData, ref int recCnt)
        {
            // Builds the records with extraRecCnt padding records and returns the bytes and the
            // record count at 32 bytes each. It detaches the bytes from m_phyData so that the next
            // attempt builds afresh.
            int bytesPerRecord = 32;

            int status = m_phyData.BuildVecData(addLP11IfReq, extraRecCnt);
            if (status < 0) return status;
            vecData = m_phyData.m_vecData;
            recCnt = vecData.Length / bytesPerRecord;
            m_phyData.m_vecData = null; // note that we aren't doing Init (phyData still holds saved state)
            return 0;
        }

        // build the block so that it has at least the minimum record count and an even number of records
        public int DefineBlock(string blockName, int loopCnt, bool addLP11IfReq)
        {
            // Produces a block of at least minRecCnt records with an even count, retrying the
            // build with padding. When fewer than 8 records are estimated, it first tries without
            // LP11 padding; for example, 3 records retry with one extra, and addLP11IfReq is used
            // only if that is still short.
            int status;
            byte[] vecData = null; int recCnt = 0;

            int minRecCnt = 4;

            if (m_phyData.EstRecCnt() < 8)
            {
                status = TryBuildVecData(false, 0, ref vecData, ref recCnt);
                if (status < 0) return status;
                if (recCnt < minRecCnt)
                {
                    status = TryBuildVecData(false, minRecCnt - recCnt, ref vecData, ref recCnt);
                    if (status < 0) return status;
                    if (recCnt < minRecCnt)
                    {
                        status = TryBuildVecData(addLP11IfReq, minRecCnt - recCnt, ref vecData, ref recCnt);
                        if (status < 0) return status;
                    }
                }
                else if ((recCnt & 1) == 1)
                {
                    // add one to get an even number
                    status = TryBuildVecData(addLP11IfReq, 1, ref vecData, ref recCnt);
                    if (status < 0) return status;
                }
            }
            else
            {
                status = TryBuildVecData(addLP11IfReq, 0, ref vecData, ref recCnt);
                if (status < 0) return status;
                if ((recCnt & 1) == 1)
                {
                    // add one to get an even number
                    status = TryBuildVecData(addLP11IfReq, 1, ref vecData, ref recCnt);
                    if (status < 0) return status;
                }
            }

            // sanity checking on the program size
            if (recCnt < minRecCnt)
                return ERR.RErr(-1, "DefineBlock: error PG block size is too small");

            // Both checks run after the retries; a block that is still too small or odd fails with
            // an error.
            if ((recCnt & 1) == 1)
                return ERR.RErr(-1, "DefineBlock: error PG block size can't be made with even number of records");

            // The block is registered under blockName with its full byte length.
            status = m_inst.DefineBlock(blockName, vecData, vecData.Length);
            if (status < 0) return status;

            return 0;
        }

        public int CompileBlockAndSeqLine(string label, string blockName, int loopCnt, int hostExit, bool addLP11IfReq)
        {
            // Defines the block from the current records, then adds a sequence line with that
            // label, loop count and host-exit value. The records are not cleared here, so callers
            // call Init afterwards.
            int status = DefineBlock(blockName, loopCnt, addLP11IfReq);
            if (status < 0) return status;

            // add the seq line
            status = m_inst.CompileSeqLine(label, blockName, loopCnt, hostExit);
            return status;
        }

        // conditional branch
        public int CompileBlockAndSeqLine(string label, string blockName, int loopCnt, int brEvent, bool polarity,
            string brLabel, int hostExit, bool addLP11IfReq)
        {
            // This variant's sequence line branches to brLabel on brEvent with the given polarity.
            int status = DefineBlock(blockName, loopCnt, addLP11IfReq);
            if (status < 0) return status;

            // add the seq line
            status = m_inst.CompileSeqLine(label, blockName, loopCnt, brEvent, polarity, brLabel, hostExit);
            return status;
        }

        public int AddGenFileBlock(bool init, string fn)
        {
            // Appends records parsed from generator file fn, after clearing the accumulator when
            // init is set.
            if (init) m_phyData.Init();
            RecParseArgs args = new RecParseArgs();
            return m_phyData.ReadGenFile(fn, args);
        }

        public int AddMinLP11Block(bool init)
        {
            if (init) m_phyData.Init();

            // Adds one LP11 record for each of MinBlockRecCount.
            for (int i = 0; i < m_inst.MinBlockRecCount(); i++)
            {
                int status = m_phyData.AddLPSingleSymRec(0xfff, 128, 0); // send to LP11 (hsd) and remain there (lasth) for min 3*128 = 384 UI
                if (status < 0) return status;
            }
            return 0;
        }

        public int AddFirstLine(bool addSOT)
        {
            // reset the program data structures
            m_inst.InitCompile();
            m_inst.InitSeq();

            // begin with an infinite loop
            int status = m_inst.CompileStartLoop(1);

            // initial LP11
            status = AddMinLP11Block(true);
            // The first block is the minimum LP11 run. With run-on-external-event it adds an LP11
            // wait with command 2, then SOT when addSOT is set. The records stay in m_phyData for
            // CompileFirstLine.
            if (status < 0) return status;

            // wait for external trigger event?
            if (G.m_pgForm.m_runPGOnExtEvt)
            {
                status = m_phyData.AddLPSingleSymRec(0xfff, LP_DELAY_TO_POS_UI, 2);
                if (status < 0) return status;
            }

            if (addSOT)
            {
                status = m_phyData.AddSOT();
                if (status < 0) return status;
            }

            return 0;
        }

        public int CompileFirstLine(bool loop)
        {
            // Turns the first-line records into "FirstBlock" and clears the accumulator. With
            // loop, it opens the main loop with CompileStartLoop(0) before any packet blocks are
            // added.
            int status = CompileBlockAndSeqLine("FirstLine", "FirstBlock", 1, 0, false);
            if (status < 0) return status;
            m_phyData.Init();

            if (loop)
            {
                status = m_inst.CompileStartLoop(0);
                if (status < 0) return status;
            }
            return 0;
        }

        public int AddEOT(bool needEOTPkt)
        {
            // make the last line go back into an EOT state
            int status;
            // For DSI, an EoTp short packet is sent in its own HS burst when needEOTPkt or EoTp is
            // enabled. EOT is added for every standard.
            if (G.m_pgForm.m_standard == DSI_STANDARD)
            {
                // send an EoT packet before transmitting EOT-LP11
                if (needEOTPkt || G.m_pgForm.m_enableEoTp)
                {
                    int pktStart = 0;
                    // 40-byte scratch buffer for the EoTp packet on virtual channel 0.
                    byte[] pkt = new byte[40];
                    List<int> pktSSS = new List<int>();
                    byte[] eot = new byte[2] { 0xf, 0xf };
                    pktStart = G.m_dphyPkt.AddShortPkt(0, 0, 8, eot, eot.Length, true, pkt, pktSSS, 0);
                    if (pktStart < 0) return pktStart;
                    status = m_phyData.AddHSBurst(pkt, pktSSS, pktStart, false, true);
                    if (status < 0) return status;
                }
            }

            status = m_phyData.AddEOT();
            return status;
        }

        public int AddLastLine(bool loop, bool addEOT, bool needEOTPkt, bool holdLastSymbolTestMode)
        {
            int status;

            // Closes the program. It ends the main loop with a conditional branch on event 14 to
            // "LastLine", builds the final block, points host exit at "LastLine", and adds a
            // terminating LP11 block.
            if (loop)
            {
                status = m_inst.PrepareEndLoop();
                if (status < 0) return status;

                status = m_inst.CompileCondBranch(14, true, "LastLine");
                if (status < 0) return status;

                status = m_inst.CompileEndLoop();
                if (status < 0) return status;
            }

            // "LastLine" gets loop count 0 in hold mode and 1 otherwise.
            int lastLineExtra = holdLastSymbolTestMode ? 0 : 1;

            if (holdLastSymbolTestMode)
            {
                // In hold mode, the current records become "BlockCmd2" with host exit 1, and the
                // last block then holds only HS symbol 0x200.
                status = CompileBlockAndSeqLine("", "BlockCmd2", 1, 1, false);
                if (status < 0) return status;
                m_phyData.Init();

                int symbol = 0x200;
                status = m_phyData.AddHoldHSSymbol(symbol);
                if (status < 0) return status;
            }
            else if (!holdLastSymbolTestMode)
            {
                // Without hold mode, the last block discards pending records, then adds optional
                // EOT, the minimum LP11 run and a final LP11 record with command 5.
                m_phyData.Init();

                if (addEOT)
                {
                    status = AddEOT(needEOTPkt);
                    if (status < 0) return status;
                }

                status = AddMinLP11Block(false);
                if (status < 0) return status;

                status = m_phyData.AddLPSingleSymRec(0xfff, LP_DELAY_TO_POS_UI, 5); // stay LP11
                if (status < 0) return status;
            }

            status = CompileBlockAndSeqLine("LastLine", "LastBlock", lastLineExtra, 0, false);
            if (status < 0) return status;

            // SetHostExitAddr gets the sequence index of "LastLine", found by label after that
            // line is compiled.
            int lastLabelIndex = m_inst.FindSeqLineIndex("LastLine");
            m_inst.SetHostExitAddr(lastLabelIndex);

            // "TermBlock" is built from a fresh LP11 run and compiled with loop count 0.
            status = AddMinLP11Block(true);
            if (status < 0) return status;

            // terminate the last NOP with a host exit
            status = CompileBlockAndSeqLine("", "TermBlock", 0, 0, false);
            if (status < 0) return status;

            return 0;
        }

        public int AddFrameToSeq(VideoSupport vp, bool lastFrame)
        {
            // Turns the current frame records into a block and sequence line named "FrameN",
            // played m_dupFrameCnt times with host exit 1.
            int status;
            int hostExit = 1;
            string nextLabel;
            string prevLabel = "Frame" + m_uniqueFrameNum.ToString();
            // make a new block for this frame
            m_uniqueFrameNum++;

            // with frame advance on external event, branch to the next frame when the event occurs
            if (vp.m_frameTiming.advanceFrameOnExtEvt)
            {
                // With frame advance on an external event, the line branches on event 0 to the
                // next frame's label. After the last frame, an extra line under that next label
                // replays the last block once, so the branch target exists; the counter then
                // advances twice. For example, last frame Frame2 branches to Frame3, which reuses
                // block Frame2.
                nextLabel = "Frame" + m_uniqueFrameNum.ToString();
                status = CompileBlockAndSeqLine(prevLabel, prevLabel, vp.m_dupFrameCnt, 0, true, nextLabel, hostExit, false);
                if (status < 0) return status;
                if (lastFrame)
                {
                    m_uniqueFrameNum++;
                    status = CompileBlockAndSeqLine(nextLabel, prevLabel, 1, hostExit, false);
                    if (status < 0) return status;
                }
            }
            else
            {
                status = CompileBlockAndSeqLine(prevLabel, prevLabel, vp.m_dupFrameCnt, hostExit, false);
                if (status < 0) return status;
            }
            return 0;
        }

        public int EndAndRunProgram(bool restart, int initialLastSymbolTestModeProgramState)
        {
            // Downloads and runs the built program, or writes it to a file instead. Returns 0
            // without action when G.m_serNum is 0, unless this is a first run to file.
            int status = 0;

            if (G.m_serNum == 0 && (!G.m_runToFile || restart))
                return 0;

            try
            {
                // With restart, the download is skipped and the loaded program runs again,
                // starting from the hold state saved on its first run.
                m_comm.QuietFPGA(0, false);

                if (!restart)
                {
                    if (G.m_runToFile)
                    {
                        m_inst.RunToFile(G.m_runToFileFn, G.m_runToFileAscii, G.m_runToFileMaxLen, G.m_pgForm.GetStandard());
                        return 0;
                    }
                    else
                    {
                        if (m_notify != null) m_notify("Downloading PG Data...", 1);
                        status = m_inst.Download();
                        if (status < 0) return status;

                        status = m_inst.WriteSeq();
                        if (status < 0) return status;

                        m_inst.SetMaxSkewDelay(m_phyData.GetTiming().m_maxSkewDelay);

                        m_initialHoldLastSymbolTestModeProgramState = initialLastSymbolTestModeProgramState;
                    }
                }

                m_holdLastSymbolTestModeProgramState = m_initialHoldLastSymbolTestModeProgramState;

                if (m_notify != null) m_notify("Running PG...", 0);
                m_inst.ClearEvents(0xffff); // get rid of any cached events
                m_inst.SetHostExit(false);
                ResetDUTCapture();
                // Before the run, cached events are cleared, host exit is released and DUT capture
                // is reset. On any negative status, the finally block stops the PG with a 1 ms
                // wait.
                status = m_inst.RunPG();
                if (status < 0) return status;
            }
            finally
            {
                // abort case if not done programming
                if (status < 0)
                    StopPG(1);
            }
            return 0;
        }

        public void AdvanceHoldLastSymbolLoopingState()
        {
            // Acts only in the looping state: it fires the pre-stop events and moves the state to
            // end.
            if (IsProgramInHoldLastSymbolLoopingState())
            {
                PreStopFireEvents();
                m_holdLastSymbolTestModeProgramState = DSIToPG.PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_END_STATE;
            }
        }

        public bool IsProgramInHoldLastSymbolLoopingState()
        {
            return m_holdLastSymbolTestModeProgramState == DSIToPG.PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_LOOPING_STATE;
        }

        public bool IsProgramInHoldLastSymbolEndState()
        {
            return m_holdLastSymbolTestModeProgramState == DSIToPG.PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_END_STATE;
        }

        public int PlayPkt(int pktDataType, int VC, bool BTA, byte[] pkt, List<int> pktSSS, int pktLen,
            bool loop, bool insertPkt, bool insertUsingHostMode)
        {
            // Routes either to InsertPkt, which adds to a running program, or to a new
            // single-packet program.
            if (insertPkt)
                return InsertPkt(pktDataType, VC, BTA, pkt, pktSSS, pktLen, insertUsingHostMode);
            else
                return PlayPkt(pktDataType, VC, BTA, pkt, pktSSS, pktLen, loop);
        }

        public int PlayPkt(int pktDataType, int VC, bool BTA, byte[] pkt, List<int> pktSSS, int pktLen,
            bool loop)
        {
            int status;
            // VALTAVIKData marks the TGR and PRBS types. Hold-last-symbol mode is kept only for
            // these and for HS packets.
            bool VALTAVIKData = pktDataType == PRBS9_SEQ || pktDataType == PRBS11_SEQ || pktDataType == PRBS18_SEQ
                || pktDataType == TGR_DATA_SEQ || pktDataType == TGR_SYM_SEQ || pktDataType == TGR_STATE_SEQ;
            bool fileCmd = pktDataType == FILE_COMMAND;
            // Looping in HS only keeps the link in HS across iterations: SOT moves into the first
            // line and EOT into the last line instead of around each packet.
            bool loopInHSOnly = G.m_pgForm.m_loopInHSOnly && pktDataType == HS_PKT;

            try
            {
                bool holdLastSymbolTestMode = G.m_pgForm.m_enableHoldLastSymbolTestMode;
                if (pktDataType != HS_PKT && !VALTAVIKData)
                    holdLastSymbolTestMode = false;

                // trigger generation
                bool infLoopCntTGROrPRBS = false;
                if (VALTAVIKData)
                {
                    CPhyTiming timing = m_phyData.GetTiming();
                    // TGR must be enabled in the pre/sync/post timing while compiling VALTAVIK data.
                    // The finally block always turns it off again.
                    for (int t = 0; t < timing.m_preSyncPost.Length; t++)
                        timing.m_preSyncPost[t].m_tgrEnable = true;

                    // A zero count in the TGR/PRBS packet forces an HS-only loop.
                    infLoopCntTGROrPRBS = IsInfLoopCntTGROrPRBS(pktDataType, pkt);
                    if (infLoopCntTGROrPRBS)
                    {
                        loop = true;
                        loopInHSOnly = true;
                    }
                }

                // Builds one complete program per sublink and saves each with its lane range
                // through SaveSubLink; RestoreSubLink is called after the loop, before the run.
                for (int subLink = 0; subLink < m_phyData.m_subLinkCnt; subLink++)
                {
                    status = InitProgram(loop, loopInHSOnly);
                    if (status < 0) return status;
                    m_phyData.Init();

                    // In hold mode without looping, the command block holds only an LP11 record,
                    // and the packet itself goes into the hold block below.
                    if (holdLastSymbolTestMode && !loop)
                        status = m_phyData.AddLPSingleSymRec(0xfff, 128, 0); // send to LP11 (hsd) and remain there (lasth) for min 3*128 = 384 UI
                    else
                        status = AddPktData(pktDataType, VC, BTA, pkt, pktSSS, pktLen, true, !loopInHSOnly, !loopInHSOnly);
                    if (status < 0) return status;

                    // add cmd block, with loop count = 1
                    bool booleanNeeded = !VALTAVIKData && !fileCmd;
                    // The command block plays once with host exit 1; LP11 padding is allowed
                    // except for TGR/PRBS and file commands.
                    status = CompileBlockAndSeqLine("", "BlockCmd", 1, 1, booleanNeeded);
                    if (status < 0) return status;

                    if (holdLastSymbolTestMode)
                    {
                        m_phyData.Init();

                        // add an infinite loop data/EOT block that we can exit from
                        if (!infLoopCntTGROrPRBS)
                        {
                            // The hold block repeats the packet with SOT but without EOT, then
                            // adds EOT with arguments (true, false). TGR/PRBS with a zero count
                            // skip the repeat.
                            status = AddPktData(pktDataType, VC, BTA, pkt, pktSSS, pktLen, true, true, false); // don't want EOT
                            if (status < 0) return status;
                        }
                        status = m_phyData.AddEOT(true, false);
                        if (status < 0) return status;
                    }

                    status = AddLastLine(loop, loopInHSOnly, loopInHSOnly, holdLastSymbolTestMode);
                    if (status < 0) return status;

                    // save sublink programming
                    m_inst.SaveSubLink(subLink * m_phyData.m_activeLaneCnt, m_phyData.m_activeLaneCnt, m_phyData.m_subLinkCnt);
                }

                // restore sublink programming
                m_inst.RestoreSubLink();

                // run PG
                int initialHoldLastSymbolTestModeProgramState = 0;
                // Hold mode starts in the looping state when the packet loops and in the end state
                // otherwise.
                if (holdLastSymbolTestMode)
                {
                    initialHoldLastSymbolTestModeProgramState = loop ?
                        DSIToPG.PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_LOOPING_STATE :
                        DSIToPG.PROGRAM_IN_HOLD_LAST_SYMBOL_TEST_END_STATE;
                }
                status = EndAndRunProgram(false, initialHoldLastSymbolTestModeProgramState);
            }
            finally
            {
                // Sets TGR enable back to false on every exit path, including early returns.
                if (VALTAVIKData)
                {
                    CPhyTiming timing = m_phyData.GetTiming();
                    for (int t = 0; t < timing.m_preSyncPost.Length; t++)
                        timing.m_preSyncPost[t].m_tgrEnable = false;
                }
            }

            return status;
        }

        public int InsertPkt(int pktDataType, int VC, bool BTA, byte[] pkt, List<int> pktSSS, int pktLen,
            bool insertUsingHostMode)
        {
            // Clears the accumulator, adds the packet with SOT and EOT, and sends it as an insert
            // block without the fit test.
            m_phyData.Init();
            int status = AddPktData(pktDataType, VC, BTA, pkt, pktSSS, pktLen, false, true, true);
            if (status < 0) return status;

            // build and send the insert buffer
            status = DefineAndSendInsertBlock(insertUsingHostMode, false);
            return status;
        }

        public int CompileVideoSeq(FrameTiming timing, FrameData[] frameData, bool addToSeq, int subLinkInx)
        {
            VideoSupport vp = new VideoSupport();
            // VideoSupport is set up from the form's standard, scramble and PPS options, frame 0's
            // bits per pixel, the timing, the shared accumulator and the sublink index.
            int status = vp.Init(G.m_pgForm.m_standard, G.m_pgForm.m_scramble, G.m_pgForm.m_autoSendPPS, frameData[0].bitsPerPixel, timing, m_phyData, subLinkInx, 0, 0);
            if (status < 0) return status;
            // DSI or CSI is chosen from the form's m_isDSI flag, not from the standard value.
            if (G.m_pgForm.m_isDSI)
            {
                status = DSICompileVideoSeq(vp, frameData, addToSeq);
            }
            else // CSI
            {
                status = CSICompileVideoSeq(vp, frameData, addToSeq);
            }
            return status;
        }

        public int CompileVideoSeqToMacro(FrameTiming timing, FrameData[] frameData, int subLinkInx)
        {
            int status;
            // Compiles the video into m_phyData without blocks, wrapped in SOT before and EOT with
            // an EoTp packet after when the standard is DSI.
            bool eot = G.m_pgForm.m_standard == DSI_STANDARD;
            if (eot)
            {
                status = m_phyData.AddSOT();
                if (status < 0) return status;
            }

            status = CompileVideoSeq(timing, frameData, false, subLinkInx);
            if (status < 0) return status;

            if (eot)
            {
                status = AddEOT(true);
                if (status < 0) return status;
            }

            return 0;
        }


        /// <summary>
        /// Plays the specified frames according to the timing specified.
        /// Wrapper for both CSI and DSI video modes.
        /// </summary>
        /// <param name="timing">FrameTiming structure</param>
        /// <param name="frameData">The frames to be played.</param>
        /// <param name="dupFrameCnt">Output frame duplication count.</param>
        /// <returns>Zero on success, negative error code otherwise.</returns>
        public int PlayVideo(FrameTiming timing, FrameData[] frameData, int dupFrameCnt)
        {
            int status = 0;
            // DSI video starts and ends in HS: InitProgram adds SOT, and AddLastLine adds EOT with
            // the EoTp packet.
            bool eot = G.m_pgForm.m_standard == DSI_STANDARD;
            for (int subLink = 0; subLink < m_phyData.m_subLinkCnt; subLink++)
            {
                // init for this sublink
                status = InitProgram(timing.continuous, eot);
                if (status < 0) return status;

                if (m_notify != null)
                {
                    if (m_phyData.m_subLinkCnt == 1)
                        m_notify("Building PG Data Block(s)...", 1);
                    else
                        m_notify("Building PG Data Block(s) for sublink " + subLink.ToString() + "...", 1);
                }

                // Frame labels restart at Frame0 for each sublink's program.
                m_uniqueFrameNum = 0;
                status = CompileVideoSeq(timing, frameData, true, subLink);
                if (status < 0) return status;

                // timing.continuous is the loop flag for both InitProgram and AddLastLine, so the
                // main loop is opened and closed together.
                status = AddLastLine(timing.continuous, eot, eot, false);
                if (status < 0)
                    return status;

                // save sublink programming
                m_inst.SaveSubLink(subLink * m_phyData.m_activeLaneCnt, m_phyData.m_activeLaneCnt, m_phyData.m_subLinkCnt);
            }

            // restore sublink programming
            m_inst.RestoreSubLink();

            // run PG
            return EndAndRunProgram(false, 0);
        }
    }
}
