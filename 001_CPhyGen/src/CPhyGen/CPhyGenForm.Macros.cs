/*
 * Turns a stored list of macro component commands into a pattern-generator program, and runs the
 * UI for editing that list, with helpers for RPC token lookup and script recording. PlayMacro
 * first looks for an infinite loop with FindMacroInfLoopSegment. Then, for each sublink, it opens
 * a program on m_dsiToPG, calls BuildMacro on one or two index ranges, compiles, adds the last
 * line and saves the sublink before running. BuildMacro walks the commands, expands finite
 * LOOP_START/LOOP_END blocks and uses BuildImagePayload to attach image or write-memory data and
 * size its partitions. It either gathers high-speed packets in a shared buffer or hands each
 * packet straight to m_dsiToPG. Editing state lives in m_macro, m_macroCmdList and m_macroChanged:
 * MacroStart fills them, the list-box buttons change the list and redisplay it, and MacroSave
 * leaves macro mode.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BelriTia;
using CustomControls;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        /// <summary>
        /// Attaches image bytes to cmd and reports where and how to send them. For write-memory
        /// commands the offset and length come from the File Offset and Write Len args; otherwise
        /// the video format is looked up, and USERFRAME files take offset and length from args 1
        /// and 2. A negative format means no image. With video mode in macros enabled, a
        /// non-write-memory image is left for BuildMacro to render as video. In both cases the
        /// method returns 0 without building frames; otherwise it returns 0 or a negative error
        /// code.
        /// </summary>
        public int BuildImagePayload(Cmd cmd, ref int byteOffset, ref int byteLen, ref int dstVideoFmt, ref int wmPartLen, ref FrameData[] frames)
        {
            int rc = 0;
            byteOffset = 0;
            byteLen = 0;
            // Decides the later branches: write-memory commands go on to partition sizing, while
            // others stop once the payload is set.
            bool wmCmd = cmd.IsWriteMemCmd(m_standard);

            if (wmCmd)
            {
                // Write-memory data uses the configured write-memory format rather than a format
                // derived from the file.
                dstVideoFmt = m_wmVideoFormat;

                ArgList cmdArgs = BuildBaseCmdArgList(cmd);

                if (cmdArgs.ParseIntRadixArg("File Offset", ref byteOffset) < 0)   // offset
                    return ERR.m_errorCode;

                if (cmdArgs.ParseIntRadixArg("Write Len", ref byteLen) < 0)        // len
                    return ERR.m_errorCode;
            }
            else
            {
                G.m_dphyPkt.GetVideoFormat(cmd, m_standard, m_rawIsBayer, ref dstVideoFmt);
                if (dstVideoFmt < 0)    // not an image file
                    return 0;

                // Case-insensitive prefix test; only these files carry an explicit byte window in
                // argVals[1] and argVals[2].
                if (cmd.fileName.ToUpper().StartsWith("USERFRAME"))
                {   // get image offset and length

                    if (!Util.ParseIntRadix(cmd.argVals[1], ref byteOffset))
                        return ERR.RErr(-1, "Can't parse Arg1 as integer byte offset: " + cmd.argVals[1]);

                    if (!Util.ParseIntRadix(cmd.argVals[2], ref byteLen))
                        return ERR.RErr(-1, "Can't parse Arg2 as integer byte length: " + cmd.argVals[2]);
                }
            }

            // if build image in buffer not required...
            if (!wmCmd && m_enableVideoModeInMacro && dstVideoFmt >= 0)
                return 0;

            // Cleared before BuildFrameData fills it with this command's single frame (frame count
            // 1).
            frames = null;

            rc = BuildFrameData(cmd, 1, dstVideoFmt, 0, false, false, 0, 0, 0,
                true, m_allowImageRescaling, false, m_frameTiming, ref frames);
            if (rc < 0)
                return rc;

            // The first frame's pixels become the payload, and the segment window is whatever was
            // parsed above (0 and 0 when no window was given).
            cmd.payload = frames[0].pixels;
            cmd.payloadSegLen = byteLen;
            cmd.payloadSegOff = byteOffset;

            // Non-write-memory commands need no partitioning, so wmPartLen stays as the caller
            // passed it.
            if (!wmCmd)
                return 0;

            // if next statement is false, all data can be sent in one Write Memory
            if (!m_wmPartEnable)
            {   // make it bigger than data - may be slightly bigger
                // BuildMacro uses a single partition whenever partitioning is off, so this value
                // only bounds that one segment's length.
                wmPartLen = 0xFFFF;
            }
            else if (frames[0].isBinary)
            {
                // Binary files skip the DSC and line-quantization rules and use the configured
                // partition length unchanged.
                wmPartLen = m_wmPartLen;
            }
            else if(dstVideoFmt == 33)      // DSC
            {
                // DSC partitions follow the compressed chunk layout, so a null dscImage is
                // reported as a build error.
                if (frames[0].dscImage == null)
                    return ERR.RErr(-1, "Error building DSC compressed frame");
                wmPartLen = frames[0].dscImage.chunkSize;
                if(!m_DSCConfig.oneChunkPerPacket)
                {
                    // Without one chunk per packet, a partition spans a whole line of chunks:
                    // chunkSize 500 with 4 chunks per line gives 2000 bytes.
                    wmPartLen = wmPartLen * frames[0].dscImage.chunksPerLine;
                }
            }
            else if(m_wmQuantToLineLenMultiple)
            {
                int lineLen = frames[0].bytesPerLine;
                if (lineLen == 0)
                    return ERR.RErr(-1, "Internal error: unknown pixel format");

                // Rounds down to whole lines: 1440-byte lines and m_wmPartLen 4096 give 1440 *
                // (4096 / 1440) = 1440 * 2 = 2880. A configured length below one line rounds to 0
                // and is rejected below.
                wmPartLen = lineLen * (m_wmPartLen / lineLen);

                if (wmPartLen == 0)
                    return ERR.RErr(-1, "Can't quantize WriteMemory partition length to multiple of line length");
            }
            else
            {
                wmPartLen = m_wmPartLen;
            }

            // if no write memory length, write entire file
            if (byteLen == 0)
                byteLen = frames[0].pixels.Length;

            return 0;
        }

        /// <summary>
        /// Creates a standalone non-packet command from the def found by code 9, with the delay in
        /// microseconds and the LP state as string args. BuildMacro uses it for the LP11 pad before
        /// a macro and for the gaps between write-memory partitions.
        /// </summary>
        public Cmd BuildLPDelayCmd(double dlyInUs, int LPState)
        {
            Cmd cmd = new Cmd();
            cmd.cmdDef = CmdDefs.FindNonPktCmdCmdDef(9);
            cmd.dcsCmdDef = null;
            cmd.argVals[0] = dlyInUs.ToString();
            cmd.argVals[1] = LPState.ToString();
            return cmd;
        }

        //
        // Build the macro command, macroStartInx identifies the start of the macro components for the case where there
        //          is an infinite loop assembled in multiple calls of this method. (There are seperate buildMacro 
        //          calls for the segment before the LOOP_START, the segment after the LOOP_START, and the segment after
        //          the LOOP_END.)
        //
        public int BuildMacro(Cmd macroCmd, int macroStartInx, int macroCnt, bool initLP11Pad, bool init, int subLinkInx)
        {
            // Builds macroCnt commands starting at macroStartInx into m_dsiToPG. Packets of type 1
            // are appended to payload/hdrFlds and flushed with AddHSAggPkt only when the next
            // command can't share the burst; everything else goes to AddPktData at once. init
            // stays true until the first data clears it and is passed by ref so the flushes can
            // clear it too. Errors are reported through PSError.
            int rc = 0, prevVC = 0, vc = 0, pktCmd = 0, bytesUsed = 0;
            int dcsCmd;
            Cmd xCmd = null, cmd = null, lpPadCmd = null, ppsCmd = null;
            ArgList cmdArgs = null;
            int macroInx = 0;
            List<int> hdrFlds = new List<int>();
            // A 32,000,000-byte aggregation buffer shared by all commands in this call and dropped
            // in the finally block.
            byte[] payload = new byte[32000000];
            FrameData[] frames = null;
            int videoFmt = 0;
            // With scrambling on DSI, BuildPkt is told to keep one short packet per HS burst.
            bool spPktPerHSBrst = m_scramble && m_isDSI;
            // loopStart holds the LOOP_START index and loopIter counts finished passes; loopCnt is
            // nonzero only while inside a finite loop.
            int loopStart = 0, loopIter = 0, loopCnt = 0;

            if (macroCnt == 0)                   // Can happen if macro consists only of a timestamp ("Set Leader Clock Frequency")
                return 0;

            // Set here and cleared in finally, so every exit, including early returns, restores
            // the abort state, the zero position and the status header.
            SetAbortProcessState(true);

            try
            {
                m_dsiToPG.ResetZeroPos();

                int macroEndInx = macroStartInx + macroCnt;
                // The last command of this range, not of the whole macro, decides whether the LP11
                // pad is kept; only a signal or run-script command keeps it.
                Cmd lastCmd = macroCmd.macroList[macroEndInx - 1];

                // the LP11 entry delay and end block don't apply to CCI macros so don't add them in that case
                if (lastCmd.cmdDef.cmdCode != CmdDefs.CMD_VALTAVIK_SIGNAL && lastCmd.cmdDef.cmdCode != CmdDefs.CMD_RUN_SCRIPT)
                    initLP11Pad = false;

                for (macroInx = macroStartInx; macroInx < macroEndInx; macroInx++)
                {
                    bool wmStartCmd = true;
                    bool sendPPS = false;
                    int wmPartLen = 0;
                    int wmPartOff = 0;
                    int wmByteOffset = 0;
                    int wmByteLen = 0;

                    if (initLP11Pad)
                    {
                        // Inserts the pad before the first real command. Decrementing macroInx
                        // makes the for loop revisit the same index, so macroList[macroStartInx]
                        // is still built on the next pass.
                        cmd = BuildLPDelayCmd(0.1/*us*/, 0xFFF);
                        initLP11Pad = false;
                        macroInx--;
                        // Set after the pad, so later timing is measured from the first non-pad
                        // data.
                        m_dsiToPG.MarkZeroPos();    // make LP11 time relative to first non-init data
                    }
                    else
                    {
                        // Works on a new Cmd built from the stored one; BuildImagePayload later
                        // writes payload fields into this instance.
                        cmd = new Cmd(macroCmd.macroList[macroInx]);
                    }

                    if (cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
                    {
                        // Parameter-type signals are applied at once through the RPC handler and
                        // add nothing to the program stream.
                        if (cmd.cmdDef.nonPktCmd.IsFlagSet(TOKEN_TYPE_DPHY_PARAMETER_TYPE))
                        {
                            byte[] noUse = null;
                            // Masks off flag bit 0x1000 (the shared CmdDef keeps it) so that only the parameter
                            // code is passed to the RPC handler.
                            int paramCmd = cmd.cmdDef.nonPktCmd & ~0x1000;
                            rc = UIProcessRPCCmd(paramCmd, cmd.payload, out noUse);

                            if (rc == 0)
                            {
                                // After these two parameter codes, the link parameters are updated
                                // again from m_lpClkFreq and m_CPhyTiming.
                                if (paramCmd == 513 || paramCmd == 519)
                                    rc = m_dsiToPG.UpdateLinkParams(m_lpClkFreq, m_CPhyTiming);
                            }

                            // Success skips to the next command; any failure ends the whole build.
                            if (rc >= 0)
                                continue;

                            PSError(rc, "Error adding macro command #" + (macroInx + 1) + 
                                " (" + cmd.name + ") to macro.\n   (" + ERR.m_errorMsg + ")");
                            return -1;
                        }

                        // Finite loops only: nesting, an unparsable count and a count of 0 or less
                        // are all rejected. PlayMacro passes index ranges that leave out the
                        // infinite loop's start and end markers.
                        if (cmd.cmdDef.nonPktCmd == TOKEN_TYPE_3D_MODE) //Loop start command
                        {
                            if (loopCnt != 0)      // detect loop on top of loop
                            {
                                PSError(rc, "Error adding macro command #" + (macroInx + 1) +
                                    " (" + cmd.name + ") to macro.\n   (" + "LOOP_START encountered while already in loop" + ")");
                                return -1;
                            }

                            if (!Util.ParseIntRadix(cmd.argVals[0], ref loopCnt))
                            {
                                PSError(rc, "Error adding macro command #" + (macroInx + 1) +
                                    " (" + cmd.name + ") to macro.\n   (" + "Can't loop count argument as integer" + ")");
                                return -1;
                            }
                            if (loopCnt <= 0)
                            {
                                PSError(rc, "Error adding macro command #" + (macroInx + 1) +
                                    " (" + cmd.name + ") to macro.\n   (" + "Loop count must be greater then 0 for inserted or measured macros" + ")");
                                return -1;
                            }
                            // Only the index is stored; the body is not copied, so each pass
                            // rebuilds it from macroList.
                            loopStart = macroInx;
                            loopIter = 0;
                            continue;
                        }

                        if (cmd.cmdDef.nonPktCmd == 33) //Loop end command
                        {
                            if (loopCnt == 0)      // loop end w/o loop start
                            {
                                PSError(rc, "Error adding macro command #" + (macroInx + 1) +
                                    " (" + cmd.name + ") to macro.\n   (" + "LOOP_END encountered without LOOP_START" + ")");
                                return -1;
                            }

                            // Jumping to loopStart lets the for increment land on the first body
                            // command. With loopCnt 3, loopIter becomes 1, then 2 (jumping back
                            // each time), then 3, which ends the loop, so the body is built three
                            // times.
                            if (++loopIter < loopCnt)
                            {
                                macroInx = loopStart;
                                continue;
                            }

                            // The finally block checks for loopCnt back at 0 to detect an
                            // unterminated loop.
                            loopCnt = 0;
                            continue;
                        }
                    }

                    bool wmCmd = cmd.IsWriteMemCmd(m_standard);
                    // For commands with no image file it returns early with videoFmt negative and
                    // the payload untouched.
                    rc = BuildImagePayload(cmd, ref wmByteOffset, ref wmByteLen, ref videoFmt, ref wmPartLen, ref frames);
                    if (rc < 0)
                        return rc;

                    int img_partitions = 1;               // image partition count
                    if (wmCmd)
                    {
                        wmPartOff = wmByteOffset;

                        if (m_wmPartEnable)
                        {
                            // Ceiling division: 10000 bytes in 4096-byte parts gives 1 + 9999/4096
                            // = 3 partitions.
                            img_partitions = 1 + (wmByteLen - 1) / wmPartLen;

                            if (m_wmPartInterval > 0)
                            {   // partitions sent as (payload, delay, payload, delay, ..., payload)
                                // Adds one delay slot between each pair, so 3 payload parts become
                                // 5 iterations, and the odd iterations are delays.
                                img_partitions += img_partitions - 1;
                            }
                        }

                        // Decides whether the first partition goes out as a start; when the
                        // command is not a start, every partition is sent as a continue.
                        wmStartCmd = cmd.dcsCmdDef.DCSCmd == 0x2C;     // write_memory_start
                        lpPadCmd = BuildLPDelayCmd(m_wmPartInterval, 0xFFF);

                        // The PPS goes only ahead of a start command carrying a DSC frame, and not
                        // when videoFmt is 1000.
                        if (wmStartCmd && videoFmt != 1000 && m_autoSendPPS && frames != null && frames[0].videoFormat == 33)
                        {   // send the DSC picture parameter set ahead of the compressed image
                            // sendPPS is set last, so any exception while preparing the PPS leaves
                            // it false and the image is sent without it.
                            try
                            {
                                ppsCmd = new Cmd();
                                ppsCmd.cmdDef = CmdDefs.FindCmdDef("Picture Parameter Set", m_standard);
                                ppsCmd.argVals[0] = cmd.argVals[0];
                                ppsCmd.DTMode = cmd.DTMode;
                                ppsCmd.payload = frames[0].dscImage.ppsBuf;
                                sendPPS = true;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Iteration -1 sends the PPS before partition 0. Every other iteration is a
                    // payload partition or, when an interval is set, an odd-numbered delay.
                    for (int img_part_iter = sendPPS ? -1 : 0; img_part_iter < img_partitions; img_part_iter++)
                    {
                        string str;
                        int macroLen = macroCmd.macroList.Count;

                        if (macroLen > 1)
                            str = "Building macro component command #" + macroInx + " of " + macroLen;
                        else
                            str = "Building macro component command";

                        if(img_partitions > 1)
                            str += " (partition " + img_part_iter + " of " + img_partitions + ")";

                        if (loopCnt != 0)
                            str += " (iteration " + (loopIter + 1) + " of " + loopCnt + ")";

                        // m_updateStatusHdr prefixes progress messages for this command and is
                        // cleared in finally.
                        G.mainFrm.Status(str);
                        m_updateStatusHdr = str + ":    ";

                        xCmd = cmd;

                        if (img_part_iter == -1)
                            xCmd = ppsCmd;
                        else if (wmCmd)
                        {
                            if (m_wmPartInterval > 0 && (img_part_iter & 1) == 1)
                            {   // delay between partitions
                                xCmd = lpPadCmd;
                            }
                            else
                            {
                                xCmd = new Cmd(cmd);
                                if (img_part_iter > 0)
                                    xCmd.hdrSetFlags = 0;       // no header flags on 2nd & more partitions

                                if (img_part_iter == 0 && wmStartCmd)
                                    dcsCmd = 0x2C;              // write_memory_start
                                else
                                    dcsCmd = 0x3C;              // write_memory_continue

                                xCmd.dcsCmdDef = CmdDefs.FindLongWriteDCSCmdDef(dcsCmd);
                                xCmd.payloadSegOff = wmPartOff;
                                xCmd.payloadSegLen = wmPartLen;
                                // Clips the last segment to the requested window. With offset 0,
                                // length 10000 and parts of 4096, segments start at 0 and 4096
                                // with 4096 bytes each, and at 8192 with 1808 bytes.
                                if (wmPartOff + wmPartLen >= wmByteOffset + wmByteLen)
                                    xCmd.payloadSegLen = wmByteOffset + wmByteLen - wmPartOff;
                                // Advanced only on payload iterations, never on delays, so the
                                // segment offsets stay contiguous.
                                wmPartOff += wmPartLen;
                            }
                        }

                        cmdArgs = BuildBaseCmdArgList(xCmd);

                        vc = 0;
                        rc = cmdArgs.ParseIntRadixArg("VC", false, ref vc);
                        if (rc < 0)
                            return rc;

                        // Signals use their non-packet code as the packet type; other commands get
                        // it from CmdPktDataType, and type 1 selects aggregation below.
                        if (xCmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
                            pktCmd = xCmd.cmdDef.nonPktCmd;
                        else
                            pktCmd = CmdPktDataType(xCmd);

                        bool videoInMacro = !wmCmd && m_enableVideoModeInMacro && videoFmt >= 0;

                        if (bytesUsed > 0)
                        {
                            // Flushes the pending burst before this command if the command can't
                            // join it: it isn't type 1, its VC differs, one packet per burst is
                            // forced, the standard is CSI, or it is a video sequence.
                            if (pktCmd != 1 || prevVC != vc || m_singlePktPerHSBurst || m_standard == DSIToPG.CSI_STANDARD || videoInMacro)
                            {
                                rc = AddHSAggPkt(payload, hdrFlds, prevVC, false, ref bytesUsed, ref init);
                                if (rc < 0)
                                    return rc;
                            }
                        }

                        if (videoInMacro)
                        {
                            // Renders the image as a full video sequence with its own copy of the
                            // frame timing, updated for this VC, the HS bit rate, the bytes per
                            // pixel and the lane count.
                            FrameTiming f = new FrameTiming(m_frameTiming);

                            double bytesPerPix = 0;
                            rc = GetCurrentBytesPerPix(xCmd, false, ref bytesPerPix);
                            if (rc < 0)
                                return rc;

                            f.SetVirtChan(vc);
                            f.HSBitRate = m_hsBitRate;
                            f.UpdateTiming(m_standard == DSIToPG.DSI_STANDARD, bytesPerPix, m_laneCnt);
                            rc = BuildFrameData(xCmd, cmdArgs, videoFmt, ref frames);
                            if (rc < 0)
                                return rc;

                            rc = m_dsiToPG.CompileVideoSeqToMacro(f, frames, subLinkInx);
                            if (rc < 0)
                                return rc;

                            init = false;
                        }
                        else if (pktCmd == 1)
                        {
                            // Appends into the shared buffer at bytesUsed and returns the new fill
                            // level.
                            rc = G.m_dphyPkt.BuildPkt(xCmd, cmdArgs, m_standard, true, spPktPerHSBrst, payload, hdrFlds, bytesUsed);
                            if (rc < 0)
                                return rc;

                            bytesUsed = rc;
                            if (xCmd.BTA)
                            {       // can't aggregate packets across BTA
                                // Flushing with the BTA flag set ends the burst at this packet.
                                rc = AddHSAggPkt(payload, hdrFlds, vc, xCmd.BTA, ref bytesUsed, ref init);
                                if (rc < 0)
                                    return rc;
                            }
                        }
                        else
                        {
                            if (pktCmd == 0)
                            {
                                // bytesUsed is 0 here because any pending burst was flushed above,
                                // so the packet is built at the start of the buffer and sent right
                                // away.
                                rc = G.m_dphyPkt.BuildPkt(xCmd, cmdArgs, m_standard, false, false, payload, hdrFlds, bytesUsed);
                                if (rc < 0)
                                    return -999;

                                bytesUsed = rc;
                            }
                            else if (xCmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
                            {
                                // Non-packet signals encode into payload, and AddPktData below
                                // then sends the result on its own.
                                rc = EncodeNonPktCmd(xCmd, cmdArgs, payload, true);
                                if (rc < 0)
                                    return rc;
                            }

                            rc = m_dsiToPG.AddPktData(pktCmd, vc, xCmd.BTA, payload, hdrFlds, bytesUsed, init, true, true);
                            if (rc < 0)
                                return rc;

                            // Resets the buffer so the next type 1 packet starts a new burst.
                            bytesUsed = 0;
                            hdrFlds.Clear();
                            init = false;
                        }

                        // Remembered so the next command can compare VCs.
                        prevVC = vc;
                    }
                }       // for (macroInx = macroStartInx; macroInx < macroEndInx; macroInx++)

                // Flushes a burst still open after the last command.
                if (bytesUsed > 0)
                {
                    G.mainFrm.Status("Building final macro buffer...");
                    rc = AddHSAggPkt(payload, hdrFlds, vc, false, ref bytesUsed, ref init);
                    if (rc < 0)
                        return rc;
                }

                // If nothing in this call cleared init, a minimum LP11 block is appended instead.
                if (init)
                    m_dsiToPG.AddMinLP11Block(true);
            }
            finally
            {
                SetAbortProcessState(false);
                m_updateStatusHdr = "";
                m_dsiToPG.ResetZeroPos();
                if (rc == -999)         // special error code
                    rc = -1;
                // Errors tied to a command are reported with the 1-based component number; an
                // empty ERR message is filled in by PrintError first.
                if (rc < 0 && xCmd != null)
                {
                    if (ERR.m_errorMsg == "")
                        PrintError(rc, false);
                    PSError(rc, "Error adding macro command #" + (macroInx + 1) +
                        " (" + xCmd.name + ") to macro.\n   (" + ERR.m_errorMsg + ")");
                }
                else if (loopCnt != 0)     // unterminated loop
                {
                    // Reached with loopCnt nonzero only when the range ended inside a finite loop.
                    PSError(-1, "Error building macro " + macroCmd.name + "\n   (" + "LOOP_START encountered without LOOP_END" + ")");
                    rc = -1;
                }

                payload = null;
                // Forces a collection so the large buffer is reclaimed before returning.
                GC.Collect();
            }

            return rc;
        }

        /// <summary>
        /// Finds the first LOOP_START whose count parses as 0 and the first LOOP_END after it.
        /// Returns 1 with both indices set, or 0 if there is none. Returns a negative error for an
        /// empty body (end right after start) or for a start with no end. Finite loops, and a
        /// LOOP_END seen before any infinite start, are ignored here; BuildMacro handles those.
        /// </summary>
        public int FindMacroInfLoopSegment(Cmd macroCmd, ref int loopStartInx, ref int loopEndInx)
        {
            bool inLoop = false;
            int loopNum = 0;            // watch for loop number == 0 > infinite loop

            for (int macroInx = 0; macroInx < macroCmd.macroList.Count; macroInx++)
            {
                Cmd cmd = macroCmd.macroList[macroInx];
                if (cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
                {
                    if (cmd.cmdDef.nonPktCmd == TOKEN_TYPE_3D_MODE)
                    {
                        // A later zero-count start seen before any LOOP_END moves loopStartInx to
                        // that start.
                        if (Util.ParseIntRadix(cmd.argVals[0], ref loopNum) && loopNum == 0)
                        {
                            inLoop = true;
                            loopStartInx = macroInx;
                        }
                    }
                    else if (cmd.cmdDef.nonPktCmd == 33)
                    {
                        if (inLoop)         // found end of loop w/ loop number == 0
                        {
                            loopEndInx = macroInx;
                            if ((loopEndInx - loopStartInx) == 1)
                                return ERR.RErr(-1, "Error: empty infinite loop encountered");
                            return 1;
                        }
                    }
                }
            }

            if (inLoop)
                return ERR.RErr(-1, "Error: LOOP_START encountered without LOOP_END");

            return 0;
        }

        /// <summary>
        /// Plays without measure-only mode.
        /// </summary>
        public int PlayMacro(Cmd macroCmd, bool loop)
        {
            return PlayMacro(macroCmd, loop, false);
        }

        /// <summary>
        /// Without measOnly, builds the program for each sublink and runs it. With measOnly, builds
        /// once, without InitProgram, and returns the UI position instead of running. Failures go
        /// through PrintMacroError, which returns rc.
        /// </summary>
        public int PlayMacro(Cmd macroCmd, bool loop, bool measOnly)
        {
            int rc = -1;

            if (macroCmd.macroList.Count == 0)
                return 0;

            ERR.m_errorMsg = "";

            if (measOnly)
            {
                // Builds the whole list with no LP11 pad and with init true.
                rc = BuildMacro(macroCmd, 0, macroCmd.macroList.Count, false, true, 0);
                if (rc >= 0)
                    return m_dsiToPG.GetUIPos();
            }
            else
            {
                int loopStartInx = 0, loopEndInx = 0;
                rc = FindMacroInfLoopSegment(macroCmd, ref loopStartInx, ref loopEndInx);
                if (rc < 0)
                    goto FatalError;
                bool infLoop = rc > 0;

                for (int i = 0; i < m_subLinkCnt; i++)
                {
                    if (!infLoop)
                    {
                        rc = m_dsiToPG.InitProgram(loop, false);
                        if (rc < 0)
                            goto FatalError;
                        // The loop flag is passed as initLP11Pad, so a repeating macro gets the
                        // LP11 pad when BuildMacro keeps it.
                        rc = BuildMacro(macroCmd, 0, macroCmd.macroList.Count, loop, true, i);
                        if (rc < 0)
                            goto FatalError;
                    }
                    else
                    {
                        // Forces the final line to repeat, whatever the caller asked for.
                        loop = true;         // infinite loops always repeat

                        rc = m_dsiToPG.InitProgramOpen(false);
                        if (rc < 0)
                            goto FatalError;
                        // Builds the prefix before LOOP_START with init false and no pad.
                        rc = BuildMacro(macroCmd, 0, loopStartInx, false, false, i);
                        if (rc < 0)
                            goto FatalError;
                        // Closes the opening section; the repeating body is built after it.
                        rc = m_dsiToPG.InitProgramClose(loop);
                        if (rc < 0)
                            goto FatalError;
                        // Builds the body strictly between the markers: LOOP_START at 2 and
                        // LOOP_END at 6 give a prefix of indices 0-1 and a body of 3, 4 and 5
                        // (count 6 - 2 - 1 = 3).
                        rc = BuildMacro(macroCmd, loopStartInx + 1,
                                    loopEndInx - loopStartInx - 1, true, true, i);
                        if (rc < 0)
                            goto FatalError;
                    }

                    if (m_subLinkCnt == 1)
                        G.mainFrm.Status("Building macro program...");
                    else
                        G.mainFrm.Status("Building macro program for sublink " + i + "...");

                    rc = m_dsiToPG.CompileBlockAndSeqLine("", "Macro", 1, 1, true);
                    if (rc < 0)
                        goto FatalError;

                    rc = m_dsiToPG.AddLastLine(loop, false, false, false);
                    if (rc < 0)
                        goto FatalError;

                    // With m_laneCnt 4, sublink 1 passes 4 as the first argument.
                    m_inst.SaveSubLink(i * m_laneCnt, m_laneCnt, m_subLinkCnt);
                }

                // Restored once every sublink is saved, then the program is ended and run.
                m_inst.RestoreSubLink();
                rc = m_dsiToPG.EndAndRunProgram(false, 0);
            }

        FatalError:
            return PrintMacroError(macroCmd, rc);
        }

        //
        // Print the specified error if there was one, and return it as a value.
        //
        public int PrintMacroError(Cmd macroCmd, int rc)
        {
            if (rc < 0)
            {
                string str = "Error " + rc + " sending macro (" + macroCmd.name + ") \n" + ERR.m_errorMsg;
                G.mainFrm.Status(str);
            }
            return rc;
        }

        /// <summary>
        /// Enters macro edit mode with a new List holding the given commands, or an empty one.
        /// Clears the changed flag, re-arms the one-time video note and shows the list as editable.
        /// </summary>
        public void CompleteMacroStart(string macroEditName, List<Cmd> macroList)
        {
            if (macroList == null)
                m_macroCmdList = new List<Cmd>();
            else
                m_macroCmdList = new List<Cmd>(macroList);

            m_macro = true;
            m_macroEditName = macroEditName;
            m_showNote = true;
            m_macroChanged = false;
            DisplayMacroList(false, 0);
        }

        //
        // This method is also called from Log - after log file load, to define the macro.  In this 
        //      case set the m_saveCmd marco list before calling.
        //
        public void MacroStart(Cmd cmd)
        {
            UpdateStatusMsg();
            if (!m_macro)
            {
                if (cmd == null)
                {
                    // With no command given, the saved command's macro is reused when it has one;
                    // otherwise the current combo command is duplicated.
                    if (m_saveCmd.macroList != null)
                        cmd = m_saveCmd;
                    else
                        cmd = DupCurComboCmd();
                }

                // A command with no components starts an empty macro instead.
                if (cmd != null && (cmd.macroList == null || cmd.macroList.Count == 0))
                    cmd = null;

                // Asks before discarding an edited command unless that prompt is suppressed;
                // answering No leaves macro mode off.
                if (m_cmdModified & !m_suppressDiscardCmdMsg)
                {
                    if (!MsgBox.YesNo("Discard current command definition?", "Warning", MsgBox.Icon.Warning))
                    {
                        G.mainFrm.Status("Macro Start canceled.");
                        return;
                    }
                }

                if (cmd != null)
                    CompleteMacroStart(cmd.name, cmd.macroList);
                else
                    CompleteMacroStart("", null);
            }
            else
                G.mainFrm.Status("Can't start new macro (must save/discard current one first).");
        }

        //
        // Macro save may reset the currently selected command because the macro being saved may
        //      totally change the command composition.  Guard this by remembering the currently
        //      selected command.
        //
        //      Also need to save the "macro changed" status before DisplayMacroList gets called and
        //      possibly re-loads the macro commmand box
        //
        public void MacroSave()
        {
            bool discard = false;
            // Taken first because saving can change the command list; replaced below by the saved
            // macro's index when that name is found.
            int curCmdListInx = CmdNameCombo.SelectedIndex;
            UpdateStatusMsg();
            if (m_macro)
            {
                // An unchanged macro is discarded without a dialog.
                if (!m_macroChanged)
                {
                    G.mainFrm.Status("Macro edit canceled (no changes).");
                    discard = true;
                }
                else if (m_macroCmdList != null && m_macroCmdList.Count > 0)
                {
                    GetMacroNameForm getMacroNameForm = new GetMacroNameForm(m_curCmdList);
                    getMacroNameForm.name = m_macroEditName;
                    getMacroNameForm.ShowDialog(this);
                    if (getMacroNameForm.buttonInx == 0)        // save
                    {
                        // A failed save returns with m_macro still true, so editing continues.
                        if (!SaveMacro(getMacroNameForm.name)) // save it
                            return;                            // if internal error

                        m_macroEditName = getMacroNameForm.name;
                    }
                    else if (getMacroNameForm.buttonInx == 1)         // cancel
                    {
                        G.mainFrm.Status("Macro save canceled.");
                        return;
                    }
                    else
                    {
                        G.mainFrm.Status("Macro changes discarded.");
                        discard = true;
                    }
                }
                else
                {
                    G.mainFrm.Status("Null macro discarded.");
                }

                // Selects the saved or edited macro by name; if it is absent, the index taken at
                // the start is kept.
                for (int i = 0; i < m_curCmdList.Count; i++)
                {
                    if (m_curCmdList[i].name == m_macroEditName)
                    {
                        curCmdListInx = i;
                        break;
                    }
                }

                m_macroEditName = "";
            }
            else
            {
                G.mainFrm.Status("Can't save macro (not in macro mode).");
                return;
            }

            m_macro = false;
            this.SuspendDrawing();
            SetCmdNameSelectedIndex(curCmdListInx);

            // After a discard the Macro tab is brought back.
            if (discard)
                CtlTabControl.SelectedTab = MacroPage;

            this.ResumeDrawing();
        }
        
        //
        // When macros are displayed (read only) from Log/RPC they are built in their list so the most
        // recent point to enable/disable all buttons is here.
        //
        public void EnableMacroButtons(bool enable)
        {
            DeleteMacroCmdButton.Enabled = enable;
            UpMacroCmdButton.Enabled = enable;
            DownMacroCmdButton.Enabled = enable;
            ClearMacroCmdButton.Enabled = enable;
            RenameMacroCmdButton.Enabled = enable;
        }

        public void DisplayMacroList(bool readOnly, int selectedIndex)
        {
            DisplayMacroList(m_macroCmdList, readOnly, selectedIndex);
        }

        //
        // The macro list & macro status flags are stored separately from those for normal
        //  commands so save them before calling DisplayCmd, which also does the initial
        //  display of this macro.
        //
        public void DisplayMacroList(List<Cmd> macroCmdList, bool readOnly, int selectedIndex)
        {
            // A null list means no macro: the Config tab is shown, read-only is forced and the
            // status label is hidden.
            if (macroCmdList != null)
            {
                CtlTabControl.SelectedTab = MacroPage;
                // Copied into m_macroROCmdList as a new List on every display.
                m_macroROCmdList = new List<Cmd>(macroCmdList);
                MacroStatusLabel.Visible = true;
                MacroStatusLabel.Text = readOnly ? "MACRO" : "MACRO EDIT";
            }
            else
            {
                CtlTabControl.SelectedTab = ConfigPage;
                readOnly = true;
                m_macroROCmdList = null;
                MacroStatusLabel.Visible = false;
            }

            EnableMacroButtons(!readOnly);
            MacroListBox.BackColor = readOnly ? System.Drawing.SystemColors.Control : System.Drawing.Color.White;
            MacroListBox.Items.Clear();
            if (macroCmdList == null)
                return;

            bool save = m_lock;     // m_lock lets MacroListBox_SelectedIndexChanged() handler process user select 
            m_lock = true;
            for (int i = 0; i < macroCmdList.Count; i++)
                MacroListBox.Items.Add(i.ToString() + ") " + macroCmdList[i].name);
            // A trailing blank entry lets the user select the slot after the last command, where
            // AddMacroCmd then appends.
            MacroListBox.Items.Add("");
            m_lock = save;

            if (selectedIndex >= 0)
            {
                // A selectedIndex equal to Count selects the blank entry, and larger values fall
                // back to 0. With 3 commands, 3 selects the blank line and 5 selects the first
                // command.
                if (macroCmdList.Count >= selectedIndex)
                    MacroListBox.SelectedIndex = selectedIndex;
                else
                    MacroListBox.SelectedIndex = 0;
            }

            if (m_macro)
                G.mainFrm.Status("Defining macro " + m_macroEditName + "... (" + macroCmdList.Count + " commands).");
        }

        //*********************************************************************
        //*********************************************************************
        //**** Rename the sub-command in the Macro Definition
        //*********************************************************************
        public int RenameRPCMacroComponentCmd(int inx, string name)
        {
            // Valid only while an RPC macro is being defined; returns -108 for an out-of-range
            // index.
            if (!m_definingRPCMacro || m_RPCMacro == null)
                return ERR.RErr(-1, "Error renaming component command in macro.  Not defining macro");

            if (inx < 0 || inx >= m_RPCMacro.macroList.Count)
                return -108;        // bad value

            m_RPCMacro.macroList[inx].name = name;

            return 0;
        }

        //*********************************************************************
        //*********************************************************************
        //**** Rename the sub-command in the Macro Definition
        //*********************************************************************
        public int RenameMacroComponentCmd(int inx, string name)
        {
            // Returns -1 when not in macro edit mode and -108 for a bad index. On success it
            // redisplays the list with the renamed entry selected and marks the macro changed.
            if (!m_macro || m_macroCmdList == null)
                return -1;

            if (inx < 0 || inx >= m_macroCmdList.Count)
                return -108;        // bad value

            m_macroCmdList[inx].name = name;
            
            DisplayMacroList(false, inx);
            m_macroChanged = true;

            return 0;
        }

        private void RenameMacroCmdButton_Click(object sender, EventArgs e)
        {
            int inx = MacroListBox.SelectedIndex;

            // The blank entry has index Count and is excluded, so it can't be renamed.
            if (inx >= 0 && inx < m_macroCmdList.Count)
            {
                string curCmdName = m_macroCmdList[inx].name;
                TextFieldEntry commandTextFieldEntry = new TextFieldEntry("Rename Cmd", "Rename Cmd as:", "New Cmd Name", TextFieldEntry.ENTRY_FIELD_STRING, curCmdName);
                commandTextFieldEntry.ShowDialog(this);
                if (commandTextFieldEntry.m_changed)
                {
                    // Applied only when the dialog reports a change.
                    RenameMacroComponentCmd(inx, (String)commandTextFieldEntry.m_value);
                }
            }
        }

        private void DeleteMacroCmdButton_Click(object sender, EventArgs e)
        {
            int newInx = -1;
            int macroListInx = MacroListBox.SelectedIndex;

            if (m_macroCmdList == null)
                return;

            if (macroListInx >= 0 && macroListInx < m_macroCmdList.Count)
            {
                m_macroCmdList.RemoveAt(macroListInx);
                // Keeps the selection on the command that moved into the deleted slot, or on the
                // new last command. Deleting the only command leaves -1, so nothing is selected.
                if (macroListInx < m_macroCmdList.Count)
                    newInx = macroListInx;
                else if (m_macroCmdList.Count > 0)
                    newInx = m_macroCmdList.Count - 1;

                DisplayMacroList(false, newInx);
                m_macroChanged = true;
            }
        }

        private void UpMacroCmdButton_Click(object sender, EventArgs e)
        {
            Cmd cmd;
            int inx = MacroListBox.SelectedIndex;

            if (m_macroCmdList == null)
                return;

            // Index 0 can't move up and the blank entry can't move; the moved command stays
            // selected at its new index.
            if (inx > 0 && inx < m_macroCmdList.Count)
            {
                cmd = m_macroCmdList[inx];
                m_macroCmdList.RemoveAt(inx);
                m_macroCmdList.Insert(inx - 1, cmd);
                DisplayMacroList(false, inx - 1);
                m_macroChanged = true;
            }
        }

        private void DownMacroCmdButton_Click(object sender, EventArgs e)
        {
            Cmd cmd;
            int inx = MacroListBox.SelectedIndex;

            // The last command and the blank entry can't move down.
            if (inx >= 0 && inx < m_macroCmdList.Count - 1)
            {
                cmd = m_macroCmdList[inx];
                m_macroCmdList.RemoveAt(inx);
                m_macroCmdList.Insert(inx + 1, cmd);
                DisplayMacroList(false, inx + 1);
                m_macroChanged = true;
            }
        }

        //
        // this routine is used both when the command box is already loaded with
        // a command (and that command is modified and the MacroListBox clicked)
        // and when that command is apppended to the macro box, and a different
        // command in the MacroListBox is selected.
        //
        private void MacroListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made while DisplayMacroList fills the box.
            if (m_lock)
                return;

            if (m_macroCmdList == null)
                return;

            Cmd cmd;
            int inx = MacroListBox.SelectedIndex;

            // Selecting the blank entry does nothing; a real entry is loaded into the command
            // editor with the current modified flag kept.
            if (inx >= 0 && inx < m_macroCmdList.Count)
            {
                cmd = m_macroCmdList[inx];
                DisplayCmd(cmd, m_cmdModified, false, false);
            }
        }

        private void ClearMacroCmdButton_Click(object sender, EventArgs e)
        {
            if (m_macroCmdList == null)
                return;

            m_macroCmdList.Clear();
            // After clearing, index 0 is the blank entry.
            DisplayMacroList(false, 0);
            m_macroChanged = true;
        }

        //
        // There are no filters defined for macros, just copy the command as is.
        //
        private void AddMacroCmd(Cmd cmd)
        {
            if (m_macroCmdList == null)
                return;

            // A macro being added is flattened one level. Its plain components go through this
            // method one by one, and components that are themselves macros are skipped.
            if (cmd.macroList != null)
            {
                foreach (Cmd srcCmd in cmd.macroList)
                {       // combine any inner macros into a single one.
                    // Each recursive call inserts at the current selection and then selects the
                    // slot after it, so the components keep their order.
                    if (srcCmd.macroList == null)
                        AddMacroCmd(srcCmd);
                }
                m_macroChanged = true;
                return;
            }

            if (cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT)       // RPC script command
            {
                MsgBox.OK("Can't add RPC Script commands to macros.");
                return;
            }

            // Shown once per macro edit; CompleteMacroStart re-arms m_showNote.
            if (m_showNote && G.m_dphyPkt.IsVideoCmd(cmd, m_standard) && !m_enableVideoModeInMacro)
            {
                m_showNote = false;
                MsgBox.OK("Note: because the EnableVideoModeInMacro option is not set, video " +
                    "commands added to macros are sent as a single video packet with file data as payload.  The Frame Count argument " +
                    "is ignored and files are assumed to be in binary format (i.e. there is no image file import or conversion).");
            }

            Cmd cmdClone = new Cmd(cmd);
            int inx = MacroListBox.SelectedIndex;
            // Inserts before the selected entry and moves the selection past it, so selecting the
            // blank entry appends.
            if (inx >= 0)
            {
                m_macroCmdList.Insert(inx, cmdClone);
                DisplayMacroList(false, inx + 1);
            }
            else
            {
                // With no selection, appends the command and selects the blank entry at index
                // Count.
                m_macroCmdList.Add(cmdClone);
                DisplayMacroList(false, m_macroCmdList.Count);
            }

            m_macroChanged = true;
        }

        void MacroButton_ClickToStart(Cmd cmd)
        {
            MacroStart(cmd);
            // The text changes only if MacroStart actually entered macro mode, since the user can
            // cancel.
            if (m_macro)
                MacroButton.Text = "End Macro";
        }
        //
        // Process a Macro button push
        //
        private void MacroButton_Click(object sender, EventArgs e)
        {
            if (m_macro == true)
            {
                MacroSave();

                // MacroSave can return with m_macro still true, and then the button text is left
                // unchanged.
                if (m_macro == false)
                    MacroButton.Text = "Start Macro";
            }
            else
            {
                MacroButton_ClickToStart(null);
            }
        }
        public Boolean ScriptRecording {get; set;}                      // Non-zero if any script recording active

        //*********************************************************************
        //*********************************************************************
        public int GetRPCTokenType(string token)
        {
            // Classifies an RPC token by its name, and the first match wins, so order matters: a
            // DPHY_PARAM_ name ending in _CMD_MASK gets 0x400. For example, DT_FOO gives 0x2.
            if (token.StartsWith("SUBLINK_"))
                return 0x1;
            if (token.StartsWith("DT_"))
                return 0x2;
            if (token.StartsWith("STD_"))
                return 0x4;
            if (token.StartsWith("MASTER_"))
                return 0x8;
            if (token.StartsWith("PARAM_3D_"))
                return 0x10;
            if (token == "PORTRAIT_MODE" || token == "LANDSCAPE_MODE")
                return TOKEN_TYPE_3D_MODE;
            if (token.StartsWith("FORMAT_3D_"))
                return 0x40;
            if (token.StartsWith("OPT_"))
                return 0x80;
            if (token.StartsWith("FMT_"))
                return 0x100;
            if (token.StartsWith("CTN_"))
                return 0x200;
            if (token.EndsWith("_CMD_MASK"))
                return 0x400;
            if (token.StartsWith("CPHY_PARAM_"))
                return 0x800;
            if (token.StartsWith("DPHY_PARAM_"))
                return TOKEN_TYPE_DPHY_PARAMETER_TYPE;
            if (token.StartsWith("CPHY_SEQ_"))
                return 0x2000;
            if (token.StartsWith("TRIG_CMD_"))
                return TOKEN_TYPE_TRIG_CMD_TYPE;
            if (token.StartsWith("WM_BIT_ORDER_"))
                return 0x40000;
            if (token.EndsWith("_BLANK_MODE"))
                return 0x8000;
            if (token == "LEFT_FIRST" || token == "RIGHT_FIRST")
                return 0x20000;
            
            // Any unrecognised token is treated as a VALTAVIK send command.
            return TOKEN_TYPE_SEND_VALTAVIK_CMD;
        }

        public string FindRPCDefsFieldName(int searchVal, int searchType)
        {
            // Scans the public fields of a new RPCDefs by reflection. Returns the upper-cased name
            // of the first int field whose value is searchVal and whose name GetRPCTokenType maps
            // to searchType, or null if none matches.
            RPCDefs defs = new RPCDefs();
            System.Reflection.FieldInfo[] fields = defs.GetType().GetFields();
            foreach (System.Reflection.FieldInfo f in fields)
            {
                object obj = f.GetValue(defs);
                if (obj.GetType().Name.ToUpper() == "INT32" && (int)obj == searchVal)
                {
                    string result = f.Name.ToUpper();
                    if (GetRPCTokenType(result) == searchType)
                        return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up RPC command names in RPCCmds and all other tokens in RPCDefs. Returns -1 and
        /// leaves token unchanged when no field matches.
        /// </summary>
        public int GetRPCScriptString(int searchValue, int searchType, ref string token)
        {
            //*************************************************
            // First get a string value for the RPC Token.

            if (searchType == TOKEN_TYPE_RPC_CMD)
            {
                if (!Util.FindIntFieldNameInClass(new RPCCmds(), searchValue, ref token))
                    return -1;
            }
            else
            {
                string field = FindRPCDefsFieldName(searchValue, searchType);
                if (field == null)
                    return -1;

                token = field;
            }

            return 0;
        }

        public int ScriptWriteLine(string msg)
        {
            return ScriptWriteLine(msg, false, false);
        }

        public int ScriptWriteLine(string msg, bool precedeWithBlankCommentLine, bool followWithBlankCommentLine)
        {
            // Does nothing and returns 0 unless recording is on.
            if (!ScriptRecording)
                return 0;

            if (precedeWithBlankCommentLine)
                FileIO.FileAppendString(m_scriptRecordFn, "", true);

            // Only this append's result is checked; the optional blank-line appends ignore theirs.
            int rc = FileIO.FileAppendString(m_scriptRecordFn, msg, true);
            if (rc < 0)
                return ScriptError(rc, "writing to script file " + m_scriptRecordFn);

            if (followWithBlankCommentLine)
                FileIO.FileAppendString(m_scriptRecordFn, "", true);

            return rc;
        }

        public int DebugRecording()
        {
            // Always returns 0.
            return 0;
        }

        public int StartScriptRecording()
        {
            return StartScriptRecording(null);  // use default name
        }
    }
}
