using System;

namespace CPhyGen 
{
    // a class for reading HS segments formed by the AddData methods of CPhySeg
    public class CPhySegReader
    {
        public const long SYM16_MASK = 0xffffffffffff; // 16 bytes worth of symbols, 48 bits

        int m_activeLaneCnt;        // number of active CPHY lanes

        CPhySeg    m_phySeg;        // segment info
        public int [] m_laneMapPerRec;     // pin order

        int[]      m_stage = new int[4];       // stage
        int[]      m_stageSymCnt = new int[4]; // # of symbols remaining on this stage

        public CPhySegReader(int activeLaneCnt)
        {
            m_activeLaneCnt = activeLaneCnt;
            if (m_activeLaneCnt == 1) {
                m_laneMapPerRec = new int[4];
            }
            else if (m_activeLaneCnt == 2) {
                // Two lanes map pins 0,1 to lane 0 and 2,3 to lane 1; a single lane maps all four
                // pins to lane 0.
                m_laneMapPerRec = new int[] {0, 0, 1, 1};
            }
            else {
                m_laneMapPerRec = new int[] {0, 1, 2, 3};
            }
        }

        public void NewSeg(CPhySeg seg)
        {
            m_phySeg = seg;
            // Only the active lanes' stages are cleared, so stale staged symbols never carry over
            // into a new segment.
            for(int i = 0; i < m_activeLaneCnt; i++) {
                m_stageSymCnt[i] = 0;
                m_stage[i] = 0;
            }
        }

        /********************
         * ReadSymsAvail returns the number of symbols available to read without changing lane.
         *****************************/
        public int ReadSymsAvail()
        {
            return m_phySeg.ReadSymsAvail(0);
        }

        // this function returns the record word and per lane byte counts in the API format
        // it returns true if it returns at least one symbol, false otherwsie
        public bool ReadNextRecSyms(int maxReqSymCntPerLane, ulong[] syms, int[] symCntPerWord, 
                                    ref int symCntPerLane0)
        {
            int[] symCntPerLane = new int [m_activeLaneCnt];
            int curWord;

            for(int lane = 0; lane < m_activeLaneCnt; lane++)
            {
                curWord = lane;
                // With two active lanes, lane 1 writes from word 2, so each lane owns two words
                // (0-1 and 2-3) for up to 32 symbols.
                if (lane == 1 && m_activeLaneCnt == 2) curWord = 2;
                symCntPerWord[curWord] = 0;
                syms[curWord] = 0;
                while(true)
                {
                    // try to fetch more symbols if the stage is empty
                    if (m_stageSymCnt[lane] == 0)
                    {
                        // A lane with an empty stage pulls up to 8 more symbols (3 bytes); when
                        // the lane has no data left its loop ends with whatever it has gathered.
                        if (!m_phySeg.ReadNextHSSyms(lane, ref m_stage[lane], ref m_stageSymCnt[lane])) break;
                    }

                    int sRemain = maxReqSymCntPerLane - symCntPerLane[lane];
                    int wRemain = 16 - symCntPerWord[curWord];
                    int xfer = Math.Min(sRemain, wRemain);
                    xfer = Math.Min(xfer, m_stageSymCnt[lane]);
                    // The stage is shifted by the word's current fill, 3 bits per symbol; the mask
                    // keeps bits past 16 symbols (48 bits) out of the word. Surplus stage bits
                    // beyond xfer stay in the stage and are shifted down after.
                    ulong tobeAdd = (ulong) m_stage[lane] << 3 * symCntPerWord[curWord];
                    syms[curWord] |= tobeAdd & SYM16_MASK;
                    symCntPerWord[curWord] += xfer;
                    m_stage[lane] >>= 3 * xfer;
                    m_stageSymCnt[lane] -= xfer;
                    symCntPerLane[lane] += xfer;

                    if (symCntPerLane[lane] >= maxReqSymCntPerLane) break;
                    // A full word of 16 symbols moves on to the next word; the caller's arrays
                    // must hold that extra word.
                    if (symCntPerWord[curWord] == 16)
                    {
                        curWord++;
                        syms[curWord] = 0;
                        symCntPerWord[curWord] = 0;
                    }
                }

            }
            // Only lane 0's count is reported and decides the return value; other lanes may have
            // gathered a different number.
            symCntPerLane0 = symCntPerLane[0];
            return (symCntPerLane0 > 0);
        }
    }

    public class CPhySeg
    {
        // LP segment definitions and functions
        // really separate and different definition from HS
        public const int LP_ENC_SHIFT_STATE = 0;        // move state to lowest
        public const int LP_ENC_SHIFT_CMD   = 24;       // 3 cmds, 4 bits per cmd
        public const int LP_ENC_SHIFT_REPL_CNT = 36;    // op cnt must be at the high bits

        public const int LP_ENC_STATE_MASK = 0x00ffffff;       // lowest 24 bits are the base state size
        public const int LP_ENC_CMD_MASK   = 0x00000fff;       // 12 bits for LP commands
        public const int LP_ENC_REPL_MASK  = 0x07ffffff;       // 27 bits for the replication count

        // max repl count for individual LP symbol encoded
        public const int MAX_LP_REPL_CNT = 0x3fff;      // 2^14 -1

        // max replication allowed for extended LP symbol
        public const int MAX_EXT_LP_REPL_CNT = 0x07ffffff;      // 27(28-1).

        // LP command values
        public const int LP_CMD_SHIFT   = 0;                  // absolute time HS segment command = 0
        public const int LP_CMD_MASK    = 0x07;      
        public const int LP_CMD_BTA     = 0x01;        // BTA cmd: followed by turn around
        public const int LP_CMD_WAIT_EVT= 0x02;        // wait for host signal, event trigger next state
        public const int LP_CMD_WAIT_HOST=0x03;        // wait for host signal, then next state
        public const int LP_CMD_WAIT_BTA= 0x04;        // wait for host signal, then next state
        public const int LP_CMD_WAIT_AT_END =0x05;     // wait at end with infinite repitions
        public const int LP_CMD_WAIT_ULPS = 0x06;      // wait while in the ULPS state, halts if not in ULPS
        public const int LP_CMD_ESC     = 0x08;        // must be a singleton, encoding become data
        public const int LP_CMD_INSERT  = 0x10;        // trigger this symbol, usually for POR. 
        public const int LP_CMD_INSERT_DISCARD =0x30;  // COPI specific, symbol is not copied to ATX CMD response

        // command to instruct pattern generator to trigger external equipment at
        // this particular symbol: used to stimulate device's time-dependent logic
        public const int TRIG_CMD_SHIFT     = 6;
        public const int TRIG_CMD_MASK      = 7 << TRIG_CMD_SHIFT;
        public const int TRIG_CMD_SET_LOW   = 1 << TRIG_CMD_SHIFT;
        public const int TRIG_CMD_SET_HIGH  = 2 << TRIG_CMD_SHIFT;
        public const int TRIG_CMD_TOGGLE    = 3 << TRIG_CMD_SHIFT;
        public const int TRIG_CMD_PULSE     = 4 << TRIG_CMD_SHIFT;
        public const int SINGLE_SYM_FLAG    = 0x200;      // The first symbol of a VEC file is set to be a single symbol 

        // class data
        public int m_segStartSerUIPos;              // starting serUI

        public int m_activeLaneCnt;                 // number of LP or HS lanes

        // HS information only
        public bool m_HSSeg;                        // HS segment
        public bool m_rawHSStates;                  // flag that data is raw without HS pattern syms
        public int  m_PRBSClkLaneMask;              // PRBS should always initialie clk lanes to 1010...
        public BelriTia.BitPack [] m_hsData;     // data from the segment
        public byte m_hsHoldByte;                   // may need to hold one byte for byte alignment
        public bool m_hsHoldByteValid;              // true if need to align HS data
        public int  m_hsCurLane;                    // current lane to which data would be added
        public int  m_hsReplCnt = 1;                // replication count, HS mode

        // LP information only
        public long[] m_lpData;                     // LP data: bytes 0 be state, 1-2 be command, else count
        public int m_lpDataInx;                     // LP data inx
        public bool m_lpRealloc;                    // LP buffer may be reallocated
        public int m_serUIInLPSeg;                  // number of serUI encopassed in the LP segment

        // Read/Write states
        public int [] m_readInx = new int[4];
        public ulong[] m_readStage = new ulong[4];
        public int [] m_readStageBitCnt = new int[4];

        // constructor for LP seg
        public CPhySeg(int activeLaneCnt, int startSerUIPos, int LPInitLen)
        {
            m_segStartSerUIPos = startSerUIPos;
            m_activeLaneCnt = activeLaneCnt;
            m_HSSeg = false;

            // LP specific stuff
            m_lpDataInx = 0;
            m_serUIInLPSeg = 0;
            m_lpData = new long[LPInitLen];
            m_lpRealloc = true;
        }

        // constructor for HS seg
        public CPhySeg(int activeLaneCnt, int serStartSerUI, int hsReplCnt, bool rawStates, int initByteCntPerLane)
        {
            m_segStartSerUIPos = serStartSerUI;
            m_activeLaneCnt = activeLaneCnt;

            m_hsReplCnt = hsReplCnt;

            // HS specific stuff
            m_HSSeg = true;
            m_rawHSStates = rawStates;
            m_hsData = new BelriTia.BitPack[activeLaneCnt];
            for(int i = 0; i < activeLaneCnt; i++)
            {
                m_hsData[i] = new BelriTia.BitPack();
                m_hsData[i].Init(initByteCntPerLane, true);
            }
            m_hsHoldByte = 0;
            m_hsHoldByteValid = false;
            m_hsCurLane = 0;
        }

        // AfterPTG gen
        public void Close()
        {
            if (m_HSSeg)
            {
                for(int i = 0; i < m_activeLaneCnt; i++)
                {
                    m_hsData[i].Close(true, true, false);
                }
            }
            else
                Array.Resize(ref m_lpData, m_lpDataInx);
        }

        public static int EncodeTrigCmd(int trigCmd)
        {
            return (trigCmd & 7) << 6;
        }


        /**********************
         * SymCnt() is used to interpret GetSerUIInSeg and GetSerUIPos. See this 
         * function description for details.
         ****************/
        public int SymCnt()
        {
            if (m_HSSeg)
                return m_hsData[0].GetBitCnt()/3;
            return m_lpDataInx;
        }


        /**************************
         * At the beginning of reading, call InitReadOut() once to clear the data.
         **********************/
        public void InitReadOut(int startReadInx)
        {
            for (int i = 0; i < 4; i++)
            {
                m_readInx[i] = startReadInx;
                m_readStage[i] = 0;
                m_readStageBitCnt[i] = 0;
            }
        }

        /******************
         * ReadSymsAvail returns the number of symbols available to read.
         ******************/
        public int ReadSymsAvail(int laneInx)
        {
            int bitCnt = m_hsData[laneInx].GetBitCnt();

            int bytePos = 8 * m_readInx[laneInx];

            // The read index counts bytes, so it is scaled by 8 before converting the leftover
            // bits into 3-bit symbols.
            return (bitCnt - bytePos) / 3;
        }

        public bool ReadNextLPSym(ref int LPSym, ref int repl, ref int LPCmd)
        {
            if (m_readInx[0] >= m_lpDataInx)
                return false;
            long result = m_lpData[m_readInx[0]++];
            // The layout is state in bits 0-23, command in bits 24-35 and replication count from
            // bit 36 up, matching AddLPSym.
            repl = (int) (result >> LP_ENC_SHIFT_REPL_CNT) & LP_ENC_REPL_MASK;
            LPSym = (int) result & LP_ENC_STATE_MASK;
            LPCmd = (int) (result >> LP_ENC_SHIFT_CMD) & LP_ENC_CMD_MASK;
            return true;
        }

        public bool ReadNextHSSyms(int laneInx, ref int nextSyms, ref int symCnt)
        {
            // Reads go 3 bytes (8 symbols, 24 bits) at a time; m_readInx is a byte index that
            // always advances by 3.
            int bytePast = m_hsData[laneInx].GetBytePos();
            int pos = m_readInx[laneInx];
            if (pos > bytePast)
            {
                nextSyms = 0;
                symCnt = 0;
                return false;
            }
            nextSyms = 0;
            // Near the end, the tail is built from whole bytes plus the last partial byte, and
            // symCnt comes from the remaining bits, e.g. 10 bits left gives 3 symbols.
            if (pos > bytePast - 3)
            {
                // not full length 8
                if (pos == bytePast - 2)
                    nextSyms = m_hsData[laneInx].UnckGetByte(pos) |
                              (m_hsData[laneInx].UnckGetByte(pos + 1) << 8) |
                              (m_hsData[laneInx].GetLastPartialByte() << 16);
                else if (pos == bytePast - 1)
                    nextSyms = m_hsData[laneInx].UnckGetByte(pos) |
                              (m_hsData[laneInx].GetLastPartialByte() << 8);
                else
                    nextSyms = m_hsData[laneInx].GetLastPartialByte();
                symCnt = (m_hsData[laneInx].GetBitCnt() - 8 * pos) / 3;
            }
            else
            {
                nextSyms =  m_hsData[laneInx].UnckGetByte(pos) | 
                           (m_hsData[laneInx].UnckGetByte(pos + 1) << 8) |
                           (m_hsData[laneInx].UnckGetByte(pos + 2) << 16);
                symCnt = 8;
            }
            // The index advances by 3 even for a short tail, so the next call sees pos past the
            // end and returns false.
            m_readInx[laneInx] += 3;

            return true;
        }

        public bool ReadNextSevenSyms(int laneInx, ref int nextSyms)
        {
            return ReadNextSevenSyms(laneInx, 7, ref nextSyms);
        }
        public bool ReadNextSevenSyms(int laneInx, int slidingSymIncr, ref int nextSyms)
        {
            // read one symbol: could be 7 (sliding) or 8 (non-sliding)
            int readCnt = 0;
            // A 7-symbol window needs 21 bits; the stage is topped up with one 8-symbol read when
            // it holds fewer.
            if (m_readStageBitCnt[laneInx] < 21)
            {
                if (!ReadNextHSSyms(laneInx, ref nextSyms, ref readCnt)) return false;
                m_readStage[laneInx] |= (ulong) nextSyms << m_readStageBitCnt[laneInx];
                m_readStageBitCnt[laneInx] += 3*readCnt;

                if (m_readStageBitCnt[laneInx] < 21) return false;
            }
            nextSyms = (int) (m_readStage[laneInx]) & 0x1fffff;
            // Advancing by less than 7 symbols lets windows overlap (sliding); advancing by 7
            // gives back-to-back groups.
            m_readStage[laneInx] >>= 3 * slidingSymIncr;
            m_readStageBitCnt[laneInx] -= 3 * slidingSymIncr;
            return true;
        }

        /**************
        * ReadGroupedSyms will read in the HS data and separate the data out into groups of 7.
        * These are sliding syms, not packed. If the data is packed, then each group of 3 bits 
        * is a valid symbol. If not packed, then there are 6-bit spaces inserted.
        */
        public void ReadGroupedSyms(int laneInx, int startSymInx, bool packed, ref int[] syms)
        {
            int retVal = 0;

            int symCnt = (GetSymCnt(laneInx) - startSymInx) / 7;
            syms = new int[symCnt];

            InitReadOut(0);
            // The first calls advance by startSymInx symbols in total, so the reads that follow
            // begin at that symbol offset.
            int skipSyms = startSymInx;
            while (skipSyms > 7)
            {
                ReadNextSevenSyms(laneInx, 7, ref retVal);
                skipSyms -= 7;
            }
            ReadNextSevenSyms(laneInx, skipSyms, ref retVal);

            for (int i = 0; i < symCnt; i++)
                ReadNextSevenSyms(laneInx, ref syms[i]);
            if (!packed)
            {
                // unpack the syms and take only 3 bits out of each 7
                for (int i = 0; i < symCnt; i++)
                {
                    int sym = syms[i];
                    // Each 3-bit symbol is moved into its own 4-bit nibble, e.g. symbols 1,2
                    // (0x11) become 0x21.
                    syms[i] = (sym & 7) |
                              (((sym >> 3) & 7) << 4) |
                              (((sym >> 6) & 7) << 8) |
                              (((sym >> 9) & 7) << 12) |
                              (((sym >> 12) & 7) << 16) |
                              (((sym >> 15) & 7) << 20) |
                              (((sym >> 18) & 7) << 24);
                }

            }
        }



        /*******************************
         * HS segment manipulation
         ******************************/

        // check if the lanes are aligned
        public bool IsAligned()
        {
            if (m_HSSeg)
            {
                if (m_hsHoldByteValid) return false;
                if (m_hsCurLane != 0) return false;
            }
            return true;
        }

        /****************************
         * HSAlign aligns the lanes
         ********************/
        public int HSAlignAndResetCurLane(ref int curLane)
        {
            // The zero fill at the end only runs for standard 1; otherwise the lane position is
            // handed back to the caller and reset without padding.
            bool filled = (G.m_pgForm.m_standard == DSIToPG.CSI_STANDARD);
            int retVal = 0;

            if (m_hsHoldByteValid)
            {
                retVal = AddHSData16(m_hsHoldByte);
                m_hsHoldByteValid = false;
            }

            // for csi mode, just finish the symbol
            if (filled)
                while (m_hsCurLane != 0)
                    retVal = AddHSData16(0x0);

            curLane = m_hsCurLane;
            m_hsCurLane = 0;

            return retVal;
        }

        public int HSAlign()
        {
            int retVal = 0;
            if (m_hsHoldByteValid)
                retVal = AddHSData16(m_hsHoldByte);
            // Zero words are added until the rotation is back at lane 0, so every lane ends at the
            // same word count.
            while (m_hsCurLane != 0)
            {
                retVal = AddHSData16(0x00);
                if (retVal < 0)
                    return retVal;
            }
            m_hsHoldByteValid = false;
            return (0);
        }

        public int AddHSSym(int HSSym, int replCnt, int laneInx, bool alignStart)
        {
            int retVal = 0;

            if (alignStart)
            {
                retVal = HSAlign();
                if (retVal < 0) return retVal;
            }
            return m_hsData[laneInx].ReplAddData(HSSym, 3, replCnt);
        }

        public int AddHSSym(int HSSym, int replCnt, bool alignStart)
        {

            int retVal = 0;
            if (alignStart)
            {
                retVal = HSAlign();
                if (retVal < 0) return retVal;
            }
            for (int i = 0; i < m_activeLaneCnt; i++)
            {
                retVal = m_hsData[i].ReplAddData(HSSym, 3, replCnt);
                if (retVal < 0) return retVal;
            }
            return (0);
        }

        public int AddHSSyms(int HSSyms, int symCnt, int laneInx, bool alignStart)
        {
            int retVal = 0;

            if (alignStart)
            {
                retVal = HSAlign();
                if (retVal < 0) return retVal;
            }
            return m_hsData[laneInx].AddData(HSSyms, 3 * symCnt);
        }

        public int AddHSSyms(int HSSyms, int symCnt, bool alignStart)
        {

            int retVal = 0;
            if (alignStart)
            {
                retVal = HSAlign();
                if (retVal < 0) return retVal;
            }
            for (int i = 0; i < m_activeLaneCnt; i++)
            {
                retVal = m_hsData[i].AddData(HSSyms, 3 * symCnt);
                if (retVal < 0)
                    return retVal;
            }
            return (0);
        }

        public int AddHSData16(int data16)
        {

            // Each 16-bit word goes to the current lane, then the lane rotates, so words are dealt
            // round-robin across the lanes.
            int retVal = CPhyMap.TxMapData(data16, m_hsData[m_hsCurLane++]);
            if (m_hsCurLane == m_activeLaneCnt)
                m_hsCurLane = 0;
            return retVal;
        }

        public int AddHSDataToLane(int laneInx, byte[] data, int cnt)
        {
            int i;
            int retVal=0;

            for (i = 0; i < cnt; i += 2)
            {
                retVal = CPhyMap.TxMapData(data[i] | (data[i + 1] << 8), m_hsData[laneInx]);
                if (retVal < 0)
                    return retVal;
            }

            return 0;
        }

        public int AddSync1(PreSyncPost[] preSyncPost, bool checkAlign)
        {
            // Sync patterns go into every lane at once, so the word rotation must be at lane 0
            // first.
            if (m_hsCurLane != 0)
                return ERR.RErr(-155, "AddSync1: internal error: segments are not aligned");

            // sync1 symbol is inserted
            if (preSyncPost[0].m_sync1SymCnt == 7)
            {
                for (int lane = 0; lane < m_activeLaneCnt; lane++)
                {
                    // A sync pattern is 7 symbols, 21 bits, added to each lane.
                    m_hsData[lane].AddData(preSyncPost[lane].m_syncPat1, 21);
                }
            }
            return 0;
        }

        // raw bits without HS pattern
        public int AddHSData(byte[] data, System.Collections.Generic.List<int> dataSSS, int cnt, PreSyncPost[] preSyncPost)
        {
            int data16 = 0, i = 0, retVal = 0;

            if (cnt == 0) return 0;
            int lastCnt = cnt - 1;

            // if last byte was a hold, add it now
            if (m_hsHoldByteValid)
            {
                // A byte held from the last call becomes the low byte of a 16-bit word with this
                // call's first byte.
                data16 = (m_hsHoldByte | data[i++] << 8) & 0xffff;
                m_hsHoldByteValid = !m_hsHoldByteValid;
                retVal = AddHSData16(data16);
                if (retVal < 0)
                    return retVal;
            }

            int nextSSS = -1;
            int sssInx = 0;
            if (dataSSS != null && sssInx < dataSSS.Count)
                nextSSS = dataSSS[sssInx] & 0x3fffffff;

            // A 16-bit word needs two bytes, so a lone last byte is held for the next call or for
            // alignment.
            while(i < lastCnt)      // last byte cannot be part of a 16-bit group
            {
                if (i == nextSSS)
                {
                    int whichSSS = (dataSSS[sssInx] >> 30) & 0x3;
                    if (++sssInx < dataSSS.Count)
                        nextSSS = dataSSS[sssInx] & 0x3fffffff;
                    for(int lane = 0; lane < m_activeLaneCnt; lane++)
                    {
                        if (whichSSS == 1)
                            m_hsData[lane].AddData(preSyncPost[lane].m_syncPat1, 21);
                        else if (whichSSS == 2)
                            m_hsData[lane].AddData(preSyncPost[lane].m_syncPat2, 21);
                        else if (whichSSS == 3)
                            m_hsData[lane].AddData(preSyncPost[lane].m_syncPat3, 21);
                        else
                            return -998;

                        // Every sync marker takes the place of two 0x55 bytes in the data; the
                        // check runs once per lane, so it uses two more bytes for each active
                        // lane.
                        if (data[i++] != 0x55) return -998;
                        if (data[i++] != 0x55) return -998;
                    }
                }
                else
                { 
                data16 = (data[i] | data[i + 1] << 8) & 0xffff;
                retVal = AddHSData16(data16);         // add the data to the buffer
                if (retVal < 0)
                    return retVal;

                i += 2;
                }
            }
            // If the loop stopped one short, the odd byte is kept as the hold byte; IsAligned
            // stays false until it is flushed.
            if (i == lastCnt)       // save away the hold byte
            {
                m_hsHoldByteValid = true;
                m_hsHoldByte = data[i];
            }

            return 0;
        }

        /***************
         * AddActLPSym adds an LP symbol to the LP segment, replicating the specified
         * symbol replCnt times.
         ***********************/
        public int AddActLPSym(int LPSym, int replCnt)
        {
            if (replCnt == 0) return 0;
            int allLaneSym = LPSym;
            // Each lane takes 3 state bits; active lanes copy the symbol, and inactive lanes are LP11.
            for (int i = 1; i < 4; i++)
            {
                if (i < m_activeLaneCnt)
                    allLaneSym |= LPSym << (3*i);
                else
                    allLaneSym |= CPhyData.LP11 << (3*i);
            }
            return AddLPSym(allLaneSym, replCnt, 0);
        }

        /*************
        * AddLPSym writes a new symbol and a command to the LP segment. If it does not
        * already exist, it sets the new symbol time and command.  If the new symbol
        * has the same state and command, the replication count is incremented.
        */
        public int AddLPSym(int LPSym, int replCnt)
        {
            return AddLPSym(LPSym, replCnt, 0);
        }
        public int AddLPSym(int LPSym, int replCnt, int LPCmd)
        {
            // The buffer doubles when full, unless reallocation is off, in which case the symbol
            // is refused.
            if (m_lpDataInx >= m_lpData.Length)
            {
                if (!m_lpRealloc) return ERR.RErr(-1, "Error: LP buffer size too small (AddLPSym)");
                Array.Resize<long>(ref m_lpData, 2 * m_lpData.Length);
            }

            // The count must fit the 27-bit field read back by ReadNextLPSym, or it would be cut
            // on read.
            if (replCnt > MAX_EXT_LP_REPL_CNT)
                return ERR.RErr(-1, "Error: length of LP symbol time is too long ()");

            // An escape command must stand alone; any other bit set with ESC is refused.
            if ( ((LPCmd & LP_CMD_ESC) == LP_CMD_ESC) && (LPCmd != LP_CMD_ESC))
                return ERR.RErr(-1, "Error: escape mode symbol cannot have other commands (AddLPSym)");

            // Shifting the count to bit 36 needs the long cast; 27 count bits end at bit 62, so
            // the sign bit is never set.
            long result = ((long) replCnt << LP_ENC_SHIFT_REPL_CNT) | 
                          ((long) LPCmd << LP_ENC_SHIFT_CMD) | LPSym;

            m_lpData[m_lpDataInx++] = result;

            // LP time sums the replication counts, so serUI and symbol counts differ.
            m_serUIInLPSeg += replCnt;
            return 0;
        }
        #region / *** Segment CLASS - Segment information utility ***
        /* /////////////////////////////////////////////////////////// */
        /// <summary>
        /// Segment utility function - get symbol/sequence count in Segment
        /// @return symbol count
        /// </summary>
        public int GetSymCnt(int laneInx)
        {
            if (m_HSSeg)
                return m_hsData[laneInx].GetBitCnt() / 3;
            return m_lpDataInx;
        }
        /// <summary>
        /// Segment utility function - get serUI count in Segment
        /// </summary>
        /// <returns>serUI count</returns>

        public int GetSerUIInSeg(int laneInx)
        {

            if (m_HSSeg)
                return m_hsReplCnt * GetSymCnt(laneInx);
            return m_serUIInLPSeg;
        }

        // symbol count does not mean serUI count
        /* /////////////////////////////////////////////////////////// */
        /// <summary>
        /// Segment utility function - get serUI position at the end of the Segment
        /// </summary>
        /// <returns>serUI position</returns>
        public int GetSerUIPos(int laneInx)
        {
            return (m_segStartSerUIPos + GetSerUIInSeg(laneInx));
        }
        #endregion
    }
}
