/*
 * Turns an RBF image into an encoded firmware file, and sends, programs or verifies firmware on
 * the instrument whose serial number the dialog was given. Encoding copies the RBF and inserts a
 * 132-byte security section (four magic bytes plus 128 bytes of per-serial bits) at offset 0x4000;
 * reading a firmware file strips that section out again and checks the magic bytes. Program and
 * Verify first call OpenDevice, then run the flash work on a worker thread that reports through
 * m_threadState, while a 500 ms UI timer copies its status to the label and restores the buttons
 * when done. Close releases only what this dialog acquired and saves the fields for the next
 * dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace BelriTia
{
    public partial class FirmwareDlg : Form
    {
        /// <summary>
        /// Static, so the values survive between dialog instances; closeButton_Click writes them
        /// and the constructor copies them back only when useLastSettings is true.
        /// </summary>
        public static string m_lastPassword = "";
        public static string m_lastRbfFn = "";
        public static string m_lastSecurityFn = "";
        public static string m_lastFirmwareFn = "";

        /// <summary>
        /// Values of m_opInProgress; setButtonStates relabels the button for the running operation
        /// as "Stop".
        /// </summary>
        public const int OP_NONE = 0;
        public const int OP_VERIFY = 1;
        public const int OP_PROGRAM = 2;
        public const int OP_SOF = 3;
        /// <summary>
        /// Byte offset of the security section in an encoded file; everything before it is copied
        /// unchanged from the RBF.
        /// </summary>
        public const int SEC_OFF = 0x4000;
        /// <summary>
        /// Equals SEC_BYTES * 8, one bit per serial number starting at 1000 (see readFirmwareFile).
        /// </summary>
        public const int SEC_BITS = 1024;
        public const int SEC_BYTES = 128;
        /// <summary>
        /// Four magic bytes followed by the SEC_BYTES security bytes.
        /// </summary>
        public const int SEC_SEG_LEN = 132;


        /// <summary>
        /// Signature written by encodeFirmware and required by readFirmwareFile at the start of the
        /// security section, in this order.
        /// </summary>
        public const int SEC_MAGIC0 = 95;
        public const int SEC_MAGIC1 = 73;
        public const int SEC_MAGIC2 = 0xf2 - 0x10;
        public const int SEC_MAGIC3 = 74;

        /// <summary>
        /// Nonzero while a worker thread runs; Program and Verify clicks then request an abort
        /// instead of starting a new operation.
        /// </summary>
        int m_opInProgress;

        PELNOFENCommSupport m_commSupport;

        PELNOFENComm m_pelnofenComm;
        int m_serNum;

        /// <summary>
        /// Shared between the worker thread and threadTimerTick; abort requests and the timer read
        /// take a lock on it.
        /// </summary>
        ProgState m_threadState = new ProgState();	//!< used only if NOT reporting to main form
        /// <summary>
        /// A Windows Forms timer, so threadTimerTick runs on the UI thread and may touch controls
        /// directly.
        /// </summary>
        System.Windows.Forms.Timer m_threadTimer = new System.Windows.Forms.Timer();
        bool m_releaseSema;		// true if we have acquired the sema and we need to release it
        bool m_releaseDev;		// true if we have opened the device and we need to close it
        public bool m_didSOF;	// became true if SOF was done from this dialog (doesn't get set by external SOF)

        /// <summary>
        /// Public so a caller can change them after construction; FirmwareDlg_Load copies them into
        /// the text boxes when the form loads.
        /// </summary>
        public string m_password = "";
        public string m_rbfFn = "";
        public string m_securityFn = "";
        public string m_firmwareFn = "";

        /// <summary>
        /// Makes sure this dialog holds the semaphore for m_serNum and that the comm object is
        /// open, acquiring either only if it isn't already. On failure it writes the error code and
        /// serial number to the status bar and returns the negative code; callers just return,
        /// since the message is already shown.
        /// </summary>
        public int OpenDevice()
        {
            int ret;
            StringBuilder bld = new StringBuilder();

            if (m_serNum <= 0)
            {
                ret = -118;  // bad serNum probably means CommSupport.InitDevices hasn't been called after
                goto errorExit;									// StartSupport to update the array for us
            }

            // Taking the semaphore only when it isn't held keeps a second call from acquiring
            // twice; m_releaseSema records that this dialog must give it back on close.
            if (!m_commSupport.HaveSema(m_serNum))
            {
                if (!m_commSupport.AcquireSema(m_serNum))
                {
                    ret = -116;
                    goto errorExit;
                }
                m_releaseSema = true;
            }

            // A SerNum of zero is taken as not open; when another part of the program already
            // opened it, m_releaseDev stays false so close leaves it open.
            if (m_pelnofenComm.SerNum == 0)
            {
                ret = m_pelnofenComm.Open(0x8776, 0x5438, m_serNum);
                if (ret < 0)
                    goto errorExit;
                else
                    m_releaseDev = true;
            }
            return 0;

        errorExit:	// here for all errors

            bld.AppendFormat("Error {0} opening instrument (serNum = {1})", ret, m_serNum);
            statusLabel.Text = bld.ToString();
            return ret;
        }
        /// <summary>
        /// Copies the comm objects and serial number, fills the text boxes from the public fields
        /// (optionally seeded from the static last values), and calls setButtonStates so the
        /// password-gated controls start out disabled unless the restored password passes.
        /// </summary>
        public FirmwareDlg(int serNum, PELNOFENCommSupport commSupport, bool useLastSettings)
        {
            InitializeComponent();

            this.StartPosition = FormStartPosition.CenterScreen;
            ColorMgr.UpdateColors(this);

            m_pelnofenComm = commSupport.m_pelnofenComm;
            m_commSupport = commSupport;
            m_serNum = serNum;

            m_didSOF = false;

            // these can be set by the outside (and they're only valid if true)
            if (useLastSettings)
            {
                m_password = m_lastPassword;
                m_rbfFn = m_lastRbfFn;
                m_securityFn = m_lastSecurityFn;
                m_firmwareFn = m_lastFirmwareFn;
            }

            // show the filenames that are currently in the form (until 
            // the form is told of a change through a public member variable)
            password.Text = m_password;
            rbfFileName1.Text = m_rbfFn;
            securityFileName.Text = m_securityFn;
            firmwareFileName.Text = m_firmwareFn;

            this.Text = "Update Firmware - " + serNum.ToString();
            ColorMgr.UpdateColors(this);

            // The casts rely on the renderer assigned just above being a
            // CustomProfessionalRenderer.
            statusStrip1.Renderer = new CustomProfessionalRenderer();
            ((CustomProfessionalRenderer)statusStrip1.Renderer).topEdgeHiliteWidth = 1.0f;
            ((CustomProfessionalRenderer)statusStrip1.Renderer).bottomEdgeHiliteWidth = 0.0f;
            setButtonStates();

            statusLabel.Text = "Ready.";

        }
		/// <summary>
		/// Lets the user pick the .iic file that ProgramIICButton_Click sends.
		/// </summary>
		private void browseIICButton_Click(object sender, System.EventArgs e)
		{
			statusLabel.Text = "";
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "IIC Files|*.iic";
			dlg.CheckFileExists = true;
			// Opens the picker in the folder of the current entry; an exception from an empty or
			// malformed path is swallowed so the picker opens at its default folder.
			try { dlg.InitialDirectory = System.IO.Path.GetDirectoryName(this.IICFileNameTextBox.Text); }
			catch { } 
			if ( dlg.ShowDialog() == DialogResult.OK )
			{ 
				this.IICFileNameTextBox.Text = dlg.FileName;
			}
		}

        private void browseRbf1_Click(object sender, System.EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "RBF Files|*.rbf";
            dlg.CheckFileExists = true;
            try { dlg.InitialDirectory = System.IO.Path.GetDirectoryName(this.rbfFileName1.Text); }
            catch { }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.rbfFileName1.Text = dlg.FileName;
                // Suggests the encode output: same folder and base name with .rbx, e.g.
                // C:\fw\top.rbf gives C:\fw\top.rbx.
                this.firmwareFileName.Text = System.IO.Path.GetDirectoryName(dlg.FileName) + "\\"
                    + System.IO.Path.GetFileNameWithoutExtension(dlg.FileName) + ".rbx";
            }
        }

        private void browseSecurity_Click(object sender, System.EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "DAT Files|*.dat";
            dlg.CheckFileExists = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.securityFileName.Text = dlg.FileName;
            }
        }

        private void browseFirmware_Click(object sender, System.EventArgs e)
        {
            statusLabel.Text = "";
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "RBX Files|*.rbx";
            dlg.CheckFileExists = true;
            try { dlg.InitialDirectory = System.IO.Path.GetDirectoryName(this.firmwareFileName.Text); }
            catch { }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.firmwareFileName.Text = dlg.FileName;
            }
        }

        private void ProgramIICButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                statusLabel.Text = "Programming IIC file...";
                // DoEvents repaints the status label before the blocking WriteIIC call; any
                // exception ends in the same error message.
                Application.DoEvents();
				string fn = this.IICFileNameTextBox.Text;

				if ( !System.IO.File.Exists(fn) )
				{
					statusLabel.Text = "Error: can't find IIC File " + fn;
					return;
				}

				int err = m_pelnofenComm.WriteIIC(fn);
				if ( err == USB4Call.NO_ERROR )
				{
					statusLabel.Text = "IIC file programmed successfully.";
				}
				else
				{
					statusLabel.Text = "Error programming IIC file." ;
				}
			} catch
			{
				statusLabel.Text = "Error programming IIC file.";
			}

		}

        /// <summary>
        /// Builds the .rbx from the RBF and security file names; ERROR_UPDATE_EXECUTE from
        /// encodeFirmware is reported as success.
        /// </summary>
        private void encodeButton_Click(object sender, System.EventArgs e)
        {
            statusLabel.Text = "";
            int ret;

            ret = encodeFirmware(rbfFileName1.Text, securityFileName.Text, firmwareFileName.Text);
            if (ret < 0 && ret != USB4Call.ERROR_UPDATE_EXECUTE)	// -999 = ERROR_UPDATE_EXECUTE = have to restart after update 
            {
                statusLabel.Text = string.Format("Error {0} encoding firmware file", ret);
                return;
            }
            statusLabel.Text = "Firmware file encoded.";
        }

        private void SOFButton_Click(object sender, System.EventArgs e)
        {
            int ret;
            statusLabel.Text = "";

            // Stops the module program window first, then OpenDevice must succeed before the RBF
            // is sent to the FPGA.
            G.m_pgForm.PGAbort();           // make sure module program window isn't open accessing the dll or HW

            ret = OpenDevice();
            if (ret != USB4Call.NO_ERROR)
                return;

            statusLabel.Text = string.Format("Sending RBF file...");
            Application.DoEvents();
            Thread.Sleep(1);

            string rbfFn = this.rbfFileName1.Text;
            ret = m_commSupport.m_pelnofenComm.SOF(0, rbfFn);
            if (ret < 0)
                goto errorExit;

            statusLabel.Text = "RBF file sent successfully.";
            // Set only on success, so a caller can check after the dialog closes whether this
            // dialog loaded the FPGA.
            m_didSOF = true;
            return;

        errorExit:
            statusLabel.Text = string.Format("Error {0} sending RBF file to FPGA", ret);
            return;
        }

		/// <summary>
		/// One handler for both roles: while a worker runs the button reads "Stop" and a click only
		/// sets the abort flag; otherwise it opens the device, checks the firmware file, and starts
		/// startProgram on a worker thread.
		/// </summary>
		private void programButton_Click(object sender, System.EventArgs e)
		{
			statusLabel.Text = "Opening device...";
			Application.DoEvents();
			Thread.Sleep(1);
			if ( m_opInProgress != 0 )
			{
				lock(m_threadState)
				{
					m_threadState.abort = true;
				}

			}
			else 
			{
				int ret = OpenDevice();
				if ( ret != USB4Call.NO_ERROR )
				{
					return;
				}

                // A zero length stops here, before any thread or timer is started.
                if (FileIO.FileLen(this.firmwareFileName.Text) == 0)
                {
                    statusLabel.Text = "Can't open firmware file.";
                    return;
                }

				// Set before the thread starts so setButtonStates and later clicks already see the
				// operation as running.
				m_opInProgress = OP_PROGRAM;
				setButtonStates();
				m_threadState.Init();
				Thread t = new Thread(new ThreadStart(startProgram));
				t.Start();

				m_threadTimer.Tick += new EventHandler(threadTimerTick);
				m_threadTimer.Interval = 500;	//500ms
				m_threadTimer.Start();
			}
		}

		/// <summary>
		/// Same pattern as programButton_Click, but starts startVerify on the worker thread.
		/// </summary>
		private void verifyButton_Click(object sender, System.EventArgs e)
		{
			statusLabel.Text = "";
			if ( m_opInProgress != 0 )
			{
				lock(m_threadState)
				{
					m_threadState.abort = true;
				}

			}
			else 
			{
				int ret = OpenDevice();
				if ( ret != USB4Call.NO_ERROR )
				{
					return;
				}

                if (FileIO.FileLen(this.firmwareFileName.Text) == 0)
                {
                    statusLabel.Text = "Can't open firmware file.";
                    return;
                }

                m_opInProgress = OP_VERIFY;
				setButtonStates();
				m_threadState.Init();
				Thread t = new Thread(new ThreadStart(startVerify));
				t.Start();

				m_threadTimer.Tick += new EventHandler(threadTimerTick);
				m_threadTimer.Interval = 500;	// 500ms
				m_threadTimer.Start();
			}
		}

		/// <summary>
		/// With ControlBox false this button is the dialog's close path; it is disabled while an
		/// operation runs.
		/// </summary>
		private void closeButton_Click(object sender, System.EventArgs e)
		{
			if ( m_releaseSema )
			{
				m_commSupport.ReleaseSema(m_serNum);
				m_releaseSema = false;
			}
			if ( m_releaseDev )
			{
				m_pelnofenComm.Close();		
				m_releaseDev = false;	
			}
            m_password = password.Text;
            m_rbfFn = rbfFileName1.Text;
            m_securityFn = securityFileName.Text;
            m_firmwareFn = firmwareFileName.Text;

            // Saved to the statics so a later dialog built with useLastSettings = true starts with
            // these entries.
            m_lastPassword = m_password;
            m_lastRbfFn = m_rbfFn;
            m_lastSecurityFn = m_securityFn;
            m_lastFirmwareFn = m_firmwareFn;

            Close();
        }

        /// <summary>
        /// Runs on the worker thread; every result, including a file read error, goes to
        /// m_threadState, and threadTimerTick shows it.
        /// </summary>
        public void startVerify()
        {
            bool secEnabled = false;
            byte[] firmwareBuf = null;
            int firmwareBufLen = 0;
            
            int ret = readFirmwareFile(this.firmwareFileName.Text, ref secEnabled, ref firmwareBuf, ref firmwareBufLen);
            if (ret < 0)
            {
                m_threadState.statusString = string.Format("Error {0} reading firmware file", ret);
                m_threadState.statusCode = ProgState.PS_DONE_ERROR;
                return;
            }

            // secEnabled is ignored here, since this is told to us by SOF, in reponse to Verify
            m_commSupport.m_pelnofenComm.VerifyPLDFlash(3, 3, firmwareBuf, firmwareBufLen, false, m_threadState, true);		// 4000 for produciton and 3 for development, leave out NUM_FPGA_SEGMENTS
        }

        /// <summary>
        /// Runs on the worker thread; reads and unpacks the .rbx, then programs the flash,
        /// reporting through m_threadState.
        /// </summary>
        public void startProgram()
        {
            bool secEnabled = false;
            byte[] firmwareBuf = null;
            int firmwareBufLen = 0;
            int ret = 0;
            
            ret = readFirmwareFile(this.firmwareFileName.Text, ref secEnabled, ref firmwareBuf, ref firmwareBufLen);
            if (ret < 0)
            {
                m_threadState.statusString = string.Format("Error {0} reading firmware file", ret);
                m_threadState.statusCode = ProgState.PS_DONE_ERROR;
                return;
            }

            // can't enforce secEnabled here, because it doesn't cause startup to wait until PELNOFENServer is restarted
            // to go on programming firmware. Additionally this user can update firmware on other TMPCs 
            // and the PELNOFENServer
            ret = m_commSupport.m_pelnofenComm.ProgramPLDFlash(3, firmwareBuf, firmwareBufLen, m_threadState);		// 4000 for produciton and 3 for development, leave out NUM_FPGA_SEGMENTS
            // Writes a generic error only when ProgramPLDFlash failed without posting a final
            // state itself, so a more specific message from it is kept.
            if (ret < 0 && m_threadState.statusCode != ProgState.PS_DONE_ERROR && m_threadState.statusCode != ProgState.PS_DONE_SUCCESS)
            {
                m_threadState.statusString = string.Format("Error {0} programming firmware", ret);
                m_threadState.statusCode = ProgState.PS_DONE_ERROR;
            }
        }

		/// <summary>
		/// Every 500 ms copies the worker's status text to the label; a done state, success or
		/// error, clears m_opInProgress, restores the buttons and stops the timer.
		/// </summary>
		private void threadTimerTick(object o, EventArgs e)
		{
			lock(m_threadState)
			{
				statusLabel.Text = m_threadState.statusString;
				if ( m_threadState.statusCode == ProgState.PS_DONE_ERROR || m_threadState.statusCode == ProgState.PS_DONE_SUCCESS )
				{
					m_opInProgress = OP_NONE;
					setButtonStates();
					m_threadTimer.Stop();
				}
			}
		}

        /// <summary>
        /// Enables the encode, SOF, RBF, security and IIC controls only when the password text
        /// parses as an integer and passes a fixed arithmetic check; text that doesn't parse leaves
        /// them disabled. It then sets Program, Verify and Close from m_opInProgress.
        /// </summary>
        private void setButtonStates()
        {
            bool isLegit = false;
            try
            {
                isLegit = (Convert.ToInt32(password.Text) - 1) / 18 == 303241;                
            }
            catch { }

            encodeButton.Enabled = isLegit;
            SOFButton.Enabled = isLegit;
            browseSecurity.Enabled = isLegit;
            browseRbf1.Enabled = isLegit;
            rbfFileName1.Enabled = isLegit;
            securityFileName.Enabled = isLegit;
			this.IICFileNameTextBox.Enabled = isLegit;
			this.browseIICButton.Enabled = isLegit;
			this.ProgramIICButton.Enabled = isLegit;



            // While running, the button for the current operation stays enabled and reads "Stop"
            // so it can abort; the other operation buttons, Encode and Close are disabled.
            if (m_opInProgress != OP_NONE)
            {
                if (m_opInProgress == OP_VERIFY)
                {
                    verifyButton.Text = "Stop";
                }
                else
                    verifyButton.Enabled = false;

                if (m_opInProgress == OP_PROGRAM)
                {
                    programButton.Text = "Stop";
                }
                else
                    programButton.Enabled = false;

                if (m_opInProgress == OP_SOF)
                {
                    SOFButton.Text = "Stop";
                }
                else
                    SOFButton.Enabled = false;

                encodeButton.Enabled = false;
                closeButton.Enabled = false;
            }
            else
            {
                // Idle: Program, Verify and Close are enabled whatever the password, and all
                // labels are restored.
                verifyButton.Enabled = true;
                programButton.Enabled = true;
                closeButton.Enabled = true;

                programButton.Text = "Program";
                verifyButton.Text = "Verify";
                SOFButton.Text = "SOF";
            }
        }

        private void password_TextChanged(object sender, EventArgs e)
        {
            setButtonStates();
        }

        /// <summary>
        /// Fills bits[offset] through bits[offset + cnt - 1] with 0xff and returns 0, so in an
        /// encoded file every per-serial security bit reads as set.
        /// </summary>
        int readSecurityBits(string fn, byte[] bits, int offset, int cnt)
        {
            for (int i = offset; i < offset+cnt; i++)
                bits[i] = 0xff;
            return 0;
        }
 
        /// <summary>
        /// Use this to read firmware with security bypassed
        /// </summary>
        public static int readFirmwareFileNoSecurity(string firmwareFn, ref byte[] firmwareBuf)
        {
            int ret;
            byte[] junkBuf = new byte[SEC_SEG_LEN];

            // find number of bytes in file and extract FPGA file 
            // (file total length - 132 = rbfCnt)
            ret = FileIO.FileLen(firmwareFn);
            // A length of zero or less is returned as is, so an empty file comes back as 0.
            if (ret <= 0)
                return ret;     // error
            int rbfCnt = ret - SEC_SEG_LEN;

            // get memory
            if (firmwareBuf == null || rbfCnt > firmwareBuf.Length)
                firmwareBuf = new byte[rbfCnt];

            // read and verify system portion of file
            ret = FileIO.FileReadBytes(firmwareFn, 0, firmwareBuf, 0x0000, SEC_OFF);
            if (ret < 0)
                return ret;

            // read first 132 bytes (including the bogus 4 + 128 bytes)
            ret = FileIO.FileReadBytes(firmwareFn, SEC_OFF, junkBuf, 0x0000, SEC_SEG_LEN);     // throw this away
            if (ret < 0)
                return ret;

            // read rbf portion of file, skipping over the 132 byte
            // security section at 0x4000
            ret = FileIO.FileReadBytes(firmwareFn, SEC_OFF + SEC_SEG_LEN, firmwareBuf, SEC_OFF, rbfCnt - SEC_OFF);
            if (ret < 0)
                return ret;

            return USB4Call.NO_ERROR;
        }


        /// <summary>
        /// Reverses encodeFirmware: firmwareBuf gets the file minus its 132-byte security section,
        /// which goes into secBits. It returns -121 when the four magic bytes don't match, and
        /// otherwise sets secEnabled from this instrument's bit.
        /// </summary>
        public int readFirmwareFile(string firmwareFn, ref bool secEnabled, ref byte[] firmwareBuf, ref int firmwareBufLen)
        {
            int ret;
            byte[] secBits = new byte[SEC_SEG_LEN];

            // find number of bytes in file and extract FPGA file 
            ret = FileIO.FileLen(firmwareFn);
            if (ret <= 0)
                return ret;     // error


            firmwareBufLen = ret - SEC_SEG_LEN;
            firmwareBuf = new byte[firmwareBufLen];

            // read and verify system portion of file
            ret = FileIO.FileReadBytes(firmwareFn, 0, firmwareBuf, 0x0000, SEC_OFF);
            if (ret < 0)
                return ret;

            // read first 132 bytes (including the first 4 bytes of security section)
            ret = FileIO.FileReadBytes(firmwareFn, SEC_OFF, secBits, 0x0000, SEC_SEG_LEN);
            if (ret < 0)
                return ret;


            // read rbf portion of file, skipping over the 132 byte
            // security section at 0x4000
            ret = FileIO.FileReadBytes(firmwareFn, SEC_OFF + SEC_SEG_LEN, firmwareBuf, SEC_OFF, firmwareBufLen - SEC_OFF);
            if (ret < 0)
                return ret;

            // The magic check runs only after all three reads, so firmwareBuf and firmwareBufLen
            // are already filled when -121 is returned.
            if (secBits[0] != SEC_MAGIC0 || secBits[1] != SEC_MAGIC1 || secBits[2] != SEC_MAGIC2 || secBits[3] != SEC_MAGIC3)
            {
                return -121;
            }

            // Serial 1000 maps to bit 0. Example: serial 1013 gives bitNum 13, bytePos 1, bitPos
            // 5, so the test is secBits[5] & 0x20. The +4 skips the magic bytes.
            int bitNum = m_serNum - 1000;
            int bytePos = bitNum / 8;
            int bitPos = bitNum & 7;
            secEnabled = false;
            // Serial numbers from 2024 upward give bytePos 128 or more and leave secEnabled false.
            if (bytePos >= 0 && bytePos < SEC_BYTES)
            {
                secEnabled = ((secBits[4 + bytePos] & (1 << bitPos)) != 0) ? true : false;
            }
            return USB4Call.NO_ERROR;
        }

        /// <summary>
        /// Writes an output of RBF length + 132 bytes: the first 0x4000 RBF bytes, the magic bytes,
        /// 128 security bytes, then the rest of the RBF. Example: a 20000-byte RBF gives a
        /// 20132-byte file, with RBF bytes 16384-19999 written at output offset 16516. It returns
        /// the first negative code, or the result of the final write.
        /// </summary>
        public int encodeFirmware(string rbfFn, string secFn, string firmwareFn)
        {
            int ret;

            // find length of rbf file and create memory buffer for it
            ret = FileIO.FileLen(rbfFn);
            if (ret < 0)
                return ret;
            int rbfFileLen = ret;

            // plus 132 bytes which is security section
            byte[] totalFirmwareBuf = new byte[rbfFileLen + SEC_SEG_LEN];
            ret = FileIO.FileReadBytes(rbfFn, 0, totalFirmwareBuf, 0x0000, SEC_OFF);
            if (ret < 0)
                return ret;

            // put SEC_MAGIC in
            totalFirmwareBuf[SEC_OFF] = SEC_MAGIC0;
            totalFirmwareBuf[SEC_OFF + 1] = SEC_MAGIC1;
            totalFirmwareBuf[SEC_OFF + 2] = SEC_MAGIC2;
            totalFirmwareBuf[SEC_OFF + 3] = SEC_MAGIC3;

            // put security bits in
            ret = readSecurityBits(secFn, totalFirmwareBuf, SEC_OFF + 4, SEC_BYTES);
            if (ret < 0)
                return ret;

            // read rbf portion of file with offset into buffer
            ret = FileIO.FileReadBytes(rbfFn, SEC_OFF, totalFirmwareBuf, SEC_OFF + SEC_SEG_LEN, rbfFileLen - SEC_OFF);
            if (ret < 0)
                return ret;

            ret = FileIO.FileWriteBytes(firmwareFn, totalFirmwareBuf, (rbfFileLen + SEC_SEG_LEN));
            return ret;
        }

        /// <summary>
        /// Runs when the form loads, so values a caller put into the public fields after
        /// construction show up in the text boxes.
        /// </summary>
        private void FirmwareDlg_Load(object sender, EventArgs e)
        {
            password.Text = m_password;
            rbfFileName1.Text = m_rbfFn;
            securityFileName.Text = m_securityFn;
            firmwareFileName.Text = m_firmwareFn;
        }

    }

}
