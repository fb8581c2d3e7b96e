/*
 * Works the packet command editor of CPhyGenForm as a user would: choose a packet type in
 * PktTypeCombo, type into the Arg text boxes, press Save and answer the name dialog. WithList runs
 * a body in a given standard (0 DSI, 1 CSI, as the menu test shows) on an empty command list, then
 * puts the list and the standard back. SetList, StatusText and Ctl are also used by the other test
 * classes to set up or read the shared form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CustomControls;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class CmdEditTests
    {
        /// <summary>
        /// Searches all nested controls by name and takes the first match; with no match the index
        /// throws.
        /// </summary>
        internal static T Ctl<T>(string name) where T : Control { return (T)App.Form.Controls.Find(name, true)[0]; }

        /// <summary>Sets the form's current command list and rebinds its name combo, as the form does after each change.</summary>
        internal static void SetList(IEnumerable<Cmd> cmds)
        {
            List<Cmd> l = Field<List<Cmd>>(App.Form, "m_curCmdList");
            // The new items are taken before Clear, so a sequence that reads the form's own list
            // still yields them after the list is emptied.
            List<Cmd> items = cmds.ToList();
            l.Clear();
            l.AddRange(items);
            // The combo and the button labels are rebuilt from the list so they show the new
            // names.
            Call(App.Form, "UpdateCmdNameCombo");
            App.Form.UpdateCmdButtonLabels();
        }

        internal static string StatusText() { return App.Ui(() => Field<ToolStripStatusLabel>(App.Main, "statusLabel").Text); }

        /// <summary>Presses Save and answers its name dialog with name (null: Cancel), as a user does.</summary>
        static void SaveAs(string name)
        {
            App.Ui(() =>
            {
                if (name == null) WhenOpen<TextFieldEntry>(d => { });
                else Enter(name);
                Ctl<Button>("SaveButton").PerformClick();
            });
        }

        /// <summary>Picks pktType, types args, presses Save and names the command, as a user does.</summary>
        static void EditAndSave(string pktType, string name, params string[] args)
        {
            App.Ui(() =>
            {
                BelriTia.MyComboBox pkt = Ctl<BelriTia.MyComboBox>("PktTypeCombo");
                // FindIndex yields -1 for an unknown type, which clears the selection. args[0]
                // goes to Arg1TextBox, args[1] to Arg2TextBox and so on.
                pkt.SelectedIndex = pkt.Items.Cast<CmdDef>().ToList().FindIndex(d => d.name == pktType);
                for (int i = 0; i < args.Length; i++)
                    Ctl<BelriTia.MyTextBox>("Arg" + (i + 1) + "TextBox").Text = args[i];
            });
            SaveAs(name);
        }

        static Cmd Find(string name)
        {
            Cmd cmd = null;
            // Find returns whatever GetCmdFromName stored in cmd, or null if it stored nothing.
            App.Ui(() => App.Form.GetCmdFromName(name, ref cmd));
            return cmd;
        }

        /// <summary>Runs body in standard std on an empty command list, then restores list and standard.</summary>
        static void WithList(int std, Action body)
        {
            CPhyGenForm form = App.Form;
            // The standard in force is read first so the finally can switch back after the body
            // changed it.
            int oldStd = App.Ui(() => form.GetStandard());
            List<Cmd> saved = null;
            App.Ui(() => { form.SetStandard(std, true, false); saved = new List<Cmd>(Field<List<Cmd>>(form, "m_curCmdList")); SetList(new Cmd[0]); });
            try { body(); }
            finally
            {
                App.Ui(() =>
                {
                    SetList(saved);
                    form.SetStandard(oldStd, true, false);
                });
            }
        }

        [Fact]
        public void EditedPacketCommandsAreSavedToTheCommandList()
        {
            WithList(0, () =>
            {
                // Three packet kinds in DSI: a generic long write with a byte string, a DCS short
                // write that also gets a DCS definition, and ULPS with one hex argument.
                EditAndSave("Generic Short or Long Write", "long", "1", "01 02 03");
                EditAndSave("DCS Short Write", "dcs", "2");
                EditAndSave("ULPS", "phy", "3h");

                Assert.Equal(new[] { "1", "01 02 03" }, Find("long").argVals.Take(2));
                Cmd dcs = Find("dcs");
                Assert.Equal("DCS Short Write", dcs.cmdDef.name);
                Assert.NotNull(dcs.dcsCmdDef);
                Assert.Equal("2", dcs.argVals[0]);
                Assert.Equal("3h", Find("phy").argVals[0]);
                Assert.Contains("phy", App.Ui(() => Ctl<ComboBox>("CmdNameCombo").Items.Cast<object>().Select(o => o.ToString()).ToList()));
            });
            WithList(1, () =>
            {
                EditAndSave("Generic Short Pkt1", "csi", "0", "1234h");
                Cmd csi = Find("csi");
                // In CSI the chosen type sets the command code, and the second text box fills
                // argVals[1].
                Assert.Equal(0x08, csi.cmdDef.cmdCode);
                Assert.Equal("1234h", csi.argVals[1]);
            });
        }

        [Fact]
        public void SaveReplacesSameNameButNeverAMacroAndCancelSavesNothing()
        {
            WithList(0, () =>
            {
                EditAndSave("ULPS", "a", "1h");
                EditAndSave("ULPS", "b", "2h");
                // The default answer to the replace prompt agrees, so a keeps its place in the
                // list and takes the new value.
                EditAndSave("ULPS", "a", "4h");           // replace confirmed (OK is the default)
                Assert.Equal(new[] { "a", "b" }, App.Ui(() => Field<List<Cmd>>(App.Form, "m_curCmdList").Select(c => c.name).ToArray()));
                Assert.Equal("4h", Find("a").argVals[0]);

                // A non-null macroList makes b count as a macro, which a save under its name
                // leaves unchanged.
                Find("b").macroList = new List<Cmd>();
                EditAndSave("ULPS", "b", "8h");           // a macro by that name is kept
                Assert.Equal("2h", Find("b").argVals[0]);

                // With no name given the save is cancelled and the list keeps two commands.
                EditAndSave("ULPS", null, "8h");
                Assert.Equal(2, App.Ui(() => Field<List<Cmd>>(App.Form, "m_curCmdList").Count));
            });
        }

        [Fact]
        public void StandardMenuSwitchesCommandListsButtonsAndOptions()
        {
            CPhyGenForm form = App.Form;
            WithList(0, () =>
            {
                EditAndSave("ULPS", "dsiCmd", "1h");
                App.Ui(() =>
                {
                    Button b1 = Field<Button[]>(form, "m_cmdButtonsAllPages")[0];
                    // Naming button 0 in DSI shows that each standard keeps its own button names:
                    // CSI shows something else, and switching back restores dsiCmd.
                    b1.Text = "dsiCmd";
                    Field<ToolStripMenuItem>(App.Main, "cSIToolStripMenuItem").PerformClick();
                    Assert.Equal(1, form.GetStandard());
                    Assert.Equal("CSI Cmd Name", Ctl<Label>("CmdNameLabel").Text);
                    Assert.DoesNotContain("dsiCmd", Ctl<ComboBox>("CmdNameCombo").Items.Cast<object>().Select(o => o.ToString()));
                    Assert.NotEqual("dsiCmd", b1.Text);
                    Assert.False(Field<ToolStripMenuItem>(App.Main, "enableDSIScramblingToolStripMenuItem").Enabled);
                    Assert.True(Field<ToolStripMenuItem>(App.Main, "encodeRAWFormatAsBayerToolStripMenuItem").Enabled);
                    Assert.True(Field<ToolStripMenuItem>(App.Main, "cSIToolStripMenuItem").Checked);

                    Field<ToolStripMenuItem>(App.Main, "dSIToolStripMenuItem").PerformClick();
                    Assert.Equal(0, form.GetStandard());
                    Assert.Equal("dsiCmd", b1.Text);
                    Assert.True(Field<ToolStripMenuItem>(App.Main, "enableDSIScramblingToolStripMenuItem").Enabled);
                    Assert.False(Field<ToolStripMenuItem>(App.Main, "encodeRAWFormatAsBayerToolStripMenuItem").Enabled);
                    // WithList does not reset buttons, so the name is cleared here.
                    b1.Text = CPhyGenForm.UNASSIGNED;
                });
            });
        }

        [Fact]
        public void DeletingTheSelectedLastCommandKeepsTheNameComboWorking()
        {
            WithList(0, () => App.Ui(() =>
            {
                SetList(App.Form.CmdListDefaultCallback());
                // The last of the five default commands is selected and then deleted; the combo
                // falls back to the first, ULPS, and lists the four that are left.
                Ctl<ComboBox>("CmdNameCombo").SelectedIndex = 4;
                Call(App.Form, "DelCmd", "Turn On Periph", false, false);
                Assert.Equal("ULPS", Ctl<ComboBox>("CmdNameCombo").Text);
                Assert.Equal(4, Ctl<ComboBox>("CmdNameCombo").Items.Count);
            }));
        }
    }
}
