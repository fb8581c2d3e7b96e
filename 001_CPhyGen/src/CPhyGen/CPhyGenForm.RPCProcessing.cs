/*
 * Handles the form's RPC commands. ProcessRPCCmd is the entry point. Send requests go to
 * ProcessRPCSendCmd, which reads a packed argument block, resolves the command and DCS
 * definitions, fills display strings through FillCmdArgs, and then sends the Cmd, adds it to a
 * list, or records it into a macro. While a macro is being defined, other commands are either
 * recorded or rejected; outside a macro they run on the UI thread through Invoke. UISetTiming and
 * UISetConfig apply parsed values to frame timing state and to config dialog controls, and report
 * failures through ERR.m_errorMsg and ERR.m_errorCode. EncodeStrings and DecodeStrings read and
 * write the length-prefixed string format of BinaryWriter and BinaryReader, which the send decoder
 * uses for names and file names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CyUSB;

using TraceBuf = System.Collections.Generic.List<string>;

namespace CPhyGen
{
    partial class CPhyGenForm : System.Windows.Forms.Form
    {

        /// <summary>
        /// The signature matches UIProcessRPCCmd so it can be passed to Control.Invoke in
        /// ProcessRPCCmd; after the call, the out resp value is found in the third slot of the
        /// Invoke parameter array.
        /// </summary>
        public delegate int UICmdDelegate(int cmd, byte[] args, out byte[] resp);
        /// <summary>
        /// UIGetArgs fills this holder. Each command reads only the fields that match its argument
        /// type; the others keep their zero, false or empty defaults.
        /// </summary>
        public class ArgsAll
        {
            public int argi = 0;
            /// <summary>
            /// argi2 is the second integer; SET_3D_PARAMETER uses it as the value of the
            /// sub-parameter that argi selects.
            /// </summary>
            public int argi2 = 0;
            public float argf = 0;
            public double argd = 0;
            public bool argb = false;
            /// <summary>
            /// argStr carries the timing configuration name for the save, select and delete
            /// commands.
            /// </summary>
            public string argStr = "";
            public string argStr2 = "";
        }


        #region Timing Control

        // returns 0 for success OR error code in UIError if UIError(ref error) == UIError.ERROR
        public int UISetTiming(int cmd, byte[] args, int argType)
        {
            // note: convert all the times from ns to ps before we pass them on to mipidev
            ArgsAll vals;
            // bytesPerPix is filled before the arguments are parsed, so every UpdateTiming call
            // below uses the pixel size current at the time of the command.
            double bytesPerPix = 0;
            int res;
            GetCurrentBytesPerPix(null, true, ref bytesPerPix);
            // A negative result from UIGetArgs is returned unchanged, before any timing or image
            // state is touched.
            res = UIGetArgs(args, argType, out vals);
            if (res < 0)
                return (res);
            switch (cmd)
            {
                #region Image Info
                // Partition length is accepted only from 1 to 64000 inclusive. For example, 0 or
                // 70000 sets error -108 with a message and leaves m_wmPartLen unchanged.
                case RPCCmds.SET_WM_PARTITION_LENGTH:
                    if ( vals.argi<1 || vals.argi>64000 ) 
                    { 
                        ERR.m_errorMsg = "Partition Length must be between 1 and 64000 bytes (" + vals.argi + ")";
                        ERR.m_errorCode = -108; 
                        return ERR.m_errorCode;
                    }
                    m_wmPartLen = vals.argi;
                    break;
			    case RPCCmds.SET_WM_PARTITION_INTERVAL:
                    // A negative interval is clamped to 0 instead of being rejected, so this
                    // command never fails on its value.
                    if ( vals.argf<0 ) 
                        vals.argf = 0;
                    m_wmPartInterval = vals.argf;
                    break;
			    case RPCCmds.SET_WM_RGB_BIT_ORDER:
                    // Only the values 0 and 1 are accepted; any other value returns -108 and
                    // leaves m_wmRGBBitOrder unchanged.
                    if (vals.argi < 0 || vals.argi > 1)
                    {
                        ERR.m_errorMsg = "Unknown/unsupported DCS RGB bit order (" + vals.argi + ")";
                        ERR.m_errorCode = -108;
                        return ERR.m_errorCode;
                    }
                    m_wmRGBBitOrder = vals.argi;
                    break;
			    case RPCCmds.SET_WM_IMAGE_DECODE_FORMAT:	// video format
                    // The format must be one of the listed codes. Any code not in the list is
                    // rejected with -108 before m_wmVideoFormat is written.
                    if (vals.argi != 0x01 && vals.argi != 0x02 && vals.argi != 0x03 && vals.argi != 0x04 &&
                        vals.argi != 0x0B && vals.argi != 0x0D && vals.argi != 0x17 && vals.argi != 0x18 &&
                        vals.argi != 0x19 && vals.argi != 0x1A && vals.argi != 0x21)
                    {
                        ERR.m_errorMsg = "Unknown/unsupported image decode format (" + vals.argi + ")";
                        ERR.m_errorCode = -108;
                        return ERR.m_errorCode;
                    }
                    m_wmVideoFormat = vals.argi;
                    break;
                #endregion
                #region Advanced Timing
                case RPCCmds.SET_TIMING_SUBLINK_IMAGE_MODE:
                    // CheckIntRange writes the error message and returns -108 when the value falls
                    // outside 0..2, so the mode is stored only when the value is valid.
                    res = CheckIntRange(vals.argi, 0, 2, "SUBLINK_IMAGE_MODE");
                    if (res < 0)
                        return res;
                    m_frameTiming.subLinkImageMode = vals.argi;
                    break;
                case RPCCmds.SET_TIMING_HSYNC:
                    // Each geometry setter writes one field and then calls UpdateTiming with the
                    // DSI flag, the bytes per pixel and the lane count, so the derived timing
                    // follows the new value immediately.
                    m_frameTiming.HSyncPix = vals.argi;
                    m_frameTiming.UpdateTiming( m_isDSI, bytesPerPix, m_laneCnt );
                    break;
                case RPCCmds.SET_TIMING_HBPORCH:
                    m_frameTiming.HBackPorchPix = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_HFPORCH:
                    m_frameTiming.HFrontPorchPix = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_HACTIVE:
                    m_frameTiming.HActivePix = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_VSYNC:
                    m_frameTiming.VSyncLines = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_VBPORCH:
                    m_frameTiming.VBackPorchLines = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_VFPORCH:
                    m_frameTiming.VFrontPorchLines = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_VACTIVE:
                    m_frameTiming.VActiveLines = vals.argi;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_LINE_TIME:
                    // baseParamInx marks which rate value was set: line time 0, pixel clock 1,
                    // frame rate 2, HS symbol rate 3. These are the same indexes that
                    // SET_TIMING_MASTER accepts.
                    m_frameTiming.baseParamInx = 0;
                    m_frameTiming.lineTime = vals.argf;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_PIX_CLK:
                    m_frameTiming.baseParamInx = 1;
                    m_frameTiming.pixClk = vals.argf;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_FRAME_RATE:
                    m_frameTiming.baseParamInx = 2;
                    m_frameTiming.frameRate = vals.argf;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_HS_SYM_RATE:
                    m_frameTiming.baseParamInx = 3;
                    m_frameTiming.HSBitRate = vals.argf;
                    m_frameTiming.UpdateTiming(m_isDSI, bytesPerPix, m_laneCnt);
                    break;
                case RPCCmds.SET_TIMING_ENABLE_CONTINUOUS_MODE:
                    // The boolean mode flags from here on are stored without calling UpdateTiming.
                    m_frameTiming.continuous = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_ENABLE_DSI_PULSE_MODE:
                    m_frameTiming.useSyncPulses = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_ENABLE_DSI_BURST_MODE:
                    m_frameTiming.burstMode = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_ENABLE_CSI_LSLE_MODE:
                    m_frameTiming.useLSLE = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_ENABLE_CSI_FRAME_NUMBERING:
                    m_frameTiming.frameIncr = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_ENABLE_CSI_LINE_NUMBERING:
                    m_frameTiming.lineIncr = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_TOP_FIELD_FIRST:
                    m_frameTiming.topFieldFirst = vals.argb;
                    break;
                case RPCCmds.SET_TIMING_HSYNC_BLANKING_MODE:
                    res = CheckIntRange(vals.argi, 0, 2, "HSYNC_BLANKING_MODE");
                    if (res < 0)
                        return res;
                    m_frameTiming.HSyncBlankMode = vals.argi;
                    break;
                case RPCCmds.SET_TIMING_HBPORCH_BLANKING_MODE:
                    res = CheckIntRange(vals.argi, 0, 2, "HBPORCH_BLANKING_MODE");
                    if (res < 0)
                        return res;
                    m_frameTiming.HBPBlankMode = vals.argi;
                    break;
                case RPCCmds.SET_TIMING_HFPORCH_BLANKING_MODE:
                    res = CheckIntRange(vals.argi, 0, 2, "HFPORCH_BLANKING_MODE");
                    if (res < 0)
                        return res;
                    m_frameTiming.HFPBlankMode = vals.argi;
                    break;
                case RPCCmds.SET_TIMING_VERTICAL_BLANKING_MODE:
                    res = CheckIntRange(vals.argi, 0, 2, "VERTICAL_BLANKING_MODE");
                    if (res < 0)
                        return res;
                    m_frameTiming.VBlankMode = vals.argi;
                    break;
                case RPCCmds.SET_TIMING_MASTER:
                    // The timing master index is range-checked to 0..3 and written directly;
                    // unlike the rate setters above, this case does not call UpdateTiming.
                    res = CheckIntRange(vals.argi, 0, 3, "TIMING_MASTER");
                    if (res < 0)
                        return res;
                    m_frameTiming.baseParamInx = vals.argi;
                    break;
                case RPCCmds.SET_ADVANCE_FRAME_ON_EXTERNAL_EVENT:
                    m_frameTiming.advanceFrameOnExtEvt = vals.argb;
                    break;
                case RPCCmds.SET_3D_PARAMETER:
                    // argi selects one of seven 3D sub-parameters and argi2 carries its value.
                    // Because the range check runs first, the inner default branch cannot be
                    // reached.
                    res = CheckIntRange(vals.argi, 0, 6, "3D_PARAMETER");
                    if (res < 0)
                        return res;
                    switch( vals.argi )
                    {
                        case 0:     // enable 3D
                            m_frameTiming.enable3D = (vals.argi2 != 0);
                            break;
                        case 1:     // 3D stream mode
                            res = CheckIntRange(vals.argi2, 0, 1, "3D_STREAM_MODE");
                            if (res < 0)
                                return res;
                            // The stream mode is stored one higher than it was sent: argi2 0
                            // becomes 1 and 1 becomes 2, which leaves 0 free to mean disabled.
                            m_frameTiming.stream3DMode = 1 + vals.argi2;    // 0=disable, 1=3D-1, 2=3D-2
                            break;
                        case 2:     // display orientation
                            res = CheckIntRange(vals.argi2, 0, 1, "3D_DISPLAY_ORIENTATION");
                            if (res < 0)
                                return res;
                            m_frameTiming.displayOrientation = vals.argi2;  // 0="portrait", 1="landscape"
                            break;
                        case 3:     // LR order
                            res = CheckIntRange(vals.argi2, 0, 1, "3D_LR_ORDER");
                            if (res < 0)
                                return res;
                            m_frameTiming.LROrder = vals.argi2;             // 0=LR, 1=RL
                            break;
                        case 4:     // 3D format
                            res = CheckIntRange(vals.argi2, 0, 2, "3D_FORMAT");
                            if (res < 0)
                                return res;
                            m_frameTiming.format3D = vals.argi2;            // 0=side-by-side, 1=top-bottom, 2=checkerboard
                            break;
                        case 5:     // 3D VSync
                            m_frameTiming.VSync3D = (vals.argi2 != 0);
                            break;
                        case 6:     // inter-frame vertical active
                            m_frameTiming.interFrameVAct = vals.argi2;
                            break;
                        default:
                            return (-1);
                    }
                    break;
                case RPCCmds.SAVE_TIMING_CONFIG:   // define a new timing
                    {
                        // Saving under an existing name first removes the old entry, so names stay
                        // unique. The current timing is named and then added as a new FrameTiming
                        // built from m_frameTiming.
                        int j = m_definedFrameTimings.FindIndex(x => x.name == vals.argStr);
                        if (j >= 0)
                            m_definedFrameTimings.RemoveAt(j);
                        m_frameTiming.name = vals.argStr;
                        BelriTia.Util.AddItemToSortedList<FrameTiming>(new FrameTiming(m_frameTiming), m_definedFrameTimings, "Frame Timing list", false, ref m_sortFrameTimings);
                    }
                    break;
                case RPCCmds.SELECT_TIMING_CONFIG:
                    {
                        // Selecting an unknown name returns -108 through ERR.RErr and leaves
                        // m_frameTiming unchanged; on a match, m_frameTiming becomes a new
                        // FrameTiming built from the stored entry.
                        int j = m_definedFrameTimings.FindIndex(x => x.name == vals.argStr);
                        if ( j==-1 )
                            return (ERR.RErr(-108, "Error can't select non-existent frame timing "+vals.argStr));
                        m_frameTiming = new FrameTiming(m_definedFrameTimings[j]);
                    }
                    break;
                case RPCCmds.DELETE_TIMING_CONFIG:
                    {
                        // Deleting a name that is not in the list does nothing and still returns
                        // success.
                        int j = m_definedFrameTimings.FindIndex(x => x.name == vals.argStr);
                        if (j >= 0)
                            m_definedFrameTimings.RemoveAt(j);
                    }
                    break;
                case RPCCmds.DELETE_ALL_TIMING_CONFIGS:
                    m_definedFrameTimings.Clear();
                    break;
                case RPCCmds.SET_SORT_TIMING_CONFIGS:
                    // Turning sorting on sorts the existing list once by name; turning it off
                    // keeps the current order.
                    m_sortFrameTimings = (vals.argi != 0);
                    if (m_sortFrameTimings)
                    {
                        m_definedFrameTimings.Sort(BelriTia.Util.CompareByName<FrameTiming>);
                    }
                    break;
                #endregion
                default:
                    // An unrecognised command returns -3 without writing an error message.
                    return (-3);
            }
            return ERR.NO_ERROR;
        }

		/// <summary>
		/// The bounds are inclusive. For example, CheckIntRange(3, 0, 2, "X") sets the message "X
		/// must be between 0 and 2 (3)" and returns -108; a value inside the range returns 0 and
		/// leaves ERR untouched.
		/// </summary>
		public int CheckIntRange( int argi, int min, int max, string argName )
		{ 
            if (argi < min || argi > max)
            {
                ERR.m_errorMsg = argName + " must be between " + min + " and " + max + " (" + argi + ")";
                ERR.m_errorCode = -108;
                return ERR.m_errorCode;
            }
            return 0;
        }

        #endregion
        #region RPC Configuration Commands
        /// <summary>
        /// Uses a scale of 1, so the value reaches the control unchanged.
        /// </summary>
        public int SetNumericControl(System.Windows.Forms.Control ctl, float val)
        {
            return (SetNumericControl(ctl, val, 1.0f));
        }

        /// <summary>
        /// The value times scale is checked against the control's Minimum and Maximum in control
        /// units, and the error message divides the limits back into caller units. For example, a
        /// lane delay with scale 1e12 turns 2e-9 into 2000. The checks run in order: null control,
        /// then disabled control (-175), then range. The cast to NumericUpDown throws if the
        /// control is of another type, and a float too large for decimal throws during conversion;
        /// both exceptions reach the caller.
        /// </summary>
        public int SetNumericControl(System.Windows.Forms.Control ctl, float val, float scale)
        {
            NumericUpDown upDn;
            decimal dcml;
            if (ctl == null)
            {
                ERR.m_errorCode = -108;
                ERR.m_errorMsg = "Error: invalid control ID";
                return ERR.m_errorCode;
            }
            dcml = (decimal)(val * scale);
            if (!ctl.Enabled)
            {
                ERR.m_errorCode = -175;
                ERR.m_errorMsg = "Error: control is disabled";
                return ERR.m_errorCode;
            }
            upDn = (NumericUpDown)ctl;
            // The range check comes before the assignment, so an out-of-range value leaves the
            // control untouched and produces a message instead of an exception.
            if (dcml < (upDn.Minimum) || dcml > (upDn.Maximum) )
            {
                ERR.m_errorCode = -108;
                ERR.m_errorMsg = string.Format("Error: control setting ({0}) is out of the valid range {1} through {2}", val, (float)(upDn.Minimum) / scale, (float)(upDn.Maximum) / scale);
                return ERR.m_errorCode;
            }
            // Setting Value can still throw, for example from a ValueChanged handler; any
            // exception here is turned into -108.
            try { ((NumericUpDown)ctl).Value = dcml; }
            catch
            {
                ERR.m_errorCode = -108;
                ERR.m_errorMsg = string.Format("Error: can't set control with value ({0})", dcml);
                return ERR.m_errorCode;
            }
            return ERR.NO_ERROR;
        }

        /// <summary>
        /// Resets ERR and the status line, then parses args into dir, fArg or barg according to
        /// argType. FORCE_TRIG is handled before the config dialog check; every other command goes
        /// to a control of m_RPCConfigDlg or of the form. payloadSize is reused as the result, so
        /// any negative value it holds is returned as the error.
        /// </summary>
        public int UISetConfig(int cmd, byte[] args, int argType)
        {
            int payloadSize = 0, dir = 0;
            float fArg = 0;
            bool barg = false;
            System.Windows.Forms.Control ctl;

            ERR.m_errorCode = ERR.NO_ERROR;
            ERR.m_errorMsg = "";
            G.mainFrm.Status("");

            if (argType == DUAL_INT_FLOAT)	// int dir, float val
            {
                // With DUAL_INT_FLOAT, dir picks the lane or channel and must be 0..4; fArg is the
                // value.
                payloadSize = MyMarshal.ParseArgs(args, ref dir, ref fArg);
                if (payloadSize == ERR.INCORRECT_FORMAT_FOR_COMMAND)
                {
                    // An INCORRECT_FORMAT_FOR_COMMAND result maps to CMDFMTERR, and any other
                    // negative parse result maps to m_CORRUPT_ARGS_ERROR.
                    return (ERR.CMDFMTERR);
                }
                else if (payloadSize < 0)
                {
                    return (ERR.m_CORRUPT_ARGS_ERROR);
                }
                if (dir < 0 || dir > 4)
                {
                    return (ERR.m_BAD_RPC_ARGS);
                }
            }
            else if (argType == SINGLE_FLOAT)	// float val
            {
                payloadSize = MyMarshal.ParseArgs(args, ref fArg);
                if (payloadSize == ERR.INCORRECT_FORMAT_FOR_COMMAND)
                {
                    return (ERR.CMDFMTERR);
                }
                else if (payloadSize < 0)
                {
                    return (ERR.m_CORRUPT_ARGS_ERROR);
                }
            }
            else if (argType == SINGLE_BOOL)	// bool val
            {
                // A bool argument falls back to an int parse when the bool format does not match,
                // and any nonzero int counts as true. For example, an int argument of 5 becomes
                // true.
                payloadSize = MyMarshal.ParseArgs(args, ref barg);
                if (payloadSize == ERR.INCORRECT_FORMAT_FOR_COMMAND)
                {
                    payloadSize = MyMarshal.ParseArgs(args, ref dir); // over loaded for int
                    if (payloadSize == ERR.INCORRECT_FORMAT_FOR_COMMAND)
                    {
                        return (ERR.CMDFMTERR);
                    }
                    barg = (dir != 0);
                }
                if (payloadSize < 0)
                {
                    return (ERR.m_CORRUPT_ARGS_ERROR);
                }
            }
            else if (argType == SINGLE_INT)	// int val
            {
                payloadSize = MyMarshal.ParseArgs(args, ref dir);
                if (payloadSize == ERR.INCORRECT_FORMAT_FOR_COMMAND)
                {
                    return (ERR.CMDFMTERR);
                }
                else if (payloadSize < 0)
                {
                    return (ERR.m_CORRUPT_ARGS_ERROR);
                }
            }
            // The probe trigger works even when no config dialog exists. dir must be 1..4, and the
            // result of SendTrigCmd is returned as it is.
            if (cmd == RPCCmds.FORCE_TRIG)
            {
                if (dir < 1 || dir > 4)
                    return (ERR.RErr(ERR.m_BAD_RPC_ARGS, "The probe trigger command must be between 1 and 4"));
                return (m_inst.SendTrigCmd(dir));
            }
            // All the remaining commands need the config dialog; -174 is returned when it is null.
            if (m_RPCConfigDlg == null)
                return (-174);
            try
            {
                switch (cmd)
                {
                    case RPCCmds.SET_DT_MODE:	// setConfigDataType
                        // DT mode 1 selects combo index 0 and mode 2 selects index 1; any other
                        // value is rejected.
                        if (dir != 1 && dir != 2)
                            return (ERR.m_BAD_RPC_ARGS);
                        if (dir == 1)
                            DTModeComboBox.SelectedIndex = 0;
                        else
                            DTModeComboBox.SelectedIndex = 1;
                        break;
                    case RPCCmds.SET_LANE_CNT:
                        {
                            // Lane count is 1-based against the combo items. For example, dir 2
                            // selects index 1, and dir 0 or a count above the item count is
                            // rejected.
                            int maxStates = LaneCntComboBox.Items.Count;
                            if (dir < 1 | dir > maxStates)
                                return (ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: lane cnt ({0}) is out of the valid range 1 through {1}", dir, maxStates)));
                            LaneCntComboBox.SelectedIndex = dir - 1;
                        }
                        break;
                    case RPCCmds.SET_SUBLINK_COUNT:
                        {
                            // The sublink count is matched against the item values, not the index,
                            // because the available items depend on the current lane count. The
                            // method returns at once on a match.
                            for (int i = 0; i < SubLinkCntComboBox.Items.Count; i++)
                            {
                                if (dir == (int)SubLinkCntComboBox.Items[i])
                                {
                                    SubLinkCntComboBox.SelectedIndex = i;
                                    return ERR.NO_ERROR;
                                }
                            }
                            return (ERR.RErr(ERR.m_BAD_RPC_ARGS, string.Format("Error: sublink count({0}) is invalid for current lane count.", dir)));
                        }
                    case RPCCmds.SET_LP_FREQ:
                        // SetLPFreq reports failure only through ERR.m_errorCode, so that code is
                        // copied into payloadSize for the check at the end.
                        SetLPFreq(fArg, false);
                        payloadSize = ERR.m_errorCode;
                        break;
                    case RPCCmds.SET_HS_SYM_RATE:	// setConfigHSBitRate
                        SetHSBitRate(fArg, false, true);
                        payloadSize = ERR.m_errorCode;
                        break;
                    case RPCCmds.SET_FORCE_TEST_PATTERN:
                        // The checkbox is found by name. A disabled control returns -175 without
                        // writing a message, unlike SetNumericControl.
                        ctl = m_RPCConfigDlg.GetControl("ForceTestPatternCheckBox");
                        if (!ctl.Enabled)
                            return (-175);
                        ((CheckBox)ctl).Checked = barg;
                        break;
                    case RPCCmds.SET_ALL_HS_VOLT_COMMON:
                        ctl = m_RPCConfigDlg.GetControl("AllHSCommonCheckBox");
                        if (!ctl.Enabled)
                            return (-175);
                        ((CheckBox)ctl).Checked = barg;
                        break;
                    case RPCCmds.SET_HS_LOW_VOLT:
                        // The per-lane voltage control is chosen by dir; a null control is
                        // reported by SetNumericControl.
                        ctl = m_RPCConfigDlg.GetHSLowVoltageUpDown(dir);
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_HS_HIGH_VOLT:
                        ctl = m_RPCConfigDlg.GetHSHighVoltageUpDown(dir);
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_LANE_DELAY:
                        ctl = m_RPCConfigDlg.GetDelayUpDown(dir);
                        // Lane delay arrives in seconds and is scaled by 1e12 to match the
                        // control's units.
                        payloadSize = SetNumericControl(ctl, fArg, 1e12f);
                        break;
                    case RPCCmds.SET_LP_LOW_VOLT:
                        ctl = m_RPCConfigDlg.GetControl("LPLowUpDown");
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_LP_HIGH_VOLT:
                        ctl = m_RPCConfigDlg.GetControl("LPHighUpDown");
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_LP_LOW_CONT_THRESH:	// setConfigLP0ContPreamble
                        ctl = m_RPCConfigDlg.GetControl("LP0ContUpDown");
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_LP_HIGH_CONT_THRESH:	// setConfigLP1ContPreamble
                        ctl = m_RPCConfigDlg.GetControl("LP1ContUpDown");
                        payloadSize = SetNumericControl(ctl, fArg);
                        break;
                    case RPCCmds.SET_BTA_WAIT_TIME:
                        ctl = m_RPCConfigDlg.GetControl("BTAWaitTimeUpDown");
                        // BTA wait time and trigger pulse width are scaled by 1e6 before the range
                        // check.
                        payloadSize = SetNumericControl(ctl, fArg, 1e6f);
                        break;
                    case RPCCmds.SET_TRIG_PULSE_WIDTH:
                        ctl = m_RPCConfigDlg.GetControl("TrigPulseWidthUpDown");
                        payloadSize = SetNumericControl(ctl, fArg, 1e6f);
                        break;
                    // An unrecognised command falls through and returns success.
                    default:
                        break;
                }
            }
            catch
            {
                // Any exception in the switch, such as an invalid cast, a null control from
                // GetControl or a float too large for decimal, is reported as m_BAD_RPC_ARGS.
                return (ERR.m_BAD_RPC_ARGS);
            }
            // Only a negative payloadSize is an error; a parse byte count or 0 from the setters
            // counts as success.
            if (payloadSize < 0)
                return payloadSize;
            return ((int)ERR.NO_ERROR);
        }
        #endregion

        #region RPC processing
        /// <summary>
        /// Send requests are routed first. Other commands are filtered while a macro is being
        /// defined; otherwise they run on the UI thread, and the response is marshalled together
        /// with the error message and the current status.
        /// </summary>
        public int ProcessRPCCmd(int cmdCode, byte[] args, ref byte[] resp)
        {
            int rslt = 0;
            // Codes 0x01, 0x02 and 0x04 are VALTAVIK send requests (send, add to list, send with
            // impairments). They bypass macro filtering here, because ProcessRPCSendCmd handles
            // macro recording itself.
            if (cmdCode == 0x01)
            {
                return (ProcessRPCSendCmd(args, ref resp, false, false));
            }
            if (cmdCode == 0x02)
            {
                return (ProcessRPCSendCmd(args, ref resp, false, true));
            }
            if (cmdCode == 0x04)
            {
                return (ProcessRPCSendCmd(args, ref resp, true, false));
            }

            {
                // These UI-only commands keep running normally while a macro is being defined.
                // Every other command must be in the VALTAVIK whitelist below, or it is rejected with
                // -312.
                int[] uiOnlyCmds = { 0x281, 0x282, 0x284, 0x283 };
                // While a macro is being defined, every command outside the UI-only set is either
                // recorded, if it is in the whitelist, or rejected.
                if (m_definingRPCMacro && !uiOnlyCmds.Contains(cmdCode))
                {
                    if (!(new int[] { 0x380, 0x381, 0x480, 0x482, 0x3A0, 0x3A1, 0x3A2, 0x3A3, 0x201, 0x207,
                                      0x181, 0x182, 0x183, 0x184, 0x185, 0x186, 0x187, 0x188, 0x18C, 0x18D,
                                      0x18E, 0x18F, 0x190, 0x191, 0x192, 0x193, 0x194, 0x195, 0x19D, 0x1A0,
                                      0x1A5, 0x1A6, 0x1A9, 0x1AA, 0x1AB }.Contains(cmdCode)))
                        return (ERR.RErr(-312, "Error: non-valtavik command is not allowed in macro"));
                    // The recorded entry is a console Cmd with cmdCode 254 whose nonPktCmd
                    // combines TOKEN_TYPE_DPHY_PARAMETER_TYPE with the RPC code. The raw args are
                    // kept as its payload so they can be replayed later.
                    Cmd consoleCmd = new Cmd();
                    consoleCmd.cmdDef = new CmdDef();
                    GetRPCScriptString(cmdCode, TOKEN_TYPE_RPC_CMD, ref consoleCmd.name);
                    consoleCmd.cmdDef.cmdCode = 254;
                    consoleCmd.cmdDef.nonPktCmd = (TOKEN_TYPE_DPHY_PARAMETER_TYPE | cmdCode);
                    consoleCmd.cmdDef.argCnt = 0;
                    consoleCmd.payload = args;
                    return (RPCMacroAddCmd(consoleCmd));
                }
            }
            // The flags are saved and restored in finally, so a nested call restores the outer
            // caller's values even if the UI handler throws.
            bool savedRPCInProgress = m_RPCInProgress;
            m_RPCInProgress = true;
            bool savedAutoResponse = MsgBox.m_autoResponseEnable;
            MsgBox.m_autoResponseEnable = true;
            try
            {
                object[] param = { cmdCode, args, null };
                // Invoke runs UIProcessRPCCmd synchronously on the UI thread; its out parameter is
                // written back into param[2].
                rslt = (int)this.Invoke(new UICmdDelegate(UIProcessRPCCmd), param);
                // Without a response object, only the error message and status are marshalled;
                // otherwise the response object comes first.
                if (param[2] == null)
                {
                    MyMarshal.MarshalArgs(out resp, ERR.m_errorMsg, G.mainFrm.GetStatus());
                }
                else
                {
                    MyMarshal.MarshalArgs(out resp, param[2], ERR.m_errorMsg, G.mainFrm.GetStatus());
                }
            }
            finally
            {
                m_RPCInProgress = savedRPCInProgress;
                MsgBox.m_autoResponseEnable = savedAutoResponse;
            }
            return rslt;
        }

        /// <summary>
        /// Reads args in this order: an optional name string when add is set; seven ints (command
        /// code, vcVal, BTA, DT mode and three parameters); four more ints when impair is set (PH
        /// CRC, CRC, error byte offset, error mask); one file name string; then any remaining bytes
        /// as the payload.
        /// </summary>
        public int ProcessRPCSendCmd(byte[] args, ref byte[] resp, bool impair, bool add)
        {
            int payloadSize, vcVal, bta, origCmdCode = 0, cmdCode = 0, dtCmd = 0, dtMode;
            int crcVal = -1, phcrcVal = -1, errByteMask = 0, errByteOff = -1;
            int[] i32args = new int[3];
            byte[] payload = null;
            string[] strs;
            string fileName = "", name = "";
            int pos;
            bool savedRPCInProgress = m_RPCInProgress;
            m_RPCInProgress = true;
            bool savedAutoResponse = MsgBox.m_autoResponseEnable;
            MsgBox.m_autoResponseEnable = true;
            try
            {
                if (add)
                {
                    // DecodeStrings returns the stream position after the name, which becomes the
                    // starting offset for the ints.
                    payloadSize = DecodeStrings(args, 0, 1, out strs);
                    if (payloadSize < 0)
                        return (payloadSize);
                    name = strs[0];
                    pos = payloadSize;
                }
                else
                {
                    pos = 0;
                }
                try
                {
                    // BitConverter throws when fewer than four bytes remain; the catch below turns
                    // this into -172.
                    origCmdCode = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    vcVal = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    bta = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    dtMode = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    i32args[0] = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    i32args[1] = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    i32args[2] = BitConverter.ToInt32(args, pos);
                    pos += 4;
                    if (impair)
                    {
                        phcrcVal = BitConverter.ToInt32(args, pos);
                        pos += 4;
                        crcVal = BitConverter.ToInt32(args, pos);
                        pos += 4;
                        errByteOff = BitConverter.ToInt32(args, pos);
                        pos += 4;
                        errByteMask = BitConverter.ToInt32(args, pos);
                        pos += 4;
                    }
                    // The file name string follows the ints; its returned end position marks where
                    // the payload starts.
                    payloadSize = DecodeStrings(args, pos, 1, out strs);
                    if (payloadSize < 0)
                        return (payloadSize);
                    pos = payloadSize;
                    fileName = strs[0];
                    // payload stays null when no bytes follow the file name.
                    int payloadLength = args.Length - pos;
                    if (payloadLength > 0)
                    {
                        payload = new byte[payloadLength];
                        Array.Copy(args, pos, payload, 0, payloadLength);
                    }

                    cmdCode = origCmdCode;

                    // check standard mode in origCmdCode
                    if ((cmdCode & 0xffffff00) == 0x400)
                    {
                        if (!m_isDSI)
                            return (-178);
                        cmdCode = cmdCode & ~0x400;
                    }
                    if ((cmdCode & 0xffffff00) == 0x500)
                    {
                        if (!m_isCSI)
                            return (-178);
                        cmdCode = cmdCode & ~0x500;
                    }

                    // if cmd < 256 it indicates high speed mode data type
                    if (cmdCode < 256)
                    {
                        // For codes below 256, bits 6 and 7 become dtCmd and are cleared from the
                        // code. For example, 0x89 gives dtCmd 2 and code 0x09.
                        dtCmd = (cmdCode >> 6) & 3;
                        cmdCode &= ~0xc0;
                    }
                }
                catch
                {
                    return (-172);
                }
                // The lookup also receives whether a file name was given. When it finds nothing,
                // the chain below maps specific codes to non-packet or alternate definitions, and
                // -173 is returned if none applies.
                CmdDef cd = CmdDefs.FindCmdDef(cmdCode, fileName != "", m_standard);
                if (cd == null)
                {
                    if (cmdCode == 0x102)	// LP Speed
                        cd = CmdDefs.FindNonPktCmdCmdDef(2);
                    else if (cmdCode == 0x10e)
                        cd = CmdDefs.FindNonPktCmdCmdDef(12);
                    else if (cmdCode == 0x104)	// Lane Count
                        cd = CmdDefs.FindNonPktCmdCmdDef(4);
                    else if (cmdCode == 0x105)	// Force Test Pattern Mode
                        cd = CmdDefs.FindNonPktCmdCmdDef(5);
                    else if (cmdCode == 0x106)	// All high-speed common mode
                        cd = CmdDefs.FindNonPktCmdCmdDef(6);
                    else if (cmdCode == 0x107)	// HS low voltage level
                        cd = CmdDefs.FindNonPktCmdCmdDef(7);
                    else if (cmdCode == 0x109)
                        cd = CmdDefs.FindNonPktCmdCmdDef(9);
                    else if (cmdCode == 0x114)	// write config reg
                        cd = CmdDefs.FindNonPktCmdCmdDef(20);
                    else if (cmdCode == 0x11e)	// write big config reg
                        cd = CmdDefs.FindNonPktCmdCmdDef(BUTTON_COUNT);
                    else if (cmdCode == 0x11f)	// write big config reg using pkt value
                        cd = CmdDefs.FindNonPktCmdCmdDef(31);
                    else if (cmdCode == 0x110)	// Trigger pulse width
                        cd = CmdDefs.FindNonPktCmdCmdDef(16);
                    else if (cmdCode == 0x113)	// Sub Link Count
                        cd = CmdDefs.FindNonPktCmdCmdDef(19);
                    else if (cmdCode == 0x112)	// Profiling Trigger Pulse
                        cd = CmdDefs.FindNonPktCmdCmdDef(18);
                    else if (cmdCode == 0x115)	// Read config reg
                        cd = CmdDefs.FindNonPktCmdCmdDef(21);
                    else if (cmdCode == 0x120)	// 3D Cmd
                        cd = CmdDefs.FindNonPktCmdCmdDef(TOKEN_TYPE_3D_MODE);
                    else if (cmdCode == 0x121)	// read big config reg
                        cd = CmdDefs.FindNonPktCmdCmdDef(33);
                    else if (cmdCode == 0x108)
                        cd = CmdDefs.FindNonPktCmdCmdDef(8);
                    else if (cmdCode == 0x10b)  // Profiling Clock Delay
                        cd = CmdDefs.FindNonPktCmdCmdDef(22);
                    else if (cmdCode == 0x10c)
                        cd = CmdDefs.FindNonPktCmdCmdDef(23);
                    else if (cmdCode == 0x10d)
                        cd = CmdDefs.FindNonPktCmdCmdDef(24);
                    else if (cmdCode == 0x119)
                        cd = CmdDefs.FindNonPktCmdCmdDef(25);
                    else if (cmdCode == 0x11a)
                        cd = CmdDefs.FindNonPktCmdCmdDef(26);
                    else if (cmdCode == 0x11b)
                        cd = CmdDefs.FindNonPktCmdCmdDef(27);
                    else if (cmdCode == 0x1fb)  // ignoreButtonErrors
                        cd = CmdDefs.FindNonPktCmdCmdDef(28);
                    else if (cmdCode == 0x10a)
                        cd = CmdDefs.FindNonPktCmdCmdDef(10);
                    else if (cmdCode == 0x1fd)	// Tune Mode
                        cd = CmdDefs.FindCmdDef(0xfa, m_standard);
                    else if (cmdCode == 0x1fc)	// UI Message
                        cd = CmdDefs.FindCmdDef(0xFC, m_standard);
                    else if (cmdCode == 0x1fa)	// 3D Cmd Packet
                        cd = CmdDefs.FindCmdDef(0xF3, m_standard);
                    if (cd == null)
                        return (-173);
                }
                DCSCmdDef cd2 = null;
                // The DCS lookups mask only the data-type bits of origCmdCode, keeping any 0x4xx
                // or 0x5xx prefix, and use vcVal as the DCS key. An unknown DCS entry returns
                // -180.
                int originalCmdCodeMask = ~0xc0;    // mask out data type
                if ((origCmdCode & originalCmdCodeMask) == RPCDefs.DCS_LONG_WRITE)
                {
                    cd2 = CmdDefs.FindLongWriteDCSCmdDef(vcVal);
                    if (cd2 == null)
                        return (-180);
                }
                else if ((origCmdCode & originalCmdCodeMask) == RPCDefs.DCS_READ)
                {
                    cd2 = CmdDefs.FindReadDCSCmdDef(vcVal);
                    if (cd2 == null)
                        return (-180);
                }
                else if ((origCmdCode & originalCmdCodeMask) == RPCDefs.DCS_SHORT_WRITE)
                {
                    cd2 = CmdDefs.FindShortWriteDCSCmdDef(vcVal);
                    if (cd2 == null)
                        return (-180);
                }
                {
                    Cmd cmd = new Cmd();
                    cmd.name = "RPC Command";
                    if (add)
                        cmd.name = name;
                    cmd.BTA = (bta != 0);
                    cmd.cmdDef = cd;
                    cmd.fileName = fileName;
                    cmd.macroList = null;
                    cmd.DTMode = dtMode;
                    {
                        cmd.payload = payload;
                    }
                    cmd.hdrSetFlags = 0;
                    // A negative impairment field means it is not set. Each field that is set
                    // turns on its flag: 4 for PH CRC, 8 for CRC, 16 for the error byte offset and
                    // mask.
                    if (impair)
                    {
                        if (crcVal >= 0)
                        {
                            cmd.hdrSetFlags |= 8;
                            cmd.customCRC = crcVal;
                        }
                        if (phcrcVal >= 0)
                        {
                            cmd.hdrSetFlags |= 4;
                            cmd.customPHCRC = phcrcVal;
                        }
                        if (errByteOff >= 0)
                        {
                            cmd.hdrSetFlags |= 16;
                            cmd.errByteMask = errByteMask;
                            cmd.errByteOff = errByteOff;
                        }
                    }
                    // SetDCSCmdDef must run before FillCmdArgs, because the DCS branches of
                    // FillCmdArgs read cmd.dcsCmdDef.
                    SetDCSCmdDef(cmd, cd2);
                    FillCmdArgs(origCmdCode, cmd, dtCmd, i32args);
                    // Recording a macro takes precedence over add, and add takes precedence over
                    // sending. Sending runs SendCommand synchronously on the UI thread.
                    if (m_definingRPCMacro)
                    {
                        RPCMacroAddCmd(cmd);
                    }
                    else if (add)
                    {
                        RPCAddCmd(cmd, true);
                    }
                    else
                    {
                        this.Invoke(new UISendValtavikCmdDelegate(SendCommand), new object[] { cmd });
                    }
                    // The response holds the error message and status, and the return value is
                    // whatever ERR.m_errorCode the chosen path left behind.
                    MyMarshal.MarshalArgs(out resp, ERR.m_errorMsg, G.mainFrm.GetStatus());
                    return (ERR.m_errorCode);
                }
            }
            finally
            {
                m_RPCInProgress = savedRPCInProgress;
                MsgBox.m_autoResponseEnable = savedAutoResponse;
            }
        }

        /// <summary>
        /// Lets ProcessRPCSendCmd run SendCommand on the UI thread through Invoke.
        /// </summary>
        public delegate void UISendValtavikCmdDelegate(Cmd cmd);

        /// <summary>
        /// Builds the display strings in cmd.argVals. The first 10 slots are cleared, and slot 0
        /// gets VC, which receives dtCmd from ProcessRPCSendCmd. A "Params[]" argument gets the
        /// payload as hex, and argInx keeps that slot from being overwritten by the code-specific
        /// formatting that follows.
        /// </summary>
        public int FillCmdArgs(int origCmdCode, Cmd cmd, int VC, int[] param)
        {
            int mask, argInx;
            bool isDSC;
            for (int j = 0; j < 10; j++)
                cmd.argVals[j] = "";
            cmd.argVals[0] = VC.ToString();

            // process Params[] argument
            argInx = -1;
            if (cmd.cmdDef != null && cmd.payload != null)
            {
                for (int i = 0; i < cmd.cmdDef.argNames.Length; i++)
                {
                    if (cmd.cmdDef.argNames[i] == "Params[]")
                    {
                        argInx = i;
                        int length = cmd.payload.Length;
                        // At most 1000 payload bytes are shown, each written as "XXh ". For
                        // example, bytes 0x0A and 0xFF give "0Ah FFh ".
                        if (length > 1000)
                            length = 1000;
                        string storeParam = "";
                        for (int j = 0; j < length; j++)
                        {
                            storeParam = storeParam + cmd.payload[j].ToString("X2") + "h ";
                        }
                        cmd.argVals[i] = storeParam;
                    }
                }
            }
            if (origCmdCode == 0x1fc || origCmdCode == 0x1fa || origCmdCode == 0x10a || origCmdCode == 0x108 ||
                origCmdCode == 0x110 || origCmdCode == 0x119 || origCmdCode == 0x11a ||
                origCmdCode == 0x11b || origCmdCode == 0x120 || origCmdCode == 0x11f || origCmdCode == 0x11e)
            {
                // This group writes the three parameters as hex into slots 0..2, overwriting the
                // VC text in slot 0; for example, 26 becomes "1Ah".
                if (argInx != 0)
                    cmd.argVals[0] = param[0].ToString("X") + "h";
                if (argInx != 1)
                    cmd.argVals[1] = param[1].ToString("X") + "h";
                if (argInx != 2)
                    cmd.argVals[2] = param[2].ToString("X") + "h";
                return (ERR.NO_ERROR);
            }
            if (origCmdCode == 0x109 || origCmdCode == 0x114 || origCmdCode == 0x113 || origCmdCode == 0x112)
            {
                // param[0] is divided by 1000, so 2500 shows as "2.5". param[1] is shown as
                // four-digit hex, so 26 shows as "001Ah".
                cmd.argVals[0] = (param[0] / 1000.0).ToString();
                cmd.argVals[1] = param[1].ToString("X4") + "h";
                cmd.argVals[2] = param[2].ToString();
                return (ERR.NO_ERROR);
            }
            if (origCmdCode == 0x10b || origCmdCode == 0x10c || origCmdCode == 0x10d)
            {
                // The same param[0] hex value fills slots 0..3, and param[1] goes into slot 4 as a
                // decimal.
                for (int j = 0; j < 4; j++)
                {
                    cmd.argVals[j] = param[0].ToString("X") + "h";
                }
                cmd.argVals[4] = param[1].ToString();
                return (ERR.NO_ERROR);
            }

            // HS Data Type
            mask = ~0xc0 /* mask out data type */;
            // The data-type bits are masked so that the DSI switch compares the base code.
            origCmdCode = origCmdCode & mask;
            isDSC = false;
            if (m_isDSI)
            {
                // This switch applies only in DSI mode. The DCS writes return early with the DCS
                // command in slot 1; the generic and other listed codes set isDSC.
                switch (origCmdCode)	// these cmd codes will have 3 arg values.  Indicate there are actually 2 + num DSC cmds
                {
                    case 0x1f5: // setMaxRetDataSizeCmd
                        isDSC = true;
                        break;
                    case 0x1f7: // sendCmdQCmd
                        isDSC = true;
                        break;
                    case RPCDefs.GENERIC_SHORT_WRITE:
                        isDSC = true;
                        break;
                    case RPCDefs.GENERIC_READ:
                        isDSC = true;
                        break;
                    case RPCDefs.DCS_SHORT_WRITE:
                        cmd.argVals[1] = cmd.dcsCmdDef.DCSCmd.ToString();
                        cmd.argVals[2] = param[0].ToString();
                        return (ERR.NO_ERROR);
                    case RPCDefs.DCS_LONG_WRITE:
                        cmd.argVals[1] = cmd.dcsCmdDef.DCSCmd.ToString();
                        cmd.argVals[2] = param[0].ToString();
                        cmd.argVals[3] = param[1].ToString();
                        cmd.argVals[4] = param[2].ToString();
                        return (ERR.NO_ERROR);
                    default:
                        break;
                }
            }

            // standard 3 parameter command
            if (isDSC)
            {
                // param[0] is a byte count: 0 shows nothing, 1 shows the low byte of param[1], and
                // 2 or more adds the low byte of param[2]. For example, (2, 0x105, 7) gives "5 7".
                if (param[0] > 0)
                {
                    cmd.argVals[1] = (param[1] & 0xff).ToString();
                    if (param[0] > 1)
                        cmd.argVals[1] += " " + (param[2] & 0xff).ToString();
                }
                return (ERR.NO_ERROR);
            }
            // The default layout puts the three parameters in slots 1..3 as decimals, skipping the
            // Params[] slot.
            if (argInx != 1)
                cmd.argVals[1] = param[0].ToString();
            if (argInx != 2)
                cmd.argVals[2] = param[1].ToString();
            if (argInx != 3)
                cmd.argVals[3] = param[2].ToString();
            return (ERR.NO_ERROR);
        }

        #endregion
        #region String Handling
        /// <summary>
        /// A params-array overload that forwards to the array form below.
        /// </summary>
        public int EncodeStrings(out byte[] encodedData, bool encodeStringCnt, params string[] args)
        {
            return (EncodeStrings(args, encodeStringCnt, out encodedData));
        }

        /// <summary>
        /// Sizes the buffer before writing: 4 bytes for the count, plus, for each string, its ASCII
        /// bytes and BinaryWriter's 7-bit length prefix. A 127-byte string takes 1+127 bytes and a
        /// 200-byte string takes 2+200. The 4 count bytes are reserved even when the count is not
        /// written, and in that case they stay zero at the end.
        /// </summary>
        public int EncodeStrings(string[] args, bool encodeStringCnt, out byte[] encodedData)
        {
            int length = 4;
            foreach (string s in args)
            {
                int byteCnt = Encoding.ASCII.GetByteCount(s);
                length += 1 + byteCnt;
                for (int n = byteCnt >> 7; n > 0; n >>= 7)
                    length++;
            }
            try
            {
                // The MemoryStream wraps the fixed array and cannot grow, so writing past its
                // length throws; any exception gives -1 and a null buffer.
                encodedData = new byte[length];
                using (MemoryStream ms = new MemoryStream(encodedData))
                {
                    using (BinaryWriter bw = new BinaryWriter(ms, Encoding.ASCII))
                    {
                        if (encodeStringCnt)
                            bw.Write(args.Length);
                        foreach (string s in args)
                        {
                            bw.Write(s);
                        }
                    }
                }
            }
            catch
            {
                encodedData = null;
                return (-1);
            }
            return (0);
        }

        /// <summary>
        /// Reads strings starting at startPos; a stringCnt of 0 means a 4-byte count is read first.
        /// It returns the stream position after the last string, which callers use as the next
        /// offset, or -1 on any failure, such as a truncated buffer.
        /// </summary>
        public int DecodeStrings(byte[] data, int startPos, int stringCnt, out string[] args)
        {
            args = null;
            try
            {
                using (MemoryStream ms = new MemoryStream(data))
                {
                    ms.Seek(startPos, SeekOrigin.Begin);
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        if (stringCnt == 0)
                            stringCnt = br.ReadInt32();
                        args = new string[stringCnt];
                        for (int j = 0; j < stringCnt; j++)
                        {
                            args[j] = br.ReadString();
                        }
                        return ((int)ms.Position);
                    }
                }
            }
            catch
            {
                return (-1);
            }
        }
        #endregion
    }
}
