using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CPhyGen
{
    /// <summary>
    /// A settings or .cfg file as a stream of BinaryFormatter objects. The same sequence of Xfer
    /// calls writes the file (m_write) or reads it back into the same variables. After the first
    /// failure m_error is set and further Xfer calls do nothing, so the variables not yet read keep
    /// their values. A null is stored as DBNull, because BinaryFormatter can't write null.
    /// </summary>
    public class SerialCfg
    {
        public bool m_write;
        public bool m_error = false;
        public BinaryFormatter m_fmt = new BinaryFormatter();
        private FileStream m_stream = null;

        public SerialCfg(string fn, bool write)
        {
            m_write = write;
            try
            {
                m_stream = new FileStream(fn, write ? FileMode.Create : FileMode.Open, write ? FileAccess.Write : FileAccess.Read);
            }
            catch
            {
                m_error = true;
            }
        }

        public void Xfer<T>(ref T val)
        {
            if (m_error)
                return;
            try
            {
                if (m_write)
                {
                    m_fmt.Serialize(m_stream, val == null ? DBNull.Value : (object)val);
                }
                else
                {
                    object obj = m_fmt.Deserialize(m_stream);
                    val = obj is DBNull ? default(T) : (T)obj;
                }
            }
            catch
            {
                m_error = true;
            }
        }

        public void Close()
        {
            if (m_stream == null)
                return;
            try
            {
                m_stream.Close();
            }
            catch
            {
                m_error = true;
            }
            m_stream = null;
        }
    }
}
