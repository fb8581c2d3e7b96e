/*
 * Lists the serial numbers of attached instruments with the given VID/PID and lets the user claim
 * one. FillDevList rebuilds the list and preselects the currently held device if it is present.
 * Connect, by button, Enter or double-click, checks that the serial is still attached before
 * claiming it; a failure shows a message and refreshes the list. Any close without OK cleans up
 * the pattern generator if it was online and acquires serial 0, leaving the program offline.
 * m_fwUpdateOnly is meaningful only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CPhyGen
{
    /// <summary>
    /// Lists the attached instruments with the given VID/PID by serial number. Connecting claims
    /// the chosen serial in G.m_commSupport's device list, where UpdatePostConnect reads it;
    /// Cancel sets the list to offline. m_fwUpdateOnly is true if the connection is only for a
    /// firmware update.
    /// </summary>
    public class ConnectDlg : Form
    {
        public bool m_fwUpdateOnly = false;

        int m_vid;
        int m_pid;
        /// <summary>
        /// Parallel to DevListBox.Items: a list box index is also the index of its serial here, and
        /// FillDevList refills both together.
        /// </summary>
        List<int> m_serNums = new List<int>();

        Label DevLabel = new Label();
        ListBox DevListBox = new ListBox();
        CheckBox FwUpdateCheckBox = new CheckBox();
        Button RefreshButton = new Button();
        Button ConnectButton = new Button();
        Button CnclButton = new Button();

        public ConnectDlg(int vid, int pid, bool allowFwUpdate)
        {
            m_vid = vid;
            m_pid = pid;

            Text = "Connect to Instrument";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, 250);

            DevLabel.SetBounds(12, 10, 220, 18);
            DevLabel.Text = "Instruments found (serial #):";
            DevListBox.SetBounds(12, 30, 220, 160);
            // A double-click goes through the same handler, so it gets the same validation as the
            // Connect button.
            DevListBox.DoubleClick += new EventHandler(ConnectButton_Click);
            FwUpdateCheckBox.SetBounds(12, 200, 300, 22);
            FwUpdateCheckBox.Text = "Connect only to update firmware";
            FwUpdateCheckBox.Visible = allowFwUpdate;
            RefreshButton.SetBounds(240, 30, 80, 28);
            RefreshButton.Text = "Refresh";
            RefreshButton.Click += new EventHandler(RefreshButton_Click);
            ConnectButton.SetBounds(240, 128, 80, 28);
            ConnectButton.Text = "Connect";
            ConnectButton.Click += new EventHandler(ConnectButton_Click);
            CnclButton.SetBounds(240, 162, 80, 28);
            CnclButton.Text = "Offline";
            // A Cancel DialogResult closes the modal dialog without a handler; OnFormClosed then
            // does the offline work.
            CnclButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { DevLabel, DevListBox, FwUpdateCheckBox, RefreshButton, ConnectButton, CnclButton });
            AcceptButton = ConnectButton;
            CancelButton = CnclButton;
            Load += new EventHandler(ConnectDlg_Load);
            ColorMgr.UpdateColors(this);
        }

        /// <summary>
        /// Claims serNum if an instrument with that serial is attached and no other program holds
        /// it. On failure the device list is left unchanged.
        /// </summary>
        public bool ValidateAndAcquireSerNum(int serNum)
        {
            // An empty result means the instrument is gone, so nothing is claimed and the device
            // list stays as it was.
            if (G.m_commSupport.m_pelnofenComm.FindDeviceIDs(m_vid, m_pid, serNum).Count == 0)
                return (false);
            return (G.m_commSupport.AcquireCurDevList(serNum));
        }

        void ConnectDlg_Load(object sender, EventArgs e)
        {
            FillDevList();
        }

        void FillDevList()
        {
            m_serNums = G.m_commSupport.m_pelnofenComm.FindDeviceIDs(m_vid, m_pid, -1);
            DevListBox.Items.Clear();
            foreach (int serNum in m_serNums)
                DevListBox.Items.Add(serNum.ToString());

            // With no matches nothing is selected and Connect stays disabled; otherwise the held
            // device is preselected, or the first row if it isn't listed.
            int curInx = m_serNums.IndexOf(G.m_commSupport.GetFirstDev());
            if (m_serNums.Count > 0)
                DevListBox.SelectedIndex = (curInx >= 0) ? curInx : 0;
            ConnectButton.Enabled = (m_serNums.Count > 0);
        }

        void RefreshButton_Click(object sender, EventArgs e)
        {
            FillDevList();
        }

        void ConnectButton_Click(object sender, EventArgs e)
        {
            int inx = DevListBox.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, e.g. after a double-click on an empty
            // list.
            if (inx < 0)
                return;

            int serNum = m_serNums[inx];
            if (!ValidateAndAcquireSerNum(serNum))
            {
                MsgBox.OK("Can't connect to instrument serial #" + serNum.ToString() + ". It is either no longer attached or in use by another program.");
                // Refilled so the list no longer shows a device that has gone.
                FillDevList();
                return;
            }
            // The checkbox counts only when it is visible, that is when the constructor got
            // allowFwUpdate.
            m_fwUpdateOnly = FwUpdateCheckBox.Visible && FwUpdateCheckBox.Checked;
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Offline, or the window closed without choosing: leave the program offline.
            if (DialogResult != DialogResult.OK)
            {
                // Pattern generator state is cleaned up before the device list changes, and only
                // if an instrument was online.
                if (!G.m_commSupport.IsOffline())
                    G.m_pgForm.CleanUpPG();
                G.m_commSupport.AcquireCurDevList(0);
                m_fwUpdateOnly = false;
            }
            base.OnFormClosed(e);
        }
    }
}
