/*
 * Drives the command-list editor and the connect dialog on the UI thread, reaching private members
 * through UiDrive's reflection helpers and answering each dialog with a handler queued by WhenOpen
 * before the call that opens it. EditCmdList loads the default commands into the form's list and
 * turns sorting off. It then runs the Edit Cmd List handler with the caller's action working the
 * ListDlg, and puts back the saved list, sort flag and combo in a finally block so later tests see
 * the original state. The connect test reads the global G state after each Connect and disconnects
 * in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelriTia;
using CPhyGen;
using CustomControls;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Selects row inx, then queues a handler that types the name into the TextFieldEntry
        /// prompt and presses OK. Only after that does it click Rename, so the prompt finds its
        /// handler ready.
        /// </summary>
        static void Rename(ListDlg<Cmd> dlg, int inx, string name)
        {
            Field<ListBox>(dlg, "ItemListBox").SelectedIndex = inx;
            WhenOpen<TextFieldEntry>(t => { Field<TextBox>(t, "ValueTextBox").Text = name; Click(t, "OKButton"); });
            Click(dlg, "RenameButton");
        }

        /// <summary>
        /// Runs the form's Edit Cmd List button on the default command list with act working the
        /// dialog; returns the names in the form's list afterwards and restores the list.
        /// </summary>
        static List<string> EditCmdList(Action<ListDlg<Cmd>> act, out List<string> defaults)
        {
            CPhyGenForm form = App.Form;
            List<string> result = null, defs = null;
            App.Ui(() =>
            {
                // The list is held by reference: it is cleared and refilled in place, so the
                // finally block can restore the same object the form keeps.
                List<Cmd> list = Field<List<Cmd>>(form, "m_curCmdList");
                List<Cmd> saved = new List<Cmd>(list);
                bool sort = Field<bool>(form, "m_sortCmdList");
                try
                {
                    list.Clear();
                    list.AddRange(form.CmdListDefaultCallback());
                    defs = list.Select(c => c.name).ToList();
                    // Sorting off keeps the combo in stored order, which the check on the combo
                    // items compares with result.
                    Set(form, "m_sortCmdList", false);
                    Call(form, "UpdateCmdNameCombo");
                    WhenOpen(act);
                    Call(form, "EditCmdListButton_Click", null, EventArgs.Empty);
                    result = Field<List<Cmd>>(form, "m_curCmdList").Select(c => c.name).ToList();
                    // The form must still hold this exact list after the dialog closes, or the
                    // restore below would fill a list the form no longer uses.
                    Assert.Same(list, Field<List<Cmd>>(form, "m_curCmdList"));
                    Assert.Equal(result, Field<ComboBox>(form, "CmdNameCombo").Items.Cast<Cmd>().Select(c => c.name));
                }
                finally
                {
                    list.Clear();
                    list.AddRange(saved);
                    Set(form, "m_sortCmdList", sort);
                    Call(form, "UpdateCmdNameCombo");
                }
            });
            // Out parameters can't be used inside a lambda, so defs is captured locally and copied
            // out once App.Ui returns.
            defaults = defs;
            return result;
        }

        [Fact]
        public void CmdListDialogRenamesDeletesAndSortsOnOK()
        {
            List<string> defs;
            List<string> names = EditCmdList(dlg =>
            {
                Rename(dlg, 0, "a renamed");
                // The second rename reuses a taken name and is refused, so row 1 keeps its default
                // name and is then deleted. For defaults [d0, d1, d2] this leaves [a renamed, d2]
                // before sorting.
                Rename(dlg, 1, "a renamed");        // taken: refused
                Field<ListBox>(dlg, "ItemListBox").SelectedIndex = 1;
                Click(dlg, "DeleteButton");
                Field<CheckBox>(dlg, "SortCheckBox").Checked = true;
                Click(dlg, "OKButton");
            }, out defs);

            // Rebuilds the expected list by applying the dialog's accepted steps to the defaults:
            // rename row 0, drop row 1, then sort without regard to case.
            List<string> expected = new List<string>(defs);
            expected[0] = "a renamed";
            expected.RemoveAt(1);
            expected.Sort(StringComparer.OrdinalIgnoreCase);
            Assert.Equal(expected, names);
        }

        [Fact]
        public void CmdListDialogCancelKeepsListAndDefaultsRestore()
        {
            List<string> defs;
            // Cancel: the deferred rename and the delete are dropped.
            List<string> names = EditCmdList(dlg =>
            {
                // Rename and Delete both run before Cancel; the form's list must come back equal
                // to the defaults.
                Rename(dlg, 0, "gone");
                Click(dlg, "DeleteButton");
                Click(dlg, "CnclButton");
            }, out defs);
            Assert.Equal(defs, names);

            // Defaults (answered Yes) refill an emptied list.
            names = EditCmdList(dlg =>
            {
                // One Delete click per default entry, then Defaults refills the list before OK;
                // the result must equal the defaults again.
                for (int i = 0; i < defs.Count; i++)
                    Click(dlg, "DeleteButton");
                Click(dlg, "DefaultsButton");
                Click(dlg, "OKButton");
            }, out defs);
            Assert.Equal(defs, names);
        }

        [Fact]
        public void ConnectDlgChoiceReachesUpdatePostConnect()
        {
            MainForm main = App.Main;
            try
            {
                // Connect from the menu: the dialog lists the stand-in's instrument and Connect picks it.
                int rc = App.Ui(() => { WhenOpen<ConnectDlg>(d => Click(d, "ConnectButton")); return main.Connect(0); });
                // Connect(0) opens the dialog and returns 0 once Connect is pressed.
                Assert.Equal(0, rc);
                // The chosen serial 1234 lands in slot 0 of the comm device list and in
                // G.m_serNum, and the status label begins with it.
                Assert.Equal(1234, G.m_commSupport.GetCurDevList()[0]);
                Assert.Equal(1234, G.m_serNum);
                Assert.StartsWith("1234", App.Ui(() => Field<ToolStripStatusLabel>(main, "devLabel").Text));

                // Offline: the program lets go of the instrument.
                App.Ui(() => { WhenOpen<ConnectDlg>(d => Click(d, "CnclButton")); return main.Connect(0); });
                // After Cancel, slot 0 and the serial are both 0 and the label reads Offline.
                Assert.Equal(0, G.m_commSupport.GetCurDevList()[0]);
                Assert.Equal(0, G.m_serNum);
                Assert.Equal("Offline", App.Ui(() => Field<ToolStripStatusLabel>(main, "devLabel").Text));

                // A serial that isn't attached is refused without the dialog, leaving it offline.
                Assert.True(App.Ui(() => main.Connect(999)) < 0);
                // A negative return for serial 999 leaves device slot 0 at 0.
                Assert.Equal(0, G.m_commSupport.GetCurDevList()[0]);
            }
            finally { App.Ui(() => main.Disconnect()); }
        }
    }
}
