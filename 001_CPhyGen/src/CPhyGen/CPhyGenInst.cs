using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// This class provides methods for sequence allocation and defining source blocks
    /// </summary>
    class CPhyGenInst
    {
        #region Internal class Data and Methods
        public long m_maxDDRAddr = (long)2 * 1024 * 1024 * 1024;
        public bool m_retain = true;
        public int m_DDRAddr = 0;
        public int m_inLoop = -1;
        public List<DDRBlock> m_blocks = new List<DDRBlock>();
        public List<SeqLine> m_seq = new List<SeqLine>();
        public SeqLine m_pendSeqLine;
        public double m_trigPulseWidth = .000010;
        public bool m_downloadOnDefine = false;
        public bool m_PGIsRunning = false;
        public bool m_abort = false;
        public List<DDRBlock> m_saveSubLinkBlocks;

        public int m_hsRepl = 1;
        public int m_lpRepl = 100;
        public int m_activeLaneCnt = 1;
        public double[] m_laneDlys = new double[4];
        public double m_maxSkewDelay = 0;

        public double m_hsBitRate;
        public double m_serialBitRate;
        private PELNOFENComm m_comm;

        internal CPhyGenInst(PELNOFENComm comm)
        {
            m_comm = comm;
        }

        /// <summary>
        /// Serializer bit rate is the user rate times its replication factor, e.g. 500 Mbps gives 4
        /// x 500 Mbps = 2 Gbps.
        /// </summary>
        public static double GetSerBitRate(double userBitRate)
        {
            return GetBitRateRepl(userBitRate) * userBitRate;
        }

        /// <summary>
        /// Return the replication needed to bring the bit rate up to the serializer range
        /// </summary>
        public static int GetBitRateRepl(double bitRate)
        {
            double minSerBitRate = 1.6E9;
            int repl = 1;
            // A zero or negative rate skips the loop, which would otherwise never end, and yields
            // 1.
            if (bitRate > 0)
            {
                while (bitRate < minSerBitRate)
                {
                    repl *= 2;
                    bitRate *= 2;
                }
            }
            // The cap means rates below 1.6 GHz / 64 (25 Mbps, MIN_BIT_RATE) never reach the
            // serializer minimum.
            if (repl > MAX_BIT_RATE_REPL)
                repl = MAX_BIT_RATE_REPL;
            return repl;
        }

        /// <summary>
        /// Resets compile state before a new program: DDR allocation restarts at address zero, so
        /// every previously defined block is dropped along with the sequence.
        /// </summary>
        public void InitCompile()
        {
            m_DDRAddr = 0;
            m_abort = false;
            m_inLoop = -1;
            m_seq.Clear();
            m_blocks.Clear();
            GC.Collect();
        }

        public void InitSeq()
        {
            m_seq.Clear();
        }
        #endregion

        #region PG control functions
        public int MinBlockRecCount() { return 4; }
        public int MaxPGLoopCount() { return 8388607; }

        /// <summary>
        /// Takes over any line that CompileStartLoop or CompileClearEvent left pending, so loop
        /// starts and clear events declared before a line attach to that line.
        /// </summary>
        public SeqLine AllocSeqLine(string label, string blockName)
        {
            SeqLine line = m_pendSeqLine;
            m_pendSeqLine = null;

            if (line == null)
                line = new SeqLine();
            line.m_blockName = blockName;
            line.m_label = label;
            // Lines compiled inside open loops get the nesting level marked in flag bits 256, 512
            // and 1024: depth 1 sets 1024, depth 2 adds 512, depth 3 adds 256. WriteSeq reads
            // these bits back from the branch target.
            if (m_inLoop == 2)
                line.m_flags |= 0x400;
            else if (m_inLoop == 1)
                line.m_flags |= 0x600;
            else if (m_inLoop == 0)
                line.m_flags |= 0x700;
            m_seq.Add(line);
            return line;
        }
        public SeqLine FindSeqLine(string label) { return m_seq.Find(x => x.m_label == label); }
        public int FindSeqLineIndex(string label) { return m_seq.FindIndex(x => x.m_label == label); }

        public int CompileSeqLine(string label, string blockName)
        {
            AllocSeqLine(label, blockName);
            return 0;
        }

        /// <summary>Define a sequence line that plays a block entirely one of three ways
        /// (1) Once, after a start event (when loopCnt == 1)
        /// (2) Several times, over and over, while waiting for end event (when loopCnt > 1)
        /// (3) Several times, over and over, until a start event is received (when loopCnt = 0)
        /// Start and end events available for are defined by hostExit
        /// </summary>
        /// <param name="loopCnt"></param>
        /// <param name="label"></param>
        /// <param name="blockName"></param>
        /// <param name="hostExit"></param>
        /// <returns></returns>
        public int CompileSeqLine(string label, string blockName, int loopCnt, int hostExit)
        {
            SeqLine line = AllocSeqLine(label, blockName);
            if (loopCnt == 1) // play block one time after start event
                return 0;

            // A count of zero means run as long as possible; it becomes MaxPGLoopCount() + 1,
            // which is 2^23 and fits the 24-bit field split across rec1 and rec2 in WriteSeq.
            if (loopCnt > MaxPGLoopCount())
                return ERR.RErr(-1, "CompileSeqLine: loop count is too large: " + loopCnt.ToString());
            else if (loopCnt == 0) // set loopecnt to maximum
                loopCnt = MaxPGLoopCount() + 1;

            // Flag 1 marks the loop-0 slot as already used by a start loop; this line reuses that
            // slot for its own loop count.
            if (line.m_flags.IsFlagSet(1))
                return ERR.RErr(-1, "AddSeqLine: loop 0 already defined for sequence line");

            // if all of the loop counts are defined, we can't clear any events
            if (line.m_flags.IsFlagSet(4) && line.m_flags.IsFlagSet(2) &&
                    line.m_flags.IsFlagSet(0x800))
                return ERR.RErr(-1, "AddSeqLine: can't clear event when all loop starts are defined");

            // define start event loop
            line.m_loopCnt[0] = loopCnt;
            // Setting both the loop-0 define bit and its end mask makes the line loop on itself
            // over loop slot 0.
            line.m_flags |= CTN_TX0C | CTN_TX1C;
            // Bits 6 and 7 of the flags hold the two host-exit bits; WriteSeq copies flags bits
            // 0..7 into rec3.
            line.m_flags |= (hostExit & 0x3) << 6;

            return 0;
        }

        /// <summary>
        /// Define a sequence line that performs a specified end loop until branch event
        /// is received.
        /// </summary>
        /// <param name="loopCnt"></param>
        /// <param name="brEvent"></param>
        /// <param name="label"></param>
        /// <param name="polarity"></param>
        /// <param name="blockName"></param>
        /// <param name="brLabel"></param>
        /// <param name="hostExit"></param>
        /// <returns></returns>
        public int CompileSeqLine(string label, string blockName, int loopCnt, int brEvent, bool polarity,
            string brLabel, int hostExit)
        {
            int retc = CompileSeqLine(label, blockName, loopCnt, hostExit);
            if (retc < 0) return retc;

            // append a branch instruction to the existing sequence line
            SeqLine line = m_seq[m_seq.Count - 1];
            // A branch uses loop slot 2 for its event and destination, so it cannot share a line
            // that starts loop 2.
            if (line.m_flags.IsFlagSet(4))
                return ERR.RErr(-1, "CompileSeqLine: error can't define branch when loop 2 start is defined");
            line.m_brCode = 1;
            line.m_brLabel = brLabel;
            // Slot 2 holds the 4-bit event number plus bit 4 (value 16) for polarity; WriteSeq
            // later shifts this left by 16 and adds the destination index.
            line.m_loopCnt[2] = ((brEvent & 0xF) | (polarity ? CTN_TX1B : 0));

            return 0;
        }
        /// <summary>
        /// Opens the next nested loop on the pending line. Nesting fills slot 2 first, then 1, then
        /// 0, so m_inLoop counts down from -1 to 0 as depth grows to three.
        /// </summary>
        public int CompileStartLoop(int loopCnt)
        {
            if (loopCnt > MaxPGLoopCount())
                return ERR.RErr(-1, "StartLoop: loop count is too large: " + loopCnt.ToString());
            else if (loopCnt == 0) // set loopecnt to maximum
                loopCnt = MaxPGLoopCount() + 1;

            if (m_pendSeqLine == null)
                m_pendSeqLine = new SeqLine();

            // A clear event occupies the next free loop slot, so any loop start declared
            // afterwards would land in a slot that is already taken.
            if (m_pendSeqLine.m_flags.IsFlagSet(0x800))
                return ERR.RErr(-1, "StartLoop: clear event must be defined after loop starts");

            if (m_inLoop == -1)
            {
                m_pendSeqLine.m_loopCnt[2] = loopCnt;
                m_pendSeqLine.m_flags |= 4;
                m_inLoop = 2;
            }
            else if (m_inLoop == 2)
            {
                m_pendSeqLine.m_loopCnt[1] = loopCnt;
                m_pendSeqLine.m_flags |= 2;
                m_inLoop = 1;
            }
            else if (m_inLoop == 1)
            {
                m_pendSeqLine.m_loopCnt[0] = loopCnt;
                m_pendSeqLine.m_flags |= 1;
                m_inLoop = 0;
            }
            else if (m_inLoop == 0)
                return ERR.RErr(-1, "StartLoop: loop nesting limit reached");
            return 0;
        }

        /// <summary>
        /// Call before CompileEndLoop. If the last line also starts the loop being closed, it is
        /// duplicated without the start bit, so the end mask goes on a separate line and the loop
        /// is not both opened and closed on a single line.
        /// </summary>
        public int PrepareEndLoop()
        {
            if (m_pendSeqLine != null)
                return ERR.RErr(-1, "EndLoop: error pending sequence line exists");

            if (m_seq.Count == 0)
                return ERR.RErr(-1, "EndLoop: error no sequence lines are defined");

            // in this case, re-use the last defined sequence line, split it into
            // two lines, and branch from one to the other
            SeqLine line = m_seq[m_seq.Count - 1];
            // Only depths 2 and 1 need the split. At depth 0 (three loops open), the last line is
            // left as it is.
            if (m_inLoop == -1)
                return ERR.RErr(-1, "EndLoop: error not in loop");
            if (m_inLoop == 2)
            {
                // in this case, we have to split the previous line into two, because
                // this is the only place to define events for the next loop
                if (line.m_flags.IsFlagSet(4))
                {
                    line = new SeqLine(line);
                    m_seq.Add(line);
                    line.m_flags &= ~(4);
                }
            }
            else if (m_inLoop == 1)
            {
                if (line.m_flags.IsFlagSet(2))
                {
                    line = new SeqLine(line);
                    m_seq.Add(line);
                    line.m_flags &= ~(2);
                }
            }
            return 0;
        }

        /// <summary>
        /// Marks the last line as the end of the innermost open loop and steps m_inLoop back out
        /// one level. This assumes at least one line exists; with an empty sequence the index goes
        /// out of range.
        /// </summary>
        public int CompileEndLoop()
        {
            // define the inner loop in this case, it must be the last instraction
            SeqLine line = m_seq[m_seq.Count - 1];

            if (m_inLoop == 2)
            {
                line.m_flags |= CTN_TX1A;
                m_inLoop = -1;
            }
            else if (m_inLoop == 1)
            {
                line.m_flags |= CTN_TX1B;
                m_inLoop = 2;
            }
            else if (m_inLoop == 0)
            {
                line.m_flags |= CTN_TX1C;
                m_inLoop = 1;
            }

            return 0;
        }

        /// <summary>
        /// Adds a conditional branch to the last compiled line. The branch code tells which loop
        /// end, if any, the line already closes: 4, 3 or 2 for loops 2, 1 or 0, and 1 for none.
        /// </summary>
        public int CompileCondBranch(int brEvent, bool polarity, string brLabel)
        {
            if (m_pendSeqLine != null)
                return ERR.RErr(-1, "CondBranch: error pending sequence line exists");

            if (m_seq.Count == 0)
                return ERR.RErr(-1, "CondBranch: error no sequence lines are defined");

            SeqLine line = m_seq[m_seq.Count - 1];
            if (line.m_flags.IsFlagSet(4))
                return ERR.RErr(-1, "CondBranch: error can't define branch when loop 2 start is defined");
            if (line.m_flags.IsFlagSet(CTN_TX1A))
                line.m_brCode = 4;
            else if (line.m_flags.IsFlagSet(CTN_TX1B))
                line.m_brCode = 3;
            else if (line.m_flags.IsFlagSet(CTN_TX1C))
                line.m_brCode = 2;
            else
                line.m_brCode = 1;

            line.m_brLabel = brLabel;
            line.m_loopCnt[2] = ((brEvent & 0xF) | (polarity ? CTN_TX1B : 0));

            return 0;
        }

        /// <summary>
        /// Puts the event mask in the first loop slot that no start loop has claimed and marks it
        /// with flag 0x800. That slot cannot be claimed by a later start loop.
        /// </summary>
        public int CompileClearEvent(int eventMask)
        {
            if (m_pendSeqLine == null)
                m_pendSeqLine = new SeqLine();

            // return an error if loops declared after this event
            if (!m_pendSeqLine.m_flags.IsFlagSet(4))
                m_pendSeqLine.m_loopCnt[2] = eventMask;
            else if (!m_pendSeqLine.m_flags.IsFlagSet(2))
                m_pendSeqLine.m_loopCnt[1] = eventMask;
            else if (!m_pendSeqLine.m_flags.IsFlagSet(1))
                m_pendSeqLine.m_loopCnt[0] = eventMask;
            else
                return ERR.RErr(-1, "ClearEvents: error can't clear event when all loop starts are defined");
            m_pendSeqLine.m_flags |= 0x800;

            return 0;
        }
        #endregion


        #region Source block management

        public DDRBlock FindBlock(string blockName)
        {
            return m_blocks.Find(x => x.m_blockName == blockName);
        }

        /// <summary>
        /// record block declaration
        /// </summary>
        public int DefineBlock(string blockName, byte[] data, int dataByteLen)
        {
            int retStat = 0;
            if (dataByteLen % MAX_BIT_RATE_REPL != 0)
                return ERR.RErr(-108, "AddBlock: error block length not multiple of 64 (" +
                    dataByteLen.ToString() + ")");

            // Uses >=, so a block that would end exactly at the top of memory is also refused.
            if ((long)m_DDRAddr + dataByteLen >= m_maxDDRAddr)
                return ERR.RErr(-108, "AddBlock: error out of DDR memory");

            // When m_retain is false, the host copy of the data is not kept; RunToFile,
            // MergeBlocks and a later Download then need m_data and will have nothing to read.
            DDRBlock block = new DDRBlock(blockName, m_DDRAddr, dataByteLen, m_retain ? data : null);
            m_blocks.Add(block);
            m_DDRAddr += dataByteLen;

            if (m_downloadOnDefine)
            {
                retStat = m_comm.WriteDDR(0, block.m_addr, dataByteLen, data, ref m_abort);
                if (retStat < 0)
                    return ERR.RErr(retStat, "AddBlock: error writing DDR memory");
            }
            return 0;
        }

        public const int CTN_TX1A = 32;
        public const int CTN_TX1B = 16;
        public const int CTN_TX1C = 8;
        public const int CTN_TX0A = 4;
        public const int CTN_TX0B = 2;
        public const int CTN_TX0C = 1;
        public const double MAIN_CLK_FREQ = 2.2E8;
        public const double DDR_REC_FREQ_1_8 = 2.3E8;
        public const double DDR_EFF_REC_FREQ_1_8 = 1.9E8;
        public const double DDR_REC_FREQ_1_7 = 2.0E8;
        public const double DDR_EFF_REC_FREQ_1_7 = 1.74E8;
        public const int MAX_BIT_RATE_REPL = 64;
        public const double MIN_BIT_RATE = 2.5E7;
        public const int MAX_SERUI_DLY = 79;
        public const int LANE_VOLT_CHAN_CNT = 48;

        /// <summary>
        /// Reads a 3-bit field at bit 240 of the record; a value of 5 marks the end of the program.
        /// </summary>
        public bool IsRecordAtProgramEnd(byte[] recData, int recByteOff)
        {
            return (int)recData.GetField(recByteOff, 240, 3) == 5;
        }

        /// <summary>
        /// Write the processor program to a text file
        /// </summary>
        public int RunToFile(string fn, bool asciiFile, int maxLen, int standard)
        {
            // CTN_TX1A is 32, which is used here as the 32-byte record size.
            int recSize = CTN_TX1A;
            int currinx = 0;
            int[] loopResetAtInx = new int[3];
            int[] loopCounters = new int[3];
            bool[] doLoop = new bool[3];
            bool[] loopDefined = new bool[3];
            bool[] loopMask = new bool[3];
            int[] loopCnts = new int[3];

            CPhyData.WriteBinGenFileHdr(fn, standard, m_serialBitRate, m_hsBitRate, m_activeLaneCnt, m_hsRepl, m_lpRepl);

            // run through processor program
            while (currinx < m_seq.Count)
            {
                if (FileIO.FileLen(fn) > maxLen)
                    break;

                SeqLine line = m_seq[currinx];
                DDRBlock block = FindBlock(line.m_blockName);
                if (block == null)
                    return ERR.RErr(-1, "RunToFile: error invalid block name " + line.m_blockName);

                loopDefined[0] = line.m_flags.IsFlagSet(1);
                loopDefined[1] = line.m_flags.IsFlagSet(2);
                loopDefined[2] = line.m_flags.IsFlagSet(4);
                loopMask[0] = line.m_flags.IsFlagSet(CTN_TX1C);
                loopMask[1] = line.m_flags.IsFlagSet(CTN_TX1B);
                loopMask[2] = line.m_flags.IsFlagSet(CTN_TX1A);

                loopCnts[0] = line.m_loopCnt[0];
                loopCnts[1] = line.m_loopCnt[1];
                loopCnts[2] = line.m_loopCnt[2];

                // begin each loop as necessary
                for (int i = 0; i < 3; i++)
                {
                    // A loop is armed once, at the first line that defines it, and remembers where
                    // to jump back to. Later visits while the loop is active leave the counter
                    // alone.
                    if (loopDefined[i] && !doLoop[i])
                    {
                        // setup the loop
                        loopCounters[i] = loopCnts[i];
                        doLoop[i] = true;
                        loopResetAtInx[i] = currinx;
                    }
                }

                CPhyData.WriteRecords(new RecParseArgs
                {
                    recData = block.m_data,
                    recByteInx = 0,
                    recCnt = block.m_byteLen / recSize,
                    activeLaneCnt = m_activeLaneCnt,
                    fn = fn,
                    asciiFile = asciiFile
                });

                if (IsRecordAtProgramEnd(block.m_data, block.m_byteLen - recSize))
                    break;

                currinx++;

                // step through the loop counters
                for (int i = 0; i < 3; i++)
                {
                    // Only the first loop that ends on this line and has not run out causes a jump
                    // back. The break stops outer loops from being decremented in the same pass.
                    if (loopMask[i] && doLoop[i])
                    {
                        if (loopCounters[i] == 1)
                        {
                            doLoop[i] = false;
                        }
                        else  // not the last loop, so reset instruction counter
                        {
                            // A counter already at or below zero is never decremented, so such a
                            // loop repeats until the file length limit is reached.
                            if (loopCounters[i] > 1)
                                loopCounters[i]--;
                            currinx = loopResetAtInx[i];
                            break;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Save am original image of the DDR memory
        /// </summary>
        public int SaveSubLink(int dstLaneStart, int laneCnt, int subLinkCnt)
        {
            int retc = 0;

            if (dstLaneStart == 0)
            {
                // This copies only the list. The DDRBlock objects and their data arrays are
                // shared, so a merge writes into the blocks that are still in use.
                m_saveSubLinkBlocks = new List<DDRBlock>();
                for (int i = 0; i < m_blocks.Count; i++)
                    m_saveSubLinkBlocks.Add(m_blocks[i]);
            }
            else
            {
                int hsLaneStart = dstLaneStart;
                // With one lane per sublink and two sublinks, the high-speed data goes to lane 2,
                // not dstLaneStart.
                if (laneCnt == 1 && subLinkCnt == 2)
                    hsLaneStart = 2;
                bool packLane1 = laneCnt == 2 & subLinkCnt == 2;
                retc = MergeBlocks(m_blocks, m_saveSubLinkBlocks, dstLaneStart, hsLaneStart, laneCnt, packLane1);
            }
            return retc;
        }

        /// <summary>
        /// Restore the image from SaveSubLink()
        /// </summary>
        public void RestoreSubLink()
        {
            m_blocks = m_saveSubLinkBlocks;
        }

        /// <summary>
        /// Merges record by record, in 32-byte steps. Source and destination must have the same
        /// number of blocks, and matching blocks the same lengths.
        /// </summary>
        public int MergeBlocks(List<DDRBlock> srcBlocks, List<DDRBlock> dstBlocks, int dstLPLaneStart,
            int dstHSLaneStart, int laneCnt, bool packLane1)
        {
            int retStat = 0;

            if (srcBlocks.Count != m_blocks.Count)
                return ERR.RErr(-1, "Merge: src and dst block count is not the same");

            for (int i = 0; i < srcBlocks.Count; i++)
            {
                if (srcBlocks[i].m_byteLen != m_blocks[i].m_byteLen)
                    return ERR.RErr(-1, "Merge: src and dst block lengths are not the same");
                for (int j = 0; j < srcBlocks[i].m_byteLen; j += CTN_TX1A)
                {
                    retStat = CPhyData.MergeRec(srcBlocks[i].m_data, j, dstLPLaneStart, dstHSLaneStart,
                        laneCnt, dstBlocks[i].m_data, j, packLane1);
                    if (retStat < 0)
                        return retStat;
                }
            }
            return 0;
        }
        #endregion

        #region Transfer code space to target memory through SDRAM_DMA block
        /// <summary>
        /// Writes every block to DDR at its allocated address. Nothing is done if DefineBlock
        /// already downloaded each block as it was defined.
        /// </summary>
        public int Download()
        {
            // if memory is already downloaded, don't do it now
            if (m_downloadOnDefine)
                return 0;

            int retc = 0;
            m_comm.QuietFPGA(0, false);

            for (int i = 0; i < m_blocks.Count; i++)
            {
                DDRBlock block = m_blocks[i];
                int retStat = m_comm.WriteDDR(0, block.m_addr, block.m_byteLen, block.m_data, ref m_abort);
                if (retStat < 0)
                    return ERR.RErr(retStat, "Download: error writing DDR memory");
            }

            return retc;
        }
        #endregion

        #region Compile and load sequencer program from m_seq
        /// <summary>
        /// Compile the sequencer program from m_seq and m_blocks, and write it to FPGA memory
        /// </summary>
        /// <returns></returns>
        public int WriteSeq()
        {
            byte[] recs = new byte[20 * m_seq.Count];
            int recInx = 0;
            int recLen = 20;

            // compile each sequence line
            for (int i = 0; i < m_seq.Count; i++)
            {
                SeqLine line = m_seq[i];

                DDRBlock block = FindBlock(line.m_blockName);
                if (block == null)
                    return ERR.RErr(-1, "WriteSeq: error invalid block name " + line.m_blockName);

                // DDR is addressed in 64-byte units; for example, byte address 128 with 256 bytes
                // becomes record address 2, count 4.
                int ddrRecordAddr = block.m_addr / MAX_BIT_RATE_REPL;
                int ddrRecordCount = block.m_byteLen / MAX_BIT_RATE_REPL;

                // resolve the branch destination into the loop count 2 field
                if (line.m_brCode != 0)
                {
                    int dstInx = FindSeqLineIndex(line.m_brLabel);
                    if (dstInx < 0)
                        return ERR.RErr(-1, "WriteSeq: error invalid branch destination " + line.m_brLabel);

                    SeqLine dstLine = m_seq[dstInx];

                    // encode dest instruction inside loop flags
                    int cnt2Ext = 0;
                    if (dstLine.m_flags.IsFlagSet(256))
                        cnt2Ext |= 1;
                    if (dstLine.m_flags.IsFlagSet(512))
                        cnt2Ext |= 2;
                    if (dstLine.m_flags.IsFlagSet(1024))
                        cnt2Ext |= 4;

                    // Slot 2 becomes: destination index in bits 0..15, event and polarity in bits
                    // 16..20, and the target line's nesting bits in bits 21..23. This overwrites
                    // the line's own slot, so running WriteSeq twice re-encodes a value that is
                    // already encoded.
                    line.m_loopCnt[2] = dstInx | (line.m_loopCnt[2] << 16) | (cnt2Ext << 21);
                }

                // encode line
                long rec1 = ddrRecordAddr;
                // rec1 layout: record address in bits 0..27, record count in bits 28..55, low byte
                // of loop count 0 in bits 56..63.
                rec1 |= ((long)ddrRecordCount) << 28;
                rec1 |= ((long)(line.m_loopCnt[0] & 0xFF)) << 56;
                // rec2 layout: the remaining bits of loop count 0 above bit 8 at the bottom, loop
                // count 1 from bit 16, loop count 2 from bit 40.
                long rec2 = (line.m_loopCnt[0] >> 8) | ((long)line.m_loopCnt[1] << 16) |
                    ((long)line.m_loopCnt[2] << 40);
                int rec3 = line.m_brCode;
                rec3 |= ((line.m_flags & 0xFF) << 4);
                // Bit 12 of rec3 repeats the clear-event flag, since only flags 0..7 fit in bits
                // 4..11.
                if (line.m_flags.IsFlagSet(0x800))
                    rec3 |= 0x1000;
                Array.Copy(BitConverter.GetBytes(rec1), 0, recs, recInx, sizeof(long));
                Array.Copy(BitConverter.GetBytes(rec2), 0, recs, recInx + sizeof(long), sizeof(long));
                Array.Copy(BitConverter.GetBytes(rec3), 0, recs, recInx + CTN_TX1B, sizeof(int));

                recInx += recLen;
            }
            return WriteSeqBlk(recs, 0, true);
        }

        /// <summary>
        /// Register 19 selects the RAM with bit 8 set for reading; a 0-1-0 pulse on bit 9 latches
        /// the selection. The data is then read at ramID &lt;&lt; 24.
        /// </summary>
        public int ReadHostMemBlk(int startAddr, int byteCnt, int ramID, ref byte[] recs)
        {
            recs = new byte[byteCnt];
            // setup memory read parameters
            int retStat = m_comm.SetReg(74, startAddr);
            if (retStat < 0) return retStat;

            // part 1, setup memory address space
            retStat = m_comm.SetReg(19, ramID | 0x100);
            if (retStat < 0) return retStat;

            // part 2, toggle bit 9 0 to 1 to 0 to latch program address space
            retStat = m_comm.ToggleReg(19, 0x200);
            if (retStat < 0) return retStat;

            // retrieve data -- convert ramID to an addrss
            long addr = ((long)ramID << 24);
            retStat = m_comm.ReadFPGA(addr, recs.Length, 0, recs, 0u);
            if (retStat < 0) return retStat;
            return 0;
        }

        /// <summary>
        /// This is the same setup as the read path, but bit 8 is left clear, which selects writing.
        /// </summary>
        public int WriteHostMemBlk(byte[] recs, int startAddr, int ramID, bool verify)
        {
            int retStat = m_comm.SetReg(74, startAddr);
            if (retStat < 0) return retStat;

            // part 1, setup memory address space
            retStat = m_comm.SetReg(19, ramID | 0x0);
            if (retStat < 0) return retStat;

            // part 2, toggle bit 9 0 to 1 to 0 to latch program address space
            retStat = m_comm.ToggleReg(19, 0x200);
            if (retStat < 0) return retStat;

            // write byteCode block to memory
            long addr = ((long)ramID << 24);
            retStat = m_comm.WriteFPGA(addr, recs.Length, 0, recs, 0);
            if (retStat < 0) return retStat;

            if (verify)
            {
                byte[] readRecs = null;
                retStat = ReadHostMemBlk(startAddr, recs.Length, ramID, ref readRecs);
                if (retStat < 0)
                    return ERR.RErr(-113, "WriteHostMemBlk: error can't verify memory block in FPGA (ramID = " + ramID.ToString() + ")");

                for (int i = 0; i < recs.Length; i++)
                {
                    if (recs[i] != readRecs[i])
                        return ERR.RErr(-113, "WriteHostMemBlk: memory block verify failure in FPGA (ramID = " + ramID.ToString() + ")");
                }
            }

            return 0;
        }

        /// <summary>
        /// Load into the sequence memory.
        /// </summary>
        /// <param name="recs"></param>
        /// <param name="verify"></param>
        /// <returns></returns>
        public int WriteSeqBlk(byte[] recs, int startAddr, bool verify)
        {
            // The sequence RAM holds fewer than 8192 records of 20 bytes each.
            if ((recs.Length % 20) != 0) return -108;
            if ((recs.Length / 20) >= 8192) return -108;
            return WriteHostMemBlk(recs, startAddr, 21, verify);
        }

        public int ReadSeqBlk(int startAddr, int recCnt, ref byte[] recs)
        {
            if ((startAddr + recCnt) >= 8192) return -108;
            return ReadHostMemBlk(startAddr, recCnt * 20, 21, ref recs);
        }

        /// <summary>
        /// Start the sequence memory running
        /// </summary>
        public int RunPG()
        {
            ForceResetPattern(false);

            // set start addr to zero
            SetLoaderStartAddr(0);

            // soft reset processor
            int retStat = m_comm.ToggleReg(31, 0x40L);
            if (retStat < 0) return retStat;

            retStat = m_comm.OrReg(30, 0x1L);
            if (retStat < 0) return retStat;

            m_PGIsRunning = true;
            return 0;
        }

        /// <summary>
        /// Stop the sequence memory running
        /// </summary>
        public int StopPG()
        {
            int retStat;

            // The status is read before the stop, because once stopped the processor no longer
            // reports that it is waiting at the end.
            bool notWaitingAtEnd = !IsWaitingAtEnd();
            retStat = m_comm.AndNotReg(30, 0x1L);
            if (retStat < 0) return retStat;

            retStat = m_comm.ToggleReg(31, 0x40L);
            if (retStat < 0) return retStat;

            m_PGIsRunning = false;

            retStat = m_comm.SetOrClearRegField(65, 0x20L, true);
            if (retStat < 0) return retStat;

            // if stopping while the program is not waiting at its end, then clear
            // the line driver controls
            if (notWaitingAtEnd)
            {
                // If the program is cut off mid-pattern, the lines are forced to LP-11 and
                // register 4 bit 27 is held for the 10 ms settle below, then both are released.
                retStat = ForceAllLP11(true);
                if (retStat < 0) return retStat;

                retStat = m_comm.OrReg(4, 0x8000000L);
                if (retStat < 0) return retStat;
            }

            retStat = ResetWaitEvtState();
            if (retStat < 0) return retStat;

            retStat = EnableInsert(false);
            if (retStat < 0) return retStat;

            // The result of this call is overwritten unchecked by the next assignment.
            retStat = EnableWaitEvents(false);

            Util.Sleep(10);

            retStat = m_comm.AndNotReg(4, 0x8000000L);
            if (retStat < 0) return retStat;

            retStat = ForceAllLP11(false);
            if (retStat < 0) return retStat;
            return 0;
        }

        public int ClearEvents(int eventMask)
        {
            return m_comm.SetWData(30, 0x8L,
                new long[] { eventMask });
        }

        public int SetEvents(int eventMask)
        {
            return m_comm.SetWData(30, 0x10L,
                new long[] { eventMask });
        }

        public int SetLoaderStartAddr(int startAddr)
        {
            return m_comm.SetWData(30, 0x2L,
                new long[] { startAddr });
        }

        public int SetHostBranchAddr(int branchAddr, int inLoopFlags)
        {
            // Loop flags go in bits 16 and up, the branch address in bits 0..15.
            branchAddr = branchAddr | inLoopFlags << 16;
            return m_comm.SetWData(30, 0x4L,
                new long[] { branchAddr });
        }

        public int SetHostExitAddr(int exitAddr)
        {
            return m_comm.SetWData(30, 0x100L,
                new long[] { exitAddr });
        }

        public int SetHostExit(bool enable)
        {
            return m_comm.SetOrClearRegField(30, 0x80L, enable);
        }

        public int ResetBranchMasks()
        {
            return m_comm.ToggleReg(30, 0x20L);
        }

        public int GetBranchMasks(ref UInt32 testBranchMask, ref UInt32 takeBranchMask, ref UInt32 holdEvtMask)
        {
            return m_comm.GetRData(30, 0x40L, ref testBranchMask, ref takeBranchMask, ref holdEvtMask);
        }

        public int Abort()
        {
            return 0;
        }

        public bool IsPGRunning()
        {
            return m_PGIsRunning;
        }

        public bool IsPGIdle()
        {
            return !m_PGIsRunning;
        }

        public int GetPGPctUsed()
        {
            // Percent of the 2 GiB DDR allocated so far, e.g. 1 GiB allocated gives 50.
            return (int)(100.0 * m_DDRAddr / m_maxDDRAddr);
        }
        #endregion

        #region lane control functions
        /// <summary>
        /// Return incremental delay per unit
        /// serializer increment
        /// </summary>
        /// <returns></returns>
        public double LaneDlyIncr()
        {
            // One serializer unit interval; at a 2 Gbps serial rate this is 0.5 ns.
            return 1.0 / m_serialBitRate;
        }

        public double LaneDlyIncr(double hsBitRate)
        {
            int hsRepl = GetBitRateRepl(hsBitRate);
            return 1.0 / (hsBitRate * hsRepl);
        }

        /// <summary>
        /// Return maximum lane delay
        /// </summary>
        /// <returns></returns>
        public double MaxLaneDly()
        {
            return MAX_SERUI_DLY * LaneDlyIncr();
        }

        public double MaxLaneDly(double hsBitRate)
        {
            return MAX_SERUI_DLY * LaneDlyIncr(hsBitRate);
        }

        public void SetMaxSkewDelay(double maxSkewDelay)
        {
            m_maxSkewDelay = maxSkewDelay;
        }

        public double GetMaxSkewDelay()
        {
            return m_maxSkewDelay;
        }

        /// <summary>
        /// Set the delay for each lane, m_laneDlys
        /// </summary>
        public int UpdateLaneDlys()
        {
            int retStat = 0;
            int itemp = 0, ival;
            for (int i = 0; i < 4; i++)
            {
                ival = (int)Math.Round(m_laneDlys[i] / LaneDlyIncr());
                if (ival > MAX_SERUI_DLY)
                    ival = MAX_SERUI_DLY;
                int intDly = MAX_SERUI_DLY - ival;
                itemp |= (intDly) << (8 * i);
            }

            // set the new loop delay value, and toggle try bit to update
            retStat = m_comm.SetWData(65, 0x4000L,
                            new long[] { itemp });
            if (retStat < 0) return retStat;

            Util.Sleep(10);

            // The readback only completes the update handshake; its value is discarded.
            int temp = 0;
            retStat = m_comm.GetRData(65, 0x8000L, ref temp);
            if (retStat < 0) return retStat;

            return 0;
        }

        /// <summary>
        /// Get the lane delays as defined on the PHY side.
        /// </summary>
        /// <param name="dlys"></param>
        /// <returns></returns>
        public int GetLaneDlys(ref double[] dlys)
        {
            dlys = new double[4];

            int temp = 0;
            int retStat = m_comm.GetRData(65, 0x8000L, ref temp);
            if (retStat < 0) return retStat;

            // This reads back the raw register fields, which are the inverted values written by
            // UpdateLaneDlys, not the requested delays.
            for (int i = 0; i < 4; i++)
            {
				int tmp2 = (temp >> (8 * i)) & 0xFF;
                dlys [i] = tmp2 * LaneDlyIncr(); 
            }

            return 0;
        }

        /// <summary>
        /// Get the lane delays as defined on the PHY side.
        /// </summary>
        /// <param name="lane"></param>
        /// <param name="dly"></param>
        /// <returns></returns>
        public int GetLaneDly(int lane, ref double dly)
        {
            if (lane < 0 || lane >= 4)
                return -108;

            int temp = 0;
            int retStat = m_comm.GetRData(65, 0x8000L, ref temp);
            if (retStat < 0) return retStat;

            int tmp2 = (temp >> (8 * lane)) & 0xFF;
            dly = tmp2 * LaneDlyIncr();

            return 0;
        }

        public int SetLaneDly(int lane, double dly, bool update)
        {
            if (lane < 0 || lane >= 4)
                return -108;

            m_laneDlys[lane] = dly;

            int retStat = 0;
            if (update)
                retStat = UpdateLaneDlys();

            return retStat;
        }
        #endregion

        #region Instrument EEPROM
        /// <summary>
        /// Read a byte from the HW configuration memory EEPROM
        /// </summary>
        public int ReadEEPROMByte(int addr, ref int val)
        {
            int retStat;
            // Taking the lock keeps the address set and the data read paired when another thread
            // uses the same comm object.
            lock (m_comm)
            {
                retStat = m_comm.SetReg(28, addr);
                if (retStat < 0)
                    return retStat;

                retStat = m_comm.GetRData(4, 0x10000000L, 1, ref val);
                if (retStat < 0)
                    return retStat;
                val = (val & 0xFF);
            }
            return 0;
        }

        public int ReadEEPROMByte(int addr, ref byte val)
        {
            int tval = 0;
            int retStat = ReadEEPROMByte(addr, ref tval);
            val = (byte)tval;
            return retStat;
        }

        public int ReadEEPROMShort(int addr, ref int val)
        {
            int retStat;
            int tval = 0;

            retStat = ReadEEPROMByte(addr, ref tval);
            if (retStat < 0) return retStat;
            val = tval;

            retStat = ReadEEPROMByte(addr + 1, ref tval);
            if (retStat < 0) return retStat;
            // Little-endian: the low byte is at addr, the high byte at addr + 1.
            val = val | (tval << 8);
            return 0;
        }

        public int ReadEEPROMFloat(int addr, ref float val)
        {
            int retStat;
            byte[] tvals = new byte[sizeof(float)];

            for (int i = 0; i < sizeof(float); i++)
            {
                retStat = ReadEEPROMByte(addr++, ref tvals[i]);
                if (retStat < 0) return retStat;
            }
            val = BitConverter.ToSingle(tvals, 0);
            return 0;
        }

        /// <summary>
        /// Write a byte to the instrument's EEPROM.
        /// </summary>
        public int WriteEEPROMByte(int addr, int val, bool verify)
        {
            int retStat;
            lock (m_comm)
            {
                retStat = m_comm.SetReg(28, addr);
                if (retStat < 0)
                    return retStat;

                retStat = m_comm.SetWData(4, 0x20000000L, new long[]{val});
                if (retStat < 0)
                    return retStat;

                // need about 7 msec between writes to different EEPROM address for verify
                Thread.Sleep(7);

                // The verify read takes the same lock again; C# monitors are re-entrant, so this
                // does not deadlock.
                if (verify)
                {
                    int readVal = 0;
                    retStat = ReadEEPROMByte(addr, ref readVal);
                    if (retStat < 0)
                        return retStat;
                    if (readVal != val)
                        return -113;
                }
            }
            return 0;
        }

        public int WriteEEPROMShort(int addr, int val, bool verify)
        {
            int retStat = WriteEEPROMByte(addr, (val & 0xFF), verify);
            if (retStat < 0) return retStat;
            retStat = WriteEEPROMByte(addr + 1, ((val >> 8) & 0xFF), verify);
            if (retStat < 0) return retStat;
            return 0;
        }

        public int WriteEEPROMFloat(int addr, float val, bool verify)
        {
            int retStat;
            // The byte order from GetBytes must match what BitConverter.ToSingle expects in
            // ReadEEPROMFloat.
            byte[] rval = val.GetBytes();
            for (int i = 0; i < sizeof(float); i++)
            {
                retStat = WriteEEPROMByte(addr++, rval[i], verify);
                if (retStat < 0) return retStat;
            }
            return 0;
        }
        #endregion

        #region Calibration and user data functions

        CPhyInstEEPROMData m_calData = new CPhyInstEEPROMData();

        /// <summary>
        /// Read instrument's EEPROM data -- do not call this function
        /// directly, instead, call ReadCalVoltData
        /// </summary>
        public int ReadEEPROMData(CPhyInstEEPROMData data)
        {
            int retStat;
            int inx = 0;
            float val = 0;
            // Without a device, calibration defaults to zero offset and gain 1/4, so later voltage
            // math still has usable values.
            if (IsOffline()) // initialize EEPROM for default  drvGain == 1.0/4.0
            {
                for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
                {
                    data.drvOff[i] = 0.0;
                    data.drvGain[i] = 1.0 / 4.0;
                }
                return 0;
            }

            // Layout: 48 offsets, then 48 gains, each a 4-byte float. The offset is range-checked
            // and stored before its read status is tested.
            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                retStat = ReadEEPROMFloat(inx, ref val);
                // sanity check of data
                if (val < -0.1 || val > +0.1) val = (float)0.001;
                data.drvOff[i] = val;
                if (retStat < 0) return retStat;
                inx += sizeof(float);
            }

            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                retStat = ReadEEPROMFloat(inx, ref val);
                if (retStat < 0) return retStat;

                // sanity check of returned results, nominal driver gain, 0.251
                if (val < -0.2 || val > +0.3)
                    val = (float)0.251;
                data.drvGain[i] = val;
                inx += sizeof(float);
            }
            return 0;
        }

        /// <summary>
        /// Write instrument's EEPROM data -- do not
        /// call this function directly, instead use WriteCalVoltData
        /// </summary>
        public int WriteEEPROMData(CPhyInstEEPROMData data, bool verify)
        {
            int retStat;
            int inx = 0;
            if (IsOffline()) return 0;
            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                retStat = WriteEEPROMFloat(inx, (float)data.drvOff[i], verify);
                if (retStat < 0) return retStat;
                inx += sizeof(float);
            }
            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                retStat = WriteEEPROMFloat(inx, (float)data.drvGain[i], verify);
                if (retStat < 0) return retStat;
                inx += sizeof(float);
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Control the insert module -- the insert module is optionally enabled while the PG module
        /// is waiting at the instruction LTEND and waiting for an host end event to occur.  When not waiting
        /// at LEND, insert is also disabled.
        /// </summary>
        public int EnableInsert(bool enable)
        {
            return m_comm.SetOrClearRegField(67, 0x1L, enable);
        }

        /// <summary>
        /// Initialize the insert module
        /// wait -- if true, wait for software to respond.  If false
        ///     insert immediately, following insert begin code
        /// rearm -- if true, re-arm the next insert following insert end code
        /// </summary>
        public int InitInsert(bool wait, bool rearm, int startAddr, int endAddr, int loopCnt)
        {
            int retStat = m_comm.SetOrClearRegField(67, 0x8L,
                wait);
            if (retStat < 0) return retStat;
            retStat = m_comm.SetOrClearRegField(67, 0x100L,
                rearm);
            if (retStat < 0) return retStat;
            retStat = m_comm.SetWData(67, 0x2L,
                            new long[] { startAddr, endAddr, loopCnt });
            if (retStat < 0) return retStat;
            retStat = ResetInsertStatus();
            return retStat;
        }

        /// <summary>
        /// Load insert instructions into memory, and specify the length of the
        /// next unit interval.
        /// </summary>
        /// <param name="recs"></param>
        /// <param name="verify"></param>
        /// <returns></returns>
        public int WriteIBlk(byte[] recs, int startAddr, int recCnt, int UILen, bool verify)
        {
            // Insert records are 32 bytes each, and the insertion memory (RAM 15) holds fewer than
            // 2048 of them.
            int len = CTN_TX1A * recCnt;

            if ((recs.Length % CTN_TX1A) != 0) return -108;
            if (recs.Length < len)  return -108;
            if (recCnt >= 2048)
                return ERR.RErr(-108, "Error: command insertion failed (comand is too long for insertion memory in probe).");

            int retStat = WriteHostMemBlk(recs, startAddr, 15, verify);
            if (retStat < 0) return retStat;

            // set the UI value for the address to be executed by the next insertion in FPGA
            retStat = m_comm.SetReg(69, UILen);
            if (retStat < 0) return retStat;

            return 0;
        }

        public int ReadIBlk(int startAddr, int endAddr, ref byte[] recs)
        {
            if (startAddr >= 2048 || endAddr >= 2048)
                return -108;
            int len = endAddr - startAddr;
            if (len <= 0)
                return -108;
            return ReadHostMemBlk(startAddr, CTN_TX1A * len, 15, ref recs);
        }

        public int ForceInsert()
        {
            return m_comm.ToggleReg(67, 0x80L);
        }

        const long rearmInsert = 0x020;
        public int ResetInsertStatus()
        {
            if (IsOffline())
                return 0;

            return m_comm.ToggleReg(67, rearmInsert);
        }

        public int GetInsertStatus()
        {
            if (IsOffline())
                return 0;
            int val = 0;
            // A failed register read is reported as status 0, which means no flags are set.
            return m_comm.GetRData(67, 0x40L, ref val) < 0 ? 0 : val;
        }

        public bool SawInsertCode()
        {
            return (GetInsertStatus() & 0x1) != 0;
        }

        public bool SawDidInsert()
        {
            return (GetInsertStatus() & 0x2) != 0;
        }

        public bool IsWaitingAfterInsert()
        {
            return (GetInsertStatus() & 0x4) != 0;
        }

        public bool IsInserting()
        {
            return (GetInsertStatus() & 0x8) != 0;
        }

        #region Voltages Vlow, Vhigh, Cterm, etc.
        /// <summary>
        /// Initialize all DACs on the instrument to zero.  Use this function
        /// at power up instead of SetVoltages
        /// </summary>
        public int InitDACs()
        {
            if (IsOffline())
                return 0;

            int val = 0xC1400;
            // Bit 31 and bit 30 together address both DAC devices in one write.
            return m_comm.SetWData(4, (long)unchecked((int)0xC0000000), new long[] { val });
        }

        /// <summary>
        /// Initialize all calibrated DACs on the instrument.  Use this after
        /// calibration of voltages or when disabling a link.
        /// </summary>
        /// <returns></returns>
        public int InitThresholds(double contThresh, double recvThresh, double LPLowV, double LPHighV)
        {
            if (IsOffline())
                return 0;

            // The continuity threshold is scaled by 110/210 before it is set on the DAC; for
            // example, 2.1 V becomes 1.1 V.
            contThresh = 110.0 * contThresh / 210.0;
            int retStat = SetDACVoltage(0, 27, recvThresh);
            if (retStat < 0) return retStat;
            retStat = SetDACVoltage(0, 31, contThresh);
            if (retStat < 0) return retStat;
            retStat = SetDACVoltage(0, 29, LPLowV);
            if (retStat < 0) return retStat;
            retStat = SetDACVoltage(0, 30, LPHighV);
            if (retStat < 0) return retStat;
            return 0;
        }

        /// <summary>
        /// Set an uncalibrated DAC channel to the requested voltage (single-ended)
        /// ICDriver, Chan(24-27) -2.7 - +2.7V
        /// ICDriver, Chan(28) -2.7 - .1V
        /// ICDriver, Chan(29) -.15 - +1.95V
        /// ICDriver, Chan(30) -.45 - +2.25V
        /// ICDriver, Chan(31) 0 - +5V
        /// </summary>
        public int SetUncalHSVoltage(int chan, double voltage)
        {
            int id;
            // Channels 0..23 are on DAC 0 and 24..47 on DAC 1, using the same channel numbers
            // again.
            if (chan < 24)
                id = 0;
            else
                id = 1;
            int DACChan = chan - 24 * id;
            return SetDACVoltage(id, DACChan, voltage);
        }

        public int SetDACVoltage(int id, int DACChan, double voltage)
        {
            int val = 0;
            if (IsOffline()) return 0;
            if (id != 0 && id != 1) return -108;
            if (DACChan < 0 || DACChan >= 32) return -108;

            // Each channel range has its own transfer function into a 12-bit code. For channels
            // 0..23, -0.6 V gives 0 and 1.2 V gives 4096, which is clamped to 4095. Channel 29 is
            // inverted. Channels 24..26 and 28 fall through with code 0.
            if (DACChan < 24)
                val = (int)(((voltage + 0.600) * 4096) / 1.8);
            else if (DACChan == 29)
                val = 4096 - (int)(((voltage + 0.280) * 4096) / 0.99);
            else if (DACChan == 30)
                val = (int)((voltage * 4096) / 1.8);
            else if (DACChan == 27 || DACChan == 31)
                val = (int)((voltage * 4096.0) / 5.0);

            if (val < 0) val = 0;
            if (val > 0xFFF) val = 0xFFF;

            if (val < 0 || val > 4095)
                return -108;

            // Command word: channel in bits 16 and up, the 12-bit code shifted left by 2, and bits
            // 14..15 set.
            val = 0xC000 | (val << 2) | (DACChan << 16);
            int mask = (id == 1 ? int.MinValue : 0x40000000);
            return m_comm.SetWData(4, (long)mask, new long[] { val });
        }

        /// <summary>
        /// Set the calibrated high speed voltages and thresholds on the instrument
        /// </summary>
        public int SetVoltages(HWConfig config)
        {
            if (IsOffline())
                return 0;

            int retStat;
            retStat = InitDACs();
            if (retStat < 0)
                return retStat;

            // SetCalHSVoltage's first argument is the lane; every lane is given all three wires
            // with its high and low voltages.
            for (int chan = 0; chan < 4; chan++)
            {
                double vH = config.HSHighVoltages[chan];
                double vL = config.HSLowVoltages[chan];
                for (int wireInx = 0; wireInx < 3; wireInx++)
                {
                    retStat = SetCalHSVoltage(chan, wireInx, vL, vH);
                    if (retStat < 0)
                        return retStat;
                }
            }

            retStat = InitThresholds(config.lp0ContThresh, config.lp1ContThresh, config.LPLowVoltage, config.LPHighVoltage);
            if (retStat < 0) return retStat;

            return 0;
        }

        /// <summary>
        /// Set all driver outputs to a fixed voltage set by user for calibration setup
        /// </summary>
        private int InitVoltagesForCal(double voltage)
        {
            int retStat;
            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                retStat = SetUncalHSVoltage(i, voltage);
                if (retStat < 0)
                    return retStat;
            }
            return 0;
        }

        /// <summary>
        /// Set the driver outputs of each wire alternately to voltage A and voltage B:
        /// [A][B][A][B]
        /// </summary>
        private int InitVoltagesForCalPhase2()
        {
            int retStat;
            double voltageA = 0.4, voltageB = 0.000;
            for (int lane = 0; lane < 4; lane++)
            {
                for (int wire = 0; wire < 3; wire++)
                {
                    for (int drv = 0; drv < 4; drv++)
                    {
                        // Channel layout is lane*12 + wire*4 + driver, so lane 1, wire 2, driver 3
                        // is channel 23.
                        int chan = lane * 12 + wire * 4 + drv;
                        double voltage = (drv & 1) == 0 ? voltageA : voltageB;
                        retStat = SetUncalHSVoltage(chan, voltage);
                        if (retStat < 0)
                            return retStat;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Set all driver outputs so that we can measure the driver offset, two lanes grouped together as follows:
        /// [ A ]  [ A ]   [ B ] [ B ] - 1st group
        /// </summary>
        private int InitVoltagesForCal(double vA, double vB)
        {
            double vHigh = 0.0;
            int retStat;

            for (int i = 0; i < LANE_VOLT_CHAN_CNT; i++)
            {
                // Within each group of four drivers, drivers 0 and 1 get vA and drivers 2 and 3
                // get vB.
                if ((i % 4) < 2) vHigh = vA;
                else vHigh = vB;
                retStat = SetUncalHSVoltage(i, vHigh);
                if (retStat < 0)
                    return retStat;
            }
            return 0;
        }

        private int ReadVoltage(int laneInx, int wireInx, ref double volt)
        {
            int temp = 0;

            int incAdcCntrlCode = 1 << 0;
            int ResetAdcCntrlCode = 1 << 1;
            int txEnaCntrlCode = 1 << 6;
            int muxSrcCntrlCode = 1 << 8;

            // The ADC mux input for a lane and wire is 3*lane + (2 - wire), so the wires are
            // indexed in reverse. It sits in bits 2 and up next to the control bits.
            int adcCntrlVal = ((3 * laneInx + (2 - wireInx)) << 2) | incAdcCntrlCode | ResetAdcCntrlCode | txEnaCntrlCode;

            int retStat = m_comm.SetReg(29, adcCntrlVal);
            if (retStat < 0)
                return retStat;

            retStat = m_comm.ToggleReg(29, muxSrcCntrlCode);
            if (retStat < 0)
                return retStat;

            // reset the ADC (active low)
            retStat = m_comm.AndNotReg(29, ResetAdcCntrlCode);
            if (retStat < 0)
                return retStat;

            // increment the ADC MUX's PERIOD number of times
            for (int timeInx = 0; timeInx < 16; timeInx++)
            {
                retStat = m_comm.AndNotReg(29, incAdcCntrlCode);
                if (retStat < 0)
                    return retStat;

                retStat = m_comm.OrReg(29, incAdcCntrlCode);
                if (retStat < 0)
                    return retStat;
            }

            // release adc (active low)
            retStat = m_comm.OrReg(29, ResetAdcCntrlCode);
            if (retStat < 0)
                return retStat;

            // read the adc value
            retStat = m_comm.GetReg(153, ref temp);
            if (retStat < 0)
                return retStat;

            // Turns the 12-bit ADC count into volts: the count is scaled to a 2.5 V full scale,
            // the 0.8333 offset is removed, and the result is multiplied by 3. A count of 4096
            // gives 5.0 V and a count of 1365 gives about 0 V.
            volt = 3.0 * (2.5 * temp / 4096.0 - 0.833333);
            return 0;
        }


        /// <summary>
        /// Set the driver output resistor network for calibration of a wire pair
        /// </summary>
        public int SetSerStateForCal(int wireInx, int wireState)
        {
            int[][] sample = { new int[] { 3, 4 }, new int[] { 5, 2 }, new int[] { 6, 1 } };
            int sampleState = sample[wireInx][wireState];
            int[] wirePat = new int[] { sampleState };
            return SetRawHSHostPattern(wirePat, 4);
        }

        public int SetSerStateForCalPhase2(int wireInx, int wirePat)
        {
            int[] pattern = { 2, 1, 4 };
            int[] pattern2 = { 5, 6, 3 };
            int sampleState = ((wirePat == 1) ? pattern[wireInx] : pattern2[wireInx]); // get respective state of current wire
            int[] wirePat2 = new int[] { sampleState };
            return SetRawHSHostPattern(wirePat2, 4);
        }

        public int SetSerStatePat(int wireInx, int wirePat)
        {
            int[] patternA = { 3, 5, 2 };
            int[] patternOS = { 2, 1, 4 };
            int[] patternZS = { 5, 6, 3 };
            int[] patternAU = { 4, 2, 1 };
            int[][] statePats = { patternA, patternOS, patternZS, patternAU };
            int[] target = { statePats[wirePat][wireInx] };
            return SetRawHSHostPattern(target, 4);
        }

        public void ChanToWire(int chan, ref int lane, ref int wire, ref int drv)
        {
            lane = chan / 12;
            wire = (chan % 12) / 4;
            drv = chan % 4;
        }

        public int WireToChan(int lane, int wire, int drv)
        {
            return lane * 12 + wire * 4 + drv;
        }

        public double ReadAvgV(int laneInx, int wireInx)
        {
            int retc;
            int numMeas = 20;
            double[] volts = new double[numMeas];
            double retVal = 0.0;
            for (int i = 0; i < numMeas; i++)
            {
                retc = ReadVoltage(laneInx, wireInx, ref volts[i]);
                if (retc < 0) return retc;
                if (i > 0) retVal += volts[i];		// first voltage measurement is false, so ignore it
            }
            // 19 samples are averaged, because the first one is dropped. On a read error the
            // negative status is returned as if it were a voltage.
            return retVal / (numMeas - 1);
        }

        /// <summary>
        /// Check voltages. Can be used after applying HS voltage calibration
        /// </summary>
        /// <param name="measV">Return values of all driver channels and patterns.</param>
        public int CheckVoltages(ref int[] measV)
        {
            measV = new int[LANE_VOLT_CHAN_CNT];
            for (int wirePat = 0; wirePat <= 3; wirePat++)
            {
                for (int wireInx = 0; wireInx <= 2; wireInx++)
                {
                    SetSerStatePat(wireInx, wirePat);
                    Util.Sleep(10);

                    for (int lane = 0; lane < 4; lane++)
                    {
                        // The measurement index is lane*12 + wire*4 + pattern, so the pattern
                        // index takes the place of the driver in the channel layout.
                        int wire = 12 * lane + 4 * wireInx + wirePat;
                        measV[wire] = (int)(1000.0 * ReadAvgV(lane, wireInx) + 0.5);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Calibration Voltage Functions - These functions read back the DriverOffset and Driver Gain
        /// for each channel.
        /// </summary>
        public int NewCalVoltage(ref CPhyInstEEPROMData data)
        {
            int retc;
            int counter = 0, wireInx = 0, stateInx = 0;
            // Calibration covers all 48 channels, so it needs all four lanes to be active.
            if (m_activeLaneCnt != 4)
                return ERR.RErr(-1, "Please run calibration with lane count = 4");

            double[] drvOff = data.drvOff;
            double[] drvGain = data.drvGain;

            // Offset measurements for all Lanes and states
            retc = InitVoltagesForCal(0.0, 0.0);
            if (retc < 0) return retc;
            Util.Sleep(10);
            for (stateInx = 0; stateInx <= 3; stateInx++)
            {
                wireInx = 0;
                for (; wireInx <= 2; wireInx++)
                {
                    SetSerStatePat(wireInx, stateInx);
                    Util.Sleep(10);

                    counter = 0;
                    for (; counter < 4; counter++)
                    {
                        int wire = 12 * counter + 4 * wireInx + stateInx;
                        drvOff[wire] = ReadAvgV(counter, wireInx);
                    }
                }
            }

            // Gain measurements for all Lanes and states except AU and AZ (update buddy measurements)
            retc = InitVoltagesForCal(0.4, 0.0);
            if (retc < 0) return retc;
            Util.Sleep(10);
            for (stateInx = 0; stateInx <= 3; stateInx++)
            {
                if (stateInx == 1 || stateInx == 3) continue;       // not AU and AZ

                wireInx = 0;
                for (; wireInx <= 2; wireInx++)
                {
                    SetSerStatePat(wireInx, stateInx);
                    Util.Sleep(10);

                    counter = 0;
                    for (; counter < 4; counter++)
                    {
                        int wire = 12 * counter + 4 * wireInx + stateInx;
                        double tempRead = ReadAvgV(counter, wireInx);
                        drvGain[wire] = (tempRead - drvOff[wire]) / 0.4;
                    }
                }
            }

            // Gain measurements for all Lanes and states except A0 and A1(update buddy measurements)
            retc = InitVoltagesForCal(0.0, 0.4);
            if (retc < 0) return retc;
            Util.Sleep(10);
            for (stateInx = 0; stateInx <= 3; stateInx++)
            {
                if (stateInx == 0 || stateInx == 2) continue;       // not A0 and A1

                wireInx = 0;
                for (; wireInx <= 2; wireInx++)
                {
                    SetSerStatePat(wireInx, stateInx);
                    Util.Sleep(10);

                    counter = 0;
                    for (; counter < 4; counter++)
                    {
                        int wire = 12 * counter + 4 * wireInx + stateInx;
                        double tempRead = ReadAvgV(counter, wireInx);
                        drvGain[wire] = (tempRead - drvOff[wire]) / 0.4;
                    }
                }
            }
            // This takes the caller's object itself, so later changes the caller makes also change
            // the active calibration.
            m_calData = data;

            return 0;
        }

        /// <summary>
        /// set DAC parameters to adjust high and low voltages on a single HS channel
        /// </summary>
        public int SetCalHSVoltage(int laneInx, int wireInx, double userVL, double userVH)
        {
            int retc = 0;
            double VAL = 0.0, VAH = 0.0, VBL = 0.0, VBH = 0.0, VM00 = 0.0, VM11 = 0.0;

            ComputeVM(m_calData.drvOff, m_calData.drvGain, laneInx,
                wireInx, userVL, userVH, ref VAL, ref VAH, ref VBL, ref VBH, ref VM00, ref VM11);

            int chan0 = 12 * laneInx + 4 * wireInx;                       //calculate start wire
            double swingFactor = 0.010;
            double offsetFactor = -0.003;

            // Small fixed trims are added to the computed high and low driver voltages before they
            // are written.
            retc = SetUncalHSVoltage(chan0, VAH + swingFactor);
            if (retc < 0) return retc;
            retc = SetUncalHSVoltage(chan0 + 1, VAL + offsetFactor);
            if (retc < 0) return retc;

            retc = SetUncalHSVoltage(chan0 + 2, VBH + swingFactor);
            if (retc < 0) return retc;
            retc = SetUncalHSVoltage(chan0 + 3, VBL + offsetFactor);
            if (retc < 0) return retc;
            return 0;
        }

        /// <summary>
        /// Computes the driver voltages from the user entered volatages
        /// </summary>
        public void ComputeVM(double[] drvOff, double[] drvGain, int laneInx, int wireInx, double userVL, double userVH,
            ref double VAL, ref double VAH, ref double VBL, ref double VBH, ref double VM00, ref double VM11)
        {
            int wire0 = laneInx * 12 + wireInx * 4;         //calculate start wire

            double drvGainA = drvGain[wire0];               //grab needed coeeficients
            double drvGainB = drvGain[wire0 + 1];
            double drvGainC = drvGain[wire0 + 2];
            double drvGainD = drvGain[wire0 + 3];
            double drvOffA = drvOff[wire0];
            double drvOffB = drvOff[wire0 + 1];
            double drvOffC = drvOff[wire0 + 2];
            double drvOffD = drvOff[wire0 + 3];

            // Each user voltage is halved before solving. Then a second pass corrects the guess
            // for VAL by the error in the high level, so that VM11 comes out near userVH / 2.
            userVH /= 2.0;
            userVL /= 2.0;
            double centralVolt = (userVH + userVL) / 2.0;

            VAL = userVL;       //initial guess for VxA- = user defined low volt
            VBL = (userVL - drvGainA * VAL - drvOffA) / drvGainB;
            VBH = (centralVolt - drvGainA * VAL - drvOffB) / drvGainD;
            VAH = (centralVolt - drvGainB * VBL - drvOffC) / drvGainC;

            double resO = drvGainC * VAH + drvGainD * VBH + drvOffD;
            double resVolt = userVH - resO;                     //subtract from high volts to get new VAL volt
            VAL = VAL - resVolt;
            VBL = (userVL - drvGainA * VAL - drvOffA) / drvGainB;           //one more adjustment to cover low V diff...
            VBH = (centralVolt - drvGainA * VAL - drvOffB) / drvGainD;      //to get remaining voltages second time thru...
            VAH = (centralVolt - drvGainB * VBL - drvOffC) / drvGainC;

            VM00 = drvGainA * VAL + drvGainB * VBL + drvOffA;
            VM11 = drvGainC * VAH + drvGainD * VBH + drvOffD;
        }
        #endregion

        #region host control bits
        /// <summary>
        /// Control whether host user sequence drives DUT or serializer FPGA drives it.
        /// </summary>
        public bool IsHostPatternEnabled()
        {
            int val = 0;
            if (m_comm.GetReg(65, ref val) < 0)
                return false;
            // Bit 5 of register 65 (CTN_TX1A is 32) reports host-pattern control.
            return (val & CTN_TX1A) != 0;
        }

        public int ForceResetPattern(bool force)
        {
            int retc;

            // Passing true means that force also stops the pattern generator; passing false
            // re-enables wait events and releases the register 65 bit 5 pattern hold.
            if (force)
            {
                retc = ForceAllInhibit(false);
                if (retc < 0) return retc;
                retc = StopPG();
                if (retc < 0) return retc;
            }
            else
            {
                retc = EnableWaitEvents(true);
                if (retc < 0) return retc;
                retc = m_comm.SetOrClearRegField(65, 0x20L, false);
                if (retc < 0) return retc;
            }
            return 0;
        }

        /// <summary>
        /// Set a high speed host pattern
        /// </summary>
        public int SetHSHostPattern(int[][] hsSyms, bool rawStates, int activeLaneCnt, int symCnt, int symsPerWord)
        {
            byte[] recs = null;
            int retStat = BuildHSRec(hsSyms, rawStates, activeLaneCnt, symCnt, symsPerWord, ref recs);
            if (retStat < 0)
                return retStat;
            retStat = m_comm.SetWData(65, 0x10L, recs);
            if (retStat < 0)
                return retStat;
            return 0;
        }

        public int SetHSHostPattern(int[][] hsSyms, bool rawStates, int activeLaneCnt, int symCnt, int symsPerWord,
            bool force)
        {
            int retStat = SetHSHostPattern(hsSyms, rawStates, activeLaneCnt, symCnt, symsPerWord);
            if (retStat < 0)
                return retStat;
            return ForceResetPattern(force);
        }

        /// <summary>
        /// Define a raw high speed host pattern for all four lanes
        /// </summary>
        public int SetRawHSHostPattern(int[] symPat, int laneCnt)
        {
            int symCnt = 16;
            int[][] syms = new int[4][];
            for (int lane = 0; lane < 4; lane++)
            {
                syms[lane] = new int[symCnt];
                for (int byteInx = 0; byteInx < symCnt; byteInx++)
                    syms[lane][byteInx] = symPat[byteInx % symPat.Length];
            }
            return SetHSHostPattern(syms, true, laneCnt, symCnt, 1, true);
        }

        /// <summary>
        /// Set a low power host pattern
        /// </summary>
        public int SetLPHostPattern(int[][] lpSyms, int[] lpRepl, int symCnt)
        {
            byte[] recs = null;
            int retStat = BuildLPRec(lpSyms, lpRepl, symCnt, ref recs);
            if (retStat < 0)
                return retStat;
            retStat = m_comm.SetWData(65, 0x10L, recs);
            if (retStat < 0)
                return retStat;
            return 0;
        }

        public int SetLPHostPattern(int[][] lpSyms, int[] lpRepl, int symCnt, bool force)
        {
            int retStat = SetLPHostPattern(lpSyms, lpRepl, symCnt);
            if (retStat < 0)
                return retStat;
            return ForceResetPattern(force);
        }

        public int SetLPHostPatternToAllLP11()
        {
            int[][] lpSyms = new int[4][];
            int[] lpRepl = new int[] { 1024 };
            for (int lane = 0; lane < 4; lane++)
                lpSyms[lane] = new int[] { 7 };
            return SetLPHostPattern(lpSyms, lpRepl, 1);
        }

		/// <summary>
		/// Set LP Host Pattern for enabling Test Clock (for SkewCal)
		/// </summary>
		/// <returns></returns>
		public int SetLPHostPatternToTestClock()
		{
			bool polarity = true;
			int repl = 16;
			int lane = 4;
			int[][] lpSyms = new int[lane][];
			for (int i = 0; i < lane; i++)
				lpSyms[i] = new int[(repl + 7) / 8];

			int temp = 0;
			int byteInx = 0;
			while (temp < repl)
			{
				int val = 0;
				int limit = repl - temp;
				if (limit > 8) limit = 8;
				for (int i = 0; i < limit; i++)
				{
					// Each symbol's value is taken from the low 3 bits of its running index and
					// placed in 3-bit slots, so 8 symbols fill 24 bits per word. The status of the
					// final call is not returned.
					val = val | ((temp & 0x07) << (3 * (temp & 0x7)));
					temp++;
				}
				for (int i = 0; i < lane; i++)
					lpSyms[i][byteInx] = val;
				byteInx++;
			}
			this.SetHSHostPattern(lpSyms, polarity, lane, repl, 8);
			
			return 0;
		}

        public int SetLPHostPatternToAllLP11(bool force)
        {
            int retStat = SetLPHostPatternToAllLP11();
            if (retStat < 0)
                return retStat;
            return ForceResetPattern(force);
        }

        /// <summary>
        /// Set all PHY side lines to LP-11
        /// </summary>
        public int ForceAllLP11(bool force)
        {
            return m_comm.SetOrClearRegField(65, 0x4L,
                force);
        }

        /// <summary>
        /// Set or clear the force inhibit mask
        /// </summary>
        public int ForceAllInhibit(bool force)
        {
            return m_comm.SetOrClearRegField(65, 0x8L,
                force);
        }

        /// <summary>
        /// Send a host event to the PG event block
        /// </summary>
        /// <returns></returns>
        public int HostEvent()
        {
            return m_comm.ToggleReg(65, 0x40L);
        }
        /// <summary>
        /// Reset the WaitEvtState Bit in the PG Event Control Register
        /// </summary>
        public int ResetWaitEvtState()
        {
            return m_comm.ToggleReg(65, 0x200000L);
        }

        /// <summary>
        /// Set the WaitEvtState Enable bit in the PG Event Control Register
        /// </summary>
        public int EnableWaitEvents(bool enable)
        {
            return m_comm.SetOrClearRegField(65, 0x1000L, enable);
        }

        /// <summary>
        /// set the sublink mask in register 4, starting at bit 9
        /// </summary>
        public int SetSublinkMask(int sublinkMask)
        {
            return m_comm.SetRegField(4, sublinkMask,
                9, 4);
        }

        public int SetActiveLaneCnt(int actLaneCnt)
        {
            if (actLaneCnt < 1 || actLaneCnt > 4)
                return -108;

            m_activeLaneCnt = actLaneCnt;
            return m_comm.SetRegField(65, actLaneCnt - 1, 0, 2);
        }

        public int SetLaneMap(int laneMap)
        {
            return m_comm.SetReg(70, laneMap);
        }

        /// <summary>Set timeouts for BTA acknowledge, BTA response and externally earned event
        /// time outs are specified in seconds
        /// </summary>
        public int WriteBTAAckTimeOut(double BTAAckTimeOut)
        {
            // convert number of seconds to clock counts
            int timeOut = (int)(BTAAckTimeOut * MAIN_CLK_FREQ);
            return m_comm.SetWData(65, 0x2000L, new long[] { timeOut });
        }

        /// <summary>
        /// Set the BTA response time-out.  Sec is specified in seconds
        /// </summary>
        public int WriteBTARespTimeOut(double BTARespTimeOut)
        {
            // convert number of seconds to clock counts
            int timeOut = (int)(BTARespTimeOut * MAIN_CLK_FREQ);
            return m_comm.SetWData(65, 0x200L, new long[] { timeOut });
        }

        public int WriteExtEvtTimeOut(double ExtEvtTimeOut)
        {
            // convert number of seconds to clock counts
            int timeOut = (int)(ExtEvtTimeOut * MAIN_CLK_FREQ);
            return m_comm.SetWData(65, 0x400L, new long[] { timeOut });
        }

        /// <summary>
        /// Reset the CTN, processor, DUT response and insert status
        /// </summary>
        public int ResetAllStatus()
        {
            int retc = ResetCtn();
            if (retc < 0) return retc;
            retc = ResetProcStatus();
            if (retc < 0) return retc;
            retc = ResetDUTResponseFifo();
            if (retc < 0) return retc;
            retc = ResetInsertStatus();
            if (retc < 0) return retc;
            return 0;
        }

        public int ResetProcStatus()
        {
            if (IsOffline()) return 0;
            return m_comm.ToggleReg(65, 0x80L);
        }

        public int GetProcStatus()
        {
            if (IsOffline()) return 0;
            UInt32 temp1 = 0, temp2 = 0;
            int retStat = m_comm.GetRData(65, 0x100L, ref temp1, ref temp2);
            if (retStat < 0)
                ERR.m_errorCode = retStat;
            return retStat < 0 ? 0 : (int)temp1;
        }

        public bool IsWaitingAtEnd()
        {
            return (GetProcStatus() & 0x10) != 0;
        }

        public bool IsWaitingULPS()
        {
            return (GetProcStatus() & 0x20) != 0;
        }

        public bool IsWaitingBTAAck()
        {
            return (GetProcStatus() & 0x1) != 0;
        }

        public bool IsWaitingBTAResp()
        {
            return (GetProcStatus() & 0x2) != 0;
        }

        public bool IsWaitingExtEvt()
        {
            return (GetProcStatus() & 0x4) != 0;
        }

        public bool IsWaitingHost()
        {
            return (GetProcStatus() & 0x8) != 0;
        }

        public bool IsWaiting()
        {
            int retc = GetProcStatus();
            return (retc & 0x8) != 0 ||
                   (retc & 0x4) != 0 ||
                   (retc & 0x20) != 0 ||
                   (retc & 0x2) != 0 ||
                   (retc & 0x1) != 0;
        }

        public bool SawBTAAck()
        {
            int retc = GetProcStatus();
            return (retc & 0x100) != 0 &&
                   (retc & 0x1000) == 0;
        }

        public bool SawBTAResp()
        {
            int retc = GetProcStatus();
            return (retc & 0x200) != 0 &&
                   (retc & 0x2000) == 0;
        }

        public bool SawExtEvent()
        {
            int retc = GetProcStatus();
            return (retc & 0x400) != 0 &&
                   (retc & 0x4000) == 0;
        }

        public bool SawBTAAckTimeout()
        {
            return (GetProcStatus() & 0x1000) != 0;
        }

        public bool SawBTARespTimeout()
        {
            return (GetProcStatus() & 0x2000) != 0;
        }

        public bool SawExtEventTimeout()
        {
            return (GetProcStatus() & 0x4000) != 0;
        }
        
        public int GetStatus()
        {
            if (IsOffline()) return 0;
            int retVal = 0;
            m_comm.GetReg(134, ref retVal);
            return retVal;
        }

        public bool HSClkLocked()
        {
            if (IsOffline()) return true;
            return (GetStatus() & 0x1) != 0;
        }

        public bool PGFrontEndWaitingStart()
        {
            return (GetStatus() & 0x4) != 0;
        }

        public bool PGFrontEndRunning()
        {
            return (GetStatus() & 0x8) != 0;
        }

        public bool PGFrontEndWaitingEnd()
        {
            return (GetStatus() & 0x10) != 0;
        }

        public int GetGPInput()
        {
            int stat = GetStatus();
            if (stat < 0) return stat;
            return (stat >> 5) & 0x3;
        }

        public int GetGPOutput()
        {
            int stat = GetStatus();
            if (stat < 0) return stat;
            return (stat >> 7) & 0x3;
        }

        public int GetJumpers()
        {
            return (GetStatus() >> 12) & 0xF;
        }

        public int SetHSRepl(int hsRepl)
        {
            // check that hsRepl is a power of 2 (1,2,4,8,...,128)
            int itemp;
            // Accepts only 1, 2, 4, ..., 128: the lowest set bit must be the only bit set, within
            // an 8-bit field.
            for (itemp = 0; itemp < 8; itemp++)
            {
                if (hsRepl.IsBitSet(itemp)) break;
            }
            if (itemp == 8 || (hsRepl != (1 << itemp)))
                return -108;
            int retStat = m_comm.SetRegField(66, hsRepl, 16, 8);
            if (retStat < 0) return retStat;
            m_hsRepl = hsRepl;
            return 0;
        }

        public int SetLPRepl(int lpRepl)
        {
            m_lpRepl = lpRepl;
            return m_comm.SetRegField(66, lpRepl, 0, 14);
        }
        #endregion

        public int GetInstVersion(ref double version)
        {
            int ver = 0;
            int retStat = m_comm.GetReg(129, ref ver);
            if (retStat < 0) return retStat;
            // The high nibble is the major version and the low nibble is tenths; the 0.001 added
            // keeps a comparison such as >= 1.8 from failing on float rounding.
            version = (float)((ver >> 4) + (ver & 0xF) * 0.1) + 0.001;
            return 0;
        }

        /// <summary>
        /// this is the maximum bit rate based on hardware
        /// </summary>
        /// <returns></returns>
        public int MaxHSBitRate(ref double maxBitRate)
        {
            maxBitRate = MAX_SERIALIZER_BIT_RATE;
            return 0;
        }

        public const double MAX_SERIALIZER_BIT_RATE = 3.2E9;
        public const double MAX_USER_BIT_RATE_1_8 = 2.6E9;
        public const double MAX_USER_BIT_RATE_1_7 = 2.6E9;
        public double MaxUserBitRate()
        {
            double maxRate = 0;
            double ver = 0;
            if (GetInstVersion(ref ver) == 0 && ver >= 1.8)
                maxRate = MAX_USER_BIT_RATE_1_8;
            else
                maxRate = MAX_USER_BIT_RATE_1_7;
            return maxRate;
        }

        public double EffDDRRecInFreq()
        {
            double efFreq = 0;
            double ver = 0;
            if (GetInstVersion(ref ver) == 0 && ver >= 1.8)
                efFreq = DDR_EFF_REC_FREQ_1_8;
            else
                efFreq = DDR_EFF_REC_FREQ_1_7;
            return efFreq;
        }

        /// <summary>
        /// Limit high speed bit rate to hardware capability, return clipped value
        /// through clippedVal and return +0 if all is ok, return -1 if error
        /// </summary>
        public int CheckUserHSBitRate(double HSBitRate, ref double clippedVal)
        {
            clippedVal = Util.ClipVal<double>(MIN_BIT_RATE, MaxUserBitRate(), HSBitRate);
            return CheckUserHSBitRate(HSBitRate);
        }

        public int CheckUserHSBitRate(double HSBitRate)
        {
            double maxBitRate = MaxUserBitRate();
            if (HSBitRate > maxBitRate || HSBitRate < MIN_BIT_RATE)
            {
                String minHSBitRateValid = (MIN_BIT_RATE * 1.0E-6).ToString("F1");
                String maxHSBitRateValid = ((double)maxBitRate * 1.0E-6).ToString("F1");
                return ERR.RErr(-169, "Error: HS bit rate out-of-range.  Valid range is from " + minHSBitRateValid + " to " + maxHSBitRateValid + " Mbps");
            }

            return 0;
        }
        
        /// <summary>
        /// Set the serializer clock rate (not the HS data rate)
        /// </summary>
        public int SetBitRate(double userBitRate, ref int hsRepl)
        {
            int retStat;
            int m_modRate = 0;
            double dataOutRate = 0;
            double freq = 19.0;

            retStat = CheckUserHSBitRate(userBitRate);
            if (retStat < 0)
                return retStat;

            // determine replication -- H.S. bit rate
            hsRepl = GetBitRateRepl(userBitRate);

            // inRate is the serializer rate in MHz, e.g. 500 Mbps times 4 gives 2000.
            double inRate = userBitRate * hsRepl * 1E-6;			//inRate is the rate at which we can input data
            double clkFreq = 100;  									//Set Clock frequency
            double maxOutRate = 3200;

            // Different rules for different out rates
            if (inRate < 2400.0)
            {
                m_modRate = 0;
                dataOutRate = 76.0;
            }
            else
            {
                m_modRate = 2;
                dataOutRate = 114.0;
            }

            double clkDiv = clkFreq / dataOutRate;				//Clock Divider
            double serFreqOut = inRate / maxOutRate;			//Output frequency of serializer

            // This computes the fractional divider code from a 32-bit accumulator scaled by
            // 19/200. For inRate 2000, it is 2000/3200 * 100/76 * 19/200 * 2^32, about 3.36e8.
            double maxNumber = freq / 200.0 * 4294967296.0;
            double numOutput = serFreqOut * clkDiv * maxNumber;							//Number we want to output;
            int numIntOut = (int)(numOutput + .5);

            // Write fractional clock divider into register 74
            retStat = m_comm.SetReg(74, numIntOut);
            if (retStat < 0)
                return retStat;

            // A pulse on register 4 bit 6 loads the new divider from register 74.
            retStat = m_comm.ToggleReg(4, (long)0x0040);
            if (retStat < 0)
                return retStat;

            retStat = SetHSRepl(hsRepl);
            if (retStat < 0)
                return retStat;

            retStat = m_comm.SetRegField(61, m_modRate, 22, 3);
            if (retStat < 0)
                return retStat;

            m_serialBitRate = (1e6 * inRate);
            m_hsBitRate = m_serialBitRate / hsRepl;

            double[] freqs;
            uint[] cnts;

            retStat = MeasClkFreqs(out freqs, out cnts);
            if (retStat < 0) return retStat;

            if (!HSClkLocked())
                return ERR.RErr(-166, "Error: can't lock transmit serializers.");

            // check clocks
            string errMsg = "";
            if (!CheckSerClk(freqs, ref errMsg))
                return ERR.RErr(-1, errMsg);

            return 0;
        }


        /// <summary>
        /// Change probe bit rate, and restore probe driver states
        /// This function checks and assures that the driver's states are restored
        /// </summary>
        public int ChangeBitRate(double bitRate)
        {
            int hsRepl = 0;
            int retStat;

            // set all output lines to a safe state -- low speed LP-11 state
            // this avoids out clock domain problems in the hardware
            retStat = SetLPHostPatternToAllLP11(true);
            if (retStat < 0) return retStat;
            retStat = StopPG();
            if (retStat < 0) return retStat;
            retStat = ForceAllLP11(true);
            if (retStat < 0) return retStat;

            retStat = SetBitRate(bitRate, ref hsRepl);
            if (retStat < 0)
                return retStat;

            retStat = UpdateLaneDlys();
            if (retStat < 0) return retStat;
            retStat = SetTrigPulseWidth(m_trigPulseWidth);
            if (retStat < 0) return retStat;

            retStat = m_comm.ToggleReg(65, 0x40000L);
            if (retStat < 0) return retStat;
            retStat = ForceAllLP11(false);
            if (retStat < 0) return retStat;
            retStat = ForceResetPattern(false);
            if (retStat < 0) return retStat;
            return 0;
        }

        /// <summary>
        /// Check that the serializer clock frequencies are what we expect
        /// freqs must have element 00 = main clock, and element 01 = forward clock
        /// </summary>
        public bool CheckSerClk(double[] freqs, ref string errMsg)
        {
            if (IsOffline()) return true; // ignore clock errors when offline
            double errRelTol = 0.02;
            // The forward clock should be the serial rate divided by 16, in MHz; a 2 Gbps rate
            // expects 125 MHz, within 2 %.
            double nomOut = m_serialBitRate / 16.0 * 1.0E-6;
            double error = Math.Abs((freqs[1] - nomOut) / nomOut);
            errMsg = "";
            if (error <= errRelTol)
                return true;
            errMsg = string.Format("Unexpected output clock frequency {0}. Expected {1} MHz",freqs[1].ToString("F2"), nomOut);
            return false;
        }       

        // mode == 0 -- enable capture
        // mode == 1 -- enable capture and upload captFifo
        // mode == 2 -- upload captFifo
        public int ProcCapt(int captSel, int mode, out uint [] captFifo)
        {
            captFifo = null;

            if (mode == 0 || mode == 1)
                EnableProcCaptFifo(true, captSel);

            if (mode == 1)
                Util.Sleep(100);

            if (mode == 1 || mode == 2)
                UploadProcCaptFifo(out captFifo);
                
            return 0;
        }

        public int EnableProcCaptFifo(bool enable, int captSel)
        {
            int retStat = 0;
            if (enable)
            {
                int trigSel = 1;
                retStat = m_comm.SetRegField(71, trigSel, 4, 2);
                if (retStat < 0) return retStat;
                retStat = m_comm.SetRegField(71, captSel, 8, 4);
                if (retStat < 0) return retStat;
                retStat = m_comm.ToggleReg(71, 0x1L);
                if (retStat < 0) return retStat;
            }
            retStat = m_comm.SetOrClearRegField(71, 0x2L, enable);
            if (retStat < 0) return retStat;
            return 0;
        }

        public int UploadProcCaptFifo(out uint [] captFifo)
        {
            int inx = 0;
            // The capture FIFO is read as 259 entries of eight 32-bit words, and the read pointer
            // advances after each entry.
            captFifo = new uint[259 * 8];
            EnableProcCaptFifo(false, 0);
            m_comm.OrReg(71, 0x8L);
            for (int i = 0; i < 259; i++)
            {
                for (int j = 0; j < 8; j++)
                    m_comm.GetReg(140 + j, ref captFifo[inx++]);
                m_comm.ToggleReg(71, 0x4L);
            }
            m_comm.AndNotReg(71, 0x8L);
            return 0;
        }
        #region Measurement, reset HW revision code compatibility, and clock functions

        public int MeasHSBitRate(ref double hsBitRate)
        {
            hsBitRate = 0;

            if (!HSClkLocked()) return 0;

            double[] freqs;
            uint[] cnts;

            int retStat = MeasClkFreqs(out freqs, out cnts);
            if (retStat < 0)
                return retStat;

            double mainClk = freqs[1];
            double outClk = 16.0 * mainClk;

            hsBitRate = (double)outClk / (double)m_hsRepl;
            return 0;
        }
        
        public int MeasClkFreqs(out double[] freqs, out uint[] cnts)
        {
            int retStat;
            int numAuxClks = 16;
            cnts = new uint[numAuxClks];
            freqs = new double[numAuxClks];

            try
            {
                bool fullCnt = false;
                int waitMs = 5;
                retStat = m_comm.SetReg(53, fullCnt ? 0x4 : 0x0);
                if (retStat < 0)
                    return retStat;

                retStat = m_comm.ToggleReg(53, 0x2L);
                if (retStat < 0)
                    return retStat;
                retStat = m_comm.OrReg(53, 0x1L);
                if (retStat < 0)
                    return retStat;

                Thread.Sleep(waitMs);

                retStat = m_comm.AndNotReg(53, 0x1L);
                if (retStat < 0)
                    return retStat;

                retStat = m_comm.SetReg(53, 0x8L);
                for (int inx = 0; inx < numAuxClks; inx++)
                {
                    retStat = m_comm.SetRegField(53, (uint)inx, 5, 4);
                    retStat = m_comm.GetReg(140, ref cnts[inx]);
                    if (retStat < 0)
                        return retStat;
                }

                for (int inx = 0; inx < numAuxClks; inx++)
                {
                    // Count 0 is the reference. Frequencies are scaled from a 40 MHz base and
                    // truncated to 0.01 MHz. For example, equal counts give about 40 MHz.
                    freqs[inx] = 40E6 * cnts[inx] / (1 + cnts[0]);
                    freqs[inx] = (int)(freqs[inx] * 0.0001) / 100.0;
                }
            }
            finally
            {
                // The counter register is cleared even when a register access fails partway
                // through.
                m_comm.SetReg(53, 0x0L);
            }
            return 0;
        }

        /// <summary>
        /// Ask if instrument is offline.
        /// </summary>
        public bool IsOffline()
        {
            return !m_comm.DevPresent;
        }

        /// <summary>
        /// Session number written to the instrument to detect a hardware reset
        /// </summary>
        int m_session = 1;

        public int CheckSession()
        {
            int retc;
            int session = 0;

            // read the session number from the instrument's RAM
            retc = m_comm.GetReg(47, ref session);
            if (retc < 0) return retc;

            // If the value does not match, the instrument has been reset since NewSession wrote
            // it; -148 reports this.
            if (session != m_session)
                return -148;
            return 0;
        }

        public int NewSession()
        {
            int retc = ReadEEPROMData(m_calData);
            if (retc < 0) return retc;
            m_session++;
            retc = m_comm.SetReg(47, m_session);
            return retc;
        }
        #endregion

        #region DUT Response
        public int ResetDUTResponseFifo()
        {
            if (IsOffline())
                return 0;
            return m_comm.ToggleReg(68, 0x4L);
        }

        /// <summary>
        /// Control the DUT response module    
        /// if enable is true, also clear the response FIFO
        /// this is required to read DUT data after PG START
        /// occurs.
        /// </summary>
        public int EnableDUTResponseFifo(bool enable)
        {
            if (IsOffline())
                return 0;

            int retStat;
            if (enable)
            {
                retStat = ResetDUTResponseFifo();
                if (retStat < 0)
                    return retStat;
            }

            retStat = m_comm.SetOrClearRegField(68,
                0x8L, enable);
            return retStat;
        }

        public int GetDUTResponseCount(ref int dataCnt)
        {
            if (IsOffline())
                return 0;

            int val = 0;
            int retStat = m_comm.GetReg(154, ref val);
            if (retStat < 0)
                return retStat;
            dataCnt = val >> 16;
            return 0;
        }

        public int ReadDUTResponse(out int[] data)
        {
            int retStat = 0, argInx = 0, maxRead = 0;
            data = new int[0];

            if (IsOffline())
                return 0;

            // stop capture during readback
            retStat = EnableDUTResponseFifo(false);
            if (retStat < 0)
                return retStat;

            // determine number of responses in the hardware FIFO
            retStat = GetDUTResponseCount(ref maxRead);
            if (retStat < 0) return retStat;

            data = new int[maxRead];
            try
            {

                retStat = m_comm.OrReg(68, 0x2L);
                if (retStat < 0)
                    return retStat;

                for (argInx = 0; argInx < maxRead; argInx++)
                {
                    retStat = m_comm.GetReg(140, ref data[argInx]);
                    // A read error ends the loop early, but the remaining entries keep their zeros
                    // and the masking below still runs.
                    if (retStat < 0)
                        break;

                    retStat = m_comm.ToggleReg(68, 0x1L);
                    if (retStat < 0)
                        return retStat;
                }
            }
            finally
            {
                // The read mode is turned off in every case, and its status replaces the earlier
                // result.
                retStat = m_comm.AndNotReg(68, 0x2L);
            }

            // re-start the capture?
            if (IsPGRunning())
            {
                EnableDUTResponseFifo(true);
            }

            for (int i = 0; i < maxRead; i++)
                data[i] &= 0x1FF;

            return retStat;
        }
        #endregion

        #region CTN Flag
        public int ResetCtn()
        {
            if (IsOffline()) return 0;
            return m_comm.ToggleReg(4, 0x10L);
        }

        public int ReadCtnStatus()
        {
            if (IsOffline()) return 0;
            int val = 0;
            return m_comm.GetRData(4, 0x20L, ref val) < 0 ? 0 : val;
        }

        /// <summary>
        /// Read the Exception Code bits from status register
        /// </summary>
        public int GetCtnMask()
        {
            int retMask = 0;
            if (IsOffline()) return retMask;
            retMask = ReadCtnStatus();
            return retMask & 0x3F;
        }

        /// <summary>
        /// Return a string corresponding to the active exceptions,
        /// "None" indicates no exceptions
        /// </summary>
        public string GetCtnString()
        {
            String [] CTN_DESC = { "Tx0C", "Tx0B", "Tx0A", "Tx1C", "Tx1B", "Tx1A" };
            
            int mask = GetCtnMask();
            if (mask == 0)
                return "None";

            string retStr = "";
            for(int i = 0; i < 6; i++)
            {
                if (mask.IsBitSet(i))
                {
                    if (retStr != "") retStr += " ,";
                    retStr += CTN_DESC[i];
                }
            }
            return retStr;
        }
        #endregion

        #region CaptureTriggerOut
        /// <summary>
        /// Control the pulse width on the trigger ouptut
        /// by writing ticks
        /// </summary>
        public int SetTrigPulseWidth(double pulseWidth)
        {
            m_trigPulseWidth = pulseWidth;
            // The pulse width is counted in forward clock ticks (serial rate / 16), with a minimum
            // of 2. For example, 10 µs at 2 Gbps gives 1250 ticks.
            int ticks = (int)(pulseWidth * m_serialBitRate / 16.0);
            if (ticks < 2) ticks = 2;
            return m_comm.SetWData(65, 0x10000L,
                new long[] { ticks });
        }

        /// <summary>
        /// Receive a command from the host to send a trigger pulse to the PHY
        /// when either SendTrigger, or EnableTrigger == HostCmdTrigger, 
        /// or DelayedTrigger == HostCmdTrigger
        /// </summary>
        public int SendTrigCmd(int trigCmd)
        {
            if (trigCmd < 0 || trigCmd >= 5)
                return ERR.RErr(-108, "Unknown trigger command value (" + trigCmd.ToString() + ")");
            return m_comm.SetWData(65, 0x20000L,
                            new long[] { trigCmd });
        }

        #endregion

        #region Host Pattern Generator Control
        /// <summary>
        /// Compile a pattern that will dwell in the LP state for 
        /// repl counts of the first symbol
        /// </summary>
        public int BuildLPRec(int[][] lpSyms, int[] lpRepl, int symCnt, ref byte[] rec)
        {
            return BuildLPRec(lpSyms, lpRepl, symCnt, 0, 0, 0, false, false, ref rec);
        }

        /// <summary>
        /// Compile a pattern that contains commands specific for a trigger center instructions
        /// plus the same pattern output of BuildLPRec
        ///
        /// serCmd - command to FPGAs serializer
        /// trigSymInx - symbol index associated with the trigger command
        /// trigCmd - value output to trigger command register
        /// insert - enable insert module
        /// insertDiscard - discard first 64 serializer bits after idle is detected
        /// </summary>
        public int BuildLPRec(int[][] lpSyms, int[] lpRepl, int symCnt, int serCmd, int trigSymInx, int trigCmd, bool insert,
            bool insertDiscard, ref byte[] rec)
        {
            BitPack bp = new BitPack();
            bp.Init(32, false);		// 32 bytes per instruction code
            if (symCnt > 8)
                return -108;
            if (lpRepl.Length != symCnt)
                return -108;

            int retStat = CompileLPRec(bp, lpSyms, lpRepl, symCnt, serCmd, trigSymInx, trigCmd, insert, insertDiscard);
            rec = bp.Close(false, false, false);
            return retStat;
        }

        public int CompileLPRec(BitPack bp, int[][] lpSyms, int[] lpRepl, int symCnt, int serCmd, int trigSymInx,
            int trigCmd, bool insert, bool insertDiscard)
        {
            int bytePos = bp.GetBytePos();

            // 3 bits per symbol for each of 4 lanes
            for (int inx = 0; inx < symCnt; inx++) for (int ln = 0; ln < 4; ln++) bp.AddData(lpSyms[ln][inx], 3);
            bp.Align(0);

            bp.InitDataInx(bytePos + 12);
            // A single symbol gets one 28-bit repeat count, and several symbols get 14 bits each.
            // Bit 6 of b2 marks the single-symbol form.
            if (symCnt == 1)
            {
                bp.AddData(lpRepl[0], 28);
            }
            else
            {
                for (int symInx = 0; symInx < symCnt; symInx++)
                    bp.AddData(lpRepl[symInx], 14);
            }
            bp.Align(0);

            // The trigger index counts from the end: with 4 symbols, index 1 is encoded as 3.
            trigSymInx = symCnt - trigSymInx;

            // now the command header
            bp.InitDataInx(bytePos + 28);

            // insert discard uses bit 7
            byte b0 = (byte)((insertDiscard ? 1 : 0) << 7);
            bp.AddDataByte(b0);

            // trig cmd uses bits [2:0]
            // trigger symbol select uses bits [5:3]
            byte b1 = (byte)((trigCmd & 7) | ((trigSymInx & 7) << 3));
            bp.AddDataByte(b1);

            // serializer control uses bits [2:0]
            // insert uses bit 5
            // symCnt == 1 uses bit 6 -- this is the special lock command
            byte b2 = (byte)((serCmd & 7) | (insert ? 1 : 0) << 5 |
                ((symCnt == 1) ? 1 : 0) << 6);
            bp.AddDataByte(b2);

            // symCnt
            bp.AddDataByte((byte)symCnt);
            return 0;
        }

        public int BuildHSRec(int[][] hsSyms, bool rawStates, int activeLaneCnt, int symCnt,
            int symsPerWord, ref byte[] rec)
        {
            BitPack bp = new BitPack();
            bp.Init(32, false);		// 32 bytes per instruction code

            if (hsSyms.Length != activeLaneCnt)
                return -108;

            // need to check symCnt here
            if (symCnt * activeLaneCnt > MAX_BIT_RATE_REPL)
                return -108;

            int retStat = CompilePackedRec(bp, hsSyms, 1, rawStates, activeLaneCnt, symCnt, symsPerWord);
            rec = bp.Close(false, false, false);
            return retStat;
        }

        /// <summary>
        /// Compile a pattern that will dwell in the LP state for some number of
        /// clock cycles.
        /// </summary>
        public int BuildPackedLPRec(int[] lpSyms, int symCnt, int symsPerWord, ref byte[] rec)
        {
            BitPack bp = new BitPack();
            bp.Init(32, false);		// 32 bytes per instruction code
            int[][] syms = new int[4][];
            syms[0] = lpSyms;

            if (symCnt >= MAX_BIT_RATE_REPL)
                return -108;

            int retStat = CompilePackedRec(bp, syms, 2, false, 1, symCnt, symsPerWord);
            rec = bp.Close(false, false, false);
            return retStat;
        }

        // max symCnt = 64
        public int CompilePackedRec(BitPack bp, int[][] syms, int recType, bool rawStates, int activeLaneCnt,
            int symCnt, int symsPerWord)
        {
            int repCnt = (symCnt + symsPerWord - 1) / symsPerWord;
            int progLaneOffset = 0;

            // compute lane byte offsets based on the active lane count
            if (activeLaneCnt == 1)
                progLaneOffset = 24;
            else if (activeLaneCnt == 2)
                progLaneOffset = 12;
            else
                progLaneOffset = 6;

            int bytePos = bp.GetBytePos();
            for (int lane = 0; lane < activeLaneCnt; lane++)
            {
                bp.InitDataInx(bytePos + lane * progLaneOffset);
                for (int reCnt = 0; reCnt < repCnt; reCnt++)
                    bp.AddData(syms[lane][reCnt], 3 * symsPerWord);
            }

            bp.InitDataInx(bytePos + 30);
            // Command byte: the record type in bits 3 and up, and bit 7 for raw states; the symbol
            // count follows in the last byte.
            int command = (recType << 3) | (rawStates ? 0x80 : 0);
            bp.AddDataByte((byte)command);
            bp.AddDataByte((byte)symCnt);
            return 0;
        }
        #endregion
    }
}
