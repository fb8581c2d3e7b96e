using System;
using System.Diagnostics;

namespace BelriTia
{
    /// <summary>
    /// Runs a helper program. With hidden set, no window is shown for it.
    /// </summary>
    public class MyProcess
    {
        private bool m_hidden;
        private Process m_process = null;

        public MyProcess(bool hidden)
        {
            m_hidden = hidden;
        }

        /// <summary>
        /// The arguments are passed as given, separated by spaces (callers quote paths). Returns
        /// -1 if the program can't be started.
        /// </summary>
        public int StartProcess(string fileName, string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, string.Join(" ", args));
            info.UseShellExecute = false;
            info.CreateNoWindow = m_hidden;
            if (m_hidden)
                info.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                m_process = Process.Start(info);
            }
            catch
            {
                m_process = null;
            }
            return m_process == null ? -1 : 0;
        }

        /// <summary>
        /// False if the program is still running after ms milliseconds.
        /// </summary>
        public bool WaitForExit(int ms)
        {
            if (m_process == null)
                return true;
            return m_process.WaitForExit(ms);
        }

        /// <summary>
        /// The program's exit code, once WaitForExit has returned true.
        /// </summary>
        public int ExitCode
        {
            get { return m_process == null ? 0 : m_process.ExitCode; }
        }

        public void KillProcess()
        {
            if (m_process == null)
                return;
            try
            {
                if (!m_process.HasExited)
                    m_process.Kill();
            }
            catch
            {
            }
            m_process.Dispose();
            m_process = null;
        }
    }
}
