/*
 * Part of a Windows Forms class for a command editing form: it holds the per-standard command
 * lists, button assignments, link and timing settings and macro state, and saves and restores
 * them. XferCfgSettings and XferAppSettings each run one fixed sequence of cfg.Xfer calls that
 * serves both saving and loading, with cfg.m_write telling the two apart. On load,
 * UpdateCmdsVersion passes the command lists through UpdateCmdVersion to rewrite older names and
 * argument layouts. The constructor only builds controls and seeds a few flags; Init then takes
 * the shared objects from G, rebuilds the lists, wires the argument controls, fills the form under
 * m_lock and hooks up the timers. ConfigWriteMemory round-trips six write-memory fields through a
 * modal dialog.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using BelriTia;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using CPhyGenCtlRPC;
using System.Threading;
    
namespace CPhyGen {
    partial class CPhyGenForm : System.Windows.Forms.Form {
        
        public const int OPT_ONE_CHUNK_PER_PACKET = 100;

        public const string UNASSIGNED = "<unassigned>";

        /// <summary>
        /// Config files whose stored version is below this value are read through the legacy branch
        /// of XferCfgSettings; the writer stores 60, so freshly saved files always take the current
        /// branch.
        /// </summary>
        public const int CMD_FILE_VERSION = 50;
         
        public const string AssignCurCmdString = "Assign Current Cmd";
        public const string RemAsnString = "Remove Assignment";
        public const string RemAllAsnOnPageString = "Remove All Assignments on Current Cmd Page";
        public const string RemAllAsnString = "Remove All Assignments on All Cmd Pages";
        public const string ViewCurCmdString = "View Current Cmd";
        public const string EditCurCmdString = "Edit Current Cmd";
        public const string SetTooltipString = "Set Button Tooltip";
        
        public const int BUTTON_PAGES = 4;
        public const int BUTTON_COUNT = 30;
        /// <summary>
        /// 4 pages times 30 buttons gives 120 slots, which is the length of every button name and
        /// tag array and of m_cmdButtonsAllPages.
        /// </summary>
        public const int BUTTON_TOTAL_COUNT = (BUTTON_PAGES * BUTTON_COUNT);
        public const int BUTTON_HMARGIN = 10;
        public const int BUTTON_HGAP = 5;
        public const int BUTTON_VMARGIN = 10;
        public const int BUTTON_VGAP = 5;
        
        public const string NEW_CMD_NAME = "<New Cmd>";
        
        /// <summary>
        /// Both references are copied from G in Init and stay null until Init has run.
        /// </summary>
        internal DSIToPG m_dsiToPG;
        internal CPhyGenInst m_inst;

        private bool m_sendingCmd;
        private int m_scriptNestLevel;
        private bool m_setupSinceLastCmd;
        private Cmd m_previousCmd;
        public bool m_previousCmdIsVideo;
        public double m_previousCmdHSBitRate;
        public bool m_errorConnection;
        public bool m_enableEoTp;
        public bool m_loopInHSOnly;
        public bool m_disableEventTimeout;
        public bool m_sortCmdList;
        public bool m_insertOK;
        public bool m_loop;
        public bool m_autoSendPPS;
        public bool m_runPGOnExtEvt;
        public bool m_rawIsBayer;
        public bool m_discardDuringInsert;
        public bool m_enableHoldLastSymbolTestMode;
        public bool m_scramble;
        public bool m_suppressStopPGMsg;
        public bool m_suppressDiscardCmdMsg;
        public bool m_suppressDiscardTimingMsg;
        public bool m_dontAskForMacroCompCmdNames;
        public int m_bayerType;
        public int m_standard;
        public bool m_isCSI;
        public bool m_wmQuantToLineLenMultiple;
        public double m_wmPartInterval;
        public int m_wmRGBBitOrder;
        public bool m_sortFrameTimings;
        public bool m_sortCPhyTimings;
        public bool m_sortDSCConfigs;
        private bool m_lock;
        private bool m_initialized;
        private bool m_abortEnabledProcessing;

        // form controls...
        private System.ComponentModel.IContainer components;
        private VScrollBar vScrollBar1;
        private CheckBox cursor1Check;
        private CheckBox cursor2Check;
        private Label CmdNameLabel;
        private Button SaveButton;
        private Button EditCmdListButton;
        private ComboBox CmdNameCombo;
        private Panel ControlPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private MyTextBox FileNameTextBox;
        private Label label2;
        private Label label4;
        private Label ArgLabel1;
        private MyComboBox PktTypeCombo;
        private Label ArgLabel2;
        private Label ArgLabel3;
        private Label ArgLabel4;
        private Label ArgLabel5;
        private Label ArgLabel6;
        private Label ArgLabel7;
        private Button BrowseButton;
        private ComboBox DCSCmdCombo;
        private MyTextBox Arg1TextBox;
        private MyTextBox Arg2TextBox;
        private MyTextBox Arg3TextBox;
        private MyTextBox Arg4TextBox;
        private MyTextBox Arg5TextBox;
        private MyTextBox Arg6TextBox;
        private MyTextBox Arg7TextBox;
        private Label label3;
        private ComboBox BTACombo;
        private Button SendButton;
        private MyTextBox Arg10TextBox;
        private MyTextBox Arg8TextBox;
        private MyTextBox Arg9TextBox;
        private Label ArgLabel8;
        private Label ArgLabel9;
        private Label ArgLabel10;
        private MyTextBox LPFreqTextBox;
        private Label label5;
        private ComboBox DTModeComboBox;
        private Label label7;
        private MyTextBox HSBitRateTextBox;
        private Label label6;
        private Label label8;
        private ComboBox LaneCntComboBox;
        private Button ConfigButton;
        private Button TimingConfigButton;
        private Button MacroButton;
        private Label CmdModifiedLabel;
        private Button StopPGButton;
        private ListBox MacroListBox;
        private Button DeleteMacroCmdButton;
        private Button DownMacroCmdButton;
        private Button UpMacroCmdButton;
        private Label label9;
        private Button ClearMacroCmdButton;
        private Button RestartButton;
        private Button ResetStatusButton;
        private Label PGRunningLabel;
        private Panel panel2;
        private Label ContentionLabel;
        private Label DataLabel;
        private Label label10;
        private ComboBox CmdDTModeCombo;
        private Label DUTRespLabel;
        private Label DUTResp2Label;
        private CheckBox Arg1CheckBox;
        private CheckBox Arg2CheckBox;
        private CheckBox Arg3CheckBox;
        private CheckBox Arg4CheckBox;
        private CheckBox Arg5CheckBox;
        private CheckBox Arg6CheckBox;
        private CheckBox Arg7CheckBox;
        private CheckBox Arg8CheckBox;
        private CheckBox Arg9CheckBox;
        private CheckBox Arg10CheckBox;
        private Button ViewDUTResponseButton;
        private CustomTabControl ButtonTabControl;
        private TabPage CmdPage1;
        private TabPage CmdPage2;
        private TabPage CmdPage3;
        private TabPage CmdPage4;
        private Button GetDUTRespButton;
        private Button TrigEvtButton;
        private CustomTabControl CtlTabControl;
        private TabPage ConfigPage;
        private TabPage MacroPage;
        private Button RenameMacroCmdButton;
        private Button HostEvtButton;
        private Label HSBitRateLabel;
        private ComboBox SubLinkCntComboBox;
        private ComboBox comboBox1;
        private Label label11;
        private Label MacroStatusLabel;



        //*** Methods



        public void SetDisableEventTimeout(bool disable) {
            m_disableEventTimeout = disable;
            // Besides storing the flag, this sets m_needSetupPG, so any code that checks that flag
            // sees a pending setup after this call.
            m_needSetupPG = true;
        }

        public string m_lastCmdName = ""; // used for edit and file commands

        /// <summary>
        /// Starts true, so a setup is pending before any setting has been changed.
        /// </summary>
        private bool m_needSetupPG = true;
        private bool m_globalCtlEnable = true;

        public bool m_hsBitRateTextBoxEnable = true;
        public int m_maxLanes = 4;
        public bool m_singlePktPerHSBurst = true;
        public bool m_allowImageRescaling = true;
        public bool m_enableVideoModeInMacro = true;
        public int m_dupFrameCnt = 1;
        public bool m_isDSI = true;
        public bool m_wmPartEnable = true;
        public int m_wmVideoFormat = 4;
        public int m_wmPartLen = 64000;

        public int m_cmdTimeoutInMs = 500; // max is 8191 ms
        public int m_subLinkCnt = 1;        
        public int m_laneCnt = 1;
        public int m_DTMode = 1;
        public double m_hsBitRate = 100.0e6;
        public double m_lpClkFreq = 10.0e6;
        public HWConfig m_pgConfig = new HWConfig();

        private FrameTiming m_frameTiming = new FrameTiming();
        /// <summary>
        /// The current frame timing and the list of defined timings are both persisted by
        /// XferAppSettings, and on load the current one is reapplied through SetFrameTiming.
        /// </summary>
        private List<FrameTiming> m_definedFrameTimings = new List<FrameTiming>();
        
        /// <summary>
        /// Built with the same 100e6 and 10e6 rates that m_hsBitRate and m_lpClkFreq default to, so
        /// the initial timing agrees with the initial link settings.
        /// </summary>
        private CPhyTiming m_CPhyTiming = new CPhyTiming("", 100.0e6, 10.0e6);
        private List<CPhyTiming> m_definedCPhyTimings = new List<CPhyTiming>();
        
        /// <summary>
        /// The DSC configuration and its defined list are persisted only in app settings of version
        /// 2 or later.
        /// </summary>
        public DSCConfig m_DSCConfig = new DSCConfig();
        public List<DSCConfig> m_definedDSCConfigs = new List<DSCConfig>();

        public string m_updateStatusHdr = "";

        private Stack<bool> m_abortEnableStack = new Stack<bool>();

        /// <summary>
        /// Holds the current command for the macro being edited/viewed.
        /// </summary>
        private Cmd m_saveCmd = new Cmd();
        
        public bool m_modified = false; // last saved or sent
        public bool m_cmdModified = false; // Assign Cmd might have been done

        /// <summary>
        /// Init gives both timers their Tick handlers and intervals (1000 ms and 1 ms), but the
        /// code here does not start either of them.
        /// </summary>
        public System.Windows.Forms.Timer m_statusTimer = new System.Windows.Forms.Timer();
        public System.Windows.Forms.Timer m_eventTimer = new System.Windows.Forms.Timer();

        // lists of commands...
        // Currently these are stored in the order the commands come from the GUI...
        //   at save time the lists could be sorted or new selection commands added to define
        //   the order, and possibly a selection command to define the ordering. 
        //   Row ordering may help help prioritization of commands.
        private List<Cmd> m_DSICmdList = new List<Cmd>();
        /// <summary>
        /// Each of the three standards keeps its own command list, button name array and button tag
        /// array; XferCfgSettings persists the lists and the name arrays but not the tag arrays.
        /// </summary>
        private List<Cmd> m_CSICmdList = new List<Cmd>();
        private List<Cmd> m_GenericCmdList = new List<Cmd>();

        private List<Cmd> m_curCmdList = new List<Cmd>();
        
        public string[] m_DSIButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
        public string[] m_DSIButtonTags = new string[BUTTON_TOTAL_COUNT];
        public string[] m_CSIButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
        public string[] m_CSIButtonTags = new string[BUTTON_TOTAL_COUNT];
        public string[] m_GenericButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
        public string[] m_GenericButtonTags = new string[BUTTON_TOTAL_COUNT];
        
        private ContextMenuStrip m_cmdButtonStrip = new ContextMenuStrip();
        
        // control tooltips...
        private ToolTip m_toolTip = new ToolTip();
        
        // cmd buttons...
        private Button[] m_cmdButtonsAllPages = new Button[BUTTON_TOTAL_COUNT];

        /// <summary>
        /// Holds last button explicitly pressed
        /// </summary>
        private Button m_currentButton = null;

        /// <summary>
        /// Sizes the three argument control arrays below, one slot per argument text box, check box
        /// and label.
        /// </summary>
        public const int MAX_ARGS = 10;

        /// <summary>
        /// Filled in Init from the ten numbered argument controls, so index a holds the controls
        /// for argument a + 1.
        /// </summary>
        private MyTextBox[] m_textBoxes = new MyTextBox[MAX_ARGS];
        private CheckBox[] m_checkBoxes = new CheckBox[MAX_ARGS];
        private Label[] m_labels = new Label[MAX_ARGS];
        
        /// <summary>
        /// Number of user frame boxes provided.
        /// </summary>
        public const int USER_FRAME_CNT = 4;
        private FrameData[] m_userFrames = new FrameData[USER_FRAME_CNT];

        public string m_macroEditName = "";
        public bool m_showNote = true;
       
        /// <summary>
        /// Async current cmd list so can't fiddle with macro command lists during 
        /// macro transmission.
        /// </summary>
        private List<List<Cmd>> m_macroList = new List<List<Cmd>>();

        /// <summary>
        /// Member to disable compression in setup packets. This provides a work around for 
        /// a test system bug where the 6-bit max chunk bits piggy backs on the predictor type.
        /// 
        /// Systems which can transmit setup packets can send compressed image packets by 
        /// using this member to force the predictor type to 1.
        /// </summary>
        public bool m_compressExceptionUsePred1 = false;

        /// <summary>
        /// True if the we are under macro execution
        /// </summary>
        /// 
        public bool m_macro = false; // used now in SendPkt to prevent MacroCmdList updates - Stop can still come in during macro and it clears the macro list

        /// <summary>
        /// True if recording or executing a macro that provides an RPC function interface.
        /// </summary>
        public bool m_definingRPCMacro = false;

        /// <summary>
        /// true if Macro defined...will execute the last one define.
        /// </summary>
        public bool m_macroChanged = false;

        /// <summary>
        /// Single-bit values, so several can be combined with | and tested with &amp;.
        /// </summary>
        public const int SCRIPT_PARAM_MASK_DT_MODE = 0x00000001;
        public const int SCRIPT_PARAM_MASK_HS_SYM_RATE = 0x00000002;
        public const int SCRIPT_PARAM_MASK_LP_FREQ = 0x00000004;
        public const int SCRIPT_PARAM_MASK_LANE_CNT = 0x00000008;
        public const int SCRIPT_PARAM_MASK_PG_CONFIG = 0x00000010;
        public const int SCRIPT_PARAM_MASK_ENABLE_CMD_INSERTION = 0x00000040;
        public const int SCRIPT_PARAM_MASK_LOOP_COMMANDS = 0x00000080;
        public const int SCRIPT_PARAM_MASK_ENABLE_EOT_PKTS = 0x00000100;
        public const int SCRIPT_PARAM_MASK_ENABLE_WM_PARTITIONING = 0x00000200;
        public const int SCRIPT_PARAM_MASK_DISABLE_EVENT_TIMEOUT = 0x00000400;
        public const int SCRIPT_PARAM_MASK_SEND_SINGLE_PKT_PER_HS_BURST = 0x00000800;
        public const int SCRIPT_PARAM_MASK_WAIT_ON_EXTERNAL_EVENT_TO_START = 0x00002000;
        public const int SCRIPT_PARAM_MASK_ALLOW_IMAGE_RESCALING = 0x00008000;
        public const int SCRIPT_PARAM_MASK_ALWAYS_USE_PREDICTOR1_FOR_COMPRESSION = 0x00020000;
        public const int SCRIPT_PARAM_MASK_DISCARD_DURING_INSERT = 0x00040000;
        public const int SCRIPT_PARAM_MASK_ENCODE_RAW_FORMAT_AS_BAYER = 0x00080000;

        /// <summary>
        /// Also single-bit values, one per token category, so categories can be combined into one
        /// mask.
        /// </summary>
        public const int TOKEN_TYPE_SUBLINK = 0x1;
        public const int TOKEN_TYPE_DT_MODE = 0x2;
        public const int TOKEN_TYPE_VALTAVIK_STANDARD = 0x4;
        public const int TOKEN_TYPE_MASTER = 0x8;
        public const int TOKEN_TYPE_3D_PARAM = 0x10;
        public const int TOKEN_TYPE_3D_MODE = 0x20;
        public const int TOKEN_TYPE_3D_FORMAT = 0x40;
        public const int TOKEN_TYPE_OPTION = 0x80;
        public const int TOKEN_TYPE_IMAGE_DECODE_FORMAT = 0x100;
        public const int TOKEN_TYPE_CONTENTION_TYPE = 0x200;
        public const int TOKEN_TYPE_VALTAVIK_STANDARD_OFFSET = 0x400;
        public const int TOKEN_TYPE_CPHY_PARAMETER_TYPE = 0x800;
        public const int TOKEN_TYPE_DPHY_PARAMETER_TYPE = 0x1000;
        public const int TOKEN_TYPE_CPHY_SEQ_TYPE = 0x2000;
        public const int TOKEN_TYPE_TRIG_CMD_TYPE = 0x4000;
        public const int TOKEN_TYPE_BLANKING_MODE = 0x8000;
        public const int TOKEN_TYPE_SEND_VALTAVIK_CMD = 0x10000;
        public const int TOKEN_TYPE_LR_ORDER = 0x20000;
        public const int TOKEN_TYPE_WM_RGB_BIT_ORDER = 0x40000;
        public const int TOKEN_TYPE_RPC_CMD = 0x100000;

        /// <summary>
        /// True if we are reading command script from the file, false if we are within a script.
        /// </summary>
        private bool m_runningScript = false;

        /// <summary>
        /// Script record file name...when not null script recording is on.
        /// </summary>
        private string m_scriptRecordFn = null;

        /// <summary>
        /// RPC Server
        /// </summary>
        private CPhyGenCtlRPC.RPCServer m_RPCServer;

        /// <summary>
        /// RPC Port
        /// </summary>
        private int m_RPCPort;

        /// <summary>
        /// RPC Enable
        /// </summary>
        private bool m_RPCEnable = false;

        /// <summary>
        /// True if currently executing an RPC command (used to disable some GUI operations
        /// which use the communication link).
        /// </summary>
        private bool m_RPCInProgress = false;

        private ConfigDlg m_RPCConfigDlg;

        /// <summary>
        /// List of mac. Index 0 is the new macro being defined.
        /// </summary>
        //  We are storing the Cmd with the cmdChecked state so reflecting the state at the time the macro
        //   was defined...each macro will be a list of checked commands.
        private List<Cmd> m_macroCmdList;
        
        private List<Cmd> m_macroROCmdList;

        /// <summary>
        /// This represents the command which defines an RPC entry point into a macro.
        /// </summary>
        private Cmd m_RPCMacro = null;

        /// <summary>
        /// Argument shape codes: -1 for no arguments and 0 through 6 for the layouts their names
        /// describe.
        /// </summary>
        public const int NO_ARGS = -1;
        public const int DUAL_INT_FLOAT = 0;
        public const int SINGLE_FLOAT = 1;
        public const int SINGLE_BOOL = 2;
        public const int SINGLE_INT = 3;
        public const int SINGLE_STRING = 4;
        public const int DUAL_INT = 5;
        public const int DUAL_STRING = 6;
 
        /// <summary>
        /// Moves the three command lists and their button name arrays to or from cfg. Loading also
        /// upgrades older command definitions and rebuilds form state, and both directions leave
        /// m_modified false.
        /// </summary>
        public void XferCfgSettings(SerialCfg cfg) {

            // On save, 60 is written, which is at or above CMD_FILE_VERSION; on load, the value
            // read from the file decides which branch below is used.
            int fileVer = 60; // replaced when the file is read
            if (cfg.m_write) {
                // Runs before anything is serialized, so whatever it changes in the button data is
                // already in place when the lists are written.
                ExchangeButtonCmds(false);
            }
            cfg.Xfer(ref fileVer);
            
            // Legacy layout: button assignments were stored as lists of Cmd objects instead of
            // name arrays. Version 1 holds only DSI data, version 2 adds CSI and version 3 or
            // later adds the generic list, so any list missing from an older file keeps its
            // current contents.
            if (fileVer < CMD_FILE_VERSION) {
                
                List<Cmd> tempButtonCmds1 = null;
                List<Cmd> tempButtonCmds2 = null;
                List<Cmd> tempButtonCmds3 = null;
       
                cfg.m_fmt.Binder = new GenericBinder(); // this will supply the old CmdItem and CmdList objects for compatiblity
                cfg.Xfer(ref m_DSICmdList);
                cfg.Xfer(ref tempButtonCmds1);
                // Only command names are kept: the non-null entry at position c names the command
                // for button slot c, and null entries leave that slot unchanged.
                for(int c=0; c < tempButtonCmds1.Count; c++) {
                    if (tempButtonCmds1[c] != null) {
                        m_DSIButtonCmdNames[c] = tempButtonCmds1[c].name;
                    }
                }
                if (fileVer > 1) {
                    cfg.Xfer(ref m_CSICmdList);
                    cfg.Xfer(ref tempButtonCmds2);
                    for(int c=0; c < tempButtonCmds2.Count; c++) {
                        if (tempButtonCmds2[c] != null) {
                            m_CSIButtonCmdNames[c] = tempButtonCmds2[c].name;
                        }
                    }
                }
                if (fileVer > 2) {
                    cfg.Xfer(ref m_GenericCmdList);
                    cfg.Xfer(ref tempButtonCmds3);
                    for(int c=0; c < tempButtonCmds3.Count; c++) {
                        if (tempButtonCmds3[c] != null) {
                            m_GenericButtonCmdNames[c] = tempButtonCmds3[c].name;
                        }
                    }
                }
            }
            else {

                // Current layout: each command list is followed by its button name array, and
                // writing and reading must keep this exact order.
                cfg.Xfer(ref m_DSICmdList);
                cfg.Xfer(ref m_DSIButtonCmdNames);
                cfg.Xfer(ref m_CSICmdList);
                cfg.Xfer(ref m_CSIButtonCmdNames);
                cfg.Xfer(ref m_GenericCmdList);
                cfg.Xfer(ref m_GenericButtonCmdNames);
            }
            
            if (cfg.m_write) {
                
                // Saving clears only m_modified; m_cmdModified keeps its value.
                m_modified = false;
            }
            else {

                // The upgrade runs first, so InitOtherFormState and SetStandard see the renamed
                // commands. Both modified flags are cleared last, after any changes those calls
                // make.
                UpdateCmdsVersion();
                InitOtherFormState(); // called in init also...
                SetStandard(m_standard, false, true); // issues many controls without a guard on commandProcessing...
                m_cmdModified = false;
                m_modified = false;

            }
        }

        /// <summary>
        /// Handle change in defintions in the file vs the current software program.
        /// </summary>
        public void UpdateCmdsVersion() {
            // Only the DSI and CSI lists are walked here; m_GenericCmdList is left exactly as it
            // was read.
            UpdateCmdsVersionInList(m_DSICmdList);
            UpdateCmdsVersionInList(m_CSICmdList);
        }
            /// <summary>
        /// Update each command in the list.
        /// </summary>
        /// <param name="list"></param>
        public void UpdateCmdsVersionInList(List<Cmd> list) {

            // An entry with a macroList is treated as a container: its nested commands are
            // upgraded recursively and the container itself is not passed to UpdateCmdVersion.
            // Example: for [A, M{B, C}], A is upgraded, then B and C, but not M.
            for(int i=0; i < list.Count; i++) {
                
                Cmd curCmd = list[i];
                if (curCmd.macroList != null) {
                    UpdateCmdsVersionInList(curCmd.macroList);
                    continue;
                }
                
                UpdateCmdVersion(curCmd);
            }
        }

        /// <summary>
        /// Update an individual command for conversion between file versions.
        /// </summary>
        /// <param name="cmd"></param>
        public void UpdateCmdVersion(Cmd cmd) {

            // Every step runs inside one try. An exception at any step, such as a null cmdDef,
            // silently ends the upgrade of that command and keeps the edits already made.
            try {

                // The name is captured before any rename below, so each rename branch is chosen
                // from the name as stored in the file.
                string name = cmd.cmdDef.name;

                // fix arg names created with Virtual vs. Independent terminology...
                if (cmd.cmdDef.argNames[0] == "VirtChan[1:0]") {
                    cmd.cmdDef.argNames[0] = "VC"; 
                }

                // fix file names created with variable underscore vs. space separation...
                for(int a=0; a<cmd.cmdDef.argCnt; a++) {
                    // Argument names are normalized here, before the name-based checks further
                    // down, so the later test for "Frame Count" also matches older "FrameCount"
                    // entries.
                    string argName = cmd.cmdDef.argNames[a];
                    if (argName == "FileOffset") {
                        cmd.cmdDef.argNames[a] = "File Offset";
                    }
                    else if (argName == "WriteLen") {
                        cmd.cmdDef.argNames[a] = "Write Len";
                    }
                    else if (argName == "FrameCount") {
                        cmd.cmdDef.argNames[a] = "Frame Count";
                    }
                    else if (argName == "LPValue[11:0]") {      // fix LPValue args to use 0x till support legacy...
                        
                        // The argument widens from 12 to 16 bits, and its stored value is repacked
                        // to fit the new layout.
                        cmd.cmdDef.argNames[a] = "LPValue[15:0]";

                        int exc = 0;
                        int newVal = 0;

                        // Each 3-bit group of the parsed value moves into its own 4-bit nibble,
                        // and only the low 12 bits are read. Example: 0x1FF gives groups 7, 7, 7,
                        // 0 and becomes 0x777, stored as "777h"; 0xFFF becomes 0x7777.
                        if (BelriTia.Util.ParseIntRadix(cmd.argVals[a], ref exc)) {
                            for (int i = 0; i < 4; i++) {
                                newVal |= ((exc >> (3 * i)) & 0x7) << (4 * i);
                            }
                        } else {
                            // Text that does not parse is replaced by 0xFFFF, which is stored as
                            // "FFFFh".
                            newVal = 0xffff;
                        }
                        // ToString("X") gives uppercase hex with no leading zeros, and an h suffix
                        // is appended.
                        cmd.argVals[a] = newVal.ToString("X") + "h";

                    } 
                }

                // These renames are keyed on the stored name, and at most one branch of this
                // else-if chain applies to each command.
                if (name == "Bus Turn Around") {
                    cmd.cmdDef.name = "Send BTA";
                }
                else if (name == "Enter Ultra Low-Power Mode") {
                    cmd.cmdDef.name = "ULPS";
                }
                else if (name == "Custom Command") {
                    cmd.cmdDef.name = "Custom Short Or Long Command";
                }
                else if (name == "Custom Long Command") {
                    cmd.cmdDef.name = "Custom Short Or Long Command";
                    cmd.cmdDef.cmdCode = 0xFC; // this wasn't set before, so it may change in custom
                }
                else if (name == "Escape Command") {
                    cmd.cmdDef.argNames[0] = "CmdByte[7:0]";
                }
                else if (name == "Assert Probe Trigger") {
                    cmd.cmdDef.name = "Assert Trigger";
                }
                else if (name == "File Command") {
                    cmd.cmdDef.cmdCode = 0xFE;
                    cmd.cmdDef.nonPktCmd = 28;
                }
                else if (name == "TGR State Sequence") {    // it changed argCount
                    // Setting argCnt to 2 here lets the check just below add a third argument when
                    // the second one is "Frame Count".
                    cmd.cmdDef.argCnt = 2;
                }
                // Applies to any two-argument command, whatever its name, whose second argument is
                // "Frame Count"; the new third argument starts at "0". A command that already has
                // three arguments is skipped, so running the upgrade again does not add it twice.
                if ((cmd.cmdDef.argCnt == 2) && (cmd.cmdDef.argNames[1] == "Frame Count")) { // add a third arg for video error if needed
                    cmd.cmdDef.argCnt = 3;
                    cmd.cmdDef.argNames[2] = "Video Error";
                    cmd.argVals[2] = "0";
                }

            } catch {
            }
        }

        /// <summary>
        /// Transfers form data to the given stream writer / reader passed with the DSIToPG object.
        /// </summary>
        /// <param name="cfg"></param>
        public void XferAppSettings(SerialCfg cfg) {
        
            // On save, version 6 is written. On load, the stored number gates the later groups, so
            // an older file leaves the newer fields at their current values.
            int version = 6;
            bool v = false;

            int wmOptions = 0; 

            // The fields up to the CPhy timing list are present in every version and must stay in
            // this order, because reading follows the same sequence as writing.
            cfg.Xfer(ref version);
            cfg.Xfer(ref m_frameTiming);
            cfg.Xfer(ref m_laneCnt);
            cfg.Xfer(ref m_DTMode);
            cfg.Xfer(ref m_hsBitRate);
            cfg.Xfer(ref m_lpClkFreq);
            cfg.Xfer(ref m_standard);
            cfg.Xfer(ref m_pgConfig);
            cfg.Xfer(ref m_insertOK);
            cfg.Xfer(ref m_RPCEnable);
            cfg.Xfer(ref m_RPCPort);
            cfg.Xfer(ref m_CPhyTiming);
            cfg.Xfer(ref m_singlePktPerHSBurst);
            cfg.Xfer(ref m_wmPartEnable);
            cfg.Xfer(ref m_wmPartLen);
            cfg.Xfer(ref m_wmPartInterval);
            cfg.Xfer(ref m_wmVideoFormat);
            cfg.Xfer(ref m_enableEoTp);
            cfg.Xfer(ref m_disableEventTimeout);
            cfg.Xfer(ref m_loop);
            cfg.Xfer(ref m_runPGOnExtEvt);
            cfg.Xfer(ref m_loopInHSOnly);
            cfg.Xfer(ref m_rawIsBayer);
            cfg.Xfer(ref m_bayerType);
            // v and wmOptions are transferred only to keep the stream layout aligned. On load
            // their values go into locals and are dropped; on save, false and 0 are written.
            cfg.Xfer(ref v);
            cfg.Xfer(ref wmOptions);

            cfg.Xfer(ref m_suppressDiscardCmdMsg);
            cfg.Xfer(ref m_suppressDiscardTimingMsg);
            cfg.Xfer(ref m_suppressStopPGMsg);
            cfg.Xfer(ref m_compressExceptionUsePred1);
            cfg.Xfer(ref m_discardDuringInsert);


            cfg.Xfer(ref m_sortCmdList);
            cfg.Xfer(ref m_sortFrameTimings);
            cfg.Xfer(ref m_definedFrameTimings);
            cfg.Xfer(ref m_sortCPhyTimings);
            cfg.Xfer(ref m_definedCPhyTimings);
          
          
            // Later versions appended these groups, and each is read only when the file's version
            // reaches its threshold. Version 4 adds nothing in this method.
            if (version >= 2)
            {
                cfg.Xfer(ref m_enableVideoModeInMacro);
                cfg.Xfer(ref m_definedDSCConfigs);
                cfg.Xfer(ref m_DSCConfig);
                cfg.Xfer(ref m_sortDSCConfigs);
                cfg.Xfer(ref m_allowImageRescaling);
                cfg.Xfer(ref m_wmQuantToLineLenMultiple);
                cfg.Xfer(ref m_dontAskForMacroCompCmdNames);
                cfg.Xfer(ref m_subLinkCnt);


            }
            if (version >= 3) {
                cfg.Xfer(ref m_enableHoldLastSymbolTestMode);
            }

            if (version >= 5)
            {
                cfg.Xfer(ref m_autoSendPPS);

                cfg.Xfer(ref m_scramble);
            }

            if (version >= 6) {
                cfg.Xfer(ref m_wmRGBBitOrder);
            }

            // On load, the current timings are passed through SetFrameTiming and SetCPhyTiming
            // instead of being left only as raw fields.
            if (!cfg.m_write) {
                SetFrameTiming(m_frameTiming);
                SetCPhyTiming(m_CPhyTiming);
            }
        }


        //*** Constructor


        public CPhyGenForm() {

            // InitializeComponent builds the controls; the shared objects, lists, handlers and
            // timers are set up later in Init.
            InitializeComponent();
            m_enableEoTp = false;
            m_singlePktPerHSBurst = true;
            m_allowImageRescaling = true;
            m_autoSendPPS = false;
            m_scramble = false;
            // Of these assignments, only m_rawIsBayer differs from the field's prior value,
            // because it has no initializer and would otherwise be false. The others repeat
            // initializers or the bool default.
            m_rawIsBayer = true;
            m_disableEventTimeout = false;
            m_discardDuringInsert = false;
        }


        /// <summary>
        /// Order matters: shared objects and fresh lists come first, then control wiring, then
        /// filling the form under m_lock. SetStandard runs only after m_lock is released and
        /// m_initialized is set.
        /// </summary>
        internal void Init(string title, System.Drawing.Icon icon)
        {

            Text = title;
            Icon = icon;

            PktTypeCombo.Init();

            m_inst = G.m_inst;
            m_dsiToPG = G.m_dsiToPG;

            // These new lists and arrays replace the ones made by the field initializers, so any
            // assignments made before Init are discarded.
            m_curCmdList = new List<Cmd>();

            m_DSICmdList = new List<Cmd>();
            m_CSICmdList = new List<Cmd>();
            m_GenericCmdList = new List<Cmd>();
            m_DSIButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
            m_DSIButtonTags = new string[BUTTON_TOTAL_COUNT];
            m_CSIButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
            m_CSIButtonTags = new string[BUTTON_TOTAL_COUNT];
            m_GenericButtonCmdNames = new string[BUTTON_TOTAL_COUNT];
            m_GenericButtonTags = new string[BUTTON_TOTAL_COUNT];

            // Passes the current port field to SetRPCPort before any controls are wired.
            SetRPCPort(m_RPCPort);

            LPFreqTextBox.Leave += new System.EventHandler(LPFreqTextBox_Leave);
            HSBitRateTextBox.Leave += new System.EventHandler(HSBitRateTextBox_Leave);

            // track arg edit changes....
            for (int a = 0; a < MAX_ARGS; a++) {

                // Controls are fetched by their 1-based number and stored at a 0-based index.
                // Every argument text box and the file name box share the same Leave and
                // TextChanged handlers.
                m_labels[a] = GetArgLabel(a + 1);
                m_textBoxes[a] = GetArgTextBox(a + 1);
                m_textBoxes[a].Leave += new System.EventHandler(this.ArgTextBox_Leave);
                m_textBoxes[a].TextChanged += new System.EventHandler(this.Cmd_TextChanged);
                
                m_checkBoxes[a] = GetArgCheckBox(a + 1);
                // Argument check boxes start hidden.
                m_checkBoxes[a].Visible = false;
                m_checkBoxes[a].CheckedChanged += new System.EventHandler(this.Cmd_CheckBoxChanged);
            }
            FileNameTextBox.Leave += new System.EventHandler(this.ArgTextBox_Leave);
            FileNameTextBox.TextChanged += new System.EventHandler(this.Cmd_TextChanged);
            FileNameTextBox.SetToolTip("Press Control - K to view keyboard functions");
            
            // m_lock stays true while the combos, other form state, buttons and argument defaults
            // are filled in, and it is cleared only after the modified flags are reset.
            m_lock = true;
            
            BTACombo.Items.Clear();
            BTACombo.Items.Add("No");
            BTACombo.Items.Add("Yes");
            BTACombo.SelectedIndex = 0;

            CmdDTModeCombo.Items.Clear();
            CmdDTModeCombo.Items.Add("Default");
            CmdDTModeCombo.Items.Add("LP Mode");
            CmdDTModeCombo.Items.Add("HS Mode");
            CmdDTModeCombo.SelectedIndex = 0;

            InitOtherFormState();

            InitCmdButtons();

            UpdatePktTypeCombo(true);
            UpdateCmdNameCombo();

            m_textBoxes[0].Text = "0";

            // for macros
            MacroButton.Visible = true;

            this.Update();

            // Modified state is cleared after everything above has been filled in, so the defaults
            // do not count as an edit.
            SetCmdModified(false);
            m_modified = false;

            m_lock = false;

            m_initialized = true;

            SetStandard(m_standard, false, true);

            G.mainFrm.UpdateMenus();

            UpdateColors(false);

            // Timer for status update...
            m_statusTimer.Tick += new System.EventHandler(this.statusTimerTick); 
            m_statusTimer.Interval = 1000;
            // The first status tick is called directly with a null sender and null arguments, so
            // status is filled in without waiting for the one-second interval.
            statusTimerTick(null, null);
        
            // Fast timer for RPC events...
            m_eventTimer.Tick += new System.EventHandler(this.eventTimerTick); 
            // A 1 ms interval; Windows Forms timers tick on the UI thread through the message
            // loop, so ticks come no faster than the loop processes them.
            m_eventTimer.Interval = 1;
        }

   
        public void UpdateColors(bool colorEditing)
        {
            ColorMgr.UpdateColors(this);
            UpdateCmdButtonLabels();
        }

        /// <summary>
        /// Configure device memory as write memory...
        /// </summary>
        public void ConfigWriteMemory() {

            // The dialog is seeded with the six current write-memory settings and shown modally
            // over this form.
            ConfigWriteMemory dlg = new ConfigWriteMemory(m_wmPartEnable, m_wmQuantToLineLenMultiple, m_wmPartLen,
                    m_wmPartInterval, m_wmVideoFormat, m_wmRGBBitOrder);

            dlg.ShowDialog(this);

            // The fields are copied back only when the dialog reports m_changed; otherwise they
            // keep their values and a cancel status is shown.
            if (dlg.m_changed) {
                m_wmPartEnable = dlg.m_enable;
                m_wmQuantToLineLenMultiple = dlg.m_quantizeToLineLengthMultiple;
                m_wmPartLen = dlg.m_partitionLength;
                m_wmPartInterval = dlg.m_partitionInterval;
                m_wmVideoFormat = dlg.m_decodeFmt;
                m_wmRGBBitOrder = dlg.m_RGBBitOrder;
                G.mainFrm.Status(String.Format("WriteMemory configuration completed."));
            } else {
                G.mainFrm.Status(String.Format("WriteMemory configuration canceled."));
            }
        }


    } // cphygenform

} // namespace
