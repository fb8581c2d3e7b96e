/*
 * Runs PELNOFENComm's seven-argument ReadStreamCapt and returns the record count it reports.
 * CaptureMem passes prefill index 0, so waiting stops after more than 2 records. Capture passes 1,
 * so it waits for more than 128.
 */
namespace BelriTia
{
	public class StreamCapt
	{
		PELNOFENComm m_comm;
		public StreamCapt(PELNOFENComm pelnofenComm)
		{
			m_comm = pelnofenComm;
		}

		public int CaptureMem(int streamRegInx, bool resetFirst, bool arm, int captEnSelInx)
		{
			ulong[] streamCaptData = null;
			int recCnt = 0;
			m_comm.ReadStreamCapt(streamRegInx, resetFirst, arm, captEnSelInx, 0, ref streamCaptData, ref recCnt);
			ParseCaptMemResults("c:\\jobs\\digrf\\debug.txt", streamRegInx, streamCaptData, recCnt);

			return recCnt;
		}

		public int Capture(int streamRegInx, bool resetFirst, bool arm, int captEnSelInx)
		{
			ulong[] streamCaptData = null;
			int recCnt = 0;
			m_comm.ReadStreamCapt(streamRegInx, resetFirst, arm, captEnSelInx, 1, ref streamCaptData, ref recCnt);

			return recCnt;
		}

		/// <summary>
		/// Keeps bits 16–23 as the high byte and bits 0–7 as the low byte; for example, 0x00AB00CD
		/// gives 0xABCD.
		/// </summary>
		public ulong BuildDataFromSym(ulong val)
		{
			ulong hi = (val >> 16) & 0x0ff;
			ulong lo = val & 0x0ff;

			return (hi << 8) | lo;
		}

		int ParseCaptResults(string fn, int regInx, ulong[] captData, int recCnt)
		{
			return 0;
		}

		int ParseCaptMemResults(string fn, int regInx, ulong[] captData, int recCnt)
		{
			return 0;
		}
	}
}
