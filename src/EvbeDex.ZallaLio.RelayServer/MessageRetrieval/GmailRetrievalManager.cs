/*
 * Runs Gmail retrieval on a background thread, either as a repeating pass over every user in the
 * Gmail retrieval user cache or once for one account of the user named by UserEmail. For each user
 * who has Gmail accounts, a GmailRetrievalSession is created and stored under the user's trimmed,
 * lowercased address in a shared dictionary, and is then started; gmailSessionLockObj guards that
 * dictionary. The repeating pass waits for a free slot under maxGmailRetrievalThreads before each
 * user, then waits out the configured interval. Sessions leave the dictionary when they report
 * completion or are found no longer running. StopAll only clears the flag the loops poll, while
 * KillSessions also kills the sessions and aborts the thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.IMAPClient;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval
{
    public class GmailRetrievalManager
    {
        #region Fields
        private readonly Dictionary<string, GmailRetrievalSession> gmailSessionDict = new Dictionary<string, GmailRetrievalSession>();
        /// <summary>
        /// Guards gmailSessionDict and session creation; TestConnection also takes it, so session
        /// bookkeeping waits while a test connection is in progress.
        /// </summary>
        private readonly object gmailSessionLockObj = new object();
        /// <summary>
        /// Makes the check-and-set of isRunning in RunAll and RunSingle one step, so only one of
        /// them proceeds at a time; the early checks in the Start methods are outside this lock.
        /// </summary>
        private readonly object runLockObj = new object();

        private Thread runThread;
        /// <summary>
        /// Set true inside RunAll or RunSingle and cleared by their finally blocks, by StopAll and
        /// by KillSessions; the loops poll it to know when to stop.
        /// </summary>
        private bool isRunning;
        private EvbeDex.ZallaLio.MailStore.Mailman mailman;
        private Log log;
        /// <summary>
        /// Carries the account id from StartSingle to RunSingle, because the ThreadStart delegate
        /// takes no arguments.
        /// </summary>
        private string gmailAccountGUID = "";
        #endregion

        #region Properties

        public string UserEmail { get; set; }
        public Log Log { get { return log; } set { log = value; } }
        #endregion

        #region Methods
        public void StartAll()
        {
            if (isRunning)
                return;

            // This is a background thread, so it does not keep the process alive.
            runThread = new Thread(new ThreadStart(RunAll));
            runThread.IsBackground = true;
            runThread.Start();
        }

        public void StartSingle(string guid)
        {
            if (isRunning)
                return;

            if (String.IsNullOrEmpty(UserEmail))
                return;

            // The field must be set before the thread starts, because RunSingle reads it.
            gmailAccountGUID = guid;
            runThread = new Thread(new ThreadStart(RunSingle));
            runThread.IsBackground = true;
            runThread.Start();
        }

        public void StopAll()
        {
            // The loop sees this at its next poll, within about 100 ms while waiting for a slot or
            // 30 ms while waiting out the interval; sessions that are already running are not
            // stopped.
            isRunning = false;
        }

        public void KillSessions()
        {
            // ProcessGmailUser takes the same lock, so no new session can be added while the
            // existing ones are being killed.
            lock (gmailSessionLockObj)
            {
                isRunning = false;

                foreach (GmailRetrievalSession session in gmailSessionDict.Values)
                {
                    session.Kill();
                }
            }

            // Any exception thrown by Abort is swallowed.
            try
            {
                runThread.Abort();
            }
            catch
            {
            }
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
        }

        public int ThreadCount
        {
            get
            {
                return gmailSessionDict.Count;
            }
        }

        /// <summary>
        /// ThreadCount is referencing Dictionary.Count, which includes sessions which are no longer running,
        /// so we need a second way to find the session list of sessions which are actually running. Function also cleans out 
        /// dead sessions from our session dictionary.
        /// </summary>
        /// <returns></returns>
        private int GetExactRunningThreadCount()
        {
            int runningThreadCount = 0;
            lock (gmailSessionLockObj)
            {
                // Stopped sessions are collected first because removing from a Dictionary while
                // enumerating its Values throws.
                List<string> sessionsToRemove = new List<string>();

                foreach (GmailRetrievalSession session in gmailSessionDict.Values)
                {
                    if (session.IsRunning)
                        runningThreadCount++;
                    else
                        sessionsToRemove.Add(session.ZallaLioAddress.Trim().ToLowerInvariant());
                }

                foreach (string address in sessionsToRemove)
                {
                    if (gmailSessionDict.ContainsKey(address))
                        gmailSessionDict.Remove(address);
                }
            }



            return runningThreadCount;
        }

        void RunAll()
        {
            DateTime timeElapsedThreadEnd;

            lock (runLockObj)
            {
                if (isRunning)
                    return;

                isRunning = true;
            }

            // Settings are read again on every pass, so changes to the interval, the download path
            // or the thread limit apply from the next pass.
            mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();

            try
            {
                while (isRunning)
                {
                    // Record the amount of waiting time until the next run
                    timeElapsedThreadEnd = DateTime.Now.AddMinutes((mailman.settings.MessageRetrievalSettings.gmailRetrievalInterval == 0) ? 1 : mailman.settings.MessageRetrievalSettings.gmailRetrievalInterval);

                    string downloadPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;

                    // If the download path doesn't exist, create it
                    if (!System.IO.Directory.Exists(downloadPath))
                    {
                        System.IO.Directory.CreateDirectory(downloadPath);
                    }

                    // The user list is read once per pass, so users added during a pass are picked
                    // up on the next one.
                    UserCacheItem[] userCacheItems = mailman.gmailRetrievalUserCache.Users;

                    foreach (UserCacheItem userCacheItem in userCacheItems)
                    {
                        while (!ThreadsAvailable())
                        {
                            // When stopped, this exits the wait and no further users are processed.
                            if (!(isRunning))
                                break;

                            Thread.Sleep(100);
                        }

                        // This check is needed because the break inside the wait only leaves the
                        // inner loop.
                        if (!(isRunning))
                            break;

                        ProcessGmailUser(userCacheItem, downloadPath);
                    }

                    // Waiting in 30 ms steps instead of one long sleep lets StopAll end the wait
                    // quickly.
                    while (DateTime.Now < timeElapsedThreadEnd)
                    {
                        if (!(isRunning))
                            break;

                        Thread.Sleep(30);
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Add(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Exception);
                }
            }
            finally
            {
                // The flag is cleared even after a logged exception, so StartAll or StartSingle
                // can start a new run later.
                isRunning = false;
            }
        }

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
                // With an empty id nothing is processed, and the run ends at once.
                if (!String.IsNullOrEmpty(gmailAccountGUID))
                {
                    string downloadPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;

                    // If the download path doesn't exist, create it
                    if (!System.IO.Directory.Exists(downloadPath))
                    {
                        System.IO.Directory.CreateDirectory(downloadPath);
                    }

                    UserCacheItem[] userCacheItems = mailman.gmailRetrievalUserCache.Users;

                    foreach (UserCacheItem userCacheItem in userCacheItems)
                    {
                        // The user is matched on both the domain part and the user-name part of
                        // UserEmail; only the first match is processed.
                        if (userCacheItem.domainName.EqualsInvariant(EvbeDex.Common.Parser.StripDomain(UserEmail)) && userCacheItem.userName.EqualsInvariant(EvbeDex.Common.Parser.StripUserName(UserEmail)))
                        {
                            ProcessGmailUser(userCacheItem, downloadPath, gmailAccountGUID);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Add(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), global::ZallaLio.Config.Logging.LogLevels.Exception);
                }
            }
            finally
            {
                isRunning = false;
            }
        }

        private bool ThreadsAvailable()
        {
            int maxthreads = mailman.settings.MessageRetrievalSettings.maxGmailRetrievalThreads;

            // Because of the short circuit, the count of running sessions is checked only once the
            // dictionary holds at least the maximum; that count also prunes stopped sessions. With
            // a maximum of 4, four entries and three running, a slot is free. With a maximum of 0,
            // both tests always hold, so no user is ever started.
            if (maxthreads <= gmailSessionDict.Keys.Count && maxthreads <= GetExactRunningThreadCount())
                return false;

            return true;
        }

        /// <summary>
        /// Connects, authenticates and disconnects with a fresh client; returns false at the first
        /// step that fails or on any exception, and true only if all three steps succeed.
        /// </summary>
        public bool TestConnection(global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount)
        {
            try
            {
                lock (gmailSessionLockObj)
                {
                    // Create the client
                    EvbeDex.IMAPClient.IMAPClient client = new EvbeDex.IMAPClient.IMAPClient(gmailAccount.ServerAddress, gmailAccount.ServerPort);
                    client.UseSSL = gmailAccount.UseSsl;

                    // Connect to the server
                    if (!client.Connect())
                    {
                        return false;
                    }

                    // Log in
                    if (!client.Authenticate(gmailAccount.Username, gmailAccount.Password))
                    {
                        return false;
                    }

                    if (!client.Disconnect())
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        void ProcessGmailUser(UserCacheItem gmailUserItem, string gmailRetrievalPath)
        {
            // An empty account id makes the overload below call session.Run instead of
            // session.RunSingle.
            ProcessGmailUser(gmailUserItem, gmailRetrievalPath, string.Empty);
        }

        void ProcessGmailUser(UserCacheItem gmailUserItem, string gmailRetrievalPath, string gmailAccountGuid)
        {
            string emailAddress = String.Format("{0}@{1}", gmailUserItem.userName, gmailUserItem.domainName).Trim().ToLowerInvariant();

            gmailRetrievalSession_logEvent("Starting processing", null, emailAddress, global::ZallaLio.Config.Logging.LogLevels.Detailed);

            User user = null;
            if (!mailman.GetUser(gmailUserItem.domainName, gmailUserItem.userName, out user))
            {
                // An unknown user or a user without Gmail accounts is reported to the cache with
                // 0, and no session is made.
                mailman.gmailRetrievalUserCache.UpdateCache(emailAddress, 0);
                return;
            }

            if (user.gmailAccountCollection.Count == 0)
            {
                mailman.gmailRetrievalUserCache.UpdateCache(emailAddress, 0);
                return;
            }

            lock (gmailSessionLockObj)
            {
                // A finished session that is still stored is replaced, while a running one means
                // this user is skipped for now.
                if (gmailSessionDict.ContainsKey(emailAddress))
                {
                    GmailRetrievalSession tempSession = gmailSessionDict[emailAddress];
                    if (!tempSession.IsRunning)
                        gmailSessionDict.Remove(emailAddress);
                }

                if (!gmailSessionDict.ContainsKey(emailAddress))
                {
                    GmailRetrievalSession session = new GmailRetrievalSession(emailAddress, gmailUserItem.userName, gmailUserItem.domainName);

                    session.gmailRetrievalFolderPath = gmailRetrievalPath;

                    // The handlers are attached before the session is stored and started, so its
                    // log and completion messages reach this manager.
                    session.sessionCompletionEvent += new GmailRetrievalSessionCompletedDelegate(gmailRetrievalSession_sessionCompletionEvent);
                    session.logEvent += new GmailRetrievalSessionLogDelegate(gmailRetrievalSession_logEvent);

                    gmailSessionDict[emailAddress] = session;

                    // Start processing
                    if (String.IsNullOrEmpty(gmailAccountGuid))
                        session.Run();
                    else
                        session.RunSingle(gmailAccountGuid);
                }
            }
        }

        /// <summary>
        /// Every message is also logged at Detailed level to the server log.
        /// </summary>
        void gmailRetrievalSession_logEvent(string logText, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount, string emailAddress, global::ZallaLio.Config.Logging.LogLevels importance)
        {
            if (log != null)
            {
                // Every message is written to the server log at Detailed, whatever its importance;
                // the importance is used only for the import log.
                log.Add(logText, global::ZallaLio.Config.Logging.LogLevels.Detailed);
            }

            // If single import, then only log to mailbox import log
            if (gmailAccount != null && gmailAccount.UseOnlyOnce)
            {
                // Only messages that carry an account marked UseOnlyOnce reach the import log; the
                // manager's own messages pass null and are never written there.
                mailman.mailboxImportLog.Add(String.Format("(Gmail) [{0}] - {1}", emailAddress, logText), importance);
            }
        }

        void gmailRetrievalSession_sessionCompletionEvent(string emailAddress)
        {
            lock (gmailSessionLockObj)
            {
                // The address is normalised the same way as in ProcessGmailUser; if the entry is
                // already gone, nothing is removed.
                string key = emailAddress.Trim().ToLowerInvariant();
                if (gmailSessionDict.ContainsKey(key))
                {
                    gmailSessionDict.Remove(key);
                }
            }

            gmailRetrievalSession_logEvent("Finished processing", null, emailAddress, global::ZallaLio.Config.Logging.LogLevels.Detailed);
        }
        #endregion
    }
}
