using System;
using System.Collections;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace CPhyGenCtlRPC
{
    /// <summary>
    /// Listens on a TCP port for remoting clients and publishes RPCServerInterface as the
    /// well-known service "CPhyGenCtlServer". Each call the interface receives is passed to the
    /// static Callback, which hands it to the callback of the current server.
    /// </summary>
    public class RPCServer : IDisposable
    {
        private static volatile RPCCallback m_callback;
        // Serializes the commands; a separate lock guards the registration.
        private static readonly object m_cmdLock = new object();
        private static readonly object m_regLock = new object();
        private static int m_lastClientID;
        // The service is registered once per process; a later server only re-opens the channel.
        private static bool m_serviceRegistered;

        private TcpChannel m_tcpChannel;
        private bool m_ready;

        public bool Ready
        {
            get { return m_ready; }
        }

        public RPCServer(int port, RPCCallback callback)
        {
            try
            {
                Hashtable channelProperties = new Hashtable();
                channelProperties.Add("name", "CPhyGenCtlServerChan");
                channelProperties.Add("port", port);
                m_tcpChannel = new TcpChannel(channelProperties,
                    new BinaryClientFormatterSinkProvider(), new BinaryServerFormatterSinkProvider());
                ChannelServices.RegisterChannel(m_tcpChannel, false);
                lock (m_regLock)
                {
                    if (!m_serviceRegistered)
                    {
                        RemotingConfiguration.RegisterWellKnownServiceType(typeof(RPCServerInterface),
                            "CPhyGenCtlServer", WellKnownObjectMode.Singleton);
                        m_serviceRegistered = true;
                    }
                    m_callback = callback;
                }
                m_ready = true;
            }
            catch
            {
                // the port is in use (or invalid): leave nothing registered
                CloseChannel();
                m_ready = false;
            }
        }

        public void Dispose()
        {
            // Not under the command lock: a running command may be waiting for this thread.
            if (m_ready)
                m_callback = null;
            CloseChannel();
            m_ready = false;
        }

        private void CloseChannel()
        {
            if (m_tcpChannel == null)
                return;
            try
            {
                m_tcpChannel.StopListening(null);
                if (ChannelServices.GetChannel(m_tcpChannel.ChannelName) == m_tcpChannel)
                    ChannelServices.UnregisterChannel(m_tcpChannel);
            }
            catch
            {
            }
            m_tcpChannel = null;
        }

        /// <summary>
        /// Entry point of every remote call. ATTACH returns a new client id and DETACH ends the
        /// client's session; any other command goes to the registered callback, one at a time.
        /// </summary>
        public static int Callback(int clientID, int cmd, byte[] args, ref byte[] resp)
        {
            RPCCallback callback = m_callback;
            if (callback == null)
                return RPCBaseErrs.NO_CALLBACK;
            if (cmd == RPCBaseCmds.ATTACH)
                return Interlocked.Increment(ref m_lastClientID);
            if (cmd == RPCBaseCmds.DETACH)
                return 0;
            lock (m_cmdLock)
            {
                return callback(cmd, args, ref resp);
            }
        }
    }
}
