/*
 * Drives a device over USB by framing 8-byte command headers for the Write and Read calls
 * inherited from USBIO: byte 0 combines a destination, a read/write flag and an increment mode,
 * bytes 1-3 carry a 24-bit little-endian length and bytes 4-7 a register index or address. Small
 * PLD commands are built in the shared m_USBMsg buffer, and reset/send flags let callers chain
 * several into one USB transfer. FPGA transfers are split into chunks the 24-bit length can
 * describe, while a shadow copy of the first 256 FPGA registers serves the read-modify-write
 * helpers and a separate write queue. On top of the PLD flash registers sit routines that erase,
 * program and verify a flash chip and report progress through a locked ProgState, plus an SOF
 * routine that streams a padded 6 MB image to the PLD.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using CyUSB;

namespace BelriTia
{
    /// <summary>
    /// Status codes follow one convention: negative values are errors, either passed up from
    /// Write/Read or chosen here (-1, -103, -104, -108, -109, -114, -115, -122, -202), and most
    /// methods return at the first negative status.
    /// </summary>
    public class USBComm : USBIO
    {
	    /// <summary>
	    /// Destination codes for the low bits of header byte 0; USB_MSG_DEST_PLD is 0, so a message
	    /// built without an explicit destination goes to the PLD.
	    /// </summary>
	    public const int USB_MSG_DEST_PLD        = 0;
	    public const int USB_MSG_DEST_FPGA	     = 1;
	    public const int USB_MSG_DEST_TRANSPORT_FPGA = 2;

	    /// <summary>
	    /// Operation flag OR'd into header byte 0; because USB_MSG_READ is 0, a read is simply the
	    /// absence of the write bit 4.
	    /// </summary>
	    public const int USB_MSG_READ		 = 0;
	    public const int USB_MSG_WRITE		 = 4;

        /// <summary>
        /// 16 MB, one more than the largest value the 24-bit length field can hold; ReadFPGABlock
        /// rejects counts at or above it and both chunking loops stay below it.
        /// </summary>
        public const int USB_MAX_RW_SIZE	     = 16777216;

	    public const int USB_MSG_HDR_SIZE	     = 8;

	    /// <summary>
	    /// Increment modes OR'd into header byte 0. INCR_4's value 0x20 is also used by the flash
	    /// code as a per-block erase command byte and as the older flash type's 32-byte segment
	    /// size.
	    /// </summary>
	    public const int NO_INCR		= 0x00;
	    public const int INCR_1			= 0x10;
	    public const int INCR_4			= 0x20;

	    /// <summary>
	    /// Register indices inside the PLD, sent in header byte 4 of PLD messages.
	    /// </summary>
	    public const int PLD_FRDATA_INX		= 0;
	    public const int PLD_FWDATA_INX		= 1;
	    public const int PLD_FCTL_INX		= 2;
	    public const int PLD_VERSION_INX    = 3;
	    public const int PLD_FADDR_INX		= 4;
	    public const int PLD_MAGIC_INX		= 7;
	    public const int PLD_GLOBAL_CTL_INX	= 8;
	    public const int PLD_FCONFIG_INX	= 9;
	    public const int PLD_DBG_COUNT		= 10;
	    public const int PLD_TP_SEL_INX		= 11;
	    public const int PLD_USB_READ_MSG_CNT_INX = 12;
	    public const int PLD_ERROR_STATUS_INX = 13;

	    public const int PLD_TP_SEL_BOOT    = 0;
	    public const int PLD_TP_SEL_FPGAIF  = 1;
	    public const int PLD_TP_SEL_USB     = 2;
	    public const int PLD_TP_SEL_REGFILE = 3;
	    public const int PLD_TP_SEL_GUTS    = 4;

	    /// <summary>
	    /// Bits of PLD_FCTL_INX; WritePLDFlashByte pulses the value 1 and then writes 2.
	    /// </summary>
	    public const int FCTL_FW		= 0x1;
	    public const int FCTL_FOE		= 0x2;

	    /// <summary>
	    /// Bits of PLD_GLOBAL_CTL_INX, set by SOF before the boot image is streamed.
	    /// </summary>
	    public const int GCTL_ENABLE_FPGA	     = 0x1;
	    public const int GCTL_BOOT_FPGA	     = 0x2;
	    public const int GCTL_BOOT_TYPE_SOF	     = 0x4;
	    public const int GCTL_IS_USB2	     = 0x10;

	    /// <summary>
	    /// Task codes stored in ProgState.task by the verify, erase and program routines.
	    /// </summary>
	    public const int TASK_FLASH_READ_STATUS	= 1;
	    public const int TASK_FLASH_VERIFY	        = 2;
	    public const int TASK_FLASH_ENCODE	        = 3;
	    public const int TASK_FLASH_PROGRAM	        = 4;
	    public const int TASK_FLASH_ERASE	        = 5;
 
        /// <summary>
        /// Number of FPGA registers tracked in m_ShadowReg; every register helper returns -108 for
        /// an index at or above it. ProgramPLDFlash also uses its value, 256, as the new flash
        /// type's segment size.
        /// </summary>
        const int FPGA_REG_CNT			= 256;
        /// <summary>
        /// Milliseconds passed to Write/Read; SOF uses the longer SOF_TIMEOUT for its 6 MB
        /// transfer.
        /// </summary>
        const int DEF_TIMEOUT			= 5000;
	    const int SOF_TIMEOUT			= 10000;
	    /// <summary>
	    /// Status bit the older flash type reports when an operation has finished, tested by
	    /// OpComplete.
	    /// </summary>
	    const int COMPLETION_MASK		= 0x80;
	    /// <summary>
	    /// Bytes read per VerifyPLDFlash pass, the amount ErasePLDFlash checks for 0xFF afterwards,
	    /// and FX3BufferSize on non-USB2 links.
	    /// </summary>
	    const int VERIFY_SEG_SIZE		= (4 * 1024);
	    /// <summary>
	    /// Erase granularity; ErasePLDFlash rounds its range out to multiples of it.
	    /// </summary>
	    const int FLASH_BLOCK_SIZE	    = (128 * 1024);
	    const int FLASH_SIZE		    = (4 * 1024 * 1024);

	    /// <summary>
	    /// Shared buffer for PLD command messages, with m_USBMsgInx as the fill position. Calls
	    /// with reset true restart at 0 and calls with reset false append, so a batch must begin
	    /// with a reset and no other message builder may run before it is sent.
	    /// </summary>
	    byte[] m_USBMsg;
	    int m_USBMsgInx;
	    /// <summary>
	    /// Staging buffer for FPGA chunks: ReadFPGA reads blocks into it that cannot go straight to
	    /// the caller's buffer, and WriteFPGA puts each chunk's header and data in it so both go
	    /// out in one Write.
	    /// </summary>
	    byte[] m_segBuf = new byte[USB_MAX_RW_SIZE];
	    /// <summary>
	    /// Last value written by this instance to each FPGA register 0-255, set by WriteFPGAWord
	    /// and SetQReg. The Or, AndNot and Field setters compute new values from it instead of
	    /// reading hardware, so it matches the device only while every write goes through this
	    /// class.
	    /// </summary>
	    long[] m_ShadowReg;

	    /// <summary>
	    /// Batched FPGA register writes: the first 8 bytes are reserved for an outer header filled
	    /// by SendWriteQ, followed by 12-byte entries appended by SetQReg.
	    /// </summary>
	    byte[] m_writeQ;
	    int m_writeQInx;
	    /// <summary>
	    /// Command byte that puts the flash back into read-array mode; SetNewFlash sets it to 0xF0
	    /// or 0xFF.
	    /// </summary>
	    public  byte m_readArrayCode = 0xff;
	    /// <summary>
	    /// Up to 100 intervals in DateTime ticks, recorded by DebugTime.
	    /// </summary>
	    long[] ticks = new long[100];
	    int ticksInx;
	    DateTime dtStart = DateTime.Now;
	    /// <summary>
	    /// Selects which of two flash command sets the flash routines issue; SetNewFlash keeps
	    /// m_readArrayCode consistent with it.
	    /// </summary>
	    public bool m_newFlash;

        public USBComm ()
        {
            m_USBMsg = new byte[64 * 1024 + 256];
            m_ShadowReg = new long[FPGA_REG_CNT];
        }
    
        /// <summary>
        /// Overloads without reset start a fresh message, so each call is one 8-byte header write
        /// followed by one 4-byte read.
        /// </summary>
        public int ReadPLD (int regInx, ref int val)
	    {
		    return ReadPLD(regInx, 0, ref val, true);
	    }

	    public int ReadPLD (int regInx, int incrMode, ref int val)
	    {
		    return ReadPLD(regInx, incrMode, ref val, true);
	    }
    
	    // 
	    //	Reads from regInx + inc * NoOfBytes.
	    //	If NoOfBytes > 0 the regInx is incremented
	    //
	    public int ReadPLD (int regInx, int incrMode, ref int val, bool reset)
	    {
		    // Builds a request for 4 bytes from PLD register regInx, appended to m_USBMsg when
		    // reset is false, sends everything accumulated, then reads the reply as a
		    // little-endian Int32. The return is Read's status, and val is set from respBuf, which
		    // starts zeroed, even when that status is negative.
		    int Status = 0;
		    int noOfBytes = 4;
            byte[] respBuf = new byte[noOfBytes];

		    if (reset)
		    {
			    m_USBMsgInx = 0;
		    }
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_READ | incrMode);
		    m_USBMsg[m_USBMsgInx++] = (byte)(noOfBytes);
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)regInx;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;

		    Status = Write(m_USBMsg, m_USBMsgInx, DEF_TIMEOUT);
		    if (Status < 0)
		    {
			    return Status;
		    }
		    
            Status = Read(respBuf, noOfBytes, DEF_TIMEOUT);
            val = BitConverter.ToInt32(respBuf, 0);
		    
            return Status;
	    }

	    /// <summary>
	    /// Timing probe: 100 reads of 1,000,000 bytes (0x0F4240 spread over bytes 1-3) from
	    /// PLD_DBG_COUNT, reusing one header. Only a negative Write status ends it early; the last
	    /// Read status is returned, and the first and last words of each reply are combined into
	    /// bytesRead inside the method.
	    /// </summary>
	    public int TestReadPLDSpeed ()
	    {
		    int val = 0;
		    int val2 = 0;
		    int transfered = 0;
		    int reg = PLD_DBG_COUNT;
		    int len = 1000000;
		    byte[] respBuf = new byte[len];

		    m_USBMsgInx = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_READ);
		    m_USBMsg[m_USBMsgInx++] = (byte)(len & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((len >>  8) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((len >> 16) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)(reg);
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;

		    int bytesRead = 0;
		    for (int j = 0; j < 100; j++)
		    {
			    transfered = Write(m_USBMsg, m_USBMsgInx, DEF_TIMEOUT);
			    if (transfered < 0)
			    {
				    return transfered;
			    }
    		
			    transfered = Read(respBuf, len, DEF_TIMEOUT);
			    val = BitConverter.ToInt32(respBuf, 0);
			    val2 = BitConverter.ToInt32(respBuf, len - 4);
			    bytesRead += 4 * (val2 - val + 1);
		    }

		    return transfered;
	    }

	    public int ReadPLD (int regInx, ref byte val)
	    {
		    return ReadPLD(regInx, 0, ref val, true);
	    }

	    public int ReadPLD (int regInx, int incrMode, ref byte val)
	    {
		    return ReadPLD(regInx, incrMode, ref val, true);
	    }
    
	    // 
	    //	Reads from regInx + inc * NoOfBytes.
	    //	If NoOfBytes > 0 the regInx is incremented
	    //
	    public int ReadPLD (int regInx, int incrMode, ref byte val, bool reset)
	    {
		    // Same request as the int overload, but only respBuf[0], the least significant byte of
		    // the 4-byte reply, is kept; the flash routines read one flash byte per call this way.
		    int Status;
            byte[] respBuf = new byte[4];		
		    if (reset)
		    {
			    m_USBMsgInx = 0;
		    }
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_READ | incrMode);
		    m_USBMsg[m_USBMsgInx++] = 4;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)regInx;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;

		    Status = Write(m_USBMsg, m_USBMsgInx, DEF_TIMEOUT);
		    if (Status < 0)
		    {
			    return Status;
		    }
		    
            Status = Read(respBuf, 4, DEF_TIMEOUT);
		    val = respBuf[0];
		    
            return Status;
	    }

	    /// <summary>
	    /// Writes an 8-byte PLD write header with length SOFLen and address 0 into msg and returns
	    /// 0. It uses m_USBMsgInx as its cursor, leaving the shared index at 8, so any batch being
	    /// built in m_USBMsg is restarted.
	    /// </summary>
	    public int FillPLDHdrForSOFData (byte[] msg, int SOFLen)
	    {
		    int l = 0;

		    m_USBMsgInx = 0;
		    msg[m_USBMsgInx++] = (byte)(USB_MSG_WRITE);
		    msg[m_USBMsgInx++] = (byte)(SOFLen & 0xff);
		    msg[m_USBMsgInx++] = (byte)((SOFLen >>  8) & 0xff);
		    msg[m_USBMsgInx++] = (byte)((SOFLen >> 16) & 0xff);
		    msg[m_USBMsgInx++] = (byte)0;
		    msg[m_USBMsgInx++] = (byte)0;
		    msg[m_USBMsgInx++] = (byte)0;
		    msg[m_USBMsgInx++] = (byte)0;
		    
            return l;
	    }

	    /// <summary>
	    /// Convenience forms that start a new message and send it at once.
	    /// </summary>
	    public int WritePLD (int regInx, int val)
	    {
		    return WritePLD(regInx, 0, val, true, true);
	    }

	    public int WritePLD (int regInx, int incrMode, int val)
	    {
		    return WritePLD(regInx, incrMode, val, true, true);
	    }

	    /// <summary>
	    /// Appends a 12-byte message: header with length 4 and regInx in byte 4, then val
	    /// little-endian. With send false nothing is transmitted and 0 is returned; the next call
	    /// with send true writes all of m_USBMsg up to m_USBMsgInx. Example:
	    /// WritePLDFlashAddrAndByte(addr, b, true, true) builds six messages and sends 72 bytes in
	    /// one Write.
	    /// </summary>
	    public int WritePLD (int regInx, int incrMode, int val, bool reset, bool send)
	    {
		    int transfered = 0;

		    if (reset)
		    {
			    m_USBMsgInx = 0;
		    }
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_WRITE | incrMode);
		    m_USBMsg[m_USBMsgInx++] = (byte)(4);
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)regInx;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)val;
		    m_USBMsg[m_USBMsgInx++] = (byte)(val >>  8);
		    m_USBMsg[m_USBMsgInx++] = (byte)(val >> 16);
		    m_USBMsg[m_USBMsgInx++] = (byte)(val >> 24);

		    if (send)
		    {
			    transfered = Write(m_USBMsg, m_USBMsgInx, DEF_TIMEOUT);
		    }

		    return transfered;
	    }

	    // Pad the PLD USB message to the given length
	    public int WritePLDPadMsg (int length, bool reset, bool send)
	    {
		    int transfered = 0;
		    int i;

		    if (reset)
		    {
			    m_USBMsgInx = 0;
		    }
		    // length counts the whole filler message including its header, and the zero payload
		    // addressed to PLD_DBG_COUNT must be at least 4 bytes, so lengths under 12 return -1
		    // with nothing appended. Example: length 20 gives actLen 12 and appends 20 bytes.
		    int actLen = length - USB_MSG_HDR_SIZE;
		    if (actLen < 4)
		    {
			    return -1;
		    }
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_WRITE);
		    m_USBMsg[m_USBMsgInx++] = (byte)((actLen)       & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((actLen >>  8) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((actLen >> 16) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)PLD_DBG_COUNT;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;
		    m_USBMsg[m_USBMsgInx++] = 0;

		    for (i = 0; i < actLen; i++)
		    {
			    m_USBMsg[m_USBMsgInx++] = 0;
		    }
		    if (send)
		    {
			    transfered = Write(m_USBMsg, m_USBMsgInx, DEF_TIMEOUT);
		    }

		    return transfered;
	    }

	    /// <summary>
	    /// Timing probe: one 10,000,008-byte message (length 0x989680 in bytes 1-3, zero payload
	    /// for PLD_DBG_COUNT) written 200 times, stopping at the first negative status.
	    /// PLD_DBG_COUNT is then read and scaled by 4 locally; the last Write status is returned.
	    /// </summary>
	    public int TestWritePLDSpeed ()
	    {
		    int len = 10000000;
		    int  transfered = 0;
		    int msgInx = 0;
            byte[] respBuf = new byte[len + USB_MSG_HDR_SIZE];
            respBuf[msgInx++] = (byte)(USB_MSG_WRITE);
		    respBuf[msgInx++] = (byte)((len)       & 0xff);
		    respBuf[msgInx++] = (byte)((len >>  8) & 0xff);
		    respBuf[msgInx++] = (byte)((len >> 16) & 0xff);
		    respBuf[msgInx++] = (byte)PLD_DBG_COUNT;
		    respBuf[msgInx++] = 0;
		    respBuf[msgInx++] = 0;
		    respBuf[msgInx++] = 0;
		    for (int i = 0; i < len; i++)
		    {
                respBuf[msgInx++] = 0;
		    }
            int bytesSent = 0;
		    const int cnt = 200;
            for (int i = 0; i < cnt; i++)
		    {
			    transfered = Write(respBuf, msgInx, DEF_TIMEOUT);
			    if (transfered < 0)
			    {
				    return transfered;
			    }
			    bytesSent += len;
		    }
		    int j = 0;
		    ReadPLD(PLD_DBG_COUNT, ref j);
		    j = (j + 1) * 4;

            return transfered;
           
	    }

	    /// <summary>
	    /// Reads one 32-bit FPGA word; unlike ReadFPGA it returns 0 on success rather than the
	    /// transfer status, and leaves val unchanged on failure.
	    /// </summary>
	    public int ReadFPGAWord (long addr, ref int val)
	    {
		    int transfered;
            byte[] respBuf = new byte[4];

		    transfered = ReadFPGA(addr, 4, 0, respBuf, 0);
		    if (transfered < 0)
		    {
			    return transfered;
		    }

            val = BitConverter.ToInt32(respBuf, 0);
		    
   		    return 0;
	    }

	    public int ReadFPGAWord (long addr, ref uint val)
	    {
		    int transfered;
            byte[] respBuf = new byte[4];

            transfered = ReadFPGA(addr, 4, 0, respBuf, 0);
		    if (transfered < 0)
		    {
			    return transfered;
		    }

            val = BitConverter.ToUInt32(respBuf, 0);
		    
		    return 0;
	    }

	    /// <summary>
	    /// RAMInx goes into bits 24 and up and bit 23 is set; only bits 0-31 reach the header, so
	    /// RAMInx above 255 is truncated. Example: RAMInx 2, addr 0x10 reads address 0x02800010.
	    /// </summary>
	    public int ReadFPGARamWord (long RAMInx, long addr, ref int val)
	    {
		    int transfered;
            byte[] respBuf = new byte[4];

            addr |= ((RAMInx << 24) | 1 << 23);
		    
            transfered = ReadFPGA(addr, 4, 0, respBuf, 0);
		    if (transfered < 0)
		    {
			    return transfered;
		    }

            val = BitConverter.ToInt32(respBuf, 0);
		    
            return 0;
	    }


	    public int ReadFPGARamWord (long RAMInx, long addr, ref uint val)
	    {
		    int transfered;
            byte[] respBuf = new byte[4];

		    addr |= ((RAMInx << 24) | 1 << 23);
		    
            transfered = ReadFPGA(addr, 4, 0, respBuf, 0);
		    if (transfered < 0)
		    {
			    return transfered;
		    }

            val = BitConverter.ToUInt32(respBuf, 0);
		    
		    return 0;
	    }


	    /// <summary>
	    /// Splits cnt bytes into blocks of at most 16,777,215. Only the first block, and only with
	    /// respBufOffset 0, is read straight into respBuf; other blocks go through m_segBuf and are
	    /// copied to respBufOffset plus the bytes already read. The address advances only when
	    /// incrMode is nonzero, so NO_INCR rereads one address. cnt of 0 or less returns 0 without
	    /// a transfer; the first negative status stops the loop and is returned.
	    /// </summary>
	    public int ReadFPGA (long addr, int cnt, int incrMode, byte[] respBuf, uint respBufOffset)
	    {
		    int status = 0;
		    int cnt1, cnt2;
		    long addr2;
		    byte[] segBuf = m_segBuf;
		    bool sendFromRespBuf = true;

		    cnt2 = cnt;
		    addr2 = addr;

		    while (cnt2 > 0)
		    {
			    cnt1 = Math.Min(USB_MAX_RW_SIZE - 1, cnt2);
    		
			    if (sendFromRespBuf && respBufOffset == 0)
			    {
				    status = ReadFPGABlock(addr2, cnt1, incrMode, respBuf);
				    if (status < 0)
				    {
					    break;
				    }
			    }
			    else
			    {
				    status = ReadFPGABlock(addr2, cnt1, incrMode, segBuf);
				    if (status < 0)
				    {
					    break;
				    }
				    Array.Copy(segBuf, 0, respBuf, respBufOffset + cnt - cnt2, cnt1);
			    }
			    if (incrMode != 0)
			    {
				    addr2 += cnt1;
			    }
			    cnt2 -= cnt1;
			    sendFromRespBuf = false;
		    }
	    
            return status;
	    }

	    /// <summary>
	    /// Sends an 8-byte FPGA read header and reads cnt bytes into respBuf. With no device serial
	    /// number and offline mode on, it returns 0 at once and leaves respBuf untouched. A -102
	    /// from either Write or Read is reported as -202.
	    /// </summary>
	    public int ReadFPGABlock (long addr, int cnt, int incrMode, byte[] respBuf)
	    {
		    int status = 0;

		    if (G.m_serNum == 0 && G.m_runInOffline)
		    {
			    return 0;
		    }

		    if (cnt >= USB_MAX_RW_SIZE)
		    {
			    return -103;
		    }
    	
		    m_USBMsgInx = 0;
		    m_USBMsg[m_USBMsgInx++] = (byte)(USB_MSG_DEST_FPGA | USB_MSG_READ | incrMode);
		    m_USBMsg[m_USBMsgInx++] = (byte)((cnt)       & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((cnt >>  8) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((cnt >>  16) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((addr      ) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((addr >>  8) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((addr >> 16) & 0xff);
		    m_USBMsg[m_USBMsgInx++] = (byte)((addr >> 24) & 0xff);

		    status = Write(m_USBMsg, USB_MSG_HDR_SIZE, DEF_TIMEOUT);
		    if (status < 0)
		    {
			    if (status == -102)
			    {
				    return -202;
			    }
			    return status;
		    }
		    status = Read(respBuf, cnt, DEF_TIMEOUT);
		    if (status == -102)
		    {
			    return -202;
		    }
		    return status;
	    }

	    /// <summary>
	    /// Addresses below 256 count as registers and are mirrored into m_ShadowReg before the
	    /// write, even if the write then fails. GetBytes(long) yields 8 bytes but cnt 4 sends only
	    /// the first four, the low 32 bits on little-endian hosts.
	    /// </summary>
	    public int WriteFPGAWord (long addr, long data)
	    {
		    if (addr < FPGA_REG_CNT)
		    {
			    m_ShadowReg[addr] = data;
		    }

		    return WriteFPGA(addr, 4, 0, BitConverter.GetBytes(data), 0);
	    }

	    /// <summary>
	    /// Writes to RAMInx &lt;&lt; 24 | addr; unlike ReadFPGARamWord, bit 23 is not set, and
	    /// m_ShadowReg is not touched.
	    /// </summary>
	    public int WriteFPGARamWord (long RAMInx, long addr, long data)
	    {
		    addr |= (RAMInx << 24); 
		    return WriteFPGA(addr, 4, 0, BitConverter.GetBytes(data), 0);
	    }

	    /// <summary>
	    /// Must run before SetQReg: sizes the queue for maxMsgCnt 12-byte entries after the 8-byte
	    /// header and places the cursor after that header. SetQReg indexes the array directly, so
	    /// callers must queue no more than maxMsgCnt entries.
	    /// </summary>
	    public void InitWriteQ (int maxMsgCnt)
	    {
		    m_writeQ = new byte[USB_MSG_HDR_SIZE + maxMsgCnt * (4 + 8)];
		    m_writeQInx = USB_MSG_HDR_SIZE;
	    }

	    /// <summary>
	    /// Queues two writes to register inx, the shadow value with val's bits set and then the
	    /// original shadow value, so the bits pulse high and the shadow ends where it began;
	    /// nothing is sent until SendWriteQ.
	    /// </summary>
	    public int ToggleQReg (int inx, long val)
	    {
		    int status;
		    long val2;

		    val2 = m_ShadowReg[inx];
		    status = SetQReg(inx, val2 | val);
		    if (status < 0)
		    {
			    return status;
		    }
		    return SetQReg(inx, val2);
	    }

	    /// <summary>
	    /// Read-modify-write against the shadow copy only; the result is queued, not sent.
	    /// </summary>
	    public int OrQReg (int inx, long val)
	    {
		    long oldVal = m_ShadowReg[inx];
		    return SetQReg(inx, oldVal | val);
	    }

	    public int AndNotQReg (int inx, long val)
	    {
		    long oldVal = m_ShadowReg[inx];
		    return SetQReg(inx, (oldVal & ~val));
	    }
	    /// <summary>
	    /// The shadow is updated at once, so later Or/AndNot calls see the queued value before it
	    /// is sent. Each entry is a complete FPGA write message: header with length 4 and inx as
	    /// the 32-bit address, then the low 32 bits of val little-endian. Indices of 256 or more
	    /// return -108 and queue nothing.
	    /// </summary>
	    public int SetQReg (int inx, long val)
	    {
		    int noOfBytes;

		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }

		    m_ShadowReg[inx] = val;

		    noOfBytes = 4;
		    m_writeQ[m_writeQInx++] = (USB_MSG_DEST_FPGA | USB_MSG_WRITE);
		    m_writeQ[m_writeQInx++] = (byte)(noOfBytes);
		    m_writeQ[m_writeQInx++] = (byte)((noOfBytes) >>  8);
		    m_writeQ[m_writeQInx++] = (byte)((noOfBytes) >> 16);
		    m_writeQ[m_writeQInx++] = (byte)(inx      );
		    m_writeQ[m_writeQInx++] = (byte)((inx >>  8) );
		    m_writeQ[m_writeQInx++] = (byte)((inx >> 16));
		    m_writeQ[m_writeQInx++] = (byte)((inx >> 24));
		    m_writeQ[m_writeQInx++] = (byte)(val      );
		    m_writeQ[m_writeQInx++] = (byte)((val >>  8) );
		    m_writeQ[m_writeQInx++] = (byte)((val >> 16));
		    m_writeQ[m_writeQInx++] = (byte)((val >> 24));
		    return 0;
	    }

	    /// <summary>
	    /// Fills the reserved header with the transport-FPGA destination and the total length of
	    /// the entries, then sends all in one Write. Example: three entries give respLen 36 and a
	    /// 44-byte transfer. The cursor is not rewound, so later SetQReg calls append after entries
	    /// already sent unless InitWriteQ runs again.
	    /// </summary>
	    public int SendWriteQ ()
	    {
		    int status;
		    int val = 0;
		    int respLen;

		    respLen = m_writeQInx - USB_MSG_HDR_SIZE;
		    m_writeQ[0] = (byte)(USB_MSG_DEST_TRANSPORT_FPGA | USB_MSG_WRITE);
		    m_writeQ[1] = (byte)((respLen)      );
		    m_writeQ[2] = (byte)((respLen) >>  8);
		    m_writeQ[3] = (byte)((respLen) >> 16);
		    m_writeQ[4] = 0;
		    m_writeQ[5] = 0;
		    m_writeQ[6] = 0;
		    m_writeQ[7] = 0;

		    status = Write(m_writeQ, m_writeQInx, DEF_TIMEOUT);

		    // Do a read to reset the USB toggle bit
		    if (status == 0)
		    {
			    // The version value is discarded and this read's status does not affect the
			    // result.
			    ReadPLD(PLD_VERSION_INX, ref val);
		    }
		    return status;
	    }

	    /// <summary>
	    /// Sends cnt bytes from data at dataOffset in chunks, each built in m_segBuf as header plus
	    /// payload. Unlike ReadFPGA, the address advances after every chunk whatever incrMode is.
	    /// Offline mode without a serial number returns 0 without sending; cnt of 0 or less sends
	    /// nothing and returns 0.
	    /// </summary>
	    public int WriteFPGA (long addr, int cnt, int incrMode, byte[] data, int dataOffset)
	    {
		    int status = 0;
		    if (G.m_serNum == 0 && G.m_runInOffline)
		    {
			    return 0;
		    }


		    int cnt1, cnt2;
		    long addr2;
		    byte[] segBuf = m_segBuf;

		    cnt2 = cnt;
		    addr2 = addr;

		    while (cnt2 > 0)
		    {
			    // The 12-byte margin keeps header plus chunk under USB_MAX_RW_SIZE: at most
			    // 16,777,204 payload bytes per Write.
			    cnt1 = Math.Min(USB_MAX_RW_SIZE - USB_MSG_HDR_SIZE - 4, cnt2);
    		
			    segBuf[0] = (byte)(USB_MSG_DEST_FPGA | USB_MSG_WRITE | incrMode);
			    segBuf[1] = (byte)(cnt1);
			    segBuf[2] = (byte)(cnt1 >> 8);
			    segBuf[3] = (byte)(cnt1 >> 16);
			    segBuf[4] = (byte)(addr2);
			    segBuf[5] = (byte)(addr2 >>  8);
			    segBuf[6] = (byte)(addr2 >> 16);
			    segBuf[7] = (byte)(addr2 >> 24);

			    // Copy data after the header
			    Array.Copy(data, dataOffset + cnt - cnt2, segBuf, USB_MSG_HDR_SIZE, cnt1);
    		
			    status = Write(segBuf, USB_MSG_HDR_SIZE + cnt1, DEF_TIMEOUT);
			    if (status < 0)
			    {
				    break;
			    }
			    addr2 += cnt1;
			    cnt2 -= cnt1;
		    }

		    // Do a read to reset the USB toggle bit
		    if (status == 0 && ((cnt > 500)))
		    {
			    int val = 0;
			    ReadPLD(PLD_VERSION_INX, ref val);
		    }
		    // As in ReadFPGABlock, -102 is reported as -202.
		    if (status == -102)
		    {
			    return -202;
		    }
		    return status;
	    }

	    /// <summary>
	    /// Boot image path: file length 0 gives -104 and over 6 MB gives -109; the image is placed
	    /// at offset 8, the rest padded with 0xFF, PLD_GLOBAL_CTL_INX set to SOF boot (plus the
	    /// USB2 flag on a USB2 link), a PLD header written whose length is the full 6 MB whatever
	    /// the file size, and the buffer sent with the 10 s timeout before a one-second wait.
	    /// </summary>
	    public int SOF (byte bootImageInx, string fn)
	    {
		    int status;
		    byte[] msg = null;
		    int fileLen;

		    fileLen = FileIO.FileLen(fn);
		    if (fileLen == 0)
		    {
			    return -104;
		    }
		    int maxLen = 0x600000;
		    if (fileLen > maxLen)
		    {
			    return -109;
		    }
            // The +2 applies only when header plus image is an exact multiple of 1024 bytes; with
            // maxLen 0x600000, len is 0x600008, 8 past such a multiple, so buffer and transfer
            // stay 0x600008 bytes.
            int len = maxLen + USB_MSG_HDR_SIZE;
            if (len % 1024 == 0)
            {
                len += 2;
            }
            // .rbx files come back from FirmwareDlg in a fresh array, which is grown to len and
            // shifted up 8 bytes to leave room for the header; Array.Copy handles the overlapping
            // ranges as if through a temporary copy. fileLen becomes payload plus header so
            // padding starts right after the image.
            if (fn.EndsWith(".rbx"))
            {
                status = FirmwareDlg.readFirmwareFileNoSecurity(fn, ref msg);
                fileLen = msg.Length + USB_MSG_HDR_SIZE;
                Array.Resize(ref msg, len);
                Array.Copy(msg, 0, msg, USB_MSG_HDR_SIZE, fileLen - USB_MSG_HDR_SIZE);
            }
            else  
            {
                // Other files are read directly into offset 8; fileLen then counts header plus
                // file bytes.
                msg = new byte[len];
                status = FileIO.FileReadUpToBytes(fn, 0, msg, 8, fileLen);
                fileLen += USB_MSG_HDR_SIZE;
            }
		    if (status < 0)
		    {
			    return status;
		    }
    		
		    // Pad to 6 MB by filling with FF's, 6 MB is the largest possible SOF size for FPGA's
		    for (int i = fileLen; i < maxLen + USB_MSG_HDR_SIZE; i++)
		    {
			    msg[i] = 0xff;
		    }
		    int ctl = GCTL_BOOT_TYPE_SOF;
		    if (IsUSB2)
		    {
			    ctl |= GCTL_IS_USB2;
		    }
		    status = WritePLD(PLD_GLOBAL_CTL_INX, ctl);
		    if (status < 0)
		    {
			    return status;
		    }

		    // Overwrites bytes 0-7 of msg; the length field is maxLen, matching the padded payload
		    // rather than the file.
		    status = FillPLDHdrForSOFData(msg, maxLen);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = Write(msg, len, SOF_TIMEOUT);
		    if (status < 0)
		    {
			    return status;
		    }

		    System.Threading.Thread.Sleep(1000);

		    return 0;
	    }

	    /// <summary>
	    /// The uint overload reinterprets the int result bit for bit.
	    /// </summary>
	    public int GetShadowReg (int inx, ref uint val)
	    {
		    int tval = 0;
		    int status = GetShadowReg(inx, ref tval);

		    val = (uint)tval;
		    return status;
	    }

	    /// <summary>
	    /// Returns the last value written through this class, truncated to 32 bits, without
	    /// touching the device; val is 0 when inx is 256 or more.
	    /// </summary>
	    public int GetShadowReg (int inx, ref int val)
	    {
		    val = 0;

		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    val = (int)m_ShadowReg[inx];

		    return 0;
	    }

	    public int GetReg (int inx, ref uint val)
	    {
		    int tval = 0;
		    int status = GetReg(inx, ref tval);

		    val = (uint)tval;
		    return status;
	    }
    
	    /// <summary>
	    /// Reads register inx from the FPGA using the index as the address; the read does not
	    /// update the shadow.
	    /// </summary>
	    public int GetReg (int inx, ref int val)
	    {
		    val = 0;

		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    return ReadFPGAWord(inx, ref val);
	    }

    	/// <summary>
    	/// WriteFPGAWord records val in the shadow before writing.
    	/// </summary>
    	public int SetReg(int inx, long val)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    return WriteFPGAWord(inx, val);
	    }

	    /// <summary>
	    /// FieldOp computes the new value from the shadow, not from a hardware read, and the whole
	    /// register is then written.
	    /// </summary>
	    public int SetRegField(int inx, long fieldVal, int fieldShift, int fieldLen)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    long val = FieldOp.SetBitFieldRes(m_ShadowReg[inx], fieldVal, fieldShift, fieldLen);
		    return SetReg(inx, val);
	    }

	    /// <summary>
	    /// Unlike the setters, reads the register from hardware and extracts the field with
	    /// FieldOp; if the read fails, extraction runs on 0 and the read's status is returned.
	    /// </summary>
	    public int GetRegField(int inx, ref uint fieldVal, int fieldShift, int fieldLen)
	    {
		    fieldVal = 0;
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    int status = GetReg(inx, ref fieldVal);
		    fieldVal = FieldOp.GetBitFieldRes(fieldVal, fieldShift, fieldLen);
		    return status;
	    }

	    public int GetRegField(int inx, ref int fieldVal, int fieldShift, int fieldLen)
	    {
		    fieldVal = 0;
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    int status = GetReg(inx, ref fieldVal);
		    fieldVal = (int)FieldOp.GetBitFieldRes(fieldVal, fieldShift, fieldLen);
		    return status;
	    }

	    /// <summary>
	    /// Sets bits by writing shadow | fieldVal; the hardware register is not read first.
	    /// </summary>
	    public int OrReg(int inx, long fieldVal)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    return SetReg(inx, m_ShadowReg[inx] | fieldVal);
	    }

	    public int OrRegField(int inx, long fieldVal, int fieldShift, int fieldLen)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    long val = FieldOp.OrBitFieldRes(m_ShadowReg[inx], fieldVal, fieldShift, fieldLen);
		    return SetReg(inx, val);
	    }

	    /// <summary>
	    /// Clears bits by writing shadow &amp; ~fieldVal, again without reading the hardware.
	    /// </summary>
	    public int AndNotReg(int inx, long fieldVal)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    return SetReg(inx, m_ShadowReg[inx] & ~fieldVal);
	    }

	    public int AndNotRegField(int inx, long fieldVal, int fieldShift, int fieldLen)
	    {
		    if (inx >= FPGA_REG_CNT)
		    {
			    return -108;
		    }
		    long val = FieldOp.AndNotBitFieldRes(m_ShadowReg[inx], fieldVal, fieldShift, fieldLen);
		    return SetReg(inx, val);
	    }

	    /// <summary>
	    /// fieldVal is used as a bit mask, not a shifted field: set picks OrReg, otherwise
	    /// AndNotReg.
	    /// </summary>
	    public int SetOrClearRegField(int inx, long fieldVal, bool set)
	    {
		    if (set)
		    {
			    return OrReg(inx, fieldVal);
		    }
		    else
		    {
			    return AndNotReg(inx, fieldVal);
		    }
	    }

	    //This toggles synchronizer register between low and high state.
	    public int ToggleReg(int inx, long fieldVal)
	    {
		    // Three separate writes, clear, set, clear, so the register ends with the bits cleared
		    // whatever their prior state and the shadow follows each step.
		    int status = AndNotReg(inx, fieldVal);
		    if (status < 0)
		    {
			    return status;
		    }

		    status = OrReg(inx, fieldVal);
		    if (status < 0)
		    {
			    return status;
		    }

		    status = AndNotReg(inx, fieldVal);
		    if (status < 0)
		    {
			    return status;
		    }

		    return 0;
	    }


	    /// <summary>
	    /// Each 4 bytes of wdata (at offset 4 * i) produce one register. At most 8 registers,
	    /// starting at 74, are written before the strobe
	    /// toggle.
	    /// </summary>
	    public int SetWData(int inx, long fieldVal, byte[] wdata)
	    {
		    int status = 0;

		    // Trailing bytes that do not fill a 4-byte word are ignored; example: 10 bytes give 2
		    // registers, 74 and 75. A failing register write returns before the ToggleReg strobe.
		    int len = wdata.Length / sizeof(uint);
		    if (len > FPGA_REG_CNT / 32)
		    {
			    len = FPGA_REG_CNT / 32;
		    }

		    for (int i = 0; i < len; i++)
		    {
			    status = SetReg(74+i, BitConverter.ToUInt32(wdata, sizeof(uint)*i));
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    status = ToggleReg(inx, fieldVal);

		    return status;
	    }

	    /// <summary>
	    /// Same as the byte overload but each long goes to one register; a failing write returns
	    /// before the strobe, leaving earlier registers written.
	    /// </summary>
	    public int SetWData(int inx, long fieldVal, params long[] wdata)
	    {
		    int status = 0;

		    int len = wdata.Length;
		    if (len > FPGA_REG_CNT / 32)
		    {
			    len = FPGA_REG_CNT / 32;
		    }

		    for (int i = 0; i < len; i++)
		    {
			    status = SetReg(74 + i, wdata[i]);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    status = ToggleReg(inx, fieldVal);

		    return status;
	    }

        /// <summary>
        /// Read handshake: set ctlVal in control register inx, read the result from register 140,
        /// then clear ctlVal in finally, which also runs on the early returns so the bits never
        /// stay set. The clear's status is discarded, and 0 is returned on success instead of the
        /// read's status.
        /// </summary>
        public int GetRData(int inx, long ctlVal, ref uint val)
        {
            int status = 0;

            try
            {
                status = OrReg(inx, ctlVal);
                if (status < 0)
                {
                    return status;
                }

                status = GetReg(140, ref val);
                if (status < 0)
                {
                    return status;
                }
            }
            finally
            {
                AndNotReg(inx, ctlVal);
            }
            return 0;
        }
	    public int GetRData(int inx, long ctlVal, ref int val)
	    {
            return GetRData(inx, ctlVal, 0, ref val);
	    }

        /// <summary>
        /// With sleepMs above 0, Util.Sleep runs between setting the control bits and reading
        /// register 140; the overload without it passes 0.
        /// </summary>
        public int GetRData(int inx, long ctlVal, int sleepMs, ref int val)
        {
            int status = 0;

            try
            {
                status = OrReg(inx, ctlVal);
                if (status < 0)
                {
                    return status;
                }
                if (sleepMs > 0)
                {
                    Util.Sleep(sleepMs);
                }
                status = GetReg(140, ref val);
                if (status < 0)
                {
                    return status;
                }
            }
            finally
            {
                AndNotReg(inx, ctlVal);
            }
            return 0;
        }

        /// <summary>
        /// Same handshake reading consecutive result registers 140 and 141; a failure leaves later
        /// outputs unchanged.
        /// </summary>
        public int GetRData(int inx, long ctlVal, ref uint val1, ref uint val2)
	    {
		    int status;

		    try
		    {
			    status = OrReg(inx, ctlVal);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = GetReg(140, ref val1);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = GetReg(141, ref val2);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    finally
		    {
			    AndNotReg(inx, ctlVal);
		    }
		    return 0;
	    }	

	    public int GetRData(int inx, long ctlVal, ref uint val1, ref uint val2, ref uint val3)
	    {
		    int status;

		    try
		    {
			    status = OrReg(inx, ctlVal);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = GetReg(140, ref val1);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = GetReg(141, ref val2);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = GetReg(142, ref val3);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    finally
		    {
			    AndNotReg(inx, ctlVal);
		    }
		    return 0;
	    }	

	    /// <summary>
	    /// Allocates a new 8-element array and fills it from registers 140-147; on failure the
	    /// caller still gets the array, with unread entries 0.
	    /// </summary>
	    public int GetRData(int inx, long ctlVal, ref uint[] val)
	    {
		    int status;
		    int i;

		    val = new uint[8];

		    try
		    {
			    status = OrReg(inx, ctlVal);
			    if (status < 0)
			    {
				    return status;
			    }
			    for (i = 0; i < 8; i++)
			    {
				    status = GetReg(140 + i, ref val[i]);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
		    }
		    finally
		    {
			    AndNotReg(inx, ctlVal);
		    }
		    return 0;
	    }	

	    public int GetRData(int inx, long ctlVal, ref int[] val)
	    {
		    int status;
		    int i;

		    val = new int[8];

		    try
		    {
			    status = OrReg(inx, ctlVal);
			    if (status < 0)
			    {
				    return status;
			    }
			    for (i = 0; i < 8; i++)
			    {
				    status = GetReg(140 + i, ref val[i]);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
		    }
		    finally
		    {
			    AndNotReg(inx, ctlVal);
		    }
		    return 0;
	    }	
        /// <summary>
        /// Must precede the flash routines: picks the command set and the matching read-array byte,
        /// 0xF0 for the new type and 0xFF otherwise.
        /// </summary>
        public void SetNewFlash(bool newFlash)
        {
            m_newFlash = newFlash;
            m_readArrayCode = (byte)(newFlash ? 0xf0 : 0xff);
        }

	    // =============== Flash APIs ===============
	    public int WritePLDAddr (int addr)
	    {
		    return WritePLDAddr(addr, true, true);
	    }

	    /// <summary>
	    /// Appends a write of addr to PLD_FADDR_INX, the flash address used by the following data
	    /// byte.
	    /// </summary>
	    public int WritePLDAddr (int addr, bool reset, bool send)
	    {
		    return WritePLD(PLD_FADDR_INX, 0, addr, reset, send);
	    }

        public int WritePLDFlashByte(byte data, int incrMode)
	    {
		    return WritePLDFlashByte(data, incrMode, true, true);
	    }

	    /// <summary>
	    /// Records the ticks since the previous call, or since construction for the first; calls
	    /// after 100 entries are ignored.
	    /// </summary>
	    public void DebugTime()
	    {
		    if (ticksInx < ticks.Length)
		    {
			    ticks[ticksInx] = DateTime.Now.Ticks - dtStart.Ticks;
			    ticksInx++;
			    dtStart = DateTime.Now;
		    }
	    }

	    /// <summary>
	    /// Returns 12, the size of one WritePLD message (8-byte header plus 4-byte value), through
	    /// PLD_USB_READ_MSG_CNT_INX, whose value is also 12.
	    /// </summary>
	    public int WritePLDByteCount()
	    {
		    return PLD_USB_READ_MSG_CNT_INX;

	    }
	    /// <summary>
	    /// 60 bytes, because WritePLDFlashByte appends five WritePLD messages.
	    /// </summary>
	    public int WritePLDFlashByteByteCount()
	    {
		    return (5 * WritePLDByteCount());
	    }
	
	    /// <summary>
	    /// Slice size WritePLDFlashBuffer aligns its batches to: 512 bytes on a USB2 link, 4096
	    /// otherwise.
	    /// </summary>
	    public int FX3BufferSize()
        {
            return (IsUSB2 ? 512 : VERIFY_SEG_SIZE);
        }

	    /// <summary>
	    /// Appends five messages: the byte to PLD_FWDATA_INX, then PLD_FCTL_INX values 0, 1, 0 and
	    /// 2. Only the first honours reset, so with reset false it extends a batch such as a
	    /// preceding address write; only the last carries incrMode and the send flag, so the
	    /// sequence goes out in one Write.
	    /// </summary>
	    public int WritePLDFlashByte(byte data, int incrMode, bool reset, bool send)
	    {
		    int status;

    		
		    status = WritePLD(PLD_FWDATA_INX, 0, data, reset, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLD(PLD_FCTL_INX, 0, 0, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLD(PLD_FCTL_INX, 0, 1, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLD(PLD_FCTL_INX, 0, 0, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLD(PLD_FCTL_INX, incrMode, 2, false, send);

		    return status;
	    }

	    public int WritePLDFlashAddrAndByte(int addr, byte data)
	    {
		    return WritePLDFlashAddrAndByte(addr, data, true, true);
	    }

	    /// <summary>
	    /// Address then data byte in one 72-byte batch. The flash command sequences below chain
	    /// several of these, with reset only on the first and send only on the last.
	    /// </summary>
	    public int WritePLDFlashAddrAndByte(int addr, byte data, bool reset, bool send)
	    {
		    int status;

		    status = WritePLDAddr(addr, reset, false);
		    if (status < 0)
		    {
			    return status;
		    }

		    status = WritePLDFlashByte(data, 0, false, send);

		    return status;
	    }

	    public int WritePLDFlashBuffer(int addr, byte[] data, int dataOffset, int len)
	    {
		    return WritePLDFlashBuffer(addr, data, dataOffset, len, true, true);
	    }

	    /// <summary>
	    /// Writes the start address once, then one 60-byte sequence per data byte with INCR_1 so
	    /// the device address advances, sending only after the last byte. Before a sequence could
	    /// straddle a FX3BufferSize boundary, the remaining space is filled with a WritePLDPadMsg.
	    /// With len 0 the address message is built but never sent, and 0 is returned.
	    /// </summary>
	    public int WritePLDFlashBuffer(int addr, byte[] data, int dataOffset, int len, bool reset, bool send)
	    {
		    int status;
		    int bufSize = FX3BufferSize();
		    int byteMsgSize = WritePLDFlashByteByteCount();
		    int nextBufAddr = bufSize;

            status = WritePLDAddr(addr, reset, false);
		    if (status < 0)
		    {
			    return status;
		    }

		    for (int i = 0; i < len; i++)
		    {
			    status = WritePLDFlashByte(data[dataOffset + i], INCR_1, false, send && (i == len - 1));
			    if (status < 0)
			    {
				    return status;
			    }
			    if (i < len - 1)
			    {
				    // Example with 512-byte slices: after the 12-byte address and 8 sequences the
				    // index is 492, r is 20, below 72, so 20 bytes of padding reach 512 and the
				    // next boundary becomes 1024.
				    int r = nextBufAddr - m_USBMsgInx;
				    if (r < PLD_USB_READ_MSG_CNT_INX + byteMsgSize)
				    {
					    status = WritePLDPadMsg(r, false, false);
					    nextBufAddr += bufSize;
				    }
			    }
		    }
		    return 0;
	    }

	    // This must be preceded by a call to SetNewFlash
	    public int ReadPLDFlash(int addr, int cnt, byte[] respBuf)
	    {
		    // Sends the read-array command for addr and PLD_FCTL_INX = 2 as one 84-byte Write,
		    // then reads each of the cnt bytes with its own ReadPLD round trip using INCR_1, since
		    // the address is written only once. respBuf must hold at least cnt bytes.
		    int status;

		    status = WritePLDFlashAddrAndByte(addr, m_readArrayCode, true, false);
		    if (status < 0)
		    {
			    return status;
		    }

		    status = WritePLD(PLD_FCTL_INX, 0, 2, false, true);
		    if (status < 0)
		    {
			    return status;
		    }

		    for (int i = 0; i < cnt; i++)
		    {
			    status = ReadPLD(PLD_FRDATA_INX, INCR_1, ref respBuf[i]);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    return 0;
	    }

	    /// <summary>
	    /// Reads in groups of 32, resending the read-array command and address before each group;
	    /// only cnt / 32 full groups are read, so a remainder under 32 bytes is left unread.
	    /// </summary>
	    public int TestReadPLDFlash(int addr, int cnt, byte[] respBuf)
	    {
		    int status = 0;

		    for (int j = 0; j < cnt / 32 ; j++)
		    {

			    status = WritePLDFlashAddrAndByte(addr, m_readArrayCode, true, false);
			    if (status < 0)
			    {
				    return status;
			    }

			    status = WritePLD(PLD_FCTL_INX, 0, 2, false, true);
			    if (status < 0)
			    {
				    return status;
			    }

			    for (int i = 0; i < 32; i++)
			    {
				    status = ReadPLD(PLD_FRDATA_INX, INCR_1, ref respBuf[32 * j + i]);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
			    addr += 32;
		    }
		    return 0;
	    }

	    /// <summary>
	    /// For the new type, one 72-byte batch writes 0x50 to flashAddr. Otherwise three pairs,
	    /// 0xAA to 0xAAA, 0x55 to 0x555 and 0xF0 to 0, are chained into one 216-byte Write.
	    /// </summary>
	    public int FlashReset(int flashAddr)
	    {
		    int status;
    		
		    if (m_newFlash)
		    {
			    status = WritePLDFlashAddrAndByte(flashAddr, 0x50);
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0xAAA, 0xAA, true, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0x555, 0x55, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0, 0xF0, false, true);

		    return status;
	    }

	    /// <summary>
	    /// Five pairs go out as one batch, then PLD_FCTL_INX = 2 is sent alone; the next two pairs
	    /// append without a reset, so that FCTL message is sent again at the front of the final
	    /// 156-byte batch. Errors return as they occur; after the last write succeeds, -1 is
	    /// returned.
	    /// </summary>
	    public int UnlockProtection()
	    {
		    int status;
    		
		    status = WritePLDFlashAddrAndByte(0xAAA, 0xAA, true, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0x555, 0x55, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0xAAA, 0x50, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0, 0xA0, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0, 0x01, false, true);
		    if (status < 0)
		    {
			    return status;
		    }

		    // Read status back to create a PLD message
		    status = WritePLD(PLD_FCTL_INX, 0, 2, true, true);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0, 0x90, false, false);
		    if (status < 0)
		    {
			    return status;
		    }
		    status = WritePLDFlashAddrAndByte(0, 0x00, false, true);
		    if (status < 0)
		    {
			    return status;
		    }
    		
		    // Don't do read as the FX3 USB might hang
		    return -1;
	    }

	    /// <summary>
	    /// Any USB failure counts as not complete, so WaitForPLDFlash keeps polling until timeout.
	    /// The new type reads the status byte twice, each after a PLD_FCTL_INX 0 then 2 batch, and
	    /// returns true only if bit 0x40 is equal in both reads. The older type issues 0x70 through
	    /// ReadPLDFlashStatus and checks bit 0x80.
	    /// </summary>
	    public bool OpComplete(int addr)
	    {
		    byte status1 = 0;
            byte status2 = 0;

		    if (m_newFlash)
		    {
			    if (WritePLD(PLD_FCTL_INX, 0, 0, true, false) < 0)
			    {
				    return false;
			    }
			    if (WritePLD(PLD_FCTL_INX, 0, 2, false, true) < 0)
			    {
				    return false;
			    }
			    if (ReadPLD(PLD_FRDATA_INX, NO_INCR, ref status1) < 0)
			    {
				    return false;
			    }

			    if (WritePLD(PLD_FCTL_INX, 0, 0, true, false) < 0)
			    {
				    return false;
			    }
			    if (WritePLD(PLD_FCTL_INX, 0, 2, false, true) < 0)
			    {
				    return false;
			    }
			    if (ReadPLD(PLD_FRDATA_INX, NO_INCR, ref status2) < 0)
			    {
				    return false;
			    }
			    return (status1 & 0x40) == (status2 & 0x40);
		    }

		    if (ReadPLDFlashStatus(addr, ref status1) < 0)
		    {
			    return false;
		    }
    		
		    return ((status1 & COMPLETION_MASK) == COMPLETION_MASK) ;
	    }

	    /// <summary>
	    /// Three transfers: 0x70 to addr (72 bytes), PLD_FCTL_INX = 2 as a fresh 12-byte message,
	    /// then a PLD read of PLD_FRDATA_INX whose low byte becomes status.
	    /// </summary>
	    public int ReadPLDFlashStatus(int addr, ref byte status)
	    {
		    int ret;

		    ret = WritePLDFlashAddrAndByte(addr, 0x70);
		    if (ret < 0)
		    {
			    return ret;
		    }
    		
		    ret = WritePLD(PLD_FCTL_INX, 0, 2, true, true);
		    if (ret < 0)
		    {
			    return ret;
		    }

		    ret = ReadPLD(PLD_FRDATA_INX, ref status);

		    return ret;
	    }

	    /// <summary>
	    /// Returns 0 when OpComplete succeeds, -115 when ProgState's timeout of 3000 expires, or
	    /// -114 once abort is true. abort is checked after each poll, so at least one poll happens
	    /// even if it is already set; by ref, each check reads the caller's current value, such as
	    /// state.abort.
	    /// </summary>
	    public int WaitForPLDFlash(int addr, ref bool abort)
	    {
		    ProgState state = new ProgState();

		    state.timeout = 3000;
		    state.StartTime();

		    do
		    {
			    if (OpComplete(addr))
			    {
				    return 0;
			    }
			    if (state.CheckTimeOut())
			    {
				    return -115;
			    }
		    }
		    while (! abort);

		    return -114;
	    }

	    /// <summary>
	    /// Compares len bytes from flashAddr, in 4 KB reads, with 0xFF when checkErased or else
	    /// with buf, whose element 0 holds the byte for flash address bufStartFlashAddr. Example:
	    /// flashAddr 0x1100 and bufStartFlashAddr 0x1000 compare the first byte with buf[0x100].
	    /// Returns the mismatch count, a negative read status, or -114 on abort; signalEnd alone
	    /// decides whether statusCode is set to completed or aborted.
	    /// </summary>
	    public int VerifyPLDFlash(int flashAddr, int bufStartFlashAddr, byte[] buf, int len, bool checkErased, ProgState state, bool signalEnd)
	    {
		    int status;
		    int progRes = 0;
		    int cnt;
		    int errorAddr = 0;
		    int toRead;
		    bool isOk;
            byte[] respBuf = new byte[VERIFY_SEG_SIZE];
            lock(state)
            {
                state.task = TASK_FLASH_VERIFY;
                state.taskString = "Verifying: ";
                state.startVal= flashAddr;
                state.endVal = flashAddr + len;
                state.UpdateStatus(flashAddr);
                state.statusCode = ProgState.PROGSTATUS_INIT;
            }
            cnt = len;
		    int f = flashAddr;
		    progRes = 0;
		    while (cnt > 0)
		    {
			    if (cnt > VERIFY_SEG_SIZE)
			    {
				    toRead = VERIFY_SEG_SIZE;
			    }
			    else
			    {
				    toRead = cnt;
			    }

			    status = ReadPLDFlash(f, toRead, respBuf);
			    if (status < 0)
			    {
				    return status;
			    }

			    for (int i = 0; i < toRead; i++)
			    {
				    if (checkErased)
				    {
					    isOk = respBuf[i] == 0xff;
				    }
				    else
				    {
					    isOk = respBuf[i] == buf[f - bufStartFlashAddr + i];
				    }
				    if (! isOk)
				    {
					    if (progRes == 0)
					    {
						    // errorAddr keeps only the first mismatch, used in the final message.
						    errorAddr = (f) + i;
					    }
					    progRes++;
				    }
			    }
			    f += toRead;
			    cnt -= toRead;

                lock (state)
                {
                    state.UpdateStatus(f);
                    state.statusString = state.statusString + string.Format(" ({0} errors)", progRes);
                    // The limit is PLD_DBG_COUNT's value, 10, checked once per 4 KB segment, so
                    // the final count can exceed 10 by up to a segment's mismatches.
                    if (progRes > PLD_DBG_COUNT)
                    {
                        break;
                    }
                    if (state.abort)
                    {
                        state.statusString = "Verify aborted.";
                        if (signalEnd)
                        {
                            state.statusCode = ProgState.PROGSTATUS_ABORTED;
                        }
                        return -114;
                    }
                }
            }
            lock(state)
            {

                if (progRes > PLD_DBG_COUNT)
                {
                    state.statusString = string.Format("Verify aborted after {0} errors (first address = 0x{1:x})", progRes, errorAddr);
                }
                else if (progRes > 0)
                {
                    state.statusString = string.Format("Verify completed with {0} errors (first address = 0x{1:x})", progRes, errorAddr);
                }
                else
                {
                    state.statusString = "Verify successful.";
                }
                if (signalEnd)
                {
                    state.statusCode = ProgState.PROGSTATUS_COMPLETED;
                }
            }
    		
		    return progRes;
	    }

	    /// <summary>
	    /// Rounds the range out to 128 KB blocks, erases each, then checks the first 4 KB from
	    /// flashAddr for 0xFF. Example: flashAddr 0x30000, len 0x10000 gives startAddr 0x20000 and
	    /// endAddr 0x40000, one block. The older type first gets 0x60 then 0xD0 at startAddr, then
	    /// 0x20 and 0xD0 per block; the new type gets a six-write batch ending with 0x30 at the
	    /// block address. Abort sets PROGSTATUS_ABORTED whatever signalEnd is.
	    /// </summary>
	    public int ErasePLDFlash(int flashAddr, int len, ProgState state, bool signalEnd)
	    {
		    int status;
		    int startAddr;
		    int endAddr;
		    int a;
		    int sectorSize;
		    int seg;
            lock(state)
            {
                state.task = TASK_FLASH_ERASE;
                state.taskString = "Erasing: ";
                state.startVal = flashAddr;
                state.endVal = flashAddr + len;
                state.UpdateStatus(flashAddr);
                state.statusCode = ProgState.PROGSTATUS_INIT;
            }

		    sectorSize = FLASH_BLOCK_SIZE;

		    startAddr = sectorSize * (flashAddr / sectorSize);
		    endAddr = sectorSize * (((flashAddr + len + sectorSize - 1) / sectorSize));

		    status = FlashReset(startAddr);
		    if (status < 0)
		    {
			    return status;
		    }

		    if (! m_newFlash)
		    {
			    status = WaitForPLDFlash(startAddr, ref state.abort);
			    if (status < 0)
			    {
				    return status;
			    }

			    status = WritePLDFlashAddrAndByte(startAddr, 0x60);
			    if (status < 0)
			    {
				    return status;
			    }

			    status = WritePLDFlashAddrAndByte(startAddr, 0xD0);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    status = WaitForPLDFlash(startAddr, ref state.abort);
		    if (status < 0)
		    {
			    return status;
		    }

		    // Block erase 
		    seg = startAddr;
		    // The loop bound is exclusive, so the block starting at endAddr is not erased.
		    // Example: flashAddr 0, len 0x20000 gives endAddr 0x20000, so only block 0 is erased.
		    while (seg < endAddr)
		    {
			    status = WaitForPLDFlash(seg, ref state.abort);
			    if (status < 0)
			    {
				    return status;
			    }
			    if (! m_newFlash)
			    {
				    // INCR_4 serves only for its value here, 0x20, sent as the per-block command
				    // byte.
				    a = INCR_4;
				    status = WritePLDFlashAddrAndByte(seg, (byte)a);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(seg, 0xD0);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
			    else
			    {
				    status = WritePLDFlashAddrAndByte(0xAAA, 0xAA, true, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(0x555, 0x55, false, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(0xAAA, 0x80, false, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(0xAAA, 0xAA, false, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(0x555, 0x55, false, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(seg, 0x30, false, true);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
			    lock(state)
			    {
				    state.UpdateStatus(seg);
				    if (state.abort)
				    {
					    state.statusString = "Erase aborted.";
					    state.statusCode = ProgState.PROGSTATUS_ABORTED;
					    return -114;
				    }
			    }
    			
			    seg += sectorSize;
		    }
		    // The final poll and read-array command use endAddr, the address just past the erased
		    // range.
		    status = WaitForPLDFlash(endAddr, ref state.abort);
		    if (status < 0)
		    {
			    return status;
		    }
 
		    // Read Any Address or Region
		    status = WritePLDFlashAddrAndByte(endAddr, m_readArrayCode);
		    if (status < 0)
		    {
			    return status;
		    }

		    // buf may be null because checkErased compares with 0xFF only; signalEnd false leaves
		    // statusCode to the code below, and the verify's count or error becomes the return
		    // value.
		    status = VerifyPLDFlash(flashAddr, 0, null, VERIFY_SEG_SIZE, true, state, false);
		    lock(state)
		    {
			    if (status < 0)
			    {
				    state.statusString = "Erase test verify failed.";
			    }
			    else
			    {
				    state.statusString = "Erase complete.";
			    }
			    if (signalEnd)
			    {
				    state.statusCode = ProgState.PROGSTATUS_COMPLETED;
			    }
		    }
		    return status;
	    }

	    /// <summary>
	    /// Programs len bytes within one segment. The older type with a partial segment goes byte
	    /// by byte, 0x40 then the data at each address, polling flashAddr first. Otherwise the
	    /// buffered command is used: the new type sends the unlock pair, 0x25 and count minus one,
	    /// the data, then 0x29; the older sends 0xE8, count minus one, the data, then 0xD0. Count
	    /// minus one is a byte, so len 256 gives 255, matching the largest segSize. It then polls
	    /// and restores read-array mode.
	    /// </summary>
	    public int ProgramPLDFlashSegment(byte[] data, int dataOffset, int flashAddr, int segSize, int len, ref bool abort)
	    {
		    int status;
		    status = FlashReset(flashAddr);
		    if (status < 0)
		    {
			    return status;
		    }

		    if (!m_newFlash && len != segSize)
		    {
			    for (int i = 0; i < len; i++)
			    {
				    status = WaitForPLDFlash(flashAddr, ref abort);
				    if (status < 0)
				    {
					    return status;
				    }

				    status = WritePLDFlashAddrAndByte(flashAddr + i, 0x40);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(flashAddr + i, data[dataOffset + i]);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
		    }
		    else
		    {
			    status = WaitForPLDFlash(flashAddr, ref abort);  // flashAddr indicates the Flash chip address
			    if (status < 0)
			    {
				    return status;
			    }
			    if (m_newFlash)
			    {
				    status = WritePLDFlashAddrAndByte(0xAAA, 0xAA, true, false);
				    if (status < 0)
				    {
					    return status;
				    }

				    status = WritePLDFlashAddrAndByte(0x555, 0x55, false, false);
				    if (status < 0)
				    {
					    return status;
				    }

				    status = WritePLDFlashAddrAndByte(flashAddr, 0x25, false, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(flashAddr, (byte)(len - 1), false, true);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashBuffer(flashAddr, data, dataOffset, len);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(flashAddr, 0x29);
				    if (status < 0)
				    {
					    return status;
				    }
			    }
			    else
			    {
				    status = WritePLDFlashAddrAndByte(flashAddr, 0xe8);
				    if (status < 0)
				    {
					    return status;
				    }
				    status = WritePLDFlashAddrAndByte(flashAddr, (byte)(len - 1));
				    if (status < 0)
				    {
					    return status;
				    }

				    status = WritePLDFlashBuffer(flashAddr, data, dataOffset, len);
				    if (status < 0)
				    {
					    return status;
				    }

				    status = WritePLDFlashAddrAndByte(flashAddr, 0xD0);
				    if (status < 0)
				    {
					    return status;
				    }
			    }

			    status = WaitForPLDFlash(flashAddr, ref abort);
			    if (status < 0)
			    {
				    return status;
			    }
			    status = WritePLDFlashAddrAndByte(flashAddr, m_readArrayCode);
			    if (status < 0)
			    {
				    return status;
			    }
		    }
		    return 0;
	    }

	    /// <summary>
	    /// Erases the covering blocks first, then programs buf in chunks that never cross a segment
	    /// boundary, each through ProgramPLDFlashSegment, checking abort and updating progress
	    /// after each chunk.
	    /// </summary>
	    public int ProgramPLDFlash(int flashAddr, byte[] buf, int len, ProgState state)
	    {
		    int status;
		    int startAddr;
		    int startBufAddr;
		    int cnt = 0;
		    int segSize;

		    status = ErasePLDFlash(flashAddr, len, state, false);
		    if (status < 0)
		    {
			    return status;
		    }

            lock(state)
            {
                state.task = TASK_FLASH_PROGRAM;
                state.taskString = "Programming: ";
                state.startVal = flashAddr;
                state.endVal = flashAddr + len;
                state.UpdateStatus(flashAddr);
                state.statusCode = ProgState.PROGSTATUS_INIT;
            }

		    status = FlashReset(flashAddr);
		    if (status < 0)
		    {
			    return status;
		    }

		    // Segments are 256 bytes for the new type and 32 for the older, taken from the values
		    // of FPGA_REG_CNT and INCR_4.
		    segSize = m_newFlash ? FPGA_REG_CNT : INCR_4;

		    startAddr = flashAddr;
		    startBufAddr = 0;
		    int curLen = len;

		    int maxVerTryCnt = 8;
		    int verCnt = 0;
		    while (curLen > 0)
		    {
			    // Example with segSize 32, startAddr 0x1010, curLen 100: a1 0x80 and b1 0x83
			    // differ, so cnt is 0x1020 - 0x1010 = 16 bytes up to the boundary; later chunks
			    // are 32, 32 and finally 20 when a1 equals b1.
			    int a1 = startAddr / segSize;
			    int b1 = (startAddr + curLen) / segSize;
			    if (a1 != b1)
			    {
				    cnt = (a1 + 1) * segSize - startAddr;
			    }
			    else
			    {
				    cnt = curLen;
			    }
			    status = WaitForPLDFlash(startAddr, ref state.abort);
			    if (status < 0)
			    {
				    return status;
			    }

			    status = ProgramPLDFlashSegment(buf, startBufAddr, startAddr, segSize, cnt, ref state.abort);
			    if (status < 0)
			    {
				    return status;
			    }

			    // Only the first 8 chunks are read back, using a private ProgState so the caller's
			    // progress text is kept; any mismatch returns -122. Indices into buf are relative
			    // to flashAddr, hence bufStartFlashAddr is flashAddr.
			    if (verCnt++ < maxVerTryCnt)
			    {
				    ProgState stateLocal = new ProgState();
				    Thread.Sleep(1);
				    status = VerifyPLDFlash(startAddr, flashAddr, buf, cnt, false, stateLocal, false);
				    if (status < 0)
				    {
					    return status;
				    }
				    if (status > 0)
				    {
					    return -122;
				    }
			    }
    			
			    startAddr += cnt;
			    curLen -= cnt;
			    startBufAddr += cnt;
			    lock (state)
			    {
				    state.UpdateStatus(startAddr);
				    if (state.abort)
				    {
					    state.statusString = "Programming aborted.";
					    state.statusCode = ProgState.PROGSTATUS_ABORTED;
					    return -114;
				    }
			    }
		    }

		    // Steps back to the start of the last chunk so the final poll and read-array command
		    // target an address inside the programmed range.
		    startAddr -= cnt;

		    status = WaitForPLDFlash(startAddr, ref state.abort);
		    if (status < 0)
		    {
			    return status;
		    }

		    status = WritePLDFlashAddrAndByte(startAddr, m_readArrayCode);
		    if (status < 0)
		    {
			    return status;
		    }
    		

		    lock (state)
		    {
			    state.statusString = "Programming complete.";
			    state.statusCode = ProgState.PROGSTATUS_COMPLETED;
		    }
		    return 0;
	    }
    }
}
