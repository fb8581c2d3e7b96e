using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CPhyGen;
using CustomControls;
using Xunit;

namespace CPhyGen.Tests
{
    /// <summary>Reflection and dialog helpers shared by ButtonMacroTests and LinkTimingTests.</summary>
    static class UiDrive
    {
        const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T F<T>(object o, string name) { return (T)o.GetType().GetField(name, ALL).GetValue(o); }

        public static void Set(object o, string name, object v) { o.GetType().GetField(name, ALL).SetValue(o, v); }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethods(ALL).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
        }

        public static void Click(object o, string button) { F<Button>(o, button).PerformClick(); }

        /// <summary>Works the next modal dialog of type T as a user would; one left open is cancelled.</summary>
        public static void WhenOpen<T>(Action<T> act) where T : Form
        {
            List<T> before = Application.OpenForms.OfType<T>().ToList();
            Timer t = new Timer { Interval = 20 };
            t.Tick += (o, e) =>
            {
                T dlg = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && !before.Contains(f));
                if (dlg == null) return;
                t.Dispose();
                try { act(dlg); }
                finally { if (dlg.Visible && dlg.DialogResult == DialogResult.None) dlg.DialogResult = DialogResult.Cancel; }
            };
            t.Start();
        }

        public static void Enter(string text)
        {
            WhenOpen<TextFieldEntry>(d => { F<TextBox>(d, "ValueTextBox").Text = text; Click(d, "OKButton"); });
        }

        /// <summary>Adds a saved command to the current list and selects it, as Save does.</summary>
        public static Cmd AddCmd(string name, string defName)
        {
            CPhyGenForm f = App.Form;
            return App.Ui(() =>
            {
                Cmd c = new Cmd();
                c.name = name;
                c.cmdDef = CmdDefs.FindCmdDef(defName, F<int>(f, "m_standard"));
                Call(f, "SetCmdNameSelectedIndex", -1);
                F<List<Cmd>>(f, "m_curCmdList").Add(c);
                Call(f, "UpdateCmdNameCombo", c);
                return c;
            });
        }

        public static void RemoveCmds(params string[] names)
        {
            CPhyGenForm f = App.Form;
            App.Ui(() =>
            {
                Call(f, "SetCmdNameSelectedIndex", -1);
                F<List<Cmd>>(f, "m_curCmdList").RemoveAll(c => names.Contains(c.name));
                Call(f, "UpdateCmdButtonLabels");
                Call(f, "UpdateCmdNameCombo");
            });
        }
    }

    public class ButtonMacroTests
    {
        static void ButtonMenu(CPhyGenForm f, Button b, string item)
        {
            UiDrive.Call(f, "CmdButton_MouseDown", b, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            ContextMenuStrip strip = UiDrive.F<ContextMenuStrip>(f, "m_cmdButtonStrip");
            strip.Close();
            strip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == item).PerformClick();
        }

        [Fact]
        public void CommandButtonAssignTooltipSendAndRemove()
        {
            CPhyGenForm f = App.Form;
            UiDrive.AddCmd("btnTrig", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    Button b = UiDrive.F<Button[]>(f, "m_cmdButtonsAllPages")[1];
                    ButtonMenu(f, b, CPhyGenForm.AssignCurCmdString);
                    Assert.Equal("btnTrig", b.Text);
                    UiDrive.Enter("my tip");
                    ButtonMenu(f, b, CPhyGenForm.SetTooltipString);
                    Assert.Equal("my tip", b.Tag);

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
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); UiDrive.RemoveCmds("btnTrig"); }
        }

        [Fact]
        public void ButtonsFollowTheCommandListAndPageRange()
        {
            // RPC-style AssignButton: page -1 means every page; page 4 or button 30 is out of
            // range. Deleting a command resets every button that showed it.
            CPhyGenForm f = App.Form;
            UiDrive.AddCmd("btnRule", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    Button[] all = UiDrive.F<Button[]>(f, "m_cmdButtonsAllPages");
                    Assert.Equal(0, UiDrive.Call(f, "AssignButton", -1, 3, "btnRule", "t"));
                    Assert.All(new[] { 3, 33, 63, 93 }, i => Assert.Equal("btnRule", all[i].Text));
                    Assert.Equal(-1, UiDrive.Call(f, "AssignButton", 4, 0, "btnRule", ""));
                    Assert.Equal(-1, UiDrive.Call(f, "AssignButton", 0, 30, "btnRule", ""));
                    Assert.Equal(0, UiDrive.Call(f, "DelCmd", "btnRule", false, false));
                    Assert.All(new[] { 3, 33, 63, 93 }, i => Assert.Equal(CPhyGenForm.UNASSIGNED, all[i].Text));
                });
            }
            finally { UiDrive.RemoveCmds("btnRule"); }
        }

        [Fact]
        public void MacroDefinedEditedSavedAndSent()
        {
            CPhyGenForm f = App.Form;
            Cmd a = UiDrive.AddCmd("mA", "Trigger 1"), b = UiDrive.AddCmd("mB", "Reset Trigger");
            try
            {
                App.Ui(() =>
                {
                    List<Cmd> list = UiDrive.F<List<Cmd>>(f, "m_curCmdList");
                    ListBox box = UiDrive.F<ListBox>(f, "MacroListBox");
                    UiDrive.Call(f, "SetCmdNameSelectedIndex", list.IndexOf(a));
                    UiDrive.Click(f, "MacroButton");
                    UiDrive.Click(f, "SendButton");
                    UiDrive.Call(f, "SetCmdNameSelectedIndex", list.IndexOf(b));
                    UiDrive.Click(f, "SendButton");
                    box.SelectedIndex = 1;
                    UiDrive.Click(f, "UpMacroCmdButton");
                    UiDrive.Enter("mB2");
                    UiDrive.Click(f, "RenameMacroCmdButton");
                    UiDrive.WhenOpen<GetMacroNameForm>(d => { UiDrive.F<ComboBox>(d, "NameCombo").Text = "mac"; UiDrive.Click(d, "SaveButton"); });
                    UiDrive.Click(f, "MacroButton");

                    Cmd m = list.Find(x => x.name == "mac");
                    Assert.Equal(new[] { "mB2", "mA" }, m.macroList.Select(x => x.name));
                    Assert.Equal("Start Macro", UiDrive.F<Button>(f, "MacroButton").Text);
                    Assert.Equal("mac", UiDrive.F<ComboBox>(f, "CmdNameCombo").Text);

                    UiDrive.Click(f, "SendButton");
                    Assert.Equal("No instrument connected.", App.Main.GetStatus());
                    Assert.Equal(0, App.Main.Connect(1234));
                    UiDrive.Click(f, "SendButton");
                    Assert.Equal("Macro sent (mac).", App.Main.GetStatus());
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); UiDrive.RemoveCmds("mA", "mB", "mac"); }
        }

        [Fact]
        public void SendsWhileDefiningBuildTheMacroInOrder()
        {
            // Even when connected, a send only adds to the macro: before the selected entry, or at
            // the end when the blank last line is selected; a macro is flattened into its parts.
            CPhyGenForm f = App.Form;
            Cmd a = UiDrive.AddCmd("oA", "Trigger 1"), b = UiDrive.AddCmd("oB", "Reset Trigger");
            Cmd x = new Cmd(a) { name = "oX" }, y = new Cmd(b) { name = "oY" };
            Cmd m = new Cmd(a) { name = "oM", macroList = new List<Cmd> { x, y } };
            try
            {
                App.Ui(() =>
                {
                    ListBox box = UiDrive.F<ListBox>(f, "MacroListBox");
                    List<string> Names() => UiDrive.F<List<Cmd>>(f, "m_macroCmdList").Select(c => c.name).ToList();
                    Assert.Equal(0, App.Main.Connect(1234));
                    UiDrive.Click(f, "MacroButton");
                    UiDrive.Call(f, "SendCommand", a);
                    UiDrive.Call(f, "SendCommand", b);
                    Assert.StartsWith("Defining macro", App.Main.GetStatus());
                    box.SelectedIndex = 0;
                    UiDrive.Call(f, "SendCommand", m);
                    Assert.Equal(new[] { "oX", "oY", "oA", "oB" }, Names());
                    box.SelectedIndex = 0;
                    UiDrive.Click(f, "DownMacroCmdButton");
                    box.SelectedIndex = 3;
                    UiDrive.Click(f, "DeleteMacroCmdButton");
                    Assert.Equal(new[] { "oY", "oX", "oA" }, Names());
                    Assert.Equal(2, box.SelectedIndex);

                    UiDrive.WhenOpen<GetMacroNameForm>(d => UiDrive.Click(d, "DiscardButton"));
                    UiDrive.Click(f, "MacroButton");
                    Assert.False(UiDrive.F<bool>(f, "m_macro"));
                });
            }
            finally { App.Main.Invoke((Action)(() => App.Main.Disconnect())); UiDrive.RemoveCmds("oA", "oB"); }
        }
    }
}
