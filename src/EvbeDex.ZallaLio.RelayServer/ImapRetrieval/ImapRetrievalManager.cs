/*
 * Runs IMAP mail retrieval on a background thread, either looping over every user in the retrieval
 * user cache at a configured interval, or once for a single account of the user named by
 * UserEmail. Each user gets at most one ImapRetrievalSession, kept in a dictionary keyed by the
 * trimmed lowercase "user@domain" address and guarded by imapSessionLockObj. Entries leave the
 * dictionary when a session reports completion, or when they are found no longer running. The
 * isRunning flag is shared by the start and stop methods and the worker loops, which poll it to
 * exit. The number of concurrent sessions is capped by the maxImapRetrievalThreads setting through
 * ThreadsAvailable.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using System.Threading;
using EvbeDex.Common;
using System.IO;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.Logging;

namespace EvbeDex.ZallaLio.RelayServer.ImapRetrieval
{
    public class ImapRetrievalManager
    {
        /// <summary>
        /// Email address of a specific user to retrieve from
        /// </summary>
        public string UserEmail { get; set; }
        /// <summary>
        /// Worker thread running RunAll or RunSingle; KillSessions aborts it.
        /// </summary>
        private Thread runThread;
        /// <summary>
        /// Set true only inside RunAll or RunSingle under runLockObj, and cleared by StopAll,
        /// KillSessions and the finally blocks of both run methods.
        /// </summary>
        private bool isRunning;

        public ImapRetrievalManager() { }

        /// <summary>
        /// Keyed by trimmed lowercase "user@domain", so a user never has two sessions at once; read
        /// and written under imapSessionLockObj.
        /// </summary>
        Dictionary<string, ImapRetrievalSession> imapSessionDict = new Dictionary<string, ImapRetrievalSession>();
        private object imapSessionLockObj = new object();
        /// <summary>
        /// Makes the check-and-set of isRunning in RunAll and RunSingle atomic, so only one worker
        /// loop proceeds even if two threads were started.
        /// </summary>
        private object runLockObj = new object();

        public bool IsRunning
        {
            get { return isRunning; }
        }

        #region Good Starting Methods
        Mailman mailman;

        /// <summary>
        /// Retrieval logs for IMAP if configured
        /// </summary>
        private Log log;

        /// <summary>
        /// Should be set to the log you want to write retrieval logs to
        /// </summary>
        public Log Log
        {
            get { return this.log; }
            set { this.log = value; }
        }

        /// <summary>
        /// Cycles through each user's accounts and retrieves at their intervals until the global server level stop retrieval boolean is set to false.
        /// </summary>
        public void StartAll()
        {
            // This only sees the flag once a worker has set it; the worker repeats the check under
            // runLockObj and exits if another loop already claimed it.
            if (isRunning)
                return;

            runThread = new Thread(new ThreadStart(RunAll));
            runThread.IsBackground = true;
            runThread.Start();
            imapRetrievalSession_logEvent("Imap retrieval server started");
        }

        /// <summary>
        /// Account id handed from StartSingle to RunSingle on the worker thread; when empty,
        /// RunSingle does nothing.
        /// </summary>
        string imapAccountGUID = "";

        /// <summary>
        /// Cycles through each user's accounts and retrieves from only the account specified until the global server level stop retrieval boolean is set to false.
        /// </summary>
        public void StartSingle(string guid)
        {
            if (isRunning)
                return;

            // RunSingle matches the user by splitting UserEmail, so without it there is nothing to
            // process.
            if (String.IsNullOrEmpty(UserEmail))
                return;

            imapAccountGUID = guid;

            runThread = new Thread(new ThreadStart(RunSingle));
            runThread.IsBackground = true;
            runThread.Start();
            imapRetrievalSession_logEvent("Imap retrieval server started");
        }

        /// <summary>
        /// Stops retrieval after all currently running accounts are finished.
        /// </summary>
        public void StopAll()
        {
            // Only clears the flag: RunAll's loops exit at their next check, while sessions
            // already started run to completion.
            isRunning = false;
            imapRetrievalSession_logEvent("Imap retrieval server stopped");
        }

        /// <summary>
        /// Forcefull kills all sessions.
        /// </summary>
        public void KillSessions()
        {
            lock (imapSessionLockObj)
            {
                // The flag is cleared first, so the run loop stops picking users while each
                // session is killed; any exception from aborting the thread is then ignored.
                isRunning = false;
                foreach (ImapRetrievalSession session in imapSessionDict.Values)
                {
                    session.Kill();
                }
            }

            try { this.runThread.Abort(); }
            catch { }
        }

        /// <summary>
        /// Total number of total threads or imap retrieval sessions.
        /// </summary>
        public int ThreadCount
        {
            // Read without the lock, and it includes finished sessions that have not been pruned
            // yet.
            get { return imapSessionDict.Count; }
        }

        /// <summary>
        /// Counts sessions whose IsRunning is true and, in the same locked pass, prunes the rest.
        /// Keys are rebuilt from ZallaLioAddress in the same trimmed lowercase form used when
        /// sessions are added.
        /// </summary>
        private int GetExactRunningThreadCount()
        {
            int runningThreads = 0;
            List<string> markedForRemoval;

            lock (imapSessionLockObj)
            {
                markedForRemoval = new List<string>();
                foreach (ImapRetrievalSession session in imapSessionDict.Values)
                {
                    if (session.IsRunning)
                        runningThreads++;
                    else
                        markedForRemoval.Add(session.ZallaLioAddress.Trim().ToLowerInvariant());
                }

                foreach (string emailAddress in markedForRemoval)
                {
                    if (imapSessionDict.ContainsKey(emailAddress))
                        imapSessionDict.Remove(emailAddress);
                }
            }

            return runningThreads;
        }
        #endregion

        /// <summary>
        /// Processes all users
        /// </summary>
        private void RunAll()
        {
            UserCacheItem[] userList;
            DateTime nextInterval;
            string imapRetrievalPath;

            lock (runLockObj)
            {
                if (isRunning)
                    return;
                isRunning = true;
            }

            mailman = Mailman.Get();

            try
            {
                while (isRunning)
                {
                    // An interval of 0 is treated as 1 minute so the loop never spins without
                    // pause. With a setting of 5, the next pass starts 5 minutes after this pass
                    // began, or immediately if processing took longer.
                    nextInterval = DateTime.Now.AddMinutes(mailman.settings.MessageRetrievalSettings.imapRetrievalInterval == 0 ? 1 : mailman.settings.MessageRetrievalSettings.imapRetrievalInterval);

                    imapRetrievalPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;
                    // Checked on every pass so the download folder exists before any session
                    // writes to it.
                    if (!Directory.Exists(imapRetrievalPath))
                        Directory.CreateDirectory(imapRetrievalPath);

                    userList = mailman.imapRetrievalUserCache.Users;

                    foreach (UserCacheItem userItem in userList)
                    {
                        // Waits in 100 ms steps for a free session slot, leaving the wait and the
                        // user loop as soon as retrieval is stopped.
                        while (!ThreadsAvailable())
                        {
                            if (!isRunning)
                                break;
                            Thread.Sleep(100);
                        }
                        if (!isRunning)
                            break;
                        ProcessImapUser(userItem, imapRetrievalPath);
                    }

                    // Sleeping in 30 ms steps lets StopAll end the wait promptly instead of after
                    // the full interval.
                    while (DateTime.Now < nextInterval)
                    {
                        if (!isRunning)
                            break;
                        Thread.Sleep(30);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole retrieval loop; the finally block then clears the
                // flag so a later start can run again.
                if (log != null)
                    log.Add(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Detailed);
            }
            finally
            {
                isRunning = false;
            }
        }

        /// <summary>
        /// Causes the relay server to check for mail for only the user specified.
        /// </summary>
        private void RunSingle()
        {
            UserCacheItem[] userList;

            lock (runLockObj)
            {
                if (isRunning)
                    return;
                isRunning = true;
            }

            mailman = Mailman.Get();

            try
            {
                // An empty account id processes nothing, and the flag is still cleared in finally.
                if (!String.IsNullOrEmpty(imapAccountGUID))
                {
                    string imapRetrievalPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;
                    if (!Directory.Exists(imapRetrievalPath))
                        Directory.CreateDirectory(imapRetrievalPath);

                    userList = mailman.imapRetrievalUserCache.Users;

                    foreach (UserCacheItem userItem in userList)
                    {
                        // Compares the domain and user parts of UserEmail against each cache
                        // entry; only the first match is processed.
                        if (userItem.domainName.EqualsInvariant(Parser.StripDomain(UserEmail)) && userItem.userName.EqualsInvariant(Parser.StripUserName(UserEmail)))
                        {
                            ProcessImapUser(userItem, imapRetrievalPath, imapAccountGUID);
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Detailed);
            }
            finally
            {
                isRunning = false;
            }
        }

        private bool ThreadsAvailable()
        {
            // Returns false only when both the raw dictionary count and the pruned running count
            // reach the limit. Because of the short-circuit, pruning happens only when the
            // dictionary looks full. Example: with a limit of 4, five entries and 3 still running,
            // pruning removes 2 and the method returns true.
            int availableThreads = mailman.settings.MessageRetrievalSettings.maxImapRetrievalThreads;
            if (availableThreads <= imapSessionDict.Keys.Count && availableThreads <= GetExactRunningThreadCount())
                return false;
            return true;
        }

        /// <summary>
        /// Tests a connection to a remote IMAP server and returns true or false depending on whether it succeeds or fails
        /// </summary>
        /// <param name="imapAccount">The imap config to test</param>
        /// <returns></returns>
        public bool TestConnection(ImapAccountConfig imapAccount)
        {
            EvbeDex.IMAPClient.IMAPClient client;
            try
            {
                // Connect, authenticate and disconnect each must succeed, or the method returns
                // false at the first step that fails; any exception also yields false. Holding the
                // session lock serialises tests with session bookkeeping.
                lock (imapSessionLockObj)
                {
                    client = new EvbeDex.IMAPClient.IMAPClient(imapAccount.ServerAddress, imapAccount.ServerPort);
                    client.UseSSL = imapAccount.UseSsl;

                    if (!client.Connect())
                    {
                        return false;
                    }
                    if (!client.Authenticate(imapAccount.Username, imapAccount.Password))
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
                // error connecting
            }

            return false;
        }

        private void ProcessImapUser(UserCacheItem imapUserItem, string imapRetrievalPath)
        {
            // An empty account id makes the session run all of the user's accounts.
            ProcessImapUser(imapUserItem, imapRetrievalPath, String.Empty);
        }

        private void ProcessImapUser(UserCacheItem imapUserItem, string imapRetrievalPath, string imapAccountGuid)
        {
            imapRetrievalSession_logEvent(String.Format("Starting processing for {0}@{1}", imapUserItem.userName, imapUserItem.domainName));

            string userEmailAddress = String.Format("{0}@{1}", imapUserItem.userName, imapUserItem.domainName).Trim().ToLowerInvariant();

            User user = null;
            // An unknown user or one with no IMAP accounts passes 0 to UpdateCache for that
            // address and gets no session.
            if (!mailman.GetUser(imapUserItem.domainName, imapUserItem.userName, out user))
            {
                mailman.imapRetrievalUserCache.UpdateCache(userEmailAddress, 0);
                return;
            }

            if (user.imapAccountCollection.Count == 0)
            {
                mailman.imapRetrievalUserCache.UpdateCache(userEmailAddress, 0);
                return;
            }
            ImapRetrievalSession session;
            lock (imapSessionLockObj)
            {
                // A stopped session is dropped so a fresh one replaces it; a running one is left
                // alone and the user is skipped this pass.
                if (imapSessionDict.ContainsKey(userEmailAddress))
                {
                    session = imapSessionDict[userEmailAddress];
                    if (!session.IsRunning)
                        imapSessionDict.Remove(userEmailAddress);
                }
                if (!imapSessionDict.ContainsKey(userEmailAddress))
                {
                    session = new ImapRetrievalSession(userEmailAddress, imapUserItem.userName, imapUserItem.domainName);
                    session.imapRetrievalFolderPath = imapRetrievalPath;
                    // The completion handler removes this entry from the dictionary, and the log
                    // handler routes session logs to this manager's log.
                    session.sessionCompletionEvent += new ImapRetrievalSessionCompletedDelegate(imapRetrievalSession_sessionCompletionEvent);
                    session.logEvent += new ImapRetrievalSessionLogDelegate(imapRetrievalSession_logEvent);
                    // Stored before the session starts, so the completion handler can find the
                    // entry to remove.
                    imapSessionDict[userEmailAddress] = session;

                    if (String.IsNullOrEmpty(imapAccountGuid))
                        session.Run();
                    else
                        session.RunSingle(imapAccountGuid);
                }
            }
        }

        /// <summary>
        /// Messages are dropped when no log is set.
        /// </summary>
        private void imapRetrievalSession_logEvent(string logText)
        {
            if (this.log != null)
            {
                log.Add(logText, LogLevels.Detailed);
            }
        }

        private void imapRetrievalSession_sessionCompletionEvent(string emailAddress)
        {
            lock (imapSessionLockObj)
            {
                // Normalised the same way as the keys stored in ProcessImapUser, so a differently
                // cased address still matches.
                string hashKey = emailAddress.Trim().ToLowerInvariant();
                if (imapSessionDict.ContainsKey(hashKey))
                    imapSessionDict.Remove(hashKey);
            }

            imapRetrievalSession_logEvent(String.Format("Finished processing for {0}", emailAddress));
        }
    }
}
