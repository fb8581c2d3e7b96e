/*
 * Holds mutable state for walking a record byte buffer: the buffer with its read index, counters,
 * previous-record markers, per-lane states and header values.
 */
using System.Text;
using System.Windows.Forms;

namespace CPhyGen
{
    public class RecParseArgs
    {
        public byte[] recData = new byte[0];
        public int recByteInx = 0;
        public int activeLaneCnt = 1;             // VALTAVIK CSI rx lanes
        public int recCnt = 0;
        public string fn = "";
        /// <summary>
        /// Left null until assigned, unlike the other initialized fields.
        /// </summary>
        public System.Text.StringBuilder decStr;
        public int prevRecType = -1;             // whether to gen a nl
        public int prevRawFlag = -1;               // whether to gen a nl
        /// <summary>
        /// Fixed at four entries, so lane indexes must stay within 0 to 3.
        /// </summary>
        public int[] curLaneStates = new int[4];
        public bool asciiFile;
        public int hdrLen;
        public int hdrVersion = 0;
        public int hdrStandard = 0;
        public int[] hdrSampCnts;
        public double hdrSampleRate = 0;
        public double hdrHSSymRate = 0;
    }
}
