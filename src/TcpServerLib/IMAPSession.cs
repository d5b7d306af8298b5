/*
 * Runs one IMAP connection. It greets the client, splits each received line into tag, command and
 * arguments, sends the command to a handler that checks the session state, and writes tagged and
 * untagged replies back to the socket. Input arrives either through the blocking StartProcessing
 * loop or through ProcessAsyncData; commands from ProcessAsyncData and the background FETCH and
 * UID threads all lock AsyncLockObj. LOGIN acquires a MailboxManager that the shutdown code saves
 * and releases. SELECT and EXAMINE set the mailbox that FETCH, STORE, SEARCH, COPY and EXPUNGE
 * work on and that pushes IDLE updates back through delegates.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Diagnostics;
using TcpServerLib;
using ZallaLio.Config;
using ZallaLio.Config.Security;
using EvbeDex.Common.Utilities;
using EvbeDex.ZallaLio.MailStore.Security;
using ZallaLio.Config.Logging;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.Common;

namespace TcpServerLib
{
    /// <summary>
    /// IMAPSession - Peforms all of the IMAP protocol communication
    /// </summary>
    public class IMAPSession : TcpSession
    {
        /// <summary>
        /// One count shared by every session in the process. Only the isIdling setter changes it,
        /// using Interlocked. CAPABILITY and IDLE compare it with the configured
        /// imapIdleConnections limit to decide whether another session may idle.
        /// </summary>
        private static int idleImapCount = 0; //static count to keep track of how many connections are in IDLE state
        #region Class Members
        /// <summary>
        /// Process-wide mail store object from Mailman.Get(). It supplies settings, users, domains,
        /// logins, mailbox access and statistics for every handler in the session.
        /// </summary>
        private Mailman mailman;
        /// <summary>
        /// Set only by ValidateUser after a successful login and null before that, which several
        /// handlers test. Both shutdown paths save it, free its memory and release this session's
        /// access.
        /// </summary>
        private MailboxManager mailboxManager;
        /// <summary>
        /// Backing field of selectedMailbox. The idle callbacks use it directly to detach
        /// themselves, which skips the setter's attach logic.
        /// </summary>
        private Mailbox _selectedMailbox;
        /// <summary>
        /// Moves from NonAuthenticated to Authenticated on LOGIN, to Selected on SELECT or EXAMINE,
        /// back to Authenticated on CLOSE, and to Logout on LOGOUT. Each handler checks it before
        /// doing any work.
        /// </summary>
        private IMAP.ServerStateType serverState = IMAP.ServerStateType.NonAuthenticated;
        /// <summary>
        /// True when the selected mailbox was opened by EXAMINE or is a shared folder without full
        /// permission. STORE, EXPUNGE and CLOSE consult it before changing anything.
        /// </summary>
        private bool isMailboxReadOnly = false;
        /// <summary>
        /// Counts every BadCommand call in this session. Reaching imapMaxBadCommands ends the
        /// session.
        /// </summary>
        private int badCommandCount = 0;
        /// <summary>
        /// Environment.TickCount, in milliseconds, at the last client activity. The read loop,
        /// CheckAndPerformTimeOut and the idle callbacks compare it with commandTimeout.
        /// </summary>
        private int lastCommandTime = 0;
        private string userName = "";
        /// <summary>
        /// Milliseconds of silence allowed before the session is dropped. The constructor
        /// overwrites this default from the imapCommandIdleTimeoutInMinutes setting.
        /// </summary>
        private int commandTimeout = 1800000; // 30 minutes
        private bool _isIdling = false;
        /// <summary>
        /// Tag of the IDLE command. EndIDLE echoes it when DONE arrives, because DONE itself
        /// carries no tag.
        /// </summary>
        private string idleTag = "";
        /// <summary>
        /// asyncIdList, asyncItemList, asyncTag and asyncArgsText carry a command's inputs to a
        /// background thread. A ThreadStart method takes no arguments, so the inputs must sit in
        /// fields.
        /// </summary>
        private MessageID[] asyncIdList;
        private string[] asyncItemList;
        private string asyncTag = "";
        private string asyncArgsText = "";
        /// <summary>
        /// Last EXISTS and RECENT counts reported for the selected mailbox. SELECT seeds them, and
        /// NOOP reports a count only when it differs. The value -1 means nothing has been reported
        /// yet.
        /// </summary>
        private int currentSelectedMailboxCount = -1;
        private int currentSelectedMailboxRecent = -1;
        /// <summary>
        /// Set by BadCommand when the limit is reached, by the read loop after LOGOUT, and by a
        /// failing background FETCH. The read loop and CheckAndPerformTimeOut end the session once
        /// it is true.
        /// </summary>
        private bool quit = false;
        /// <summary>
        /// Lazily filled caches behind the User and Domain properties, loaded on first use after
        /// login.
        /// </summary>
        private User user;
        private Domain domain;
        /// <summary>
        /// Per-session usage statistics. SetStatsUser points them at the logged-in user and domain,
        /// and EndAsyncProcessing flushes them with DoFinalReport.
        /// </summary>
        public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.Imap_Bandwidth, UserStatType.Imap_Bandwidth);
        public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.Imap_BadCommands, UserStatType.Imap_BadCommands);
        public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.Imap_Terminations, UserStatType.Imap_Terminations);

        //SM-15253
        private string domainName = "";

        /// <summary>
        /// Stops ReportNewConnection from counting the same session more than once.
        /// </summary>
        private bool newDomainAndUserConnectionReported = false;

        /// <summary>
        /// Makes each command from ProcessAsyncData and each background FETCH or UID thread run to
        /// completion before the next one starts on this session.
        /// </summary>
        public object AsyncLockObj = new object(); //Used for async commands
        #endregion

        #region Bandwidth Usage Reporting
        /// <summary>
        /// Override that receives a byte count for this session. It adds the count to the bandwidth
        /// stat and, when mailman.IsEnterprise, to the IMAP In Bandwidth performance counter.
        /// </summary>
        protected override void ReportBandwidth(int bandwidthUsage)
        {
            this.bandwidthStat.UpdateStat(bandwidthUsage);
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("IMAP In Bandwidth", bandwidthUsage);
            }
        }
        #endregion

        #region SessionTermination Stats Reporting
        /// <summary>
        /// Counts one forced end of session: inactivity in the read loop, inactivity in
        /// CheckAndPerformTimeOut, or too many bad commands in BadCommand.
        /// </summary>
        private void ReportTermination()
        {
            this.terminationStat.UpdateStat(1);
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("IMAP Terminations");
            }
        }

        /// <summary>
        /// Takes the full login address, derives the domain with Parser.StripDomain, and points all
        /// three session stats at that user and domain pair. LOGIN calls it only after validation
        /// succeeds.
        /// </summary>
        public void SetStatsUser(string user)
        {
            string domain = Parser.StripDomain(user);
            this.bandwidthStat.SetUserAndDomainToReportTo(user, domain);
            this.badCommandStat.SetUserAndDomainToReportTo(user, domain);
            this.terminationStat.SetUserAndDomainToReportTo(user, domain);
        }
        #endregion

        #region Class Properties
        /// <summary>
        /// Gets if the current IMAP connection is in an idle state
        /// </summary>
        private bool isIdling
        {
            get
            {
                return _isIdling;
            }
            set
            {
                // The shared counter moves only on a real change, so setting the same value twice
                // does not count a session twice. Interlocked keeps the updates that other
                // sessions make at the same time from being lost.
                if (_isIdling != value)
                {
                    if (!value)
                        Interlocked.Decrement(ref idleImapCount);
                    else
                        Interlocked.Increment(ref idleImapCount);
                }
                _isIdling = value;
            }
        }

        /// <summary>
        /// Gets the selected mailbox of the IMAP connection
        /// </summary>
        private Mailbox selectedMailbox
        {
            get
            {
                return _selectedMailbox;
            }
            set
            {
                // Detaches this session's callbacks from the previous mailbox before switching.
                // Removing a newly built delegate works because delegates compare equal when they
                // wrap the same method on the same instance. Assigning null therefore stops all
                // idle notifications to this session.
                if (_selectedMailbox != null)
                {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                    _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                    _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                }
                _selectedMailbox = value;

                // Callbacks are attached only while the imapIdle setting is on. With IDLE
                // disabled, no mailbox calls back into this session.
                if (_selectedMailbox != null && ((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdle)
                {
                    _selectedMailbox.AddIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                    _selectedMailbox.AddIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                    _selectedMailbox.AddIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                }
            }
        }

        /// <summary>
        /// Gets the user of the current IMAP connection
        /// </summary>
        private User User
        {
            get
            {
                // Loads the user record on first use and keeps it for the rest of the session. The
                // lookup uses userName, so it only gives a meaningful result after LOGIN has set
                // that name.
                if (this.user == null)
                    this.mailman.GetUser(this.userName, out this.user);

                return this.user;
            }
        }

        /// <summary>
        /// Gets the domain of the current IMAP connection
        /// </summary>
        private Domain Domain
        {
            get
            {
                // Loads the domain by the name derived from the login address on first use and
                // caches it, like the User property.
                if (this.domain == null)
                    this.mailman.GetDomain(this.DomainName, out this.domain);

                return this.domain;
            }
        }

        /// <summary>
        /// Gets the name of the client account
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
        }

        /// <summary>
        /// Gets the domain name of the client account
        /// </summary>
        private string DomainName
        {
            get
            {
                // Derived from userName with Parser.StripDomain. It is cached only once non-empty,
                // so an empty result is recomputed on the next access.
                if (this.domainName.Length == 0)
                    this.domainName = Parser.StripDomain(this.userName);

                return this.domainName;
            }
        }
        #endregion

        /// <summary>
        /// Sets up the IMAP session
        /// </summary>
        /// <param name="sessionSettings">The IMAPSessionSettings object containing specific settings info for the IMAP connection</param>
        public IMAPSession(TcpSessionSettings sessionSettings) : base(sessionSettings)
        {
            this.mailman = Mailman.Get();
            // The setting is in minutes and the field in milliseconds. For example, 30 minutes
            // becomes 30 * 60000 = 1,800,000 ms.
            this.commandTimeout = ((GlobalMailSettingsData)this.mailman.settings).IMAPSettings.imapCommandIdleTimeoutInMinutes * 60000;
            string imapBanner = ((GlobalMailSettingsData)this.mailman.settings).IMAPSettings.imapBanner;
            // ReplaceBannerVariables rewrites the configured banner for this connection. The
            // greeting then goes out before any command is read, for example "* OK mail ready" for
            // the banner "mail ready".
            ReplaceBannerVariables(ref imapBanner, sessionSettings);
            this.SendData(string.Format("* OK {0}\r\n", imapBanner));
            if (this.mailman.IsEnterprise)
            {
                // Counts the new connection on the enterprise performance counter; the login
                // statistics are recorded separately by ReportNewConnection.
                PerfCounterHelper.IncrementCounter("IMAP New Connections");
            }
        }

        #region Class Control Methods
        /// <summary>
        /// Starts the thread to process the client command connection
        /// </summary>
        public override void StartAsyncProcessing()
        {
            // Entry point for event-driven mode. It only resets the state, logs, and raises the
            // opened event. Commands then arrive through ProcessAsyncData, and timeouts are
            // checked through CheckAndPerformTimeOut.
            this.serverState = IMAP.ServerStateType.NonAuthenticated;
            if (this.log != null)
                this.log.Add(string.Format("[{0}][{1}] connected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
            if (this.clientConnectionOpenedEvent != null)
                this.clientConnectionOpenedEvent(this.sessionID);
            // Starts the inactivity clock at connect time, so a client that never sends a command
            // still times out.
            this.lastCommandTime = Environment.TickCount;
        }

        /// <summary>
        /// Ends the thread to process the client command by cleaning up resources
        /// </summary>
        public override void EndAsyncProcessing()
        {
            // Teardown for event-driven mode. It does the same work as the finally block of
            // StartProcessing and adds the final statistics flush at the end.
            if (this.clientConnectionClosedEvent != null)
                this.clientConnectionClosedEvent(this.sessionID);
            this.clientSocket.Close();
            if (this.mailboxManager != null)
            {
                try
                {
                    // Unhooked before the manager is released, so the manager stops pinging a
                    // closed session. Failures here are ignored so the rest of the cleanup still
                    // runs.
                    this.mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);
                }
                catch
                {
                }

                // Save, then FreeMemory, then ReleaseAccess for this sessionID, in that order.
                // This pairs with the RequestMailbox call that ValidateUser made at login.
                this.mailboxManager.Save();
                this.mailboxManager.FreeMemory();
                this.mailboxManager.ReleaseAccess(this.sessionID);
            }
            if (this.log != null)
                this.log.Add(string.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
            // Clearing isIdling decrements the shared idle count, and clearing the mailbox
            // detaches the idle callbacks. A closed session therefore neither holds an idle slot
            // nor receives updates.
            this.isIdling = false;
            this.selectedMailbox = null;

            // Sends the totals gathered during the session once it is over.
            this.terminationStat.DoFinalReport();
            this.badCommandStat.DoFinalReport();
            this.bandwidthStat.DoFinalReport();
        }


        /// <summary>
        /// Processes all of the commands sent by client
        /// </summary>
        public override void StartProcessing()
        {
            try
            {
                // Blocking mode. The loop polls the socket, handles whatever lines arrive, and
                // leaves on disconnect, LOGOUT, the bad-command limit or inactivity. The finally
                // block does the teardown however the loop ends.
                this.quit = false;

                this.serverState = IMAP.ServerStateType.NonAuthenticated;
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] connected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);

                this.lastCommandTime = Environment.TickCount;
                // Connected reflects the last socket operation, so a dropped client is noticed
                // through a failed read or the inactivity timeout.
                while (this.clientSocket.Connected)
                {
                    if (this.clientSocket.Available > 0)
                    {
                        string line;
                        // Reads one line, using commandTimeout as its limit.
                        ReadLineFromSocket(this.commandTimeout, out line);

                        if (line != null)
                        {
                            // One read can hold several commands. The trailing CRLF is dropped,
                            // inner CRLFs become CR, and the text is split on CR. For example, "a1
                            // NOOP\r\na2 CAPABILITY\r\n" becomes "a1 NOOP" and "a2 CAPABILITY",
                            // each processed in turn.
                            if (line.EndsWith("\r\n"))
                                line = line.Substring(0, line.Length - 2);
                            string s = line.Replace("\r\n", "\r");
                            foreach (string txt in s.Split('\r'))
                            {
                                // Observers see every raw command line before it is parsed,
                                // including LOGIN lines with their passwords.
                                if (this.clientCommandEvent != null)
                                    this.clientCommandEvent(this.sessionID, txt);
                                string tag, command, argsText;
                                // A bare DONE has no space, so ParseCommand returns an empty tag
                                // and command. The check below restores the command name so an
                                // active IDLE can end.
                                ParseCommand(txt, out tag, out command, out argsText);
                                if (txt.ToUpperInvariant() == "DONE")
                                    command = "DONE";
                                ProcessCommand(tag, command, argsText);

                                // LOGOUT marks the session to finish once the current batch of
                                // lines has been handled.
                                if (command.ToUpperInvariant() == "LOGOUT")
                                    quit = true;
                            }
                            if (quit)
                                break;
                        }
                        else
                        {
                            // A null line is reported through errorEvent, but the loop carries on.
                            if (this.errorEvent != null)
                                this.errorEvent(new Exception("Client command is null. connectedIP = " + this.connectedIP));
                        }
                        // Any received data, even a read that produced nothing, resets the
                        // inactivity clock.
                        this.lastCommandTime = Environment.TickCount;
                    }
                    else
                    {
                        // Check for command timeout
                        if (Environment.TickCount > (this.lastCommandTime + this.commandTimeout))
                        {
                            // With the default 1,800,000 ms, more than 30 minutes without data
                            // since lastCommandTime sends this sign-off, counts a termination and
                            // ends the loop.
                            this.SendData("* Session timeout, Server signing off\r\n");
                            this.ReportTermination();
                            break;
                        }

                        // The short sleep keeps the poll from spinning the CPU while nothing is
                        // available.
                        Thread.Sleep(30);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the session. It is reported and logged with its stack trace
                // before the finally block cleans up.
                if (this.errorEvent != null)
                    this.errorEvent(e);
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, e.Message, e.StackTrace), LogLevels.Exception);
            }
            finally
            {
                // Same teardown as EndAsyncProcessing without the final statistics flush.
                if (this.clientConnectionClosedEvent != null)
                    this.clientConnectionClosedEvent(this.sessionID);
                this.clientSocket.Close();
                if (this.mailboxManager != null)
                {
                    try
                    {
                        this.mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);
                    }
                    catch
                    {
                    }

                    this.mailboxManager.Save();
                    this.mailboxManager.FreeMemory();
                    this.mailboxManager.ReleaseAccess(this.sessionID);
                }
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
                this.isIdling = false;
                this.selectedMailbox = null;
            }
        }

        /// <summary>
        /// Checks to see if the user is idling. If not the session is ended
        /// </summary>
        /// <returns></returns>
        public override bool CheckAndPerformTimeOut()
        {
			// Returns true when the session should end. That happens on inactivity, after sending
			// the sign-off and counting a termination, or when a command set quit.
			if (Environment.TickCount > (this.lastCommandTime + this.commandTimeout))
			{
				this.SendData("* Session timeout, Server signing off\r\n");
                ReportTermination();
				return true;
			}
			return this.quit;
        }

        public override bool ProcessAsyncData(byte[] memStream)
        {
            // Any incoming data refreshes the inactivity clock before it is parsed.
            this.lastCommandTime = Environment.TickCount;

            string tag, command, argsText;
            // The bytes are decoded with Encoding.Default and split into lines exactly as in
            // StartProcessing.
            string line = Encoding.Default.GetString(memStream);

            if (line.EndsWith("\r\n"))
                line = line.Substring(0, line.Length - 2);
            string s = line.Replace("\r\n", "\r");
            foreach (string txt in s.Split('\r'))
            {
                ParseCommand(txt, out tag, out command, out argsText);
                if (txt.ToUpperInvariant() == "DONE")
                    command = "DONE";
                if (this.log != null)
                {
                    // For LOGIN the last space-separated token is masked before logging, so "a1
                    // LOGIN bob secret" is logged as "a1 LOGIN bob XXXX".
                    if (command.ToUpperInvariant() == "LOGIN")
                    {
                        //Don't log the password for the login command.
                        string[] args = txt.Split(' ');
                        args[args.Length - 1] = "XXXX";
                        string txtForLog = String.Join(" ", args);
                        this.log.Add(string.Format("[{0}][{1}] command: {2}", this.connectedIP, this.sessionID, txtForLog), LogLevels.Detailed);
                    }
                    else
                    {
                        this.log.Add(string.Format("[{0}][{1}] command: {2}", this.connectedIP, this.sessionID, txt), LogLevels.Detailed);
                    }
                }
                // Each command runs under AsyncLockObj. The first command that asks for the
                // session to end returns at once, and any remaining lines in the chunk are not
                // processed.
                lock (this.AsyncLockObj)
                {
                    if (this.ProcessAsyncCommand(tag, command, argsText))
                        return true;
                }
            }

            // False means the session stays open for more data.
            return false;
        }

        /// <summary>
        /// Delegate method to remove expunged items from an idling connection
        /// </summary>
        /// <param name="expungedItems">The positions of the expunged items</param>
        /// <returns></returns>
        public bool IdleExpungeDelegate(ArrayList expungedItems)
        {
            // If this throws an exception then the mailbox is probably destroyed and some unsubscribing needs to be done. SM-8914
            try
            {
                // Callback from the selected mailbox after messages are removed. A timed-out
                // session detaches all three callbacks and reports false. Otherwise, while idling
                // with IDLE enabled, it sends one line per removed position; positions 3 and 5
                // give "* 3 EXPUNGE" and "* 5 EXPUNGE".
                if (Environment.TickCount > (this.lastCommandTime + this.commandTimeout))
                {
                    if (_selectedMailbox != null)
                    {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                        _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                        _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                    }
                    return false;
                }

                // Outside IDLE nothing is pushed and the result is still true. Only the timeout
                // branch returns false.
                if (!isIdling || !((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdle) return true;
                ArrayList replies = new ArrayList();
                if (this.selectedMailbox != null)
                {
                    foreach (int removedMsg in expungedItems)
                    {
                        replies.Add(string.Format("* {0} EXPUNGE\r\n", removedMsg.ToString()));
                    }
                }
                // An empty list sends nothing, which is the case when no mailbox is selected.
                this.SendData(replies);
            }
            catch
            {
                // If there are any exceptions this means the mailbox has been closed/destroyed.
                // Need to unsubscribe so the message dispatcher won't keep alerting.

                if (_selectedMailbox != null)
                {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                    _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                    _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                }
            }
            return true;
        }

        /// <summary>
        /// Delegate method to update flags in an idling connection
        /// </summary>
        /// <param name="idList">The message IDs whose flags need updating</param>
        /// <returns></returns>
        public bool IdleStatusDelegate(MessageID[] idList)
        {
            // If this throws an exception then the mailbox is probably destroyed and some unsubscribing needs to be done. SM-8914
            try
            {
                // Receives the IDs of messages whose flags changed. On timeout it detaches the
                // callbacks like the other two and reports false.
                if (Environment.TickCount > (this.lastCommandTime + this.commandTimeout))
                {
                    if (_selectedMailbox != null)
                    {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                        _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                        _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                    }
                    return false;
                }

                if (!isIdling || !((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdle) return true;
                ArrayList replies = new ArrayList();
                // FetchDataItems writes each "* n FETCH (FLAGS ...)" response straight to the
                // client, so replies comes back empty and needs no send.
                this.FetchDataItems(idList, new string[] { "FLAGS" }, out replies);
            }
            catch
            {
                // If there are any exceptions this means the mailbox has been closed/destroyed.
                // Need to unsubscribe so the message dispatcher won't keep alerting.

                if (_selectedMailbox != null)
                {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                    _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                    _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                }
            }
            return true;
        }

        /// <summary>
        /// Delegate method to alert client of new email
        /// </summary>
        /// <returns></returns>
        public bool IdleNewMessageDelegate()
        {
            // If this throws an exception then the mailbox is probably destroyed and some unsubscribing needs to be done. SM-8914
            try
            {
                // Called when new mail reaches the selected mailbox. On timeout it detaches the
                // callbacks and reports false, like the other callbacks.
                if (Environment.TickCount > (this.lastCommandTime + this.commandTimeout))
                {
                    if (_selectedMailbox != null)
                    {
                        _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                        _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                        _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                    }
                    return false;
                }

                // Unlike the other two callbacks, this one does not recheck the IDLE setting. It
                // is only ever attached while that setting is on.
                if (!isIdling) return true;
                ArrayList replies = new ArrayList();
                if (this.selectedMailbox != null)
                {
                    // Sends current totals rather than a difference. A mailbox now holding 12
                    // messages, 2 of them recent, yields "* 12 EXISTS" and "* 2 RECENT".
                    replies.Add(string.Format("* {0} EXISTS\r\n", this.selectedMailbox.MessageArr.Count.ToString()));
                    replies.Add(string.Format("* {0} RECENT\r\n", this.selectedMailbox.GetRecentCount().ToString()));
                }
                this.SendData(replies);
            }
            catch
            {
                // If there are any exceptions this means the mailbox has been closed/destroyed.
                // Need to unsubscribe so the message dispatcher won't keep alerting.

                if (_selectedMailbox != null)
                {
                    _selectedMailbox.RemoveIdleNewMessageDelegate(new ImapIdleNewMessageDelegate(IdleNewMessageDelegate));
                    _selectedMailbox.RemoveIdleExpungeDelegate(new ImapIdleExpungeDelegate(IdleExpungeDelegate));
                    _selectedMailbox.RemoveIdleStatusDelegate(new ImapIdleStatusDelegate(IdleStatusDelegate));
                }
            }
            return true;
        }
        #endregion

        #region Command Processing

        /// <summary>
        /// Handle asynchronous command from the client
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="command">The command</param>
        /// <param name="argsText">The arguments to the command</param>
        private bool ProcessAsyncCommand(string tag, string command, string argsText)
        {
            // Each command is first checked against the IMAP access blacklist for the connected
            // address. A match returns true, which ends the session without any reply.
            if (mailman.settings.AccessManagers_Imap.IsBlackListedNoIncrement(connectedIP))
            {
                return true;
            }
            // An empty line, or a line without a space other than DONE, parses to three empty
            // parts. It sends nothing and only reports the current quit flag.
            if ((tag.Length == 0) && (command.Length == 0) && (argsText.Length == 0))
                return this.quit;

            command = command.ToUpperInvariant();

            // During IDLE only DONE is acted on. Any other command is dropped without a reply.
            if (isIdling)
            {
                if (command.ToUpperInvariant() == "DONE")
                    this.EndIDLE();
                return this.quit;
            }

            // This dispatcher also handles STARTTLS, which ProcessCommand does not. It returns
            // true right after LOGOUT, so the caller stops reading.
            switch (command.ToUpperInvariant())
            {
                case "CAPABILITY":
                    this.CAPABILITY(tag, argsText);
                    break;
                case "NOOP":
                    this.NOOP(tag, argsText);
                    break;
                case "LOGOUT":
                    this.LOGOUT(tag, argsText);
                    return true;
                case "AUTHENTICATE":
                    this.AUTHENTICATE(tag, argsText);
                    break;
                case "LOGIN":
                    this.LOGIN(tag, argsText);
                    break;
                case "SELECT":
                    SELECT(tag, argsText);
                    break;
                case "EXAMINE":
                    this.EXAMINE(tag, argsText);
                    break;
                case "CREATE":
                    this.CREATE(tag, argsText);
                    break;
                case "DELETE":
                    this.DELETE(tag, argsText);
                    break;
                case "RENAME":
                    this.RENAME(tag, argsText);
                    break;
                case "SUBSCRIBE":
                    this.SUBSCRIBE(tag, argsText);
                    break;
                case "UNSUBSCRIBE":
                    this.UNSUBSCRIBE(tag, argsText);
                    break;
                case "LIST":
                    this.LIST(tag, argsText);
                    break;
                case "LSUB":
                    this.LSUB(tag, argsText);
                    break;
                case "STATUS":
                    this.STATUS(tag, argsText);
                    break;
                case "APPEND":
                    this.APPEND(tag, argsText);
                    break;
                case "CHECK":
                    this.CHECK(tag, argsText);
                    break;
                case "CLOSE":
                    this.CLOSE(tag, argsText);
                    break;
                case "EXPUNGE":
                    this.EXPUNGE(tag, argsText);
                    break;
                case "SEARCH":
                    this.SEARCH(tag, argsText);
                    break;
                case "FETCH":
                    this.FETCH(tag, argsText);
                    break;
                case "STORE":
                    this.STORE(tag, argsText);
                    break;
                case "COPY":
                    this.COPY(tag, argsText);
                    break;
                case "UID":
                    this.UID(tag, argsText);
                    break;
                case "STARTTLS":
                    this.STARTTLS(tag, argsText);
                    break;
                case "IDLE":
                    this.IDLE(tag, argsText);
                    break;
                default:
                    // Unknown commands go through BadCommand, which sends this BAD reply or, at
                    // the limit, ends the session. The raw tag, command and arguments are also
                    // passed to serverResponseEvent.
                    this.BadCommand(string.Format("{0} BAD Command does not exist or is not implemented\r\n", tag));
                    if (this.serverResponseEvent != null)
                        this.serverResponseEvent(this.sessionID, tag + ' ' + command + ' ' + argsText);
                    break;
            }
            // True tells ProcessAsyncData to end the session, for example after BadCommand hit its
            // limit.
            return this.quit;
        }

        //SM-8831
        //This method was added because several commands end up here as well as 
        //within ProcessAsyncCommand method.  Reports bad command statistic and also 
        //based on setting will terminate the connection.
        private void BadCommand(string OriginalError)
        {
            // The count and the stat are updated first, so the limit check includes this command.
            // With imapMaxBadCommands set to 5, the fifth bad command sends the closing BAD line
            // instead of OriginalError and sets quit.
            this.badCommandCount++;
            this.badCommandStat.UpdateStat(1);
            if (mailman.IsEnterprise)
            {
                PerfCounterHelper.IncrementCounter("IMAP Bad Commands");
            }
            if (this.badCommandCount >= ((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapMaxBadCommands)
            {
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] Closing transmission channel: too many bad commands", this.connectedIP, this.sessionID), LogLevels.Detailed);
                this.SendData("* BAD Too many bad commands, closing transmission channel\r\n");
                this.ReportTermination();
                this.quit = true;
            }
            else
            {
                SendData(OriginalError);
            }
        }
        /// <summary>
        /// Processes the commands from the client
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="command">The command</param>
        /// <param name="argsText">The arguments to the command</param>
        private void ProcessCommand(string tag, string command, string argsText)
        {
            // Upper-cased once, so the log line and the switch see the same name whatever case the
            // client used.
            command = command.ToUpperInvariant();
            if (this.log != null)
            {
                // Only the command word is logged, never its arguments, so LOGIN passwords do not
                // reach this log.
                if (command != "UID" && command != "NOOP")
                    //SM-15272 too much logging for NOOP and UID. Slows server past a stable point in some cases.
                    this.log.Add(string.Format("[{0}][{1}] command: {2}", this.connectedIP, this.sessionID, command), LogLevels.Detailed);
            }
            // During IDLE, everything except DONE is ignored without a reply, as in
            // ProcessAsyncCommand.
            if (isIdling)
            {
                if (command.ToUpperInvariant() == "DONE")
                    this.EndIDLE();
                return;
            }

            // Blocking-mode dispatcher. Its command list matches ProcessAsyncCommand except
            // STARTTLS, which falls to the BAD default here.
            switch (command.ToUpperInvariant())
            {
                case "CAPABILITY":
                    this.CAPABILITY(tag, argsText);
                    break;
                case "NOOP":
                    this.NOOP(tag, argsText);
                    break;
                case "LOGOUT":
                    this.LOGOUT(tag, argsText);
                    // Returns without further handling. The read loop sets quit itself after
                    // seeing the LOGOUT command name.
                    return;
                case "AUTHENTICATE":
                    this.AUTHENTICATE(tag, argsText);
                    break;
                case "LOGIN":
                    this.LOGIN(tag, argsText);
                    break;
                case "SELECT":
                    this.SELECT(tag, argsText);
                    break;
                case "EXAMINE":
                    this.EXAMINE(tag, argsText);
                    break;
                case "CREATE":
                    this.CREATE(tag, argsText);
                    break;
                case "DELETE":
                    this.DELETE(tag, argsText);
                    break;
                case "RENAME":
                    this.RENAME(tag, argsText);
                    break;
                case "SUBSCRIBE":
                    this.SUBSCRIBE(tag, argsText);
                    break;
                case "UNSUBSCRIBE":
                    this.UNSUBSCRIBE(tag, argsText);
                    break;
                case "LIST":
                    this.LIST(tag, argsText);
                    break;
                case "LSUB":
                    this.LSUB(tag, argsText);
                    break;
                case "STATUS":
                    this.STATUS(tag, argsText);
                    break;
                case "APPEND":
                    this.APPEND(tag, argsText);
                    break;
                case "CHECK":
                    this.CHECK(tag, argsText);
                    break;
                case "CLOSE":
                    this.CLOSE(tag, argsText);
                    break;
                case "EXPUNGE":
                    this.EXPUNGE(tag, argsText);
                    break;
                case "SEARCH":
                    this.SEARCH(tag, argsText);
                    break;
                case "FETCH":
                    this.FETCH(tag, argsText);
                    break;
                case "STORE":
                    this.STORE(tag, argsText);
                    break;
                case "COPY":
                    this.COPY(tag, argsText);
                    break;
                case "UID":
                    this.UID(tag, argsText);
                    break;
                case "IDLE":
                    this.IDLE(tag, argsText);
                    break;
                default:
                    //SM-8831
                    this.BadCommand(string.Format("{0} BAD Command does not exist or is not implemented\r\n", tag));

                    if (this.serverResponseEvent != null)
                        this.serverResponseEvent(this.sessionID, tag + ' ' + command + ' ' + argsText);
                    break;
            }
        }

        /// <summary>
        /// STARTTLS command logic. Changes the connection to SSL and requires authentication has not already occurred
        /// </summary>
        /// <param name="tag">Tag associated with the command</param>
        /// <param name="argsText">Arguments passed in</param>
        private void STARTTLS(string tag, string argsText)
        {
            // Refused in the Authenticated state and on a connection that is already TLS. Both
            // refusals count as bad commands.
            if (this.serverState == IMAP.ServerStateType.Authenticated)
            {
                this.BadCommand(string.Format("{0} BAD STARTTLS invalid when authenticated\r\n", tag));
                return;
            }

            if (this.isSSL)
            {
                this.BadCommand(string.Format("{0} BAD Session is already TLS\r\n", tag));
                return;
            }

            // The OK is sent over the plain connection before conversion. The client starts the
            // TLS handshake only after it reads this line.
            this.SendData(tag + " OK Start TLS negotiation" + "\r\n");

            try
            {
                // On success isSSL is set, which also drops STARTTLS from later CAPABILITY
                // replies. On failure the exception is only logged and isSSL stays false.
                this.convertToSSL(this.sslSetting);
                this.isSSL = true;
            }
            catch (Exception ex)
            {
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] Exception negotiating TLS session: {2}", this.connectedIP, this.sessionID, ex.ToString()), LogLevels.Exception);
            }
        }

        /// <summary>
        /// Implements the CAPABILITY command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void CAPABILITY(string tag, string argsText)
        {
            string idle = "";
            // IDLE is advertised only when enabled and fewer sessions than imapIdleConnections are
            // idling. STARTTLS is advertised only on a non-TLS connection whose sslSetting type is
            // "TLS". With both, the line is "* CAPABILITY IMAP4 IDLE STARTTLS IMAP4rev1".
            if (((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdle && idleImapCount < ((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdleConnections) idle = " IDLE";
            string startTlsString = this.isSSL || this.sslSetting == null || this.sslSetting.Type != "TLS" ? "" : " STARTTLS";
            this.SendData("* CAPABILITY IMAP4" + idle + startTlsString + " IMAP4rev1\r\n");
            this.SendData(tag + " OK CAPABILITY completed\r\n");
        }

        /// <summary>
        /// Implements the NOOP command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void NOOP(string tag, string argsText)
        {
            ArrayList replies = new ArrayList();
            // Reports changes since the last report. A count is sent only when it is above zero
            // and differs from the cached value, and it is then cached. If SELECT saw 10 messages
            // and two arrive, NOOP sends "* 12 EXISTS"; a second NOOP sends only the tagged OK.
            if (this.selectedMailbox != null)
            {
                int newCount = this.selectedMailbox.MessageArr.Count;
                if (newCount > 0 && newCount != this.currentSelectedMailboxCount)
                {
                    replies.Add(string.Format("* {0} EXISTS\r\n", newCount));
                    this.currentSelectedMailboxCount = newCount;
                }
                int newRecentCount = this.selectedMailbox.GetRecentCount();
                if (newRecentCount > 0 && newRecentCount != this.currentSelectedMailboxRecent)
                {
                    replies.Add(string.Format("* {0} RECENT\r\n", this.selectedMailbox.GetRecentCount()));
                    this.currentSelectedMailboxRecent = newRecentCount;
                }
            }
            // The tagged OK always comes last, even when no mailbox is selected.
            replies.Add(tag + " OK NOOP completed\r\n");
            this.SendData(replies);
        }

        /// <summary>
        /// Implements the LOGOUT command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void LOGOUT(string tag, string argsText)
        {
            string OKreply = tag + " OK LOGOUT completed\r\n";

            // Saves the user's mailbox state under the manager's lock before replying, so stored
            // flag changes reach storage before the connection closes.
            if (this.mailboxManager != null)
            {
                lock (this.mailboxManager)
                {
                    this.mailboxManager.Save();
                }
            }
            // From here on, every state-checked command is refused.
            this.serverState = IMAP.ServerStateType.Logout;

            try
            {
                // BYE and the tagged OK go out in one write. A send failure is ignored because the
                // caller ends the session next in either case.
                this.SendData("* BYE IMAP4rev1 Server logging out\r\n" + OKreply);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Implements the AUTHENTICATE command.
        /// This version does not accept any authentication methods, so it is always set to fail.
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void AUTHENTICATE(string tag, string argsText)
        {
            // No mechanism is supported. In the non-authenticated state the reply is always NO; in
            // any other state the command counts as bad.
            if (this.serverState != IMAP.ServerStateType.NonAuthenticated)
            {
                this.BadCommand(string.Format("{0} BAD AUTHENTICATE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            this.SendData(tag + " NO AUTHENTICATE\r\n");
        }

        /// <summary>
        /// Implements the LOGIN command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void LOGIN(string tag, string argsText)
        {
            string[] arguments;
            string userName, password;
            IMAP.CommandReplyType loginReplyType;
            string rejectionString;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.NonAuthenticated)
            {
                this.BadCommand(string.Format("{0} BAD LOGIN not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            // Needs exactly two atoms or quoted strings, and a parenthesized list in either place
            // is rejected. Every token ParseArgumentsLine yields has at least one character, which
            // the [0] tests rely on.
            if ((!bResult) || (arguments.Length != 2) || ((arguments[0][0] == '(') || (arguments[1][0] == '(')))
            {
                this.BadCommand(tag + " BAD invalid arguments\r\n");
                return;
            }

            userName = this.CleanQuotedString(arguments[0]);
            // Quoted arguments lose their quotes and escapes here, so a password may contain
            // spaces when sent quoted.
            password = this.CleanQuotedString(arguments[1]);
            //SM-15273 strip out invalid characters from usernames
            userName = userName.Replace("/", "@").Replace("%", "@"); //Some clients use one of these as the delimiter
            // Logins such as "bob/site" or "bob%site" are read as "bob@site". A name with no @
            // gets the domain bound to the local IP the client reached, so "bob" becomes "bob@"
            // plus that domain's name. If no domain matches, the bare name is validated as it is.
            if (userName.IndexOf("@") == -1)
            {
                //SM-10991 If username does not contain the domain try to get it using connection info
                Domain dom = this.mailman.GetDomainByIP(this.localIP);
                if (dom != null)
                    userName = string.Format("{0}@{1}", userName, dom.name);
            }
            // ValidateUser also acquires the mailbox manager. The user name, state and stats are
            // set only after it reports OK.
            loginReplyType = this.ValidateUser(userName, password, out rejectionString);
            if (loginReplyType == IMAP.CommandReplyType.OK)
            {
                this.userName = userName;
                this.serverState = IMAP.ServerStateType.Authenticated;

                // Counts the connection once per session, before the stats are pointed at the
                // user.
                this.ReportNewConnection();

                this.SetStatsUser(this.userName);
                this.SendData(tag + " OK LOGIN completed\r\n");
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] {2} logged in", this.connectedIP, this.sessionID, this.userName), LogLevels.Normal);
                if (this.clientConnectionLoginEvent != null)
                    this.clientConnectionLoginEvent(this.sessionID, this.userName, this.connectedIP);
            }
            else
            {
                // A failure replies with the reply type and the reason, for example "a1 NO LOGIN
                // bad username or password". The state stays NonAuthenticated, so the client may
                // try again.
                this.SendData(string.Format("{0} {1} LOGIN {2}\r\n", tag, loginReplyType.ToString(), rejectionString));
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] {2} login failed", this.connectedIP, this.sessionID, this.userName), LogLevels.Normal);
            }
        }

        /// <summary>
        /// Increment the user stat for login but only if it has not been done before
        /// </summary>
        private void ReportNewConnection()
        {
            try
            {
                if (this.newDomainAndUserConnectionReported) //only report this the first time user logs on
                    return;

                this.newDomainAndUserConnectionReported = true;

                // Adds one new connection to both the domain and the user statistics. Any failure
                // is swallowed so the login still completes.
                string domain = Parser.StripDomain(this.userName);
                this.mailman.AddDomainStat(domain, DomainStatType.Imap_NewConnections, 1);
                this.mailman.AddUserStat(this.userName, UserStatType.Imap_NewConnections, 1);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Implements the SELECT command
        /// </summary>
        /// <param name="tag">The tag associated with the command</param>
        /// <param name="argsText">Arguments for the SELECT command</param>
        private void SELECT(string tag, string argsText)
        {
            // Capacity 7 matches the most lines this reply can hold: EXISTS, RECENT, UNSEEN,
            // UIDVALIDITY, FLAGS, PERMANENTFLAGS and the tagged OK.
            ArrayList replies = new ArrayList(7);
            // The current mailbox is dropped, and Selected falls back to Authenticated, before
            // anything is checked. Even a failed or malformed SELECT therefore leaves no mailbox
            // selected.
            this.selectedMailbox = null;
            if (this.serverState == IMAP.ServerStateType.Selected)
                this.serverState = IMAP.ServerStateType.Authenticated;
            bool bresult;
            string[] arguments;

            bresult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD SELECT not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }

            // Exactly one mailbox name is allowed, quoted or bare, and not a parenthesized list.
            if ((!bresult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD SELECT invalid arguments\r\n", tag));
                return;
            }
            string rejectionString;
            string mailboxName = this.CleanQuotedString(arguments[0]);

            IMAP.MailboxInfo mailboxInfo;
            // readOnly is passed as false, but SelectMailbox may still mark the session read-only
            // for a shared folder without full permission.
            IMAP.CommandReplyType replyType = SelectMailbox(mailboxName, false, out mailboxInfo, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.serverState = IMAP.ServerStateType.Selected;
                // Seeds the NOOP change tracking with the counts just reported, so the next NOOP
                // only reports real changes.
                this.currentSelectedMailboxCount = mailboxInfo.numExists;
                this.currentSelectedMailboxRecent = mailboxInfo.numRecent;

                replies.Add(string.Format("* {0} EXISTS\r\n", mailboxInfo.numExists));
                replies.Add(string.Format("* {0} RECENT\r\n", mailboxInfo.numRecent));

                // UNSEEN is sent only when some message is unseen, that is when firstUnseen is a
                // position above zero.
                if (mailboxInfo.firstUnseen > 0)
                    replies.Add(string.Format("* OK [UNSEEN {0}] Message {0} is first unseen\r\n", mailboxInfo.firstUnseen));

                replies.Add(string.Format("* OK [UIDVALIDITY {0}] UIDs valid\r\n", mailboxInfo.uidValidityStr));
                replies.Add(string.Format("* FLAGS ({0})\r\n", mailboxInfo.flagsStr));

                if (mailboxInfo.permanentFlagsStr.Length > 0)
                    replies.Add(string.Format("* OK [PERMANENTFLAGS ({0})]\r\n", mailboxInfo.permanentFlagsStr));
                replies.Add(tag + " OK [READ-WRITE] SELECT completed\r\n");

                this.SendData(replies);
            }
            else
            {
                this.SendData(string.Format("{0} {1} SELECT {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the EXAMINE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void EXAMINE(string tag, string argsText)
        {
            ArrayList replies = new ArrayList(7);
            // Same flow as SELECT but with readOnly true, so the session becomes read-only and the
            // reply says READ-ONLY. The NOOP tracking counts are not reseeded here.
            this.selectedMailbox = null;
            if (this.serverState == IMAP.ServerStateType.Selected)
                this.serverState = IMAP.ServerStateType.Authenticated;
            string rejectionString;
            string[] arguments;
            string mailboxName;
            IMAP.CommandReplyType replyType;
            IMAP.MailboxInfo mailboxInfo;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD EXAMINE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }

            if ((!bResult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(tag + " BAD EXAMINE invalid arguments\r\n");
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            replyType = this.SelectMailbox(mailboxName, true, out mailboxInfo, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.serverState = IMAP.ServerStateType.Selected;

                replies.Add(string.Format("* {0} EXISTS\r\n", mailboxInfo.numExists));
                replies.Add(string.Format("* {0} RECENT\r\n", mailboxInfo.numRecent));

                if (mailboxInfo.firstUnseen > 0)
                    replies.Add(string.Format("* OK [UNSEEN {0}] Message {0} is first unseen\r\n", mailboxInfo.firstUnseen));
                replies.Add(string.Format("* OK [UIDVALIDITY {0}] UIDs valid\r\n", mailboxInfo.uidValidityStr));
                replies.Add(string.Format("* FLAGS ({0})\r\n", mailboxInfo.flagsStr));

                if (mailboxInfo.permanentFlagsStr.Length > 0)
                    replies.Add(string.Format("* OK [PERMANENTFLAGS ({0})]\r\n", mailboxInfo.permanentFlagsStr));

                replies.Add(tag + " OK [READ-ONLY] EXAMINE completed\r\n");
                this.SendData(replies);
            }
            else
            {
                this.SendData(string.Format("{0} {1} EXAMINE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the CREATE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void CREATE(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string rejectionString;
            string[] arguments;
            string mailboxName;
            bool bResult;

            // CREATE and the mailbox commands after it share one pattern: parse, require
            // Authenticated or Selected, check the argument shape, unquote, call the helper, then
            // answer OK or "<tag> <type> <COMMAND> <reason>".
            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD CREATE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD CREATE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            // CreateMailbox refuses certain characters and creates missing parent folders for
            // names with '/'.
            replyType = this.CreateMailbox(mailboxName, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.SendData(tag + " OK CREATE completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} {1} CREATE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the DELETE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void DELETE(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string rejectionString;
            string[] arguments;
            string mailboxName;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD DELETE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }

            if ((!bResult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD DELETE invalid argument\r\n", tag));
                return;
            }

            mailboxName = CleanQuotedString(arguments[0]);
            // DeleteMailbox tries the user's own folders first and then a shared folder of that
            // name.
            replyType = this.DeleteMailbox(mailboxName, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                SendData(tag + " OK DELETE completed\r\n");
            }
            else
            {
                SendData(string.Format("{0} {1} DELETE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the RENAME command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void RENAME(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string rejectionString;
            string existingMailboxName;
            string newMailboxName;
            string[] arguments;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD RENAME not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 2) || ((arguments[0][0] == '(') || (arguments[1][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD RENAME invalid arguments supplied\r\n", tag));
                return;
            }

            existingMailboxName = this.CleanQuotedString(arguments[0]);
            newMailboxName = this.CleanQuotedString(arguments[1]);
            // Both names are unquoted first; renaming a shared folder only changes the user's
            // friendly name for it.
            replyType = this.RenameMailbox(existingMailboxName, newMailboxName, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.SendData(tag + " OK RENAME completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} {1} RENAME {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the SUBSCRIBE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void SUBSCRIBE(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string rejectionString;
            string[] arguments;
            string mailboxName;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD SUBSCRIBE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD SUBSCRIBE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            // Own mailboxes are subscribed through the manager; otherwise the name is tried as a
            // shared folder.
            replyType = this.SubscribeToMailbox(mailboxName, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.SendData(tag + " OK SUBSCRIBE completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} {1} SUBSCRIBE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the UNSUBSCRIBE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void UNSUBSCRIBE(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string rejectionString;
            string[] arguments;
            string mailboxName;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD UNSUBSCRIBE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 1) || ((arguments[0][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD UNSUBSCRIBE invalid arguments\r\n", tag));
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            // Mirror of SUBSCRIBE, clearing the subscription instead of setting it.
            replyType = this.UnsubscribeToMailbox(mailboxName, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                this.SendData(tag + " OK UNSUBSCRIBE completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} {1} UNSUBSCRIBE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the LIST command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void LIST(string tag, string argsText)
        {
            string reference, mailbox;
            string[] arguments;
            ArrayList replies = new ArrayList();
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD LIST not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 2) || ((arguments[0][0] == '(') || (arguments[1][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD LIST invalid arguments\r\n", tag));
                return;
            }

            reference = this.CleanQuotedString(arguments[0]);
            mailbox = this.CleanQuotedString(arguments[1]);
            // LIST and LSUB differ only in the last ListParser argument (false here, true in LSUB)
            // and the completion text. Both need the mailbox manager acquired at login.
            IMAP.ListParser listParser = new IMAP.ListParser(this.userName, this.mailboxManager, false);
            replies = listParser.List(reference, mailbox);
            replies.Add(tag + " OK LIST completed\r\n");
            this.SendData(replies);
        }

        /// <summary>
        /// Ends an idling connection
        /// </summary>
        private void EndIDLE()
        {
            // Leaving IDLE frees the shared slot. The tagged reply reuses the IDLE command's tag
            // saved in idleTag.
            this.isIdling = false;

            this.SendData(this.idleTag + " OK IDLE terminated\r\n");
        }

        /// <summary>
        /// Implements the IDLE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void IDLE(string tag, string argsText)
        {
            // Refused with NO when IDLE is disabled or more sessions than imapIdleConnections are
            // already idling. Otherwise the session enters IDLE and sends a "+" continuation, and
            // no tagged reply follows until DONE.
            if (!((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdle || idleImapCount > ((GlobalMailSettingsData)mailman.settings).IMAPSettings.imapIdleConnections)
            {
                this.SendData(string.Format("{0} NO IDLE not enabled\r\n", tag));
                return;
            }
            this.isIdling = true;
            // Saved for EndIDLE, because the DONE line that ends the idle carries no tag of its
            // own.
            this.idleTag = tag;
            this.SendData("+ idling\r\n");
        }

        /// <summary>
        /// Implements the LSUB command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void LSUB(string tag, string argsText)
        {
            string reference;
            string mailbox;
            string[] arguments;
            ArrayList replies = new ArrayList();
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD LSUB not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 2) || ((arguments[0][0] == '(') || (arguments[1][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD LSUB invalid arguments\r\n", tag));
                return;
            }
            reference = this.CleanQuotedString(arguments[0]);
            mailbox = this.CleanQuotedString(arguments[1]);
            // Same as LIST with the last parser argument set to true.
            IMAP.ListParser listParser = new IMAP.ListParser(this.userName, this.mailboxManager, true);
            replies = listParser.List(reference, mailbox);
            replies.Add(tag + " OK LSUB completed\r\n");
            this.SendData(replies);
        }

        /// <summary>
        /// Implements the STATUS command.
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void STATUS(string tag, string argsText)
        {
            ArrayList replies = new ArrayList();
            IMAP.CommandReplyType replyType;
            string rejectionString, mailboxName, dataItemList, statusResponse;
            string[] arguments;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD STATUS not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            // Needs a mailbox and a parenthesized item list. The outer parentheses are cut off, so
            // "(MESSAGES UNSEEN)" reaches GetMailboxStatus as "MESSAGES UNSEEN".
            if ((!bResult) || (arguments.Length != 2) || (arguments[1][0] != '('))
            {
                this.BadCommand(string.Format("{0} BAD STATUS invalid arguments\r\n", tag));
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            dataItemList = arguments[1].Substring(1, arguments[1].Length - 2);  // Remove paranthases
            replyType = this.GetMailboxStatus(mailboxName, dataItemList, out statusResponse, out rejectionString);
            if (replyType == IMAP.CommandReplyType.OK)
            {
                // The untagged STATUS line and the tagged OK are sent as two separate writes.
                this.SendData(statusResponse + "\r\n");
                this.SendData(tag + " OK STATUS completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} {1} STATUS {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the APPEND command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void APPEND(string tag, string argsText)
        {
            Mailbox mailbox;
            string mailboxName;
            string flagsListStr = "";
            string internalDate = "";
            string literalSizeStr;
            DateTime messageDateTime = System.DateTime.Now;
            string literalStr;
            string[] arguments;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);

            if (this.serverState != IMAP.ServerStateType.Authenticated && this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD APPEND not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            // Accepts 2 to 4 arguments: the mailbox, an optional flag list, an optional date, and
            // last the literal size such as {1200}.
            if ((!bResult) || (arguments.Length < 2) || (arguments.Length > 4))
            {
                this.BadCommand(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                return;
            }

            //Check mailbox size
            if (this.User.maxMailboxSize > 0 && this.mailboxManager.Size / 1024 / 1024 >= this.User.maxMailboxSize)
            {
                // The user limit is in megabytes, computed by dividing Size in bytes by 1024 twice
                // with integer division. So 5,242,880 bytes gives 5, and a limit of 5 is already
                // reached. The check runs before the literal is read, so the client is refused
                // before it sends the message.
                this.SendData(String.Format("{0} BAD APPEND mailbox size limit exceeded\r\n", tag));
                return;
            }

            // The domain limit is compared in kilobytes and rejects only when strictly exceeded.
            // For example, a Size of 10,241,024 bytes is 10,001 KB, which is over a maxSize of
            // 10,000.
            if (this.Domain.settings.maxSize > 0 && this.Domain.Size / 1024 > this.Domain.settings.maxSize)
            {
                this.SendData(String.Format("{0} BAD APPEND domain size limit exceeded\r\n", tag));
                return;
            }

            mailboxName = this.CleanQuotedString(arguments[0]);
            // The last argument is the literal size with its braces removed, so "{1200}" gives
            // "1200".
            literalSizeStr = arguments[arguments.Length - 1].Replace("{", "").Replace("}", "");
            // With three arguments the middle one is a flag list if it starts with '(' and the
            // date otherwise. With four arguments the flags come before the date. Quotes are
            // stripped from the date and parentheses from the flags.
            switch (arguments.Length)
            {
                case 3:
                    if (arguments[1][0] == '(')
                        flagsListStr = arguments[1].Replace("(", "").Replace(")", "");
                    else
                        internalDate = arguments[1].Replace("\"", "");
                    break;
                case 4:
                    flagsListStr = arguments[1].Replace("(", "").Replace(")", "");
                    internalDate = arguments[2].Replace("\"", "");
                    break;
            }
            // A date that cannot be parsed is ignored, and the message keeps the current time set
            // above.
            if (internalDate.Length > 0)
            {
                //SM-11936 Support date with non-US formatting
                try
                {
                    messageDateTime = GetLocalDateTime(internalDate);
                }
                catch
                {
                }
            }
            try
            {
                // A non-numeric size throws and lands in the catch below, which replies BAD. A
                // negative size is rejected directly.
                int litSize = Convert.ToInt32(literalSizeStr);
                if (litSize < 0)
                {
                    this.SendData(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                    return;
                }
                // GetLiteral sends the continuation request and collects the message text. If the
                // client stalls, it returns false.
                if (!GetLiteral(litSize, out literalStr))
                {
                    this.BadCommand(tag + " BAD APPEND could not retrieve literal argument\r\n");
                    return;
                }
                bool appendReadOnly;
                // The target is resolved only after the literal has arrived, so a missing or
                // read-only mailbox is reported once the client has sent the message.
                mailbox = GetMailbox(mailboxName, out appendReadOnly);
                if (mailbox == null)
                {
                    // NO with TRYCREATE tells the client that it may create the mailbox and retry
                    // the append.
                    this.SendData(string.Format("{0} NO [TRYCREATE] APPEND mailbox does not exist\r\n", tag));
                    return;
                }
                if (appendReadOnly)
                {
                    this.BadCommand(string.Format("{0} BAD APPEND mailbox is readonly\r\n", tag));
                    return;
                }

                // The flags text goes to the mailbox as a space-separated string without its
                // parentheses.
                mailbox.AppendMessage(flagsListStr, messageDateTime, literalStr);
                this.SendData(tag + " OK APPEND completed\r\n");
            }
            catch (Exception e)
            {
                this.SendData(string.Format("{0} BAD APPEND invalid arguments\r\n", tag));
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, e.Message, e.StackTrace), LogLevels.Exception);
            }
        }

        private DateTime GetLocalDateTime(string offsetDateTimeStr)
        {
            // Splits at the last space into the date-time text and a zone offset such as "-0500".
            // Text without a space is parsed whole. Only a five-character offset is applied
            // through GetUTCDate; the result then goes through TimeZone.ToLocalTime.
            int spaceIndex = offsetDateTimeStr.LastIndexOf(' ');
            if (spaceIndex == -1)
                return DateTime.Parse(offsetDateTimeStr);
            string dateTimeStr = offsetDateTimeStr.Substring(0, spaceIndex).Trim();
            string timeZoneOffset = offsetDateTimeStr.Substring(spaceIndex).Trim();
            DateTime offsetDateTime = DateTime.Parse(dateTimeStr);
            if (timeZoneOffset.Length == 5)
                offsetDateTime = GetUTCDate(offsetDateTime, timeZoneOffset);
            TimeZone zone = TimeZone.CurrentTimeZone;
            return zone.ToLocalTime(offsetDateTime);
        }

        private DateTime GetUTCDate(DateTime offsetDateTime, string tzOffsetStr)
        {
            // AddDays(0) returns the same instant as a new value.
            DateTime UTCDateTime = offsetDateTime.AddDays(0);
            if (tzOffsetStr.Length != 5)
                return UTCDateTime;
            // A leading '-' means the given time is behind UTC, so the offset is added: "-0500"
            // adds 5 hours and 0 minutes. Any other first character subtracts, so "+0130" takes
            // off 1 hour 30 minutes.
            bool plus = tzOffsetStr[0] == '-';
            // Non-digit characters make int.Parse throw. APPEND catches that and keeps the current
            // time.
            int hourOffset = int.Parse(tzOffsetStr.Substring(1, 2));
            int minOffset = int.Parse(tzOffsetStr.Substring(3, 2));
            if (plus)
            {
                UTCDateTime = UTCDateTime.AddHours(hourOffset);
                UTCDateTime = UTCDateTime.AddMinutes(minOffset);
            }
            else
            {
                UTCDateTime = UTCDateTime.AddHours(-hourOffset);
                UTCDateTime = UTCDateTime.AddMinutes(-minOffset);
            }
            return UTCDateTime;
        }

        /// <summary>
        /// Implements the CHECK command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void CHECK(string tag, string argsText)
        {
            // Valid only with a mailbox selected. Nothing is flushed; the command just answers OK.
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD CHECK not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            this.SendData(tag + " OK CHECK completed\r\n");
        }

        /// <summary>
        /// Implements the CLOSE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void CLOSE(string tag, string argsText)
        {
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD CLOSE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if (argsText.Trim().Length > 0)
            {
                this.BadCommand(string.Format("{0} BAD CLOSE takes no arguments\r\n", tag));
                return;
            }
            // A writable mailbox is expunged and its state saved. The expunge replies are
            // discarded, so CLOSE sends no untagged EXPUNGE lines. A read-only mailbox is closed
            // untouched.
            if (isMailboxReadOnly == false)
            {
                this.DoExpunge();
                this.selectedMailbox.SaveState(true);
            }
            // Clearing the mailbox detaches the idle callbacks, and the state returns to
            // Authenticated.
            this.selectedMailbox = null;
            this.serverState = IMAP.ServerStateType.Authenticated;
            this.SendData(tag + " OK CLOSE completed\r\n");
        }

        /// <summary>
        /// Implements the EXPUNGE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void EXPUNGE(string tag, string argsText)
        {
            ArrayList replies = new ArrayList();
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD EXPUNGE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if (argsText.Trim().Length > 0)
            {
                this.BadCommand(string.Format("{0} BAD EXPUNGE takes no arguments\r\n", tag));
                return;
            }
            // A read-only session counts the attempt as a bad command and removes nothing.
            if (isMailboxReadOnly)
            {
                this.BadCommand(string.Format("{0} BAD EXPUNGE mailbox is read only\r\n", tag));
                return;
            }
            // DoExpunge returns one "* n EXPUNGE" line per removed message, and the tagged OK
            // follows them.
            replies = this.DoExpunge();
            replies.Add(tag + " OK EXPUNGE completed\r\n");
            this.SendData(replies);
        }

        /// <summary>
        /// Implements the SEARCH command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void SEARCH(string tag, string argsText)
        {
            string rejectionString;
            string replyString = "";
            IMAP.CommandReplyType replyType;
            ArrayList replies = new ArrayList();
            ArrayList positions;
            string[] searchExpressions;
            bool bResult;

            // The whole argument text becomes the search keys, so "UNSEEN FROM bob" gives three
            // tokens.
            bResult = ParseArgumentsLine(argsText, out searchExpressions);
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD SEARCH not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || searchExpressions.Length < 1)
            {
                this.BadCommand(tag + " BAD SEARCH invalid arguments\r\n");
                return;
            }
            MailboxAnalyzer mailboxAnalyzer = new MailboxAnalyzer();
            // DoSearch returns the matching MessageIDs, or false with a reason that is sent back
            // as BAD.
            bResult = mailboxAnalyzer.DoSearch(this.selectedMailbox, searchExpressions, -1, -1, out positions, out rejectionString);
            if (bResult)
            {
                replyType = IMAP.CommandReplyType.OK;
            }
            else
            {
                replyType = IMAP.CommandReplyType.BAD;
            }
            if (replyType == IMAP.CommandReplyType.OK)
            {
                // Results are reported as sequence positions, so matches at positions 2 and 7 give
                // "* SEARCH 2 7". With no matches only the tagged OK is sent.
                if (positions.Count > 0)
                {
                    replyString = "* SEARCH";
                    foreach (MessageID messageId in positions)
                    {
                        replyString = replyString + " " + messageId.Position.ToString();
                    }
                    replyString += "\r\n";
                    replies.Add(replyString);
                }
                replies.Add(tag + " OK SEARCH completed\r\n");
                this.SendData(replies);
            }
            else
            {
                this.SendData(string.Format("{0} {1} SEARCH {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the FETCH command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void FETCH(string tag, string argsText)
        {
            ArrayList responseList = new ArrayList();
            string[] arguments;
            MessageID[] positions;
            string[] fetchItems;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD FETCH not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 2))
            {
                this.BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            try
            {
                // The message set is read as sequence numbers (byUID false). A set GetMessageSet
                // cannot parse throws and gets a plain BAD, which does not go through BadCommand.
                positions = this.selectedMailbox.GetMessageSet(arguments[0], false);
            }
            catch
            {
                this.SendData(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            // A parenthesized list is split with ParseFetchItems, so "(FLAGS BODY[HEADER.FIELDS
            // (FROM)])" gives "FLAGS" and "BODY[HEADER.FIELDS (FROM)]". Otherwise FAST, ALL and
            // FULL expand to fixed lists, and any other word is fetched as the only item.
            if ((arguments[1].Length >= 2) && (arguments[1][0] == '('))
            {
                bResult = ParseFetchItems(arguments[1].Substring(1, arguments[1].Length - 2), out fetchItems);
            }
            else
            {
                switch (arguments[1].ToUpperInvariant())
                {
                    case "FAST":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;
                    case "FULL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY" };
                        break;
                    case "ALL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;
                    default:
                        fetchItems = new string[] { arguments[1] };
                        break;
                }
            }
            if (bResult && fetchItems.Length > 0)
            {
                // FetchDataItems writes each message's FETCH response directly. The returned list
                // is empty, so only the tagged OK follows.
                this.FetchDataItems(positions, fetchItems, out responseList);
                this.SendData(tag + " OK FETCH completed\r\n");
            }
            else
            {
                this.SendData(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
            }
        }

        /// <summary>
        /// Implements the FETCH command asynchronously if the size of the message is greater than 25K.
        /// This is so that large messages or the re-indexing of messages don't block other processes.
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void FETCHAsync(string tag, string argsText)
        {
            ArrayList responseList = new ArrayList();
            string[] arguments;
            MessageID[] positions;
            string[] fetchItems;
            bool bResult;

            // Same state check, argument check and item expansion as FETCH; only the way the fetch
            // itself is run differs.
            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD FETCH not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            if ((!bResult) || (arguments.Length != 2))
            {
                this.BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            try
            {
                positions = this.selectedMailbox.GetMessageSet(arguments[0], false);
            }
            catch
            {
                responseList.Add(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
                return;
            }

            if ((arguments[1].Length >= 2) && (arguments[1][0] == '('))
            {
                bResult = ParseFetchItems(arguments[1].Substring(1, arguments[1].Length - 2), out fetchItems);
            }
            else
            {
                switch (arguments[1].ToUpperInvariant())
                {
                    case "FAST":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;
                    case "FULL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY" };
                        break;
                    case "ALL":
                        fetchItems = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE" };
                        break;
                    default:
                        fetchItems = new string[] { arguments[1] };
                        break;
                }
            }
            if (bResult && fetchItems.Length > 0)
            {
                // Check to see if we would benefit from a separate thread.
                int size = 0;
                // Sums message sizes until they pass 25 * 1024 = 25,600 bytes; three messages of
                // 10,000 bytes cross it at the third. Past that point the work goes to
                // FetchDataItemsThread through the async fields; below it the fetch runs inline.
                foreach (MessageID msgID in positions)
                {
                    size += selectedMailbox.GetMessage(UInt32.MaxValue, msgID.Uid).Size;
                    if (size > 25 * 1024) break;  // No need to sum up entire size if we're just going to async anyway.
                }

                if (size > 25 * 1024)
                {
                    // The set, items and tag are stored before the thread starts, because the
                    // thread reads them only from these fields.
                    this.asyncIdList = positions;
                    this.asyncItemList = fetchItems;
                    this.asyncTag = tag;
                    Thread th = new Thread(new ThreadStart(FetchDataItemsThread));
                    th.Start();
                }
                else
                {
                    this.FetchDataItems(positions, fetchItems, out responseList);
                    this.SendData(tag + " OK FETCH completed\r\n");
                }
            }
            else
            {
                this.BadCommand(string.Format("{0} BAD FETCH invalid arguments\r\n", tag));
            }
        }

        /// <summary>
        /// THread method to handle the asynchronous FETCH
        /// </summary>
        private void FetchDataItemsThread()
        {
            ArrayList responseList;
            // Holds AsyncLockObj for the whole fetch, so commands from ProcessAsyncData wait until
            // it finishes. A failure answers BAD; if even that throws, quit is set so the session
            // ends at the next check.
            lock (this.AsyncLockObj)
            {
                try
                {
                    responseList = new ArrayList();
                    this.FetchDataItems(this.asyncIdList, this.asyncItemList, out responseList);
                    this.SendData(this.asyncTag + " OK FETCH completed\r\n");
                }
                catch
                {
                    try
                    {
                        this.BadCommand(this.asyncTag + " BAD FETCH invalid arguments\r\n");
                    }
                    catch
                    {
                        this.quit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Implements the STORE command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void STORE(string tag, string argsText)
        {
            string rejectionString;
            IMAP.CommandReplyType replyType;
            ArrayList replies = new ArrayList();
            string[] arguments;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD STORE not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            // Needs the message set, the item name and the flags, for example "1:3 +FLAGS
            // (\Deleted)". StoreMessageFlags does the work by sequence number.
            if ((!bResult) || (arguments.Length != 3))
            {
                this.BadCommand(string.Format("{0} BAD STORE invalid arguments\r\n", tag));
                return;
            }
            replyType = this.StoreMessageFlags(arguments[0], arguments[1], arguments[2], false, out replies, out rejectionString);

            if (replyType == IMAP.CommandReplyType.OK)
            {
                // The untagged FETCH lines from StoreMessageFlags go first and the tagged OK last.
                replies.Add(tag + " OK STORE completed\r\n");
                this.SendData(replies);
            }
            else
            {
                this.SendData(string.Format("{0} {1} STORE {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the COPY command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void COPY(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            string[] arguments;
            bool bResult;

            bResult = this.ParseArgumentsLine(argsText, out arguments);
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD COPY not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }
            // Needs a message set and a destination name, and neither may be a parenthesized list.
            if ((!bResult) || (arguments.Length != 2) || ((arguments[0][0] == '(') || (arguments[1][0] == '(')))
            {
                this.BadCommand(string.Format("{0} BAD COPY invalid arguments\r\n", tag));
                return;
            }

            //Check mailbox size
            if (this.User.maxMailboxSize > 0 && this.mailboxManager.Size / 1024 / 1024 >= this.User.maxMailboxSize)
            {
                // Same user and domain size limits as APPEND, answered with BAD before any message
                // is copied.
                this.SendData(String.Format("{0} BAD COPY mailbox size limit exceeded\r\n", tag));
                return;
            }

            if (this.Domain.settings.maxSize > 0 && this.Domain.Size / 1024 > this.Domain.settings.maxSize)
            {
                this.SendData(String.Format("{0} BAD COPY domain size limit exceeded\r\n", tag));
                return;
            }

            string rejectionInfo;
            string messageSetStr = arguments[0];
            string destMailboxName = this.CleanQuotedString(arguments[1]);
            // Copies by sequence number. The destination name was unquoted above, and shared
            // folders are accepted as destinations.
            replyType = CopyMessagesToMailbox(messageSetStr, destMailboxName, false, out rejectionInfo);
            if (replyType == IMAP.CommandReplyType.OK)
                SendData(tag + " OK COPY completed\r\n");
            else
                SendData(string.Format("{0} {1} COPY {2}\r\n", tag, replyType.ToString(), rejectionInfo));
        }

        /// <summary>
        /// Implements the UID command
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void UID(string tag, string argsText)
        {
            IMAP.CommandReplyType replyType;
            ArrayList replies = new ArrayList();
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD UID not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }

            string rejectionString;
            // ProcessUIDCommand handles FETCH, STORE, COPY and SEARCH by UID. FETCH output is
            // already on the wire, so replies holds only STORE or SEARCH lines before the tagged
            // OK.
            replyType = ProcessUIDCommand(argsText, out replies, out rejectionString);

            if (replyType == IMAP.CommandReplyType.OK)
            {
                replies.Add(tag + " OK UID completed\r\n");
                this.SendData(replies);
            }
            else
            {
                this.SendData(string.Format("{0} {1} UID {2}\r\n", tag, replyType.ToString(), rejectionString));
            }
        }

        /// <summary>
        /// Implements the UID command asynchronously
        /// </summary>
        /// <param name="tag">The command tag</param>
        /// <param name="argsText">The command arguments</param>
        private void UIDAsync(string tag, string argsText)
        {
            if (this.serverState != IMAP.ServerStateType.Selected)
            {
                this.BadCommand(string.Format("{0} BAD UID not allowed in {1} state\r\n", tag, this.serverState));
                return;
            }

            // The tag and arguments go through fields because the thread method takes no
            // parameters.
            asyncTag = tag;
            asyncArgsText = argsText;

            Thread th = new Thread(new ThreadStart(ProcessUIDCommandThread));
            th.Start();
        }

        /// <summary>
        /// Thread to handle the asynchronous UID command
        /// </summary>
        private void ProcessUIDCommandThread()
        {
            ArrayList replies;
            string rejectionString;
            IMAP.CommandReplyType replyType;
            // Runs the UID command under AsyncLockObj. Exceptions are swallowed, so a failure
            // sends no tagged reply.
            lock (this.AsyncLockObj)
            {
                try
                {
                    replies = new ArrayList();
                    replyType = this.ProcessUIDCommand(asyncArgsText, out replies, out rejectionString);
                    if (replyType == IMAP.CommandReplyType.OK)
                    {
                        replies.Add(asyncTag + " OK UID completed\r\n");
                        this.SendData(replies);
                    }
                    else
                    {
                        this.SendData(string.Format("{0} {1} UID {2}\r\n", asyncTag, replyType.ToString(), rejectionString));
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets literal string data from the client
        /// </summary>
        /// <param name="size">The number of bytes to receive for the literal string data</param>
        /// <param name="literalStr">The literal string received</param>
        /// <returns>True, if the literal was received completely, otherwise false</returns>
        private bool GetLiteral(int size, out string literalStr)
        {
            long timeOut;
            int amountRead = 0;
            StringBuilder sb = new StringBuilder();
            string tempStr;
            bool crlfStripped = false;

            literalStr = "";
            // The "+" continuation invites the client to send the literal. Lines are then read
            // until at least size characters have arrived.
            this.SendData("+ Ready for additional command text\r\n");
            // timeOut restarts after each read, so the 16,000 ms limit below applies to silence
            // between reads, not to the whole transfer.
            timeOut = Environment.TickCount;
            while (amountRead < size)
            {
                if (this.clientSocket.Available > 0)
                {
                    this.ReadLineFromSocket(commandTimeout, out tempStr);
                    // amountRead counts the characters of the returned text, line ends included.
                    amountRead = amountRead + tempStr.Length;
                    sb.Append(tempStr);
                    timeOut = Environment.TickCount;

                    if (this.clientCommandEvent != null)
                    {
                        // For the command event the text is split into lines, and CRLF is put back
                        // on each line that had one. "Subject: x\r\n" raises "Subject: x\r\n",
                        // while a trailing fragment "Subj" without a line end is raised as "Subj".
                        if (tempStr.EndsWith("\r\n"))
                        {
                            tempStr = tempStr.Substring(0, tempStr.Length - 2);
                            crlfStripped = true;
                        }
                        else
                        {
                            crlfStripped = false;
                        }
                        tempStr.Replace("\r", "");
                        string sub = tempStr;
                        string[] args = sub.Split('\n');
                        for (int i = 0; i < args.Length; i++)
                        {
                            if (i == (args.Length - 1) && !crlfStripped)
                                this.clientCommandEvent(this.sessionID, args[i]);
                            else
                                this.clientCommandEvent(this.sessionID, args[i] + "\r\n");
                        }
                    }
                }
                else
                {
                    // Check for command timeout
                    if (Environment.TickCount > (timeOut + 16000))
                    {
                        // After 16 seconds without data the partial text is returned with false,
                        // and APPEND answers BAD.
                        literalStr = sb.ToString();
                        return false;
                    }

                    Thread.Sleep(30);
                }
            }

            literalStr = sb.ToString();
            return true;
        }

        /// <summary>
        /// Processes the UID commands
        /// </summary>
        /// <param name="argsText"></param>
        /// <param name="responseArr"></param>
        /// <param name="rejectionInfo"></param>
        /// <returns></returns>
        private IMAP.CommandReplyType ProcessUIDCommand(string argsText, out ArrayList responseArr, out string rejectionInfo)
        {
            ArrayList positions;
            string uidCommand;
            bool bResult;
            string[] arguments;

            string[] newArgs;
            string replyString;

            responseArr = new ArrayList();
            rejectionInfo = "";

            // arguments[0] is the sub-command, and at least one more argument is required, so a
            // bare "UID FETCH" is BAD.
            bResult = ParseArgumentsLine(argsText, out arguments);
            if ((!bResult) || (arguments.Length < 2))
            {
                rejectionInfo = "Bad Arguments";
                return IMAP.CommandReplyType.BAD;
            }

            uidCommand = arguments[0].ToUpperInvariant();
            switch (uidCommand)
            {
                case "FETCH":
                    if (arguments.Length != 3)
                    {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }
                    MessageID[] positions1;
                    try
                    {
                        // The message set is read as UIDs (byUID true); a set that cannot be
                        // parsed gives BAD.
                        positions1 = selectedMailbox.GetMessageSet(arguments[1], true);
                    } catch {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }
                                   

                    // Each UID FETCH response must include the UID, so it is appended when the
                    // item list lacks it; "(FLAGS)" becomes FLAGS, UID. The macros have UID built
                    // in, and a single item gets UID added after it.
                    if ((arguments[2].Length >= 2) && (arguments[2][0] == '('))
                    {
                        bResult = ParseFetchItems(arguments[2].Substring(1, arguments[2].Length - 2), out newArgs);
                        if (!bResult || newArgs.Length == 0)
                        {
                            rejectionInfo = "Bad Arguments";
                            return IMAP.CommandReplyType.BAD;
                        }
                        bool uidNotInList = true;
                        for (int i = 0; i < newArgs.Length; i++)
                        {
                            if (newArgs[i].ToLowerInvariant() == "uid")
                            {
                                uidNotInList = false;
                                break;
                            }
                        }
                        if (uidNotInList)
                        {
                            string[] newArgs2 = new string[newArgs.Length + 1];
                            for (int i = 0; i < newArgs.Length; i++)
                                newArgs2[i] = newArgs[i];
                            newArgs2[newArgs.Length] = "UID";
                            newArgs = newArgs2;
                        }
                    }
                    else
                    {
                        switch (arguments[2].ToUpperInvariant())
                        {
                            case "FAST":
                                newArgs = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "UID" };
                                break;
                            case "FULL":
                                newArgs = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "BODY", "UID" };
                                break;
                            case "ALL":
                                newArgs = new string[] { "FLAGS", "INTERNALDATE", "RFC822.SIZE", "ENVELOPE", "UID" };
                                break;
                            default:
                                newArgs = new string[] { arguments[2], "UID" };
                                break;
                        }
                    }

                    // The responses are streamed here; responseArr comes back empty, so the caller
                    // only adds its tagged OK.
                    FetchDataItems(positions1, newArgs, out responseArr);
                    break;

                case "STORE":
                    if (arguments.Length != 4)
                    {
                        rejectionInfo = "Bad Arguments";
                        return IMAP.CommandReplyType.BAD;
                    }
                    // UID STORE needs the set, the item and the flags, for example "STORE 10:12
                    // +FLAGS (\Seen)"; the flags are matched by UID.
                    return StoreMessageFlags(arguments[1], arguments[2], arguments[3], true, out responseArr, out rejectionInfo);

                case "COPY":
                    // Same argument shape and size limits as COPY, but failures come back to the
                    // caller as BAD with a reason instead of a reply sent from here.
                    if (arguments.Length != 3 || arguments[1][0] == '(' || arguments[2][0] == '(')
                    {
                        rejectionInfo = "invalid arguments";
                        return IMAP.CommandReplyType.BAD;
                    }

                    //Check mailbox size
                    if (this.User.maxMailboxSize > 0 && this.mailboxManager.Size / 1024 / 1024 >= this.User.maxMailboxSize)
                    {
                        rejectionInfo = "max mailbox size exceeded";
                        return IMAP.CommandReplyType.BAD;
                    }

                    if (this.Domain.settings.maxSize > 0 && this.Domain.Size / 1024 > this.Domain.settings.maxSize)
                    {
                        rejectionInfo = "max domain size exceeded";
                        return IMAP.CommandReplyType.BAD;
                    }

                    string messageSetStr = arguments[1];
                    string destMailboxName = arguments[2];
                    // Unquoted the same way CleanQuotedString does: the outer quotes are dropped
                    // and the escaped backslash and quote are restored.
                    if (destMailboxName[0] == '"')
                        destMailboxName = destMailboxName.Substring(1, destMailboxName.Length - 2).Replace("\\\\","\\").Replace("\\\"", "\"");
                    IMAP.CommandReplyType replyType = CopyMessagesToMailbox(messageSetStr, destMailboxName, true, out rejectionInfo);
                    return replyType;

                case "SEARCH":
                    // The sub-command word is replaced by ALL, so "UID SEARCH UNSEEN" searches
                    // "ALL UNSEEN" and the criteria follow a key that matches every message.
                    // Matches are reported as UIDs, for example "* SEARCH 104 110".
                    arguments[0] = "ALL";
                    MailboxAnalyzer mailboxAnalyzer = new MailboxAnalyzer();
                    if (!mailboxAnalyzer.DoSearch(this.selectedMailbox, arguments, -1, -1, out positions, out rejectionInfo))
                    {
                        return IMAP.CommandReplyType.BAD;
                    }

                    if (positions.Count > 0)
                    {
                        replyString = "* SEARCH";
                        foreach (MessageID messageId in positions)
                        {
                            replyString = replyString + " " + messageId.Uid.ToString();
                        }
                        replyString += "\r\n";
                        responseArr.Add(replyString);
                    }
                    break;

                default:
                    rejectionInfo = "invalid arguments";
                    return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Delegate method to receive the outgoing data from the fetch commands.
        /// This is here for memory consumption purposes.
        /// </summary>
        /// <param name="bytes">The outgoing bytes</param>
        private void FetchReceiver(byte[] bytes)
        {
            // This class defines no byte[] overload, so the bytes go to the base SendData and are
            // not echoed through serverResponseEvent. Refreshing lastCommandTime keeps a long
            // transfer from counting as inactivity.
            this.SendData(bytes);
            this.lastCommandTime = Environment.TickCount;
        }

        /// <summary>
        /// Builds a response for the FETCH command
        /// </summary>
        /// <param name="idList">The messages set to fetch</param>
        /// <param name="itemList">The fetch arguments</param>
        /// <param name="replyArr">The list of responses to send to the client</param>
        private void FetchDataItems(MessageID[] idList, string[] itemList, out ArrayList replyArr)
        {
            MailMessage tempMessage = null;
            ImapMessageWrapper messageData;

            bool spaceNeeded = false;

            replyArr = new ArrayList();
            foreach (MessageID msgPos in idList)
            {

                // Each message is looked up by UID. A UID that no longer resolves is skipped
                // without any output.
                tempMessage = selectedMailbox.GetMessage(uint.MaxValue, msgPos.Uid);
                if (tempMessage != null)
                {
                    // The wrapper pushes each requested part through FetchReceiver as it is
                    // produced, so message data is never collected into replyArr.
                    messageData = new ImapMessageWrapper(tempMessage, new MessageByteFeederDelegate(FetchReceiver));
                    spaceNeeded = false;
                    // Output per message is "* 4 FETCH (", then the first item, a single space
                    // (byte 32), the next item, and so on, then ")\r\n".
                    this.SendData(string.Format("* {0} FETCH (", msgPos.Position));
                    foreach (string item in itemList)
                    {
                        //  SM-88770
                        this.lastCommandTime = Environment.TickCount;

                        if (spaceNeeded)
                        {
                            this.SendData(new byte[] { 32 });
                        }
                        else
                        {
                            spaceNeeded = true;
                        }
                        try
                        {
                            // A part that fails is logged and skipped, and the response continues
                            // with the next item, so the closing parenthesis is still sent.
                            messageData.GetPart(item);
                        }
                        catch (Exception ex)
                        {
                            if (this.log != null)
                                this.log.Add(string.Format("[{0}][{1}] Failed to fetch data item '{2}'.\r\n{3}", this.connectedIP, this.sessionID, item, ex.ToString()), LogLevels.Exception);
                        }
                    }
                    this.SendData(")\r\n");
                    // The list is cleared after every message and is therefore always returned
                    // empty; callers add only their tagged line to it.
                    replyArr.Clear();
                }
            }
        }

        /// <summary>
        /// Copies messages to the destination mailbox
        /// </summary>
        /// <param name="messageSetStr">The message sequence number or number set of messages to copy</param>
        /// <param name="mailboxName">The destination mailbox</param>
        /// <param name="byUID">True if by message uid, false if by sequence number</param>
        /// <param name="rejectionInfo">If the STORE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType CopyMessagesToMailbox(string messageSetStr, string destMailboxName, bool byUID, out string rejectionInfo)
        {
            MessageID[] messagePositions;
            bool destinationReadOnly;
            // GetMailbox also searches shared folders. The read-only flag is checked first and
            // existence second, and a missing destination gets NO [TRYCREATE].
            Mailbox destinationMailbox = this.GetMailbox(destMailboxName, out destinationReadOnly);
            MailMessage tempMessage = null;
            rejectionInfo = "";
            if (destinationReadOnly)
            {
                rejectionInfo = "destination mailbox is readonly";
                return IMAP.CommandReplyType.BAD;
            }
            if (destinationMailbox == null)
            {
                rejectionInfo = "[TRYCREATE] destination mailbox does not exist";
                return IMAP.CommandReplyType.NO;
            }

            // Both message lists stay locked for the whole copy and are unlocked in the finally
            // block. That block also runs on the early BAD return when the set cannot be parsed.
            this.selectedMailbox.LockMessageListWithAnotherMailbox(destinationMailbox);
            try
            {
                try
                {
                    messagePositions = this.selectedMailbox.GetMessageSet(messageSetStr, byUID);
                }
                catch
                {
                    rejectionInfo = "invalid arguments";
                    return IMAP.CommandReplyType.BAD;
                }
                uint newMessagePosition;
                foreach (MessageID messageID in messagePositions)
                {
                    // Messages that no longer resolve are skipped, and the new positions from
                    // AddMessageCopy are not used.
                    tempMessage = this.selectedMailbox.GetMessage(UInt32.MaxValue, messageID.Uid);
                    if (tempMessage != null)
                    {
                        destinationMailbox.AddMessageCopy(tempMessage, out newMessagePosition);
                    }
                }
            }
            finally
            {
                this.selectedMailbox.UnlockMessageList();
                destinationMailbox.UnlockMessageList();
            }

            try
            {
                // After the copy, the destination's size goes into the auto-clean rule lookup, and
                // if a rule applies the folder is queued for the mailbox cleaner. Errors here are
                // ignored so the copy still reports OK.
                long mailboxSize = destinationMailbox.Size;
                Domain d = null;
                User u = null;

                if (mailman.GetDomain(Parser.StripDomain(this.userName), out d) && mailman.GetUser(this.userName, out u))
                {
                    ZallaLio.Config.AutoClean.AutoCleanSetting autoClean = null;

                    if (MailboxCleaner.GetAutoCleanSetting(d, u, destMailboxName, mailboxSize, out autoClean))
                    {
                        mailman.mailboxCleaner.Add(this.userName, destMailboxName, autoClean);
                    }
                }
            }
            catch
            {
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Sets the flags on the specified messages
        /// </summary>
        /// <param name="messageSetStr">The message sequence number or number set of messages</param>
        /// <param name="commandType">The STORE command type. This determines the type of action performed on each message</param>
        /// <param name="flagsListStr">The flags to set on each message</param>
        /// <param name="byUID">True if by message uid, false if by sequence number</param>
        /// <param name="responseArr">Several replies can be sent to the client dependent on the STORE command type</param>
        /// <param name="rejectionInfo">If the STORE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType StoreMessageFlags(string messageSetStr, string commandType, string flagsListStr, bool byUID, out ArrayList responseArr, out string rejectionInfo)
        {
            MessageID[] messagePositions;
            IMAP.FlagStoreType flagStoreType = IMAP.FlagStoreType.Replace;
            bool silent = false;
            string[] flagsList = null;
            MailMessage tempMessage = null;
            bool bResult;
            bool deletedFlag;
            bool seenFlag;
            bool answeredFlag;
            bool flaggedFlag;
            bool draftFlag;
            StringBuilder sb = new StringBuilder(65);

            rejectionInfo = "";
            responseArr = new ArrayList();

            // A read-only session gets BAD before the message set is even parsed.
            if (this.isMailboxReadOnly == true)
            {
                rejectionInfo = "mailbox is readonly";
                return IMAP.CommandReplyType.BAD;
            }
            try
            {
                messagePositions = this.selectedMailbox.GetMessageSet(messageSetStr, byUID);
            }
            catch
            {
                rejectionInfo = "Bad Arguments";
                return IMAP.CommandReplyType.BAD;
            }

            // Flags may be a parenthesized list or a single flag, so "(\Seen \Deleted)" gives two
            // and "\Seen" one. An empty list "()" parses to no flags and is rejected.
            if ((flagsListStr.Length >= 2) && (flagsListStr[0] == '('))
            {
                bResult = this.ParseArgumentsLine(flagsListStr.Substring(1, flagsListStr.Length - 2), out flagsList);
                if (!bResult || flagsList.Length == 0)
                {
                    rejectionInfo = "Bad Arguments";
                    return IMAP.CommandReplyType.BAD;
                }
            }
            else
            {
                flagsList = new string[] { flagsListStr };
            }
            // The item name picks the mode: "+FLAGS" adds, "-FLAGS" removes, and plain "FLAGS"
            // replaces. ".SILENT" in any letter case suppresses the FETCH replies.
            if (commandType.IndexOf("+") != -1)
            {
                flagStoreType = IMAP.FlagStoreType.Add;
            }
            else if (commandType.IndexOf("-") != -1)
            {
                flagStoreType = IMAP.FlagStoreType.Remove;
            }
            if (commandType.ToUpperInvariant().IndexOf(".SILENT") != -1)
            {
                silent = true;
            }
            foreach (MessageID msgPos in messagePositions)
            {
                tempMessage = this.selectedMailbox.GetMessage(uint.MaxValue, msgPos.Uid);
                if (tempMessage != null)
                {
                    // Replace starts with all five flags cleared; Add and Remove start from the
                    // message's current flags. Only the five system flags are recognized, and any
                    // other flag gives BAD.
                    if (flagStoreType == IMAP.FlagStoreType.Replace)
                    {
                        answeredFlag = draftFlag = flaggedFlag = seenFlag = deletedFlag = false;
                        foreach (string flag in flagsList)
                        {
                            switch (flag.ToUpperInvariant())
                            {
                                case "\\DELETED":
                                    deletedFlag = true;
                                    break;
                                case "\\SEEN":
                                    seenFlag = true;
                                    break;
                                case "\\ANSWERED":
                                    answeredFlag = true;
                                    break;
                                case "\\FLAGGED":
                                    flaggedFlag = true;
                                    break;
                                case "\\DRAFT":
                                    draftFlag = true;
                                    break;
                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    }
                    else if (flagStoreType == IMAP.FlagStoreType.Add)
                    {
                        answeredFlag = tempMessage.Flags.isAnswered;
                        deletedFlag = tempMessage.Flags.isDeleted;
                        draftFlag = tempMessage.Flags.isDraft;
                        flaggedFlag = tempMessage.Flags.isFlagged;
                        seenFlag = tempMessage.Flags.isSeen;
                        foreach (string flag in flagsList)
                        {
                            switch (flag.ToUpperInvariant())
                            {
                                case "\\DELETED":
                                    deletedFlag = true;
                                    break;
                                case "\\SEEN":
                                    seenFlag = true;
                                    break;
                                case "\\ANSWERED":
                                    answeredFlag = true;
                                    break;
                                case "\\FLAGGED":
                                    flaggedFlag = true;
                                    break;
                                case "\\DRAFT":
                                    draftFlag = true;
                                    break;
                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    }
                    else // IMAP.FlagStoreType.Remove
                    {
                        answeredFlag = tempMessage.Flags.isAnswered;
                        deletedFlag = tempMessage.Flags.isDeleted;
                        draftFlag = tempMessage.Flags.isDraft;
                        flaggedFlag = tempMessage.Flags.isFlagged;
                        seenFlag = tempMessage.Flags.isSeen;
                        foreach (string flag in flagsList)
                        {
                            switch (flag.ToUpperInvariant())
                            {
                                case "\\DELETED":
                                    deletedFlag = false;
                                    break;
                                case "\\SEEN":
                                    seenFlag = false;
                                    break;
                                case "\\ANSWERED":
                                    answeredFlag = false;
                                    break;
                                case "\\FLAGGED":
                                    flaggedFlag = false;
                                    break;
                                case "\\DRAFT":
                                    draftFlag = false;
                                    break;
                                default:
                                    rejectionInfo = "invalid arguments";
                                    return IMAP.CommandReplyType.BAD;
                            }
                        }
                    }
                    // All five flags are written back every time, including the ones that did not
                    // change.
                    tempMessage.Flags.isAnswered = answeredFlag;
                    tempMessage.Flags.isDeleted = deletedFlag;
                    tempMessage.Flags.isDraft = draftFlag;
                    tempMessage.Flags.isFlagged = flaggedFlag;
                    tempMessage.Flags.isSeen = seenFlag;

                    bool flagFound = false;
                    if (!silent)
                    {
                        sb.Length = 0;
                        // The reply lists the set flags in the fixed order ANSWERED, DELETED,
                        // SEEN, DRAFT, FLAGGED, upper-case and space separated. Adding \Seen to
                        // message 3, which had \Answered, gives "* 3 FETCH (FLAGS (\ANSWERED
                        // \SEEN))"; a message with no flags gives "(FLAGS ())".
                        sb.AppendFormat("* {0} FETCH (FLAGS (", msgPos.Position);
                        if (answeredFlag)
                        {
                            sb.Append("\\ANSWERED");
                            flagFound = true;
                        }
                        if (deletedFlag)
                        {
                            if (!flagFound)
                            {
                                sb.Append("\\DELETED");
                                flagFound = true;
                            }
                            else
                            {
                                sb.Append(" \\DELETED");
                            }
                        }
                        if (seenFlag)
                        {
                            if (!flagFound)
                            {
                                sb.Append("\\SEEN");
                                flagFound = true;
                            }
                            else
                            {
                                sb.Append(" \\SEEN");
                            }
                        }
                        if (draftFlag)
                        {
                            if (!flagFound)
                            {
                                sb.Append("\\DRAFT");
                                flagFound = true;
                            }
                            else
                            {
                                sb.Append(" \\DRAFT");
                            }
                        }
                        if (flaggedFlag)
                        {
                            if (!flagFound)
                            {
                                sb.Append("\\FLAGGED");
                                flagFound = true;
                            }
                            else
                            {
                                sb.Append(" \\FLAGGED");
                            }
                        }
                        sb.Append("))\r\n");
                        responseArr.Add(sb.ToString());
                    }
                }
            }
            // statusEvent listeners get the whole set once, after every message has been updated,
            // and then the mailbox state is saved.
            if (this.selectedMailbox.statusEvent != null)
                this.selectedMailbox.statusEvent(messagePositions);
            this.selectedMailbox.SaveState(false);
            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Builds the list of expunged messages
        /// </summary>
        /// <returns></returns>
        private ArrayList DoExpunge()
        {
            ArrayList replies = new ArrayList();
            ArrayList expungedMessages = new ArrayList();

            // Mailbox.Expunge fills expungedMessages with the positions of the removed messages,
            // and each one becomes a "* n EXPUNGE" line.
            this.selectedMailbox.Expunge(expungedMessages);
            for (int i = 0; i < expungedMessages.Count; i++)
            {
                replies.Add(string.Format("* {0} EXPUNGE\r\n", expungedMessages[i]));
            }

            return replies;
        }

        /// <summary>
        /// Retrieves status information on a mailbox
        /// </summary>
        /// <param name="mailboxName">The mailbox to retrieve the status from</param>
        /// <param name="dataItemList">The items to return status information on</param>
        /// <param name="statusResponse">The response to return to the client</param>
        /// <param name="rejectionInfo">If the STATUS operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType GetMailboxStatus(string mailboxName, string dataItemList, out string statusResponse, out string rejectionInfo)
        {
            string[] dataItems = null;
            bool firstParameter = true;
            // The lookup uses the raw name. Quotes are added only to the echoed name, and only
            // when it contains a space, as in "* STATUS \"Sent Items\" (".
            Mailbox mailbox = this.GetMailbox(mailboxName, out _);
            if (mailboxName.IndexOf(" ") != -1)
            {
                mailboxName = string.Format("\"{0}\"", mailboxName);
            }
            statusResponse = "* STATUS " + mailboxName + " ";
            rejectionInfo = "";

            if (mailbox == null)
            {
                rejectionInfo = "mailbox does not exist";
                return IMAP.CommandReplyType.BAD;
            }

            dataItems = dataItemList.Split(' ');
            if (dataItems.Length == 0)
            {
                rejectionInfo = "invalid arguments";
                return IMAP.CommandReplyType.BAD;
            }
            foreach (string dataItem in dataItems)
            {
                // Item names match case-sensitively, and the first item opens the parenthesis.
                // "MESSAGES UNSEEN" for a mailbox with 12 messages, 3 of them unseen, gives "*
                // STATUS INBOX (MESSAGES 12 UNSEEN 3)". An unknown item, or the empty string left
                // by an empty list, fails with BAD naming it.
                switch (dataItem)
                {
                    case "MESSAGES":
                        statusResponse += (firstParameter ? "(MESSAGES " : " MESSAGES ");
                        statusResponse += mailbox.MessageArr.Count;
                        firstParameter = false;
                        break;
                    case "RECENT":
                        statusResponse += (firstParameter ? "(RECENT " : " RECENT ");
                        statusResponse += mailbox.GetRecentCount();
                        firstParameter = false;
                        break;
                    case "UIDNEXT":
                        statusResponse += (firstParameter ? "(UIDNEXT " : " UIDNEXT ");
                        statusResponse += mailbox.NextUid;
                        firstParameter = false;
                        break;
                    case "UIDVALIDITY":
                        statusResponse += (firstParameter ? "(UIDVALIDITY " : " UIDVALIDITY ");
                        statusResponse += mailbox.UidValidityValue;
                        firstParameter = false;
                        break;
                    case "UNSEEN":
                        statusResponse += (firstParameter ? "(UNSEEN " : " UNSEEN ");
                        statusResponse += mailbox.GetUnseenCount();
                        firstParameter = false;
                        break;
                    default:
                        rejectionInfo = "invalid argument: " + dataItem;
                        return IMAP.CommandReplyType.BAD;
                }
            }
            statusResponse = statusResponse + ")";
            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Subscribes to a mailbox
        /// </summary>
        /// <param name="mailboxName">The mailbox to subscribe to</param>
        /// <param name="rejectionInfo">If the SUBSCRIBE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType SubscribeToMailbox(string mailboxName, out string rejectionInfo)
        {
            rejectionInfo = "";

            // Needs the mailbox manager acquired at login. Own mailboxes are subscribed through
            // the manager; otherwise the name is tried as a shared folder, whose connector stores
            // the flag.
            if (this.mailboxManager == null)
            {
                rejectionInfo = "mailbox not selected";
                return IMAP.CommandReplyType.BAD;
            }

            Mailbox mailbox = this.mailboxManager.GetMailbox(mailboxName);
            if (mailbox != null)
            {
                if (!this.mailboxManager.Subscribe(mailboxName, out rejectionInfo))
                {
                    return IMAP.CommandReplyType.BAD;
                }
            }
            else if (!this.SetSharedMailboxSubscription(mailboxName, true))
            {
                // A name that matches neither an own mailbox nor a shared folder gives BAD with an
                // empty reason.
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Unsubscribes to a mailbox
        /// </summary>
        /// <param name="mailboxName">The mailbox to unsubscribe from</param>
        /// <param name="rejectionInfo">If the UNSUBSCRIBE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType UnsubscribeToMailbox(string mailboxName, out string rejectionInfo)
        {
            rejectionInfo = "";

            // Same structure as SubscribeToMailbox, with the flag cleared instead of set.
            if (this.mailboxManager == null)
            {
                rejectionInfo = "mailbox not selected";
                return IMAP.CommandReplyType.BAD;
            }

            Mailbox mailbox = this.mailboxManager.GetMailbox(mailboxName);
            if (mailbox != null)
            {
                if (!this.mailboxManager.Unsubscribe(mailboxName, out rejectionInfo))
                {
                    return IMAP.CommandReplyType.BAD;
                }
            }
            else if (!this.SetSharedMailboxSubscription(mailboxName, false))
            {
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Changes the name of a mailbox
        /// </summary>
        /// <param name="existingMailboxName">The current mailbox name</param>
        /// <param name="newMailboxName">The new mailbox name</param>
        /// <param name="rejectionInfo">If the RENAME operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType RenameMailbox(string existingMailboxName, string newMailboxName, out string rejectionInfo)
        {
            rejectionInfo = "";

            // Own mailboxes first, where a manager failure gives NO with its reason. After a
            // successful rename, users with mobile sync optimization get a resync queued on the
            // thread pool. Otherwise the name is tried as a shared folder, where only the friendly
            // name changes.
            Mailbox mailbox = this.mailboxManager.GetMailbox(existingMailboxName);
            if (mailbox != null)
            {
                if (!this.mailboxManager.RenameMailbox(existingMailboxName, newMailboxName, out rejectionInfo))
                {
                    return IMAP.CommandReplyType.NO;
                }

                //SM-12221 -- old mailboxSync records will be purged as part of sync process.
                if (this.User.Settings.UseMobileSyncOptimization)
                    ThreadPool.QueueUserWorkItem(this.mailman.MobileSyncManager.SyncOptimizedMailboxesCallback, this.userName);
            }
            else if (!this.RenameSharedMailbox(existingMailboxName, newMailboxName))
            {
                rejectionInfo = string.Format("Could not find mailbox '{0}' to rename", existingMailboxName);
                return IMAP.CommandReplyType.NO;
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Creates a mailbox
        /// </summary>
        /// <param name="newMailbox">The mailbox name to create</param>
        /// <param name="rejectionInfo">If the CREATE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType CreateMailbox(string newMailbox, out string rejectionInfo)
        {
            // A name containing any of these eight characters is refused with NO before anything
            // is created.
            char[] invalidChars = new char[] { '\\', '"', ':', '*', '?', '<', '>', '|' };

            rejectionInfo = "";
            foreach (char c in invalidChars)
            {
                if (newMailbox.IndexOf(c) != -1)
                {
                    rejectionInfo = @"The characters \/"":*?<>| are not allowed in a folder name.";
                    return IMAP.CommandReplyType.NO;
                }
            }

            // For a path with '/', each missing parent is created first, compared
            // case-insensitively with existing names. So "A/B/C" ensures that "A" and "A/B" exist,
            // then creates "A/B/C".
            if (newMailbox.IndexOf('/') != -1)
            {
                string[] splitMailbox = newMailbox.SplitAndTrim(new char[] { '/' });
                for (int i = 0; i < splitMailbox.Length - 1; i++)
                {
                    string folder = string.Join("/", splitMailbox, 0, i + 1);
                    bool found = false;
                    foreach (MailboxInfo existingMailboxInfo in this.mailboxManager.MailboxNames)
                    {
                        if (string.Compare(existingMailboxInfo.name, folder, true) == 0)
                            found = true;
                    }
                    if (!found)
                    {
                        this.mailboxManager.CreateMailbox(folder);
                    }
                }
            }

            // A false result from the manager is reported as an existing mailbox.
            if (!this.mailboxManager.CreateMailbox(newMailbox))
            {
                rejectionInfo = "Mailbox already exists";
                return IMAP.CommandReplyType.NO;
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Deletes a mailbox
        /// </summary>
        /// <param name="mailboxName">The name of the mailbox to delete</param>
        /// <param name="rejectionInfo">If the DELETE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType DeleteMailbox(string mailboxName, out string rejectionInfo)
        {
            rejectionInfo = "";
            // Without a mailbox manager the result is BAD with no reason text.
            if (this.mailboxManager == null)
            {
                return IMAP.CommandReplyType.BAD;
            }
            // Own mailbox first, as in RenameMailbox, with the same mobile sync step. Otherwise
            // the folder share of that name is removed from this user; the owner's folder itself
            // is not deleted here.
            Mailbox mailbox = this.mailboxManager.GetMailbox(mailboxName);
            if (mailbox != null)
            {
                if (!this.mailboxManager.DeleteMailbox(mailboxName, out rejectionInfo))
                {
                    return IMAP.CommandReplyType.BAD;
                }

                //SM-12221 -- old mailboxSync records will be purged as part of sync process.
                if (this.User.Settings.UseMobileSyncOptimization)
                    ThreadPool.QueueUserWorkItem(this.mailman.MobileSyncManager.SyncOptimizedMailboxesCallback, this.userName);
            }
            else if (!this.DeleteSharedMailbox(mailboxName))
            {
                rejectionInfo = string.Format("Could not find mailbox '{0}' to delete", mailboxName);
                return IMAP.CommandReplyType.BAD;
            }

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Selects or examines a mailbox for the IMAP user
        /// </summary>
        /// <param name="mailbox">The mailbox to select</param>
        /// <param name="readOnly">True if the mailbox should be read only, false if read/write</param>
        /// <param name="mailboxInfo">InputInfo returned for the selection</param>
        /// <param name="rejectionInfo">If the SELECT/EXAMINE operation fails this will be filled with an explanation</param>
        /// <returns></returns>
        private IMAP.CommandReplyType SelectMailbox(string mailbox, bool readOnly, out IMAP.MailboxInfo mailboxInfo, out string rejectionInfo)
        {
            //SM-11156 Convert any forward slashes to back slashes since they are the same character for display purposes.
            mailbox = mailbox.Replace("/", @"\");
            rejectionInfo = "";
            mailboxInfo = new IMAP.MailboxInfo();
            bool mailboxReadOnly;
            // The read-only flag combines the EXAMINE request with the share permission. Assigning
            // selectedMailbox attaches the idle callbacks, and on failure it leaves null.
            this.selectedMailbox = GetMailbox(mailbox, out mailboxReadOnly);
            this.isMailboxReadOnly = readOnly || mailboxReadOnly;
            if (this.selectedMailbox == null)
            {
                rejectionInfo = "mailbox does not exist";
                return IMAP.CommandReplyType.BAD;
            }

            // MailboxInfo carries the numbers that SELECT and EXAMINE print, and both flag lists
            // are fixed to the five system flags.
            mailboxInfo.numExists = this.selectedMailbox.MessageArr.Count;
            mailboxInfo.numRecent = this.selectedMailbox.GetRecentCount();
            mailboxInfo.firstUnseen = this.selectedMailbox.GetFirstUnseenPosition();
            mailboxInfo.flagsStr = "\\Answered \\Flagged \\Deleted \\Seen \\Draft";
            mailboxInfo.permanentFlagsStr = "\\Answered \\Flagged \\Deleted \\Seen \\Draft";
            mailboxInfo.uidValidityStr = this.selectedMailbox.UidValidityValue.ToString();
            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Performs username and password validation for the IMAP login process
        /// </summary>
        /// <param name="userName">The username in the login process</param>
        /// <param name="password">The password in the login process</param>
        /// <param name="rejectionInfo">The string to populate if the validation fails</param>
        /// <returns></returns>
        private IMAP.CommandReplyType ValidateUser(string userName, string password, out string rejectionInfo)
        {
            rejectionInfo = "";
            MailingListManager mlManager = null;
            User user = null;
            Domain domain = null;
            // A mailing list address is accepted when the password logs in as the list's moderator
            // address. The account checks below apply only to other names.
            if (this.mailman.GetMailingListManager(userName, out mlManager))
            {
                if (!this.mailman.Login(mlManager.List.ModeratorAddress, password))
                {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
            }
            else
            {
                // Every failing check gives the same "bad username or password" text, so the reply
                // does not show which check failed: the credentials, a missing or disabled domain
                // or user, or a missing IMAP permission.
                if (!this.mailman.Login(userName, password) || !mailman.GetDomain(Parser.StripDomain(userName), out domain) || !mailman.GetUser(userName, out user))
                {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
                // I2458
                if (user == null || domain == null || !domain.settings.isEnabled || !user.Settings.isEnabled)
                {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
                if (!user.HasAccessToService(UserServicePermissions.Imap))
                {
                    rejectionInfo = "bad username or password";
                    return IMAP.CommandReplyType.NO;
                }
            }

            // Mailbox access is requested under this sessionID, and the shutdown code pairs it
            // with ReleaseAccess. A refusal is reported to the client as a bad login.
            if (this.mailman.RequestMailbox(userName, this.sessionID, false, out this.mailboxManager) != MailboxAccessReplyType.OK)
            {
                rejectionInfo = "bad username or password";
                return IMAP.CommandReplyType.NO;
            }

            // The ping handler lets the manager confirm that this session is still present. The
            // last login time is recorded only after every check has passed.
            this.mailboxManager.sessionPingEvent += new SessionPingDelegate(this.MailboxPingHandler);
            this.mailman.LastLoginTimes.UpdateUser(userName);

            return IMAP.CommandReplyType.OK;
        }

        /// <summary>
        /// Returns a mailbox object given its name. The mailbox must be a member of the user's mailbox
        /// </summary>
        /// <param name="mailboxName">The name of the Mailbox</param>
        /// <param name="readOnly">True if the user may only read the mailbox</param>
        /// <returns></returns>
        private Mailbox GetMailbox(string mailboxName, out bool readOnly)
        {
            // Own mailboxes come first, when logged in, then shared folders. readOnly can only
            // become true on the shared path.
            readOnly = false;
            Mailbox mailbox = null;
            if (this.mailboxManager != null)
            {
                mailbox = this.mailboxManager.GetMailbox(mailboxName);
            }

            //Try again as a shared mailbox by name
            if (mailbox == null)
            {
                mailbox = this.GetSharedMailbox(mailboxName, out readOnly);
            }

            return mailbox;
        }

        /// <summary>
        /// Returns a mailbox object given its name formatted as a shared mailbox of the logged in user.
        /// </summary>
        /// <param name="mailboxName">The name of the Mailbox</param>
        /// <param name="readOnly">True if the user's share permission doesn't give full access</param>
        /// <returns></returns>
        private Mailbox GetSharedMailbox(string mailboxName, out bool readOnly)
        {
            readOnly = false;
            // The name is compared, trimmed and lower-cased, with each folder share's friendly
            // name, and the first match wins. The owner's address is the owner's username plus
            // this user's DomainName, so owner "sales" becomes "sales@" plus that name. The folder
            // is opened by its original name in the owner's manager.
            string requestedMailboxName = mailboxName.Trim().ToLowerInvariant();
            Mailbox requestedMailbox = null;
            MailboxManager mbMgr = null;

            foreach (ZallaLio.Config.Sharing.ShareConnector sharedItem in this.User.ShareConnectors)
            {
                if (sharedItem.Type == ZallaLio.Config.Sharing.ShareType.Folder
                    && sharedItem.ItemFriendlyName.Trim().ToLowerInvariant() == requestedMailboxName)
                {
                    string sharedByEmailAddress = string.Format("{0}@{1}", sharedItem.OwnerUsername, this.DomainName);
                    mailman.GetMailboxManager(sharedByEmailAddress, out mbMgr);
                    requestedMailbox = mbMgr.GetMailbox(sharedItem.ItemOriginalName);

                    //Abort loop if user determined from another shared item
                    if (readOnly)
                        break;

                    //Determine if the user has readonly permissions
                    readOnly = this.IsSharedMailboxReadOnly(sharedItem, requestedMailbox);

                    break;
                }
            }

            return requestedMailbox;
        }

        /// <summary>
        /// Changes a shared item subscription setting
        /// </summary>
        /// <param name="mailboxName"></param>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        private bool SetSharedMailboxSubscription(string mailboxName, bool subscribe)
        {
            // Same matching as GetSharedMailbox. The flag is stored on the connector and the user
            // is saved. Returns false when no folder share has that name.
            string requestedMailboxName = mailboxName.Trim().ToLowerInvariant();
            foreach (ZallaLio.Config.Sharing.ShareConnector sharedItem in this.User.ShareConnectors)
            {
                if (sharedItem.Type == ZallaLio.Config.Sharing.ShareType.Folder
                    && sharedItem.ItemFriendlyName.Trim().ToLowerInvariant() == requestedMailboxName)
                {
                    sharedItem.Subscribed = subscribe;
                    this.User.Save();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renames the mailbox using the friendly name of the shared item
        /// </summary>
        /// <param name="existingMailboxName"></param>
        /// <param name="newMailboxName"></param>
        /// <returns></returns>
        private bool RenameSharedMailbox(string existingMailboxName, string newMailboxName)
        {
            // Only the friendly name stored on this user's connector changes, and the new name is
            // kept exactly as given.
            string originalMailboxName = existingMailboxName.Trim().ToLowerInvariant();
            foreach (ZallaLio.Config.Sharing.ShareConnector sharedItem in this.User.ShareConnectors)
            {
                if (sharedItem.Type == ZallaLio.Config.Sharing.ShareType.Folder
                    && sharedItem.ItemFriendlyName.Trim().ToLowerInvariant() == originalMailboxName)
                {
                    sharedItem.ItemFriendlyName = newMailboxName;
                    this.User.Save();
                    //found the mailbox so return true regardless of save being successful.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the share connector from the user
        /// </summary>
        /// <param name="mailboxName"></param>
        /// <returns></returns>
        private bool DeleteSharedMailbox(string mailboxName)
        {
            // Removes this user's connector to the folder and saves the user; returns false when
            // no folder share has that name.
            string requestedMailboxName = mailboxName.Trim().ToLowerInvariant();
            foreach (ZallaLio.Config.Sharing.ShareConnector sharedItem in this.User.ShareConnectors)
            {
                if (sharedItem.Type == ZallaLio.Config.Sharing.ShareType.Folder
                    && sharedItem.ItemFriendlyName.Trim().ToLowerInvariant() == requestedMailboxName)
                {
                    this.User.RemoveShareConnector(sharedItem.Key);
                    this.User.Save();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines the read-only permission based on the user's permission to the shared item folder
        /// </summary>
        /// <param name="sharedItem"></param>
        /// <param name="sharedMailbox"></param>
        /// <returns></returns>
        private bool IsSharedMailboxReadOnly(ZallaLio.Config.Sharing.ShareConnector sharedItem, Mailbox sharedMailbox)
        {
            try
            {
                // Only Full permission allows writing. Any other permission, or an error while
                // looking it up, gives read-only.
                ZallaLio.Config.Sharing.SharingPermission sharePermission = this.mailman.GetMailboxSharePermission(this.UserName, sharedItem, sharedMailbox);
                if (sharePermission == ZallaLio.Config.Sharing.SharingPermission.Full)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Event handler for the ping event from the MailboxManager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void MailboxPingHandler(object sender, SessionPingEventArgs args)
        {
            // Answers the manager's ping by checking this session in under its sessionID.
            this.mailboxManager.SessionCheckIn(this.sessionID);
        }

        /// <summary>
        /// Parses the tag, command, and arguments from a line of data
        /// </summary>
        /// <param name="commandLine">The command line</param>
        /// <param name="tag">The parsed command tag</param>
        /// <param name="command">The parsed command</param>
        /// <param name="argsText">The parsed arguments</param>
        private void ParseCommand(string commandLine, out string tag, out string command, out string argsText)
        {
            int startIndex = 0;
            int endIndex;
            tag = "";
            command = "";
            argsText = "";

            // Whitespace is trimmed and runs of spaces collapsed. The text up to the first space
            // is the tag, the next word is the command and the rest is the arguments, so "a1
            // SELECT  INBOX" gives "a1", "SELECT", "INBOX". A line without a space, such as
            // "DONE", gives three empty strings.
            commandLine = commandLine.Trim();
            while (commandLine.IndexOf("  ") != -1)
                commandLine = commandLine.Replace("  ", " ");
            endIndex = commandLine.IndexOf(" ");
            if (endIndex != -1)
                tag = commandLine.Substring(startIndex, endIndex);
            else
                return;
            if (commandLine.Length > endIndex)
            {
                startIndex = endIndex + 1;
                endIndex = commandLine.IndexOf(" ", startIndex);
                // For "a1 NOOP" no space follows the command, so endIndex is -1 and argsText stays
                // empty.
                if (endIndex != -1)
                    command = commandLine.Substring(startIndex, endIndex - startIndex);
                else
                    command = commandLine.Substring(startIndex);
            }
            else
            {
                return;
            }
            if ((commandLine.Length > endIndex) && (endIndex != -1))
            {
                argsText = commandLine.Substring(endIndex + 1);
            }
        }

        /// <summary>
        /// Parses an argument line into its individual variables
        /// </summary>
        /// <param name="argsLine">The arguments to parse</param>
        /// <param name="parsedArguments">The parsed variables</param>
        /// <returns>True is the retrieved items are complete and correct</returns>
        public bool ParseArgumentsLine(string argsLine, out string[] parsedArguments)
        {
            // The escaped pairs \\ and \" are masked as ** in a copy of the same length. The
            // search for a closing quote skips them, while substrings are still cut from the
            // original text.
            string argsLineFilter = argsLine.Replace("\\\\", "**").Replace("\\\"", "**");
            ArrayList buildList = new ArrayList();
            int itemStartIndex = 0;
            int index = 0;
            int depth = 0;
            parsedArguments = null;

            // Tokens are quoted strings kept with their quotes, parenthesized lists kept whole
            // with their nesting, and words that may contain a bracketed part with spaces. So
            // "Sent Items" (\Seen \Draft) BODY[HEADER.FIELDS (TO)] gives three tokens.
            while (index < argsLine.Length)
            {
                switch (argsLine[index])
                {  // get next arg
                    case '"':  // quoted arg
                        itemStartIndex = index;
                        // A quote as the last character makes the whole parse fail.
                        if (++index >= argsLine.Length) // opening " is last character...
                            return false;
                        else if (argsLine[index] == '\"')
                        {
                            // An empty quoted string becomes the two-character token "", so even
                            // an empty string yields a non-empty token.
                            buildList.Add("\"\"");
                            index++;
                        }
                        else
                        {
                            do
                                ; while (++index < argsLine.Length && argsLineFilter[index] != '\"');  // search for closing " (but ignore \\ and \" combos)
                            if (index < argsLine.Length)
                            {  // found closing "
                                // A closing quote must end the line or be followed by a space, so
                                // text such as "x"y fails the whole parse.
                                if (index + 1 < argsLine.Length && argsLine[index + 1] != ' ')
                                    return false;  // closing " not followed by ' '
                                else
                                    buildList.Add(argsLine.Substring(itemStartIndex, index + 1 - itemStartIndex));
                            }
                            else
                                return false;  // no closing "
                            index++;  // advance beyond closing "
                        }
                        break;
                    case ' ':  // spaces
                        index++;
                        break;
                    case '(':  // arg list
                        itemStartIndex = index;
                        if (++index >= argsLine.Length) // opening ( is last character...
                            return false;
                        else if (argsLine[index] == ')')
                        {  // empty list
                            buildList.Add("()");
                            index++;
                        }
                        else
                        {
                            // depth counts nesting, so "(A (B) C)" closes only at the last
                            // parenthesis. A list that never closes fails the whole parse.
                            depth = 1;
                            while (depth > 0 && ++index < argsLine.Length)
                                switch (argsLine[index])
                                {
                                    case ')':
                                        depth--;
                                        break;
                                    case '(':
                                        depth++;
                                        break;
                                } // while
                            if (index < argsLine.Length)
                            {  // found closing )
                                if (index + 1 < argsLine.Length && argsLine[index + 1] != ' ')
                                    return false;  // closing ) not followed by ' '
                                else
                                    buildList.Add(argsLine.Substring(itemStartIndex, index + 1 - itemStartIndex));
                            }
                            else
                                return false;  // no closing )
                            index++;  // advance beyond closing )
                        }
                        break;
                    default:  // single words
                        // A word ends at the next space unless inside [ ], so in
                        // BODY[HEADER.FIELDS (TO CC)] the spaces within the brackets stay in the
                        // token. An unclosed '[' takes the rest of the line as the word.
                        itemStartIndex = index;
                        while (++index < argsLine.Length && argsLine[index] != ' ')
                        {
                            switch (argsLine[index])
                            {
                                case '[':  // special case [...]
                                    do
                                        ; while (++index < argsLine.Length && argsLine[index] != ']');
                                    if (index >= argsLine.Length)
                                        goto breakDWhile;
                                    break;
                            }  // end switch
                        }
                    breakDWhile:
                        buildList.Add(argsLine.Substring(itemStartIndex, index - itemStartIndex));
                        index++;
                        break;
                }  // end switch
            }  // end while
            // On success every token of the line is returned. An empty line gives an empty array
            // and true.
            parsedArguments = new string[buildList.Count];
            buildList.CopyTo(parsedArguments);
            return true;
        }

        /// <summary>
        /// Parses the FETCH command fetch items
        /// </summary>
        /// <param name="argsLine">The fetch list to parse</param>
        /// <param name="fetchItems">The parsed fetch items</param>
        /// <returns>True if successful, otherwise false</returns>
        public static bool ParseFetchItems(string argsLine, out string[] fetchItems)
        {
            // Same tokenizer as ParseArgumentsLine, applied to the inside of a FETCH item list. It
            // is static and uses no session state.
            string argsLineFilter = argsLine.Replace("\\\\", "**").Replace("\\\"", "**");
            ArrayList buildList = new ArrayList();
            int itemStartIndex = 0;
            int index = 0;
            int depth = 0;
            fetchItems = null;

            while (index < argsLine.Length)
            {
                switch (argsLine[index])
                {  // get next arg
                    case '"':  // quoted arg
                        itemStartIndex = index;
                        if (++index >= argsLine.Length) // opening " is last character...
                            return false;
                        else if (argsLine[index] == '\"')
                        {
                            buildList.Add("\"\"");
                            index++;
                        }
                        else
                        {
                            do
                                ; while (++index < argsLine.Length && argsLineFilter[index] != '\"');  // search for closing " (but ignore \\ and \" combos)
                            if (index < argsLine.Length)
                            {  // found closing "
                                if (index + 1 < argsLine.Length && argsLine[index + 1] != ' ')
                                    return false;  // closing " not followed by ' '
                                else
                                    buildList.Add(argsLine.Substring(itemStartIndex, index + 1 - itemStartIndex));
                            }
                            else
                                return false;  // no closing "
                            index++;  // advance beyond closing "
                        }
                        break;
                    case ' ':  // spaces
                        index++;
                        break;
                    case '(':  // arg list
                        itemStartIndex = index;
                        if (++index >= argsLine.Length) // opening ( is last character...
                            return false;
                        else if (argsLine[index] == ')')
                        {  // empty list
                            buildList.Add("()");
                            index++;
                        }
                        else
                        {
                            depth = 1;
                            while (depth > 0 && ++index < argsLine.Length)
                                switch (argsLine[index])
                                {
                                    case ')':
                                        depth--;
                                        break;
                                    case '(':
                                        depth++;
                                        break;
                                } // while
                            if (index < argsLine.Length)
                            {  // found closing )
                                if (index + 1 < argsLine.Length && argsLine[index + 1] != ' ')
                                    return false;  // closing ) not followed by ' '
                                else
                                    buildList.Add(argsLine.Substring(itemStartIndex, index + 1 - itemStartIndex));
                            }
                            else
                                return false;  // no closing )
                            index++;  // advance beyond closing )
                        }
                        break;
                    default:  // single words
                        itemStartIndex = index;
                        while (++index < argsLine.Length && argsLine[index] != ' ')
                        {
                            switch (argsLine[index])
                            {
                                case '[':  // special case [...]
                                    do
                                        ; while (++index < argsLine.Length && argsLine[index] != ']');
                                    break;
                            }  // end switch
                        }
                        buildList.Add(argsLine.Substring(itemStartIndex, index - itemStartIndex));
                        index++;
                        break;
                }  // end switch
            }  // end while
            fetchItems = new string[buildList.Count];
            buildList.CopyTo(fetchItems);
            return true;
        }

        /// <summary>
        /// Cleans a quoted string of its closing quotes and handles quote escapes
        /// </summary>
        /// <param name="quotedString">The string to clean</param>
        /// <returns></returns>
        private string CleanQuotedString(string quotedString)
        {
            // Only text that starts with a quote changes: the first and last characters are
            // dropped and the escaped backslash and quote are restored, so "Sent Items" in quotes
            // gives Sent Items. Unquoted names and single characters come back unchanged.
            if (quotedString.Length > 1)
            {
                if (quotedString[0] == '"')
                {
                    return quotedString.Substring(1, quotedString.Length - 2).Replace("\\\\", "\\").Replace("\\\"", "\"");
                }
            }

            return quotedString;
        }

        /// <summary>
        /// Sends the available outgoing data to the client
        /// </summary>
        /// <param name="dataLines"></param>
        private void SendData(ArrayList dataLines)
        {
            // Each string is sent as its own write, in list order, and each goes through the
            // string overload and its event.
            foreach (string temp in dataLines)
            {
                this.SendData(temp);
            }
        }

        /// <summary>
        /// Sends the available outgoing data to the client.
        /// Call this method if you have a string to convert to bytes yourself
        /// </summary>
        /// <param name="dataStr"></param>
        private void SendData(string dataStr)
        {
            base.SendData(dataStr); //SM-8236 Do not put anything here as base has its own reporting for stats

            // Every text reply is passed to serverResponseEvent listeners after it is sent. Byte
            // data from FetchReceiver does not pass through this method.
            if (this.serverResponseEvent != null)
                this.serverResponseEvent(this.sessionID, dataStr);
        }
        #endregion
    }
}
