/*
 * Runs a TCP server over several endpoints from one listener thread. Start spawns Listener, which
 * starts each registered listener, sets the running flag and then loops: it polls the listeners
 * for pending connections, screens each one through the overridable AcceptSocket, queues accepted
 * sockets and starts one thread per session, up to the socket limit. Subclasses create sessions
 * through TcpSessionClassFactory. Sessions are tracked by thread in sessionList, pruned once
 * threads end, and by ID in sessionsHash, left when a session raises its closed event. Session
 * events are re-raised through the public delegate fields.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Logging;
using System.Collections;

namespace TcpServerLib
{
	public abstract class TcpServer
	{
		public ErrorHandler						errorEvent;
		public ClientCommandHandler				clientCommandReceivedEvent;
		public ServerResponseHandler			serverRespondedEvent;
		public ClientConnectionHandler			clientConnectedEvent;
		public ClientConnectionClosedHandler	clientConnectionClosedEvent;

		public EvbeDex.ZallaLio.MailStore.Log Log { get { return log; } set { log = value; } }
		public EvbeDex.ZallaLio.MailStore.Log MessageIDLog { get { return msgIDLog; } set { msgIDLog = value; } }

		/// <summary>
		/// Counts sessions registered by ID, not live threads; a session stays counted until it
		/// raises its connection-closed event.
		/// </summary>
		public int ThreadCount { get { return sessionsHash.Count; } }
		public ulong TotalConnectionsSinceStart { get { return totalConnectionsSinceStart; } }
		public bool IsRunning { get { return isRunning; } }

		/// <summary>
		/// Maps each session ID (the client socket's hash code as a string) to its TcpSession;
		/// writes happen under lock(this), and LDAPServer clones the table before reading it.
		/// </summary>
		protected System.Collections.Hashtable	sessionsHash = new System.Collections.Hashtable();
		private Thread							listenerThread;
		/// <summary>
		/// Upper limit on concurrent session threads; -1 removes the limit.
		/// </summary>
		private int								maxSockets;
		private bool							isRunning; 
		private string							name = "";
		private EvbeDex.ZallaLio.MailStore.Log							log;
		private int								lastThreadCount;
		private EvbeDex.ZallaLio.MailStore.Log							msgIDLog;

		private System.Collections.ArrayList	logArray = new System.Collections.ArrayList();
		/// <summary>
		/// Holds the threads running sessions; only the listener thread adds and prunes entries,
		/// and KillSessions aborts the ones still alive.
		/// </summary>
		private System.Collections.ArrayList	sessionList = new System.Collections.ArrayList();
		private System.Collections.ArrayList	tcpListenerList = new System.Collections.ArrayList();
		private System.Collections.ArrayList	ipEndPointList = new System.Collections.ArrayList();
		/// <summary>
		/// Holds accepted sockets waiting for a session slot.
		/// </summary>
		private System.Collections.ArrayList	pendingSocketQueue = new System.Collections.ArrayList();
		private ulong							totalConnectionsSinceStart = 0;


		public TcpServer(TcpServerSettings settings)
		{
			this.maxSockets	= settings.MaxSockets;
			this.name = settings.Name;
			this.log = null;
		}


		public void Start()
		{
			// A new listener thread is created only if none exists or the old one has finished, so
			// repeated calls while running do nothing.
			if ((listenerThread == null) || (!listenerThread.IsAlive))
			{
				listenerThread = new Thread(new ThreadStart(Listener));

				listenerThread.Priority = ThreadPriority.Normal;
				listenerThread.Name = "TcpServer.Listener_" + name;
				listenerThread.Start();
			}
		}


		public void Stop()
		{
			lock (tcpListenerList.SyncRoot)
			{
				foreach (SmarterTcpListener tcpListener in tcpListenerList)
				{
					tcpListener.Stop();
				}
			}

			// Clearing the flag lets WaitForSockets and the Listener loop exit at their next
			// check; Listener's finally block also clears it and logs the stop.
			isRunning = false;
		}


		public void KillSessions()
		{
			Thread tempThread;
			int j;

			lock(sessionList.SyncRoot)
			{
				for (j = sessionList.Count-1; j >= 0; j--)
				{
					tempThread = (Thread) sessionList[j];
				
					// Only threads still alive are aborted; their entries stay in the list until
					// the listener prunes them.
					if (tempThread.IsAlive) tempThread.Abort();
				}
			}		
		}


		# region Public Functions
		public void AddEndPoint(IPEndPoint newIpEndPoint)
		{
			bool addEndPoint = true;
			SmarterTcpListener tcpListener = null;

			lock (tcpListenerList.SyncRoot)
			{
				foreach (IPEndPoint ipEndPoint in ipEndPointList)
				{
					// An endpoint with the same address and port as one already registered is
					// ignored, so duplicates never get a second listener.
					if (CompareEndPoints(ipEndPoint, newIpEndPoint))
					{
						addEndPoint = false;
						break;
					}
				}

				if (addEndPoint)
				{
					tcpListener = new SmarterTcpListener(newIpEndPoint);

					// Before the server is running, Listener starts this listener along with the
					// rest; after that it has to be started here.
					if (isRunning) tcpListener.Start();

					ipEndPointList.Add(newIpEndPoint);
					tcpListenerList.Add(tcpListener);
				}
			}
		}
		# endregion


		#region Private Functions

		private void Listener()
		{
			Socket clientSocket = null;
			string lastException = "";

			try
			{
				if (log != null) log.Add(string.Format("{0} Started at {1}", name, DateTime.Now), LogLevels.Detailed);

				foreach (SmarterTcpListener tcpListener in tcpListenerList)
				{
					try
					{
						// A listener that fails to start is logged and skipped, and the others
						// keep serving.
						tcpListener.Start();
					}
					catch (Exception ex)
					{
						if (log != null) log.Add(ex.Message + "\r\n" + ex.StackTrace, LogLevels.Exception);
					}
				}
				isRunning = true;

				while (isRunning)
				{
					try
					{
						WaitForSockets(); 

						// Prune dead threads
						for (int j = sessionList.Count - 1; j >= 0; j--)
						{
							Thread tempThread = (Thread) sessionList[j];
                
							if (!tempThread.IsAlive)
								sessionList.RemoveAt(j);
						}

						Thread.Sleep(0);
						lastThreadCount = sessionList.Count;

						// Start new sessions.
						if (maxSockets == -1)
						{
							clientSocket = GetSocketFromPendingQueue();
							while (clientSocket != null)
							{
								StartNewSession(clientSocket);
								clientSocket = GetSocketFromPendingQueue();
							}
						}
						else
						{
							// j and sessionList.Count both rise with each session started.
							// Example: with maxSockets 50 and 40 live threads, the loop stops
							// after 5 sessions, and the remaining sockets stay queued for later
							// passes.
							for (int j = 0; j < maxSockets - sessionList.Count; j++)
							{
								clientSocket = GetSocketFromPendingQueue();
								if (clientSocket == null) break;

								StartNewSession(clientSocket);
							}
						}
					}
					catch (Exception ex)
					{
						// An exception with the same message as the previous one is not logged
						// again; the loop only sleeps 10 ms, so a persistent failure does not
						// flood the log.
						if (ex.Message == lastException)
							Thread.Sleep(10);
						else
						{
							lastException = ex.Message;
							if (log != null) log.Add(name + " exception: " + ex.Message + ".", LogLevels.Exception);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (log != null) log.Add(name + " exception: " + ex.Message + ".", LogLevels.Exception);
			}
			finally
			{
				isRunning = false;
				if (log != null) log.Add(string.Format("{0} Stopped at {1}", name, DateTime.Now), LogLevels.Detailed);
			}
		}


		private void WaitForSockets()
		{	// Wait for clients to connect. If any sockets have been accepted, then we have work to do.
			Socket tempSocket = null;
			bool readyFlag = false;

			// Loop until at least 1 client has connected and is waiting
			while (pendingSocketQueue.Count == 0 && isRunning)
			{
				lock (tcpListenerList.SyncRoot)
				{
					readyFlag = false;
					foreach (SmarterTcpListener tcpListener in tcpListenerList)
					{
						try
						{
							// Each pending listener yields one connection per sweep; rejected
							// sockets are closed at once, and exceptions from one listener are
							// swallowed so the others are still polled.
							if (tcpListener.Pending())
							{
								readyFlag = true;
								tempSocket = tcpListener.AcceptSocket();
								if (AcceptSocket(tempSocket))
									AddSocketToPendingQueue(tempSocket);
								else
									tempSocket.Close();
							}
						}
						catch (Exception)
						{
						}
					}
				}

				// Sleep if we found no new sockets to process.
				if (!readyFlag) Thread.Sleep(10);
			}
		}

		/// <summary>
		/// The default filter admits every connection; subclasses override it to reject sockets
		/// before they are queued.
		/// </summary>
		protected virtual bool AcceptSocket(Socket socket) { return true; }


		private void StartNewSession(Socket clientSocket)
		{
			if (clientSocket == null)
			{
				if (log != null) log.Add(name + " exception: Client socket is null.", LogLevels.Exception);
				return;
			}

			TcpSessionSettings settings = new TcpSessionSettings();
			settings.ClientSocket = clientSocket;
			settings.Log = log;
			settings.MessageIDLog = msgIDLog;
			// The hash code becomes the key in sessionsHash; if two live sockets shared one,
			// Hashtable.Add would throw and the listener loop's catch would log it.
			settings.SessionID = clientSocket.GetHashCode().ToString();

			TcpSession tcpSession = TcpSessionClassFactory(settings);

			tcpSession.clientConnectionClosedEvent	+= new ClientConnectionClosedHandler(this.OnClientConnectionClosed);
			tcpSession.errorEvent				+= new ErrorHandler(OnSysError);
			tcpSession.serverResponseEvent		+= new ServerResponseHandler(OnServerResponse);
			tcpSession.clientCommandEvent		+= new ClientCommandHandler(OnClientCommand);

			// The session is registered and its events wired before its thread starts, so a close
			// from a session that ends quickly finds its entry.
			AddSession(settings.SessionID, tcpSession);


			// Start a new thread using this socket that we have open to the client.
			// When the client exits, the thread will finish.
			Thread newThread = new Thread(new ThreadStart(tcpSession.StartProcessing));

			newThread.Priority	= ThreadPriority.Normal;
			newThread.Start();
			sessionList.Add(newThread);

			// Once there are more than 199 session threads, each new session logs the current
			// thread count.
			if (sessionList.Count > 199 && log != null) log.Add(string.Format("Thread Count: {0}", sessionList.Count), LogLevels.Normal);
		}

		protected virtual TcpSession TcpSessionClassFactory(TcpSessionSettings sessionSettings)
		{
			// Used when a subclass does not override the factory.
			return new TestSession(sessionSettings);
		}


		private void AddSocketToPendingQueue(Socket socket)
		{
			lock (pendingSocketQueue.SyncRoot)
			{
				pendingSocketQueue.Add(socket);
			}
		}

		private Socket GetSocketFromPendingQueue()
		{
			Socket socket = null;

			lock (pendingSocketQueue.SyncRoot)
			{
				if (pendingSocketQueue.Count > 0)
				{
					socket = (Socket) pendingSocketQueue[0];
					// Taking from the front keeps the queue first-in, first-out.
					pendingSocketQueue.RemoveAt(0);
				}
			}

			return socket;
		}



		private void OnClientConnectionClosed(string sessionID)
		{
			RemoveSession(sessionID);
		}


		private void AddSession(string sessionID, TcpSession tcpSession)
		{
			lock(this)
			{
				sessionsHash.Add(sessionID, tcpSession);
			}
			if (clientConnectedEvent != null) clientConnectedEvent(this, new ClientConnectedEventArgs(sessionID,tcpSession.connectedIP));
			totalConnectionsSinceStart++;
		}


		private void RemoveSession(string sessionID)
		{
			lock(this)
			{
				// A session ID missing from the table is reported through errorEvent rather than
				// thrown.
				if (sessionsHash.Contains(sessionID))
				{
					sessionsHash.Remove(sessionID);
					if (clientConnectionClosedEvent != null) clientConnectionClosedEvent(sessionID);
				}
				else
				{
					OnSysError(new Exception("Error trying to remove session '" + sessionID + "'. It doesn't exist."));
				}
			}
		}


		private bool CompareEndPoints(IPEndPoint endPoint1, IPEndPoint endPoint2)
		{			
			return (endPoint1.Address.Equals(endPoint2.Address) && (endPoint1.Port == endPoint2.Port));
		}
		
		/// <summary>
		/// These forward session events to the server's public delegates and do nothing when no
		/// handler is attached.
		/// </summary>
		private void OnSysError(Exception ex)				{ if (errorEvent != null) errorEvent(ex); } 
		private void OnClientCommand(string sessionID, string command) { if (clientCommandReceivedEvent != null) clientCommandReceivedEvent(sessionID,command); } 
		private void OnServerResponse(string sessionID, string response) { if (serverRespondedEvent != null) serverRespondedEvent(sessionID,response); } 

		#endregion
	}
}
