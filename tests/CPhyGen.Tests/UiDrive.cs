using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CustomControls;

namespace CPhyGen.Tests
{
    /// <summary>Reflection and dialog helpers shared by the tests (used with `using static`).</summary>
    static class UiDrive
    {
        const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static readonly List<Timer> s_waiting = new List<Timer>();
        static Exception s_error;

        public static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, ALL).GetValue(o); }

        public static void Set(object o, string name, object v) { o.GetType().GetField(name, ALL).SetValue(o, v); }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethods(ALL).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
        }

        public static void Click(object o, string button) { Field<Button>(o, button).PerformClick(); }

        /// <summary>
        /// Works the next modal dialog of type T that this UI call opens, as a user would; a
        /// dialog that act leaves open is cancelled. Polled by a WinForms timer, so the dialog's
        /// message loop keeps running; App.Ui rethrows an error of act once the call returns.
        /// </summary>
        public static void WhenOpen<T>(Action<T> act) where T : Form
        {
            List<T> before = Application.OpenForms.OfType<T>().ToList();
            Timer t = new Timer { Interval = 20, Tag = typeof(T).Name };
            t.Tick += (o, e) =>
            {
                T dlg = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && !before.Contains(f));
                if (dlg == null) return;
                s_waiting.Remove(t);
                t.Dispose();
                try { act(dlg); }
                catch (Exception x) { s_error = s_error ?? x; }
                finally { if (dlg.Visible && dlg.DialogResult == DialogResult.None) dlg.DialogResult = DialogResult.Cancel; }
            };
            s_waiting.Add(t);
            t.Start();
        }

        /// <summary>Ends a UI call: rethrows an error of a dialog's act, and fails for a dialog that never opened.</summary>
        internal static void EndUiCall()
        {
            Exception e = s_error;
            string missed = string.Join(", ", s_waiting.Select(t => t.Tag));
            s_waiting.ForEach(t => t.Dispose());
            s_waiting.Clear();
            s_error = null;
            if (e != null)
                ExceptionDispatchInfo.Capture(e).Throw();
            if (missed != "")
                throw new Exception("Dialog never opened: " + missed);
        }

        public static void Enter(string text)
        {
            WhenOpen<TextFieldEntry>(d => { Field<TextBox>(d, "ValueTextBox").Text = text; Click(d, "OKButton"); });
        }

        /// <summary>Adds a saved command to the current list and selects it, as Save does.</summary>
        public static Cmd AddCmd(string name, string defName)
        {
            CPhyGenForm f = App.Form;
            return App.Ui(() =>
            {
                Cmd c = new Cmd();
                c.name = name;
                c.cmdDef = CmdDefs.FindCmdDef(defName, Field<int>(f, "m_standard"));
                Call(f, "SetCmdNameSelectedIndex", -1);
                Field<List<Cmd>>(f, "m_curCmdList").Add(c);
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
                Field<List<Cmd>>(f, "m_curCmdList").RemoveAll(c => names.Contains(c.name));
                Call(f, "UpdateCmdButtonLabels");
                Call(f, "UpdateCmdNameCombo");
            });
        }
    }
}
