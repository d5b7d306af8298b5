/*
 * Runs Exchange mailbox retrieval on a background thread. It either loops over every cached user
 * on a timed interval, or makes one pass over a single account of the user named by UserEmail.
 * Each address has at most one ExchangeRetrievalSession at a time, held in a dictionary keyed by
 * the trimmed lower-case address and guarded by exchangeSessionLockObj. Sessions remove themselves
 * through their completion event, and stopped ones are also pruned when the thread limit is
 * reached. The worker sets isRunning under runLockObj, StopAll clears it, and the loops poll it to
 * know when to exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange;

namespace EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval
{
	/// <summary>
	///	Exchange retrieval manager
	/// </summary>
	public class ExchangeRetrievalManager
	{
		/// <summary>
		/// Worker thread started by StartAll or StartSingle; KillSessions aborts it.
		/// </summary>
		Thread runThread;
		bool isRunning = false;
		ZallaLio.MailStore.Mailman mailman;
		/// <summary>
		/// Live sessions keyed by trimmed lower-case user address; entries are added and removed
		/// under exchangeSessionLockObj.
		/// </summary>
		Dictionary<string, ExchangeRetrievalSession> exchangeSessionDict = new Dictionary<string, ExchangeRetrievalSession>();
		object exchangeSessionLockObj = new object();
		/// <summary>
		/// Makes the check-and-set of isRunning at the start of RunAll and RunSingle atomic, so
		/// only one worker gets past it.
		/// </summary>
		object runLockObj = new object();
		ZallaLio.MailStore.Log log;
		/// <summary>
		/// Account GUID handed from StartSingle to RunSingle; when empty, RunSingle does nothing.
		/// </summary>
		string exchangeAccountGUID = "";

		/// <summary>
		/// Address whose user and domain parts pick the cached user in RunSingle and the mailbox
		/// user in TestConnection.
		/// </summary>
		public string UserEmail { get; set; }

		/// <summary>
		/// Determines whether the manager is running
		/// </summary>
		public bool IsRunning
		{
			get { return isRunning; }
		}

		/// <summary>
		/// Gets or sets the <see cref="EvbeDex.ZallaLio.MailStore.Log"/> to log messages to.
		/// </summary>
		public EvbeDex.ZallaLio.MailStore.Log Log
		{
			get { return log; }
			set { log = value; }
		}

		/// <summary>
		/// Tells manager to start running
		/// </summary>
		public void StartAll()
		{
			// isRunning only becomes true once the new thread takes runLockObj; a second thread
			// started before that returns at the check inside RunAll.
			if (isRunning)
				return;

			runThread = new Thread(this.RunAll);
			runThread.Start();
		}

		/// <summary>
		/// Tells manager to start running for a single account of the current user
		/// </summary>
		/// <param name="guid">The guid of the account to process</param>
		public void StartSingle(string guid)
		{
			if (isRunning)
				return;

			// Without an address RunSingle could match no cached user, so no thread is started.
			if (string.IsNullOrEmpty(UserEmail))
				return;

			exchangeAccountGUID = guid;
			runThread = new Thread(this.RunSingle);
			runThread.Start();
		}

		/// <summary>
		/// Tells the manager to stop running (does not kill sessions that are already running)
		/// </summary>
		public void StopAll()
		{
			// Only clears the flag: the RunAll loop notices it within one sleep step of 100 or 30
			// ms and ends, while sessions already started keep going.
			isRunning = false;
		}

		/// <summary>
		/// Stop all sessions and reset manager without waiting for the sessions to finish
		/// </summary>
		public void KillSessions()
		{
			// Holding the session lock stops ProcessExchangeUser from adding a session while the
			// existing ones are killed.
			lock (exchangeSessionLockObj)
			{
				isRunning = false;

				foreach (ExchangeRetrievalSession session in exchangeSessionDict.Values)
				{
					session.Kill();
				}
			}

			try
			{
				// Any exception here is swallowed, including the one from a null runThread when no
				// worker was ever started.
				runThread.Abort();
			}
			catch { }
		}

		/// <summary>
		///	Gets the number of threads running currently
		/// </summary>
		public int ThreadCount
		{
			// Counts dictionary entries, which can include stopped sessions not yet pruned;
			// GetExactRunningThreadCount gives the running figure.
			get { return exchangeSessionDict.Count; }
		}

		/// <summary>
		/// Counts sessions whose IsRunning is true and removes the rest, rebuilding each key from
		/// the session's address in the same trimmed lower-case form ProcessExchangeUser uses.
		/// Removal happens in a second pass because a Dictionary can't be changed while its values
		/// are being enumerated.
		/// </summary>
		int GetExactRunningThreadCount()
		{
			int returnCount = 0;
			List<string> removeList;
			lock (exchangeSessionLockObj)
			{
				removeList = new List<string>();
				foreach (ExchangeRetrievalSession session in exchangeSessionDict.Values)
				{
					if (session.IsRunning)
						returnCount++;
					else
						removeList.Add(session.ZallaLioAddress.Trim().ToLowerInvariant());
				}
				foreach (string removeAddress in removeList)
					if (exchangeSessionDict.ContainsKey(removeAddress))
						exchangeSessionDict.Remove(removeAddress);
			}
			return returnCount;
		}

		/// <summary>
		/// Each pass hands every cached user to ProcessExchangeUser, waiting for a free slot before
		/// each one, then idles until the interval, measured from the start of the pass, is over.
		/// An interval of 0 is treated as 1 minute. With an interval of 5 and a pass starting at t,
		/// the next pass starts at t+5 minutes, or at once if handing out users took longer.
		/// </summary>
		void RunAll()
		{
			lock (runLockObj)
			{
				if (isRunning)
					return;

				isRunning = true;
			}

			// ThreadsAvailable and ProcessExchangeUser read this field, so it must be set before
			// the loop starts.
			mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
			try
			{
				while (isRunning)
				{
					DateTime retrieveIterationEndTime = DateTime.Now.AddMinutes(mailman.settings.MessageRetrievalSettings.exchangeRetrievalInterval == 0 ? 1 : mailman.settings.MessageRetrievalSettings.exchangeRetrievalInterval);

					string exchangeRetrievalPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;
					if (!Directory.Exists(exchangeRetrievalPath))
						Directory.CreateDirectory(exchangeRetrievalPath);										
					
					UserCacheItem[] cachedUsers = mailman.exchangeRetrievalUserCache.Users;
					foreach (UserCacheItem userItem in cachedUsers)
					{
						// Polls every 100 ms for a free slot; the break only leaves this wait, so
						// the flag is checked again below to leave the user loop.
						while (!ThreadsAvailable())
						{
							if (!isRunning)
								break;

							Thread.Sleep(100);
						}
						if (!isRunning)
							break;
						ProcessExchangeUser(userItem, exchangeRetrievalPath);
					}

					// Short 30 ms sleeps instead of one long one let StopAll take effect quickly.
					while (DateTime.Now < retrieveIterationEndTime)
					{
						if (!isRunning)
							break;

						Thread.Sleep(30);
					}
				}
			}
			catch (Exception ex)
			{
				if (log != null)
					log.Add(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
			finally
			{
				// Cleared however the loop ends, so StartAll can launch a new worker afterwards.
				isRunning = false;
			}
		}		

		/// <summary>
		/// One-shot run: finds the first cached user whose domain and user name match UserEmail and
		/// processes only the account exchangeAccountGUID. Unlike RunAll it does not wait for a
		/// free thread slot.
		/// </summary>
		private void RunSingle()
		{
			lock (runLockObj)
			{
				if (isRunning)
					return;

				isRunning = true;
			}

			mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
			try
			{
				if (!string.IsNullOrEmpty(exchangeAccountGUID))
				{
					// process intervals
					string exchangeRetrievalPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;
					if (!Directory.Exists(exchangeRetrievalPath))
						Directory.CreateDirectory(exchangeRetrievalPath);

					UserCacheItem[] cachedUsers = mailman.exchangeRetrievalUserCache.Users;
					foreach (UserCacheItem userItem in cachedUsers)
					{
						if (userItem.domainName.EqualsInvariant(EvbeDex.Common.Parser.StripDomain(UserEmail)) && userItem.userName.EqualsInvariant(EvbeDex.Common.Parser.StripUserName(UserEmail)))
						{
							ProcessExchangeUser(userItem, exchangeRetrievalPath, exchangeAccountGUID);
							break;
						}
					}										
				}
			}
			catch (Exception ex)
			{
				if (log != null)
					log.Add(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
			finally
			{
				isRunning = false;
			}
		}

		/// <summary>
		/// While the dictionary holds fewer entries than the limit, a slot counts as free without
		/// counting. Only at or above the limit are stopped entries pruned and running ones
		/// counted. Example: limit 4 with 4 entries, one of them finished, leaves 3 running, so the
		/// result is true.
		/// </summary>
		bool ThreadsAvailable()
		{
			int maxThreadCount = mailman.settings.MessageRetrievalSettings.maxExchangeRetrievalThreads;

			if (exchangeSessionDict.Keys.Count >= maxThreadCount)
			{
				if (GetExactRunningThreadCount() >= maxThreadCount)
					return false;
			}

			return true;
		}

        /// <summary>
        /// Resolves the mailbox user from UserEmail, builds an ExchangeClient from the given
        /// account's credentials, domain and web service URL, and returns its TestConnection
        /// result. An unknown user or any exception gives false.
        /// </summary>
        public bool  TestConnection(global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeAccount)
        {
            User user;
            bool result = false;

            try
            {
                user = null;
                mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
  
                if (!mailman.GetUser(Parser.StripDomain(this.UserEmail), Parser.StripUserName(this.UserEmail), out user))
                    return false;
         
                lock (exchangeSessionLockObj)
                {
                    ExchangeClient exchangeClient = new ExchangeClient(user, 
                        exchangeAccount.Username,
                        exchangeAccount.Password, exchangeAccount.Domain, exchangeAccount.WebServiceUrl,
                        this.UserEmail, null);

                    result = exchangeClient.TestConnection();
                    return result;
                }
            }
            catch { }
            return false;
        }
		
		private void ProcessExchangeUser(UserCacheItem exchangeUserItem, string exchangeRetrievalPath)
		{
            ProcessExchangeUser(exchangeUserItem, exchangeRetrievalPath, string.Empty);
		}

        /// <summary>
        /// Users that no longer exist, or that have no Exchange accounts, are reported to the
        /// retrieval cache with 0 and skipped. Otherwise a session is started unless one is already
        /// running for the address. An empty GUID runs all of the user's accounts; a non-empty one
        /// runs only that account.
        /// </summary>
        private void ProcessExchangeUser(UserCacheItem exchangeUserItem, string exchangeRetrievalPath, String exchangeAccountGuid)
        { 
			string emailAddress = string.Format("{0}@{1}", exchangeUserItem.userName, exchangeUserItem.domainName).Trim().ToLowerInvariant();

			User user = null;
			if (!mailman.GetUser(exchangeUserItem.domainName, exchangeUserItem.userName, out user))
			{
				mailman.exchangeRetrievalUserCache.UpdateCache(emailAddress, 0);
				return;
			}

			if (user.exchangeAccountCollection.Count == 0)
			{
				mailman.exchangeRetrievalUserCache.UpdateCache(emailAddress, 0);
				return;
			}

			lock (exchangeSessionLockObj)
			{
				ExchangeRetrievalSession session;
				// A stopped session left in the dictionary is dropped so a fresh one is created
				// below; a running one blocks a second session for the same address.
				if (exchangeSessionDict.ContainsKey(emailAddress))
				{
					session = exchangeSessionDict[emailAddress];
					if (!session.IsRunning)
						exchangeSessionDict.Remove(emailAddress);
				}

				if (!exchangeSessionDict.ContainsKey(emailAddress))
				{
					session = new ExchangeRetrievalSession(emailAddress, exchangeUserItem.userName, exchangeUserItem.domainName);
					session.exchangeRetrievalFolderPath = exchangeRetrievalPath;
					// Handlers are attached before the session is run, so its completion and log
					// events reach this manager.
					session.sessionCompletionEvent += exchangeRetrievalSession_sessionCompletionEvent;
					session.logEvent += exchangeRetrievalSession_logEvent;
					exchangeSessionDict[emailAddress] = session;

                    if (string.IsNullOrEmpty(exchangeAccountGuid))
                        session.Run();
                    else
                        session.RunSingle(exchangeAccountGuid);
				}
			}
        }

		/// <summary>
		/// Sends session text to the manager log always at Detailed level, and to the mailbox
		/// import log at the session's own importance, prefixed with the address.
		/// </summary>
		private void exchangeRetrievalSession_logEvent(string logText, string emailAddress, global::ZallaLio.Config.Logging.LogLevels importance)
		{
			if (log != null)
				log.Add(logText, global::ZallaLio.Config.Logging.LogLevels.Detailed);

			mailman.mailboxImportLog.Add(string.Format("(Exchange) [{0}] - {1}", emailAddress, logText), importance);
		}

		private void exchangeRetrievalSession_sessionCompletionEvent(string emailAddress)
		{
			lock (exchangeSessionLockObj)
			{
				// Normalised the same way the dictionary keys are built, so the entry is found.
				string emailEntryKey = emailAddress.Trim().ToLowerInvariant();

				if (exchangeSessionDict.ContainsKey(emailEntryKey))
					exchangeSessionDict.Remove(emailEntryKey);
			}
			exchangeRetrievalSession_logEvent(string.Format("Finished processing for {0}", emailAddress), emailAddress, global::ZallaLio.Config.Logging.LogLevels.Detailed);
		}
	}
}
