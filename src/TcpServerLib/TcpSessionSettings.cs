using System.Net.Sockets;
using TcpServerLib.Pooled;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib
{
    /// <summary>
    /// The TCP session settings being used on the current
    /// SessionThread
    /// </summary>
    public class TcpSessionSettings
    {
        /// <summary>
        /// The sesison id, a unique identifier for each session being handled.
        /// </summary>
        private string sessionID = "";

        /// <summary>
        /// The pooled TCP item the session is using to process TCP
        /// connections.
        /// </summary>
        public PooledTcpItem tcpItem;

        /// <summary>
        /// The session id, a unique identifier for each session being handled.
        /// </summary>
        public string SessionID
        {
            get { return sessionID; }
            set { sessionID = value; }
        }

        private Socket clientSocket = null;
        /// <summary>
        /// The client Socket being used by the current session.
        /// </summary>
        public System.Net.Sockets.Socket ClientSocket
        {
            get { return clientSocket; }
            set { clientSocket = value; }
        }

        private EvbeDex.ZallaLio.MailStore.Log msgIDLog = null;

        /// <summary>
        /// The message log filled with messages for the current session.
        /// </summary>
        public EvbeDex.ZallaLio.MailStore.Log MessageIDLog
        {
            get { return msgIDLog; }
            set { msgIDLog = value; }
        }

        private EvbeDex.ZallaLio.MailStore.Log log = null;

        /// <summary>
        /// The log being used to log TCP traffic.
        /// </summary>
        public EvbeDex.ZallaLio.MailStore.Log Log
        {
            get { return log; }
            set { log = value; }
        }
    }
}
