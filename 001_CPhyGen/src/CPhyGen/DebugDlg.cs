/*
 * Debug window that runs the DDR memory test and opens the calibration dialog. MemTest needs
 * m_comm from Init and calls Init with the global objects if that hasn't happened. The test splits
 * the range into 1 GB pieces and calls RunDDRTest once per piece. Each piece produces one result
 * line, and the lines go both to the log box and to a summary message. A user close only hides the
 * window, and hiding it turns the main form's status updates back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Modeless debug window: DDR memory test and the calibration dialog. m_ddrTestPat is the DDR test
    /// pattern, kept in App.Config. Closing the window only hides it; status updates of the main
    /// form resume then.
    /// </summary>
    public class DebugDlg : Form
    {
        /// <summary>
        /// Static, so the pattern outlives each dialog instance.
        /// </summary>
        public static int m_ddrTestPat = 0;
        public bool m_initialized = false;

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        PELNOFENComm m_comm;

        Label PatLabel = new Label();
        TextBox PatTextBox = new TextBox();
        Button MemTestButton = new Button();
        Button CalButton = new Button();
        TextBox LogTextBox = new TextBox();

        public DebugDlg()
        {
            Text = "Debug";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(440, 300);

            PatLabel.SetBounds(12, 17, 110, 18);
            PatLabel.Text = "DDR test pattern:";
            PatTextBox.SetBounds(125, 14, 90, 20);
            MemTestButton.SetBounds(225, 10, 100, 28);
            MemTestButton.Text = "Test DDR";
            MemTestButton.Click += new EventHandler(MemTestButton_Click);
            CalButton.SetBounds(330, 10, 100, 28);
            CalButton.Text = "Calibration...";
            CalButton.Click += new EventHandler(CalButton_Click);
            LogTextBox.SetBounds(12, 48, 418, 240);
            LogTextBox.Multiline = true;
            LogTextBox.ReadOnly = true;
            LogTextBox.ScrollBars = ScrollBars.Vertical;
            Controls.AddRange(new Control[] { PatLabel, PatTextBox, MemTestButton, CalButton, LogTextBox });
        }

        public void Init(PELNOFENComm comm, MainForm mainForm)
        {
            m_comm = comm;
            // Shown in hex with a 0x prefix, so MemTestButton_Click reads it back through its hex
            // branch.
            PatTextBox.Text = "0x" + m_ddrTestPat.ToString("X");
            ColorMgr.UpdateColors(this);
            m_initialized = true;
        }

        /// <summary>
        /// Runs the DDR pattern test over numBytes from address 0, in 1 GB parts. numBytes 0 tests
        /// the whole instrument memory.
        /// </summary>
        public void MemTest(int FPGAInx, int numBytes, int testPat)
        {
            if (!m_initialized)
                Init(G.m_comm, G.mainFrm);

            // 0x40000000 is 1073741824 bytes, i.e. 1 GB per RunDDRTest call.
            const int PART_LEN = 0x40000000;
            // The uint cast means a negative count is read as unsigned, e.g. -1 gives 4294967295
            // bytes.
            long total = (numBytes == 0) ? G.m_inst.m_maxDDRAddr : (uint)numBytes;
            string results = "";
            bool passed = true;

            Cursor = Cursors.WaitCursor;
            for (long addr = 0; addr < total; addr += PART_LEN)
            {
                // The last piece may be shorter: a total of 0x50000000 gives pieces of 0x40000000
                // and 0x10000000.
                int cnt = (int)Math.Min(PART_LEN, total - addr);
                // These result arrays have two entries and are indexed by FPGAInx, so FPGAInx must
                // be 0 or 1.
                uint[] counts = new uint[2];
                uint[] masks = new uint[2];
                bool[] testsPassed = new bool[2];
                int rc = m_comm.RunDDRTest(FPGAInx, (int)addr, cnt, testPat, counts, masks, testsPassed);

                // The end address is inclusive: addr + cnt - 1.
                string line = string.Format("DDR 0x{0:X8}-0x{1:X8}: ", addr, addr + cnt - 1);
                if (rc < 0)
                    line += "error " + rc.ToString();
                else if (testsPassed[FPGAInx])
                    line += "passed";
                else
                    line += string.Format("FAILED ({0} errors, mask 0x{1:X8})", counts[FPGAInx], masks[FPGAInx]);
                // An error or failure in any piece makes the whole test fail, but the loop still
                // tests the remaining pieces.
                passed &= (rc >= 0) && testsPassed[FPGAInx];
                results += line + "\r\n";
            }
            Cursor = Cursors.Default;

            LogTextBox.AppendText(results);
            MsgBox.OK("DDR memory test " + (passed ? "passed" : "failed") + ".\n\n" + results.Replace("\r\n", "\n"));
        }

        void MemTestButton_Click(object sender, EventArgs e)
        {
            string text = PatTextBox.Text.Trim();
            int pat;
            // A "0x" prefix (any case) selects hex parsing, otherwise decimal: "0x1F" and "31"
            // both give 31. HexNumber allows no sign, so "0xFFFFFFFF" parses as -1.
            bool ok = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out pat)
                : int.TryParse(text, out pat);
            if (!ok)
            {
                MsgBox.OK("The test pattern must be an integer.");
                return;
            }
            m_ddrTestPat = pat;

            // Serial number 0 means no instrument is connected.
            if (G.m_serNum == 0)
            {
                LogTextBox.AppendText("No instrument connected.\r\n");
                return;
            }
            // Tests FPGA 0, and numBytes 0 covers the whole instrument memory.
            MemTest(0, 0, m_ddrTestPat);
        }

        void CalButton_Click(object sender, EventArgs e)
        {
            CPhyGenInstCalDlg dlg = new CPhyGenInstCalDlg();
            dlg.ShowDialog(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide; other close reasons, such as
            // application shutdown, go ahead.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Checking m_initialized keeps a window that was never set up from touching the main
            // form.
            if (!Visible && m_initialized && G.m_pgForm != null)
                G.m_pgForm.EnableStatusUpdate(true);
            base.OnVisibleChanged(e);
        }
    }
}
