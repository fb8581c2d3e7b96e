/*
 * Packs values of any bit width into a growable byte array, least significant bit first, for
 * building a bit stream. Incoming bits are ORed into the 64-bit m_stage above the m_stagePos bits
 * already waiting there. Flush then moves each completed low byte into m_data at m_dataInx, so at
 * most 7 bits stay staged between calls. The checked Add methods first call CheckMemAvail, which
 * may grow m_data through m_resizeCallback, and then call the matching Unck method, which writes
 * without any bounds check. Close, Align or InitDataInx write out the final partial byte.
 */
using System;
using System.Windows.Forms;

namespace BelriTia
{
    public class BitPack
    {
        /// <summary>
        /// Starts over on a caller-supplied buffer, zeroing all of it; auto-resize is on only when
        /// a callback is given.
        /// </summary>
        public void Init(byte[] scratchBuf, Util.ResizeArrayCallback<byte> resizeCallback)
        {
            m_data = scratchBuf;
            Array.Clear(m_data, 0, m_data.Length);
            m_stage = 0;
            m_stagePos = 0;
            m_dataInx = 0;
            m_resizeCallback = resizeCallback;
            AutoResize = (resizeCallback != null) ? true : false;
        }
        public BitPack()
        {
            // Replaces the 100-byte array from the field initializer with a 1000-byte buffer that
            // grows with Array.Resize.
            Init(1000, true);
        }
        public void Init(int initSize, bool autoRealloc)
        {
            // An existing buffer that is large enough is kept and not cleared, and a null buffer
            // left by Close(retain: false) is replaced here.
            if ((m_data == null) || (m_data.Length < initSize))
            {
                m_data = new byte[initSize];
            }
            m_stage = 0;
            m_stagePos = 0;
            m_dataInx = 0;
            m_resizeCallback = null;
            if (autoRealloc)
            {
                m_resizeCallback = new Util.ResizeArrayCallback<byte>(Array.Resize);
            }
            AutoResize = autoRealloc;
        }
        public int InitDataInx(int dataInx)
        {
            // Makes sure the buffer reaches the new index before jumping to it.
            if (!CheckMemAvail(dataInx - m_dataInx))
            {
                return -103;
            }
            if (m_stagePos > 0)
            {
                // Saves the staged partial byte at the current index before moving, because the
                // staged bits are dropped below.
                m_data[m_dataInx] = (byte)(m_stage & Util.ULMask(m_stagePos));
            }
            m_dataInx = dataInx;
            m_stage = 0;
            m_stagePos = 0;
            return 0;
        }
        public byte[] Close(bool retain, bool resizeToFit, bool copy)
        {
            // The count of whole bytes plus one for a pending partial byte becomes the length of
            // the result.
            int i = m_dataInx;
            if (m_stagePos != 0)
            {
                m_data[i++] = (byte)(m_stage & 0xff);
            }
            if (!copy & resizeToFit)
            {
                Array.Resize(ref m_data, i);
            }
            byte[] bytes = m_data;
            // With copy the caller gets an exact-length array, and that array also becomes the
            // internal buffer.
            if (copy)
            {
                bytes = new byte[i];
                Array.Copy(m_data, bytes, i);
                    
                m_data = bytes;
            }
            if (!retain)
            {
                // After this the object needs Init(int, bool) or Init(byte[], ...) before any
                // further write.
                m_data = null;
            }
            return bytes;
        }
        public byte[] GetBufferCopy()
        {
            // Holds only complete bytes; bits still staged in m_stage are left out.
            byte[] copiedBytes = new byte[m_dataInx];
            Array.Copy(m_data, copiedBytes, m_dataInx);
            return copiedBytes;
        }
        public int MaxLen()
        {
            return m_data.Length;
        }
        public bool CheckMemAvail(int bytesReq)
        {
            int newLen = m_dataInx + bytesReq;
            // - must allow for a possible partial bytes
            if (newLen >= m_data.Length)
            {
                if (!AutoResize) return false;
                // Doubles until the request fits; for example, Length 1000 and newLen 2500 give
                // 2000 and then 4000.
                int newSize = 2 * m_data.Length;
                while (newSize <= newLen) newSize *= 2;
                m_resizeCallback(ref m_data, newSize);
            }
            return true;
        }
        public bool IsAligned()
        {
            return m_stagePos == 0;
        }
        public int GetLastPartialByte()
        {
            return (int)(m_stage & 0xff);
        }
        public int GetBitCnt()
        {
            return 8*m_dataInx + m_stagePos;
        }
        public int GetBytePos()
        {
            return m_dataInx;
        }
        public byte UnckGetByte(int inx)
        {
            return m_data[inx];
        }
        public int PrevBits(int bitCnt)
        {
            // Returns the last bitCnt bits written, with the newest bit as the highest bit of the
            // result.
            int curBitCnt = GetBitCnt();
            if (curBitCnt < bitCnt) return 0;
            int data = (int)m_stage;
            int curStagePos = m_stagePos;
            if (curStagePos < bitCnt)
            {
                // Reaches back at most one stored byte, placing it below the staged bits. For
                // example, with 3 staged bits 101, last byte 0xC0 and bitCnt 5, data is 0x5C0,
                // curStagePos is 11, and shifting right by 6 gives 10111.
                data = (data << 8) | m_data[m_dataInx-1];
                curStagePos += 8;
            }
            if (curStagePos > bitCnt)
                data = data >> (curStagePos-bitCnt);
            return data & Util.IMask(bitCnt);
        }
        public int PrevBit()
        {
            // Returns 0 when nothing has been written yet.
            if ((m_dataInx == 0) && (m_stagePos == 0))
            {
                return 0;
            }
            if (m_stagePos > 0)
            {
                return (int)((m_stage >> (m_stagePos - 1)) & 1);
            }
            else
            {
                // With no staged bits, the newest bit is the top bit of the last stored byte.
                return (m_data[m_dataInx - 1] >> 7) & 1;
            }
        }
        public uint PrevBit(int replCnt)
        {
            return ReplBit(PrevBit(), replCnt);
        }
        public uint ReplBit(int bit, int replCnt)
        {
            if (bit == 0)
                return 0;
            // Turns a single bit into 0 or replCnt copies of a 1 bit.
            return Util.UIMask(replCnt);
        }
        private void Flush()
        {
            while (m_stagePos >= 8)
            {
                m_data[m_dataInx++] = (byte)(m_stage & 0xff);
                m_stage = (m_stage >> 8);
                m_stagePos -= 8;
            }
        }
        // Aligns to byte contents, if not previously aligned
        public int Align()
        {
            // Pads the partial byte with copies of the most recent bit.
            if (IsAligned()) return 0;
            return Align(PrevBit());
        }
        public int Align(int bit)
        {
            if (IsAligned()) return 0;
            uint fill = ReplBit(bit, 32);
            // Fills every bit above m_stagePos with the fill bit; the cast below keeps only the
            // low byte. For example, with m_stagePos 3 the return value is 5.
            m_stage |= (ulong)fill << m_stagePos;
            m_data[m_dataInx++] = (byte)(m_stage & 0xff);
            int cnt = 8 - m_stagePos;
            m_stage = 0;
            m_stagePos = 0;
            return cnt;
        }
        // Adds aligned data
        // Returns error if space is not available
        public int AddDataByte(byte data)
        {
            if (!CheckMemAvail(1)) return -103;
            return UnckAddDataByte(data);
        }
        public int AddDataBytes(byte[] data)
        {
            if (!CheckMemAvail(data.Length)) return -103;
            for (int i = 0; i < data.Length; i++)
            {
                UnckAddDataByte(data[i]);
            }
            return 0;
        }
        public int AddDataBytes(byte[] data, int dataLen, int byteOff, int byteStep)
        {
            // Rounds up to count the strided bytes; for example, dataLen 10, byteOff 1 and
            // byteStep 3 give 3 bytes, at indices 1, 4 and 7.
            int byteCnt = (dataLen-byteOff+byteStep-1)/byteStep;
            if (!CheckMemAvail(byteCnt)) return -103;
            // The loop runs to dataLen, so it adds exactly the bytes counted and checked above.
            for (int i = byteOff; i < dataLen; i += byteStep)
            {
                UnckAddDataByte(data[i]);
            }
            return 0;
        }
        // Adds non-aligned data
        // Returns error if space is not available
        public int AddData(int data, int bitCnt)
        {
            // Counts only the whole bytes that Flush will emit; for example, m_stagePos 5 and
            // bitCnt 12 need 2 bytes.
            if (!CheckMemAvail((m_stagePos + bitCnt) >> 3)) return -103;
            return UnckAddData(data, bitCnt);
        }
        public int AddData(UInt64 data, int bitCnt)
        {
            if (!CheckMemAvail((m_stagePos + bitCnt) >> 3)) return -103;
            return UnckAddData(data, bitCnt);
        }
        // Adds aligned data
        public int UnckAddDataByte(byte data)
        {
            if (m_stagePos == 0)  // Usual case
            {
                m_data[m_dataInx++] = data;
            }
            else
            {
                // Eight bits go in and eight come out, so m_stagePos is unchanged and the byte is
                // split across two stored bytes.
                m_stage |= (uint)(data << m_stagePos);
                m_data[m_dataInx++] = (byte)(m_stage & 0xff);
                m_stage = m_stage >> 8;
            }
            return 0;
        }
        // Adds non-aligned data - caller must verify there's space available
        public int UnckAddData(int data, int bitCnt)
        {
            // Going through uint stops a negative int from sign-extending into the upper 32 bits
            // of the ulong.
            ulong data64 = (uint)data;
            data64 &= Util.ULMask(bitCnt);
            // m_stagePos is below 8 here, so up to 32 new bits always fit in the 64-bit stage.
            m_stage |= data64 << m_stagePos;
            m_stagePos += bitCnt;
            Flush();
            return 0;
        }
        public int UnckAddData(UInt64 data, int bitCnt)
        {
            // Splits into 32-bit halves because the int overload takes at most 32 bits, and sends
            // the low half first to keep the least-significant-bit-first order.
            if (bitCnt < 32)
            {
                UnckAddData((int)data, bitCnt);
            }
            else
            {
                UnckAddData((int)data, 32);
                UnckAddData((int)(data >> 32), bitCnt - 32);
            }
            return 0;
        }
        // Repeated add of non-aligned data
        public int ReplAddData(int data, int bitCnt, int replCnt)
        {
            // During ReplAddData we repeatedly increment m_stagePos to bitCnt
            // Once it reaches 8, we add the next byte to the m_data m_stage
            // Hence we need (m_stagePos + replCnt * bitCnt) bits to ReplAddData
            // We round off by adding 7 bits before dividing by 8
            if (!CheckMemAvail((7 + m_stagePos + replCnt * bitCnt) >> 3)) return -103;
            for (int i = 0; i < replCnt; i++)
            {
                UnckAddData(data, bitCnt);
            }
            return 0;
        }
        public int ReplAddByte(byte data, int byteCnt)
        {
            if (!CheckMemAvail(byteCnt)) return -103;
            for (int i = 0; i < byteCnt; i++)
            {
                UnckAddDataByte(data);
            }
            return 0;
        }
        public int ReplAddLastBit(int bitCnt)
        {
            return ReplAddBit(PrevBit(), bitCnt);
        }
        public int ReplAddBit(int bit, int bitCnt)
        {
            if (bitCnt <= 0) return 0;
            if (!CheckMemAvail((7 + m_stagePos + bitCnt) >> 3)) return -103;

            // Adds up to 32 fill bits on each pass; all 32 are ORed in even on the last, shorter
            // pass.
            uint fill = ReplBit(bit, 32);
            while (bitCnt > 0)
            {
                int availBitCnt = (bitCnt >= 32) ? 32 : bitCnt;
                m_stage |= (ulong)fill << m_stagePos;
                m_stagePos += availBitCnt;
                bitCnt -= availBitCnt;
                Flush();
            }
            // Mask of unneeded bits which were inserted in m_stage
            m_stage = m_stage & Util.ULMask(m_stagePos);
            return 0;
        }

        /// <summary>
        /// Holds the complete bytes; indices from 0 up to m_dataInx are the written output.
        /// </summary>
        private byte[] m_data = new byte[100];
        private bool m_autoResize;
        public bool AutoResize
        {
            get { return m_autoResize; }
            set { m_autoResize = value; }
        }
        /// <summary>
        /// Index of the next whole byte, which is also the count of complete bytes.
        /// </summary>
        private int m_dataInx;
        /// <summary>
        /// Called by CheckMemAvail to grow m_data; it is null when auto-resize is off.
        /// </summary>
        public Util.ResizeArrayCallback<byte> m_resizeCallback;
        /// <summary>
        /// Holds the staged bits not yet stored, with the oldest bit at bit 0.
        /// </summary>
        private ulong m_stage;
        /// <summary>
        /// Number of valid bits in m_stage; it is 0 to 7 between public calls.
        /// </summary>
        private int m_stagePos;
    }

}
