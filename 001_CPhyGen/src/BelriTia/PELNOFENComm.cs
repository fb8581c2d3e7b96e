using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace BelriTia
{
	/// <summary>
	/// Device protocol on top of USBComm; methods return 0 on success and a negative code on
	/// failure, e.g. -108 for bad arguments and -110 for a wrong magic number.
	/// </summary>
	public class PELNOFENComm : USBComm
	{
		// variables
		ulong[] m_captData = new ulong[1400];

		int m_saveTPSel;

		// Stream Capture
		public int ReadStreamCapt(int streamRegInx, bool resetFirst, int captEnSelInx, int captPrefillInx,
			ref ulong[] captData)
		{
			int retval, savedTPSelVal = 0;
			uint val = 0;
			int captRecordCnt = 0;

			retval = GetShadowReg(RegEnum.REG_TEST_POINT_SEL, ref savedTPSelVal);
			if (retval < 0)
				return retval;

			// Select the TP for the capture enable.
			if ((retval = SetReg(RegEnum.REG_TEST_POINT_SEL, 0x7e)) < 0)
				return retval;

			try
			{
				// Control word: 0xfc in the low bits, capture-enable select in bits 8..11 and
				// prefill index in bits 12..13; e.g. sel 2, prefill 1 gives 0x12fc.
				int val2 = 0xfc | ((captEnSelInx&0xf)<<8);
				val2 |= (captPrefillInx&3) << 12;
				if ((retval = SetReg(streamRegInx, val2)) < 0)
					return retval;

				if (resetFirst)
				{
					if ((retval = CaptReset(streamRegInx)) < 0)
						return retval;
				}

				// Wait for some records to be captured.  These records are in the pre-fill portion of
				// the capture memory for cycle capture.
				for (int i = 0; i < 1000; i++)
				{
					Thread.Sleep(100);
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_STATUS, ref val)) < 0)
						return retval;
					// Bit 16 marks a full buffer and is read as 256 records; otherwise the count
					// comes from the low 10 bits.
					if ((val&0x10000) != 0)
						captRecordCnt = 256;
					else
						captRecordCnt = (int)(val & 0x3ff);
					if (captRecordCnt > 128)
						break;
				}

				for (int i = 0; i < m_captData.Length; i++)
					m_captData[i] = 0;

				// Switch to read buffer
				if ((retval = SetReg(streamRegInx, 0x40)) < 0)
					return retval;

				// The caller receives the shared m_captData array, so the next capture overwrites
				// it.
				captData = m_captData;
				// Slot 0 is left at zero, so each record fills two words starting at index 1; 256
				// records reach index 512, inside the 1400-entry buffer.
				int b = 1;
				for (int i = 0; i < captRecordCnt; i++)
				{
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD0, ref val)) < 0)
						return retval;
					captData[b] = val;
					if((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD1, ref val)) < 0)
						return retval;
					captData[b++] |= (ulong)val << 32;

					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD2, ref val)) < 0)
						return retval;
					captData[b] = val;
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD3, ref val)) < 0)
						return retval;
					captData[b++] |= (ulong)val << 32;

					// Toggle the read/write pointers in order to increment them
					retval = ToggleReg(streamRegInx, 2);
				}
			}
			finally 
			{
				// Runs on every exit path, so the stream register is cleared and the saved
				// test-point selection is restored even after an error.
				SetReg(streamRegInx, 0);
				SetReg(RegEnum.REG_TEST_POINT_SEL, (uint)savedTPSelVal);
			}

			return 0;
		}

		public int GetPLDVersion(ref float version)
		{
			int retval;
			byte pldVal = 0;
			retval = ReadPLD(3, ref pldVal);
			if (retval < 0)
				return retval;
			// High nibble is the major version and low nibble is tenths; e.g. 0x12 gives 1.2.
			version = (pldVal >> 4) + (pldVal & 0x0f) / 10.0f;
			return 0;
		}

		public int EnableFPGAComm(bool enable)
		{
			int commenable = enable ? 1 : 0;

			if (IsUSB2)		// Set 12C FX2 USB2 mode.
				commenable |= 0x10;

			WritePLD(8, commenable);	
			return 0;
		}

		public int CheckPLDMagicNumber()
		{
			int retval;
			byte pldVal = 0;
			retval = ReadPLD(7, ref pldVal);
			if (retval < 0)
				return retval;
			if (pldVal != 0xa3)
				return -110;
			return 0;
		}

		public int GetFPGAVersion(int FPGAInx, ref float version)
		{
			int retval;
			uint val = 0;
			retval = GetReg(RegEnum.REG_JTAG_ID, ref val);
			if (retval < 0)
				return retval;
			if ((val & 0x0f) >= 10)
				version = (val >> 4) + (val & 0x0f) / 100.0f;
			else
				version = (val >> 4) + (val & 0x0f) / 10.0f;
			return 0;
		}

		public int GetFPGAVersion(int[] FPGAs, Single[] versions)
		{
			int retval;
			uint val = 0;
			// GetUpperBound(0) is Length-1, and the loop below runs up to and including FPGAs'
			// upper bound, so every FPGA is read.
			if (versions.GetUpperBound(0) < FPGAs.GetUpperBound(0))
				return -108;

			for (int i = 0; i <= FPGAs.GetUpperBound(0); i++)
			{
				retval = GetReg(RegEnum.REG_JTAG_ID, ref val);
				if (retval < 0)
					return retval;
				versions[i] = (val >> 4) + (val & 0x0f) / 10.0f;
			}
			return 0;
		}

		public int CheckFPGAMagicNumber(int FPGAInx)
		{
			int retval;
			UInt32 val = 0;
			retval = GetReg(RegEnum.REG_MAGIC_WORD, ref val);
			if (retval < 0)
				return retval;
			if (val != 0xc182b9a3)
				return -110;
			return 0;
		}

		public int CheckFPGAMagicNumber(int[] FPGAs)
		{
			int retval;
			uint val = 0;

			foreach(int FPGA in FPGAs)
			{
				retval = GetReg(RegEnum.REG_MAGIC_WORD, ref val);
				if (retval < 0)
					return retval;
				if (val != 0xc182b9a3)
					return -110;
			}
			return 0;
		}

		public int InitComm(bool firmwareUpdate, bool SOFBoot, string SOFFN)
		{
			int retval;
			float pldversion = 0;

			// V1.2 HW change added an output latch in the CY7C68013A.
			retval = GetPLDVersion(ref pldversion);
			// This runs before the error check, so flash mode is set from version 0 when the PLD
			// read fails.
			SetNewFlash(pldversion >= 1.2f);

			if (retval < 0)
				return retval;

			retval = CheckPLDMagicNumber();
			if (retval < 0)
				return retval;

			// Bring the port out of reset
			retval = WritePLD(11, 4);
			if (retval < 0)
				return retval;

			// Load the external FPGA from the PLD
			retval = WritePLD(11, 1);
			if (retval < 0)
				return retval;
			retval = WritePLD(11, 2);
			if (retval < 0)
				return retval;
			retval = WritePLD(11, 0);
			if (retval < 0)
				return retval;

			if (SOFBoot)
			{
				retval = SOF(0, SOFFN);
				if(retval < 0)
					return retval;
			}

			retval = EnableFPGAComm(!firmwareUpdate);
			if(retval < 0)
				return retval;

			// In firmware-update mode FPGA comm stays disabled, so the version and magic checks
			// are skipped.
			if (firmwareUpdate)
				return 0;

			// check the version and magic number of the external FPGA
			int FPGAInx = 0;

			// save the version in case we need it for later compatibility work
			float version = 0;
			retval = GetFPGAVersion(FPGAInx, ref version);
			if (retval < 0)
				return retval;

			retval = CheckFPGAMagicNumber(FPGAInx);
			if (retval < 0)
				return retval;
			return 0;
		}

		public int Reset(int FPGAInx)
		{
			int retval;

			// Reset the FPGA in the Data Path
			retval = OrReg(4, 0x00000001);
			if (retval < 0)
				return retval;
			retval = AndNotReg(4, 0x00000001);

			return retval;
		}

		public int Reset(int[] FPGAs)
		{
			int retval;

			foreach (int FPGA in FPGAs)
			{
				// Reset the FPGA in the Data Path
				retval = OrReg(4, 0x00000001);
				if (retval < 0)
					return retval;
			}

			foreach (int FPGA in FPGAs)
			{
				retval = AndNotReg(4, 0x00000001);
				if (retval < 0)
					return retval;
			}
			return 0;
		}

		public int CaptReset(int streamRegInx)
		{
			int retval = ToggleReg(streamRegInx, 1);

			Thread.Sleep(1);

			return retval;
		}

		public int ArmStreamCapt(int streamRegInx, bool resetFirst, int captEnSelInx, int captPrefillInx)
		{
			return ArmStreamCapt(streamRegInx, resetFirst, captEnSelInx, captPrefillInx, true);
		}

		public int ArmStreamCapt(int streamRegInx, bool resetFirst, int captEnSelInx, int captPrefillInx, bool assertTP)
		{
			int retval;
			int val = 0;

			// Saves the test-point selection in a field so that EndStreamCapt can restore it; a
			// second arm before End overwrites the saved value.
			retval = GetShadowReg(RegEnum.REG_TEST_POINT_SEL, ref m_saveTPSel);
			if (retval < 0)
				return retval;

			// Select the TP for the Trigger
			if (assertTP)
			{
				if ((retval = SetReg(RegEnum.REG_TEST_POINT_SEL, 0x7e)) < 0)
					return retval;
				val = 0x80;
			}

			// nuke the stream
			retval = AndNotReg(RegEnum.REG_STREAM_ACTL, 0x001);

			// Same layout as the read control word, but the base is 0x7c, and 0x80 is added only
			// when the test point is asserted.
			int val2 = 0x7c | val;
			val2 |= (captEnSelInx&0xf) << 8;
			val2 |= (captPrefillInx&3) << 12;
			if ((retval = SetReg(streamRegInx, val2)) < 0)
				return retval;

			if (resetFirst)
			{
				if ((retval = CaptReset(streamRegInx)) < 0)
					return retval;
			}
			// Clearing and then setting bit 0 of the stream ACTL register restarts the stream
			// after it has been configured.
			retval = OrReg(RegEnum.REG_STREAM_ACTL, 0x001);

			return 0;
		}

		public int EndStreamCapt(int streamRegInx, int captEnSelInx)
		{
			SetReg(streamRegInx, 0);
			SetReg(RegEnum.REG_TEST_POINT_SEL, (uint)m_saveTPSel);
			// Clear the arm bit.
			AndNotReg(RegEnum.REG_STREAM_ACTL, 0x001);
			return 0;
		}

		public int ReadStreamCapt(int streamRegInx, bool resetFirst, int captEnSelInx, int captPrefillInx,
			ref ulong[] captData, ref int recCnt)
		{
			return ReadStreamCapt(streamRegInx, resetFirst, true, captEnSelInx, captPrefillInx, ref captData, ref recCnt);
		}

		public int ReadStreamCapt(int streamRegInx, bool resetFirst, ref ulong[] captData)
		{
			int retval, savedTPSelVal = 0;
			uint val = 0;
			int captRecordCnt = 0;

			retval = GetShadowReg(RegEnum.REG_TEST_POINT_SEL, ref savedTPSelVal);
			if (retval < 0)
				return retval;

			// Select the TP for the capture enable.
			if ((retval = SetReg(RegEnum.REG_TEST_POINT_SEL, 0x7e)) < 0)
				return retval;

			try
			{
				if ((retval = SetReg(streamRegInx, 0xfc)) < 0)
					return retval;

				if (resetFirst)
				{
					if ((retval = CaptReset(streamRegInx)) < 0)
						return retval;
				}

				if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_STATUS, ref val)) < 0)
					return retval;
				if ((val&0x10000) != 0)
					captRecordCnt = 256;
				else
					captRecordCnt = (int)(val & 0x3ff);

				for (int i = 0; i < m_captData.Length; i++)
					m_captData[i] = 0;

				// Switch to read buffer
				if ((retval = SetReg(streamRegInx, 0x40)) < 0)
					return retval;

				captData = m_captData;
				int b = 1;
				for (int i = 0; i < captRecordCnt; i++)
				{
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD0, ref val)) < 0)
						return retval;
					captData[b] = val;
					if((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD1, ref val)) < 0)
						return retval;
					captData[b++] |= (ulong)val << 32;

					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD2, ref val)) < 0)
						return retval;
					captData[b] = val;
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD3, ref val)) < 0)
						return retval;
					captData[b++] |= (ulong)val << 32;

					// Toggle the read/write pointers in order to increment them
					retval = ToggleReg(streamRegInx, 2);
				}
			}
			finally 
			{
				SetReg(streamRegInx, 0);
				SetReg(RegEnum.REG_TEST_POINT_SEL, (uint)savedTPSelVal);
			}

			return 0;
		}

		public int ReadStreamCapt(int streamRegInx, bool resetFirst, bool arm, 
			int captEnSelInx, int captPrefillInx, ref ulong[] captData, ref int recCnt)
		{
			uint val = 0;
			int retval = 0;
			// With one word group per record, each record fills four 64-bit entries starting at
			// index 1, so 256 records reach index 1024, inside the 1400-entry buffer.
			int recWordCnt = 1;

			try
			{
				if (arm)
				{
					retval = ArmStreamCapt(streamRegInx, resetFirst, captEnSelInx, captPrefillInx);
				}

				// Wait for some records to be captured.  These records are in the 
				// pre-fill portion of the capture memory for cycle capture.
				for (int i = 0; i < 10; i++)
				{
					Thread.Sleep(100);
					if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_STATUS, ref val)) < 0)
						return retval;
					if ((val & 0x10000) != 0)
						recCnt = 256;
					else
						recCnt = (int)(val & 0x3ff);
					if ((captPrefillInx == 0 && recCnt > 2) || (captPrefillInx > 0 && recCnt > 128))
						break;
				}

				for (int i = 0; i < m_captData.Length; i++)
					m_captData[i] = 0;

				// Switch to read buffer
				if ((retval = SetReg(streamRegInx, 0x40)) < 0)
					return retval;

				captData = m_captData;
				int b = 1;
				for (int i = 0; i < recCnt; i++)
				{
					for (int j = 0; j < recWordCnt; j++)
					{
						// Switch to read read buffer
						if ((retval = SetReg(streamRegInx, 0x40 + (j << 2))) < 0)
							return retval;
						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD0, ref val)) < 0)
							return retval;
						captData[b] = val;
						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD1, ref val)) < 0)
							return retval;
						captData[b++] |= (ulong)val << 32;

						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD2, ref val)) < 0)
							return retval;
						captData[b] = val;
						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD3, ref val)) < 0)
							return retval;
						captData[b++] |= (ulong)val << 32;

						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD4, ref val)) < 0)
							return retval;
						captData[b] = val;
						if ((retval = ReadFPGAWord(RegEnum.REG_STREAM_CAPT_RD_WORD5, ref val)) < 0)
							return retval;
						captData[b++] |= (ulong)val << 32;

						if ((retval = ReadFPGAWord(146, ref val)) < 0)
							return retval;
						captData[b] = val;
						if ((retval = ReadFPGAWord(147, ref val)) < 0)
							return retval;
						captData[b++] |= (ulong)val << 32;
					}

					// Toggle the read/write pointers in order to increment them
					retval = ToggleReg(streamRegInx, 2);
				}
			}
			finally
			{
				// Always disarms the capture and restores the test-point selection, including on
				// early returns.
				EndStreamCapt(streamRegInx, captEnSelInx);
			}
			return 0;
		}

		// This function is used before registers are read/written and DDR interactions.
		public int QuietFPGA(int FPGAInx, bool enableHostAccess)
		{
			// Enable clk_gen
			OrReg(RegEnum.REG_CLK_SELECT, 0x00000001);
			// Disable clock switches
			AndNotReg(RegEnum.REG_CLK_SELECT, 0x00000002);
			AndNotReg(RegEnum.REG_CLK_SELECT, 0x00000001);

			// Place the competitive blocks in reset
			SetReg(RegEnum.REG_DATAPATH_RESET, 0x00000001);
			AndNotReg(RegEnum.REG_DATAPATH_RESET, 0x00000001);

			// Place the FPGA in low power mode.
			SetOrClearRegField(31, 0x00000001, enableHostAccess);

			// Idle the DDR
			int val = 0;
			// Holds the DDR idle request bit while polling up to 50 times for status 0x5f, then
			// drops the request.
			OrReg(31, 0x00000040);
			// Need to check here to make sure that the DDR comes back to idle.  
			// If it does not we need to hard reset and restart.
			for (int i = 0; i < 50; i++)
			{
				GetReg(RegEnum.REG_MEMB_STATUS, ref val);
				if (val == 0x5f)
					break;
				Util.Sleep(1);
			}
			AndNotReg(31, 0x00000040);

			// Check the calibration
			GetReg(RegEnum.REG_MEMB_STATUS, ref val);
			if ((val & 0x01) == 0)
			{
				int i = 0;
				for (i = 0; i < 4; i++)
				{
					GetReg(RegEnum.REG_MEMB_STATUS, ref val);
					if ((val&1) == 1)
						break;
					Util.Sleep(20);
				}
				// If the DDR is still not calibrated pulse the hard reset 
				// and wait for the controller to come ready
				if (i == 4)
				{
					ToggleReg(31, 0x00000004);
					Util.Sleep(50);
				
					GetReg(RegEnum.REG_MEMB_STATUS, ref val);
				}
			}
			// Returns the raw MEMB status rather than an error code.
			return val;
		}

		public int ReadDDR(int FPGAInx, long DDRAddr, long DDRCnt, byte[] data, long dataOff, ref bool abort)
		{
			if (DDRCnt == 0)
                return 0;

            // We're required to have 32-bit alignment on the DDR with 256 bit multiples on the total count.
			if ((DDRAddr&0x1f) != 0 || (DDRCnt & 0x1f) != 0)
				return -108;

			// Idle the external FPGA
			QuietFPGA(FPGAInx, true);

            try
            {
            int retval;
            int cnt;
            long DDRAddr1 = DDRAddr;
            for (long n = DDRCnt; n > 0; n -= cnt)
            {
                // Transfers in chunks of at most 0x7F00000 bytes; the data offset advances by the
                // total already done, DDRCnt - n.
                cnt = (int)Math.Min(0x7F00000L, n);

                SetReg(RegEnum.REG_MEMC_AXI_RD_ADDR, (uint)DDRAddr1);
                SetReg(RegEnum.REG_MEMC_AXI_RD_COUNT, (uint)cnt);
                // Start DDR read DMA
                int regVal=0;
                retval = GetReg(35, ref regVal);
                OrReg(35, 0x04);
                retval = ReadFPGA(0x19000000, cnt, 0, data, (UInt32)(dataOff + DDRCnt - n));
                AndNotReg(35, 0x04);
                if (retval < 0)
                    return retval;

                if (abort)
                    return -114;

                DDRAddr1 += cnt;
            }

			int status = 0;

            // This signifies to the FPGA that it's safe to write to the external FPGA
            OrReg(35, 0x08);

			// Make sure the read completed sucessfully.
			retval = GetReg(RegEnum.REG_MEMC_AXI_STATUS, ref status);
            retval = AndNotReg(35, 0x08);

			// Success requires status bits 1..3 to equal 0x06; any other value, or a failed
			// register access, returns -1.
			if (retval < 0 || (status&0x0e) != 0x06)
			{
				int ddrStatus = 0;
				int val = 0;
				retval = GetReg(RegEnum.REG_MEMB_STATUS, ref ddrStatus);
				retval = GetReg(RegEnum.REG_ADC_REG_TEST, ref val);
                return -1;
            }

			return 0;
            }
            finally
            {
                QuietFPGA(FPGAInx, false);
            }
		}

        public void WriteIntToByteArray(int val, byte[] byteArray, int offset)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            for (int i = 0; i < 4; i++)
                byteArray[offset + i] = bytes[i];
        }

        public int WriteDDR(int FPGAInx, int DDRAddr, int DDRCnt, byte[] data, ref bool abort)
        {
            int retval, cnt;
            int status = 0;
            uint uval = 0;

            if (DDRCnt == 0)
                return 0;

            // We're required to have 32-bit alignment on the DDR with 256 bit multiples on the total count.
            if ((DDRAddr & 0x003f) != 0 || (DDRCnt & 0x003f) != 0)
                return -108;

            QuietFPGA(FPGAInx, true);

            try
            {

                for (int n = DDRCnt; n > 0; n -= cnt)
                {

                    // Chunks are at most 0x1F00000 bytes, each preceded by an 8-byte address and
                    // count header.
                    cnt = Math.Min(0x1F00000, n);
                    // Setup for the new address and count.
                    byte[] regVal = new byte[8];
                    WriteIntToByteArray(DDRAddr, regVal, 0);
                    WriteIntToByteArray(cnt, regVal, 4);

                    // Writing to the extend address will trigger the write control register
                    retval = WriteFPGA(0x18000000, 8, 0, regVal, 0);
                    if (retval < 0)
                        return retval;

                    retval = WriteFPGA(0x18000000, cnt, 0, data, DDRCnt - n);
                    if (retval < 0)
                        return retval;

                    retval = GetReg(RegEnum.REG_MEMC_AXI_STREAM_STATUS, ref uval);
                    if (retval < 0)
                        return retval;

                    // Make sure the write completed sucessfully.
                    retval = GetReg(RegEnum.REG_MEMC_AXI_WRITE_STATUS, ref status);
                    if (retval < 0)
                        return retval;

                    bool ddr_err;
                    bool ddr_busy;
                    int ddr_last;

                    ddr_err = ((status & 0x80) != 0);
                    ddr_busy = ((status & 0x40) != 0);
                    ddr_last = status & 0x07;

                    if (ddr_err)
                        return -111;

                    // The write is expected to still show busy with a zero last-field; anything
                    // else returns -112.
                    if (!ddr_busy || ddr_last != 0)
                        return -112;

                    if (abort)
                        return -114;

                    DDRAddr += cnt;
                }
            }
            finally
            {
                QuietFPGA(FPGAInx, false);
            }
            return 0;
        }

        public int TestDDRBW(int FPGAInx, int DDRAddr, int DDRCnt,
            int loopCnt, ref double avgReadRate, ref double avgWriteRate)
        {
            byte[] wrData = new byte[DDRCnt];
            byte[] rdData = new byte[DDRCnt];
            int retval;

            long ticks;
            long tickPerfWrite = 0, tickPerfRead = 0;

            bool abort = false;

            for (int j = 0; j < loopCnt; j++)
            {
                for (int i = 0; i < DDRCnt / 4; i++)
                {
                    // Each 32-bit word holds its index plus the loop number, so the pattern
                    // changes on every pass.
                    WriteIntToByteArray(i + j, wrData, 4 * i);
                    WriteIntToByteArray(0, rdData, 4 * i);
                }
                ticks = Environment.TickCount;
                if ((retval = WriteDDR(FPGAInx, DDRAddr, DDRCnt, wrData, ref abort)) < 0)
                    return retval;
                tickPerfWrite += Environment.TickCount - ticks;
                ticks = Environment.TickCount;
                if ((retval = ReadDDR(FPGAInx, DDRAddr, DDRCnt, rdData, 0, ref abort)) < 0)
                    return retval;
                tickPerfRead += Environment.TickCount - ticks;


                for (int i = 0; i < DDRCnt; i++)
                {
                    if (wrData[i] != rdData[i])
                        return -113;
                }
            }
            // Rates are in bytes per second from millisecond ticks; a zero elapsed time gives
            // infinity.
            avgReadRate = DDRCnt * 1000.0 / ((double)tickPerfRead / (double)loopCnt);
            avgWriteRate = DDRCnt * 1000.0 / ((double)tickPerfWrite / (double)loopCnt);
            return 0;
        }

        public int PrintTestDDRBW(int FPGAInx)
        {
            int retval;
            double avgReadRate = 0, avgWriteRate = 0;

            // Runs a 1 MiB block 10 times, then a 128 MiB block once.
            retval = TestDDRBW(FPGAInx, 0, 0x100000, 10, ref avgReadRate, ref avgWriteRate);
            if (retval < 0)
            {
                Console.WriteLine("TestDDR returned error 0x{0,8:x}", retval);
                return retval;
            }
            Console.WriteLine("For 1 MB blocks:");
            Console.WriteLine("Avg read time = {0} MB/s", (avgReadRate / 1e6).ToString("F1"));
            Console.WriteLine("Avg write time = {0} MB/s", (avgWriteRate / 1e6).ToString("F1"));

            retval = TestDDRBW(FPGAInx, 0, 0x8000000, 1, ref avgReadRate, ref avgWriteRate);
            if (retval < 0)
            {
                Console.WriteLine("TestDDR returned error 0x{0,8:x}", retval);
                return retval;
            }
            Console.WriteLine("\nFor 128 MB blocks:");
            Console.WriteLine("Avg read time = {0} MB/s", (avgReadRate / 1e6).ToString("F1"));
            Console.WriteLine("Avg write time = {0} MB/s", (avgWriteRate / 1e6).ToString("F1"));

            return 0;
        }

        public int RunDDRTest(int FPGAInx, int DDRAddr, int DDRCnt, int testPat, UInt32[] counts, 
            UInt32[] masks, bool[] testsPassed)
        {
    int retval; 
	retval = StartDDRTestWriteAll(FPGAInx, DDRAddr, DDRCnt, testPat); 
	if (retval < 0)
		return retval;
	retval = WaitForDDRTestWriteAll(FPGAInx);
	if (retval < 0)
		return retval;
	retval = StartDDRTestReadAll(FPGAInx, DDRAddr, DDRCnt, testPat);
	if (retval < 0)
		return retval;

    retval = WaitForDDRTestReadAll(FPGAInx, counts, masks, testsPassed);
	if (retval < 0)
		return retval;

	return 0;

}

public int StartDDRTestWriteAll(int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
{
    int retval;
    // -1 means both FPGAs 0 and 1; any other value means just that one.
    int FPGA0 = FPGAInx == -1 ? 0 : FPGAInx;
    int FPGA1 = FPGAInx == -1 ? 1 : FPGAInx;
        for (int n = FPGA0; n <= FPGA1; n++)
        {
            retval = StartDDRTestWrite(n, DDRAddr, DDRCnt, testPat);
            if (retval < 0)
                return retval;
        }
	return 0;

}

public int WaitForDDRTestWriteAll(int FPGAInx)
{

    int retval;
    int FPGA0 = FPGAInx == -1 ? 0 : FPGAInx;
    int FPGA1 = FPGAInx == -1 ? 1 : FPGAInx;
    for (int n = FPGA0; n <= FPGA1; n++)
    {
        retval = WaitForDDRTestWrite(n);
        if (retval < 0)
            return retval;
    }
	return 0;

}

public int StartDDRTestReadAll(int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
{
    int retval;
    int FPGA0 = FPGAInx == -1 ? 0 : FPGAInx;
    int FPGA1 = FPGAInx == -1 ? 1 : FPGAInx;
    for (int n = FPGA0; n <= FPGA1; n++)
    {
        retval = StartDDRTestRead(n, DDRAddr, DDRCnt, testPat);
        if (retval < 0)
            return retval;
    }
	return 0;

}

public int WaitForDDRTestReadAll(int FPGAInx, UInt32[] counts, UInt32[] masks, bool[] testsPassed)
{
    int retval;

    // The output arrays are indexed by FPGA number, so they need at least two entries.
    if (counts.Length < 2)
        return -1;
    if (masks.Length < 2)
        return -1;
    if (testsPassed.Length < 2)
        return -1;
    int FPGA0 = FPGAInx == -1 ? 0 : FPGAInx;
    int FPGA1 = FPGAInx == -1 ? 1 : FPGAInx;
    for (int n = FPGA0; n <= FPGA1; n++)
    {
        testsPassed[n] = false;
        retval = WaitForDDRTestRead(n, ref counts[n], ref masks[n], ref testsPassed[n]);
        if (retval < 0)
            return retval;
    }
    return 0;

}

// In some board configurations, calling this function will put the FPGA and DDR
// controller into reset.
public int DDRHardReset()
{
    int retval;
    retval = ToggleReg(0x1f, 4);
    Util.Sleep(50);
    return retval;
}

private int StartDDRTestWrite(int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
{

    if (DDRCnt == 0)
        return 0;

// We're required to have 32-bit alignment on the DDR with 256 bit multiples on the total count.
	if ((DDRAddr&0x003f) != 0 || (DDRCnt & 0x003f) != 0)
		return -108;

    // Assume that the DDR controller has already been reset and is calibrated.

    DDRHardReset();

    // For now, hard code to increment.
    if (SetReg(RegEnum.REG_DDR_TEST_DATA_PAT, testPat) < 0)
        return -1;

    // Idle the external FPGA
    QuietFPGA(FPGAInx, true);

    byte[] regVal = new byte[8];
    WriteIntToByteArray(DDRAddr, regVal, 0);
    WriteIntToByteArray(DDRCnt, regVal, 4);
    // Writing to the extend address will trigger the write control register
    if (WriteFPGA(0x18000000, 8, 0, regVal, 0) < 0)
        return -1;

    // Start DDR algorithmic pattern write
    if (OrReg(RegEnum.REG_FMC_PERIPH_IRQ, 0x02) < 0)
        return -1;
    return 0;
}

private int WaitForDDRTestWrite(int FPGAInx)
{
    int i = 0;
    int val = 0;

    // Wait for the test to complete
    for (i = 0; i < 1000; i++)
    {
        if (GetReg(RegEnum.REG_MEMC_AXI_WRITE_STATUS, ref val) < 0)
            return -1;
        if ((val & 0x100) != 0)
            break;
        Util.SleepDoEvents(10);
    }
    // Back to normal FPGA operation
    QuietFPGA(FPGAInx, false);

    // Reaching 1000 means about 10 s passed without the completion bit (0x100).
    if (i == 1000)
        return -1;
    return 0;
}

private int StartDDRTestRead(int FPGAInx, int DDRAddr, int DDRCnt, int testPat)
{
    if (DDRCnt == 0)
        return 0;

// We're required to have 32-bit alignment on the DDR with 256 bit multiples on the total count.
	if ((DDRAddr&0x003f) != 0 || (DDRCnt & 0x003f) != 0)
		return -108;

    // For now, hard code to increment.
    SetReg(RegEnum.REG_DDR_TEST_RD_DATA_PAT, testPat);

    // Idle the external FPGA
    QuietFPGA(FPGAInx, true);

    SetReg(RegEnum.REG_MEMC_AXI_RD_ADDR, DDRAddr);
    SetReg(RegEnum.REG_MEMC_AXI_RD_COUNT, DDRCnt);

    // Start DDR algorithmic pattern read
    OrReg(35, 0x02);

    OrReg(35, 0x04);
    return 0;
}

        private int WaitForDDRTestRead(int FPGAInx, ref UInt32 count, ref UInt32 mask, ref bool testPassed)
        {
            int retval; 
            int val = 0;

            int status = 0;
            uint ecount = 0, emask = 0;

            try
            {

                if (OrReg(35, 0x08) < 0)
                    return -1;

                // Wait for the test to complete
                int i;
                for (i = 0; i < 1000; i++)
                {
                    GetReg(RegEnum.REG_MEMC_AXI_READ_STATUS, ref val);
                    // Either bit 0 or bit 1 ends the wait, the same way for a pass or a fail.
                    if ((val & 0x02) != 0 || (val & 0x01) != 0)
                        break;
                    Util.SleepDoEvents(10);
                }
                // Back to normal FPGA operation
                if (i == 1000)
                    return -1;

                // This was put in an attempt to remedy some false positives.  One read
                // test session returned pass.  Once the count was relaxed, it would return fail.
                // Logically it should return on first compare failure, but after firing off
                // many read tests to memory not written the first error is very close to
                // the correct error count.  So far this seems to do the trick.
                System.Threading.Thread.Sleep(1);

                // Read the status and counts
                retval = GetReg(RegEnum.REG_MEMC_AXI_READ_STATUS, ref status);
                if (retval < 0)
                    return -1;

                retval = GetReg(RegEnum.REG_DDR_TEST_ERR_COUNT, ref ecount);
                if (retval < 0)
                    return -1;
                count = ecount;

                retval = GetReg(RegEnum.REG_DDR_TEST_ERR_MASK, ref emask);
                if (retval < 0)
                    return -1;
                mask = emask;

                Int32 temp = 0;
                retval = GetReg(RegEnum.REG_DDR_TEST_CMP_WORD, ref temp);
                if (retval < 0)
                    return -1;
                testPassed = (status & 1) == 0;
                // On failure the count is reduced by 3 and then multiplied by 4; e.g. a raw count
                // of 7 becomes 16. If the raw count is below 3, the unsigned subtraction wraps
                // around.
                if (!testPassed)
                    count -= 3;
                // The first count is usually wrong because the byte and bit clock lanes are not in sync.
                // This actually causes an error count of 8 on every 256 bit word.  Assume that the entire
                // first word was wrong and back it out.  Note: when the clocks are aligned because the IP
                // calibration actually worked, the count is always 0.
                count = count * 4;

            }
            finally
            {
                QuietFPGA(FPGAInx, false);
            }

            return 0;
        }

        public int GetClkFreqs(out double[] freqs, out UInt32[] cnts)
        {
            int retval;
            int n = 16;
            cnts = new UInt32[n];
            freqs = new double[n];
            try
            {
                bool ref_self = false;
                int max_wait_time = 5;

                for (int i = 0; i < 1; i++)
                {
                    // set FPGA reference for self or external 10 MHz (depends on ANT board config)
                    retval = SetReg(RegEnum.REG_CLK_FREQ_MEAS, ref_self ? 4 : 0);
                    if (retval < 0)
                        return retval;

                    // reset all counters (0 to 15) for accumulated undercount - see clkrfgen4fmc0.vhd in FPGA code
                    retval = ToggleReg(RegEnum.REG_CLK_FREQ_MEAS, 2);
                    if (retval < 0)
                        return retval;

                    // 125 MHz Ref Clk divided down by 32 * 125 = 3906250
                    // FPGA local reference is used when DUT clk inputs are below 20 Mhz
                    // The DUT clk inputs are divided down by 2 or 32 depending on onboard HW config
                    // 125 MHz Ref Clk counters are cleared by rd_tick_enable signal 
                    // 125 MHz Ref Clk counters hold the are running while rd_gate = 1 
                    // 125 MHz Ref Clk counters are loaded when rd_tick_enable = 1
                    // DUT Clk counters are cleared at the start of a measurement rd_tick_enable = 0
                    // DUT Clk counters are loaded at the end of a measurement when rd_tick_enable = 1
                    // For <= 9 Mhz measurement will take 1/ref_clk_input_freq to complete
                    // FPGA local ref = 10.00000 / 125 = 1 /3906250 : if FPGA clk_in = 20 Mhz Measurement Clk = 10 Mhz  250 Mhz / 32  
                    retval = OrReg(RegEnum.REG_CLK_FREQ_MEAS, 1);
                    if (retval < 0)
                        return retval;

                    System.Threading.Thread.Sleep(max_wait_time);

                    retval = AndNotReg(RegEnum.REG_CLK_FREQ_MEAS, 1);
                    if (retval < 0)
                        return retval;

                    // select counter bank 0
                    retval = SetReg(RegEnum.REG_CLK_FREQ_MEAS, 8);

                    for (int j = 0; j < n; j++)
                    {
                        // select counter
                        retval = SetRegField(RegEnum.REG_CLK_FREQ_MEAS, (UInt32)j, 5, 4);

                        retval = GetReg(140, ref cnts[j]);

                        if (retval < 0)
                            return retval;

                    }
                    for (int j = 0; j < n; j++)
                    {
                        // Scales each count against counter 15 as the reference; adding 1 avoids
                        // dividing by zero, and the second line truncates to units of 10 kHz shown
                        // in MHz (e.g. 12,345,678 Hz becomes 12.34).
                        freqs[j] = 40e6 * (double)cnts[j] / (1 + cnts[n - 1]);
                        freqs[j] = ((int)(freqs[j] * .0001)) / 100.0;
                    }
                }
            }
            finally
            {
                // select counter bank 0
                int val = 0;
                GetReg(RegEnum.REG_CLK_FREQ_MEAS, ref val);
                SetReg(RegEnum.REG_CLK_FREQ_MEAS, 0);
            }
            return 0;
        }
    }
}
