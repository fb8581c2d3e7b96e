/*
 * Builds a Cmd from the command editor's controls and saves, replaces, deletes or bulk-edits it in
 * m_curCmdList. It also manages a grid of command buttons spread over four tab pages, with a
 * right-click menu and hover tooltips. Finally it wraps instrument setup, PG stop and
 * script-result handling with status-bar messages. Much of the state is shared across methods.
 * m_curCmdList and m_sortCmdList hold the command list and its sort flag. m_cmdButtonsAllPages
 * holds every button, and m_currentButton is set on right-click and read by the menu handlers.
 * ERR.m_errorCode and ERR.m_errorMsg carry errors between calls. InitCmdButtons must have filled
 * the button array before any assignment method indexes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;
using System.Linq;
using System.Runtime.Remoting;

namespace CPhyGen
{
    partial class CPhyGenForm : Form
    {

        #region Cmd Assign/Remove/Get functions

        /// <summary>
        /// Fills cmdToSave from the editor controls, and the standard flags pick which CmdDefs
        /// table PktTypeCombo indexes. It returns 0 without setting cmdDef when no standard
        /// matches, and -1 if any step throws. Otherwise it returns ERR.m_errorCode, which is -172
        /// when a checked header override failed to parse. A parse failure does not stop
        /// extraction, so the rest of the command is still filled in.
        /// </summary>
        int ExtractCmd(ref Cmd cmdToSave, bool saveMacroList, bool verbose)
         {
             // Receives the parsed value of each checked override field in turn. The same variable
             // is reused for the PHCRC, ECC and CRC fields.
             int val = 0;
             CmdDef cmdDef = null;
             DCSCmdDef dcsCmdDef = null;

             try
             {
                 cmdToSave.name = CmdNameCombo.Text;
                 cmdToSave.BTA = false;

                 // CSI is tested before DSI, so if both flags were set the CSI table would be
                 // used.
                 if (m_isCSI)
                 {
                     // The selected packet-type index must lie within the CSI list, otherwise the
                     // exception lands in the catch and the method returns -1.
                     cmdDef = new CmdDef(CmdDefs.m_CSICmdDefList[PktTypeCombo.SelectedIndex]);

                     cmdToSave.DTMode = CmdDTModeCombo.SelectedIndex;
                 }
                 else if (m_isDSI)
                 {
                     cmdDef = new CmdDef(CmdDefs.m_DSICmdDefList[PktTypeCombo.SelectedIndex]);
                     
                     // BTA keeps its false default only when the code is CMD_VALTAVIK_SIGNAL and
                     // nonPktCmd is neither FILE_COMMAND nor BTA_PKT. Every other DSI command
                     // takes BTA from the combo.
                     if(cmdDef.cmdCode != CmdDefs.CMD_VALTAVIK_SIGNAL || cmdDef.nonPktCmd == DSIToPG.FILE_COMMAND || cmdDef.nonPktCmd == DSIToPG.BTA_PKT)
                     {
                         // Combo index 0 means no BTA, and any other index means BTA.
                         cmdToSave.BTA = BTACombo.SelectedIndex == 0 ? false : true;
                     }

                     cmdToSave.DTMode = CmdDTModeCombo.SelectedIndex;
                 }
                 else if(m_standard == DSIToPG.GENERIC_STANDARD)
                 {
                     // The generic standard sets neither BTA nor DTMode, so DTMode keeps whatever
                     // value cmdToSave already carried.
                     cmdDef = new CmdDef(CmdDefs.m_GenericCmdDefList[PktTypeCombo.SelectedIndex]);
                 }
                 else
                 {
                     // Only name and BTA have been written at this point, and the caller sees 0 as
                     // success.
                     return 0;
                 }

                 cmdToSave.cmdDef = cmdDef;

                 // A null table means the packet type has no DCS command list, and the DCS part is
                 // then cleared below.
                 List<DCSCmdDef> table = GetCurrentDCSCmdDefList(cmdDef.cmdCode);

                 if (table != null && DCSCmdCombo.SelectedIndex >= 0)
                 {
                     // DCSCmdCombo's index must correspond to positions in this table.
                     dcsCmdDef = table[DCSCmdCombo.SelectedIndex];

                     // Special DCS code (plus token) for "Other" command, could be packet command or short.
                     if(dcsCmdDef.DCSCmd == 0xFF) 
                     {
                         SetDCSCmdDef(cmdToSave, new DCSCmdDef(dcsCmdDef));
                     }
                     else
                     {
                         SetDCSCmdDef(cmdToSave, dcsCmdDef);
                     }
                 }
                 else
                 {
                     // Runs when there is no table or nothing is selected in the DCS combo, so any
                     // earlier DCS definition is removed from the command.
                     SetDCSCmdDef(cmdToSave, null);
                 }

                 // Ten argument slots are copied as raw text. m_textBoxes and argVals must each
                 // have at least ten entries.
                 for (int i = 0; i < 10; i++)
                 {
                     cmdToSave.argVals[i] = m_textBoxes[i].Text;
                 }

                 // Called after cmdDef, the DCS definition and argVals are stored on cmdToSave.
                 // argList is then indexed by the same slot numbers as the check boxes.
                 ArgList argList = BuildArgList(cmdToSave);
                 // Both resets are needed so that overrides or a parse error from an earlier
                 // extraction cannot leak into this result.
                 cmdToSave.hdrSetFlags = 0;
                 ERR.m_errorCode = 0;

                 // Only visible check boxes are examined, and a visible box at slot i needs a
                 // matching argList entry at i.
                 for (int i = 0; i < 10; i++)
                 {
                     if (m_checkBoxes[i].Visible)
                     {
                         // The packet-header CRC token name depends on the standard: CSI uses the
                         // 16-bit name, everything else the 12-bit one.
                         String CRC_TOKEN_NAME = m_isCSI ? "PHCRC[15:0]" : "PHCRC[11:0]";
                         if (argList[i].m_name == CRC_TOKEN_NAME)
                         {
                             if (m_checkBoxes[i].Checked)
                             {
                                 // Override bits are 4 for the header CRC, 32 for ECC and 8 for
                                 // the payload CRC. For example, checking both the header CRC and
                                 // ECC gives hdrSetFlags 36. A bit is set even when the value
                                 // beside it fails to parse.
                                 cmdToSave.hdrSetFlags |= 4;

                                 if (Util.ParseIntRadix(m_textBoxes[i].Text, ref val))
                                 {
                                     cmdToSave.customPHCRC = val;
                                 }
                                 else
                                 {
                                     // On failure the custom value is left untouched and the loop
                                     // continues. If several fields fail, the last message is the
                                     // one kept.
                                     ERR.m_errorCode = -172;
                                     ERR.m_errorMsg = "Error: can't parse "  + CRC_TOKEN_NAME + " argument (" + m_textBoxes[i].Text + ")";

                                     if (verbose)
                                     {
                                         G.mainFrm.Status(ERR.m_errorMsg);
                                     }
                                 }
                             }
                         }
                         else if (argList[i].m_name == "ECC[7:0]")
                         {
                             if (m_checkBoxes[i].Checked)
                             {
                                 cmdToSave.hdrSetFlags |= 32;

                                 if (Util.ParseIntRadix(m_textBoxes[i].Text, ref val))
                                 {
                                     cmdToSave.customECC = val;
                                 }
                                 else
                                 {
                                     ERR.m_errorCode = -172;
                                     ERR.m_errorMsg = "Error: can't parse ECC[7:0] argument (" + m_textBoxes[i].Text + ")";

                                     if (verbose)
                                     {
                                         G.mainFrm.Status(ERR.m_errorMsg);
                                     }
                                 }
                             }
                         }
                         else if (argList[i].m_name == "CRC[15:0]")
                         {
                             if (m_checkBoxes[i].Checked)
                             {
                                 cmdToSave.hdrSetFlags |= 8;

                                 if (Util.ParseIntRadix(m_textBoxes[i].Text, ref val))
                                 {
                                     cmdToSave.customCRC = val;
                                 }
                                 else
                                 {
                                     ERR.m_errorCode = -172;
                                     ERR.m_errorMsg = "Error: can't parse CRC[15:0] argument (" + m_textBoxes[i].Text + ")";

                                     if (verbose)
                                     {
                                         G.mainFrm.Status(ERR.m_errorMsg);
                                     }
                                 }
                             }
                         }
                     }
                 }

                 // A file name is stored only for command definitions with enableFn set.
                 if (cmdDef.enableFn)
                 {
                     cmdToSave.fileName = FileNameTextBox.Text;
                 }

                 // A new list holding the same Cmd entries as m_macroROCmdList is attached. A null
                 // macroList is what marks a plain command rather than a macro elsewhere in this
                 // form.
                 if(saveMacroList)
                 {
                     cmdToSave.macroList = new List<Cmd>(m_macroROCmdList);
                 }
                 else
                 {
                     cmdToSave.macroList = null;
                 }
             }
             catch
             {
                 // Probably a cast exception because all controls are not present -> configuration not compatible
                 return -1; // Let caller print the popup message, since they know context
             }

             // 0 on success or -172 after a header-override parse failure.
             return ERR.m_errorCode;
        }

        /// <summary>
        /// Saves the editor contents as a named command. A same-named plain command is replaced in
        /// place after confirmation, and a new name goes through the sorted-insert helper. A
        /// same-named macro is never overwritten.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            UpdateStatusMsg();

            Cmd cmdToSave = new Cmd();
            // Both -1 and -172 abort the save. A 0 from an unrecognised standard lets it proceed.
            if(ExtractCmd(ref cmdToSave, false, true) < 0)
            {
                return;
            }

            String name = CmdNameCombo.Text;

            // The placeholder new-command entry is not offered as a name; the previous command's
            // name is suggested instead.
            if (name == NEW_CMD_NAME) name = m_lastCmdName;

            CustomControls.TextFieldEntry dlg = new CustomControls.TextFieldEntry("Name Cmd", "Save Cmd as:", "Cmd Name", 2, name);
            dlg.ShowDialog(this);

            // A false m_changed from the dialog is handled as a cancel.
            if (!dlg.m_changed)
            {
                G.mainFrm.Status("Save canceled.");
                return;
            }

            String cmdName = dlg.m_value as String;
            cmdToSave.name = cmdName;

            // Names are compared with exact, case-sensitive string equality, and the first match
            // is taken.
            Cmd existingCmd = m_curCmdList.Find(x => x.name == cmdName);

            if (existingCmd != null)
            {
                if (existingCmd.macroList != null)
                {
                    MsgBox.OK("Can't overwrite existing macro with command by same name.");
                    return;
                }

                if (!MsgBox.OKCancel(String.Format("Replace existing command definition for {0}?", cmdName), "Confirm", MessageBoxButtons.OKCancel))
                {
                    G.mainFrm.Status("Save canceled.");
                    return;
                }

                // The index is taken before removal so the replacement lands at the same position.
                // For example, an existing entry at index 3 is removed and the new Cmd is inserted
                // at 3.
                int index = m_curCmdList.FindIndex(x => x.name == cmdName);
                m_curCmdList.Remove(existingCmd);
                m_curCmdList.Insert(index, cmdToSave);
            }
            else
            {
                // The sort flag is passed by reference, so the helper can update m_sortCmdList.
                Util.AddItemToSortedList<Cmd>(cmdToSave, m_curCmdList, "Cmd list", true, ref m_sortCmdList);
            }

            // Clears the editor's unsaved-edit state, while m_modified marks the command list
            // itself as changed.
            SetCmdModified(false);
            m_modified = true;

            UpdateCmdButtonLabels();
            // Refreshes the name combo with the saved command passed in.
            UpdateCmdNameCombo(cmdToSave);

            if(existingCmd == null)
            {
                G.mainFrm.Status(String.Format("New command saved ({0}).", cmdName));
            }
            else
            {
                G.mainFrm.Status(String.Format("Saved changes to command ({0}).", cmdName));
            }
        }

        /// <summary>
        /// Empties m_curCmdList and refreshes button labels and the combo. Confirmation and status
        /// messages are each controlled by a flag.
        /// </summary>
        private void DelAllCmds(bool verbose, bool confirm)
        {
            if(verbose) UpdateStatusMsg();

            if (confirm)
            {
                if (!MsgBox.OKCancel(String.Format("OK to delete all command definitions?"), "Confirm", MessageBoxButtons.OKCancel))
                {
                    if (verbose) G.mainFrm.Status("Canceled.");
                    return;
                }
            }

            // Clears the existing list object, so anything else holding this same reference sees
            // an empty list.
            m_curCmdList.Clear();

            UpdateCmdButtonLabels();
            UpdateCmdNameCombo();

            if (verbose) G.mainFrm.Status(String.Format("Commands deleted."));
        }

        /// <summary>
        /// Removes the first command whose name matches. It returns ERR.RErr(-1, ...) when the name
        /// is absent, and 0 both on success and when the user cancels.
        /// </summary>
        private int DelCmd(String cmdName, bool verbose, bool confirm)
        {
            if(verbose) UpdateStatusMsg();

            int index = m_curCmdList.FindIndex(x => x.name == cmdName);

            if(index == -1)
            {
                String str = "Can't delete command " + cmdName.ToString() + " (not found).";

                if (verbose) G.mainFrm.Status(str);
                
                return ERR.RErr(-1, str);
            }

            if (confirm)
            {
                if (!MsgBox.OKCancel(String.Format("OK to delete command definition ({0})?", cmdName), "Confirm", MessageBoxButtons.OKCancel))
                {
                    if (verbose) G.mainFrm.Status("Canceled.");
                    return 0;
                }
            }

            m_curCmdList.RemoveAt(index);

            UpdateCmdButtonLabels();
            UpdateCmdNameCombo();

            if (verbose) G.mainFrm.Status(String.Format("Command deleted ({0}).", cmdName));

            return 0;
        }

        /// <summary>
        /// Rename hook handed to the list dialog, which writes the new name straight onto the Cmd.
        /// </summary>
        public void CmdRenameCallback(Cmd cmd, String name)
        {
            cmd.name = name;
        }

        /// <summary>
        /// Produces the default command list for the list dialog. DSI gets five one-argument
        /// commands; any other standard gets null and blanking packets with two arguments each.
        /// Argument values are stored as text, as they would appear in the argument boxes.
        /// </summary>
        public List<Cmd> CmdListDefaultCallback()
        {
            List<Cmd> list = new List<Cmd>();

            Cmd cmd;

            if(m_isDSI)
            {
                cmd = new Cmd();
                cmd.name = "ULPS";
                cmd.cmdDef = CmdDefs.FindCmdDef("ULPS", m_standard);
                cmd.argVals[0] = "fh";

                list.Add(cmd);
            
                cmd = new Cmd();
                cmd.name = "Color Off";
                cmd.cmdDef = CmdDefs.FindCmdDef("Color Mode Off", m_standard);
                cmd.argVals[0] = "0";
            
                list.Add(cmd);
            
                cmd = new Cmd();
                cmd.name = "Color On";
                cmd.cmdDef = CmdDefs.FindCmdDef("Color Mode On", m_standard);
                cmd.argVals[0] = "0";

                list.Add(cmd);
            
                cmd = new Cmd();
                cmd.name = "Shutdown Periph";
                cmd.cmdDef = CmdDefs.FindCmdDef("Shutdown Peripheral", m_standard);
                cmd.argVals[0] = "0";

                list.Add(cmd);

                cmd = new Cmd();
                cmd.name = "Turn On Periph";
                cmd.cmdDef = CmdDefs.FindCmdDef("Turn On Peripheral", m_standard);
                cmd.argVals[0] = "0";

                list.Add(cmd);
            }
            else
            {
                cmd = new Cmd();
                cmd.name = "Null Packet";
                cmd.cmdDef = CmdDefs.FindCmdDef("Null Packet", m_standard);
                cmd.argVals[0] = "0";
                cmd.argVals[1] = "1000";

                list.Add(cmd);

                cmd = new Cmd();
                cmd.name = "Blanking Packet";
                cmd.cmdDef = CmdDefs.FindCmdDef("Blanking Packet", m_standard);
                cmd.argVals[0] = "0";
                cmd.argVals[1] = "1000";

                list.Add(cmd);
            }

            return list;
        }

        /// <summary>
        /// The dialog works from m_curCmdList and the current sort flag. On accept, the existing
        /// list object is cleared and refilled from dlg.m_list, and the sort flag is taken from the
        /// dialog.
        /// </summary>
        private void EditCmdListButton_Click(object sender, EventArgs e)
        {
            CustomControls.ListDlg<Cmd> dlg = new CustomControls.ListDlg<Cmd>(m_curCmdList, m_sortCmdList, CmdRenameCallback, CmdListDefaultCallback);
            dlg.ShowDialog();

            if(!dlg.m_cancel)
            {
                m_curCmdList.Clear();

                foreach(Cmd cmd in dlg.m_list)
                {
                    m_curCmdList.Add(cmd);
                }

                m_sortCmdList = dlg.m_sort;

                UpdateCmdButtonLabels();
                UpdateCmdNameCombo();
            }
        }

        /// <summary>
        /// Each of these lookups searches all nested child controls for a generated name, for
        /// example "Cmd3Combo" for comboID 3. It returns the first match, or null when none exists.
        /// A match of the wrong type throws at the cast.
        /// </summary>
        private ComboBox GetCmdComboBox(int comboID)
        {
            String comboName = String.Format("Cmd{0}Combo", comboID);

            Control[] controls = this.Controls.Find(comboName, true);

            if (controls.Length == 0)
            {
                return null;
            }

            return (ComboBox)controls[0];
        }

        /// <summary>
        /// Looks up "Arg{ID}TextBox", so ID 0 finds "Arg0TextBox".
        /// </summary>
        private MyTextBox GetArgTextBox(int ID)
        {
            String boxName = String.Format("Arg{0}TextBox", ID);

            Control[] controls = this.Controls.Find(boxName, true);

            if (controls.Length == 0)
            {
                return null;
            }

            return (MyTextBox)controls[0];
        }

        private CheckBox GetArgCheckBox(int ID)
        {
            String boxName = String.Format("Arg{0}CheckBox", ID);

            Control[] controls = this.Controls.Find(boxName, true);

            if (controls.Length == 0)
            {
                return null;
            }

            return (CheckBox)controls[0];
        }


        /// <summary>
        /// The label name puts the number after "ArgLabel", unlike the text box and check box
        /// names.
        /// </summary>
        private Label GetArgLabel(int ID)
        {
            String labelName = String.Format("ArgLabel{0}", ID);

            Control[] controls = this.Controls.Find(labelName, true);

            if (controls.Length == 0)
            {
                return null;
            }

            return (Label)controls[0];
        }

        private Button GetCmdButton(int buttonID)
        {
            String buttonName = String.Format("Cmd{0}SendButton", buttonID);

            Control[] controls = this.Controls.Find(buttonName, true);

            if (controls.Length == 0)
            {
                return null;
            }

            return (Button)controls[0];
        }

        private void SetButtonCmd(Button b, String cmdName)
        {
            SetButtonCmd(b, cmdName, "");
        }

        /// <summary>
        /// The tag is the tooltip caption read by CmdButton_Hover, and it is set even when the
        /// button becomes unassigned. A null name or UNASSIGNED shows the UNASSIGNED label in dark
        /// gray, RGB 50,50,50.
        /// </summary>
        private void SetButtonCmd(Button b, String cmdName, String tag)
        {
            if (b == null) return;

            b.Tag = tag;

            if (cmdName != null && cmdName != UNASSIGNED)
            {
                b.Text = cmdName;
                b.ForeColor = Clr.ButtonFgClr;
            }
            else
            {
                b.Text = UNASSIGNED;
                b.ForeColor = Color.FromArgb(50, 50, 50);
            }
        }

        /// <summary>
        /// Creates two columns of fifteen buttons on each of four tab pages, 120 in all. It stores
        /// them page by page, then column, then row, so page p, column c, row r lands at index p*30
        /// + c*15 + r. AssignButton and the page-delete method rely on this page-major order
        /// through BUTTON_COUNT.
        /// </summary>
        public void InitCmdButtons()
        {
            int tabWidth = CmdPage1.Width;
            int tabHeight = CmdPage1.Height;

            int numRows = 15;

            // A 10-pixel margin on each side and a 5-pixel gap between columns and rows. For
            // example, a 405-pixel-wide, 510-pixel-high tab gives buttons (405-25)/2 = 190 wide
            // and (510-20-70)/15 = 28 high.
            int buttonWidth = (tabWidth - 20 - 5) / 2;
            int buttonHeight = (tabHeight - 20 - (numRows - 1) * 5) / numRows;

            int col1 = 10;
            int col2 = 10 + buttonWidth + 5;
            int top = 10;

            // Once the buttons exist they are not rebuilt; each one is reset to UNASSIGNED
            // instead.
            if (m_cmdButtonsAllPages[0] != null)
            {
                for(int i=0;i<m_cmdButtonsAllPages.Length;i++)
                {
                    SetButtonCmd(m_cmdButtonsAllPages[i], UNASSIGNED);
                }
                return;
            }

            int yoffset = 0;
            TabPage[] pages = { CmdPage1, CmdPage2, CmdPage3, CmdPage4 };

            for(int iPage=0;iPage<4;iPage++)
            {
                // Removes whatever controls the page already holds before the new buttons are
                // added.
                pages[iPage].Controls.Clear();

                for (int j = 0; j < 2; j++)
                {
                    int left = j == 0 ? col1 : col2;
                    int ytop = top;

                    for (int i = 0; i < numRows; i++)
                    {
                        Button button = new Button();

                        button.Left = left;
                        button.Top = ytop;
                        button.Width = buttonWidth;
                        button.Height = buttonHeight;

                        button.MouseDown += new MouseEventHandler(CmdButton_MouseDown);
                        button.Click += new EventHandler(CmdButton_Click);
                        button.MouseHover += new EventHandler(CmdButton_Hover);
                        button.MouseLeave += new EventHandler(CmdButton_Leave);

                        // yoffset runs from 0 to 119, so m_cmdButtonsAllPages needs at least 120
                        // slots.
                        m_cmdButtonsAllPages[yoffset++] = button;

                        pages[iPage].Controls.Add(button);

                        ytop += buttonHeight + 5;
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the button recorded by the last right-click. It refuses while a macro is being
        /// defined and selects the button's command in the name combo. When the Edit item was
        /// chosen and the command is a macro, it also starts macro editing.
        /// </summary>
        private void CmdButtonEditMenu_Click(object sender, System.EventArgs e)
        {
            String cmdName = m_currentButton.Text;

            if (cmdName == UNASSIGNED)
            {
                return;
            }

            if (m_macro)
            {
                G.mainFrm.Status(String.Format("Can't view/edit command (must save/discard current macro first)."));

                return;
            }

            int index = m_curCmdList.FindIndex(x => x.name == cmdName);

            if (index < 0)
            {
                return;
            }

            SetCmdNameSelectedIndex(index);

            Cmd cmd = m_curCmdList[index];

            // Menu items are told apart by their ToString text, which for a ToolStripMenuItem is
            // its Text.
            if (sender.ToString() == EditCurCmdString && cmd != null && cmd.macroList != null)
            {
                // Macro editing requested, init the macro and return to event loop, knowing macro check box is set
                // so macro files can be re-assigned
                MacroButton_ClickToStart(cmd);
            }
         }

        /// <summary>
        /// Dispatches on the chosen menu item's text. Any text that matches none of the fixed menu
        /// strings is taken as a command name and assigned to m_currentButton.
        /// </summary>
        private void CmdButtonMenu_Click(object sender, System.EventArgs e)
        {
            if (sender.ToString() == AssignCurCmdString)
            {
                // Assigns the command currently selected in the name combo, or does nothing when
                // no Cmd is selected.
                Cmd cmd = (Cmd)CmdNameCombo.SelectedItem;

                if (cmd != null)
                {
                    SetButtonCmd(m_currentButton, cmd.name);
                }

                return;
            }
            else if (sender.ToString() == SetTooltipString)
            {
                // A null tag is replaced with an empty string so the cast and the dialog's initial
                // value get a string.
                if(m_currentButton.Tag == null)
                {
                    m_currentButton.Tag = "";
                }

                CustomControls.TextFieldEntry dlg = new CustomControls.TextFieldEntry("Define Button Tooltip", "Enter tooltip caption string for button:", "Caption", 2, (String)m_currentButton.Tag);
                dlg.ShowDialog();

                if (dlg.m_changed)
                {
                    m_currentButton.Tag = (String)dlg.m_value;
                }

                return;
            }
            else
            {
                // Remove Assignment
                if (sender.ToString() == RemAsnString)
                {
                    SetButtonCmd(m_currentButton, null);
                }
                else if (sender.ToString() == RemAllAsnOnPageString)
                {
                    DeleteButtonAssignementsOnPage(ButtonTabControl.SelectedIndex, true);
                }
                else if (sender.ToString() == RemAllAsnString)
                {
                    DeleteAllButtonAssignments(true);
                }
                else
                {
                    SetButtonCmd(m_currentButton, sender.ToString());
                }
            }
        }

        /// <summary>
        /// Assigns a name and tooltip to one button or a range. A value of -1 for the page or the
        /// button number means all of them; for example page -1 with button 2 sets slot 2 on all
        /// four pages. It returns -1 at the first null slot, after any earlier slots have already
        /// been set.
        /// </summary>
        private int AssignButton(int pageNum, int buttonNumOnPage, String buttonName, String buttonTag)
        {
            if (pageNum < -1 || pageNum >= 4)
            {
                return ERR.RErr(-1, "Button Page out of range " + pageNum);
            }

            if (buttonNumOnPage < -1 || buttonNumOnPage >= BUTTON_COUNT)
            {
                return ERR.RErr(-1, "Button Number out of range " + buttonNumOnPage);
            }

            int pageStart = pageNum == -1 ? 0 : pageNum;
            int buttonOnPageStart = buttonNumOnPage == -1 ? 0 : buttonNumOnPage;

            int pageEnd = pageNum == -1 ? 4 : pageNum + 1;
            int butonOnPageEnd = buttonNumOnPage == -1 ? BUTTON_COUNT : buttonNumOnPage + 1;

            // An empty name unassigns the button and also clears its tooltip tag.
            if(buttonName == "")
            {
                buttonName = UNASSIGNED;
                buttonTag = "";
            }

            for (int pageIndex = pageStart; pageIndex < pageEnd; pageIndex++)
            {
                for (int buttonIndex = buttonOnPageStart; buttonIndex < butonOnPageEnd; buttonIndex++)
                {
                    // The flat index is BUTTON_COUNT per page, plus the button's position on that
                    // page.
                    Button b = m_cmdButtonsAllPages[BUTTON_COUNT * pageIndex + buttonIndex];

                    if (b == null) return -1;

                   SetButtonCmd(b, buttonName, buttonTag);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Unassigns every button whose flat index lies in curPage's block of BUTTON_COUNT slots,
        /// asking first when query is true.
        /// </summary>
        private void DeleteButtonAssignementsOnPage(int curPage, bool query)
        {
            if (curPage < 0 || curPage > 4) return;

            String msg = "Are you sure you want to delete all command button assignments on the current command page?";
            bool reallyDelete = true;

            if (query)
            {
                // A true result from the dialog means the deletion goes ahead.
                reallyDelete = MsgBox.YesNo(msg, "Warning", MessageBoxButtons.OKCancel);
            }

            if (reallyDelete)
            {
                for (int i = curPage * BUTTON_COUNT; i < (curPage + 1) * BUTTON_COUNT; i++)
                {
                    SetButtonCmd(m_cmdButtonsAllPages[i], UNASSIGNED);
                }
            }
        }

        /// <summary>
        /// Unassigns every button on all pages, asking first when query is true. Tooltip tags are
        /// reset to empty through SetButtonCmd.
        /// </summary>
        private void DeleteAllButtonAssignments(bool query)
        {
            String msg = "Are you sure you want to delete all command button assignments?";
            bool reallyDelete = true;

            if (query)
            {
                reallyDelete = MsgBox.YesNo(msg, "Warning", MessageBoxButtons.OKCancel);
            }

            if (reallyDelete)
            {
                for (int i = 0; i < m_cmdButtonsAllPages.Length; i++)
                {
                    SetButtonCmd(m_cmdButtonsAllPages[i], UNASSIGNED);
                }
            }
        }

        /// <summary>
        /// Menu contents are refreshed on every mouse press. Only a right-click records
        /// m_currentButton, enables the remove, view, edit and tooltip items only for an assigned
        /// button, and opens the menu at the click point.
        /// </summary>
        private void CmdButton_MouseDown(object sender, MouseEventArgs e)
        {
            UpdateCmdButtonMenus();

            if (e.Button == MouseButtons.Right)
            {
                m_currentButton = (Button)sender;

                for (int i = 0; i < m_cmdButtonStrip.Items.Count; i++)
                {
                    ToolStripMenuItem item = m_cmdButtonStrip.Items[i] as ToolStripMenuItem;

                    if (item != null)
                    {
                        if (item.Text == RemAsnString)
                        {
                            item.Enabled = m_currentButton.Text != UNASSIGNED;
                        }
                        if (item.Text == ViewCurCmdString)
                        {
                            item.Enabled = m_currentButton.Text != UNASSIGNED;
                        }
                        if (item.Text == EditCurCmdString)
                        {
                            item.Enabled = m_currentButton.Text != UNASSIGNED;
                        }
                        if (item.Text == SetTooltipString)
                        {
                            item.Enabled = m_currentButton.Text != UNASSIGNED;
                        }
                    }
                }

                m_cmdButtonStrip.Show(m_currentButton, e.X, e.Y);
            }
        }

        public void CmdButton_Leave(Object sender, EventArgs e)
        {
            Button button = (Button)sender;

            // Hides the tooltip most recently shown by CmdButton_Hover, since m_toolTip is
            // replaced on each hover.
            m_toolTip.Hide(button);
        }

        /// <summary>
        /// Shows the button's tag as a wrapped tooltip, 15 and 5 pixels from the cursor, for 3000
        /// ms. This happens only when the button is assigned and the tag yields a non-empty string.
        /// </summary>
        public void CmdButton_Hover(Object sender, EventArgs e)
        {
            Button button = (Button)sender;

            Point pt = button.PointToClient(Control.MousePosition);

            String ttStr = "";

            if (button.Text != UNASSIGNED && button.Tag != null)
            {
                // 40 is passed as the helper's line-width argument.
                ttStr = Util.BuildMultilineTooltipString((String)button.Tag, 40);
            }

            if (button.Text != UNASSIGNED && ttStr != "")
            {
                m_toolTip = new System.Windows.Forms.ToolTip();

                m_toolTip.Show(ttStr, button, pt.X + 15, pt.Y + 5, 3000);
            }
            else
            {
                // There is a bug here, this tooltip can "survive" a change of buttons. Hide it.
                m_toolTip.Hide(button);
            }
        }

        #endregion

        #region Utility functions

        /// <summary>
        /// While a macro is being recorded, the status bar shows its name and the number of
        /// commands recorded so far; otherwise the status bar is cleared.
        /// </summary>
        public void UpdateStatusMsg()
        {
            if (m_macro)
            {
                G.mainFrm.Status(String.Format("Defining macro {0}... ({1} commands).", m_macroEditName, m_macroCmdList.Count));
            }
            else
            {
                G.mainFrm.Status("");
            }
        }

        /// <summary>
        /// Checks, in order, that an instrument is present and licensed before PG state is
        /// examined. With the PG busy, insert mode checks that insertion is possible and sets
        /// insertOK. Otherwise the user is asked to allow a stop, and the PG is stopped. It returns
        /// 0 when the PG is idle.
        /// </summary>
        public int CheckInstState(bool checkInsert, ref bool insertOK)
        {
            int result = 0;

            // Serial number 0 fails with -124 unless offline running is enabled.
            if (G.m_serNum == 0 & !G.m_runInOffline) // Offline mean model debug, see MainForm
            {
                return PSError(-124, "Error: no instrument connected.");
            }

            if (m_dsiToPG.CheckLicense(false) < 0)
            {
                return PSError(-6, "Error sending command to instrument (not licensed).");
            }

            // Reset only after the two early checks, so on those errors the caller's flag keeps
            // its previous value.
            insertOK = false;

            if (!m_inst.IsPGIdle())
            {
                if (checkInsert)
                {
                    // Only insert packets if PG is running.  If its stopped, stop results are not valid so don't worry about running
                    // check flag in this case.
                    result = 0;

                    if(!m_disableEventTimeout)
                    {
                        // Waits up to 500 ms for the insertion check. A negative result is
                        // reported and returned with insertOK still false.
                        result = m_dsiToPG.CheckForInsertion(true, 500);

                        if (result < 0)
                        {
                            return PSError(result, ERR.m_errorMsg);
                        }
                    }

                    insertOK = true;
                }
                else
                {
                    // The prompt is skipped when m_suppressStopPGMsg is set, and declining it
                    // returns -1 without stopping.
                    if (!m_suppressStopPGMsg && !MsgBox.YesNo(String.Format("Okay to stop PG to update configuration?"), "Confirm", MessageBoxButtons.OKCancel))
                    {
                        return PSError(-1, "Setup canceled.");
                    }

                    // Passing true stops the PG even when it is looping on its last symbol.
                    result = StopPG(true);  // Because user has allowed us to stop PG to reconfig instrument.
                }
            }

            return result;
        }

        /// <summary>
        /// Runs a full setup with the clock reconfiguration forced, but only when an instrument
        /// serial number is known. m_sendingCmd is raised for the duration. It returns 0 when no
        /// instrument is present.
        /// </summary>
        public int UpdatePostConnect()
        {
            bool needSetupPG = false;
            int result = 0;

            if (G.m_serNum > 0)
            {
                G.mainFrm.Status(String.Format("Configuring instrument..."));
                m_sendingCmd = true;

                result = SetupInst(true, true, false, m_hsBitRate, m_lpClkFreq, true, ref needSetupPG);
                m_sendingCmd = false;

                // The status text is read after setup and written back on failure, so a later
                // message does not replace the error.
                String tempStr = G.mainFrm.GetStatus(); // Save msg
                if(result < 0)
                {
                    G.mainFrm.Status(tempStr); // Make sure we don't cover it up with success msg
                }

                // Instrument status is reset whether setup succeeded or failed.
                m_inst.ResetAllStatus();
            }
            return result;
        }
        
        /// <summary>
        /// Default setup: initialise, allow reconfiguration, no packet insertion, and no forced
        /// clock change.
        /// </summary>
        public int SetupInst()
        {
            bool needSetupPG = false;

            return SetupInst(true, true, false, m_hsBitRate, m_lpClkFreq, false, ref needSetupPG);
        }

        /// <summary>
        /// CheckInstState runs first and may stop the PG. In insert mode only the C-PHY timing is
        /// refreshed. Otherwise a full reconfiguration runs when enableReconfig holds and either
        /// initInst is set or the clock must change. It returns 0 when nothing needed doing.
        /// </summary>
        public int SetupInst(bool initInst, bool enableReconfig, bool checkInsert, double hsBitRate, double lpClkFreq, bool forceClkReconfig, ref bool insertPkt)
        {
            int result = CheckInstState(checkInsert, ref insertPkt);

            if(result < 0)
            {
                return result;
            }

            // A change in the HS bit rate forces clock reconfiguration, even when the caller
            // passed false.
            if(m_dsiToPG.ClkSettingsChanged(hsBitRate)) // Any clock settings effecting periodic inserts change only from setup
            {
                forceClkReconfig = true;
            }

            if (insertPkt)
            {
                m_dsiToPG.UpdateCPhyTiming(m_CPhyTiming);
            }
            else if(enableReconfig && (initInst | forceClkReconfig))
            {
                // Cleared so that a message left from an earlier call is not mistaken for this
                // setup's error.
                ERR.m_errorMsg = "";

                result = m_dsiToPG.SetupInst(m_laneCnt, m_subLinkCnt, hsBitRate, lpClkFreq, forceClkReconfig, m_pgConfig, m_CPhyTiming);

                G.mainFrm.UpdateMenus();

                if (result < 0)
                {
                    if (ERR.m_errorMsg != "")
                    {
                        PSError(result, ERR.m_errorMsg);
                    }
                    else if (result < 0)
                    {
                        String errorDef = "";
                        // errorDef starts empty and is filled by the lookup helper, for use in the
                        // message text.
                        Util.FindIntFieldNameInClass(new ERR(), result, ref errorDef);

                        PSError(result, String.Format("Error {0} ({1}) initializing instrument.", result, errorDef));
                    }

                    // Marks the PG as still needing setup after a failed configuration.
                    m_needSetupPG = true;
                    return result;
                }

                G.mainFrm.Status("Instrument configuration complete.");
                // Recorded so later command sending can tell a setup has happened since the last
                // command.
                m_setupSinceLastCmd = true;
                m_needSetupPG = false;
            }

            return 0;
        }

        public void CleanUpPG()
        {
            // Stops the PG with a 5000 ms wait and no status-bar messages.
            m_dsiToPG.StopPG(5000);
        }

        /// <summary>
        /// Chooses the stop timeout from the program's state. Looping on the last symbol either
        /// stops with a 1 ms wait when forced, or just advances the loop and returns 0 without
        /// stopping. The hold-last-symbol end state stops with 1 ms, and any other state waits up
        /// to 5000 ms.
        /// </summary>
        private int StopPG(bool forceIfHoldLastSymbol)
        {
            if(m_dsiToPG.IsProgramInHoldLastSymbolLoopingState())
            {
                if (forceIfHoldLastSymbol)
                {
                    return StopPG(1);
                }

                m_dsiToPG.AdvanceHoldLastSymbolLoopingState();
                return 0;
            }
            else if(m_dsiToPG.IsProgramInHoldLastSymbolEndState())
            {
                return StopPG(1);
            }

            return StopPG(5000);
        }

        private int StopPG(int waitTimeoutInMs)
        {
            // When the connection is flagged as failed, no stop is attempted: the status is
            // cleared and 0 returned.
            if (m_errorConnection)
            {
                G.mainFrm.Status("");
                return 0;
            }

            // Progress messages are shown only when the instrument is not already waiting at the
            // end.
            bool msg = !m_inst.IsWaitingAtEnd();

            if(msg) G.mainFrm.Status("Stopping PG...");

            ERR.m_errorMsg = "";

            int result = m_dsiToPG.StopPG(waitTimeoutInMs);
            
            if (result < 0)
            {
                String msgDef = "";
                Util.FindIntFieldNameInClass(new ERR(), result, ref msgDef);

                PSError(result, String.Format("Error {0} ({1}) stopping PG.", result, msgDef));
            }
            else
            {
                if (msg) G.mainFrm.Status("PG Stopped.");
            }

            return result;
        }

        /// <summary>
        /// Status callback. arg1 is the text appended to m_updateStatusHdr, and arg2 must be a
        /// boxed int of flags: 1 disables the controls, 2 refreshes the PG status display, and 4
        /// pumps pending window messages. For example, flags 5 disables the controls and pumps
        /// messages.
        /// </summary>
        private int UpdateStatus(object arg1, object arg2)
        {
            G.mainFrm.Status(m_updateStatusHdr + (String)arg1);

            int flags = (int)arg2;

            if ((flags & 1) != 0)
            {
                EnableAllControlsAndAbort(false, true);
            }

            if ((flags & 2) != 0)
            {
                DisplayPGStatus();
            }

            if ((flags & 4) != 0)
            {
                Application.DoEvents();
            }

            return 0;
        }

        #endregion

        #region PG Operation functions

        /// <summary>
        /// Sends the accumulated high-speed packet bytes on the given virtual channel. It returns
        /// -999 on failure with the accumulators untouched. On success it zeroes pktLen, empties
        /// pktSSS and clears init, so the caller begins a fresh aggregate.
        /// </summary>
        public int AddHSAggPkt(byte[] pkt, List<int> pktSSS, int VC, bool BTA, ref int pktLen, ref bool init)
        {
            if(m_dsiToPG.AddPktData(1, VC, BTA, pkt, pktSSS, pktLen, init, true, true) < 0) 
            {
                return -999;
            }
            
            pktLen = 0;
            pktSSS.Clear();
            init = false;

            return 0;
        }

        /// <summary>
        /// Maps the command's DTMode to a data type of 0 or 1. DTMode 0 follows the form-wide
        /// m_DTMode (1 gives 1, anything else 0), DTMode 1 gives 0, and any other value gives 1.
        /// For example, a command DTMode of 2 returns 1.
        /// </summary>
        public int CmdPktDataType(Cmd cmd)
        {
            if (cmd.DTMode == 0)
            {
                if (m_DTMode == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (cmd.DTMode == 1)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Walks the script's argument list. For action 3, it adds a new command named after the
        /// argument through the sorted-insert helper and refreshes the buttons and combo for each
        /// one. It always returns 0.
        /// </summary>
        public int ProcessScriptResults(Script script)
        {
            ArgList argList = script.m_argList;
            List<byte[]> dataList = script.m_dataList;

            for (int i = 0; i < argList.Count; i++)
            {
                Arg arg = argList[i];

                switch (arg.m_action)
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        {
                            // arg.m_value is converted to an index into script.m_dataList, so it
                            // must fall within that list.
                            byte[] resultData = dataList[Convert.ToInt16(arg.m_value)];

                            Cmd cmd = new Cmd();
                            cmd.name = arg.m_name;

                            Util.AddItemToSortedList<Cmd>(cmd, m_curCmdList, "Cmd list", false, ref m_sortCmdList);

                            UpdateCmdButtonLabels();
                            UpdateCmdNameCombo(cmd);

                            G.mainFrm.Status(String.Format("New command saved ({0}).", cmd.name));
                        }
                        break;
                    case 4:
                        byte[] file = dataList[Convert.ToInt32(arg.m_value)];
                        break;
                    default:
                        break;
                }
            }

            return 0;
        }

        #endregion

        #region Python Script operations

        /// <summary>
        /// Parses a named double from the argument list. Failures are reported through PSError and
        /// the negative code is returned; success returns 0.
        /// </summary>
        public int ParseDoubleArg(ArgList argList, string argName, ref double argVal)
        {
            int result = argList.ParseDoubleArg(argName, ref argVal);

            if (result < 0)
            {
                PSError(result, ERR.m_errorMsg);

                return result;
            }

            return 0;
        }

        public int ParseIntRadixArg(ArgList argList, string argName, ref int argVal)
        {
            return ParseIntRadixArg(argList, argName, ref argVal, false);
        }

        /// <summary>
        /// silent is passed through to PSError. The overload without it passes false.
        /// </summary>
        public int ParseIntRadixArg(ArgList argList, string argName, ref int argVal, bool silent)
        {
            int result = argList.ParseIntRadixArg(argName, ref argVal);

            if (result < 0)
            {
                PSError(result, ERR.m_errorMsg, silent);

                return result;
            }

            return 0;
        }

        #endregion

    }
}
