/*
 * Shows a block of integer or byte data as read-only formatted text in a dialog and lets the user
 * save that text to a file. The constructor stores the source arrays and options and calls
 * ParseData, which builds m_text and m_count. The Load handler then calls SetData to put that text
 * into the box, so the text is built before the form is shown. GetData copies the box back into
 * m_text before OK or a save, and SaveData writes m_text to a path that is either given or chosen
 * by browsing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelriTia;

namespace CustomControls
{
    public partial class DataDisplayDlg : Form
    {
        public string m_text = "";
        public bool m_hex = true;
        public int m_maxHexDigits = 2;
        public bool m_lock = false;
        public string m_fileName = "";
        public byte[] m_srcByteData = null;
        /// <summary>
        /// When this is non-null it takes precedence and m_srcByteData is ignored.
        /// </summary>
        public int[] m_srcIntData = null;
        /// <summary>
        /// Bits tested on each int element; an element with any of these bits set begins a new text
        /// line.
        /// </summary>
        public int m_newLineCodeMask = -1;
        public int m_count = 0;

        public DataDisplayDlg(string title, byte[] srcByteData, int[] srcIntData, int maxHexDigits, bool hex, int newLineCodeMask)
        {
            InitializeComponent();
            this.CenterToParent();
            DataEntryTextBox.Leave += new EventHandler(TextBox_Leave);
            m_srcIntData = srcIntData;
            m_srcByteData = srcByteData;
            m_hex = hex;
            m_maxHexDigits = maxHexDigits;
            m_newLineCodeMask = newLineCodeMask;
            Text = title;
            ParseData();
            BelriTia.Util.SetDefaultTextBoxKeyDown(this);
            ColorMgr.UpdateColors(this);
        }

        private void ParseData()
        {
            bool showAsterisks = false;
            int start = 0;

            // format source data into text lines...
            // --------------------------------
            m_text = "";
            // Each line runs from start up to the next element whose masked bits are non-zero, and
            // the first element of a line is taken regardless of its bits. Example: data {100h, 1,
            // 2, 100h, 3} with mask 100h gives the lines [100h 1 2] and [100h 3]; with mask 0
            // everything lands on one line.
            if (m_srcIntData != null) {
                int[] intData = new int[m_srcIntData.Length];
                int end;

                while (start < m_srcIntData.Length) {
                    end = start + 1;
                    while ((end < m_srcIntData.Length) && ((m_srcIntData[end] & m_newLineCodeMask) == 0)) {
                        end++;
                    }
                    int count = end - start;
                    // The line is copied to the front of the reused buffer, and count tells the
                    // formatter how many leading entries to use, so stale entries past count are
                    // not part of the line.
                    System.Array.Copy(m_srcIntData, start, intData, 0, count);

                    m_text += FileIO.FormatIntListData(intData, m_hex, count, m_maxHexDigits, ref showAsterisks);
                    m_text += Environment.NewLine;
                    start = end;
                }
                // m_count is the element total, not the number of lines.
                m_count = m_srcIntData.Length;
            } else {
                m_text = FileIO.FormatByteListData(m_srcByteData,m_hex, int.MaxValue, ref showAsterisks);
                m_count = m_srcByteData.Length;
            }
        }

        private void DisplayData()
        {
            Status("");
            DataEntryTextBox.ReadOnly = true;
            DataEntryTextBox.ForeColor = System.Drawing.Color.Black;
            DataEntryTextBox.Font = new Font("Courier New", 10);
            DataEntryTextBox.Text = m_text;
            // Replaces the designer's placeholder label text.
            DataLenLabel.Text = "(data count = " + m_count.ToString() + ")";

            DataEntryTextBox.SelectionLength = 0;
            DataEntryTextBox.SelectionStart = 0;
            OKButton.Focus();
        }

        private void SetData()
        {
            m_lock = true;
            DisplayData();
            m_lock = false;
        }

        private void GetData()
        {
            m_text = DataEntryTextBox.Text;
        }

        /// <summary>
        /// Reads the box text back and redisplays it when focus leaves, which reapplies the
        /// read-only black Courier formatting.
        /// </summary>
        public void TextBox_Leave(object sender, EventArgs e)
        {
            GetData();
            SetData();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            GetData();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void DataDisplayDlg_Load(object sender, EventArgs e)
        {
            SetData();
        }

        private void Status(string txt)
        {
            statusStrip1.Text = txt;
        }

        public int SaveData(string fileName)
        {
            int bytesWritten = 0;
            bool err = false;

            // With no name given the user browses for a .txt path; cancelling returns 0 and writes
            // nothing.
            if ((fileName == null) && (!FileIO.BrowseSaveFile("", ".txt", ref fileName, new string[] { "txt" }))) {
                return 0;
            }

            GetData();

            if (!err) {
                m_fileName = fileName;
                // The existing file is deleted first so that FileAppendString starts from an empty
                // file and the result holds only m_text.
                if (File.Exists(fileName)) {
                    File.Delete(fileName);
                }
                bytesWritten = FileIO.FileAppendString(fileName, m_text, false);
            }
            return bytesWritten;
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            SaveData(null);
        }
    }
}
