/*
 * Exercises the option and colour dialogs, RPC script recording and playback, the data-script
 * reader, the hex dump to file, the DUT response view, the help dialogs and the discard prompt on
 * exit. Each test runs inside App.Ui. App.Form and App.Main are shared across tests, so each one
 * saves the form fields, globals or message-box settings it changes and puts them back in finally
 * blocks. ScriptCmd builds an "RPC Script" command whose fileName holds either a path or inline
 * script text, and SendCommand runs it. Outcomes are read from the status line, ERR.m_errorMsg and
 * the form's fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CustomControls;
using Xunit;
using static CPhyGen.Tests.UiDrive;

namespace CPhyGen.Tests
{
    /// <summary>
    /// Options, GUI options and colours; script recording and running; the
    /// hidden File menu items; DUT response view and the help dialogs; the exit prompt.
    /// </summary>
    public class OptionsScriptTests
    {
        /// <summary>
        /// Matches only buttons that are direct children of the form, by exact caption; First
        /// throws when none matches.
        /// </summary>
        static Button Button(Form f, string text) { return f.Controls.OfType<Button>().First(b => b.Text == text); }

        /// <summary>
        /// A new GUID in the name gives each call a file of its own in the temp folder.
        /// </summary>
        static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), "optscript_" + Guid.NewGuid().ToString("N") + ext); }

        /// <summary>
        /// The script command definition is looked up for the form's current standard; the text
        /// placed in fileName is either a path or script lines.
        /// </summary>
        static Cmd ScriptCmd(string text)
        {
            Cmd cmd = new Cmd();
            cmd.cmdDef = CmdDefs.FindCmdDef("RPC Script", App.Form.m_standard);
            cmd.fileName = text;
            return cmd;
        }

        [Fact]
        public void OptionsGuiOptionsAndColorsDialogsSetTheirValues()
        {
            MainForm main = App.Main;
            CPhyGenForm form = App.Form;
            App.Ui(() =>
            {
                bool loop = form.m_loop, names = form.m_dontAskForMacroCompCmdNames;
                Color bg = Clr.FormBgClr, pick = Color.FromArgb(255, 255, 255, 128);
                try
                {
                    // UpdateMenus runs before the click so the item starts in step with the form,
                    // and runs again after it so Checked picks up the flipped m_loop.
                    main.UpdateMenus();
                    Field<ToolStripMenuItem>(main, "loopCommandToolStripMenuItem").PerformClick();
                    Assert.Equal(!loop, form.m_loop);
                    main.UpdateMenus();
                    Assert.Equal(!loop, Field<ToolStripMenuItem>(main, "loopCommandToolStripMenuItem").Checked);
                    WhenOpen<GUIOptionsDlg>(d => { Field<CheckBox>(d, "CompCmdNamesCheckBox").Checked = !names; Button(d, "OK").PerformClick(); });
                    Field<ToolStripMenuItem>(main, "gUIOptionsToolStripMenuItem").PerformClick();
                    Assert.Equal(!names, form.m_dontAskForMacroCompCmdNames);
                    // the form background, as its swatch's colour dialog sets it
                    WhenOpen<ColorOptionsDlg>(d => { Field<Color[]>(d, "m_colors")[0] = pick; Button(d, "OK").PerformClick(); });
                    Field<ToolStripMenuItem>(main, "configureColorOptionsTooLStripMenuItem").PerformClick();
                    Assert.Equal(pick.ToArgb(), Clr.FormBgClr.ToArgb());
                    Assert.Equal(pick.ToArgb(), form.BackColor.ToArgb());
                }
                finally
                {
                    form.m_loop = loop;
                    form.m_dontAskForMacroCompCmdNames = names;
                    Clr.FormBgClr = bg;
                    // Reapplies the restored background to the controls after Clr.FormBgClr is put
                    // back.
                    main.UpdateColors(false);
                }
            });
        }

        [Fact]
        public void RecordedStateRunsBackAsRpcScript()
        {
            CPhyGenForm form = App.Form;
            string fn = Temp(".txt");
            FrameTiming timing = Field<FrameTiming>(form, "m_frameTiming");
            App.Ui(() =>
            {
                bool loop = form.m_loop, enable3D = timing.enable3D;
                int format3D = timing.format3D;
                try
                {
                    // Pixel 3D format is set before recording, so the file must carry it. The
                    // later switch to line format is undone when the file is run.
                    timing.enable3D = true;
                    timing.format3D = RPCDefs.FORMAT_3D_PIXEL;
                    form.ScriptWriteCurrentState(fn);
                    Assert.False(form.ScriptRecording);
                    // The recorded loop option is written as 1 or 0 to match m_loop at the time of
                    // recording.
                    Assert.Contains("# SET_OPTION OPT_LOOP_COMMANDS " + (loop ? "1" : "0"), File.ReadAllText(fn));

                    // the recorded file, sent as an RPC Script command, puts the settings back
                    form.m_loop = !loop;
                    timing.format3D = RPCDefs.FORMAT_3D_LINE;
                    Call(form, "SendCommand", ScriptCmd(fn));
                    Assert.Equal("Script complete.", App.Main.GetStatus());
                    Assert.Equal(loop, form.m_loop);
                    Assert.Equal(RPCDefs.FORMAT_3D_PIXEL, timing.format3D);

                    // inline text (as ScriptEditDlg leaves it in the file box)
                    Call(form, "SendCommand", ScriptCmd("# SET_OPTION OPT_LOOP_COMMANDS " + (loop ? "0" : "1") + "\r\n// comment\r\n"));
                    Assert.Equal("Script complete.", App.Main.GetStatus());
                    Assert.Equal(!loop, form.m_loop);
                }
                finally
                {
                    form.m_loop = loop;
                    timing.enable3D = enable3D;
                    timing.format3D = format3D;
                    File.Delete(fn);
                }
            });
        }

        [Fact]
        public void ScriptStopsAtTheFirstBadLineWithItsError()
        {
            CPhyGenForm form = App.Form;
            App.Ui(() =>
            {
                bool loop = form.m_loop, eotp = form.m_enableEoTp;
                try
                {
                    Call(form, "SendCommand", ScriptCmd("# SET_OPTION OPT_LOOP_COMMANDS " + (loop ? "0" : "1") + "\n# NO_SUCH_COMMAND 1\n# SET_OPTION OPT_ENABLE_EOT_PKTS " + (eotp ? "0" : "1")));
                    Assert.Contains("line 2", ERR.m_errorMsg);
                    Assert.Contains("NO_SUCH_COMMAND", ERR.m_errorMsg);
                    Assert.Equal(!loop, form.m_loop);
                    Assert.Equal(eotp, form.m_enableEoTp);

                    // a missing script file is an error, not an empty script
                    Assert.True(form.ProcessRPCScript(Temp(".txt"), true) < 0);
                    Assert.StartsWith("Error: can't open script file", ERR.m_errorMsg);
                }
                finally
                {
                    form.m_loop = loop;
                    form.m_enableEoTp = eotp;
                }
            });
        }

        [Fact]
        public void HiddenRunScriptAddsNamedCommands()
        {
            CPhyGenForm form = App.Form;
            string fn = Temp(".txt");
            // The first data line is read as bytes 01, 02 and FF, and the data after SEND_HEX_DATA
            // is byte 03, as the checks on m_dataList show.
            File.WriteAllText(fn, "// data script\n# ADD_HEX_CMD scriptCmd\n01 02 1FF\n# SEND_HEX_DATA\n03\n");
            App.Ui(() =>
            {
                List<Cmd> list = Field<List<Cmd>>(form, "m_curCmdList");
                List<Cmd> saved = new List<Cmd>(list);
                try
                {
                    // Mono's binding may keep a stale position after other tests emptied the list
                    ((CurrencyManager)form.BindingContext[list]).Refresh();
                    Script script = new Script();
                    Assert.Equal(0, script.ReadScript(fn));
                    Assert.Equal(new byte[] { 1, 2, 0xff }, script.m_dataList[0]);
                    Assert.Equal(new byte[] { 3 }, script.m_dataList[1]);
                    // Turning the results into commands adds exactly one command named scriptCmd
                    // to the form's list.
                    form.ProcessScriptResults(script);
                    Assert.Single(list, c => c.name == "scriptCmd");
                    Assert.Equal("New command saved (scriptCmd).", App.Main.GetStatus());

                    // a file line with an offset and no length reads the rest of the file
                    string data = Temp(".bin");
                    File.WriteAllBytes(data, new byte[] { 1, 2, 3, 4, 5 });
                    // Offset 2 into the bytes 1 to 5 skips two bytes and reads to the end, giving
                    // 3, 4 and 5.
                    File.WriteAllText(fn, "# SEND_FILE_DATA\n" + data + " 2\n");
                    Assert.Equal(0, script.ReadScript(fn));
                    Assert.Equal(new byte[] { 3, 4, 5 }, script.m_dataList[0]);
                    File.Delete(data);

                    // data before any directive, and a bad hex byte, are refused
                    File.WriteAllText(fn, "01 02\n");
                    Assert.Equal(-1, script.ReadScript(fn));
                    Assert.Contains("Expected single-char token", ERR.m_errorMsg);
                    File.WriteAllText(fn, "# SEND_HEX_DATA\n0G\n");
                    Assert.Equal(-1, script.ReadScript(fn));
                    Assert.Contains("Invalid hex value: 0G", ERR.m_errorMsg);
                }
                finally
                {
                    // Restores the list in place and refreshes the combo so the added scriptCmd is
                    // gone for other tests.
                    list.Clear();
                    list.AddRange(saved);
                    Call(form, "UpdateCmdNameCombo");
                    File.Delete(fn);
                }
            });
        }

        [Fact]
        public void SendCmdToFileWritesTheHexDump()
        {
            CPhyGenForm form = App.Form;
            string fn = Temp(".txt");
            App.Ui(() =>
            {
                try
                {
                    Cmd cmd = new Cmd();
                    cmd.cmdDef = CmdDefs.FindCmdDef("Generic Short or Long Write", form.m_standard);
                    // Argument 0 is "0" and argument 1 is the payload "1 2 3", which appears in
                    // the dump as "01 02 03 ".
                    cmd.argVals[0] = "0";
                    cmd.argVals[1] = "1 2 3";
                    form.SendCommandToFile(cmd, fn);
                    Assert.Equal("Command sent to file.", App.Main.GetStatus());
                    string[] lines = File.ReadAllLines(fn);
                    int h = Array.IndexOf(lines, "// Header bytes");
                    // The dump puts the #ASCII line before the header section and the CRC section
                    // label on the second-to-last line.
                    Assert.True(Array.IndexOf(lines, "#ASCII") < h);
                    Assert.StartsWith("29 ", lines[h + 1]);      // data type first
                    Assert.Contains(lines, l => l.Contains("01 02 03 "));
                    Assert.Equal("// CRC bytes", lines[lines.Length - 2]);

                    // script commands are refused
                    Cmd script = ScriptCmd("# STOP_PG");
                    // Script commands can't be written to file, so the check returns false.
                    Assert.False(form.OkToOutputCmdToFile(ref script, false));
                }
                finally { File.Delete(fn); }
            });
        }

        [Fact]
        public void DutResponseViewSavesAndHelpDialogsOpen()
        {
            CPhyGenForm form = App.Form;
            MainForm main = App.Main;
            string fn = Temp(".txt");
            App.Ui(() =>
            {
                try
                {
                    // bit 8 marks the start of each response line
                    G.m_dsiToPG.m_DUTRespData = new int[] { 0x112, 0x34, 0x156, 0x78 };
                    // SaveData runs while the view is open and writes its text to fn; blank lines
                    // are filtered out before comparing.
                    WhenOpen<DataDisplayDlg>(d => d.SaveData(fn));
                    Call(form, "ViewDUTResponseButton_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "*12 34", "*56 78" }, File.ReadAllLines(fn).Where(l => l != ""));

                    string seen = null;
                    WhenOpen<TestPatHelpDlg>(d => seen = d.Text);
                    Message m = new Message();
                    // ProcessCmdKey is called with an empty Message, since only the key
                    // combination is checked here.
                    Call(main, "ProcessCmdKey", m, Keys.Control | Keys.T);
                    Assert.Equal("Test Pattern Naming Syntax", seen);
                    WhenOpen<KeyHelpDlg>(d => seen = d.Text);
                    Call(main, "ProcessCmdKey", m, Keys.Control | Keys.K);
                    Assert.Equal("Keyboard Functions", seen);
                    // The About box handler only records that the box opened.
                    WhenOpen<AboutBox>(d => seen = "about");
                    Field<ToolStripMenuItem>(main, "aboutAboutMenu").PerformClick();
                    Assert.Equal("about", seen);
                }
                finally
                {
                    G.m_dsiToPG.m_DUTRespData = new int[0];
                    File.Delete(fn);
                }
            });
        }

        [Fact]
        public void ExitAsksBeforeDiscardingAnEditedCommand()
        {
            CPhyGenForm form = App.Form;
            App.Ui(() =>
            {
                bool suppress = form.m_suppressDiscardCmdMsg;
                try
                {
                    // With auto-response off, the prompt opens as a real form and WhenOpen presses
                    // its buttons. Auto-response is turned back on in the finally block.
                    MsgBox.m_autoResponseEnable = false;
                    form.m_suppressDiscardCmdMsg = false;
                    // With the command marked as edited, OkayToClose asks first: No returns false
                    // and Yes returns true.
                    Call(form, "SetCmdModified", true);
                    WhenOpen<Form>(f => Button(f, "No").PerformClick());
                    Assert.False(form.OkayToClose());
                    WhenOpen<Form>(f => Button(f, "Yes").PerformClick());
                    Assert.True(form.OkayToClose());
                    // the GUI option skips the prompt
                    form.m_suppressDiscardCmdMsg = true;
                    Assert.True(form.OkayToClose());
                }
                finally
                {
                    MsgBox.m_autoResponseEnable = true;
                    form.m_suppressDiscardCmdMsg = suppress;
                    // Clears the edited mark so later tests that close or switch commands aren't
                    // prompted.
                    Call(form, "SetCmdModified", false);
                }
            });
        }
    }
}
