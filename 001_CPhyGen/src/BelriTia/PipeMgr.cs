using System;
using System.IO.Pipes;

namespace BelriTia
{
    /// <summary>
    /// The pipe to a helper process.
    /// </summary>
    public class PipeMgr
    {
        private PipeStream m_pipe = null;

        public void Disconnect()
        {
            if (m_pipe == null)
                return;
            try
            {
                m_pipe.Close();
            }
            catch
            {
            }
            m_pipe = null;
        }
    }
}
