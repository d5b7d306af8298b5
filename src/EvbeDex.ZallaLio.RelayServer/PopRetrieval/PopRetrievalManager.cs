using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Linq;

using EvbeDex.ZallaLio.POP3Client;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
	using POP3Client = EvbeDex.ZallaLio.POP3Client.POP3Client;
	/// <summary>
	/// Main class for retrieving messages from POP3 servers
	/// </summary>
	public class PopRetrievalManager
	{
		/// <summary>
		/// Sessions
		/// </summary>
		private Dictionary<string, PopRetrievalSession> popSessionDict = new Dictionary<string, PopRetrievalSession>();
		/// <summary>
		/// Sync Object
		/// </summary>
		private Object popSessionLockObj = new Object();
		/// <summary>
		/// Main run thread
		/// </summary>
		private Thread runThread;
		/// <summary>
		/// Run Lock Object
		/// </summary>
		private Object runLockObj = new Object();
		/// <summary>
		/// True if the thread is running
		/// </summary>
		private bool isRunning = false;
		/// <summary>
		/// User email to filter to
		/// </summary>
		public string UserEmail { get; set; }
		/// <summary>
		/// GUID value for the popAccount being retrieved
		/// </summary>
		private string popAccountGUID = "";
		/// <summary>
		/// Mail store manager
		/// </summary>
		private MailStore.Mailman mailman;

		/// <summary>
		/// True if the thread is running
		/// </summary>
		public bool IsRunning { get { return isRunning; } }

		private Log log;
		/// <summary>
		/// Logging class
		/// </summary>
		public Log Log { get { return log; } set { log = value; } }

		/// <summary>
		/// Method used to start the POP retrieval agent
		/// </summary>
		public void StartAll()
		{
			// This check is outside the run lock; the decisive check is the one repeated inside
			// RunAll.
			if(isRunning)
				return;

			runThread = new Thread(RunAll);
			runThread.IsBackground = true;
			runThread.Start();

			popRetrievalSession_logEvent("Pop retrieval server started");
		}

		/// <summary>
		/// Method used to start the POP retrieval agent
		/// </summary>
		public void StartSingle(string guid)
		{
			if(isRunning)
				return;
			// A single fetch needs UserEmail to find the owning user; without it nothing is
			// started.
			if(string.IsNullOrEmpty(UserEmail))
				return;

			popAccountGUID = guid;

			runThread = new Thread(RunSingle);
			runThread.IsBackground = true;
			runThread.Start();

			popRetrievalSession_logEvent("Pop retrieval server started");
		}

		/// <summary>
		/// Method used to stop the POP retrieval agent
		/// </summary>
		public void StopAll()
		{
			isRunning = false;

			popRetrievalSession_logEvent("Pop retrieval server stopped");
		}

		/// <summary>
		/// Kills all threads
		/// </summary>
		public void KillSessions()
		{
			// Sessions are killed under the session lock, so the dictionary cannot change during
			// the loop.
			lock(popSessionLockObj)
			{
				isRunning = false;

				foreach(PopRetrievalSession session in popSessionDict.Values)
					session.Kill();
			}

			// runThread is null if no start call was made; that exception and any from Abort are
			// ignored.
			try { runThread.Abort(); }
			catch { }
		}

		/// <summary>
		/// Total thread count
		/// </summary>
		public int ThreadCount
		{
			// Read without the session lock; the count can include finished sessions not yet
			// removed.
			get { return popSessionDict.Count; }
		}

		/// <summary>
		/// Gets the actual count of running session threads
		/// </summary>
		/// <returns>number of actual running threads</returns>
		private int GetExactRunningThreadCount()
		{
			int threadCount = 0;
			List<string> removeSessionKeys;


			lock(popSessionLockObj)
			{
				removeSessionKeys = new List<string>();

				// Removal is deferred to a second loop because a Dictionary cannot be changed
				// while its values are enumerated.
				foreach(PopRetrievalSession session in popSessionDict.Values)
				{
					if(session.IsRunning)
						threadCount++;
					else
						removeSessionKeys.Add(session.ZallaLioAddress.Trim().ToLowerInvariant());
				}

				foreach(string removeKey in removeSessionKeys)
				{
					if(popSessionDict.ContainsKey(removeKey))
						popSessionDict.Remove(removeKey);
				}
			}

			return threadCount;
		}

		/// <summary>
		/// Run thread for POP retrieval
		/// </summary>
		private void RunAll()
		{
			DateTime    nextRetrieval;
			UserCacheItem[] assignedPopUsers;
			string downloadPath;

			// Both run methods check and set isRunning under this lock, so only one of them runs
			// at a time even if both were started.
			lock(runLockObj)
			{
				if(isRunning)
					return;

				isRunning = true;
			}

			mailman = Mailman.Get();

			try
			{
				while(isRunning)
				{
					// An interval of 0 is treated as 1 minute so the loop cannot spin without
					// pause. Example: interval 5 at 10:00 gives a next pass at 10:05.
					nextRetrieval = DateTime.Now.AddMinutes(mailman.settings.MessageRetrievalSettings.popRetrievalInterval == 0 ? 1 : mailman.settings.MessageRetrievalSettings.popRetrievalInterval);
					downloadPath = mailman.settings.PathSettings.popRetrievalDownloadPath;

					if(!Directory.Exists(downloadPath))
						Directory.CreateDirectory(downloadPath);

					assignedPopUsers = mailman.popRetrievalUserCache.Users;

					foreach(UserCacheItem popUser in assignedPopUsers)
					{
						// Waits in 100 ms steps for a free slot. If stopped while waiting, the
						// inner loop breaks and the pass ends without processing further users.
						while(!ThreadsAvailable())
						{
							if(!isRunning)
								break;

							Thread.Sleep(100);
						}

						if(!isRunning)
							break;

						ProcessPopUser(popUser, downloadPath);
					}

					// Sleeps in 30 ms steps rather than one long wait so that StopAll is noticed
					// within about 30 ms.
					while(DateTime.Now < nextRetrieval)
					{
						if(!isRunning)
							break;

						Thread.Sleep(30);
					}
				}
			}
			catch(Exception ex)
			{
				if(log != null)
					log.Add(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Normal);
			}
			finally
			{
				// Always cleared on exit, so a later start call can run again after an error or a
				// normal finish.
				isRunning = false;
			}
		}

		/// <summary>
		/// Run thread for POP retrieval for a single user
		/// </summary>
		private void RunSingle()
		{
			UserCacheItem[] assignedPopUsers;
			string downloadPath;

			lock(runLockObj)
			{
				if(isRunning)
					return;

				isRunning = true;
			}

			mailman = Mailman.Get();

			try
			{
				if(!string.IsNullOrEmpty(popAccountGUID))
				{
					downloadPath = mailman.settings.PathSettings.popRetrievalDownloadPath;

					if(!Directory.Exists(downloadPath))
						Directory.CreateDirectory(downloadPath);

					assignedPopUsers = mailman.popRetrievalUserCache.Users;

					foreach(UserCacheItem popUser in assignedPopUsers)
					{
						// Matches by domain and user name taken from UserEmail, and stops at the
						// first match.
						if(popUser.domainName.EqualsInvariant(EvbeDex.Common.Parser.StripDomain(UserEmail)) && popUser.userName.EqualsInvariant(EvbeDex.Common.Parser.StripUserName(UserEmail)))
						{
							ProcessPopUser(popUser, downloadPath, popAccountGUID);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				if(log != null)
					log.Add(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Normal);
			}
			finally
			{
				isRunning = false;
			}
		}

		/// <summary>
		/// Tests a connection to the given POP mailbox
		/// </summary>
		/// <param name="popUserItem">POP information</param>
		/// <returns>TRUE if connection successful</returns>
		public bool TestConnection(global::ZallaLio.Config.PopRetrieval.PopAccountConfig popUserItem)
		{
			POP3ClientAccountSettings popConfig;
			POP3Client popClient;

			try
			{
				// The session lock is taken here, so a connection test waits for any
				// session-dictionary update in progress and blocks those updates until the test
				// ends.
				lock(popSessionLockObj)
				{
					popConfig = new POP3ClientAccountSettings(popUserItem.ServerAddress,
																popUserItem.ServerPort,
																popUserItem.Username,
																popUserItem.Password);
					popConfig.useAPOP = popUserItem.UseApop;
					popConfig.leaveMailOnServer = popUserItem.LeaveMailOnServer;
					popConfig.useSSL = popUserItem.UseSsl;


					popConfig.enableFiltering = popUserItem.EnableSpamFilter;


					// An empty string is passed as the second argument, since this client is only
					// used to test the connection.
					popClient = new POP3Client(popConfig, string.Empty);

					return popClient.TestConnection();
				}
			}
			catch { }

			// Any exception while building or testing the client counts as a failed connection.
			return false;
		}

		/// <summary>
		/// Checks to ensure there are threads available
		/// </summary>
		private bool ThreadsAvailable()
		{
			int maxPopThreads = mailman.settings.MessageRetrievalSettings.maxPopRetrievalThreads;

			// Returns false only when both the dictionary size and the live-session count reach
			// the limit; the cheap size check runs first so the pruning pass is skipped while
			// slots are free. A limit of zero or less never leaves a slot free, so RunAll waits
			// until stopped.
			if(maxPopThreads <= popSessionDict.Keys.Count && maxPopThreads <= GetExactRunningThreadCount())
				return false;

			return true;
		}

		/// <summary>
		/// Processes a pop user
		/// </summary>
		/// <param name="popUserItem"></param>
		private void ProcessPopUser(UserCacheItem popUserItem, string popRetrievalPath)
		{
			ProcessPopUser(popUserItem, popRetrievalPath, string.Empty);
		}

		/// <summary>
		/// Processes a pop user
		/// </summary>
		/// <param name="popUserItem"></param>
		/// <param name="popRetrievalPath"></param>
		private void ProcessPopUser(UserCacheItem popUserItem, string popRetrievalPath, string popAccountGuid)
		{
			popRetrievalSession_logEvent(string.Format("Starting processing for {0}@{1}", popUserItem.userName, popUserItem.domainName));

			string userEmailAddress = string.Format("{0}@{1}", popUserItem.userName, popUserItem.domainName).Trim().ToLowerInvariant();
			User user = null;

			if(!mailman.GetUser(popUserItem.domainName, popUserItem.userName, out user))
			{
				// Users that cannot be found, or that have no POP accounts, are cached with 0 and
				// skipped without creating a session.
				mailman.popRetrievalUserCache.UpdateCache(userEmailAddress, 0);
				return;
			}

			if(user.popAccountCollection.Count == 0)
			{
				mailman.popRetrievalUserCache.UpdateCache(userEmailAddress, 0);
				return;
			}

			PopRetrievalSession session;

			lock(popSessionLockObj)
			{
				// A finished session that has not yet raised its completion event is dropped here,
				// so a fresh session can start for the same address.
				if(popSessionDict.ContainsKey(userEmailAddress))
				{
					session = popSessionDict[userEmailAddress];

					if(!session.IsRunning)
						popSessionDict.Remove(userEmailAddress);
				}

				// A session still running for this address is left alone, so each user has at most
				// one session at a time.
				if(!popSessionDict.ContainsKey(userEmailAddress))
				{
					session = new PopRetrievalSession(userEmailAddress, popUserItem.userName, popUserItem.domainName);
					session.popRetrievalFolderPath = popRetrievalPath;
					session.sessionCompletionEvent += new PopRetrievalSessionCompletedDelegate(popRetrievalSession_sessionCompletionEvent);
					session.logEvent += new PopRetrievalSessionLogDelegate(popRetrievalSession_logEvent);

					popSessionDict[userEmailAddress] = session;

					// An empty GUID runs every POP account of the user; otherwise only the named
					// account is run.
					if(string.IsNullOrEmpty(popAccountGuid))
						session.Run();
					else
						session.RunSingle(popAccountGuid);
				}
			}
		}

		/// <summary>
		/// Passes log information through to the logger
		/// </summary>
		/// <param name="logText">log text</param>
		private void popRetrievalSession_logEvent(string logText)
		{
			if(log != null)
				log.Add(logText, global::ZallaLio.Config.Logging.LogLevels.Detailed);
		}

		/// <summary>
		/// Signaled when the session is complete
		/// </summary>
		/// <param name="emailAddress">email address being processed</param>
		private void popRetrievalSession_sessionCompletionEvent(string emailAddress)
		{
			string userName;

			lock(popSessionLockObj)
			{
				// The address is normalised the same way as the key used in ProcessPopUser.
				userName = emailAddress.Trim().ToLowerInvariant();

				if(popSessionDict.ContainsKey(userName))
					popSessionDict.Remove(userName);
			}

			popRetrievalSession_logEvent(string.Format("Finished processing for {0}", emailAddress));
		}
	}
}
