/*
 * Holds one serializable display timing: vertical line counts, horizontal pixel counts, the rate
 * parameters, blanking modes and 3D options. Whichever rate parameter baseParamInx names is the
 * input, and the others are derived from it. UpdateTiming and UpdateTimingDelinkOpt first rebuild
 * HTotalPix and VTotalLines from their parts, then derive pixClk, frameRate, lineTime and
 * HSBitRate from the base parameter. Conversions between pixel clock and HS bit rate scale by a
 * per-line factor from CPhyData.UIInPktCeil for the active lane count. The virtual channel and
 * word count are kept as strings in argList, which is not serialized and is rebuilt by both
 * constructors and the deserializing hook. IsEqual compares two timings either field by field for
 * DSI, or by blanking sums otherwise.
 */
using System;
using System.Windows.Forms;
using BelriTia;

using CPhyGen;

using Edit = System.Windows.Forms.TextBox;

using System.Runtime.Serialization;

namespace CPhyGen
{
    [Serializable]
    public class FrameTiming
    {
        public const int SUBLINK_IMAGE_CLONE        = 0;
        public const int SUBLINK_PIXEL_INTERLEAVE   = 1;
        public const int SUBLINK_LINE_SEGMENT       = 2;

        public const int AUTO_BLANK_MODE = 0;
        public const int LP11_BLANK_MODE = 1;
        public const int HS_BLANK_MODE = 2;

        /// <summary>
        /// Values for baseParamInx: UpdateTimingDelinkOpt keeps the named parameter as given and
        /// derives the others from it.
        /// </summary>
        public const int BASE_PARAM_LINE_TIME = 0;
        public const int BASE_PARAM_PIX_CLK = 1;
        public const int BASE_PARAM_FRAME_RATE = 2;
        public const int BASE_PARAM_HS_BIT_RATE = 3;

        public int VSyncLines;
        public int VBackPorchLines;
        public int VFrontPorchLines;

        public int VActiveLines;

        /// <summary>
        /// Sum of sync, back porch, active and front porch lines, reassigned by
        /// UpdateTimingDelinkOpt, so a value set directly is overwritten there.
        /// </summary>
        public int VTotalLines;

        public int HSyncPix;
        public int HBackPorchPix;
        public int HFrontPorchPix;

        public int HActivePix;

        /// <summary>
        /// Sum of sync, back porch, active and front porch pixels, reassigned by
        /// UpdateTimingDelinkOpt, so a value set directly is overwritten there.
        /// </summary>
        public int HTotalPix;

        /// <summary>
        /// in Hz
        /// </summary>
        public double frameRate;
        /// <summary>
        /// Expressed in pixels per lineTime unit, since UpdateTimingDelinkOpt sets pixClk =
        /// HTotalPix / lineTime when line time is the base.
        /// </summary>
        public double pixClk;
        /// <summary>
        /// In usecs
        /// </summary>
        public double lineTime;

        public bool burstMode;

        public bool useSyncPulses = true;
        public bool useLSLE = true;
        public bool frameIncr = true;
        public bool lineIncr = true;

        public string name;

        /// <summary>
        /// This is a minimum for operating on phy which lack the ability to do variable cost in/out of 
        /// hs blanking.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public int HSyncBlankMode;
        [OptionalField(VersionAdded = 2)]
        public int HBPBlankMode;
        [OptionalField(VersionAdded = 2)]
        public int HFPBlankMode;
        /// <summary>
        /// LP-11 beween frames, to help slow displays
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        public int VBlankMode;
        /// <summary>
        /// Optional field; will be filled with 1 if not preset by old streams
        /// </summary>
        [OptionalField(VersionAdded = 5)]
        public int dupFrameCnt = 1;

        /// <summary>
        /// Option to generate frames in progressive scan even if sublink spec'ed is enabled
        /// </summary>
        [OptionalField(VersionAdded = 4)]
        public bool topFieldFirst;
        /// <summary>
        /// Use temporal frame duplication and truncation to adjust frame rate match with display
        /// </summary>
        [OptionalField(VersionAdded = 6)]
        public bool discardDuringInsert = true;
        [OptionalField(VersionAdded = 6)]
        public bool enable3D;
        [OptionalField(VersionAdded = 6)]
        public int stream3DMode;
        [OptionalField(VersionAdded = 6)]
        public int displayOrientation;
        [OptionalField(VersionAdded = 6)]
        public int LROrder;
        [OptionalField(VersionAdded = 6)]
        public bool VSync3D;
        [OptionalField(VersionAdded = 6)]
        public int format3D;
        [OptionalField(VersionAdded = 6)]
        public int interFrameVAct;
        [OptionalField(VersionAdded = 6)]
        public int baseParamInx;
        /// <summary>
        /// Of the two duplicate-count fields, only this one takes part in IsEqual; both are copied
        /// by the copy constructor.
        /// </summary>
        [OptionalField(VersionAdded = 6)]
        public int frameDupCnt = 1;
        [OptionalField(VersionAdded = 6)]
        public bool advanceFrameOnExtEvt;
        [OptionalField(VersionAdded = 6)]
        public int subLinkImageMode;
        [OptionalField(VersionAdded = 7)]
        public double HSBitRate = 100;
        [OptionalField(VersionAdded = 8)]
        public bool continuous = true;
        /// <summary>
        /// If true, min link rate will be used if there is spare time in LP-11
        /// </summary>
        [OptionalField(VersionAdded = 9)]
        public bool autoMinLP11Blanking;


        /// <summary>
        /// Not saved, so it is rebuilt with "0" values when a stream is loaded.
        /// </summary>
        [NonSerialized]
        public ArgList argList = new ArgList();

       
        /// <summary>
        /// Seeds argList with two entries in fixed order: index 0 is "VC" and index 1 is
        /// "WordCount[15:0]", both "0". The Get and Set accessors depend on these positions.
        /// </summary>
        public FrameTiming()
        {
            argList.Clear();
            Arg a = new Arg();
            a.m_name = "VC";
            a.m_value = "0";
            argList.Add(a);
            a = new Arg();
            a.m_name = "WordCount[15:0]";
            a.m_value = "0";
            argList.Add(a);
        }

        /// <summary>
        /// Returns name, so anything that formats the object as text shows its name, or null if no
        /// name was set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Copies every timing field of src. argList gets fresh Arg objects holding src's values at
        /// positions 0 and 1, or "0" when src.argList is null, so later edits to the copy's channel
        /// or word count leave src unchanged.
        /// </summary>
        public FrameTiming(FrameTiming src)
        {
            argList.Clear();
            Arg a = new Arg();
            a.m_name = "VC";
            if (src.argList != null)
            {
                a.m_value = src.argList[0].m_value;
            }
            else
            {
                a.m_value = "0";
            }
            argList.Add(a);
            a = new Arg();
            a.m_name = "WordCount[15:0]";
            if (src.argList != null)
            {
                a.m_value = src.argList[1].m_value;
            }
            else
            {
                a.m_value = "0";
            }
            argList.Add(a);

            this.VSyncLines = src.VSyncLines;
            this.VBackPorchLines = src.VBackPorchLines;
            this.VFrontPorchLines = src.VFrontPorchLines;
            
            this.VActiveLines = src.VActiveLines;

            this.VTotalLines = src.VTotalLines;

            this.HSyncPix = src.HSyncPix;
            this.HBackPorchPix = src.HBackPorchPix;
            this.HFrontPorchPix = src.HFrontPorchPix;

            this.HActivePix = src.HActivePix;

            this.HTotalPix = src.HTotalPix;

            this.HSyncBlankMode = src.HSyncBlankMode;
            this.HBPBlankMode = src.HBPBlankMode;
            this.HFPBlankMode = src.HFPBlankMode;
            this.VBlankMode = src.VBlankMode;

            this.name = src.name;

            this.frameRate = src.frameRate;

            this.pixClk = src.pixClk;
            this.lineTime = src.lineTime;

            this.HSBitRate = src.HSBitRate;
            this.continuous = src.continuous;

            this.burstMode = src.burstMode;

            this.useSyncPulses = src.useSyncPulses;
            this.useLSLE = src.useLSLE;
            this.frameIncr = src.frameIncr;
            this.lineIncr = src.lineIncr;
            this.topFieldFirst = src.topFieldFirst;
            this.advanceFrameOnExtEvt = src.advanceFrameOnExtEvt;
            this.autoMinLP11Blanking = src.autoMinLP11Blanking;

            this.frameDupCnt = src.frameDupCnt;
            this.dupFrameCnt = src.dupFrameCnt;
            this.discardDuringInsert = src.discardDuringInsert;
            this.baseParamInx = src.baseParamInx;

            this.enable3D = src.enable3D;
            this.stream3DMode = src.stream3DMode;
            this.displayOrientation = src.displayOrientation;
            this.LROrder = src.LROrder;
            this.VSync3D = src.VSync3D;
            this.format3D = src.format3D;
            this.interFrameVAct = src.interFrameVAct;
            this.subLinkImageMode = src.subLinkImageMode;
        }

        // For display of virt chan we use the value in the backup list
        public void SetVirtChan(int chan)
        {
            argList[0].m_value = chan.ToString();
        }

        /// <summary>
        /// Parses the text at index 0; Convert.ToInt32 returns 0 for null and throws
        /// FormatException for non-numeric text.
        /// </summary>
        public int GetVirtChan()
        {
            return Convert.ToInt32(argList[0].m_value);
        }

        public void SetWordCount(int wordCount)
        {
            // Stored as text at index 1 without any range check, so a value outside 16 bits is
            // kept as given.
            argList[1].m_value = wordCount.ToString();
        }

        public int GetWordCount()
        {
            return Convert.ToInt32(argList[1].m_value);
        }

        /// <summary>
        /// Returns false at the first differing field. Fields compared in both modes are: active
        /// and total counts, continuous, baseParamInx, one rate, HSyncBlankMode, VBlankMode,
        /// topFieldFirst, advanceFrameOnExtEvt and frameDupCnt.
        /// </summary>
        public bool IsEqual(FrameTiming timing, bool DSIStandard)
        {
            // With DSIStandard, sync, back porch and front porch must match one by one; otherwise
            // only their sums must match. For example, sync 2, back porch 3, front porch 5 equals
            // sync 4, back porch 4, front porch 2, since both sum to 10.
            if (DSIStandard)
            {
                if (timing.VSyncLines != VSyncLines) return false;
                if (timing.VBackPorchLines != VBackPorchLines) return false;
                if (timing.VFrontPorchLines != VFrontPorchLines)   return false;
            }

            else if ((timing.VSyncLines + timing.VBackPorchLines + timing.VFrontPorchLines) !=
                    (VSyncLines + VBackPorchLines + VFrontPorchLines))
                return false;

            if (timing.VActiveLines != VActiveLines)   return false;
            if (timing.VTotalLines != VTotalLines) return false;

            if (DSIStandard)
            {
                if (timing.HSyncPix != HSyncPix)   return false;
                if (timing.HBackPorchPix != HBackPorchPix)   return false;
                if (timing.HFrontPorchPix != HFrontPorchPix)   return false;
            }
            else if ((timing.HSyncPix + timing.HBackPorchPix + timing.HFrontPorchPix) !=
                    (HSyncPix + HBackPorchPix + HFrontPorchPix))
                return false;


            if (timing.HActivePix != HActivePix) return false;
            if (timing.HTotalPix != HTotalPix)  return false;

            if (timing.continuous != continuous)  return false;
            if (timing.baseParamInx != baseParamInx) return false;
            // baseParamInx already matched above, so both sides compare the same rate: HSBitRate
            // when it is the base, pixClk otherwise, each through Util.IsEqual rather than ==.
            if (timing.baseParamInx == BASE_PARAM_HS_BIT_RATE)
            {
                if (Util.IsEqual(timing.HSBitRate, HSBitRate, 15) == false) 
                    return false;
            }
            else if (Util.IsEqual(timing.pixClk, pixClk, 15) == false) 
                    return false;

            // DSI compares burst mode, sync pulses, HBP/HFP blank modes and the 3D flag. The
            // non-DSI branch compares useLSLE, frameIncr, lineIncr and autoMinLP11Blanking
            // instead.
            if (DSIStandard)
            {
                if (timing.burstMode != burstMode) return false;

                if (timing.useSyncPulses != useSyncPulses) return false;
                if (timing.HBPBlankMode != HBPBlankMode) return false;
                if (timing.HFPBlankMode != HFPBlankMode) return false;

                if (timing.enable3D != enable3D) return false;
                // enable3D is already equal on both sides here, so the 3D details are compared
                // only when both have it set.
                if (enable3D)
                {
                    if (timing.stream3DMode != stream3DMode)    return false;
                    if (timing.displayOrientation != displayOrientation) return false;
                    if (timing.LROrder != LROrder)   return false;
                    if (timing.VSync3D != VSync3D) return false;
                    if (timing.format3D != format3D)   return false;
                    if (timing.interFrameVAct != interFrameVAct)   return false;
                }
            }
            else
            {
                if (timing.useLSLE != useLSLE) return false;
                if (timing.frameIncr != frameIncr)   return false;
                if (timing.lineIncr != lineIncr)   return false;
                if (timing.autoMinLP11Blanking != autoMinLP11Blanking) return false;
            }

            if (timing.HSyncBlankMode != HSyncBlankMode) return false;
            if (timing.VBlankMode != VBlankMode) return false;
            if (timing.topFieldFirst != topFieldFirst) return false;
            if (timing.advanceFrameOnExtEvt != advanceFrameOnExtEvt) return false;
            if (timing.frameDupCnt !=frameDupCnt) return false;

            return true;
        }

        /// <summary>
        /// packingFactor is CPhyData.UIInPktCeil for one line's byte count on activeLaneCnt lanes,
        /// divided by HTotalPix. The byte count rounds to nearest via +0.5 and truncation; for
        /// example, 999 pixels at 1.5 bytes gives 1498.5 + 0.5 = 1499. pixClk is hsBitRate divided
        /// by this factor, the inverse of ComputeHSBitRateFromTiming. A zero bytesPerPixel is not
        /// replaced here, so callers substitute 3 themselves.
        /// </summary>
        public double ComputePixClkFromHSBitRate(double bytesPerPixel, double hsBitRate, int activeLaneCnt)
        {
            double packingFactor = ((double) CPhyData.UIInPktCeil((int) (HTotalPix * bytesPerPixel + 0.5), activeLaneCnt)) 
                                    / ((double) HTotalPix);
            double pixClk = hsBitRate / packingFactor;

            return pixClk;
        }

        /// <summary>
        /// When HS bit rate is the base, the stored HSBitRate is returned unchanged. Otherwise
        /// pixClk is multiplied by the same factor that ComputePixClkFromHSBitRate divides by, so
        /// converting one way and back gives the starting rate for equal bytesPerPixel.
        /// </summary>
        public double ComputeHSBitRateFromTiming(double bytesPerPixel, int activeLaneCnt)
        {
            if (baseParamInx == BASE_PARAM_HS_BIT_RATE)
            {
                return HSBitRate;
            }

            /// Conroller plugin can return 0
            if (bytesPerPixel == 0)
            {
                // Keeps a zero byte count from reaching UIInPktCeil; 3 is used in its place.
                bytesPerPixel = 3;
            }

            double packingFactor = ((double)CPhyData.UIInPktCeil((int)(HTotalPix * bytesPerPixel + 0.5), activeLaneCnt))
                                     / ((double)HTotalPix);
            double hsBitRate = pixClk * packingFactor;

            return hsBitRate;
        }

        /// <summary>
        /// HSBitRate is delinked only for DSI in burst mode, meaning it is neither used as the base
        /// nor recomputed. Every other case delegates with delinking off.
        /// </summary>
        public void UpdateTiming(bool isDSI, double bytesPerPix, int activeLaneCnt)
        {
            bool delinkOption = false;
            
            if (isDSI && burstMode) delinkOption = true;
            UpdateTimingDelinkOpt(delinkOption, bytesPerPix, activeLaneCnt);
        }

        public void UpdateTimingDelinkOpt(bool delinkHSBitRate, double bytesPerPix, int activeLaneCnt)
        {
            /// We always maintain the 'total' parameters at update, since there are several positions when these are not available
            /// and at those positions, we can recompute them by this routine
            /// 
            HTotalPix = HSyncPix + HActivePix + HBackPorchPix + HFrontPorchPix;
            // Totals are rebuilt first because every branch below multiplies or divides by them.
            VTotalLines = VSyncLines + VActiveLines + VBackPorchLines + VFrontPorchLines;

            if (baseParamInx == BASE_PARAM_LINE_TIME)
            {
                pixClk = HTotalPix / lineTime;
                frameRate = pixClk / (HTotalPix * VTotalLines);
            }

            else if (baseParamInx == BASE_PARAM_PIX_CLK)
            {
                // Pixel clock as base: with HTotalPix 2200, VTotalLines 1125 and pixClk 148.5,
                // lineTime = 2200 / 148.5 ≈ 14.81 and frameRate = 148.5 / 2475000 = 0.00006.
                frameRate = pixClk / (HTotalPix * VTotalLines);
                lineTime = HTotalPix / pixClk;
            }
            else if (baseParamInx == BASE_PARAM_FRAME_RATE)
            {
                // Frame rate as base: with 2200 by 1125 at frameRate 60, pixClk = 148,500,000 and
                // lineTime = 2200 / 148,500,000 ≈ 0.0000148.
                pixClk = HTotalPix * VTotalLines * frameRate;
                lineTime = HTotalPix / pixClk;
            }
            else if (baseParamInx == BASE_PARAM_HS_BIT_RATE
                     && delinkHSBitRate == false)
            {
                /// Conroller plugin can return 0
                if (bytesPerPix == 0)
                {
                    bytesPerPix = 3;
                }

                // HS bit rate as base: pixClk is recovered through the packing factor, then
                // frameRate and lineTime follow as in the pixel clock case. When delinked with
                // this base, no branch runs, and pixClk, frameRate and lineTime keep their
                // previous values.
                pixClk = ComputePixClkFromHSBitRate(bytesPerPix, HSBitRate, activeLaneCnt);
                frameRate = pixClk / (HTotalPix * VTotalLines);
                lineTime = HTotalPix / pixClk;
            }

            // Runs after the branch so HSBitRate follows the freshly derived pixClk; with HS bit
            // rate as base, it simply gets its own value back. It is skipped when delinked,
            // leaving HSBitRate as set.
            if (delinkHSBitRate == false)
            {
                HSBitRate = ComputeHSBitRateFromTiming(bytesPerPix, activeLaneCnt);
            }
        }

        /// <summary>
        /// Tests stream3DMode, not enable3D; the two fields are set independently.
        /// </summary>
        public bool Is3D() 
        { 
            return (stream3DMode != 0); 
        }
        /// <summary>
        /// Packs the 3D options into one int: bits 0-1 stream3DMode, bits 2-3 format3D, bit 4
        /// VSync3D, and bit 5 upward LROrder, which is not masked. For example, stream3DMode 2,
        /// format3D 1, VSync3D true and LROrder 1 give 2|4|16|32 = 54.
        /// </summary>
        public int Build3DParam()
        {
            return ((stream3DMode & 3) | 
                    ((format3D & 3) << 2) | 
                    ((VSync3D ? 1 : 0)  << 4) |
                    (LROrder << 5));
        }

        /// <summary>
        /// displayOrientation 0 is portrait and 1 is landscape; any other value is neither.
        /// </summary>
        public bool IsDispPortrait() 
        { 
            return (displayOrientation == 0); 
        }
        public bool IsDispLandscape() 
        { 
            return (displayOrientation == 1); 
        }
        public bool IsStreamPortait() 
        { 
            return (stream3DMode == 1); 
        }
        public bool IsStreamLandscape() 
        { 
            return (stream3DMode == 2); 
        }
        /// <summary>
        /// True when display and stream orientations differ: a landscape display with stream3DMode
        /// 1, or a portrait display with stream3DMode 2. stream3DMode 0 never counts as crossed.
        /// </summary>
        public bool IsCrossOrientation() 
        { 
            return ((IsDispLandscape() && IsStreamPortait()) || (IsDispPortrait() && IsStreamLandscape())); 
        }
        public bool IsLeftEyeFirst() 
        { 
            return (LROrder == 0); 
        }
        public bool IsRightEyeFirst() 
        { 
            return (LROrder == 1); 
        }
        /// <summary>
        /// format3D 0 is line, 1 is frame and 2 is pixel interleave; any other value matches none
        /// of these three tests.
        /// </summary>
        public bool IsLRLineMode() 
        { 
            return (format3D == 0); 
        }
        public bool IsLRFrameMode() 
        { 
            return (format3D == 1); 
        }
        public bool IsLRPixelMode() 
        { 
            return (format3D == 2); 
        }

        /// <summary>
        /// Runs before the stored fields are set, so these defaults stay only for fields that an
        /// older stream lacks. argList is not saved and is rebuilt here.
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context)
        {
            dupFrameCnt = 1;
            discardDuringInsert = true;
            frameDupCnt = 1;
            continuous = true;

            // Takes the two default entries from a fresh instance, since constructors do not run
            // during deserialization.
            argList = new FrameTiming().argList;
        }

        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Older streams lack HSBitRate and the deserializing hook does not preset it, so it
            // arrives as 0; 100 matches the field initializer.
            if (HSBitRate == 0)
                HSBitRate = 100.0;
        }

    }
}
