using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Per-run state for the line-sequence virtual machine; the arrays below are indexed by the
    /// SEG_ constants.
    /// </summary>
    public class VMState
    {
        /// <summary>
        /// These share the values of the FrameTiming blank-mode constants, so keep the two sets in
        /// step.
        /// </summary>
        public const int AUTO_BLANK_MODE = 0;
        public const int LP11_BLANK_MODE = 1;
        public const int HS_BLANK_MODE = 2;

        /// <summary>
        /// Segment indices into the per-segment arrays. SEG_CNT must stay one more than the last
        /// index because it sizes those arrays.
        /// </summary>
        public const int SEG_SYNC = 0;
        public const int SEG_HBP = 1;
        public const int SEG_HFP = 2;
        public const int SEG_VBLANK = 3;
        public const int SEG_VBLANK_INTERLACE1 = 4;
        public const int SEG_VBLANK_INTERLACE2 = 5;
        public const int SEG_CNT = 6;


        /// <summary>
        /// Input parameters to virtual machine
        /// </summary>

        public int laneCnt;
        public int bitsPerPixel;
        public bool interlaced;
        public int VC;


        /// <summary>
        /// Encapsulates all timing parameters: HSync, HBackPorch, HActive, HFrontPorch, and same for Vertical
        /// </summary>
        public FrameTiming timing;

        /// <summary>
        /// Will be recomputed as we run the VM. This is the actuall UI budgeted for a line. If it is &lt; the specified avail for sync VM, we will
        /// have to stretch LP-11 segments
        /// </summary>
        public int realUIPerLine;

        /// <summary>
        /// This is the implementation blanking mode for each segment. We need mode options because for some targets, the cost 
        /// of a high speed transition in LP-11 is quite high. For some other target that is much cheaper
        /// </summary>
        public int[] implSegBlankMode = new int[SEG_CNT];

        /// <summary>
        /// This in UIs. It represents the UIs taken out of the mandated timing total. The UIs available to send commands, however, depends on
        /// what the mode of blanking for each segment is, and also on how much time is available in LP-11. Eg in a line segment, if the client says the line should last 100 pixels, 
        /// the honest line may be 93 pixels, and the remaining 7 pixels may go as filler packet. Later, the virtual machine may decide put more fillers into mid-line low power 
        /// eg if it decides that LP-11 is 'free'
        /// </summary>
        public int[] segBlankBytes = new int[SEG_CNT];

        /// <summary>
        /// Amount of ui that must be consumed in LP-11 in each segment. Must be REvised upwards if blank mode is 'in LP-11'
        /// </summary>
        public int[] segSerUIInLP11 = new int[SEG_CNT];

        /// <summary>
        /// This represents the actual packet contents. The GenHSyncVMLineSegs fn will generate this
        /// </summary>
        public byte[] pktBuf;
    }
}
