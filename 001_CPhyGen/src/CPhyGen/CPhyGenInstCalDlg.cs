/*
 * A calibration and test dialog for the CPhy generator instrument, working through the shared
 * m_inst object taken from G when the dialog is built. It lets the user force a host symbol
 * pattern in HS or LP form, sweep the HS bit rate on a timer, and edit, fill, measure, read and
 * write a 48-row table of drive offset and gain values held in the instrument EEPROM. The static
 * m_settings object carries the pattern and sweep fields from one opening of the dialog to the
 * next. The constructor records the entry bit rate, and closing restores it unless "Show After
 * Close" is checked. UpdateStatus polls status flags and clock measurements into the labels at the
 * bottom.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    public partial class CPhyGenInstCalDlg : Form
    {
        const int LB_SETTABSTOPS = 203;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd, int wMsg, int wParam, ref int lParam);

        Timer m_calTimer = new Timer();
        /// <summary>
        /// Static, so these values outlive each dialog instance and seed the controls the next time
        /// the dialog opens.
        /// </summary>
        public static CalDlgSettings m_settings = new CalDlgSettings();

        /// <summary>
        /// True while the timed bit-rate sweep runs; CalTestButton_Click and CalTimerTick turn it
        /// on and off, and FormClosing reads it.
        /// </summary>
        bool m_calTest = false;
        BelriTia.PELNOFENComm m_comm;
        CPhyGenInst m_inst;
        /// <summary>
        /// Bit rate in effect when the dialog opened, restored on close unless the user asks to
        /// keep the output.
        /// </summary>
        double m_entryHSBitRate = 100e6;
        Control m_curFocusCtl = null;
        DSIToPG m_dsiToPG;

        // settings kept between openings of the dialog
        public class CalDlgSettings
        {
            public bool rawHS;
            public bool force;
            public string symSeq = "1";
            public bool isHS = true;
            public int repl = 1;
            /// <summary>
            /// Stored in bits per second; the text boxes show Mbps, so CalTestButton_Click
            /// multiplies by 1e6 and Load divides by 1e6.
            /// </summary>
            public double hsBitRate = 100e6;
            public double hsIncr = 10e6;
        }

        // initialize the calibration dialog
        internal CPhyGenInstCalDlg()
        {
            InitializeComponent();
            m_dsiToPG = G.m_dsiToPG;
            m_inst = G.m_inst;
            m_comm = G.m_comm;
            // m_inst must be assigned before this and the uses below, since every later step goes
            // through it.
            m_inst.NewSession();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
            Util.SetDefaultTextBoxKeyDown(this);
            SymSeqTextBox.Leave += TextBox_Leave;
            ReplTextBox.Leave += TextBox_Leave;
            m_calTimer.Tick += CalTimerTick;

            // set the color of the bottom label
            mainStatus.ForeColor = Clr.MenuItemFgClr;
            mainStatus.BackColor = Clr.MenuBgClr;
            mainStatus.Renderer = new CustomProfessionalRenderer();
            ((CustomProfessionalRenderer)mainStatus.Renderer).topEdgeHiliteWidth = 1;
            ((CustomProfessionalRenderer)mainStatus.Renderer).bottomEdgeHiliteWidth = 0;

            // Capture the current instrument rate and replication before InitControls, so the
            // close handler can restore the rate and the repl box starts from the instrument
            // value.
            m_entryHSBitRate = m_inst.m_hsBitRate;
            m_settings.repl = m_inst.m_hsRepl;

            // Setting the check boxes and radio buttons to a different state raises
            // CheckedChanged, so this may run UpdateHostPattern with the controls set up to that
            // point.
            InitControls();
        }

        private void InitVoltGrid()
        {
            // 48 rows = 4 lanes × 3 voltages (A, B, C) × 4 link states; GetVoltChanName and
            // CheckCalButton_Click use the same row order.
            VoltCalGrid.RowCount = 48;  // 48 rows
            VoltCalGrid.GridColor = System.Drawing.Color.Black;
            VoltCalGrid.BackgroundColor = Clr.ChildBgClr;
            VoltCalGrid.ForeColor = Color.Black;
            VoltCalGrid.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            VoltCalGrid.DefaultCellStyle.Font = new Font("Arial", 8f);
            VoltCalGrid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            VoltCalGrid.RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            VoltCalGrid.RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            VoltCalGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            VoltCalGrid.ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            VoltCalGrid.ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            VoltCalGrid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            VoltCalGrid.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 8f);

            for (int col = 0; col < VoltCalGrid.Columns.Count; col++)
            {
                DataGridViewColumn c = VoltCalGrid.Columns[col];
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
                if (col == 0)
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                else
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // Cells hold strings; WriteEEPROMButton_Click casts each value to string and
                // parses it, so the "d" format does not reformat these text values.
                c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
                c.DefaultCellStyle.Format = "d";
                c.ValueType = typeof(string);
                if (col == 0)
                {
                    c.ReadOnly = true;
                    c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                    c.DefaultCellStyle.BackColor = Color.LightGray;
                    // Column 0 is a read-only label column; matching the selection colors to its
                    // normal colors means selecting a name cell does not highlight it.
                    c.DefaultCellStyle.SelectionBackColor = c.DefaultCellStyle.BackColor;
                    c.DefaultCellStyle.SelectionForeColor = c.DefaultCellStyle.ForeColor;
                    c.DefaultCellStyle.SelectionForeColor = Color.Black;
                }
            }

            for (int row = 0; row < VoltCalGrid.RowCount; row++)
            {
                VoltCalGrid.Rows[row].Cells[0].Value = GetVoltChanName(row);
            }
        }

        private void P331CalDlg_Load(object sender, System.EventArgs e)
        {
            statusLabel.Text = "";
            // Load runs after the constructor, so this replaces the symbol sequence InitControls
            // copied from m_settings.
            SymSeqTextBox.Text = "7h";
            m_curFocusCtl = SymSeqTextBox;
            IncrTextBox.Text = (m_settings.hsIncr * 1.0e-6).ToString();
            ShowOutputCheckBox.Checked = false;
            // A change to this check box raises CheckedChanged, which calls UpdateHostPattern.
            HostPatternCheck.Checked = m_inst.IsHostPatternEnabled();
            Status(""); //enable the "Waiting for test" to not be present on formload.
            // The grid must have its 48 rows before ReadEEPROMIntoGrid writes into rows 0 to 47.
            InitVoltGrid();
            ReadEEPROMIntoGrid();
            this.Refresh();

            UpdateStatus();
        }

        //make the window so the grid fits en it, with no scrolling available.
        public void AdjustGridHeight()
        {
            // The height is headers plus 3 pixels plus the first five rows, so the grid must have
            // at least five rows when this runs.
            int hgt = VoltCalGrid.ColumnHeadersHeight + 3;
            for (int r = 0; r < 5; r++)
                hgt += VoltCalGrid.Rows[r].Height;

            VoltCalGrid.Height = hgt;

            this.Refresh();
        }

        // puts a temporary message into the status area of a test, typically in red
        public void Status(string msg)
        {
            // Clearing, pumping messages and pausing 100 ms makes a repeat of the same message
            // visibly blink. DoEvents also lets queued events such as clicks run before this
            // returns.
            statusLabel.Text = "";
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(100);
            statusLabel.Text = msg;
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(1);	// delay to let the error message over write with red text
        }

        // Callback for form closing
        private void P331CalDlg_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // A running sweep is stopped through the click handler; its stop branch does not use
            // sender or e, so nulls are passed.
            if (m_calTest)
                CalTestButton_Click(null, null);

            // Unless the user asked to keep the output, the rate is put back to the value captured
            // at construction and the LP pattern is reset.
            if (!ShowOutputCheckBox.Checked)
            {
                m_inst.ChangeBitRate(m_entryHSBitRate);
                m_inst.SetLPHostPatternToAllLP11(false);
            }
        }

        // initialize the controls based on the assay settings
        public void InitControls()
        {
            SymSeqTextBox.Text = m_settings.symSeq;
            ReplTextBox.Text = m_settings.repl.ToString();
            bool force = m_settings.force;
            bool isHS = m_settings.isHS;
            bool rawHS = m_settings.rawHS;
            HostPatternCheck.Checked = force;
            HSRadioButton.Checked = isHS;
            LPRadioButton.Checked = !isHS;
            RawHSCheck.Checked = rawHS;
        }

        // update host pattern
        public void UpdateHostPattern()
        {
            int[] intSyms;
            int repl = 0;

            Status("");
            // A negative return marks a parse error, whose text is in ERR.m_errorMsg.
            if (Util.ParseIntRadixList(SymSeqTextBox.Text, "Symbol sequence", out intSyms) < 0)
            {
                Status(ERR.m_errorMsg);
                return;
            }
            if (!Util.ParseIntRadix(ReplTextBox.Text, ref repl))
            {
                Status("Can't parse repl as integer");
                return;
            }
            // The settings are saved before the instrument is programmed, so a failed instrument
            // call still leaves them updated.
            m_settings.force = HostPatternCheck.Checked;
            m_settings.isHS = HSRadioButton.Checked;
            m_settings.symSeq = SymSeqTextBox.Text;
            m_settings.rawHS = RawHSCheck.Checked;
            m_settings.repl = repl;
            // LP mode needs a replication of at least 30; for example, an entry of 5 becomes 30 in
            // both the settings and the text box.
            if (!m_settings.isHS && repl < 30)
            {
                m_settings.repl = 30;
                ReplTextBox.Text = m_settings.repl.ToString();
            }

            int ret = 0;
            int len = intSyms.Length;

            // Example for HS: "1,2,3" yields four identical arrays [1,2,3], sent with width 4 and
            // length 3. Sequences longer than 16 symbols (HS) or 8 (LP) are cut to their first
            // symbols.
            if (m_settings.force)
            {
                if (m_settings.isHS)
                {
                    if (len > 16)
                        len = 16;

                    int[][] igSyms = new int[4][];
                    for (int ig = 0; ig < 4; ig++)
                    {
                        igSyms[ig] = new int[len];
                        Array.Copy(intSyms, igSyms[ig], len);
                    }
                    m_inst.SetHSRepl(m_settings.repl);
                    ret = m_inst.SetHSHostPattern(igSyms, m_settings.rawHS, 4, len, 1, true);
                }
                else
                {
                    if (len > 8)
                        len = 8;
                    int[][] igSyms = new int[4][];
                    for (int ig = 0; ig < 4; ig++)
                    {
                        igSyms[ig] = new int[len];
                        Array.Copy(intSyms, igSyms[ig], len);
                    }
                    // In LP mode every symbol gets the same replication count.
                    int[] repls = new int[len];
                    for (int p = 0; p < len; p++)
                        repls[p] = m_settings.repl;

                    ret = m_inst.SetLPHostPattern(igSyms, repls, len);
                }
            }
            else
            {
                // Without force, ret stays 0, so the status below reads "Normal output resumed."
                m_inst.SetLPHostPatternToAllLP11(false);
            }
            if (ret < 0)
            {
                Status(string.Format("Error {0} setting host pattern", ret));
            }
            else
            {
                if (m_settings.force)
                    Status("Host pattern set.");
                else
                    Status("Normal output resumed.");
            }

            // Refresh the status labels because the rate shown depends on the replication just
            // set.
            UpdateStatus();
        }

        // Callback for leaving the sync text box
        private void TextBox_Leave(object sender, System.EventArgs e)
        {
            // Leaving either the symbol or repl box reapplies the whole pattern, not just the
            // edited field.
            statusLabel.Text = "";
            UpdateHostPattern();
        }

        private void HostPatternCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateHostPattern();
        }
        private void RawHSCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateHostPattern();
        }
        private void LPRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateHostPattern();
        }
        private void HSRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateHostPattern();
        }


        /// <summary>
        /// Maps a grid row to its name: lane = chan / 12, voltage = (chan % 12) / 4, link state =
        /// chan % 4. Example: 17 gives lane 1, 5 / 4 = 1 → "_B_", 17 % 4 = 1 → "01", so "L1_B_01".
        /// </summary>
        private string GetVoltChanName(int chan)
        {
            int lane = chan / 12;
            int volt = (chan % 12) / 4;
            volt = volt % 3;
            int linkst = chan % 4;
            string[] volts = new string[] { "_A_", "_B_", "_C_" };
            string[] linkstates = new string[] { "00", "01", "10", "11" };
            return "L" + lane.ToString() + volts[volt] + linkstates[linkst];
        }

        private void WriteEEPROMButton_Click(object sender, EventArgs e)
        {
            Status("");

            CPhyInstEEPROMData data = new CPhyInstEEPROMData();
            const double defaultVal = 0.0;
            double val = 0.0;
            string str;
            // Every row is parsed before the confirmation prompt, so the EEPROM is written only
            // when all 96 fields parse; the first bad field stops the write and is named in the
            // status.
            for (int i = 0; i < 48; i++)
            {
                str = (string)VoltCalGrid.Rows[i].Cells[1].Value;
                if (!Util.ParseDouble(str, defaultVal, ref val))
                {
                    Status(string.Format("Error: can't parse {0} drvOff field", GetVoltChanName(i)));
                    return;
                }
                data.drvOff[i] = val;
                str = (string)VoltCalGrid.Rows[i].Cells[2].Value;
                if (!Util.ParseDouble(str, defaultVal, ref val))
                {
                    Status(string.Format("Error: can't parse channel {0} drvGain field.", GetVoltChanName(i)));
                    return;
                }
                data.drvGain[i] = val;
            }

            if (!MsgBox.YesNo("Overwrite EEPROM with new values?", "Warning", MsgBoxIcon.Warning))
                return;

            Application.DoEvents();
            int ret;
            // A negative result is reported as a verify failure; on success a new instrument
            // session is started.
            ret = m_inst.WriteEEPROMData(data, true);
            if (ret < 0)
            {
                Status(string.Format("Error: EEPROM verify failed."));
                return;
            }

            Status(string.Format("EEPROM programmed successfully."));
            m_inst.NewSession();
        }

        private void ReadEEPROMIntoGrid()
        {
            CPhyInstEEPROMData data = new CPhyInstEEPROMData();
            int ret = 0;
            ret = m_inst.ReadEEPROMData(data);

            // On a read error the grid keeps its current contents.
            if (ret < 0)
            {
                Status(string.Format("Error {0} reading EEPROM", ret));
                return;
            }
            // Values are shown with four decimals, matching DefaultButton_Click and
            // CalVoltButton_Click.
            for (int i = 0; i < 48; i++)
            {
                VoltCalGrid.Rows[i].Cells[1].Value = data.drvOff[i].ToString("F4");
                VoltCalGrid.Rows[i].Cells[2].Value = data.drvGain[i].ToString("F4");
            }

            // When offline the grid is still filled with whatever the read left in data, and only
            // the message differs.
            if (m_inst.IsOffline())
            {
                Status(string.Format("No instrument connected.  Setting defaults."));
                return;
            }

            Status(string.Format("EEPROM read successfully."));
        }

        private void ReadEEPROMButton_Click(object sender, EventArgs e)
        {
            Status("");

            if (!MsgBox.YesNo("Overwrite grid with values from EEPROM?", "Warning", MsgBoxIcon.Warning))
                return;
            ReadEEPROMIntoGrid();
        }

        private void ResetStatus()
        {
            m_inst.ResetCtn();
            m_inst.ResetInsertStatus();
            m_inst.ResetProcStatus();
        }
        private void UpdateStatus()
        {
            // The wait label shows only the first flag set, checked in the order BTA Ack, BTA
            // Resp, external, host. The flags below it are all listed, each followed by ", ".
            int procStatus = m_inst.GetProcStatus();
            if (procStatus.IsFlagSet((int)SEQST.SEQST_WAITING_FOR_BTAACK))
                BTALabel.Text = "Wait Status: waiting for BTA Ack";
            else if (procStatus.IsFlagSet((int)SEQST.SEQST_WAITING_FOR_BTARESP))
                BTALabel.Text = "Wait Status: waiting for BTA Resp";
            else if (procStatus.IsFlagSet((int)SEQST.SEQST_WAITING_FOR_EXT))
                BTALabel.Text = "Wait Status: waiting for external event";
            else if (procStatus.IsFlagSet((int)SEQST.SEQST_WAITING_FOR_HOST))
                BTALabel.Text = "Wait Status: waiting for host";
            else
                BTALabel.Text = "Wait Status: none";

            string procStatusText = "Status: ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_RECEIVED_BTAACK))
                procStatusText += "Saw BTA Ack, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_RECEIVED_BTARESP))
                procStatusText += "Saw BTA Resp, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_RECEIVED_EXTERNAL))
                procStatusText += "Saw Ext Evt, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_RECEIVED_HOST))
                procStatusText += "Saw Host Evt, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_BTAACK_TIMEOUT))
                procStatusText += "BTA Ack Timeout, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_BTARESP_TIMEOUT))
                procStatusText += "BTA Resp Timeout, ";
            if (procStatus.IsFlagSet((int)SEQST.SEQST_EXTERNAL_TIMEOUT))
                procStatusText += "Ext Evt Timeout, ";
            OtherStatusLabel.Text = procStatusText;

            ContLabel.Text = "Cont: " + m_inst.GetCtnString();

            double[] clkFreqs;
            uint[] clkErrors;
            m_inst.MeasClkFreqs(out clkFreqs, out clkErrors);
            bool force = HostPatternCheck.Checked;
            int numRepl;
            // When an HS pattern is forced, the rate uses the dialog's replication; otherwise it
            // uses the instrument's.
            if (force && m_settings.isHS)
                numRepl = m_settings.repl;
            else
                numRepl = m_inst.m_hsRepl;

            HSPLLLockedLabel.Text = "HSClkPLL: " + (m_inst.HSClkLocked() ? "Locked" : "Unlocked");
            double serBits = clkFreqs[1];
            // The serializer rate is 16 times clkFreqs[1], and the HS rate divides that by the
            // replication; for example 62.5 → 1000 Mbps serial, and with repl 4 → 250 Mbps.
            double rateMHz = 16 * serBits;
            double fullRate = rateMHz / numRepl;
            double rippleHz = clkFreqs[2];
            double hsRefHz = clkFreqs[7];
            HSClkFreqLabel.Text = "HS Rate: " + string.Format("{0:F0} Mbps", fullRate);
            SerBitRateLabel.Text = "Ser Rate: " + string.Format("{0:F0} Mbps", rateMHz);
            DDSClkLabel.Text = "DDSClk: " + string.Format("{0:F0} MHz", rippleHz);
            HSClkRefLabel.Text = "HSClkRef: " + string.Format("{0:F0} MHz", hsRefHz);
        }

        // Callback for calibration test state machine
        private void CalTimerTick(Object o, EventArgs e)
        {
            // Stopping first means the next tick is timed from after this step's work, not from
            // the previous tick.
            m_calTimer.Stop();
            double rate = m_settings.hsBitRate;
            int ret = m_inst.ChangeBitRate(rate);
            UpdateStatus();
            // ChangeBitRate can change the instrument replication, so the box and settings are
            // refreshed from it.
            m_settings.repl = m_inst.m_hsRepl;
            ReplTextBox.Text = m_settings.repl.ToString();

            if (ret < 0)
                statusLabel.Text = string.Format("Cal test at {0:f2} Mbps failed", rate * 1e-6);
            else
            {
                statusLabel.Text = string.Format("Cal test at {0:f2} Mbps succeeded", rate * 1e-6);
                // On success without Single Test, the rate steps up by hsIncr and the timer
                // restarts; for example start 100 and incr 10 try 100, 110, 120 Mbps… until a step
                // fails, Single Test is checked or Abort is pressed.
                if (!SingleShotCheckBox.Checked)
                {
                    m_settings.hsBitRate = m_settings.hsBitRate + m_settings.hsIncr;
                    m_calTimer.Start();
                    return;
                }
            }

            // turn off the cal test if we reached here
            m_calTest = false;
            CalTestButton.Text = "Cal Test";
        }

        // Callback for Cal Test button
        private void CalTestButton_Click(object sender, EventArgs e)
        {
            // The same button toggles: while a sweep runs it acts as Abort and stops the timer.
            if (m_calTest)
            {
                m_calTest = false;
                CalTestButton.Text = "Cal Test";
                m_calTimer.Stop();
                return;
            }

            // Both boxes are entered in Mbps and parsed straight into the static settings, then
            // scaled to bits per second below.
            if (!Util.ParseDouble(StartFreqTextBox.Text, ref m_settings.hsBitRate))
            {
                Status("Error {0} parsing starting frequency");
                return;
            }
            if (!Util.ParseDouble(IncrTextBox.Text, ref m_settings.hsIncr))
            {
                Status("Error {0} parsing frequency increment");
                return;
            }
            m_settings.hsBitRate *= 1.0e6;
            m_settings.hsIncr *= 1.0e6;

            m_calTest = true;
            CalTestButton.Text = "Abort";
            // The first rate change happens one second after the click, in CalTimerTick.
            m_calTimer.Interval = 1000;
            m_calTimer.Start();
        }

        private void ResetStatusButton_Click(object sender, EventArgs e)
        {
            ResetStatus();
        }

        private void UpdateStatusButton_Click(object sender, EventArgs e)
        {
            UpdateStatus();
        }
        private void DefaultButton_Click(object sender, EventArgs e)
        {
            // Fills only the grid; nothing reaches the EEPROM until Write EEPROM is used.
            const double dfDrvOff = 0.0;
            const double dfDrvGain = 0.25;
            for (int i = 0; i < 48; i++)
            {
                VoltCalGrid.Rows[i].Cells[1].Value = dfDrvOff.ToString("F4");
                VoltCalGrid.Rows[i].Cells[2].Value = dfDrvGain.ToString("F4");
            }

        }

        private void CalVoltButton_Click(object sender, EventArgs e)
        {
            CPhyInstEEPROMData data = new CPhyInstEEPROMData();

            Status("Calibrating voltages...");
            // The measured offsets and gains go only into the grid; on failure the grid is left
            // unchanged and the error text is shown.
            if (m_inst.NewCalVoltage(ref data) < 0)
            {
                Status(ERR.m_errorMsg);
                return;
            }
            for (int i = 0; i < 48; i++)
            {
                VoltCalGrid.Rows[i].Cells[1].Value = data.drvOff[i].ToString("F4");
                VoltCalGrid.Rows[i].Cells[2].Value = data.drvGain[i].ToString("F4");
            }
            Status("Done.");
        }

        private void CheckCalButton_Click(object sender, EventArgs e)
        {
            int[] meas = null;
            // Drives each of the 4 × 3 lane and voltage pairs with 0.0 and 0.4; the first failing
            // call stops the check with no message.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (m_inst.SetCalHSVoltage(i, j, 0.0, 0.4) < 0)
                        return;
                }
            }
            m_inst.CheckVoltages(ref meas);
            string resultsStr = "";
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    string[] cases = new string[] { "A", "B", "C" };
                    // The measurement array uses the grid row order, four link-state values per
                    // voltage. Example: lane 1, voltage C gives offset 20, reading meas[20..23],
                    // the rows named L1_C_00 to L1_C_11.
                    int offset = 12 * i + 4 * j;
                    resultsStr += string.Format("L{0} {1}: {2}, {3}, {4}, {5}", new object[] { i, cases[j], meas[offset], meas[offset + 1], meas[offset + 2], meas[offset + 3] });
                    resultsStr += Environment.NewLine;
                }
            }
            MsgBox.OK(resultsStr, "Voltage Measurements (mv)");
        }
    }
}
