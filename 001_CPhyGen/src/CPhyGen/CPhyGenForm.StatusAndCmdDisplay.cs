/*
 * Polls the pattern generator and refreshes the status area, and loads and shows packet commands
 * for the DSI, CSI or generic standard. A status timer drives statusTimerTick, which calls
 * UpdateStatus; UpdateStatus calls DisplayPGStatus, which reads device state under a lock on
 * G.m_comm and then sets labels and button states. SetStandard switches the command lists and
 * button assignments, then rebuilds the packet-type and command-name combos. DisplayCmd fills the
 * editor fields and calls DisplayArguments, which lays out ten argument rows from BuildArgList.
 * The shared m_lock flag is held during these programmatic updates so that Cmd_TextChanged does
 * not mark the command as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using BelriTia;

using System.Runtime;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {
        /// <summary>
        /// Reads the instrument state and writes it into the status labels. All flags start false,
        /// so any early return leaves the finally block treating the PG as not running.
        /// </summary>
        public void DisplayPGStatus()
        {
            bool hsDataTrans = false;
            bool t_link = false;
            bool ulps = false;
            bool isWaitingHost = false;
            bool isWaitingExtEvt = false;
            bool isWaitingBTAResp = false;
            bool pgPaused=false;
            // Receives the measured HS bit rate from MeasHSBitRate. It is only shown while the PG
            // is running.
            double value=0;
            bool devOnline = false;

            // check for online status
            try
            {
                // A serial number above zero counts as connected. A connection error flag also
                // forces the offline placeholders.
                devOnline = (G.m_serNum > 0);
                if (!devOnline || m_errorConnection)
                {
                    // offline: show placeholders only
                    PGRunningLabel.Text = "PG: ---";
                    DUTRespLabel.Text = "DUT Resp: ---";
                    DUTResp2Label.Text = "";
                    ContentionLabel.Text = "Contention: ---";
                    ViewDUTResponseButton.Visible = false;
                    DataLabel.Text = "Data: --";
                    return;
                }

                // The presence check, the flag reads and the bit-rate measurement all run under
                // one lock on G.m_comm, so status polling does not mix its instrument calls with
                // other users of that object.
                lock (G.m_comm)
                {
                    // device must still be present before any register access
                    if (!G.m_comm.DevPresent || G.m_comm.DevRecon)
                    {
                        // Returns right after disconnecting. The finally block still runs and
                        // re-enables the HS bit-rate box if it was disabled.
                        G.mainFrm.Disconnect();
                        G.mainFrm.Status("USB communication with instrument has been interrupted.  Setting to offline mode.");
                        return;
                    }
                    // Clear errors
                    ERR.m_errorCode = 0;

                    // Check if Host Evt needed at end of DUT Resp
                    if (m_inst.IsWaitingAtEnd())
                        m_dsiToPG.StopPG(5000);

                    // status update to display
                    isWaitingBTAResp = m_inst.IsWaitingBTAResp();
                    isWaitingExtEvt = m_inst.IsWaitingExtEvt();
                    isWaitingHost = m_inst.IsWaitingHost();
                    t_link = m_inst.IsWaitingBTAAck();
                    ulps = m_inst.IsWaitingULPS();
                    // Despite its name, pgPaused holds whether the PG is running; it drives the
                    // "Running" versus "Idle" display and the finally block.
                    pgPaused = devOnline & m_inst.IsPGRunning();
                    // Set only while the PG is running and the program is in its hold-last-symbol
                    // end state.
                    hsDataTrans = pgPaused & m_dsiToPG.IsProgramInHoldLastSymbolEndState();
                    
                    // Get measured HS bit rate
                    ERR.m_errorCode = m_inst.MeasHSBitRate(ref value);
                }
                // Read outside the lock; the value is only used for display.
                double pctUsed = m_inst.GetPGPctUsed();
                if (pgPaused)
                {
                    string pctStr = pctUsed.ToString("F1");
                    // F1 would show very small percentages as "0.0". For example, 0.04 becomes "<
                    // 0.1", while 12.345 shows as "12.3".
                    if (pctUsed < 0.1)
                        pctStr = "< 0.1";
                    PGRunningLabel.Text = "PG: Running     (" + pctStr + "% used)";
                    // The measured rate is shown with no decimals, so 1499.6 shows as "1500 Msps".
                    HSBitRateLabel.Text = "HS Sym Rate: " + value.ToString("F0") + " Msps";
                }
                else
                {
                    // When idle, the measured rate in value is ignored and a placeholder is shown.
                    PGRunningLabel.Text = "PG: Idle";
                    HSBitRateLabel.Text = "HS Sym Rate: ---";
                }
                // Update data (enable/disable) status
                if (ulps)
                    DataLabel.Text = "Data: ULPS";
                else if (isWaitingBTAResp)
                    DataLabel.Text = "Data: Waiting BTA Resp";
                else if (isWaitingExtEvt)
                    DataLabel.Text = "Data: Waiting Ext Evt";
                else if (isWaitingHost)
                    DataLabel.Text = "Data: Waiting Host Evt";
                else if (t_link)
                    DataLabel.Text = "Data: Waiting BTA Ack";
                else if (hsDataTrans)
                    DataLabel.Text = "Data: Holding Last Symbol";
                else
                    DataLabel.Text = "Data: enabled";

                // DUT response bytes and contention only apply to DSI and CSI; the generic
                // standard hides the view button and shows N/A.
                if (m_isCSI || m_isDSI)
                {
                    int elem;
                    int[] resp = m_dsiToPG.m_DUTRespData;
                    if (resp.Length == 0)
                    {
                        ViewDUTResponseButton.Visible = false;
                        DUTRespLabel.Text = "DUT Resp: ---";
                        DUTResp2Label.Text = "";
                    }
                    else
                    {
                        string s = "DUT Resp: ";
                        // The first label holds at most six bytes. For a 9-byte response, bytes
                        // 0..5 go here, each as two hex digits with an h suffix (10 becomes
                        // "0Ah").
                        elem = (resp.Length > 6) ? 6 : resp.Length;
                        for (int i = 0; i < elem; i++)
                        {
                            s += resp[i].ToString("X2") + "h ";
                        }
                        DUTRespLabel.Text = s;
                        // The second line starts with spaces so that its bytes line up under the
                        // first line's values.
                        s = "                  ";
                        // Bytes 6..11 go on the second line and anything beyond 12 bytes is not
                        // shown. A response of six or fewer bytes leaves this line as spaces only.
                        elem = (resp.Length > 12) ? 12 : resp.Length;
                        for (int i = 6; i < elem; i++)
                        {
                            s += resp[i].ToString("X2") + "h ";
                        }
                        DUTResp2Label.Text = s;
                        // The view button is moved to sit 2 pixels right of the first response
                        // label, whose width depends on how many bytes were printed.
                        ViewDUTResponseButton.Left = DUTRespLabel.Right + 2;
                        ViewDUTResponseButton.Visible = true;
                    }
                    ContentionLabel.Text = "Contention: " + m_inst.GetCtnString();
                }
                else
                {
                    ViewDUTResponseButton.Visible = false;
                    ContentionLabel.Text = "Contention: N/A";
                }
            }
            finally
            {
                // Runs on every exit, including the offline and disconnect returns. When the PG is
                // not running and the rate box was disabled, the box is re-enabled and the stored
                // m_hsBitRate is applied to it again.
                if (!pgPaused && !HSBitRateTextBox.Enabled)
                {
                    HSBitRateTextBox.Enabled = true;
                    SetHSBitRate(m_hsBitRate, false, false);
                }
            }
        }

        /// <summary>
        /// The timer is stopped first, so each start gives exactly one tick. The command is then
        /// marked modified without saving the current combo text as the last command name.
        /// </summary>
        public void eventTimerTick(Object o, EventArgs e)
        {
            // one-shot timer, resets before next fire
            m_eventTimer.Stop();
            SetCmdModified(true, false);
        }

        public void EnableStatusUpdate(
            bool    enable
        )
        {
            if (enable)
                m_statusTimer.Start();
            else
                m_statusTimer.Stop();
        }

        /// <summary>
        /// Refreshes the status labels, then (only while global control is enabled) the command
        /// buttons whose state depends on the connection and the PG state.
        /// </summary>
        public void UpdateStatus()
        {
            DisplayPGStatus();

            if (m_globalCtlEnable)
            {
                bool devOnline = (G.m_serNum > 0) && (!m_errorConnection);
                // Running means online and not idle, so an offline device never counts as running.
                bool isRunning = devOnline & !(m_inst.IsPGIdle());
                StopPGButton.Enabled = isRunning;
                // Restart is enabled only when no setup has happened since the last command, the
                // device is online, the PG is not running, a previous command exists and macro
                // mode is off.
                RestartButton.Enabled = !(m_setupSinceLastCmd || !devOnline || isRunning || m_previousCmd == null || m_macro);
                GetDUTRespButton.Enabled = devOnline && m_dsiToPG.IsDUTResponseData();
                TrigEvtButton.Enabled = devOnline;
                // A host event can only be sent while the PG is running.
                HostEvtButton.Enabled = devOnline && isRunning;
                ResetStatusButton.Enabled = devOnline;
            }
        }

        /// <summary>
        /// Skips the tick while a command is being sent or an RPC is in progress, so polling does
        /// not compete with those operations for the instrument.
        /// </summary>
        public void statusTimerTick(Object o, EventArgs e)
        {
            if (m_sendingCmd)
                return;
            if (m_RPCInProgress)
                return;
            m_statusTimer.Stop();   // prevent re-entrance of status update
            UpdateStatus();
            // Restarting only after UpdateStatus returns means the next interval is counted from
            // the end of this update.
            m_statusTimer.Start();
        }

        /// <summary>
        /// Refills the packet-type combo from the command-definition list of the current standard.
        /// Any other standard gives a null list.
        /// </summary>
        public void UpdatePktTypeCombo(
            bool    clearCmdModified
        )
        {
            List<CmdDef> cmdList;

            if (m_isCSI)
                cmdList = CmdDefs.m_CSICmdDefList;
            else if (m_isDSI)
                cmdList = CmdDefs.m_DSICmdDefList;
            else if (m_standard == DSIToPG.GENERIC_STANDARD)     // generic standard
                cmdList = CmdDefs.m_GenericCmdDefList;
            else
                cmdList = null;
            // Both the items and the group links are cleared, so switching standards leaves no
            // entries from the previous list.
            PktTypeCombo.Items.Clear();
            PktTypeCombo.DeleteAllLinks();
            foreach (CmdDef cmd in cmdList)
            {
                PktTypeCombo.Items.Add(cmd);
                // Definitions with a positive parentGroup are also linked under the name of their
                // parent group.
                if (cmd.parentGroup > 0)
                    PktTypeCombo.AddLink(CmdDefs.ParentGroupName(cmd.parentGroup), cmd.ToString());
            }
            if (m_isCSI)
            {
                // For CSI and DSI, several parent groups are in turn linked under "Video Mode
                // Commands". The group numbers are fixed per standard.
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(6));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(7));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(9));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(8));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(10));
            }
            else if (m_isDSI)
            {
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(33));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(34));
                PktTypeCombo.AddLink("Video Mode Commands", CmdDefs.ParentGroupName(37));
            }
            // Selects the first packet type when the list is not empty.
            if (PktTypeCombo.Items.Count > 0)
                PktTypeCombo.SelectedIndex = 0;
            // Resets the flag directly without calling SetCmdModified, so the MODIFIED label and
            // the command name are left as they are.
            if (clearCmdModified)
                m_cmdModified = false;
        }

        // copy the button names and tags to/from button control
        public void ExchangeButtonCmds(
            bool    toButtonControls
        )
        {
            // Each pass indexes the per-standard arrays with the same i as the button array, so
            // those arrays must be at least as long as m_cmdButtonsAllPages.
            for (int i = 0; i < m_cmdButtonsAllPages.Length; i++)
            {
                string[] buttonCmdNames;
                string[] buttonTags;
                // The arrays are chosen from m_isDSI, m_isCSI and m_standard as they are at call
                // time. For any other standard the method returns without copying.
                if (m_isDSI)
                {
                    buttonCmdNames = m_DSIButtonCmdNames;
                    buttonTags = m_DSIButtonTags;
                }
                else if (m_isCSI)
                {
                    buttonCmdNames = m_CSIButtonCmdNames;
                    buttonTags = m_CSIButtonTags;
                }
                else if (m_standard == DSIToPG.GENERIC_STANDARD)     // generic standard
                {
                    buttonCmdNames = m_GenericButtonCmdNames;
                    buttonTags = m_GenericButtonTags;
                }
                else
                    return;
                if (toButtonControls)
                {
                    // Loading direction: each button's text and tag come from the stored arrays.
                    m_cmdButtonsAllPages[i].Text = buttonCmdNames[i];
                    m_cmdButtonsAllPages[i].Tag = buttonTags[i];
                }
                else
                {
                    buttonCmdNames[i] = m_cmdButtonsAllPages[i].Text;
                    // Saving direction: Tag is cast to string, so each button's Tag must hold a
                    // string or null.
                    buttonTags[i] = (string)m_cmdButtonsAllPages[i].Tag;
                }
            }
        }

        // switch between the DSI, CSI and generic standards
        public void SetStandard(
            int     standard,
            bool    saveCurrent,
            bool    force
        )
        {
            // Without force, selecting the standard that is already active does nothing.
            if (!force && m_standard == standard)
                return;

            if (saveCurrent)
            {
                // Must run before m_standard and the flags change, so that the current button
                // texts and tags are saved into the arrays of the standard being left.
                ExchangeButtonCmds(false);
            }

            m_standard = standard;
            m_isDSI = (m_standard == DSIToPG.DSI_STANDARD);
            m_isCSI = (m_standard == DSIToPG.CSI_STANDARD);

            // Loads the button assignments of the new standard, now that m_isDSI and m_isCSI match
            // it.
            ExchangeButtonCmds(true);
            if (m_isCSI)
            {
                CmdNameLabel.Text = "CSI Cmd Name";
                m_curCmdList = m_CSICmdList;
                // The new packet-header format is switched on for CSI and DSI only. The generic
                // branch leaves it unchanged and clears m_insertOK.
                G.m_dphyPkt.NewPHFmt = true;
            }
            else if (m_isDSI)
            {
                CmdNameLabel.Text = "DSI Cmd Name";
                m_curCmdList = m_DSICmdList;
                G.m_dphyPkt.NewPHFmt = true;
            }
            else
            {
                CmdNameLabel.Text = "Cmd Name";
                m_curCmdList = m_GenericCmdList;
                m_insertOK = false;
            }
            // The packet builder is given the current lane count each time the standard changes.
            G.m_dphyPkt.LaneCnt = m_laneCnt;

            // Right-aligns the label 3 pixels left of the command-name combo, since the label text
            // length changes with the standard.
            CmdNameLabel.Left = CmdNameCombo.Left - 3 - CmdNameLabel.Width;

            bool dsiCsi = m_isCSI || m_isDSI;
            DTModeComboBox.Enabled = dsiCsi;
            LPFreqTextBox.Enabled = dsiCsi;
            TimingConfigButton.Enabled = dsiCsi;
            MacroButton.Enabled = dsiCsi;
            // Macro mode is left whenever the standard is set, and Restart is disabled until the
            // next status update re-enables it.
            m_macro = false;
            RestartButton.Enabled = false;

            // Order matters: packet types first, then the command-name combo bound to the new
            // m_curCmdList, then the button labels checked against that list.
            UpdatePktTypeCombo(true);
            UpdateCmdNameCombo();
            UpdateCmdButtonLabels();

            SetCmdModified(false);
        }

        public int GetStandard()
        {
            return m_standard;
        }

        private void SetCmdModified(bool modified)
        {
            SetCmdModified(modified, true);
        }
        private void SetCmdModified(
            bool    modified,
            bool    saveLastCmdName
        )
        {
            // The previous name is saved only when saveLastCmdName is true and the combo does not
            // already show NEW_CMD_NAME. This keeps repeated edits from overwriting the saved name
            // with the placeholder.
            if (modified)
            {
                m_cmdModified = true;
                CmdModifiedLabel.Text = "MODIFIED";
                if (saveLastCmdName && (CmdNameCombo.Text != NEW_CMD_NAME))
                    m_lastCmdName = CmdNameCombo.Text;
                // A modified command always shows the placeholder name until it is saved under a
                // real name.
                CmdNameCombo.Text = NEW_CMD_NAME;
            }
            else
            {
                // Clearing leaves the command-name combo text untouched.
                m_cmdModified = false;
                CmdModifiedLabel.Text = "";
            }
        }

        //////////////////////////////////////////////////////////////////////////////////////////

        private void Cmd_CheckBoxChanged(object sender, EventArgs e)
        {
            // Rebuilds the argument rows so that a custom check box can enable or disable the CRC
            // or ECC field next to it.
            DisplayCurrentCmdArguments();
        }

        private void Cmd_TextChanged(object sender, EventArgs e)
        {
            // m_lock is set during programmatic field updates, so only user edits mark the command
            // as modified.
            if (m_lock)
                return;
            SetCmdModified(true);
        }

        //////////////////////////////////////////////////////////////////////////////////////////

        private void InitOtherFormState()
        {

            // Pushes the stored LP clock frequency and HS bit rate into their controls.
            SetLPFreq(m_lpClkFreq, false);
            SetHSBitRate(m_hsBitRate, false, false);
            DTModeComboBox.SelectedIndex = m_DTMode;

            LaneCntComboBox.Items.Clear();
            for (int i = 1; i <= 4; i++)
                LaneCntComboBox.Items.Add(i.ToString());
            // Counts above 4 are clamped to fit the 1..4 list. For example, m_laneCnt 6 becomes 4
            // and selects index 3.
            if (m_laneCnt > 4)
                m_laneCnt = 4;
            LaneCntComboBox.SelectedIndex = m_laneCnt - 1;
        }

        //////////////////////////////////////////////////////////////////////////////////////////

        // GUI update routines

        private void UpdateCmdNameCombo()
        {
            // Rebinds the command-name combo and tries to keep the command that is selected now.
            Cmd curCmd = (Cmd)CmdNameCombo.SelectedItem;
            UpdateCmdNameCombo(curCmd);
        }

        // update the command name combo box from a new list
        private void UpdateCmdNameCombo(
            Cmd     selectedCmd
        )
        {
            // The lock keeps the handlers that run while the combo is rebound from treating the
            // changes as user edits.
            m_lock = true;
            ((CurrencyManager)BindingContext[m_curCmdList]).Refresh();     // the list may have shrunk since it was last bound
            // Setting DataSource to null and then back to the list forces a full rebind, even when
            // the same list object is passed.
            CmdNameCombo.DataSource = null;
            CmdNameCombo.DataSource = m_curCmdList;
            CmdNameCombo.SelectedIndex = -1;
            // The lock is released before the selection is restored, so the normal selection
            // handling runs for the command chosen below.
            m_lock = false;
            CmdNameCombo.SelectedItem = selectedCmd;
            // A null selection, or a command that is no longer in the list, falls back to the
            // first entry.
            if ((selectedCmd == null) || (selectedCmd != (Cmd)CmdNameCombo.SelectedItem))
            {
                // Outside macro mode, unsaved edits need confirmation unless the prompt is
                // suppressed. On Cancel the method returns and the combo stays with no selection.
                if (!m_macro && m_cmdModified && !m_suppressDiscardCmdMsg)
                {
                    if (!MsgBox.OKCancel(string.Format("OK to discard current command definition?"), "Confirm", MsgBox.Icon.Warning))
                    {
                        return;
                    }
                }
                // With an empty command list, the first packet type is selected instead.
                if (m_curCmdList.Count > 0)
                    CmdNameCombo.SelectedIndex = 0;
                else
                    PktTypeCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the context menu of the command buttons from scratch.
        /// </summary>
        private void UpdateCmdButtonMenus()
        {
            ToolStripMenuItem item;
            ToolStripMenuItem assignItem;

            m_cmdButtonStrip.Items.Clear();
            item = new ToolStripMenuItem();
            item.Text = AssignCurCmdString;
            item.Click += new System.EventHandler(CmdButtonMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            // An empty command list shows a single disabled placeholder instead of the Assign Cmd
            // submenu.
            if (m_curCmdList.Count == 0)
            {
                item = new ToolStripMenuItem();
                item.Text = "<no Cmds defined>";
                item.Enabled = false;
                m_cmdButtonStrip.Items.Add(item);
            }
            else
            {
                assignItem = new ToolStripMenuItem();
                assignItem.DropDownItems.Clear();
                assignItem.Text = "Assign Cmd";
                // The submenu gets one entry per command in the current list, labelled with the
                // command name.
                foreach (Cmd dc in m_curCmdList)
                {
                    item = new ToolStripMenuItem();
                    item.Text = dc.name;
                    item.Click += new System.EventHandler(CmdButtonMenu_Click);
                    assignItem.DropDownItems.Add(item);
                }
                m_cmdButtonStrip.Items.Add(assignItem);
            }
            m_cmdButtonStrip.Items.Add(new ToolStripSeparator());
            item = new ToolStripMenuItem();
            item.Text = RemAsnString;
            item.Click += new System.EventHandler(CmdButtonMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            item = new ToolStripMenuItem();
            item.Text = RemAllAsnOnPageString;
            item.Click += new System.EventHandler(CmdButtonMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            item = new ToolStripMenuItem();
            item.Text = RemAllAsnString;
            item.Click += new System.EventHandler(CmdButtonMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            item = new ToolStripMenuItem();
            item.Text = SetTooltipString;
            item.Click += new System.EventHandler(CmdButtonMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            m_cmdButtonStrip.Items.Add(new ToolStripSeparator());
            // The view and edit entries use CmdButtonEditMenu_Click; all other clickable entries
            // use CmdButtonMenu_Click.
            item = new ToolStripMenuItem();
            item.Text = ViewCurCmdString;
            item.Click += new System.EventHandler(CmdButtonEditMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            item = new ToolStripMenuItem();
            item.Text = EditCurCmdString;
            item.Click += new System.EventHandler(CmdButtonEditMenu_Click);
            m_cmdButtonStrip.Items.Add(item);
            // The renderer is replaced and then configured through a cast, with no top edge
            // highlight and a 2-pixel bottom edge highlight.
            m_cmdButtonStrip.Renderer = new CustomProfessionalRenderer();
            ((CustomProfessionalRenderer)m_cmdButtonStrip.Renderer).topEdgeHiliteWidth = 0.0f;
            ((CustomProfessionalRenderer)m_cmdButtonStrip.Renderer).bottomEdgeHiliteWidth = 2.0f;
        }

        /// <summary>
        /// Each button is matched to a command in the current list by its text; a button whose text
        /// is not found is set to UNASSIGNED.
        /// </summary>
        public void UpdateCmdButtonLabels()
        {
            Cmd curCmd;
            for (int i = 0; i < m_cmdButtonsAllPages.Length; i++)
            {
                Button button = m_cmdButtonsAllPages[i];
                // The first null entry in the array ends the whole pass, so later buttons keep
                // their labels.
                if (button == null)
                    return;
                curCmd = Util.GetNamedListItem<Cmd>(m_curCmdList, button.Text, false);
                if (curCmd == null)
                    SetButtonCmd(button, CPhyGenForm.UNASSIGNED);
                else
                    SetButtonCmd(button, curCmd.name, (string)(button.Tag));
            }
            Util.Sleep(1);
        }

        //////////////////////////////////////////////////////////////////////////////////////////

        private void aPGRemoteForm_Resize(object sender, EventArgs e)
        {
        }

        // returns PktCombo plus CmdNameCombo
        private Cmd GetCurrentCmd()
        {
            // The result takes its name from the combo text and its packet definition from the
            // selected packet type. Argument values are not set here.
            Cmd cmd = new Cmd();
            cmd.name = CmdNameCombo.Text;
            cmd.cmdDef = new CmdDef(GetCurrentCmdDef());
            return cmd;
        }
        private Cmd DupCurComboCmd()
        {
            // Returns null when no command is selected; otherwise builds a new Cmd from the
            // selected item.
            Cmd curCmd = (Cmd)CmdNameCombo.SelectedItem; // should be original, so we make sure action matches combo
            if (curCmd == null)
            {
                return null;
            }
            return new Cmd(curCmd);
        }

        // returns PktCombo only
        private CmdDef GetCurrentCmdDef()
        {
            // A negative index means no packet type is selected, and null is returned.
            int index = PktTypeCombo.SelectedIndex;
            if (index >= 0)
            {
                return (CmdDef)(PktTypeCombo.Items[index]);
            }
            else
            {
                return null;
            }
        }

        // returns DsiCmdCombo ony
        private DCSCmdDef GetCurrentDCSCmdDef()
        {
            int index = DCSCmdCombo.SelectedIndex;
            if (index >= 0)
            {
                return (DCSCmdDef)(DCSCmdCombo.Items[index]);
            }
            else
            {
                return null;
            }
        }

        private List<DCSCmdDef> GetCurrentDCSCmdDefList(int cmdCode)
        {
            // DCS sub-commands exist only for DSI. Codes 0x05 and 0xFF select the short-write
            // list, 0x39 the long-write list and 0x06 the read list; any other code returns null.
            if (!m_isDSI)
                return null;
            if (cmdCode == 0x05 || cmdCode == 0xff)
                return CmdDefs.m_DCSShortWriteCmdDefList;
            else if (cmdCode == 0x39)
                return CmdDefs.m_DCSLongWriteCmdDefList;
            else if (cmdCode == 0x06)
                return CmdDefs.m_DCSReadCmdDefList;
            else
                return null;
        }

        // simple preliminary list of the base DCS Command arguments.  For the full display list, see BuildArgList
        private ArgList BuildBaseCmdArgList(Cmd cmd)
        {
            Arg arg;
            ArgList argList = new ArgList();

            argList.Clear();
            // With no command or no definition, ten blank rows are returned, matching the fixed
            // number of argument rows on the form.
            if ((cmd == null) || (cmd.cmdDef == null))
            {
                for (int i = 0; i < 10; i++)
                    argList.Add(new Arg());
                return argList;
            }

            // The first cmdDef.argCnt rows take their values from argVals in order.
            for (int i = 0; i < cmd.cmdDef.argCnt; i++)
            {
                arg = new Arg();
                arg.m_enabled = true;
                arg.m_visible = true;
                arg.m_custom = false;
                arg.m_value = cmd.argVals[i];
                arg.m_name = cmd.cmdDef.argNames[i];
                // For a DCS definition whose name does not start with "Custom", the DCSCmd row is
                // locked and shows the definition's code as two hex digits with an h suffix.
                if ((cmd.dcsCmdDef != null) && (arg.m_name == "DCSCmd[7:0]") && !cmd.dcsCmdDef.name.StartsWith("Custom"))
                {
                    arg.m_enabled = false;
                    arg.m_value = string.Format("{0:X2}h", cmd.dcsCmdDef.DCSCmd);
                }
                argList.Add(arg);
            }

            if (cmd.dcsCmdDef != null)
            {
                for (int i = 0; i < cmd.dcsCmdDef.argCnt; i++)
                {
                    arg = new Arg();
                    arg.m_enabled = true;
                    arg.m_visible = true;
                    arg.m_custom = false;
                    // DCS argument values come after the packet arguments in argVals. For example,
                    // with 2 packet arguments and 3 DCS arguments they are argVals[2..4], so
                    // argVals must hold at least the sum of both counts.
                    arg.m_value = cmd.argVals[cmd.cmdDef.argCnt + i];
                    arg.m_name = cmd.dcsCmdDef.argNames[i];
                    argList.Add(arg);
                }
            }

            return argList;
        }

        /// <summary>
        /// For callers that need only the display rows: the packet and counter outputs are thrown
        /// away and the error code and message are cleared afterwards.
        /// </summary>
        public ArgList BuildArgList(Cmd cmd)
        {
            List<int> pktSSS = new List<int>();
            byte[] pkt = null;

            int pktLen = 0;
            ArgList argList = BuildArgList(cmd, ref pkt, ref pktSSS, ref pktLen);

            ERR.m_errorCode = 0;
            ERR.m_errorMsg = "";
            return argList;
        }

        // uses passed cmd (if null) to define ArgList for normal display fields
        // uses passed cmd (if non-null) to build byte packet and SSS counter information.  We build the LPDT/CSI Pkt with this ArgList data
        public ArgList BuildArgList(Cmd cmd, ref byte[] pkt, ref List<int> pktSSS, ref int pktLen)
        {
            bool lpdt;
            bool scrambling;
            int dataId = 0;
            int wordCount = 0;
            int headerCheck = 0;
            int pktCrc = 0;

            Arg arg;

            // A packet data type of 1 means HS LPDT and decides the header check used below.
            lpdt = (CmdPktDataType(cmd) == 1);   // HS LPDT

            // Scrambling is applied only to DSI HS LPDT packets, and only when m_scramble is set.
            scrambling = m_scramble && m_isDSI && lpdt;

            ArgList argList = BuildBaseCmdArgList(cmd);

            // cmd may be null, in which case only the empty base list is returned
            if ((cmd == null) || (cmd.cmdDef == null))
            {
                // Without a definition no packet is built and pkt, pktSSS and pktLen keep their
                // incoming values.
                return argList;
            }

            // now fully build pkt for the display argument fields
            pktLen = G.m_dphyPkt.BuildPkt(cmd, argList, m_standard, lpdt, scrambling, out pkt, out pktSSS, ref dataId, ref wordCount, ref headerCheck, ref pktCrc);
            // A negative length is an error code. It is stored in ERR.m_errorCode and the length
            // becomes 0.
            if (pktLen < 0)
            {
                ERR.m_errorCode = pktLen;
                pktLen = 0;
            }

            // create display argument list display field
            if ((m_isDSI || m_isCSI) && (cmd.cmdDef.cmdCode != CmdDefs.CMD_VALTAVIK_SIGNAL) && (cmd.cmdDef.cmdCode != CmdDefs.CMD_RUN_SCRIPT))
            {
                // The derived header fields are added as read-only rows after the arguments.
                // Run-script and signal commands get none of them.
                arg = new Arg();
                arg.m_enabled = false;
                arg.m_visible = true;
                arg.m_custom = false;
                arg.m_value = "";
                arg.m_name = "DataID[7:0]";
                // The DataID row stays blank when dataId is negative; otherwise it shows two hex
                // digits with an h suffix.
                if (dataId >= 0)
                    arg.m_value = string.Format("{0:X2}h", dataId);
                argList.Add(arg);

                if (!G.m_dphyPkt.IsVideoCmd(cmd, m_standard))
                {

                    // The word count row appears when the count is positive, when the definition
                    // takes a file, or for DSI code 0x39. A count of 5 shows as "0005h".
                    if ((wordCount > 0) || cmd.cmdDef.enableFn || (m_isDSI && (cmd.cmdDef.cmdCode == 0x39)))
                    {
                        arg = new Arg();
                        arg.m_enabled = false;
                        arg.m_visible = true;
                        arg.m_custom = false;
                        arg.m_name = "WordCount[15:0]";
                        arg.m_value = "";
                        if (wordCount >= 0)
                            arg.m_value = string.Format("{0:X4}h", wordCount);
                        argList.Add(arg);
                    }

                    arg = new Arg();
                    arg.m_visible = true;
                    arg.m_value = "";
                    // The header check depends on the mode: CSI gets a 16-bit PHCRC, DSI HS LPDT a
                    // 12-bit PHCRC and DSI low-power packets an 8-bit ECC. For example, 0x1A3
                    // shows as "1A3h" in the 12-bit case.
                    if (m_isCSI)    // CSI
                    {
                        arg.m_custom = (cmd.hdrSetFlags & 4) != 0;
                        arg.m_name = "PHCRC[15:0]";
                        if (headerCheck >= 0)
                            arg.m_value = string.Format("{0:X4}h", headerCheck);
                    }
                    else if (lpdt)                       // DSI HS_LPDT
                    {
                        arg.m_custom = (cmd.hdrSetFlags & 4) != 0;
                        arg.m_name = "PHCRC[11:0]";
                        if (headerCheck >= 0)
                            arg.m_value = string.Format("{0:X3}h", headerCheck);
                    }
                    else                                // DSI LPPS
                    {
                        arg.m_custom = (cmd.hdrSetFlags & TOKEN_TYPE_3D_MODE) != 0;
                        arg.m_name = "ECC[7:0]";
                        if (headerCheck >= 0)
                            arg.m_value = string.Format("{0:X2}h", headerCheck);
                    }
                    // A header check row can be edited only when its custom flag in hdrSetFlags is
                    // set; otherwise it shows the computed value.
                    arg.m_enabled = arg.m_custom;
                    argList.Add(arg);

                    // The packet CRC row uses the same file and 0x39 conditions as the word count.
                    // Its custom flag is bit value 8 of hdrSetFlags.
                    if ((pktCrc >= 0) || cmd.cmdDef.enableFn || (m_isDSI && (cmd.cmdDef.cmdCode == 0x39)))
                    {
                        arg = new Arg();
                        arg.m_custom = (cmd.hdrSetFlags & 8) != 0;
                        arg.m_enabled = arg.m_custom;
                        arg.m_visible = true;
                        if (pktCrc >= 0)
                            arg.m_value = string.Format("{0:X4}h", pktCrc);
                        arg.m_name = "CRC[15:0]";
                        argList.Add(arg);
                    }
                }
            }
            // Video commands get a read-only HS Sym Rate row. DisplayArguments fills it with a
            // computed value.
            if (G.m_dphyPkt.IsVideoCmd(cmd, m_standard))
            {
                arg = new Arg();
                arg.m_custom = false;
                arg.m_enabled = false;
                arg.m_visible = true;
                arg.m_value = "";
                arg.m_name = "HS Sym Rate (Msps)";
                argList.Add(arg);
            }
            // add empty arguements to go to 10
            for (int i = argList.m_argList.Count(); i < 10; i++)
            {
                // Pads the list with hidden rows up to ten. For example, three arguments plus
                // DataID and ECC give five rows and five hidden ones; a list already holding ten
                // or more rows is left as it is.
                arg = new Arg();
                arg.m_enabled = false;
                arg.m_visible = false;
                arg.m_value = "";
                arg.m_name = "";
                argList.Add(arg);
            }

            return argList;
        }

        private void DisplayCmd(Cmd cmd, bool cmdModified)
        {
            DisplayCmd(cmd, cmdModified, true, true);
        }
        /// <summary>
        /// Loads cmd into every editor control. updateMacroDisplay controls whether the macro list
        /// is refreshed, and setCmdName whether the name combo takes cmd.name.
        /// </summary>
        private void DisplayCmd(Cmd cmd, bool cmdModified, bool updateMacroDisplay, bool setCmdName)
        {
            if (cmd == null)
                return;
            // m_lock also serves as a guard, so a call made while another update holds it does
            // nothing.
            if (m_lock)
                return;
            m_lock = true;

            // Runs under the lock, so the text changes made below do not mark the command as
            // modified again.
            SetCmdModified(cmdModified);
            if (setCmdName)
                CmdNameCombo.Text = cmd.name;

            // Outside macro mode, a command with a macro list replaces m_macroCmdList and shows
            // that list. The fields below then show its first entry rather than the macro itself.
            if (!m_macro && updateMacroDisplay)
            {
                if (cmd.macroList != null)
                {
                    m_macroCmdList = new List<Cmd>(cmd.macroList);
                    DisplayMacroList(true, 0);
                    if (cmd.macroList.Count > 0)
                        cmd = cmd.macroList[0];
                }
                else
                {
                    m_macroCmdList = null;
                    // A command without a macro clears the macro list display.
                    DisplayMacroList(true, -1);
                }
            }

            // Clears m_lock before returning.
            if (cmd.cmdDef == null)
            {
                // The lock is cleared here because this return skips the normal release at the
                // end.
                m_lock = false;
                return;
            }

            // Packet types are matched by name. If no name matches, the current selection is kept.
            for (int i = 0; i < PktTypeCombo.Items.Count; i++)
            {
                CmdDef dc = (CmdDef)PktTypeCombo.Items[i];
                if (cmd.cmdDef.name == dc.name)
                {
                    PktTypeCombo.SelectedIndex = i;
                    break;
                }
            }

            // This changes the caller's command: when no DCS list applies, its dcsCmdDef is
            // cleared; when none is set, the first definition in the list is assigned.
            List<DCSCmdDef> cmdDefList = GetCurrentDCSCmdDefList(cmd.cmdDef.cmdCode);
            if (cmdDefList == null)
            {
                cmd.dcsCmdDef = null;
                DCSCmdCombo.DropDownStyle = ComboBoxStyle.DropDown;
                DCSCmdCombo.Enabled = false;
                DCSCmdCombo.Text = "<n/a>";
            }
            else
            {
                DCSCmdCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                DCSCmdCombo.Enabled = true;
                DCSCmdCombo.Items.Clear();
                if (cmd.dcsCmdDef == null)
                    SetDCSCmdDef(cmd, cmdDefList[0]);
                // Refills the DCS combo and selects the entry whose name matches the command's DCS
                // definition.
                foreach (DCSCmdDef dc in cmdDefList)
                {
                    DCSCmdCombo.Items.Add(dc);
                    if (cmd.dcsCmdDef.name == dc.name)
                    {
                        DCSCmdCombo.SelectedIndex = DCSCmdCombo.Items.Count - 1;
                    }
                }
            }

            // BTA does not apply to CSI or the generic standard, so the combo shows "<n/a>" and
            // cannot be edited.
            if ((m_isCSI) || (m_standard == DSIToPG.GENERIC_STANDARD))
            {
                BTACombo.Enabled = false;
                BTACombo.DropDownStyle = ComboBoxStyle.DropDown;
                BTACombo.Text = "<n/a>";
            }
            else if ((cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT) || ((cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL) && (cmd.cmdDef.nonPktCmd != DSIToPG.FILE_COMMAND)))
            {
                if (cmd.cmdDef.nonPktCmd == DSIToPG.BTA_PKT)
                {
                    BTACombo.Enabled = false;
                    BTACombo.DropDownStyle = ComboBoxStyle.DropDownList;
                    // For run-script and non-file signal commands that are BTA packets, BTA is
                    // fixed at index 1 and cannot be changed.
                    BTACombo.SelectedIndex = 1;
                }
                else
                {
                    BTACombo.Enabled = false;
                    BTACombo.DropDownStyle = ComboBoxStyle.DropDown;
                    BTACombo.Text = "<n/a>";
                }
            }
            else
            {
                BTACombo.Enabled = true;
                BTACombo.DropDownStyle = ComboBoxStyle.DropDownList;
                // Ordinary commands show their own BTA setting: index 1 when set, 0 when not.
                BTACombo.SelectedIndex = cmd.BTA ? 1 : 0;
            }

            // Run-script commands and the generic standard have no data transfer mode of their
            // own.
            if ((m_standard == DSIToPG.GENERIC_STANDARD) || (cmd.cmdDef.cmdCode == CmdDefs.CMD_RUN_SCRIPT))
            {
                CmdDTModeCombo.Enabled = false;
                CmdDTModeCombo.DropDownStyle = ComboBoxStyle.DropDown;
                CmdDTModeCombo.Text = "<n/a>";
            }
            else if (cmd.cmdDef.cmdCode == CmdDefs.CMD_VALTAVIK_SIGNAL)
            {
                // trigger commands: data transfer mode is fixed by the trigger type
                CmdDTModeCombo.Enabled = false;
                CmdDTModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                // Signal commands whose nonPktCmd is in this list show index 2, file commands show
                // index 0 and all other signal commands show index 1.
                int[] hsPhyConfigTriggers = new int[] { 27, 26, 25, 23, 24, 22 };
                if (cmd.cmdDef.nonPktCmd == DSIToPG.FILE_COMMAND)
                {
                    CmdDTModeCombo.SelectedIndex = 0;
                }
                else if (hsPhyConfigTriggers.Contains<int>(cmd.cmdDef.nonPktCmd))
                {
                    CmdDTModeCombo.SelectedIndex = 2;
                }
                else
                {
                    CmdDTModeCombo.SelectedIndex = 1;
                }
            }
            else if (!m_macro && G.m_dphyPkt.IsVideoCmd(cmd, m_standard))
            {
                // Outside macro mode, video commands show a fixed mode at index 2.
                CmdDTModeCombo.Enabled = false;
                CmdDTModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                CmdDTModeCombo.SelectedIndex = 2;
            }
            else
            {
                CmdDTModeCombo.Enabled = true;
                CmdDTModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                CmdDTModeCombo.SelectedIndex = cmd.DTMode;
            }

            // The file name box and Browse button are usable only when the definition takes a
            // file.
            if (cmd.cmdDef.enableFn)
            {
                FileNameTextBox.Enabled = true;
                FileNameTextBox.Text = cmd.fileName;
                BrowseButton.Enabled = true;
            }
            else
            {
                FileNameTextBox.Enabled = false;
                FileNameTextBox.Text = "<n/a>";
                BrowseButton.Enabled = false;
            }

            // Called while m_lock is still held; DisplayArguments saves and restores the lock, so
            // it stays held until the end of this method.
            DisplayArguments(cmd);

            m_lock = false;
        }

        // A custom checkbox changed, so the ArgList must be rebuilt from the current fields.
        private void DisplayCurrentCmdArguments()
        {
            // Skipped during programmatic updates, which refresh the rows themselves.
            if (m_lock)
                return;
            G.mainFrm.Status("");
            // Reads the current editor fields into m_saveCmd, so the rebuilt rows reflect the new
            // custom flags.
            ExtractCmd(ref m_saveCmd, false, false);

            DisplayArguments(m_saveCmd);
        }
        
        // uses passed cmd (if null) to define ArgList for normal display fields
        private void DisplayArguments(Cmd cmd)
        {
            // Does nothing until the form has finished initializing.
            if (!m_initialized)
                return;

            // The command passes through BuildArgList, so a null command or definition gives ten
            // blank rows.
            ArgList argList = BuildArgList(cmd);
            if (argList == null)
                return;

            // Custom check boxes are shown only where the header check and CRC fields can be
            // overridden; code 253 is among the excluded commands.
            bool enableArgChecks;
            // no custom check boxes on video, memory write, wait and trigger commands
            enableArgChecks = !G.m_dphyPkt.IsVideoCmd(cmd, m_standard) && !cmd.IsWriteMemCmd(m_standard) && (cmd.cmdDef.cmdCode != CmdDefs.CMD_RUN_SCRIPT) && (cmd.cmdDef.cmdCode != 253) && (cmd.cmdDef.cmdCode != CmdDefs.CMD_VALTAVIK_SIGNAL);

            // The previous lock state is saved and restored, so calls from inside DisplayCmd keep
            // its lock while the text boxes are written.
            bool temp = m_lock;
            m_lock = true;
            // Only the first ten rows are shown, one for each label, text box and check box.
            for (int i = 0; i < 10; i++)
            {
                m_textBoxes[i].Enabled = argList[i].m_enabled;
                m_textBoxes[i].Visible = argList[i].m_visible;
                m_textBoxes[i].Text = argList[i].m_value;
                m_labels[i].Text = argList[i].m_name;
                if (enableArgChecks &&
                    ((argList[i].m_name == "PHCRC[15:0]")
                    || (argList[i].m_name == "PHCRC[11:0]")
                    || (argList[i].m_name == "ECC[7:0]")
                    || (argList[i].m_name == "CRC[15:0]")))
                {
                    // Header check and CRC rows get a check box, and their text box is made
                    // narrower than row 0's text box to leave room for it.
                    m_textBoxes[i].Width = m_textBoxes[0].Width - BUTTON_COUNT;
                    m_checkBoxes[i].Visible = true;
                    m_checkBoxes[i].Checked = argList[i].m_custom;
                }
                else
                {
                    m_textBoxes[i].Width = m_textBoxes[0].Width;
                    m_checkBoxes[i].Visible = false;
                }
                // The HS Sym Rate row is computed for the command and stays read-only. For
                // example, 1.5e9 from GetHSSymRateForCmd shows as "1500.00".
                if (argList[i].m_name == "HS Sym Rate (Msps)")
                {
                    m_textBoxes[i].Enabled = false;
                    double value = 0;
                    GetHSSymRateForCmd(cmd, false, ref value);
                    m_textBoxes[i].Text = (value * 1e-6).ToString("F2");
                }
            }
            m_lock = temp;
        }

        public bool IsCurrentCmdRPCScript()
        {
            CmdDef cmdDef = GetCurrentCmdDef();
            if (cmdDef == null)
                return false;
            // A command counts as an RPC script when the selected packet type is named exactly
            // "RPC Script"; no selection gives false.
            return (cmdDef.name == "RPC Script");
        }
    }
}
