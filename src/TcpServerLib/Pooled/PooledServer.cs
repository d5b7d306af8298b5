/*
 * Runs a TCP accept server over a set of endpoints, hands each accepted socket to a session built
 * by a subclass factory, and tracks live connections in a shared dictionary keyed by session ID.
 * Start launches a listener thread that binds every registered endpoint, then sweeps the
 * dictionary every five seconds to kill and drop sessions that stopped or timed out. An accepted
 * socket must pass AcceptSocket and a capacity check, may negotiate SSL from per-endpoint
 * settings, and then PooledTcpItem reads it asynchronously, buffering data until the session is
 * ready for it. PooledPOPServer supplies POP sessions, a blacklist check and running totals of
 * session statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.Config;
using ZallaLio.Config.Logging;
using EvbeDex.Common;

namespace TcpServerLib.Pooled
{
    /// <summary>
    /// Subclasses must override TcpSessionClassFactory: the base returns null, StartNewSession then
    /// throws while wiring events to that null session, and its catch returns null, so the
    /// connection is never tracked.
    /// </summary>
    public abstract class PooledTcpServer
    {
        private Thread listenerThread;
        /// <summary>
        /// Maximum number of tracked sessions, copied from settings; zero turns off the cap checked
        /// in AcceptConnection.
        /// </summary>
        private int processingThreads;
        protected List<string> sessionList = new List<string>();
        /// <summary>
        /// Live connections keyed by session ID, the client socket's hash code as text; writers
        /// guard it with sessionsHashLockObj, as do the sweep loop, close callbacks and the POP
        /// subclass.
        /// </summary>
        protected Dictionary<string, PooledTcpItem> sessionsHash = new Dictionary<string, PooledTcpItem>();
        protected Dictionary<string, SSLSetting> sslSettingsHash = new Dictionary<string, SSLSetting>();
        protected object sessionsHashLockObj = new object();
        /// <summary>
        /// Set true by Listener once endpoints are bound; Stop clears it to end the sweep loop, and
        /// AddEndPoint binds immediately only while it is true.
        /// </summary>
        private bool isRunning = false;
        private string name = "";
        public bool isSSL = false;
        private Log log;
        public Log Log { get { return log; } set { log = value; } }
        private Log msgIDLog;
        public Log MessageIDLog { get { return msgIDLog; } set { msgIDLog = value; } }
        
        /// <summary>
        /// Bound listening sockets. Closing one in Stop completes its pending accept, EndAccept
        /// throws, the reposted BeginAccept on the closed socket throws too, and the outer catch
        /// ends that accept chain.
        /// </summary>
        private List<Socket> tcpListenerList = new List<Socket>();
        private object tcpListenerListLockObj = new object();
        /// <summary>
        /// Endpoints to bind; Listener binds all of them at start and AddEndPoint appends more,
        /// locking the list object itself.
        /// </summary>
        private List<IPEndPoint> ipEndPointList = new List<IPEndPoint>();
        private object ipEndPointListLockObj = new object();

        /// <summary>
        /// Optional subscriber callbacks, each null-checked by the private On* relays before it is
        /// invoked.
        /// </summary>
        public ErrorHandler errorEvent;
        public ClientCommandHandler clientCommandReceivedEvent;
        public ServerResponseHandler serverRespondedEvent;
        public ClientConnectionHandler clientConnectedEvent;
        public ClientConnectionClosedHandler clientConnectionClosedEvent;

        /// <summary>
        /// Login records keyed by session ID, added on a session's login event and removed when its
        /// connection closes; guarded by loggedInUsersLockObj.
        /// </summary>
        private Dictionary<string, LoggedInUserInfo> loggedInUsersDict = new Dictionary<string, LoggedInUserInfo>();
        private object loggedInUsersLockObj = new object();

        private long connectionsSinceStart = 0;
        private long blackListedConnectionCount = 0;
        private long blockedConnectionCount = 0;
        /// <summary>
        /// Counts tracked sessions in sessionsHash, not threads.
        /// </summary>
        public int ThreadCount { get { return sessionsHash.Count; } }
        public long ConnectionsSinceStart { get { return connectionsSinceStart; } }
        public bool IsRunning { get { return isRunning; } }
        public long BlackListedConnectionCount { get { return blackListedConnectionCount; } }
        public long BlockedConnectionCount { get { return blockedConnectionCount; } }

        private Mailman _mailman = null;
        /// <summary>
        /// Fetches the shared Mailman on first use; StartListening reads the listener queue length
        /// and ReportNewConnectionAccepted the enterprise flag through it.
        /// </summary>
        public Mailman Mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Copies only the cap and name from settings; settings.ipEndPointList is not read here, so
        /// endpoints must be registered with AddEndPoint. Log starts null until a subclass or
        /// caller sets it.
        /// </summary>
        public PooledTcpServer(PooledTcpServerSettings settings)
        {
            processingThreads = settings.processingThreads;
            name = settings.name;
            this.log = null;
        }

        /// <summary>
        /// Starts the listener thread unless one is alive, so repeated calls do not add a second
        /// sweep loop. Returns before endpoints are bound; IsRunning turns true only after the
        /// thread binds them.
        /// </summary>
        public void Start()
        {
            if (this.listenerThread == null || !this.listenerThread.IsAlive)
            {
                listenerThread = new Thread(new ThreadStart(Listener));
                listenerThread.Priority = ThreadPriority.Normal;
                listenerThread.Name = "TcpServer.Listener_" + name;
                listenerThread.Start();
            }
        }

        /// <summary>
        /// Closes listening sockets and clears isRunning; the sweep thread ends after its current
        /// five-second sleep. Sessions already accepted keep running; KillSessions ends them.
        /// </summary>
        public void Stop()
        {
            lock (tcpListenerListLockObj)
            {
                foreach (Socket item in tcpListenerList)
                {
                    item.Close();
                }
                tcpListenerList.Clear();
            }
            isRunning = false; //In case the listening thread is still running
        }

        /// <summary>
        /// Ignores an endpoint whose address and port match one already registered. While running
        /// it also binds right away; otherwise Listener binds it at start. The endpoint is
        /// registered even when binding fails.
        /// </summary>
        public void AddEndPoint(System.Net.IPEndPoint newIpEndPoint)
        {
            foreach (IPEndPoint endPoint in ipEndPointList)
            {
                if (CompareEndPoints(endPoint, newIpEndPoint))
                    return;
            }

            if (isRunning)
            {
                Socket aSocket = StartListening(newIpEndPoint);
                lock (tcpListenerListLockObj)
                {
                    if (aSocket != null)
                        tcpListenerList.Add(aSocket);
                }
            }

            lock (ipEndPointList)
            {
                ipEndPointList.Add(newIpEndPoint);
            }

        }

        /// <summary>
        /// Records the SSL setting before the duplicate check, so calling again for an existing
        /// endpoint replaces its setting without binding again.
        /// </summary>
        public void AddEndPoint(System.Net.IPEndPoint newIpEndPoint, SSLSetting sslSetting)
        {
            lock (sslSettingsHash)
            {
                // Keyed by endpoint text so AcceptConnection can match it against the accepted
                // socket's LocalEndPoint text.
                sslSettingsHash[newIpEndPoint.ToString()] = sslSetting;
            }

            foreach (IPEndPoint endPoint in ipEndPointList)
            {
                if (CompareEndPoints(endPoint, newIpEndPoint))
                    return;
            }

            if (isRunning)
            {
                Socket aSocket = StartListening(newIpEndPoint);
                lock (tcpListenerListLockObj)
                {
                    if (aSocket != null)
                        tcpListenerList.Add(aSocket);
                }
            }

            lock (ipEndPointList)
            {
                ipEndPointList.Add(newIpEndPoint);
            }
        }

        /// <summary>
        /// Kills every tracked item, which stops its reading and ends its session processing, then
        /// empties the dictionary; Clear runs even if a Kill throws, so items after a throwing one
        /// are dropped from tracking without being killed.
        /// </summary>
        public void KillSessions()
        {
            ArrayList _theList;

            lock (sessionsHashLockObj)
            {
                try
                {
                    // Iterating a copy of the keys keeps the loop valid if entries are removed
                    // while it runs; the lock is reentrant, so a removal on this same thread would
                    // not block.
                    _theList = new ArrayList(sessionsHash.Keys);
                    foreach (string guid in _theList)
                    {
                        sessionsHash[guid].Kill();
                    }
                }
                catch { }
                sessionsHash.Clear();
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID. Reads without the lock and leaves the
        /// entry in place; because Kill clears isRunning, the next sweep removes it.
        /// </summary>
        public void KillSession(string sessionId)
        {
            sessionsHash[sessionId].Kill();
        }

        private bool CompareEndPoints(IPEndPoint endPoint1, IPEndPoint endPoint2)
        {
            return (endPoint1.Address.Equals(endPoint2.Address) && endPoint1.Port == endPoint2.Port);
        }

        /// <summary>
        /// Drops the line when no Log is set, which is the base class default.
        /// </summary>
        protected void LogLine(string line, LogLevels logLevel)
        {
            if (log != null)
                log.Add(line, logLevel);
        }

        /// <summary>
        /// Binds an IPv4 stream socket and posts the first BeginAccept; AcceptConnection posts each
        /// later one. Any failure, such as the port being in use or an IPv6 endpoint, is logged and
        /// yields null, so callers skip that endpoint.
        /// </summary>
        private Socket StartListening(IPEndPoint ipEndPoint)
        {
            try
            {
                Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                clientSocket.Bind(ipEndPoint);
                // Backlog comes from Mailman settings, so Mailman.Get must succeed before any
                // endpoint can be bound.
                clientSocket.Listen(Mailman.settings.ServerSettings.listenerQueueLength);
                clientSocket.BeginAccept(new AsyncCallback(AcceptConnection), clientSocket);
                return clientSocket;
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString(), LogLevels.Exception);
                return null;
            }
        }

        /// <summary>
        /// Subclasses return their own session type; a null result means the connection is never
        /// tracked.
        /// </summary>
        protected virtual TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
        {
            return null;
        }

        // returning false rejects the connection
        protected virtual bool AcceptSocket(System.Net.Sockets.Socket socket)
        {
            return true;
        }

        // this method is called when a connection is rejected because of too many threads.
        protected virtual bool RejectSocket(System.Net.Sockets.Socket clientSocket)
        {
            // AcceptConnection ignores this result and closes the socket afterward in every case.
            return true;
        }

        /// <summary>
        /// Builds the session settings, lets the subclass factory create the session, wires its
        /// events to this server's relays and counts the connection. Returns null for a null socket
        /// or on any exception, including one caused by a null from the factory.
        /// </summary>
        private TcpSession StartNewSession(Socket clientSocket, PooledTcpItem tcpItem)
        {
            try
            {
                if (clientSocket == null)
                {
                    LogLine(String.Format("{0} exception: Client socket is null.", name), ZallaLio.Config.Logging.LogLevels.Exception);
                    return null;
                }

                TcpSessionSettings sessionSettings = new TcpSessionSettings();
                sessionSettings.ClientSocket = clientSocket;
                sessionSettings.Log = log;
                sessionSettings.MessageIDLog = msgIDLog;
                // This ID becomes the key in sessionsHash and loggedInUsersDict, so every lookup
                // and removal for the connection uses it.
                sessionSettings.SessionID = clientSocket.GetHashCode().ToString();
                sessionSettings.tcpItem = tcpItem;
                TcpSession session = TcpSessionClassFactory(sessionSettings);

                session.clientConnectionClosedEvent += new ClientConnectionClosedHandler(OnClientConnectionClosed);
                session.errorEvent += new ErrorHandler(OnSysError);
                session.serverResponseEvent += new ServerResponseHandler(OnServerResponse);
                session.clientCommandEvent += new ClientCommandHandler(OnClientCommand);

                session.clientConnectionOpenedEvent += new ClientConnectionOpenedHandler(tcpSession_clientConnectionOpenedEvent);
                session.clientConnectionLoginEvent += new ClientConnectionLoginHandler(tcpSession_clientConnectionLoginEvent);

                // Counted only after the events are wired, so a connection whose setup throws is
                // not counted.
                ReportNewConnectionAccepted();

                return session;
            }
            catch
            {
                return null; //can fail if client disconnects immediately
            }
        }

        /// <summary>
        /// Completion callback for one listening socket's BeginAccept. Order: end the accept, post
        /// the next one, filter, cap check, optional SSL handshake, session creation, tracking,
        /// then start processing and reading.
        /// </summary>
        private void AcceptConnection(IAsyncResult res)
        {
            Socket clientSocket = null, serverSocket = null;
            try
            {
                serverSocket = (Socket)res.AsyncState;
                try
                {
                    clientSocket = serverSocket.EndAccept(res);
                }
                catch
                {
                    return;
                }
                finally
                {
                    // The finally posts the next accept even when EndAccept fails, keeping the
                    // listener accepting; on a closed listener this post throws and the outer
                    // catch ends the chain.
                    serverSocket.BeginAccept(new AsyncCallback(AcceptConnection), serverSocket);
                }

                // The subclass filter runs before the capacity check; a socket it rejects is
                // closed below without reaching RejectSocket.
                if (AcceptSocket(clientSocket))
                {
                    // do the maxthreads check first
                    if ((processingThreads != 0) && (sessionsHash.Count >= processingThreads))
                    {
                        //abort
                        RejectSocket(clientSocket);
                        // RejectSocket runs before Close so a subclass can still write to the
                        // client. E.g. with the default cap of 20 and 20 tracked sessions, the
                        // 21st connection is closed here.
                        clientSocket.Close();
                        return;
                    }

                    PooledTcpItem newItem = new PooledTcpItem();
                    // CloseConnection removes the item's key from sessionsHash when the item sees
                    // the client disconnect.
                    newItem.closedDelegate = CloseConnection;
                    newItem.socket = clientSocket;
                    newItem.log = log;

                    SSLSetting aSSLSetting = null;
                    // Only endpoints registered with an SSL setting get one. Type "SSL" negotiates
                    // immediately; any other type is only stored on the session, which can later
                    // ask for conversion through convertToSSL.
                    if (sslSettingsHash.ContainsKey(clientSocket.LocalEndPoint.ToString()))
                    {
                        aSSLSetting = sslSettingsHash[clientSocket.LocalEndPoint.ToString()];
                        try
                        {
                            // The handshake blocks this callback, but the next accept was already
                            // posted, so accepting continues. newItem.session is still null here,
                            // which ConvertToSSL touches only for type "TLS".
                            if (aSSLSetting.Type == "SSL")
                                newItem.ConvertToSSL(aSSLSetting);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                if (log != null)
                                {
                                    string connectedIP = "";
                                    connectedIP = clientSocket.RemoteEndPoint.ToString();

                                    int index = connectedIP.IndexOf(":");
                                    if (index > -1) connectedIP = connectedIP.Substring(0, index);
                                    log.Add(String.Format("[{0}][{1}] Exception negotiating SSL certificate: {2}", connectedIP, clientSocket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                                }
                                // A failed handshake closes the socket before any session exists,
                                // so nothing is tracked.
                                clientSocket.Close();
                                return;
                            }
                            catch { return; }
                        }
                    }

                    // start a new session
                    newItem.session = StartNewSession(clientSocket, newItem);

                    // Session setup failed, so the item is neither tracked nor reading.
                    if (newItem.session == null) return;

                    newItem.session.sslSetting = aSSLSetting;
                    // Lets the session ask its item to negotiate SSL later, using the handler on
                    // PooledTcpItem.
                    newItem.session.convertToSSL += newItem.ConvertToSSL;

                    // Tracked before processing and reading start, so the sweep and
                    // CloseConnection can find the item as soon as data flows.
                    lock (sessionsHashLockObj)
                    {
                        // add the session obj to the hash for tracking
                        sessionsHash[newItem.session.sessionID] = newItem;
                    }
                    // key is what CloseConnection removes; it is set before the first read is
                    // posted, so any close from the read path uses the right key.
                    newItem.key = newItem.session.sessionID;

                    newItem.session.StartAsyncProcessing();
                    //begin the receiving process
                    newItem.BeginReceive();
                }
                else
                {
                    clientSocket.Close();
                }
            }
            catch (System.ObjectDisposedException) { }
            catch { }
        }

        /// <summary>
        /// Thread body: binds the registered endpoints, sets isRunning, then every five seconds
        /// snapshots sessionsHash, kills items whose session is missing, stopped or timed out, and
        /// removes them. Ends when Stop clears isRunning or an exception escapes the loop.
        /// </summary>
        private void Listener()
        {
            try
            {
                LogLine(String.Format("{0} Started at {1}", name, DateTime.Now), ZallaLio.Config.Logging.LogLevels.Detailed);

                // Holding the lock while binding keeps Stop from closing and clearing the list
                // partway through setup.
                lock (tcpListenerListLockObj)
                {
                    foreach (IPEndPoint ipEndPoint in ipEndPointList)
                    {
                        try
                        {
                            Socket aSocket = StartListening(ipEndPoint);
                            if (aSocket != null)
                                tcpListenerList.Add(aSocket);
                        }
                        catch (Exception ex)
                        {
                            LogLine(ex.ToString(), LogLevels.Exception);
                        }
                    }
                }

                // IsRunning turns true here, after the initial binds.
                isRunning = true;
                List<string> closedSessions = new List<string>();
                while (isRunning)
                {
                    try
                    {
                        // Copying under the lock lets timeout checks and Kill run without holding
                        // sessionsHashLockObj, so accepts and closes are not blocked during the
                        // sweep.
                        Dictionary<string, PooledTcpItem> sessionHashCopy = new Dictionary<string, PooledTcpItem>();

                        lock (sessionsHashLockObj)
                        {
                            foreach (string key in sessionsHash.Keys)
                            {
                                sessionHashCopy[key] = sessionsHash[key];
                            }
                        }

                        foreach (string key in sessionHashCopy.Keys)
                        {
                            PooledTcpItem item = (PooledTcpItem)sessionHashCopy[key];
                            try
                            {
                                // CheckAndPerformTimeOut is called only for a running item that
                                // has a session; a true result marks it timed out.
                                if (item.session == null || !item.isRunning || item.session.CheckAndPerformTimeOut())
                                {
                                    // Removal waits for the locked pass below so the copy is not
                                    // changed mid-loop.
                                    closedSessions.Add(key);
                                    item.Kill();
                                }
                            }
                            catch
                            {
                                // we'll just kill the socket to make sure it times out whatever may be happening
                                item.Kill();
                                // A throwing check is treated like a timeout: the item is killed
                                // and removed.
                                closedSessions.Add(key);
                            }
                        }

                        lock (sessionsHashLockObj)
                        {
                            foreach (string id in closedSessions)
                                sessionsHash.Remove(id);
                        }
                        // The list is reused across sweeps, so it must be emptied each time.
                        closedSessions.Clear();
                    }
                    catch { } // paranoid

                    // Sweep period; it also bounds how long this thread takes to notice Stop.
                    Thread.Sleep(5000);
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString(), LogLevels.Exception);
            }
            finally
            {
                // Cleared on every exit, including an exception, so IsRunning reflects whether the
                // thread is alive.
                isRunning = false;
                LogLine(String.Format("{0} Stopped at {1}", name, DateTime.Now), ZallaLio.Config.Logging.LogLevels.Detailed);
            }
        }

        /// <summary>
        /// Called by an item when its client disconnects; it only removes tracking and raises no
        /// event. Removing a missing key does nothing.
        /// </summary>
        public void CloseConnection(string key)
        {
            lock (sessionsHashLockObj)
            {
                sessionsHash.Remove(key);
            }
        }

        /// <summary>
        /// Handles a session's own close event: removes the entry and raises
        /// clientConnectionClosedEvent, or raises errorEvent if the entry is already gone, e.g.
        /// after CloseConnection or the sweep removed it. Both events fire while
        /// sessionsHashLockObj is held, so handlers must not wait on threads that need that lock.
        /// </summary>
        private void RemoveSession(string sessionID)
        {
            lock (sessionsHashLockObj)
            {
                if (sessionsHash.ContainsKey(sessionID))
                {
                    // remove any entries in our hashtables
                    sessionsHash.Remove(sessionID);

                    if (clientConnectionClosedEvent != null)
                    {
                        clientConnectionClosedEvent(sessionID);
                    }
                }
                else
                {
                    OnSysError(new Exception("Error trying to remove session '" + sessionID + "'. It doesn't exist."));
                }
            }
        }

        private void OnSysError(Exception ex)
        {
            if (errorEvent != null)
            {
                errorEvent(ex);
            }
        }

        private void OnClientCommand(string sessionID, string command)
        {
            if (clientCommandReceivedEvent != null)
            {
                clientCommandReceivedEvent(sessionID, command);
            }
        }

        private void OnServerResponse(string sessionID, string response)
        {
            if (serverRespondedEvent != null)
            {
                serverRespondedEvent(sessionID, response);
            }
        }

        /// <summary>
        /// The login record is removed even when the session entry was already gone.
        /// </summary>
        private void OnClientConnectionClosed(string sessionID)
        {
            RemoveSession(sessionID);
            ReportSessionEnd(sessionID);
        }

        private void ReportNewSession(String guid)
        {
            try
            {
                lock (loggedInUsersLockObj)
                {
                }
            }
            catch { }
        }

        private void ReportSessionEnd(String guid)
        {
            try
            {
                lock (loggedInUsersLockObj)
                {
                    loggedInUsersDict.Remove(guid);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while logins change.
        /// </summary>
        public List<LoggedInUserInfo> GetLoggedInUsers()
        {
            List<LoggedInUserInfo> loggedInUsersSnapshot = new List<LoggedInUserInfo>();

            lock (loggedInUsersLockObj)
            {
                loggedInUsersSnapshot = new List<LoggedInUserInfo>(loggedInUsersDict.Values);
            }

            return loggedInUsersSnapshot;
        }

        /// <summary>
        /// Keyed by guid; a repeated login on the same session overwrites its record.
        /// </summary>
        private void ReportUserLogin(String guid, String email, string ipAddress, string sessionId)
        {
            try
            {
                lock (loggedInUsersLockObj)
                {
                    loggedInUsersDict[guid] = new LoggedInUserInfo(email, ipAddress, sessionId);
                }
            }
            catch { }
        }

        private void tcpSession_clientConnectionLoginEvent(string sessionID, string emailAddress, string ipAddress)
        {
            // The session ID serves as both key and stored ID, which lets ReportSessionEnd remove
            // the record by session ID.
            ReportUserLogin(sessionID, emailAddress, ipAddress, sessionID);
        }

        private void tcpSession_clientConnectionOpenedEvent(string sessionID)
        {
            ReportNewSession(sessionID);
        }

        /// <summary>
        /// Interlocked because accept callbacks can run concurrently; the performance counter is
        /// updated only when Mailman reports enterprise.
        /// </summary>
        private void ReportNewConnectionAccepted()
        {
            Interlocked.Increment(ref connectionsSinceStart);
            if (Mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("New Incoming TCP Connections");
        }

        protected void ReportBlackListedConnection()
        {
            Interlocked.Increment(ref blackListedConnectionCount);
            if (Mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("Connections From BlackListed IP addresses");
        }

        /// <summary>
        /// Only counts; PooledPOPServer calls it together with ReportBlackListedConnection.
        /// </summary>
        protected void ReportBlockedConnection()
        {
            Interlocked.Increment(ref blockedConnectionCount);
        }
    }

    /// <summary>
    /// Per-connection state: client socket, optional SSL stream, receive buffer and accumulated
    /// data. Its read loop keeps one read pending at a time, appends each chunk and passes complete
    /// data to the session; Kill stops the loop and ends session processing.
    /// </summary>
    public class PooledTcpItem
    {
        public DateTime startDate = DateTime.UtcNow;
        public bool Killed = false;
        public Log log;
        public TcpSession session = null;
        public Socket socket = null;
        public NetworkStream nStream = null;
        public SslStream sslStream = null;
        /// <summary>
        /// Text of the remote endpoint before the first colon; throws once the socket is disposed,
        /// which the logging paths catch.
        /// </summary>
        public string connectedIP
        {
            get
            {
                string connectedIP = "";
                connectedIP = socket.RemoteEndPoint.ToString();
                int index = connectedIP.IndexOf(":");
                if (index > -1) connectedIP = connectedIP.Substring(0, index);
                return connectedIP;
            }
        }
        public bool isSSL = false;
        public bool isRunning = true;
        public string key = "";
        public CloseConnectionDelegate closedDelegate;

        /// <summary>
        /// A single read returns at most 1500 bytes; longer messages arrive over several reads and
        /// are joined in memStream.
        /// </summary>
        public byte[] buffer = new byte[1500];
        /// <summary>
        /// Holds the last two buffered bytes for the CRLF test in ProcessData.
        /// </summary>
        public byte[] compareBuffer = new byte[2];
        public MemoryStream memStream = new MemoryStream();

        /// <summary>
        /// Loads the certificate file named by the setting and runs a blocking server handshake
        /// over a NetworkStream on the socket; from then on BeginReceive reads through sslStream.
        /// Only for type "TLS" is the stream also handed to the session, which must then exist. A
        /// failed handshake throws to the caller.
        /// </summary>
        public void ConvertToSSL(SSLSetting setting)
        {
            X509Certificate cert = X509Certificate.CreateFromCertFile(setting.Certificate);
            this.nStream = new NetworkStream(this.socket);
            this.sslStream = new SslStream(nStream);
            this.sslStream.AuthenticateAsServer(cert);
            this.isSSL = true;
            if (setting.Type == "TLS") this.session.sslStream = this.sslStream;
        }

        /// <summary>
        /// Posts one read whose callback posts the next, keeping one read pending per item. A
        /// failure to post is swallowed, leaving no read pending.
        /// </summary>
        public void BeginReceive()
        {
            try
            {
                if (isSSL)
                {
                    sslStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReceiveDataSSL), this);
                }
                else
                {
                    socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveData), this);
                }
            }
            catch { }
        }

        /// <summary>
        /// Plain-socket read callback. A failed EndReceive leaves bytesRead at 0 and is handled as
        /// a disconnect: untrack through closedDelegate, then Kill. Otherwise the chunk goes to
        /// ProcessData and the next read is posted, unless ProcessData cleared isRunning, in which
        /// case the item closes the same way.
        /// </summary>
        public void ReceiveData(IAsyncResult res)
        {
            try
            {
                int bytesRead = 0;
                try
                {
                    bytesRead = socket.EndReceive(res);
                }
                catch
                {
                }

                // Kill already ran from the sweep, KillSession or KillSessions, so neither
                // tracking nor reading continues.
                if (!isRunning) return;

                // Zero means the peer closed the connection or EndReceive threw.
                if (bytesRead == 0)
                {
                    closedDelegate(key);
                    this.Kill();
                    return;
                }
                else
                    ProcessData(bytesRead);

                if (isRunning)
                {
                    try
                    {
                        this.BeginReceive();
                    }
                    catch
                    {
                        isRunning = false;
                    }
                }

                if (!isRunning)
                {
                    closedDelegate(key);
                    this.Kill();
                }
            }
            catch (SocketException ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Same flow as ReceiveData but reads through sslStream after a handshake; a read that
        /// returns 0 closes the item.
        /// </summary>
        public void ReceiveDataSSL(IAsyncResult res)
        {
            try
            {
                int bytesRead = 0;
                try
                {
                    bytesRead = sslStream.EndRead(res);
                }
                catch
                {
                }

                if (!isRunning) return;

                if (bytesRead == 0)
                {
                    closedDelegate(key);
                    this.Kill();
                    return;
                }
                else
                    ProcessData(bytesRead);

                if (isRunning)
                {
                    try
                    {
                        this.BeginReceive();
                    }
                    catch
                    {
                        isRunning = false;
                    }
                }

                if (!isRunning)
                {
                    closedDelegate(key);
                    this.Kill();
                }
            }
            catch (SocketException ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Appends the chunk to memStream. When the session wants CRLF, nothing is passed on until
        /// the buffer ends with bytes 13, 10; then everything buffered goes to ProcessAsyncData and
        /// a new buffer starts. E.g. reads of "USER a" then "\r\n" deliver "USER a\r\n" once, on
        /// the second read. A true result from the session ends the connection.
        /// </summary>
        public void ProcessData(int bytes)
        {
            try
            {
                bool waitForCRLF = session.WaitForCRLF();
                // Moves back to the end because the CRLF check below leaves Position just before
                // the end.
                memStream.Seek(0, SeekOrigin.End);
                memStream.Write(buffer, 0, bytes);
                if (waitForCRLF)
                {
                    // Fewer than two bytes cannot end with CRLF, so keep waiting.
                    if (memStream.Length < 2)
                        return;
                    memStream.Position = memStream.Length - 2;
                    memStream.Read(compareBuffer, 0, 2);
                    if (compareBuffer[0] != (Byte)13 || compareBuffer[1] != (Byte)10)
                        return;
                }
                // Everything buffered goes in one call, so a chunk holding several lines is
                // delivered together.
                if (session.ProcessAsyncData(memStream.ToArray())) isRunning = false;
                // A fresh stream for the next message.
                memStream = new MemoryStream();
            }
            catch (Exception ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs once, guarded by Killed: stops the read loop, ends session processing and frees the
        /// buffer. It does not close the socket itself or remove the sessionsHash entry; callers
        /// handle tracking.
        /// </summary>
        public void Kill()
        {
            if (Killed) return;
            try
            {
                this.isRunning = false;
                this.Killed = true;
                session.EndAsyncProcessing();
                // A read completing after this sees isRunning false and returns before touching
                // the disposed stream.
                memStream.Dispose();
            }
            catch (Exception ex)
            {
                try
                {
                    if (log != null)
                    {
                        log.Add(String.Format("[{0}][{1}] Exception: {2}", this.connectedIP, this.socket.GetHashCode().ToString(), ex.ToString()), ZallaLio.Config.Logging.LogLevels.Exception);
                    }
                }
                catch { }
            }
        }
    }

    public struct PooledClientConnectedEventArgs
    {
        public string sessionID;
        public string clientIP;

        public PooledClientConnectedEventArgs(String sessionID, String clientIP)
        {
            this.sessionID = sessionID;
            this.clientIP = clientIP;
        }
    }

    /// <summary>
    /// Values a caller gets without changes; processingThreads of 0 removes the session cap, and
    /// the PooledTcpServer constructor does not read ipEndPointList.
    /// </summary>
    public class PooledTcpServerSettings
    {
        public List<IPEndPoint> ipEndPointList = new List<IPEndPoint>();
        public int processingThreads = 20;
        public string logFilePath = @"c:\tcpLog.log";
        public string name = "Generic";
        public string msgIDLog = @"c:\MessageID.log";
    }

    /// <summary>
    /// POP server: creates POPSession objects, rejects blacklisted client addresses, and sums the
    /// bandwidth, bad-command and termination figures that sessions report.
    /// </summary>
    public class PooledPOPServer : PooledTcpServer
    {
        private Mailman mailman = null;
        private long totalBandwidth = 0;
        public long TotalBandwidth { get { return totalBandwidth; } }
        private object bandwidthLockObj = new object();
        private long badCommandCount = 0;
        public long BadCommandCount { get { return badCommandCount; } }
        private object badCommandLockObj = new object();
        private long terminationCount = 0;
        public long TerminationCount { get { return terminationCount; } }
        private object terminationLockObj = new object();

        public PooledPOPServer(PooledTcpServerSettings tcpSettings)
            : base(tcpSettings)
        {
            // Opens the POP log at the configured path and level. If Mailman.Get fails the
            // exception propagates; if only the log fails, the server runs without a log, since
            // LogLine skips a null Log.
            try
            {
                this.mailman = Mailman.Get();
                this.Log = new Log(tcpSettings.logFilePath, this.mailman.settings.LogSettings.popLogLevel);
            }
            catch
            {
                if (this.mailman == null)
                    throw;
            }
        }


        /// <summary>
        /// This will return information about the connected users in a MailSessionInfo object array
        /// </summary>
        public MailSessionInfo[] GetConnectionInfo()
        {
            MailSessionInfo msi = null;
            List<MailSessionInfo> miList = new List<MailSessionInfo>();

            // Built under the sessions lock; an item whose session is null or not a POPSession
            // throws inside the try and is skipped.
            lock (sessionsHashLockObj)
            {

                foreach (PooledTcpItem tcpItem in sessionsHash.Values)
                {
                    msi = new MailSessionInfo();
                    try
                    {
                        msi.connectedIP = tcpItem.session.connectedIP;
                        msi.port = tcpItem.session.localPort;
                        msi.connectedUser = ((POPSession)tcpItem.session).UserName;
                        msi.isSSL = tcpItem.session.isSSL;
                        miList.Add(msi);
                    }
                    catch { }
                }
            }
            return miList.ToArray();
        }

        /// <summary>
        /// Subscribes the server totals to each session's stat reports; the handlers lock because
        /// reports can come from many sessions at once.
        /// </summary>
        protected override TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
        {
            POPSession session = new POPSession(sessionSettings);
            session.bandwidthStat.statReportEvent += new TcpSessionStatReportDelegate(BandwidthReportHandler);
            session.badCommandStat.statReportEvent += new TcpSessionStatReportDelegate(BadCommandReportHandler);
            session.terminationStat.statReportEvent += new TcpSessionStatReportDelegate(TerminationsReportHandler);
            return session;
        }

        /// <summary>
        /// Blacklist filter that AcceptConnection runs before the capacity check; without Mailman
        /// every socket is accepted.
        /// </summary>
        protected override bool AcceptSocket(Socket socket)
        {
            if (mailman != null)
            {
                string connectedIP = "";
                connectedIP = socket.RemoteEndPoint.ToString();

                int index = connectedIP.LastIndexOf(":");
                if (index > -1) connectedIP = connectedIP.Substring(0, index).Trim('[', ']');
                if (mailman.settings.AccessManagers_Pop.IsBlackListed(connectedIP))
                {
                    // The block is counted in the POP access manager, the base class counters and
                    // the POP performance counter; AcceptConnection then closes the socket.
                    mailman.settings.AccessManagers_Pop.BlockedConnections++;
                    ReportBlackListedConnection();
                    ReportBlockedConnection();
                    PerfCounterHelper.IncrementCounter("POP Blocked Connections");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each total has its own lock object; the public properties read the totals without
        /// locking.
        /// </summary>
        private void BandwidthReportHandler(long bandwidth)
        {
            lock (bandwidthLockObj) { totalBandwidth += bandwidth; }
        }

        private void BadCommandReportHandler(long badCommands)
        {
            lock (badCommandLockObj) { badCommandCount += badCommands; }
        }

        private void TerminationsReportHandler(long terminations)
        {
            lock (terminationLockObj) { terminationCount += terminations; }
        }
    }
}
