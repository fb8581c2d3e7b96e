/*
 * Edits script text in a multi-line box, with a strip of script templates to insert and a set of
 * Ctrl-key editing commands that move the caret, mark a selection, and cut and paste line tails
 * through a private clip buffer. Template items insert their own menu text below the caret line.
 * PreviewKey handles the Ctrl keys: it converts between absolute indices and line/column pairs
 * through CmdTextCharInx and CmdTextLineLength and applies each move through SetSelection. Marking
 * state in m_selecting, m_selectingStart and m_selectingEnd is shared by those methods. After
 * closing, the caller reads m_changed and m_text, while m_modified decides whether Cancel asks for
 * confirmation.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace CustomControls
{
    public partial class ScriptEditDlg : Form
    {
        /// <summary>
        /// Set true only by OK, together with m_text; the caller checks it after the dialog closes,
        /// because no DialogResult is set here.
        /// </summary>
        public bool m_changed = false;
        /// <summary>
        /// Set by any key press in the box or by Clear; when true, Cancel asks before discarding.
        /// </summary>
        public bool m_modified = false;
        /// <summary>
        /// True while mark mode (Ctrl+T) is on; movement keys then extend the selection instead of
        /// only moving the caret.
        /// </summary>
        public bool m_selecting = false;
        /// <summary>
        /// Anchor of the marked region, set when mark mode is turned on.
        /// </summary>
        public int m_selectingStart = 0;
        /// <summary>
        /// Moving end of the marked region; PreviewKey measures movement from here while marking,
        /// because SelectionStart is always the smaller end.
        /// </summary>
        public int m_selectingEnd = 0;

        /// <summary>
        /// Template menu filled by UpdateCmdEditMenu, which clears and rebuilds it on each call.
        /// </summary>
        ContextMenuStrip m_cmdEditStrip = new ContextMenuStrip();

        public string m_text = "";
        /// <summary>
        /// Kill buffer filled by Ctrl+K and inserted by Ctrl+Y; it keeps its contents across key
        /// presses for the life of the dialog.
        /// </summary>
        public string m_clip = "";

        public ScriptEditDlg(string text) {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            BelriTia.ColorMgr.UpdateColors(this);    // (must be called AFTER InitializeComponent())
            // This KeyDown handler is added before PreviewKey, which is added in Load, so on each
            // key m_modified is set before PreviewKey runs, including for Ctrl keys that only move
            // the caret.
            TextBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
            BelriTia.Util.SetTabStops(TextBox.Handle, 12);
            TextBox.Text = text;
            TextBox.SelectionLength = 0;
            TextBox.SelectionStart = 0;
            UpdateCmdEditMenu();
            Status("");
            // Reset last so that none of the setup above counts as a user change.
            m_modified = false;
        }

        /// <summary>
        /// The Ctrl-key commands are attached only when the form loads.
        /// </summary>
        private void TextFileEditDlg_Load(object sender, EventArgs e)
        {
            TextBox.KeyDown += new KeyEventHandler(PreviewKey);
        }

        /// <summary>
        /// Builds a submenu whose leaves are the given strings, all wired to the same handler;
        /// CmdInsertTextMenu_Click later inserts whichever leaf's text was clicked.
        /// </summary>
        private ToolStripMenuItem CreateMenu(EventHandler handler, string menuText,params string[] items)
        {
            ToolStripMenuItem parent = new ToolStripMenuItem();
            parent.Text = menuText;
            parent.DropDownItems.Clear();
            foreach (string item in items) {
                AddToMenu(item, parent, handler);
            }
            return parent;
        }

        /// <summary>
        /// Groups menu items that are already built under one parent.
        /// </summary>
        private ToolStripMenuItem CreateMenu(string menuText, params ToolStripMenuItem[] items)
        {
            ToolStripMenuItem parent = new ToolStripMenuItem();
            parent.Text = menuText;
            parent.DropDownItems.Clear();
            foreach (ToolStripMenuItem item in items) {
                parent.DropDownItems.Add(item);
            }
            return parent;
        }

        private void AddToMenu(string text, ToolStripMenuItem menu, EventHandler handler)
        {
            ToolStripMenuItem submenu = new ToolStripMenuItem();
            submenu.Text = text;
            // The handler receives the clicked submenu item as sender, which is how the insert
            // handler learns which template to insert.
            submenu.Click += new EventHandler(handler.Invoke);
            menu.DropDownItems.Add(submenu);
        }

        /// <summary>
        /// Each leaf's text is exactly what gets inserted, so the first entry of each array, the
        /// bracketed syntax line, can itself be inserted. Multi-line entries embed \r\n and
        /// four-space indentation so that they insert as indented blocks.
        /// </summary>
        private void UpdateCmdEditMenu()
        {
            m_cmdEditStrip.Items.Clear();

            ToolStripMenuItem menu0 = new ToolStripMenuItem();
            menu0.DropDownItems.Clear();
            menu0.Text="Templates";

            string[] str1 = { 
                                      "[IF (<expr>)] [LOOP <loopCnt>] <Cmd>"
                                    , "Cmd1"
                                    , "LOOP 100 Cmd1"
                                    , "IF ((var1 > 10) && (var1 < 20)) LOOP varCnt Cmd1"
                                    };

            string[] str2 = { 
                                      "[IF (<expr>)] [LOOP <loopCnt>] <Symbol List>"
                                    , "55h 56h 57h 58h"
                                    , "LOOP varCnt sym1 sym2 sym3 sym4"
                                    , "IF (HS_MODE == 1) LOOP 10 1355h 12aah 1355h 12aah"
                                    };

            string[] str3 = { 
                                      "[IF (<expr>)] [LOOP <loopCnt>] LANE_STATE <1-4 Lane States>"
                                    , "LANE_STATE DIF1"
                                    , "LOOP varCnt LANE_STATE DIF1 DIF1 DIF0 DIF0"
                                    , "IF (ACTIVE_LANES == 2) LOOP 10 LANE_STATE varState1 varState2"
                                    };

            string[] str4 = { 
                                      "[IF (<expr>)] CMD_FILE <file name>"
                                    , "CMD_FILE \"c:/jobs/cmdfile1.txt\""
                                    };

            ToolStripMenuItem menu1a = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Output Cmd", str1); 
            ToolStripMenuItem menu1b = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Output Burst Symbols", str2); 
            ToolStripMenuItem menu1c = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Output Non-burst Lane State", str3); 
            ToolStripMenuItem menu1d = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Output Cmd File", str4); 
            ToolStripMenuItem menu1 = CreateMenu("Data Output", menu1a, menu1b, menu1c, menu1d);

            // ALIGN is added directly as a leaf of Data Output, next to its four submenus, and
            // inserts that one word.
            AddToMenu("ALIGN", menu1, new EventHandler(CmdInsertTextMenu_Click));

            menu0.DropDownItems.Add(menu1);

            string[] str10 = { 
                                      "[IF (<expr>)] DEFINE [GLOBAL] <varname> = <expr>"
                                    , "DEFINE var1 = 8"
                                    , "DEFINE GLOBAL var2 = (10.0 * var1)"
                                    , "IF (ACTIVE_LANES == 1) DEFINE GLOBAL var3 = 18h"
                                    };

            string[] str11 = { 
                                      "[IF (<expr>)] UNDEFINE <varname>"
                                    , "UNDEFINE var1"
                                    , "UNDEFINE ALL"
                                    , "IF (var1 != 0) UNDEFINE var2"
                                    };

            string[] str12 = { 
                                      "[IF (<expr>)] <varname> = <expr>"
                                    , "PAD_SYM = 13Ch"
                                    , "var1 = var1 + 1"
                                    , "IF (ACTIVE_LANES > 1) var2 = 2 * ACTIVE_LANES"
                                    };

            string[] str13 = { 
                                      "CMD_START <cmd name>\r\n    <script cmd>\r\nCMD_END"
                                    };

            ToolStripMenuItem menu2 = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"User Variable Definition", str10); menu0.DropDownItems.Add(menu2);
            ToolStripMenuItem menu3 = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"User Variable Deletion", str11); menu0.DropDownItems.Add(menu3);
            ToolStripMenuItem menu4 = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Variable Assignment", str12); menu0.DropDownItems.Add(menu4);
            ToolStripMenuItem menu5 = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"Cmd Definition", str13); menu0.DropDownItems.Add(menu5);

            string[] str14 = { 
                                      "CONFIG_START\r\n    ALL_VOLT_COMMON = 0\r\n    LOW_VOLTAGE0 = 0.0\r\n    LOW_VOLTAGE1 = 0.0\r\n    LOW_VOLTAGE2 = 0.0\r\n    LOW_VOLTAGE3 = 0.0\r\n    HIGH_VOLTAGE0 = 0.4\r\n    HIGH_VOLTAGE1 = 0.4\r\n    HIGH_VOLTAGE2 = 0.4\r\n    HIGH_VOLTAGE3 = 0.4\r\n    LANE_DELAY0 = 1e-9\r\n    LANE_DELAY1 = 1e-9\r\n    LANE_DELAY2 = 1e-9\r\n    LANE_DELAY3 = 1e-9\r\n    HS_FREQ = HS_G1A\r\nCONFIG_END"
                                    };

            string[] str15 = { 
                                      "CONFIG_START\r\n    LOW_VOLTAGE = 0.0\r\n    HIGH_VOLTAGE = 0.4\r\n    LANE_DELAY = 1e-9\r\n    HS_FREQ = HS_G1A\r\nCONFIG_END"
                                    };

            ToolStripMenuItem menu6a = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"(Indiv. Lanes)", str14);
            ToolStripMenuItem menu6b = CreateMenu(new EventHandler(CmdInsertTextMenu_Click),"(Common Lanes)", str15);
            ToolStripMenuItem menu6 = CreateMenu("Config Block", menu6a, menu6b); menu0.DropDownItems.Add(menu6);

            m_cmdEditStrip.Items.Add(menu0);

            // Custom renderer with no top edge highlight and a 2.0 bottom edge highlight.
            m_cmdEditStrip.Renderer = new BelriTia.CustomProfessionalRenderer();
            ((BelriTia.CustomProfessionalRenderer)m_cmdEditStrip.Renderer).topEdgeHiliteWidth = 0.0f;
            ((BelriTia.CustomProfessionalRenderer)m_cmdEditStrip.Renderer).bottomEdgeHiliteWidth = 2.0f;
        }

        /// <summary>
        /// Inserts the clicked template, followed by a newline, at the start of a line. If the
        /// caret is already at line start it inserts at the caret; otherwise it inserts at the
        /// start of the next line, first appending a newline when the caret is on the last line so
        /// that a next line exists. Example: text "abc" with the caret at 2 becomes "abc\r\n", the
        /// insert point becomes 5, and clicking ALIGN gives "abc\r\nALIGN\r\n" with the caret at 5.
        /// </summary>
        private void CmdInsertTextMenu_Click(object sender, EventArgs e)
        {
            int curIndx = TextBox.SelectionStart;

            if (TextBox.GetFirstCharIndexOfCurrentLine() < curIndx) {
                int lineInx = TextBox.GetLineFromCharIndex(curIndx);
                lineInx++;
                if (lineInx == TextBox.Lines.Length) {
                    TextBox.Text += Environment.NewLine;
                }
                curIndx = TextBox.GetFirstCharIndexFromLine(lineInx);
            }

            string txt = TextBox.Text;
            // sender.ToString() yields the menu item's Text, which is the template itself.
            TextBox.Text = txt.SafeSubString(0, curIndx) + sender.ToString() + Environment.NewLine + txt.SafeSubString(curIndx, txt.Length-curIndx);

            // The caret is left at the start of the inserted text and scrolled into view.
            TextBox.SelectionStart = curIndx;
            TextBox.SelectionLength = 0;
            TextBox.ScrollToCaret();
        }

        public void Status(string msg)
        {
            statusLabel.Text = msg;
        }

        public int CmdTextCharInx(int lineInx, int charInx)
        {
            // check line limits...
            if (lineInx < 0) {
                return 0;
            }
            int lineMax = TextBox.Lines.Count() - 1;
            if (lineInx > lineMax) {
                // Past the last line, the column becomes that line's full length so that the
                // result lands at the end of the text.
                lineInx = lineMax;
                charInx = CmdTextLineLength(lineInx);
            }
            // Still negative here only when the box has no lines.
            if (lineInx < 0) {
                return 0;
            }

            int lineLen, lineStart, numChars;

            // get line coordinates...
            lineLen = CmdTextLineLength(lineInx);                   // (incudes eol chars)
            lineStart = TextBox.GetFirstCharIndexFromLine(lineInx);

            // check column limits...
            numChars = Math.Min(lineLen-1, charInx);
            // The minus one keeps the column inside the line; on a non-last line it lets the
            // column reach the position between \r and \n.
            if (numChars < 0) {
                numChars = 0;
            }
            return (lineStart + numChars);
        }

        /// <summary>
        /// Returns a line's length including its trailing \r\n, or 0 for an out-of-range line. A
        /// non-last line is measured as the gap to the next line's start, for example 5 for
        /// "abc\r\n". The last line has no line break, so one is added to its remaining characters
        /// to leave room for the caret after its last character.
        /// </summary>
        public int CmdTextLineLength(int lineInx)
        {
            int lineMax = TextBox.Lines.Count() - 1;

            if ((lineInx >= 0) && (lineInx <= lineMax)) {
                int lineStart = TextBox.GetFirstCharIndexFromLine(lineInx);
                int tbLen     = TextBox.Text.Length;

                if (lineInx < lineMax) {
                    int lineEnd = TextBox.GetFirstCharIndexFromLine(lineInx + 1);
                    return (lineEnd - lineStart);
                } else {
                    return tbLen - lineStart + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies a move to the box. While marking, the selection spans from the anchor to curInx
        /// in whichever order they fall, and curInx becomes the moving end; otherwise the caret
        /// moves there with nothing selected.
        /// </summary>
        public void SetSelection(int curInx)
        {
            if (m_selecting) {
                m_selectingEnd = curInx;
                if (curInx <= m_selectingStart) {
                    TextBox.SelectionStart = curInx;
                    TextBox.SelectionLength = m_selectingStart - curInx;
                } else {
                    TextBox.SelectionStart = m_selectingStart;
                    TextBox.SelectionLength = curInx - m_selectingStart;
                }
            } else {
                TextBox.SelectionStart = curInx;
                TextBox.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Ctrl+S is swallowed whether or not the box has focus; all other commands act only while
        /// the box has focus.
        /// </summary>
        public void PreviewKey(object sender, KeyEventArgs e)
        {
            if (e.Control) {
                if (e.KeyCode.ToString() == "S") {
                    e.Handled = true;   // suppresses the OS sound on Ctrl+S
                    return;
                }
            }

            if (TextBox.Focused) {
                try {
                    // The cursEdit values describe the caret and the cursEditSelect values
                    // describe the moving end of a marked region; movement starts from the moving
                    // end while marking and from the caret otherwise.
                    int cursEditInx = TextBox.SelectionStart;
                    int cursEditLineStartInx = TextBox.GetFirstCharIndexOfCurrentLine();
                    int cursEditCharInx = cursEditInx - cursEditLineStartInx;
                    int cursEditLineInx = TextBox.GetLineFromCharIndex(cursEditInx);
                    int cursEditSelectInx = m_selectingEnd;
                    int cursEditSelectLineInx = TextBox.GetLineFromCharIndex(cursEditSelectInx);
                    int cursEditSelectStartInx = TextBox.GetFirstCharIndexFromLine(cursEditSelectLineInx);
                    int cursEditSelectCharInx = cursEditSelectInx - cursEditSelectStartInx;
                    int lineInx = (m_selecting ? cursEditSelectLineInx : cursEditLineInx);
                    int charInx = (m_selecting ? cursEditSelectCharInx : cursEditCharInx);

                    // The key is assumed to be consumed; each recognised command returns with
                    // Handled still true, and only unrecognised keys reach the reset at the end.
                    e.Handled = true;

                    // MARK...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "T") {
                            // Toggles mark mode; turning it on anchors both ends at the caret, and
                            // turning it off leaves the current selection as it is.
                            m_selecting = !m_selecting;
                            if (m_selecting) {
                                m_selectingStart = cursEditInx;
                                m_selectingEnd = cursEditInx;
                            }
                            return;
                        }
                    }

                    // UN-MARK...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "G") {
                            // Ends marking and collapses the selection to its start.
                            m_selecting = false;
                            SetSelection(cursEditInx);	// (update selection)
                            return;
                        }
                    }

                    // NEXT LINE...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "N") {
                            // Out-of-range lines are clamped by CmdTextCharInx: Ctrl+N on the last
                            // line moves to its end, and Ctrl+P on the first line moves to index
                            // 0.
                            SetSelection(CmdTextCharInx(lineInx + 1, charInx));
                            return;
                        }
                    }

                    // PREV LINE
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "P") {
                            SetSelection(CmdTextCharInx(lineInx - 1, charInx));
                            return;
                        }
                    }

                    // FORWARD...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "F") {
                            // Columns are clamped within the line, so F and B do not wrap onto
                            // neighbouring lines, and Ctrl+B at column 0 stays put.
                            SetSelection(CmdTextCharInx(lineInx, charInx + 1));
                            return;
                        }
                    }

                    // BACKWARD...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "B") {
                            SetSelection(CmdTextCharInx(lineInx, charInx - 1));
                            return;
                        }
                    }

                    // EOL...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "E") {
                            // Column 10000 is clamped by CmdTextCharInx to the line length minus
                            // one, and the extra minus one lands before the line break. Example:
                            // on "abc\r\n" that is 4 - 1 = 3, just after c.
                            SetSelection(CmdTextCharInx(lineInx, 10000) - 1);
                            return;
                        }
                    }

                    // HOME...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "A") {
                            SetSelection(CmdTextCharInx(lineInx, 0));
                            return;
                        }
                    }

                    // YANK...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "Y") {
                            // Inserts the clip buffer at the caret without replacing any
                            // selection, ends marking, and puts the caret after the inserted text.
                            string ss = TextBox.Text;
                            TextBox.Text = ss.SafeSubString(0, cursEditInx) +
                                                               m_clip + ss.SafeSubString(cursEditInx, ss.Length - cursEditInx);
                            m_selecting = false;
                            SetSelection(cursEditInx + m_clip.Length);
                            return;
                        }
                    }

                    // DELETE...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "D") {
                            // Deletes one character at the caret; at a line break the whole \r\n
                            // pair goes and the two lines join. Nothing changes when the caret is
                            // at the end of the text.
                            m_selecting = false;
                            string ss = TextBox.Text;

                            if (cursEditInx < ss.Length) {
                                // Caret before \r: the cut spans from the caret to two characters
                                // past it.
                                if (ss[cursEditInx] == '\r') {  // read next line
                                    TextBox.Text = ss.SafeBeginString(cursEditInx) +
                                                               ss.SafeEndString(cursEditInx + 2);
                                } else if (ss[cursEditInx] == '\n') {  // read next line
                                    // Caret between \r and \n: the cut spans from one character
                                    // before it to one after it.
                                    TextBox.Text = ss.SafeBeginString(cursEditInx - 1) +
                                                               ss.SafeEndString(cursEditInx + 1);
                                } else {
                                    TextBox.Text = ss.SafeBeginString(cursEditInx) +
                                                               ss.SafeEndString(cursEditInx + 1);
                                }
                            }
                            SetSelection(cursEditInx);
                            return;
                        }
                    }

                    // KILL...
                    if (e.Control) {
                        if (e.KeyCode.ToString() == "K") {
                            // Cuts from the caret to the start of the next line into m_clip,
                            // replacing any earlier clip.
                            m_selecting = false;
                            int nextLineFirstCharInx;

                            // On the last line this clamps to the end of the text.
                            nextLineFirstCharInx = CmdTextCharInx(cursEditLineInx + 1, 0);

                            string ss = TextBox.Text;

                            if (cursEditInx < ss.Length) {
                                // Caret at the line's end: the clip becomes a bare newline and the
                                // line break is removed, which joins the next line on.
                                if (ss[cursEditInx] == '\r') {  // read next line
                                    m_clip = Environment.NewLine;
                                    TextBox.Text = ss.SafeBeginString(cursEditInx) +
                                                               ss.SafeSubString(nextLineFirstCharInx, ss.Length - nextLineFirstCharInx);
                                } else if (ss[cursEditInx] == '\n') {  // read next line
                                    m_clip = Environment.NewLine;
                                    if (cursEditLineStartInx == cursEditInx) {
                                        TextBox.Text = ss.SafeBeginString(cursEditInx - 1) +
                                                                   ss.SafeSubString(nextLineFirstCharInx, ss.Length - nextLineFirstCharInx);
                                    }
                                } else {
                                    // Mid-line: the clip holds the rest of the line plus its \r\n,
                                    // and a fresh newline keeps the line break, so the line is
                                    // only truncated. Example: "abc\r\nde" with the caret at 1
                                    // clips "bc\r\n" and leaves "a\r\nde"; Ctrl+Y then puts
                                    // "bc\r\n" back.
                                    m_clip = ss.SafeSubString(cursEditInx, nextLineFirstCharInx - cursEditInx);
                                    TextBox.Text = ss.SafeSubString(0, cursEditInx) +
                                            Environment.NewLine +
                                            ss.SafeSubString(nextLineFirstCharInx, ss.Length - nextLineFirstCharInx);
                                }
                            }
                            SetSelection(cursEditInx);
                            return;
                        }
                    }
                    // Any other key ends marking and is passed on to the box for normal handling.
                    m_selecting = false;
                    e.Handled = false;

                } catch { e.Handled = false; }
            }
        }

        /// <summary>
        /// Leaves the result for the caller in m_changed and m_text; DialogResult is not set.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            m_changed = true;
            m_text = TextBox.Text;
            this.Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // An unmodified dialog closes at once; otherwise it closes only when the confirmation
            // returns true and stays open with the edits intact when it does not.
            if ((!m_modified) || MsgBox.YesNo(string.Format("OK to discard changes?"),"Confirm")) {
                m_changed = false;
                this.Close();
            }
        }

        private void ClearButton_Click(object sender, EventArgs e)
        {
            // Clearing counts as a modification, so Cancel will ask before discarding.
            m_modified = true;
            Status("");
            TextBox.Text = "";
        }

        /// <summary>
        /// Any key down in the box marks the text as modified, including Ctrl commands that only
        /// move the caret.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            m_modified = true;
        }
    }
}
