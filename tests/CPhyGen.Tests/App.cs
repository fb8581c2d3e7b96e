using System;
using System.IO;
using System.Runtime.InteropServices;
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

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        static IntPtr s_display;

        static void Start()
        {
            // xvfb-run starts Xvfb without -noreset, so the server resets when its last client
            // leaves; Mono's WinForms opens the display, closes it and opens it again, and that
            // second open now and then fails or crashes during the reset. A connection held for
            // the whole run keeps the server from resetting.
            for (int i = 0; i < 50 && s_display == IntPtr.Zero; i++)
            {
                s_display = XOpenDisplay(IntPtr.Zero);
                if (s_display == IntPtr.Zero)
                    Thread.Sleep(100);
            }
            // Under the test host, the App.Config folder and the startup folder are the host's, not
            // the program's: each run starts from the shipped DefaultApp.Config, as a fresh start does.
            string appConfig = Path.Combine(Directory.GetParent(Application.CommonAppDataPath).FullName, "App.Config");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultApp.Config"), appConfig, true);
            MsgBox.m_autoResponseEnable = true;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                MainForm f = new MainForm();
                f.Load += (o, e) =>
                {
                    UiDrive.Field<System.Windows.Forms.Timer>(f, "m_schedTimer").Stop();
                    s_main = f;
                    ready.Set();
                };
                Application.Run(f);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            ready.WaitOne();
            // Mono raises Load before it records the form's thread; until then Invoke would run
            // the delegate on the calling (test) thread.
            while (!s_main.InvokeRequired)
                Thread.Sleep(10);
        }

        /// <summary>Runs a on the UI thread, as a menu click or button would.</summary>
        public static void Ui(Action a) { Ui(() => { a(); return 0; }); }

        /// <summary>Runs f on the UI thread; the dialogs it opens are worked by UiDrive.WhenOpen.</summary>
        public static T Ui<T>(Func<T> f)
        {
            if (!Main.InvokeRequired)
                return f();
            return (T)Main.Invoke((Func<T>)(() =>
            {
                try { return f(); }
                finally { UiDrive.EndUiCall(); }
            }));
        }

        public static CPhyGenForm Form { get { Main.GetType(); return G.m_pgForm; } }
    }
}
