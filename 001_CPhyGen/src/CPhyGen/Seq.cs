/*
 * Holds plain data for sequence lines and memory blocks. SeqLine carries one step's bit flags,
 * branch code, labels and three loop counts, and DDRBlock pairs a block name with an address, a
 * byte length and a byte array.
 */
using CyUSB;
using System;
using System.Media;
using System.Windows.Forms;
using uint32_t = System.UInt32;

namespace CPhyGen {
	public class SeqLine {
		public const int FLAG_LS0 = 1 << 0;
		public const int FLAG_LS1 = 1 << 1;
		public const int FLAG_LS2 = 1 << 2;
		public const int FLAG_LE0 = 1 << 3;
		public const int FLAG_LE1 = 1 << 4;
		public const int FLAG_LE2 = 1 << 5;
		/// <summary>
		/// Bits 0 to 5 hold the start and end flags, so host-exit and later flags count up from bit
		/// 6; for example FLAG_CLR_EVT is 1 &lt;&lt; 11 = 2048.
		/// </summary>
		public const int FLAG_HOST_EXIT_SHIFT = 6;
		public const int FLAG_HOST_EXIT0 = 1 << FLAG_HOST_EXIT_SHIFT;
		public const int FLAG_HOST_EXIT1 = 1 << (FLAG_HOST_EXIT_SHIFT + 1);
		public const int FLAG_IN_L0 = (1 << (FLAG_HOST_EXIT_SHIFT + 2));
		public const int FLAG_IN_L1 = (1 << (FLAG_HOST_EXIT_SHIFT + 3));
		public const int FLAG_IN_L2 = (1 << (FLAG_HOST_EXIT_SHIFT + 4));
		public const int FLAG_CLR_EVT = (1 << (FLAG_HOST_EXIT_SHIFT + 5));
		public int m_flags;         // L0..L2 starts, ends and host exit
		public int m_brCode;        // no-, (un)cond., cmp gt, lt
		public string m_blockName = "";    // m_blockAddr does not conform to detail area...
		public string m_label = "";
		public int[] m_loopCnt = new int[3];
		public string m_brLabel = "";  // label name of branch address

		public SeqLine() {
		}

		public SeqLine(SeqLine seqLine) {
			m_blockName = seqLine.m_blockName;
			// The duplicate's label gets a suffix so it differs from its source, for example "A"
			// becomes "ADup".
			m_label = seqLine.m_label + "Dup";
			// The values are copied into this object's own array, so later loop-count edits on
			// either line leave the other unchanged.
			Array.Copy(seqLine.m_loopCnt, m_loopCnt, m_loopCnt.Length);
			m_flags = seqLine.m_flags;
			m_brCode = seqLine.m_brCode;
			m_brLabel = seqLine.m_brLabel;
		}
	}

	public class DDRBlock {
		public string m_blockName;
		public int m_addr;
		public int m_byteLen;
		public byte[] m_data;

		/// <summary>
		/// The array reference is stored as given, and byteLen is not checked against data.Length.
		/// </summary>
		public DDRBlock(string blockName, int addr, int byteLen, byte[] data) {
			m_blockName = blockName;
			m_addr = addr;
			m_byteLen = byteLen;
			m_data = data;
		}
	}
}
