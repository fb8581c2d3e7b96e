using System;

using System.Net;
using System.Net.Sockets;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using System.Collections;

namespace CPhyGenCtlRPC {
    public class RPCClient {
        public string m_hostName;
        private int m_clientID;
        private TcpChannel m_tcpChannel;
        private RPCServerInterface m_server;
        private float m_version = (float)1.0;

        // constructor
        public RPCClient() {
        }

        /*
         * GetVersion
         *   Returns the software version number of this RPC client code.
         * */
        public float GetVersion() {
            return m_version;
        }
        
        /*
         * Connect
         *   Opens a connection with an instance of CPhyGenCtl that is
         *   currently running in a process on the specified host. If the
         *   client is already connected, then the current connection is closed
         *   prior to opening a new connection.
         *   
         *   hostname - hostname of the machine running the CPhyGenCtl server instance.
         *              An empty name or "localhost" is replaced by the local host name.
         *   port     - the TCP port number the server listens on.
         *
         *   Return Value
         *   Returns 0 for a successful connection, or a negative value for failure, such
         *   as the inability to find or connect to a running instance of CPhyGenCtl.
         * */
        public int Connect(string hostName, int port) {
            int retVal = 0;

            // close any existing connection
            if (m_hostName != null) {
                Disconnect(true);
            }

            // build tcp uri for the server
            // "tcp://<host>:<port>/CPhyGenCtlServer"
            if (hostName.Trim() == "" || hostName == "localhost") {
                hostName = Dns.GetHostName();
            }
            try {
                // specify the channel name
                Hashtable channelProperties = new Hashtable();
                channelProperties.Add("name", "CPhyGenCtlTCPChan");

                // register remoting channel with ChannelServices
                m_tcpChannel = new TcpChannel(channelProperties, 
                    new BinaryClientFormatterSinkProvider(), new BinaryServerFormatterSinkProvider());
                // RegisterChannel throws if a channel named CPhyGenCtlTCPChan is still registered,
                // so each earlier channel must be unregistered first; the throw lands in the catch
                // below and yields -1.
                ChannelServices.RegisterChannel(m_tcpChannel, false);

                // connect to remote object
                string uri = "tcp://" + hostName + ":" + port.ToString() + "/CPhyGenCtlServer";
                m_server = (RPCServerInterface)Activator.GetObject(typeof(RPCServerInterface), uri);

                // connect with the server
                retVal = m_server.RPCCmd(m_clientID, 100001);
                if (retVal < 0) {
                    Disconnect(false);
                    return retVal;
                }
                m_clientID = retVal;
                m_hostName = hostName;
                retVal = 0;
            } catch {
                // detach is false because m_server may be null or the server unreachable.
                Disconnect(false);
                retVal = -1;
            }
            return retVal;
        }

        /*
         * Disconnect
         *   Detach from the CPhyGenCtl server. The default form sends the
         *   detach command and closes the connection. The Disconnect(bool)
         *   form closes the connection without sending the detach command
         *   when detach is false.
         * */
        public void Disconnect() {
            Disconnect(true);
        }

        public void Disconnect(bool detach) {
            try {
                // tell server that client is leaving
                if (detach) {
                    try {
                        m_server.RPCCmd(m_clientID, 100002);
                    } catch {
                        // server may be unreachable; still release the channel below
                    }
                }
                if (m_tcpChannel != null) {
                    // stop listening and unregister the channel
                    m_tcpChannel.StopListening(null);
                    ChannelServices.UnregisterChannel(m_tcpChannel);
                }
            } catch {
                // ignore errors during disconnect
            }
            // Cleared outside the try so the state resets even if unregistering throws; m_clientID
            // is kept.
            m_tcpChannel = null;
            m_hostName = null;
            m_server = null;
        }

        // the following are all variations of RPCCommand

        public int RPCCommand(int cmd) {
            return RPCCommand(cmd, null);
        }

        public int RPCCommand(int cmd, byte[] args) {
            byte[] resp = null;
            return RPCCommand(cmd, args, ref resp);
        }

        public int RPCCommand(int cmd, byte[] args, ref byte[] resp) {
            int retVal = 0;
            if (m_server == null) {
                return -10004;
            }

            // pass the command to the server
            try {
                retVal = m_server.RPCCmd(m_clientID, cmd, args, ref resp);
            } catch {
                // After a transport failure the client drops its channel, so later calls return
                // -10004 until Connect succeeds again.
                Disconnect(false);
                return -100000;
            }
            return retVal;
        }
    }
}
