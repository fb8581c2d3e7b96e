// Stand-in for the instrument behind the CyUSB library: a PLD with a flash behind its
// registers, and an FPGA with a register file, on-chip RAMs, DDR, EEPROM and clock counters.
// OUT transfers carry the 8-byte message headers of BelriTia/USBComm.cs; every read header
// queues its reply, which the IN endpoint hands back in order. A plain DSI peripheral (DUT) on
// the lanes answers the bus turnarounds of the programs the PG runs.
using System;
using System.Collections.Generic;
using System.Text;

namespace CyUSB
{
    internal class Instrument
    {
        // USB ids the program opens (CPhyGen/MainForm.cs, BelriTia/FirmwareDlg.cs)
        public const ushort VID = 0x8776, PID = 0x5438;

        // PLD: register indices from BelriTia/USBComm.cs; version 1.2 selects the new flash and
        // the magic byte is the one CheckPLDMagicNumber expects (BelriTia/PELNOFENComm.cs)
        const int PLD_FRDATA = 0, PLD_FWDATA = 1, PLD_FCTL = 2, PLD_VERSION = 3, PLD_FADDR = 4, PLD_MAGIC = 7;
        const int PLD_VERSION_VAL = 0x12, PLD_MAGIC_VAL = 0xA3;
        const int FLASH_SIZE = 4 * 1024 * 1024, FLASH_SECTOR = 128 * 1024;    // USBComm.cs

        // FPGA register indices (src/FPGA.cs and BelriTia/RegEnum.cs)
        const int HOST_CTL = 4, ADDR = 28, LOADER_CTL = 30, DDRIO_CTL = 31, DDRBR_CTL = 35,
            MEASCLK_CTL = 53, TX_RECONFIG2 = 61, PROCESS_CTL = 65, INSERT_BLK = 67, DUT_RESP = 68, WDATA = 74,
            MAGIC = 128, VERSION = 129, STATUS = 134, RDATA = 140, ADC_DATA = 153, DUT_RESP_STATUS = 154;
        const int REG_DDR_TEST_DATA_PAT = 32, REG_FMC_PERIPH_IRQ = 33, REG_DDR_TEST_RD_DATA_PAT = 34,
            REG_MEMC_AXI_RD_ADDR = 36, REG_MEMC_AXI_RD_COUNT = 37, REG_MEMB_STATUS = 160,
            REG_MEMC_AXI_WRITE_STATUS = 162, REG_MEMC_AXI_READ_STATUS = 163, REG_MEMC_AXI_STATUS = 164,
            REG_DDR_TEST_ERR_COUNT = 165;
        // Magic word CheckFPGAMagicNumber expects (PELNOFENComm.cs); FPGA version 2.1
        const uint MAGIC_VAL = 0xC182B9A3, VERSION_VAL = 0x21;
        // DDR controller idle and calibrated, as QuietFPGA waits for (PELNOFENComm.cs)
        const uint MEMB_IDLE = 0x5F;
        // ADC code of 0 V (CPhyGenInst.ReadVoltage: 3 * (2.5 * code / 4096 - 0.8333))
        const uint ADC_ZERO = 1365;
        // counts of the 40 MHz measurement reference during one gate (CPhyGenInst.MeasClkFreqs)
        const uint REF_CNT = 999999;
        const int DDR_PAGE = 1 << 20;
        // sequencer RAM (CPhyGenInst.WriteSeqBlk) and the serializer command of a BTA (FPGA.cs)
        const int SEQ_RAM = 21, SERCMD_BTA = 1;
        // DSI packet header ECC: the syndrome of each of the 24 header bits, first bit lowest
        static readonly int[] ECC = { 0x07, 0x0B, 0x0D, 0x0E, 0x13, 0x15, 0x16, 0x19, 0x1A, 0x1C, 0x23, 0x25,
            0x26, 0x29, 0x2A, 0x2C, 0x31, 0x32, 0x34, 0x38, 0x1F, 0x2F, 0x37, 0x3B };

        public static readonly Instrument Attached = new Instrument(1234);

        public ushort SerNum { get; }
        public byte[] BootEEPROM;

        Queue<byte[]> m_replies = new Queue<byte[]>();
        int m_replyOff;
        int[] m_pld = new int[256];
        uint[] m_reg = new uint[256];
        byte[] m_flash = new byte[FLASH_SIZE];
        int m_flashStep, m_flashBufLeft;
        List<KeyValuePair<int, byte>> m_flashBuf = new List<KeyValuePair<int, byte>>();
        byte[] m_eeprom = new byte[512];
        Dictionary<int, byte[]> m_ram = new Dictionary<int, byte[]>();
        Dictionary<long, byte[]> m_ddr = new Dictionary<long, byte[]>();
        long m_ddrWrAddr, m_ddrWrLeft, m_ddrRdAddr;
        bool m_ddrOverflow, m_ddrTestWritten;
        long m_patAddr, m_patLen;
        uint m_pat, m_ddrRdStatus, m_ddrTestErrs;
        uint m_ftw, m_fineDlys;
        bool m_sawHostEvt, m_forcedInsert, m_sawBTAAck;
        int m_seqLen;
        // the DUT: its response FIFO (9-bit words), its registers and the last packet it received
        List<int> m_dutFifo = new List<int>();
        byte[] m_dutRegs = new byte[256];
        int[] m_dutPkt;

        Instrument(ushort serNum)
        {
            SerNum = serNum;
            for (int i = 0; i < m_flash.Length; i++)
                m_flash[i] = 0xFF;
            // calibration EEPROM: 48 offsets of 0.0f, then 48 gains of 0.25f, rest erased
            for (int i = 0; i < m_eeprom.Length; i++)
                m_eeprom[i] = (byte)(i < 192 ? 0 : 0xFF);
            for (int i = 0; i < 48; i++)
                Array.Copy(BitConverter.GetBytes(0.25f), 0, m_eeprom, 192 + 4 * i, 4);
        }

        public bool Out(byte[] buf, int len)
        {
            lock (this)
                Parse(buf, 0, len);
            return true;
        }

        public int In(byte[] buf, int len)
        {
            int n = 0;
            lock (this)
            {
                while (n < len && m_replies.Count > 0)
                {
                    byte[] r = m_replies.Peek();
                    int k = Math.Min(len - n, r.Length - m_replyOff);
                    Array.Copy(r, m_replyOff, buf, n, k);
                    n += k;
                    m_replyOff += k;
                    if (m_replyOff == r.Length)
                    {
                        m_replies.Dequeue();
                        m_replyOff = 0;
                    }
                }
            }
            return n;
        }

        // header: ctl (bits 0-1 dest PLD/FPGA/container, bit 2 write, bits 4-5 incr),
        // 24-bit count, 32-bit address; a write carries count payload bytes
        void Parse(byte[] buf, int off, int end)
        {
            while (off + 8 <= end)
            {
                int ctl = buf[off];
                int cnt = buf[off + 1] | buf[off + 2] << 8 | buf[off + 3] << 16;
                long addr = BitConverter.ToUInt32(buf, off + 4);
                bool incr = (ctl & 0x30) != 0;
                off += 8;
                if ((ctl & 4) == 0)
                {
                    byte[] r = new byte[cnt];
                    if ((ctl & 3) == 0)
                        for (int i = 0; i < cnt; i += 4)
                            Put(r, i, (uint)ReadPLD((int)(addr & 0xFF), incr));
                    else
                        ReadFPGA(addr, r, incr);
                    m_replies.Enqueue(r);
                    continue;
                }
                int n = Math.Min(cnt, end - off);
                if ((ctl & 3) == 0)
                    WritePLD((int)(addr & 0xFF), buf, off, n, incr);
                else if ((ctl & 3) == 1)
                    WriteFPGA(addr, buf, off, n);
                else
                    Parse(buf, off, off + n);
                off += n;
            }
        }

        static void Put(byte[] r, int off, uint v)
        {
            for (int i = 0; i < 4 && off + i < r.Length; i++)
                r[off + i] = (byte)(v >> (8 * i));
        }

        #region PLD and flash
        int ReadPLD(int reg, bool incr)
        {
            switch (reg)
            {
                case PLD_VERSION: return PLD_VERSION_VAL;
                case PLD_MAGIC: return PLD_MAGIC_VAL;
                case PLD_FRDATA:
                    int v = m_flash[m_pld[PLD_FADDR] & (FLASH_SIZE - 1)];
                    if (incr)
                        m_pld[PLD_FADDR]++;
                    return v;
            }
            return m_pld[reg];
        }

        void WritePLD(int reg, byte[] buf, int off, int n, bool incr)
        {
            // longer payloads are the SOF image (reg 0) and pad messages (reg 10): not stored
            if (n != 4 || reg == PLD_VERSION || reg == PLD_MAGIC)
                return;
            int v = BitConverter.ToInt32(buf, off), old = m_pld[reg];
            m_pld[reg] = v;
            if (reg != PLD_FCTL)
                return;
            // FCTL bit 0 is the flash write strobe; incr advances the flash address
            if ((v & 1) != 0 && (old & 1) == 0)
                FlashWrite(m_pld[PLD_FADDR] & (FLASH_SIZE - 1), (byte)m_pld[PLD_FWDATA]);
            if (incr)
                m_pld[PLD_FADDR]++;
        }

        // AMD-style command set (unlock 0xAA@0xAAA, 0x55@0x555): 0x80 .. 0x30 sector erase,
        // 0x25/count/data/0x29 buffered program, 0xA0 byte program, 0xF0 read array.
        // Operations finish at once, so status reads return array data (no toggling bit).
        void FlashWrite(int a, byte d)
        {
            int step = m_flashStep;
            m_flashStep = 0;
            if (d == 0xF0 && step <= 5)
                return;
            switch (step)
            {
                case 0: if (a == 0xAAA && d == 0xAA) m_flashStep = 1; break;
                case 1: if (a == 0x555 && d == 0x55) m_flashStep = 2; break;
                case 2: m_flashStep = d == 0x80 ? 3 : d == 0x25 ? 10 : d == 0xA0 ? 20 : 0; break;
                case 3: if (a == 0xAAA && d == 0xAA) m_flashStep = 4; break;
                case 4: if (a == 0x555 && d == 0x55) m_flashStep = 5; break;
                case 5:
                    if (d == 0x30)
                        for (int i = a & ~(FLASH_SECTOR - 1), e = i + FLASH_SECTOR; i < e; i++)
                            m_flash[i] = 0xFF;
                    break;
                case 10:
                    m_flashBuf.Clear();
                    m_flashBufLeft = d + 1;
                    m_flashStep = 11;
                    break;
                case 11:
                    m_flashBuf.Add(new KeyValuePair<int, byte>(a, d));
                    m_flashStep = --m_flashBufLeft > 0 ? 11 : 12;
                    break;
                case 12:
                    if (d == 0x29)
                        foreach (var p in m_flashBuf)
                            m_flash[p.Key] &= p.Value;
                    break;
                case 20: m_flash[a] &= d; break;
            }
        }
        #endregion

        #region FPGA
        void WriteFPGA(long addr, byte[] buf, int off, int n)
        {
            int top = (int)(addr >> 24);
            if (addr < 0x100)
            {
                for (int i = 0; i + 4 <= n && addr + i / 4 < 0x100; i += 4)
                    SetReg((int)addr + i / 4, BitConverter.ToUInt32(buf, off + i));
            }
            else if (top == 0x18)
                WriteDDRPort(buf, off, n);
            else
            {
                // on-chip RAMs (15 insert block, 21 sequencer, ...); bit 23 marks reads
                int start = (int)(addr & 0x7FFFFF);
                byte[] ram;
                m_ram.TryGetValue(top, out ram);
                if (ram == null || ram.Length < start + n)
                    Array.Resize(ref ram, start + n);
                Array.Copy(buf, off, ram, start, n);
                m_ram[top] = ram;
                if (top == SEQ_RAM)
                    m_seqLen = start + n;
            }
        }

        void ReadFPGA(long addr, byte[] r, bool incr)
        {
            int top = (int)(addr >> 24);
            if (addr < 0x100)
            {
                for (int i = 0; i < r.Length; i += 4)
                    Put(r, i, GetReg((int)(addr + (incr ? i / 4 : 0)) & 0xFF));
            }
            else if (top == 0x19)
            {
                DDR(m_ddrRdAddr, r, 0, r.Length, false);
                m_ddrRdAddr += r.Length;
            }
            else
            {
                int start = (int)(addr & 0x7FFFFF);
                byte[] ram;
                if (m_ram.TryGetValue(top, out ram) && start < ram.Length)
                    Array.Copy(ram, start, r, 0, Math.Min(r.Length, ram.Length - start));
            }
        }

        void SetReg(int i, uint v)
        {
            uint rise = v & ~m_reg[i];
            m_reg[i] = v;
            bool running = (m_reg[LOADER_CTL] & 1) != 0;
            switch (i)
            {
                case LOADER_CTL:
                    // bit 0 starts the program
                    if ((rise & 1) != 0)
                        RunDUT();
                    break;
                case HOST_CTL:
                    // bit 6 loads the clock divider from WDATA, bit 29 writes an EEPROM byte
                    if ((rise & 0x40) != 0)
                        m_ftw = m_reg[WDATA];
                    if ((rise & 0x20000000) != 0)
                        m_eeprom[m_reg[ADDR] % m_eeprom.Length] = (byte)m_reg[WDATA];
                    break;
                case DDRIO_CTL:
                    // bit 2: DDR controller hard reset
                    if ((rise & 4) != 0)
                    {
                        m_ddrTestWritten = false;
                        m_ddrRdStatus = 0;
                    }
                    break;
                case REG_FMC_PERIPH_IRQ:
                    // bit 1 (test enable): each write with it set starts the algorithmic pattern
                    // write over the range set through the DDR port; the program never clears it
                    if ((v & 2) != 0)
                    {
                        m_patAddr = m_ddrWrAddr;
                        m_patLen = m_ddrWrLeft;
                        m_pat = m_reg[REG_DDR_TEST_DATA_PAT];
                        m_ddrWrLeft = 0;
                        m_ddrTestWritten = true;
                    }
                    break;
                case REG_MEMC_AXI_RD_ADDR:
                    m_ddrRdAddr = v;
                    break;
                case DDRBR_CTL:
                    // bits 1 and 2: pattern read and compare; status bit 1 done, bit 0 error
                    if ((v & 6) == 6)
                    {
                        long a = m_reg[REG_MEMC_AXI_RD_ADDR], len = m_reg[REG_MEMC_AXI_RD_COUNT];
                        bool ok = m_patLen > 0 && a >= m_patAddr && a + len <= m_patAddr + m_patLen
                            && m_reg[REG_DDR_TEST_RD_DATA_PAT] == m_pat;
                        m_ddrTestErrs = ok ? 0 : (uint)(len / 32);
                        m_ddrRdStatus = ok ? 2u : 3u;
                    }
                    break;
                case PROCESS_CTL:
                    // bit 6 host event, bit 7 resets the processor status, bit 14 loads lane delays
                    if ((rise & 0x40) != 0 && running)
                        m_sawHostEvt = true;
                    if ((rise & 0x80) != 0)
                        m_sawHostEvt = m_sawBTAAck = false;
                    if ((rise & 0x4000) != 0)
                        m_fineDlys = m_reg[WDATA];
                    break;
                case INSERT_BLK:
                    // bit 7 forces an insert, bit 5 rearms (clears the insert status)
                    if ((rise & 0x80) != 0)
                        m_forcedInsert = running;
                    if ((rise & 0x20) != 0)
                        m_forcedInsert = false;
                    break;
                case DUT_RESP:
                    // bit 0 pops the DUT response FIFO, bit 2 clears it
                    if ((rise & 1) != 0 && m_dutFifo.Count > 0)
                        m_dutFifo.RemoveAt(0);
                    if ((rise & 4) != 0)
                        m_dutFifo.Clear();
                    break;
            }
        }

        uint GetReg(int i)
        {
            switch (i)
            {
                case MAGIC: return MAGIC_VAL;
                case VERSION: return VERSION_VAL;
                // bits 0/1 TX/RX PLL locked once a clock divider is loaded, bit 3 PG running
                case STATUS: return (m_ftw != 0 ? 3u : 0) | (m_reg[LOADER_CTL] & 1) << 3;
                case ADC_DATA: return ADC_ZERO;
                // bit 0: DUT response FIFO empty, bits 16+: words in it
                case DUT_RESP_STATUS: return (uint)m_dutFifo.Count << 16 | (m_dutFifo.Count == 0 ? 1u : 0);
                case REG_MEMB_STATUS: return MEMB_IDLE;
                // bit 6 idle, bits 0-2 state (data still expected), bit 7 overflow, bit 8 test written
                case REG_MEMC_AXI_WRITE_STATUS:
                    return 0x40u | (m_ddrWrLeft > 0 ? 1u : 0) | (m_ddrOverflow ? 0x80u : 0) | (m_ddrTestWritten ? 0x100u : 0);
                case REG_MEMC_AXI_READ_STATUS: return m_ddrRdStatus;
                // read engine done and idle
                case REG_MEMC_AXI_STATUS: return 0x06;
                case REG_DDR_TEST_ERR_COUNT: return m_ddrTestErrs;
            }
            if (i >= RDATA && i < RDATA + 8)
                return RData(i - RDATA);
            return i < 128 ? m_reg[i] : 0;
        }

        // Read-data registers 140.. show what the control bit set at the time selects. The CTN
        // flags (reg 4 bit 5), branch masks (30 bit 6) and processor capture (71 bit 3) read 0:
        // no contention, no branch or capture events.
        uint RData(int k)
        {
            bool running = (m_reg[LOADER_CTL] & 1) != 0;
            if ((m_reg[HOST_CTL] & 0x10000000) != 0)
                return k == 0 ? m_eeprom[m_reg[ADDR] % m_eeprom.Length] : 0u;
            if ((m_reg[MEASCLK_CTL] & 8) != 0)
                return k == 0 ? ClkCount((int)(m_reg[MEASCLK_CTL] >> 5) & 0xF) : 0;
            if ((m_reg[PROCESS_CTL] & 0x100) != 0)
            {
                // 0x10 waiting at end: once host exit is set (LOADER_CTL bit 7) or when stopped
                uint st = !running || (m_reg[LOADER_CTL] & 0x80) != 0 ? 0x10u : 0;
                return k == 0 ? st | (m_sawHostEvt ? 0x800u : 0) | (m_sawBTAAck ? 0x100u : 0) : 0;
            }
            if ((m_reg[PROCESS_CTL] & 0x8000) != 0)
                return k == 0 ? m_fineDlys : 0;
            if ((m_reg[INSERT_BLK] & 0x40) != 0)
            {
                // while running: bit 0 insert code seen, bit 1 inserted (enabled or forced)
                bool did = (m_reg[INSERT_BLK] & 1) != 0 || m_forcedInsert;
                return k == 0 && running ? 1u | (did ? 2u : 0) : 0;
            }
            if ((m_reg[DUT_RESP] & 2) != 0)
                return k == 0 && m_dutFifo.Count > 0 ? (uint)m_dutFifo[0] : 0;
            return 0;
        }

        // Counters 0 and 15 count the reference; counter 1 the forward clock (serial rate / 16)
        // derived from the loaded divider as CPhyGenInst.SetBitRate computes it:
        // rate = ftw / (19/200 * 2^32) * D/100 * 3200 MHz, D = 76, or 114 when reg 61 bits 22-24 are 2.
        uint ClkCount(int n)
        {
            if (n == 0 || n == 15)
                return REF_CNT;
            if (n != 1)
                return 0;
            double d = ((m_reg[TX_RECONFIG2] >> 22) & 7) == 2 ? 114 : 76;
            double serMHz = m_ftw / (19.0 / 200 * 4294967296.0) * d / 100 * 3200;
            return (uint)(serMHz / 16 / 40 * (REF_CNT + 1));
        }

        // DDR write port: an 8-byte message sets address and count, then count data bytes follow
        void WriteDDRPort(byte[] buf, int off, int n)
        {
            if (m_ddrWrLeft == 0)
            {
                if (n == 8)
                {
                    m_ddrWrAddr = BitConverter.ToUInt32(buf, off);
                    m_ddrWrLeft = BitConverter.ToUInt32(buf, off + 4);
                    m_ddrOverflow = false;
                }
                else
                    m_ddrOverflow = true;
                return;
            }
            int k = (int)Math.Min(n, m_ddrWrLeft);
            DDR(m_ddrWrAddr, buf, off, k, true);
            if (m_ddrWrAddr < m_patAddr + m_patLen && m_ddrWrAddr + k > m_patAddr)
                m_patLen = 0;
            m_ddrWrAddr += k;
            m_ddrWrLeft -= k;
            m_ddrOverflow |= k < n;
        }

        void DDR(long addr, byte[] buf, int off, int n, bool write)
        {
            while (n > 0)
            {
                long page = addr / DDR_PAGE;
                int po = (int)(addr % DDR_PAGE), k = Math.Min(n, DDR_PAGE - po);
                byte[] p;
                if (!m_ddr.TryGetValue(page, out p) && write)
                    m_ddr[page] = p = new byte[DDR_PAGE];
                if (write)
                    Array.Copy(buf, off, p, po, k);
                else if (p != null)
                    Array.Copy(p, po, buf, off, k);
                else
                    Array.Clear(buf, off, k);
                addr += k;
                off += k;
                n -= k;
            }
        }
        #endregion

        #region DUT
        // The DUT follows the program as the PG runs it: each sequencer line (20 bytes: DDR
        // address and count in 64-byte units, CPhyGenInst.WriteSeq) plays 32-byte DDR records
        // (CPhyData.FinishRecord: byte 30 holds the serializer command in bits 0-2 and the record
        // type in bits 3-4, byte 31 the symbol count). The DUT takes in the packets of HS bursts
        // and LP escape bursts, and answers a BTA (CPhyData.AddBTA) once the bus is handed to it.
        void RunDUT()
        {
            byte[] seq, rec = new byte[32];
            m_ram.TryGetValue(SEQ_RAM, out seq);
            int lanes = (int)(m_reg[PROCESS_CTL] & 3) + 1;
            StringBuilder[] hs = new StringBuilder[lanes];
            StringBuilder lp = new StringBuilder("7");
            for (int l = 0; l + 20 <= m_seqLen; l += 20)
            {
                ulong line = BitConverter.ToUInt64(seq, l);
                long a = (long)(line & 0xFFFFFFF) * 64, end = a + (long)(line >> 28 & 0xFFFFFFF) * 64;
                for (; a < end; a += 32)
                {
                    DDR(a, rec, 0, 32, false);
                    int type = rec[30] >> 3 & 3;
                    if (type == 1)
                    {
                        // HS record: lane k's 3-bit symbols from byte 6k (12k with two lanes); the
                        // start of a burst is enough for the packet header
                        for (int k = 0; k < lanes; k++)
                        {
                            hs[k] = hs[k] ?? new StringBuilder();
                            for (int n = 0, bit = 8 * (lanes == 2 ? 12 : 6) * k; n < rec[31] && hs[k].Length < 4096; n++, bit += 3)
                                hs[k].Append((char)('0' + (Bits(rec, bit) & 7)));
                        }
                        continue;
                    }
                    if (hs[0] != null)
                    {
                        Receive(Packet(hs));
                        hs = new StringBuilder[lanes];
                    }
                    // LP record: the states of lane 0, bits 0-2 of each 12-bit symbol (of each
                    // 3-bit symbol when packed, type 2), each change kept
                    for (int n = 0; n < rec[31]; n++)
                    {
                        char c = (char)('0' + (Bits(rec, (type == 2 ? 3 : 12) * n) & 7));
                        if (lp[lp.Length - 1] != c)
                            lp.Append(c);
                    }
                    if (lp.Length > 1 && lp[lp.Length - 2] == '4' && lp[lp.Length - 1] == '7')
                    {
                        // back to LP11 through LP10: the end of an escape burst (or of a BTA)
                        string s = lp.ToString();
                        if (s.Contains("74010"))
                            Receive(Escape(s, s.IndexOf("74010") + 5));
                        lp.Remove(0, lp.Length - 1);
                    }
                    if ((rec[30] & 7) == SERCMD_BTA)
                        Answer();
                }
            }
        }

        static int Bits(byte[] rec, int bit)
        {
            return (rec[bit / 8] | rec[bit / 8 + 1] << 8) >> bit % 8;
        }

        // An HS burst: after the sync word 3444443 each lane carries 16-bit words as 7 C-PHY
        // symbols, the word's base-5 digits lowest first (CPhyMap), dealt over the lanes in turn.
        // The first packet's header (DSI over C-PHY, DPhyPkt.AddPktHdr): the data ID, then the
        // two parameter bytes in the low nibbles of bytes 1 and 3 and in byte 2. Returns
        // {data ID, parameter 1, parameter 2}, or null when the burst holds no packet.
        static int[] Packet(StringBuilder[] hs)
        {
            int[] b = new int[4];
            for (int w = 0; w < 2; w++)
            {
                string s = hs[w % hs.Length].ToString();
                int sync = s.IndexOf("3444443"), p = sync + 7 * (1 + w / hs.Length), v = 0;
                if (sync < 0 || p + 7 > s.Length)
                    return null;
                for (int j = 6; j >= 0; j--)
                    v = 5 * v + s[p + j] - '0';
                b[2 * w] = v & 0xFF;
                b[2 * w + 1] = v >> 8 & 0xFF;
            }
            return new[] { b[0], b[1] & 15 | (b[2] & 15) << 4, b[2] >> 4 | (b[3] & 15) << 4 };
        }

        // An LP escape burst (CPhyData.AddEscBurst): after the entry LP11 LP10 LP00 LP01 LP00,
        // each bit, first bit lowest, is LP10 LP00 (1) or LP01 LP00 (0). An LPDT (code 0x87)
        // carries a packet: data ID, two parameters, ECC. Returns {data ID, parameter 1,
        // parameter 2}, or null for another escape.
        static int[] Escape(string lp, int p)
        {
            long v = 0;
            int n = 0;
            for (; p + 1 < lp.Length && lp[p + 1] == '0' && (lp[p] == '4' || lp[p] == '1'); p += 2)
                v |= (lp[p] == '4' ? 1L : 0) << n++;
            return (v & 0xFF) == 0x87 && n >= 40 ? new[] { (int)(v >> 8 & 0xFF), (int)(v >> 16 & 0xFF), (int)(v >> 24 & 0xFF) } : null;
        }

        // The DUT keeps the last packet; short writes (DCS with a parameter, generic with two)
        // set the register that the first parameter names.
        void Receive(int[] pkt)
        {
            m_dutPkt = pkt;
            if (pkt != null && ((pkt[0] & 0x3F) == 0x15 || (pkt[0] & 0x3F) == 0x23))
                m_dutRegs[pkt[1]] = (byte)pkt[2];
        }

        // After a BTA the DUT acknowledges the turnaround and answers in LP escape mode: a read
        // request just before it (generic with 0-2 parameters, or DCS) gets a short read
        // response (LPDT) on the same virtual channel with the register the first parameter
        // names; anything else an acknowledge trigger. Escape codes are bytes as the program sends
        // them (first bit lowest): 0x87 LPDT, 0x84 acknowledge. In the FIFO bit 8 marks the escape
        // code that starts each answer (the DUT response view starts its lines there); the
        // packet bytes follow.
        void Answer()
        {
            int[] pkt = m_dutPkt;
            int dt = pkt == null ? -1 : pkt[0] & 0x3F;
            m_sawBTAAck = true;
            m_dutPkt = null;
            if ((m_reg[DUT_RESP] & 8) == 0)
                return;
            if (dt != 0x04 && dt != 0x14 && dt != 0x24 && dt != 0x06)
            {
                m_dutFifo.Add(0x184);
                return;
            }
            int[] r = { pkt[0] & 0xC0 | (dt == 0x06 ? 0x21 : 0x11), m_dutRegs[pkt[1]], 0 };
            int ecc = 0;
            for (int i = 0; i < 24; i++)
                ecc ^= (r[i / 8] >> i % 8 & 1) * ECC[i];
            m_dutFifo.AddRange(new[] { 0x100 | 0x87, r[0], r[1], r[2], ecc });
        }
        #endregion
    }
}
