/*
 * Plain data holder for a frame's line-vector count, per-line blanking byte counts, active byte
 * count and virtual channel, with no logic of its own.
 */
namespace CPhyGen
{
    public class FrameParams
    {
        public bool hasVariableLineLen;
        public int lineVecCnt;
        public int dummy;
        public int line1HBlankBytes;
        public int line2HBlankBytes;
        public int activeByteCnt;
        public int virtChan;
    }
}
