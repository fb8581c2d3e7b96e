using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPhyGen.Tests
{
    /// <summary>
    /// Starts the program once for all tests the way Program.Main does: MainForm runs on its own UI
    /// thread, and its Load joins everything else. Only the 500 ms start-up timer (config load and
    /// connect dialog) is stopped, so each test decides what to load and connect. Message boxes
    /// answer their default, as during RPC.
    /// </summary>
    static class App
    {
        static MainForm s_main;
        static readonly object s_lock = new object();

        public static MainForm Main
        {
            get
            {
                lock (s_lock)
                {
                    if (s_main == null)
                        Start();
                    return s_main;
                }
            }
        }

        static void Start()
        {
            MsgBox.m_autoResponseEnable = true;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                MainForm f = new MainForm();
                f.Load += (o, e) =>
                {
                    ((System.Windows.Forms.Timer)typeof(MainForm).GetField("m_schedTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).Stop();
                    s_main = f;
                    ready.Set();
                };
                Application.Run(f);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            ready.WaitOne();
        }

        /// <summary>Runs a on the UI thread, as a menu click or button would.</summary>
        public static void Ui(Action a) { Main.Invoke(a); }

        public static T Ui<T>(Func<T> f) { return (T)Main.Invoke(f); }

        public static CPhyGenForm Form { get { Main.GetType(); return G.m_pgForm; } }
    }
}
