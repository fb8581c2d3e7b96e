/*
 * Exercises the command buttons and the macro editor of the shared CPhyGenForm through App.Ui,
 * reaching private handlers and fields with the UiDrive helpers Call, Field, Click, Enter and
 * WhenOpen. Each test adds its own commands with AddCmd. In a finally block it disconnects on the
 * UI thread and removes them with RemoveCmds, so later tests see the same command list and run
 * offline. Sends are checked in two states: offline the status reads "No instrument connected.",
 * and after Connect(1234) returns 0 it names what was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CPhyGen;
using CustomControls;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class ButtonMacroTests
    {
        /// <summary>
        /// Raises the right-click handler directly instead of showing the menu, which records b as
        /// the button the menu acts on. Closing the strip leaves no popup open, and the item then
        /// clicked by its text works on b.
        /// </summary>
        static void ButtonMenu(CPhyGenForm f, Button b, string item)
        {
            Call(f, "CmdButton_MouseDown", b, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            ContextMenuStrip strip = Field<ContextMenuStrip>(f, "m_cmdButtonStrip");
            strip.Close();
            strip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == item).PerformClick();
        }

        [Fact]
        public void CommandButtonAssignTooltipSendAndRemove()
        {
            CPhyGenForm f = App.Form;
            AddCmd("btnTrig", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    // The array holds the buttons of all pages in one row; index 1 is the second
                    // button of the first page.
                    Button b = Field<Button[]>(f, "m_cmdButtonsAllPages")[1];
                    ButtonMenu(f, b, CPhyGenForm.AssignCurCmdString);
                    Assert.Equal("btnTrig", b.Text);
                    // Enter answers the text dialog opened by the next action, so it has to come
                    // before the tooltip menu click; the tip ends up in the button's Tag.
                    Enter("my tip");
                    ButtonMenu(f, b, CPhyGenForm.SetTooltipString);
                    Assert.Equal("my tip", b.Tag);

                    // Offline, a click on an assigned button only sets the status; after
                    // connecting, the same click sends btnTrig.
                    b.PerformClick();
                    Assert.Equal("No instrument connected.", App.Main.GetStatus());
                    Assert.Equal(0, App.Main.Connect(1234));
                    b.PerformClick();
                    Assert.Equal("Command sent (btnTrig).", App.Main.GetStatus());
                    App.Main.Disconnect();

                    ButtonMenu(f, b, CPhyGenForm.RemAsnString);
                    Assert.Equal(CPhyGenForm.UNASSIGNED, b.Text);
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); RemoveCmds("btnTrig"); }
        }

        [Fact]
        public void ButtonsFollowTheCommandListAndPageRange()
        {
            // RPC-style AssignButton: page -1 means every page; page 4 or button 30 is out of
            // range. Deleting a command resets every button that showed it.
            CPhyGenForm f = App.Form;
            AddCmd("btnRule", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    Button[] all = Field<Button[]>(f, "m_cmdButtonsAllPages");
                    // AssignButton returns 0 on success and -1 on a bad page or button. With 30
                    // buttons per page, page -1 and button 3 set indexes 3, 33, 63 and 93, that is
                    // 3 + 30 × page for pages 0 to 3.
                    Assert.Equal(0, Call(f, "AssignButton", -1, 3, "btnRule", "t"));
                    Assert.All(new[] { 3, 33, 63, 93 }, i => Assert.Equal("btnRule", all[i].Text));
                    Assert.Equal(-1, Call(f, "AssignButton", 4, 0, "btnRule", ""));
                    Assert.Equal(-1, Call(f, "AssignButton", 0, 30, "btnRule", ""));
                    Assert.Equal(0, Call(f, "DelCmd", "btnRule", false, false));
                    Assert.All(new[] { 3, 33, 63, 93 }, i => Assert.Equal(CPhyGenForm.UNASSIGNED, all[i].Text));
                });
            }
            finally { RemoveCmds("btnRule"); }
        }

        [Fact]
        public void MacroDefinedEditedSavedAndSent()
        {
            CPhyGenForm f = App.Form;
            Cmd a = AddCmd("mA", "Trigger 1"), b = AddCmd("mB", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    List<Cmd> list = Field<List<Cmd>>(f, "m_curCmdList");
                    ListBox box = Field<ListBox>(f, "MacroListBox");
                    // The steps build [mA, mB] while defining and move mB up to get [mB, mA]. They
                    // rename the selected entry to mB2 with the text given by Enter, then end the
                    // definition; WhenOpen names the macro "mac" in the dialog the second
                    // MacroButton click opens.
                    Call(f, "SetCmdNameSelectedIndex", list.IndexOf(a));
                    Click(f, "MacroButton");
                    Click(f, "SendButton");
                    Call(f, "SetCmdNameSelectedIndex", list.IndexOf(b));
                    Click(f, "SendButton");
                    box.SelectedIndex = 1;
                    Click(f, "UpMacroCmdButton");
                    Enter("mB2");
                    Click(f, "RenameMacroCmdButton");
                    WhenOpen<GetMacroNameForm>(d => { Field<ComboBox>(d, "NameCombo").Text = "mac"; Click(d, "SaveButton"); });
                    Click(f, "MacroButton");

                    // The saved macro joins the current command list with its renamed and
                    // reordered entries, becomes the selected command name and returns the button
                    // to "Start Macro".
                    Cmd m = list.Find(x => x.name == "mac");
                    Assert.Equal(new[] { "mB2", "mA" }, m.macroList.Select(x => x.name));
                    Assert.Equal("Start Macro", Field<Button>(f, "MacroButton").Text);
                    Assert.Equal("mac", Field<ComboBox>(f, "CmdNameCombo").Text);

                    Click(f, "SendButton");
                    Assert.Equal("No instrument connected.", App.Main.GetStatus());
                    Assert.Equal(0, App.Main.Connect(1234));
                    Click(f, "SendButton");
                    Assert.Equal("Macro sent (mac).", App.Main.GetStatus());
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); RemoveCmds("mA", "mB", "mac"); }
        }

        [Fact]
        public void SendsWhileDefiningBuildTheMacroInOrder()
        {
            // Even when connected, a send only adds to the macro: before the selected entry, or at
            // the end when the blank last line is selected; a macro is flattened into its parts.
            CPhyGenForm f = App.Form;
            Cmd a = AddCmd("oA", "Trigger 1"), b = AddCmd("oB", "Reset Trigger");
            // x, y and m exist only in the test and are never added to the command list, so only
            // oA and oB need removing.
            Cmd x = new Cmd(a) { name = "oX" }, y = new Cmd(b) { name = "oY" };
            Cmd m = new Cmd(a) { name = "oM", macroList = new List<Cmd> { x, y } };
            try
            {
                App.Ui(() =>
                {
                    ListBox box = Field<ListBox>(f, "MacroListBox");
                    List<string> Names() => Field<List<Cmd>>(f, "m_macroCmdList").Select(c => c.name).ToList();
                    Assert.Equal(0, App.Main.Connect(1234));
                    Click(f, "MacroButton");
                    Call(f, "SendCommand", a);
                    Call(f, "SendCommand", b);
                    Assert.StartsWith("Defining macro", App.Main.GetStatus());
                    box.SelectedIndex = 0;
                    // With entry 0 (oA) selected, m is inserted before it as its two parts: [oA,
                    // oB] becomes [oX, oY, oA, oB].
                    Call(f, "SendCommand", m);
                    Assert.Equal(new[] { "oX", "oY", "oA", "oB" }, Names());
                    // Moving entry 0 down swaps oX and oY; deleting index 3 (oB) removes the last
                    // entry, and the selection moves to index 2, the new last one.
                    box.SelectedIndex = 0;
                    Click(f, "DownMacroCmdButton");
                    box.SelectedIndex = 3;
                    Click(f, "DeleteMacroCmdButton");
                    Assert.Equal(new[] { "oY", "oX", "oA" }, Names());
                    Assert.Equal(2, box.SelectedIndex);

                    WhenOpen<GetMacroNameForm>(d => Click(d, "DiscardButton"));
                    Click(f, "MacroButton");
                    Assert.False(Field<bool>(f, "m_macro"));
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); RemoveCmds("oA", "oB"); }
        }

        [Fact]
        public void MacroWithRecordedRpcSendsTwice()
        {
            // A config RPC recorded between START_MACRO and END_MACRO is played back on each send.
            CPhyGenForm f = App.Form;
            // The RPC Script command carries the script text itself in fileName; sending it
            // records the lines between the macro markers as a command named rpcMac in the current
            // list.
            Cmd script = new Cmd { cmdDef = CmdDefs.FindCmdDef("RPC Script", f.m_standard) };
            script.fileName = "# START_MACRO\n# SET_TIMING_HACTIVE 640\n# END_MACRO rpcMac\n";
            try
            {
                App.Ui(() =>
                {
                    Call(f, "SendCommand", script);
                    Cmd m = Field<List<Cmd>>(f, "m_curCmdList").Find(x => x.name == "rpcMac");
                    Assert.Equal(0, App.Main.Connect(1234));
                    for (int i = 0; i < 2; i++)
                    {
                        Call(f, "SendCommand", m);
                        Assert.Equal("Macro sent (rpcMac).", App.Main.GetStatus());
                    }
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); RemoveCmds("rpcMac"); }
        }
    }
}
