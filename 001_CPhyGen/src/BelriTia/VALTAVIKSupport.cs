namespace BelriTia
{
    public class VALTAVIKSupport
    {
        static public byte[] m_LFSRSeq = null;
        static public byte[] ECCSyndromes = null;

        /// <summary>
        /// Fills len bytes from a 16-bit LFSR starting at all ones. Each byte is the low 8 register
        /// bits, taken before that byte's 8 shifts.
        /// </summary>
        public static int GenScramblingLFSRSeq(int len, ref byte[] LFSRSeq)
        {
            LFSRSeq = new byte[len];

            ushort data = 0xFFFF;  // PRBS reset state
            byte bit;

            for (int i = 0; i < len; i++)
            {
                LFSRSeq[i] = (byte)(data & 0xFF);

                for (int j = 0; j < 8; j++)
                {   // extract LSB and shift right
                    bit = (byte)(data & 0x01); // form D15+D12+D11+D10
                    data >>= 1;
                    if (bit == 1)
                        data ^= 0x9C00; // D11, D12, D15
                }
            }
            return 0;
        }

        static VALTAVIKSupport()
        {
            // The table is 65600 bytes long, so ScramblePkt can handle payloads of at most that
            // size.
            GenScramblingLFSRSeq(65600, ref m_LFSRSeq);
            // Tables for computing EEC data coefficients.
            ECCSyndromes = new byte[]
            { 
                0x07, 0x0B, 0x0D, 0x0E, 0x13, 0x15, 0x16, 0x19, 
                0x1A, 0x1C, 0x23, 0x25, 0x26, 0x29, 0x2A, 0x2C, 
                0x31, 0x32, 0x34, 0x38, 0x1F, 0x2F, 0x37, 0x3B,
                0x43, 0x45, 0x46, 0x49, 0x4A, 0x4C, 0x51, 0x52, 
                0x54, 0x58, 0x61, 0x62, 0x64, 0x68, 0x70, 0x83,
                0x85, 0x86, 0x89, 0x8A, 0x3D, 0x3E, 0x4F, 0x57, 
                0x8C, 0x91, 0x92, 0x94, 0x98, 0xA1, 0xA2, 0xA4,
                0xA8, 0xB0, 0xC1, 0xC2, 0xC4, 0xC8, 0xD0, 0xE0
            };

        }

        /// <summary>
        /// Reads the 3 header bytes at startOff, least significant bit first. Each set bit XORs in
        /// its table entry, one of 24.
        /// </summary>
        public static byte ComputeECC( byte[] data, int startOff)
        {
            // Based on VALTAVIK CSI-2 Part 6 PHY SPEC v1.1r0.7 Table 2-11 (pg 19)
            byte ecc = 0;
            byte sum;
            int idx;
            idx= 0;
            for (int i = 0; i < 3; i++)
            {
                sum = data[startOff + i];
                for (int bitInx = 0; bitInx < 8; bitInx++)
                {
                    if ((sum & 0x01)==1)
                        ecc ^= ECCSyndromes[idx];
                    idx++;
                    sum >>= 1;
                }
            }
            return ecc;
        }

        /// <summary>
        /// The CRC is taken over the data after scrambling with a second LFSR. The two CRC bytes
        /// are then scrambled with the next two LFSR bytes. A null data array counts as zeros, and
        /// since sum is not reset, the LFSR byte is not applied in that case.
        /// </summary>
        public static int ComputeScrambledCRC(byte[] data, int payloadStart, int payloadLen)
        {
            // Compute CRC values
            int CRC = 0xFFFF; // unscrambled CRC
            int scrambleCRC = 0xFFFF; // scrambling LFSR also used for CRC
            byte sum = 0;
            int j;
            int xor_val, xor_val2;

            // initial conditions for CRC set up here so that CRC calc matched the PHY
            for (int i = 0; i < payloadLen; i++)
            {
                if (data != null) // otherwise it's all 0s:
                {
                    sum = data[payloadStart + i];
                    sum ^= (byte)(scrambleCRC & 0xFF);
                }
                for (j = 0; j < 8; j++)
                {
                    xor_val = (CRC & 0x0001) ^ (sum & 0x0001);
                    CRC = ((CRC >> 1) & 0x7FFF) ^ ((xor_val << 15) | (xor_val << 10) | (xor_val << 3));

                    xor_val2 = (scrambleCRC & 0x0001);
                    scrambleCRC = ((scrambleCRC >> 1) & 0x7FFF) ^ ((xor_val2 << 15) | (xor_val2 << 12) | (xor_val2 << 11) | (xor_val2 << 10)); // for scrambling

                    sum >>= 1;
                }
            }

            // Transmit out CRC for 2 extra clocks
            CRC ^= (scrambleCRC & 0xFF) << 8;   // scramble the CRC length-2 low-order part

            xor_val2 = (scrambleCRC & 0x0001);
            scrambleCRC = ((scrambleCRC >> 1) & 0x7FFF) ^ ((xor_val2 << 15) | (xor_val2 << 12) | (xor_val2 << 11) | (xor_val2 << 10)); // for scrambling

            CRC ^= (scrambleCRC & 0xFF); // same as CRC ^= (scrambleCRC<<8) | (scrambleCRC&0xFF);

            return CRC;
        }


        /// <summary>
        /// Same result as ComputeScrambledCRC, but the scramble bit is XORed in bit by bit. With
        /// null data, sum carries over from earlier bytes and shifts down to zero.
        /// </summary>
        public static int ComputeScrambledCRC2(byte[] data, int payloadStart, int payloadLen)
        {
            // Compute CRC values
            int CRC = 0xFFFF; // unscrambled CRC
            int scrambleCRC = 0xFFFF; // scrambling LFSR also used for CRC
            byte sum = 0;
            int j;
            int xor_val, xor_val2;

            // initial conditions for CRC set up here so that CRC calc matched the PHY
            for (int i = 0; i < payloadLen; i++)
            {
                if (data != null) // otherwise it's all 0s:
                    sum = data[payloadStart + i];
                for (j = 0; j < 8; j++)
                {
                    xor_val = (CRC & 0x0001) ^ (sum & 0x0001) ^ (scrambleCRC & 0x0001);
                    CRC = ((CRC >> 1) & 0x7FFF) ^ ((xor_val << 15) | (xor_val << 10) | (xor_val << 3));

                    xor_val2 = (scrambleCRC & 0x0001);
                    scrambleCRC = ((scrambleCRC >> 1) & 0x7FFF) ^ ((xor_val2 << 15) | (xor_val2 << 12) | (xor_val2 << 11) | (xor_val2 << 10)); // for scrambling
                    sum >>= 1;
                }
            }
            // Transmit out CRC for 2 extra clocks
            CRC ^= (scrambleCRC & 0xFF) << 8;   // scramble the CRC length-2 low-order part
            xor_val2 = (scrambleCRC & 0x0001);
            scrambleCRC = ((scrambleCRC >> 1) & 0x7FFF) ^ ((xor_val2 << 15) | (xor_val2 << 12) | (xor_val2 << 11) | (xor_val2 << 10)); // for scrambling
            CRC ^= (scrambleCRC & 0xFF); // same as CRC ^= (scrambleCRC<<8) | (scrambleCRC&0xFF);
            return CRC;
        }

        /// <summary>
        /// Continues a CRC from the given state. CRC must stay within 16 bits, because this version
        /// does not mask the shift.
        /// </summary>
        public static int ComputeCRC(int CRC, byte[] data, int payloadStart, int payloadLen)
        {
            byte sum = 0;
            int xor_val;

            for (int i = 0; i < payloadLen; i++)
            {
                if (data != null) // otherwise it's all 0s:
                    sum = data[payloadStart + i];
                for (int j = 0; j < 8; j++)
                {
                    xor_val = (CRC & 0x0001) ^ (sum & 0x0001);
                    CRC = (CRC >> 1) ^ ((xor_val << 15) | (xor_val << 10) | (xor_val << 3));
                    sum >>= 1;
                }
            }
            return CRC;
        }

    /// <summary>
    /// A plain CRC starting from 0xFFFF, low bit first, with no scrambling.
    /// </summary>
    public static int ComputeCRC(byte[] data, int payloadStart, int payloadLen)
    {

        int CRC = 0xFFFF; // unscrambled CRC
        byte sum = 0;
        int xor_val;

        for (int i = 0; i < payloadLen; i++)
        {
            if (data != null) // otherwise it's all 0s:
                sum = data[payloadStart +i];
            for (int j = 0; j < 8; j++)
            {
                xor_val = (CRC & 0x0001) ^ (sum & 0x0001);
                CRC = ((CRC >> 1) & 0x7FFF) ^ ((xor_val << 15) | (xor_val << 10) | (xor_val << 3));
                sum >>= 1;
            }
        }
        return CRC;
    }

        // scrambles the payload bytes in place with the precomputed LFSR sequence
        public static int ScramblePkt(ref byte[] pkt, int payloadStart, int payloadEnd)
        {
            int LFSRSeqStart = 0;

            // The LFSR sequence always starts at its first byte, whatever payloadStart is. The
            // range payloadStart to payloadEnd is half-open.
            for (int i = payloadStart; i < payloadEnd; i++)
            {
                pkt[i] = (byte)( pkt[i] ^ m_LFSRSeq[LFSRSeqStart++]);  // scramble the data
            }

            return 0;
        }
    }
}
