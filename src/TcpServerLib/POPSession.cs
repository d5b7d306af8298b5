/*
 * Runs one POP3 conversation over a TCP connection. The constructor sends a greeting that ends
 * with an APOP challenge token. Commands arrive by one of two paths: StartProcessing runs a
 * blocking read loop that calls ProcessCommand, and an outside dispatcher can instead call
 * StartAsyncProcessing, then ProcessAsyncData with each received buffer, then
 * CheckAndPerformTimeOut, then EndAsyncProcessing. Both paths parse a line and switch to one
 * method per command. USER/PASS or APOP log in and lock a mailbox through Mailman, after which
 * STAT, LIST, UIDL, RETR, TOP and DELE work on a lazily built message list, and QUIT expunges the
 * flagged deletions. The handlers share the authentication flag, user name, mailbox, manager,
 * message list and the streaming buffer.
 */
namespace TcpServerLib
{
	using System;
	using System.Text;
	using System.Threading;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using EvbeDex.Common;
	using EvbeDex.ZallaLio.MailStore;
	using EvbeDex.ZallaLio.MailStore.Stats;
	using EvbeDex.ZallaLio.GroupFileAccess;
	using EvbeDex.ZallaLio.Utilities;
	using ZallaLio.Config.Logging;
	using ZallaLio.Config.Security;
	using TcpServerLib.POP;

	/// <summary>
	/// Session state lives in instance fields: isAuthenticated gates every mailbox command, and
	/// mailbox and mailboxManager are set by ValidateUser or APOP.
	/// </summary>
	public class POPSession : TcpSession
	{
        public string SessionID
        {
            get
            {
                return this.sessionID;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        /// <summary>
        /// Built on first read by LoadMessageList and then kept for the whole session, so a POP
        /// message number is always a 1-based position in this list; DELE only flags entries, so
        /// numbers do not shift during the session.
        /// </summary>
        public ArrayList MessageList
        {
            get
            { 
                if (this.messageList == null)
                    LoadMessageList();
                return this.messageList; 
            }
        }
        internal ValidateIPHandler validateIPAddressEvent;
        internal AuthUserEventHandler authUserEvent;
        internal GetMessagesInfoHandler getMessagesListEvent;
		internal GetMessageHandler getMailEvent;  //Get this.mail message
		internal DeleteMessageHandler deleteMessageEvent;
		internal GetTopLinesHandler getTopLinesEvent;  //Get this.message data for the TOP command
		/// <summary>
		/// Message that RETRAsync hands to RETRAsyncThread; it is written just before the worker
		/// thread starts and read only by that thread.
		/// </summary>
		private MailMessage asyncTempMessage = null;
		/// <summary>
		/// Message number that goes with asyncTempMessage; used only in the completion log line of
		/// RETRAsyncThread.
		/// </summary>
		private int asyncMessageNumber = 0;

        /// <summary>
        /// Sum of Size over the messages kept by LoadMessageList at load time; DELE does not lower
        /// it, unlike the totals computed by GetMessageListInfo.
        /// </summary>
        public long MessageListSize
        {
            get
            {
                if (this.messageList == null)
                    LoadMessageList();
                return this.messageListSize;
            }
        }
		
        /// <summary>
        /// Holds the name from USER until PASS checks it; a failed PASS clears it, and APOP sets it
        /// directly.
        /// </summary>
        internal string userName = "";
        private string password = "";
        /// <summary>
        /// APOP challenge "&lt;guid@host&gt;" sent at the end of the greeting; the APOP overload of
        /// ValidateUser puts it in front of the stored password before hashing.
        /// </summary>
        private string md5Prefix = "";

        /// <summary>
        /// Idle limit in milliseconds; the constructor replaces it with minutes * 60 * 1000, so a
        /// setting of 5 gives 300000.
        /// </summary>
        private int commandIdleTimeOut = 80000; //Timeout for sessions. This gets set from settings when this.mailman is initialized
        private string sessionTimeoutStr = "-ERR Session timeout, OK POP Server signing off\r\n";
        /// <summary>
        /// Environment.TickCount of the last command in the blocking loop; MessageFeeder also
        /// refreshes it during long transfers.
        /// </summary>
        private long lastCommandTime = 0;
        private long messageListSize = 0;
		/// <summary>
		/// TickCount used by CheckAndPerformTimeOut; ProcessAsyncData sets it on every buffer and
		/// MessageFeeder on every streamed line.
		/// </summary>
		private int asyncLastCommandTime = 0;
        /// <summary>
        /// Counts every BadCommand call; no code in this class lowers it, so the limit covers the
        /// whole session.
        /// </summary>
        private int badCommandCount = 0;
        private ArrayList messageList = null;
        private Mailman mailman = null;
        private MailboxManager mailboxManager = null;
        private Mailbox mailbox = null;
        private bool isAuthenticated = false;
		/// <summary>
		/// Set by BadCommand when the bad-command limit is reached, or by RETRAsyncThread when even
		/// its error reply fails; both command paths stop once it is true.
		/// </summary>
		private bool quit = false;
        /// <summary>
        /// Makes ReportNewConnection count a login once, whichever of PASS or APOP succeeds.
        /// </summary>
        private bool newDomainAndUserConnectionReported = false;
        /// <summary>
        /// Set by MessageFeeder at the first blank line; if it stays false after streaming, RETR
        /// appends a CRLF itself before the final dot line.
        /// </summary>
        private bool headerFinished = false;
        /// <summary>
        /// Collects dot-stuffed lines between socket writes; MessageFeeder flushes it once it
        /// passes 4096 characters, and the caller flushes the rest.
        /// </summary>
        private StringBuilder messageFeederBuffer = new StringBuilder();

        /// <summary>
        /// Called by the base session with byte counts; the count goes to the per-user stat and, in
        /// enterprise mode, to a performance counter too.
        /// </summary>
        protected override void ReportBandwidth(int bandwidthUsage)
        {
            this.bandwidthStat.UpdateStat(bandwidthUsage);
            if (this.mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("POP In Bandwidth", bandwidthUsage);
        }
        
        /// <summary>
        /// Counts one termination; called for idle timeouts and when the bad-command limit is
        /// reached.
        /// </summary>
        private void ReportTermination()
        {   
            this.terminationStat.UpdateStat(1);
			if (this.mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("POP Terminated Connections");
        }

        /// <summary>
        /// Each stat reports to the user and domain given by SetStatsUser after login and is
        /// flushed by DoFinalReport in EndAsyncProcessing.
        /// </summary>
        public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.Pop_Bandwidth, UserStatType.Pop_Bandwidth);
        public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.Pop_BadCommands, UserStatType.Pop_BadCommands);
        public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.Pop_Terminations, UserStatType.Pop_Terminations);

        /// <summary>
        /// The domain is the value Parser.StripDomain returns for the login name, and all three
        /// stats report to the same user and domain.
        /// </summary>
        public void SetStatsUser(string user)
        {
            string domain = Parser.StripDomain(user);
            this.bandwidthStat.SetUserAndDomainToReportTo(user, domain);
            this.badCommandStat.SetUserAndDomainToReportTo(user, domain);
            this.terminationStat.SetUserAndDomainToReportTo(user, domain);
        }


		public POPSession(TcpSessionSettings sessionSettings): 
			base(sessionSettings)
		{	
			// Gets the Mailman instance that supplies settings, users, domains and mailbox locks
			// for the rest of the session.
			this.mailman = Mailman.Get();
			this.commandIdleTimeOut = this.mailman.settings.POPSettings.popCommandIdleTimeoutInMinutes * 60 * 1000;
			
			string banner = this.mailman.settings.POPSettings.popBanner;
			ReplaceBannerVariables(ref banner, sessionSettings);
			
			// Fresh token per connection: a new GUID in lowercase plus the host name for the local
			// endpoint, wrapped in angle brackets, so each APOP digest is valid only for this
			// session.
			this.md5Prefix = "<" + System.Guid.NewGuid().ToString().ToLowerInvariant() + "@" + this.mailman.settings.GetHostName(sessionSettings.ClientSocket.LocalEndPoint) + ">";
			// The greeting is "+OK <banner> <token>"; APOP clients read the token from this line
			// and hash it with their password.
			SendData(string.Format("+OK {0} {1}\r\n", banner, this.md5Prefix));

            if (this.mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("POP New Connections");
		}
		
		/// <summary>
		/// Sets both timers to now so the first idle window is measured from the connect time
		/// rather than from zero.
		/// </summary>
		public override void StartAsyncProcessing()
		{
            if (this.log != null)
				this.log.Add(string.Format("[{0}][{1}] connected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
			this.lastCommandTime = Environment.TickCount;
			this.asyncLastCommandTime = Environment.TickCount;
		}

		/// <summary>
		/// Cleanup for the async path: notify listeners, close the socket, then release the
		/// mailbox.
		/// </summary>
		public override void EndAsyncProcessing()
		{
            if (this.clientConnectionClosedEvent != null)
                this.clientConnectionClosedEvent(this.SessionID);
            this.clientSocket.Close();

			if (this.mailboxManager != null)
			{	
				// Unhooking is wrapped so a failure here cannot stop the saves and the lock
				// release that follow.
				try {this.mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);} catch {}

				// Save runs before ReleaseAccess, so the manager's state is written while this
				// session still holds the lock.
				this.mailboxManager.Save();
				this.mailboxManager.FreeMemory();
				this.mailboxManager.ReleaseAccess(this.sessionID);
			}
			if (this.mailbox != null)
				this.mailbox.SaveState(true);
			if (this.log != null)
				this.log.Add(string.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
            // Flushes the stats that have collected since SetStatsUser.
            this.terminationStat.DoFinalReport();
            this.badCommandStat.DoFinalReport();
            this.bandwidthStat.DoFinalReport();
		}

		/// <summary>
		/// Blocking path: runs on its own thread, polls the socket and handles one line per pass
		/// until QUIT, the quit flag, a timeout or an exception ends it; the finally block then
		/// does the release sequence.
		/// </summary>
		public override void StartProcessing()
		{
			string commandStr = "";
			
            try
            {
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] connected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);

                this.lastCommandTime = Environment.TickCount;

                // Polls instead of blocking on a read so the idle timeout can be checked between
                // commands.
                while(true)
                {
                    // There is a command to read if Available counter is > 0
                    if (this.clientSocket.Available > 0)
                    {
                        // Gets exactly 1 command. If command is not terminated by CRLF and times-out, we disconnect
                        ReadLineFromSocket(this.commandIdleTimeOut, out commandStr);
                        // ProcessCommand's return value is not used here; the loop stops on the
                        // QUIT text or the quit flag instead.
                        ProcessCommand(commandStr);
                        this.lastCommandTime = Environment.TickCount;
                        // Tests the raw line, so "quit" in any case ends the loop even if
                        // ProcessCommand threw.
                        if (commandStr.ToUpperInvariant().StartsWith("QUIT") || this.quit)
                            break;
                    }

                    // Only check timeout if we are done reading for now
                    if (this.clientSocket.Available == 0)
                    {
                        // Example: with a 300000 ms limit and the last command at tick 1000, the
                        // session ends once TickCount passes 301000.
                        if (Environment.TickCount > this.lastCommandTime + this.commandIdleTimeOut)
                        {
                            SendData(this.sessionTimeoutStr);
                            ReportTermination();
                            if (this.log != null)
                                this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, this.sessionTimeoutStr), LogLevels.Detailed);
                            break;
                        }
                        // Short sleep so an idle session does not spin the CPU while it waits for
                        // input.
                        Thread.Sleep(100);
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
                // Thrown when thread is aborted. Do nothing so that we can get to the finally block to clean things up
            }
            catch(Exception ex)
            {
                // A dropped client is not logged as an error; the return still passes through the
                // finally block below.
                if (!this.clientSocket.Connected)
                {
                    if (this.clientConnectionClosedEvent != null)
                        this.clientConnectionClosedEvent(this.SessionID);
                    return;
                }
                else
                {
                    if (this.errorEvent != null)
                        this.errorEvent(ex);
                        
                    if (this.log != null)
                        this.log.Add(string.Format("[{0}][{1}] Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, ex.Message, ex.StackTrace), LogLevels.Exception);
                }
            }
            finally
            {
                // Same release order as EndAsyncProcessing: notify, close, unhook, save, free,
                // release the lock, save the mailbox state.
                if (this.clientConnectionClosedEvent != null)
                    this.clientConnectionClosedEvent(this.SessionID);
                this.clientSocket.Close();
				
				if (this.mailboxManager != null)
				{
					try {this.mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);} catch {}

					this.mailboxManager.Save();
					this.mailboxManager.FreeMemory();
					this.mailboxManager.ReleaseAccess(this.sessionID);
				}
				if (this.mailbox != null)
					this.mailbox.SaveState(true);
					
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.Detailed);
			}
		}

		/// <summary>
		/// Returns true to tell the dispatcher to end the session; false keeps it open.
		/// </summary>
		public override bool ProcessAsyncData(byte[] memStream)
		{
			// Any received data counts as activity, even when it holds no full command.
			this.asyncLastCommandTime = Environment.TickCount;
			// Data from a blacklisted address is not processed and ends the session; the
			// NoIncrement call leaves the blacklist counter unchanged.
			if (this.mailman.settings.AccessManagers_Pop.IsBlackListedNoIncrement(this.connectedIP))
				return true;
			// Bytes are decoded with the platform default code page, not a fixed encoding.
			string inpBuff = Encoding.Default.GetString(memStream);
            if (inpBuff.EndsWith("\r\n"))
                inpBuff = inpBuff.Substring(0, inpBuff.Length - 2);
			// Example: "USER a\r\nPASS b\r\n" loses its final CRLF, turns into "USER a\rPASS b"
			// and splits into two commands; a lone LF does not split.
			string[] inpCommands = inpBuff.Replace("\r\n", "\r").Split('\r');

			foreach(string cmd in inpCommands)
			{
                // Stops at the first command that ends the session, so any later commands in the
                // same buffer are dropped.
                if (ProcessAsyncCommand(cmd.Trim()))
					return true;
			}

			return false;
		}

        public override bool CheckAndPerformTimeOut()
        {
            // A limit of 0 turns off the timeout here; otherwise it works like the check in the
            // blocking loop but uses asyncLastCommandTime.
            if (this.commandIdleTimeOut > 0 && Environment.TickCount > this.asyncLastCommandTime + this.commandIdleTimeOut)
            {
                SendData(this.sessionTimeoutStr);
                ReportTermination();
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, this.sessionTimeoutStr), LogLevels.Detailed);
                return true;
            }
            // With no timeout, a quit set by BadCommand or RETRAsyncThread still ends the session.
            return this.quit;
        }
        /// <summary>
        /// Replies with the given error until the count reaches popMaxBadCommands; at that point
        /// the closing message replaces it and the session is marked to quit. Example: with a limit
        /// of 3, the first two bad commands get their own errors and the third closes the session.
        /// </summary>
        private void BadCommand(string OriginalError)
        {
            this.badCommandCount++;
            this.badCommandStat.UpdateStat(1);
			if (this.mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("POP Bad Commands");
			if (this.badCommandCount >= this.mailman.settings.POPSettings.popMaxBadCommands)
			{
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] Closing transmission channel: too many bad commands", this.connectedIP, this.sessionID), LogLevels.Detailed);
				SendData("-ERR Too many bad commands, closing transmission channel\r\n");
				this.quit = true;
                ReportTermination();
			}
			else
			{
				SendData(OriginalError);
			}
		}

		/// <summary>
		/// Async dispatcher: returns true when the session should end, either right after QUIT or
		/// when the quit flag is set.
		/// </summary>
		private bool ProcessAsyncCommand(string popCommandText)
		{
			try
			{
				//Parse the recieved command line and retrieve command and arguments
				string popCommand;
				string argsText;
				// Only the command name from the parser is used; each handler gets its arguments
				// again from the raw text through GetArgsText.
				ParsePOPCommandLine(popCommandText, out popCommand, out argsText);

				//Perform required actions depending on the command recieved
				if (this.log != null)
				{
					// Any line with "pass " anywhere in it is logged as a masked PASS, so the
					// password does not reach the log.
					if (popCommandText.ToLowerInvariant().IndexOf("pass ") != -1)
						this.log.Add(string.Format("[{0}][{1}] PASS XXXX", this.connectedIP, this.sessionID), LogLevels.Detailed);
					else
						this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, popCommandText.Trim()), LogLevels.Detailed);
				}
                if (this.clientCommandEvent != null)
                    this.clientCommandEvent(this.SessionID, popCommandText.Replace("\r\n", "<CRLF>"));
				// Command names match in any case because the name is upper-cased before the
				// switch.
				switch(popCommand.ToUpperInvariant())
				{
                    case "CAPA":
                        CAPA();
                        break;
					case "USER":
						USER(GetArgsText(popCommandText, "USER"));
						break;
					case "PASS":
						PASS(GetArgsText(popCommandText, "PASS"));
						break;
					case "STAT":
                        STAT();
						break;
                    case "LAST":
                        LAST();
                        break;
					case "LIST":
						LIST(GetArgsText(popCommandText, "LIST"));
						break;

					case "RETR":
						// The async path uses RETRAsync, which can stream large messages on a
						// worker thread.
						RETRAsync(GetArgsText(popCommandText, "RETR"));
						break;

					case "DELE":
						DELE(GetArgsText(popCommandText, "DELE"));
						break;
					case "NOOP":
						NOOP();
						break;
					case "RSET":
						RSET();
						break;
					case "QUIT":
						QUIT();
						// QUIT ends the session at once, without waiting for the quit flag.
						return true;
					case "UIDL":
						UIDL(GetArgsText(popCommandText, "UIDL"));
						break;
					case "APOP":
						APOP(GetArgsText(popCommandText, "APOP"));
						break;
					case "TOP":
						TOP(GetArgsText(popCommandText, "TOP"));
						break;
					// STLS is handled only on this async path; the blocking switch treats it as an
					// invalid command.
					case "STLS":
						STLS();
						break;
					default:
						BadCommand("-ERR Invalid command\r\n");
						break;
				}
			}
			catch(Exception ex)
			{
				// Once the socket is gone no error reply is attempted and the session is ended.
				if (!this.clientSocket.Connected)
					return true;
					
				SendData("-ERR Unknown temp error\r\n");
				if (this.errorEvent != null)
					this.errorEvent(ex);
					
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}]Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, ex.Message, ex.StackTrace), LogLevels.Exception);
			}
			return this.quit;
		}


        /// <summary>
        /// Blocking counterpart of ProcessAsyncCommand; RETR here always streams on the calling
        /// thread, and the method returns true only when an exception happens on a closed socket.
        /// </summary>
        private bool ProcessCommand(string popCommandText)
        {
            try
            {
                //Parse the recieved command line and retrieve command and arguments
                string popCommand;
                string argsText;
                ParsePOPCommandLine(popCommandText, out popCommand, out argsText);

                //Perform required actions depending on the command recieved
                if (this.log != null)
                {
                    if (popCommandText.ToLowerInvariant().IndexOf("pass ") != -1)
                        this.log.Add(string.Format("[{0}][{1}] PASS XXXX", this.connectedIP, this.sessionID), LogLevels.Detailed);
                    else
                        this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, popCommandText.Trim()), LogLevels.Detailed);
                }

                if (this.clientCommandEvent != null)
                    this.clientCommandEvent(this.SessionID, popCommandText.Replace("\r\n", "<CRLF>"));
                // Same command table as the async switch, except for STLS and the RETR variant.
                switch (popCommand.ToUpperInvariant())
                {
                    case "CAPA":
                        CAPA();
                        break;
                    case "USER":
					    USER(GetArgsText(popCommandText, "USER"));
					    break;
					case "PASS":
						PASS(GetArgsText(popCommandText, "PASS"));
						break;
					case "STAT":
						STAT();
						break;
					case "LAST":
                        LAST();
                        break;
					case "LIST":
						LIST(GetArgsText(popCommandText, "LIST"));
						break;
					case "RETR":
						RETR(GetArgsText(popCommandText, "RETR"));
						break;
					case "DELE":
						DELE(GetArgsText(popCommandText, "DELE"));
						break;
					case "NOOP":
						NOOP();
						break;
					case "RSET":
						RSET();
						break;
					case "QUIT":
						QUIT();
						break;
					case "UIDL":
						UIDL(GetArgsText(popCommandText, "UIDL"));
						break;
					case "APOP":
						APOP(GetArgsText(popCommandText, "APOP"));
						break;
					case "TOP":
						TOP(GetArgsText(popCommandText, "TOP"));
						break;
                    default:
                        BadCommand("-ERR Invalid command\r\n");
                        break;
				}
			}
			catch(Exception ex)
			{
				if (!this.clientSocket.Connected)
					return true;
					
				SendData("-ERR Unknown temp error\r\n");
				if (this.errorEvent != null)
					this.errorEvent(ex);
					
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}]Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, ex.Message, ex.StackTrace), LogLevels.Exception);
			}
			return false;
		}

		//START COMMAND IMPLEMENTATIONS
		private void STLS()
		{
			// STLS is refused after login or once TLS is active, and each refusal counts as a bad
			// command.
			if (this.isAuthenticated)
			{
				BadCommand("-ERR STLS must be done before authentication\r\n");
				return;
			}
			else if (this.isSSL)
			{
				BadCommand("-ERR STLS is already active\r\n");
				return;
			}
			// The +OK goes out in plain text first, because the client starts the TLS handshake
			// only after it reads this reply.
			SendData("+OK Start TLS negotiation\r\n");

			try
			{
				// If the handshake fails, the error is only logged and isSSL stays false.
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
		/// USER only stores the name; the check against the user store happens in PASS.
		/// </summary>
		private void USER(string argsText)
		{
			//USER <username>
			//Parse arguments and check syntax
            string[] args = argsText.Split(' ');
			// Order of checks: already logged in, then a name already given, then syntax; each
			// failure goes through BadCommand.
			if (this.isAuthenticated)
			{
				BadCommand("-ERR You are already authenticated\r\n");
			}
			else if (this.userName.Length > 0)
			{
				BadCommand("-ERR username is already specified, please specify password\r\n");
			}
			else if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{USER username}\r\n");
			}
			else
			{
				//Check for username and password
				string userName = args[0];
				// A second USER before PASS is refused by the check above, so this name stays
				// until PASS succeeds or clears it.
				this.userName = userName; //Store for future use
				SendData("+OK User:'" + userName + "' ok\r\n");
			}
		}
		/// <summary>
		/// The password is the whole argument text after the command, inner spaces included.
		/// </summary>
		private void PASS(string argsText)
		{
			//PASS <password>
			string password = argsText; //Parse arguments and check syntax
			if (this.isAuthenticated)
			{
				BadCommand("-ERR You are already authenticated\r\n");
			}
			else if (this.userName.Length == 0)
			{
				BadCommand("-ERR please specify username first\r\n");
			}
			else if (password.Length < 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{PASS userName}\r\n");
			}
			else
			{
				//Check for username and password
				if (!ValidateUser(this.userName, password))
				{
					BadCommand("-ERR UserName or Password is incorrect\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] {2} login failed", this.connectedIP, this.sessionID, this.userName), LogLevels.Normal);
					// Clearing the name makes the client start again with USER after a failed
					// password.
					this.userName = "";  //Clear username
				}
				else
				{
					// By this point ValidateUser has already locked the mailbox and set
					// this.mailbox.
					this.password = password;  //Store for future use
					this.isAuthenticated = true;
					ReportNewConnection();
					SetStatsUser(this.userName);
					SendData("+OK Password ok\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] {2} logged in", this.connectedIP, this.sessionID, this.userName), LogLevels.Normal);
				}
			}
		}
        /// <summary>
        /// STLS is offered only when the link is not yet encrypted and the configured SSL setting
        /// has type "TLS".
        /// </summary>
        private void CAPA()
        {
            string startTls = "";
            if (this.isSSL == false)
            {
                if (this.sslSetting != null && this.sslSetting.Type == "TLS")
                {
                    startTls = "STLS\r\n";
                }
            }

            string capa = "+OK Capability list follows\r\n"
                        + "TOP\r\n"
                        + "USER\r\n"
						+ "UIDL\r\n"
						+ startTls // STLS support
                        + "IMPLEMENTATION Evbedex_ZallaLio_1.5\r\n"
                        + ".\r\n";
            SendData(capa);
            if (this.serverResponseEvent != null)
                this.serverResponseEvent(this.sessionID, capa);
        }
		/// <summary>
		/// Example: messages of 100, 200 and 300 octets with number 2 flagged by DELE give "+OK 2
		/// 400". A reply before login is sent directly, so it does not count toward the bad-command
		/// limit.
		/// </summary>
		private void STAT() //STAT
		{
			//Check for authentication and get size of maildrop
			int messageCount, messagesSize;
			string statOutput;
			if (!this.isAuthenticated)
			{
				statOutput = "-ERR You must authenticate first.\r\n";
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] stat failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else
			{
				GetMessageListInfo(out messageCount, out messagesSize);
				statOutput = string.Format("+OK {0} {1}\r\n", messageCount, messagesSize);
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, statOutput.Trim()), LogLevels.Detailed);
			}
			SendData(statOutput);
			if (this.serverResponseEvent != null)
				this.serverResponseEvent(this.sessionID, statOutput);
		}
		/// <summary>
		/// Replies with GetMessageLast's result; an unauthenticated call is answered directly, not
		/// through BadCommand.
		/// </summary>
		private void LAST() //LAST
		{
            //Check for authentication and get id of latest read message
            uint lastMessage;
            string lastOutput;
            if (!this.isAuthenticated)
            {
                lastOutput = "-ERR You must authenticate first.\r\n";
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] last failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
            }
            else
            {
                lastMessage = GetMessageLast();
                lastOutput = string.Format("+OK {0}\r\n", lastMessage);
                if (this.log != null)
                    this.log.Add(string.Format("[{0}][{1}] {2}", this.connectedIP, this.sessionID, lastOutput.Trim()), LogLevels.Detailed);
            }
            SendData(lastOutput);
            if (this.serverResponseEvent != null)
                this.serverResponseEvent(this.sessionID, lastOutput);
        }
		/// <summary>
		/// With no argument, lists every message that is not flagged deleted under its list
		/// position; with one number, reports that message alone. Example: three messages with
		/// number 2 deleted list as "1 size" and "3 size", so numbers keep their gaps.
		/// </summary>
		private void LIST(string argsText)
		{
			//Parse arguments and check syntax
			string[] args = argsText.Split(' ');
			
			// This local variable hides the field of the same name, so LIST cannot disturb a RETR
			// running on the worker thread.
			MailMessage asyncTempMessage = null;
			if (!this.isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] list failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if (args.Length > 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{LIST [messageNr]}\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] list failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else if (argsText.Length == 0)
			{
				//Give the requested globler info or info about this.message nr
				int messageCount, messagesSize;
				GetMessageListInfo(out messageCount, out messagesSize);
				SendData(string.Format("+OK {0} messages ({1} octets)\r\n", messageCount, messagesSize));
				// Numbers come from the loop index plus one, matching the positions that the
				// single-message form and RETR accept.
				for (int rInt = 0; rInt < this.MessageList.Count; rInt++)
				{
					asyncTempMessage = (MailMessage)this.MessageList[rInt];
                    if (!asyncTempMessage.Flags.isDeleted)
						SendData(string.Format("{0} {1}\r\n", rInt + 1, asyncTempMessage.Size));
				}
				SendData(".\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] list response given with {2} messages. ", this.connectedIP, this.sessionID, messageCount), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				int messageNr;
				try
				{
					messageNr = Convert.ToInt32(args[0]);
					// Convert.ToInt32 throws on non-numeric or out-of-range text; the catch below
					// turns that into the same invalid-number reply.
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] list for message {2} failed. Message number is invalid.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] list for message failed. Bad message argument: '{2}'.", this.connectedIP, this.sessionID, args[0]), LogLevels.Detailed);
					return;
				}
				
				// The range check above already rejects numbers outside the list; this branch
				// covers a null entry in the list.
				if (asyncTempMessage == null)
				{
					BadCommand(string.Format("-ERR no such message, only {0} messages in maildrop\r\n", this.mailbox.MessageArr.Count));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] list for message {2} failed. message does not exist.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
				}
				else if (asyncTempMessage.Flags.isDeleted)
				{
					BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] list for message {2} failed. message is deleted.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
				}
				else
				{
					SendData(string.Format("+OK {0} {1}\r\n", messageNr, asyncTempMessage.Size));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] list completed for message {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
				}
			}
		}
		/// <summary>
		/// Blocking RETR: sends "+OK n octets", streams the message line by line through
		/// MessageFeeder, then ends with the dot line and marks the message seen.
		/// </summary>
		private void RETR(string argsText)
		{
			//RETR <messageNr>
			//Parse arguments and check syntax
			MailMessage asyncTempMessage = null;
			string[] args = argsText.Split(' ');
			if (!this.isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{RETR messageNr}\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				int messageNr;
				try
				{
					messageNr = Convert.ToInt32(args[0]);
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] retr failed. Invalid message number given: {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] retr failed. Syntax error. Bad message number argument: {2}", this.connectedIP, this.sessionID, args[0]), LogLevels.Detailed);
					return;
				}
				
				if (asyncTempMessage.Flags.isDeleted)
				{
					BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] retr failed.  message {2} is deleted.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
					return;
				}
				
				//Format and give reply: Return requested message
				SendData(string.Format("+OK {0} octets\r\n", asyncTempMessage.Size));
				// Both values are reset before streaming, because MessageFeeder adds to them
				// across the whole message.
				this.headerFinished = false;
				this.messageFeederBuffer = new StringBuilder();

                try
                {
                    // Occasionally the message file is gone and we cannot process it. This method prevents errors from occuring and allows other messages
                    // to process. A template reply is sent in place of the missing message.
                    asyncTempMessage.FeedMessage(this.MessageFeeder);
                }
                catch
                {
                    SendData(string.Format(TcpServerLib.POPSession.missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));
                    this.headerFinished = true;
                }

				//Send last terminating message
				if (this.messageFeederBuffer.Length > 0)
				{
					SendData(this.messageFeederBuffer.ToString());
					this.messageFeederBuffer = new StringBuilder();
				}
				// A message with no blank line gets one CRLF before the final dot line.
				if (!this.headerFinished)
					SendData("\r\n");
				SendData(".\r\n");
				// The seen flag is set only after the full reply, and GetMessageLast later reads
				// it.
				asyncTempMessage.Flags.isSeen = true;
				
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr completed for message {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
			}
		}

		/// <summary>
		/// Async RETR: messages under 25 KB (25600 octets) are sent inline as in RETR; larger ones
		/// go to a worker thread so the dispatcher is not held up during the transfer.
		/// </summary>
		private void RETRAsync(string argsText)
		{
			//RETR <messageNr>
			//Parse arguments and check syntax
			MailMessage asyncTempMessage = null;
			string[] args = argsText.Split(' ');
			if (!this.isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{RETR messageNr}\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				int messageNr;
				try
				{
					messageNr = Convert.ToInt32(args[0]);
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] retr failed. Invalid message number given: {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] retr failed. Syntax error. Bad message number argument: {2}", this.connectedIP, this.sessionID, args[0]), LogLevels.Detailed);
					return;
				}
				
				if (asyncTempMessage.Flags.isDeleted)
				{
					BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] retr failed.  message {2} is deleted.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
					return;
				}
				
				//Format and give reply: Return requested message
				SendData(string.Format("+OK {0} octets\r\n", asyncTempMessage.Size));
				// Example: a 20000-octet message is sent here, while a 30000-octet one goes to
				// RETRAsyncThread.
				if (asyncTempMessage.Size < 1024 * 25)
				{
					this.messageFeederBuffer = new StringBuilder();
					this.headerFinished = false;

                    try
                    {
                        // Occasionally the message file is gone and we cannot process it. This method prevents errors from occuring and allows other messages
                        // to process. A template reply is sent in place of the missing message.
                        asyncTempMessage.FeedMessage(this.MessageFeeder);
                    }
                    catch
                    {
                        SendData(string.Format(TcpServerLib.POPSession.missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));
                        this.headerFinished = true;
                    }

					// Send last terminating message
					if (this.messageFeederBuffer.Length > 0)
					{
						SendData(this.messageFeederBuffer.ToString());
						this.messageFeederBuffer = new StringBuilder();
					}
					if (!this.headerFinished)
						SendData("\r\n");
					SendData(".\r\n");
					asyncTempMessage.Flags.isSeen = true;
					
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] retr completed for message {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
				}
				else
				{
					// The worker reads these fields, so they are set before Start; the "+OK n
					// octets" line has already been sent at this point.
					this.asyncTempMessage = asyncTempMessage;
					this.asyncMessageNumber = messageNr;
					Thread responseThread = new Thread(new ThreadStart(this.RETRAsyncThread));
					responseThread.Start();
				}
			}
		}
		/// <summary>
		/// Worker thread body: same streaming as RETR, using the message and number that RETRAsync
		/// saved in fields.
		/// </summary>
		private void RETRAsyncThread()
		{
			try
			{
				this.messageFeederBuffer = new StringBuilder();
				this.headerFinished = false;

                try
                {
                    // Occasionally the message file is gone and we cannot process it. This method prevents errors from occuring and allows other messages
                    // to process. A template reply is sent in place of the missing message.
				    this.asyncTempMessage.FeedMessage(this.MessageFeeder);
                }
                catch
                {
                    SendData(string.Format(TcpServerLib.POPSession.missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));
                    this.headerFinished = true;
                }

				// Send last terminating message
				if (this.messageFeederBuffer.Length > 0)
				{
					SendData(this.messageFeederBuffer.ToString());
					this.messageFeederBuffer = new StringBuilder();
				}
				if (!this.headerFinished)
					SendData("\r\n");
				SendData(".\r\n");
				this.asyncTempMessage.Flags.isSeen = true;
				
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] retr completed for message {2}", this.connectedIP, this.sessionID, this.asyncMessageNumber), LogLevels.Detailed);
			}
			catch
			{
				try
				{
					SendData("-ERR Temporary error retreiving mail\r\n");
				}
				catch
				{
					// If the error reply itself cannot be sent, the quit flag makes
					// CheckAndPerformTimeOut end the session on its next call.
					this.quit = true;
				}
			}
		}
		
		/// <summary>
		/// Callback that FeedMessage and FeedMessageHeaderAndLines call once for each line of the
		/// message, without its line ending.
		/// </summary>
		private void MessageFeeder(ref string line)
		{
			// The first empty or whitespace-only line marks the end of the header.
			if (!this.headerFinished && line.Trim().Length == 0)
				this.headerFinished = true;
				
			// Dot-stuffing: a line starting with "." gets one more, so ".x" goes out as "..x" and
			// is not read as the terminator.
			if (line.StartsWith("."))
				this.messageFeederBuffer.AppendFormat(".{0}\r\n", line);
			else
				this.messageFeederBuffer.AppendFormat("{0}\r\n", line);
				
			// Sends in chunks of a bit over 4 KB, so a large message is never held in memory
			// whole.
			if (this.messageFeederBuffer.Length > 1024 * 4)
			{
				SendData(this.messageFeederBuffer.ToString());
				this.messageFeederBuffer = new StringBuilder();
			}
			
			// Each line refreshes both idle timers, so a long transfer on either path does not
			// count as inactivity.
			this.asyncLastCommandTime = Environment.TickCount;
			this.lastCommandTime = Environment.TickCount;
		}
		
		/// <summary>
		/// DELE only sets the deleted flag; the message is removed at QUIT through Update, and RSET
		/// clears the flag. A message already flagged is flagged again and still gets +OK.
		/// </summary>
		private void DELE(string argsText)
		{
			//DELE <messageNr>
			//Parse arguments and check syntax
			string[] args = argsText.Split(' ');
			MailMessage asyncTempMessage = null;
			if(!this.isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] dele failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if (argsText.Length == 0 || args.Length != 1)
			{               
				BadCommand("-ERR Syntax error. Syntax:{DELE messageNr}\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] dele failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				int messageNr;
				try
				{	
					messageNr = Convert.ToInt32(args[0]);
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] dele failed. Invalid message number given: {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] dele failed. Bad message number give: {2}", this.connectedIP, this.sessionID, args[0]), LogLevels.Detailed);
					return;
				}
				// The flag is on the shared MailMessage object, so LIST, STAT, UIDL, RETR and TOP
				// see the deletion at once.
				asyncTempMessage.Flags.isDeleted = true;
				SendData(string.Format("+OK message {0} deleted\r\n", messageNr));  //Format and give reply: Mesage deletion request
				
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] message {2} marked for deletion.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
			}
		}
		private void NOOP()
		{
			//No Action
			if(this.isAuthenticated)
			{
				SendData("+OK\r\n"); //Format and give reply
			}
			else
			{
				//Did not authenticate
				BadCommand("-ERR You must authenticate first\r\n");
			}
		}
		/// <summary>
		/// Clears every deleted flag through Reset; an unauthenticated call counts as a bad
		/// command.
		/// </summary>
		private void RSET()
		{
			if (this.isAuthenticated)
			{
				//Clear temporary stored info
				Reset();
				SendData("+OK\r\n"); //Format and give reply
			}
			else
			{
				BadCommand("-ERR You must authenticate first.\r\n");
			}
		}
		private void QUIT()
		{
			// Deletions are applied before the sign-off reply; before login Update does nothing.
			Update();
			SendData("+OK POP3 server signing off\r\n"); //Format and give reply
		}
		/// <summary>
		/// Sends the header and the first nrLines body lines of one message through the same
		/// feeder; two arguments are required.
		/// </summary>
		private void TOP(string argsText)
		{
			MailMessage asyncTempMessage = null;
			//Parse arguments and check syntax
			string[] args = argsText.Split(' ');
			if(!this.isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				//did not authenticate
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] top failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if(argsText.Length == 0 || args.Length != 2)
			{
				BadCommand("-ERR Syntax error. Syntax:{TOP messageNr nrLines}\r\n");
				//did not provide proper syntax
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] top failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				int messageNr;
				int nrLines;
				try
				{
					messageNr = Convert.ToInt32(args[0]);
					// Both numbers are parsed in the same try, so bad text in either one gives the
					// combined error below.
					nrLines = Convert.ToInt32(args[1]);
					if(messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] top for message {2} failed. message number is invalid.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
				}
				catch
				{
					BadCommand("-ERR message-number or number of lines is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] top syntax error. arguments: '{2}'.", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
					return;
				}
				
				if (asyncTempMessage.Flags.isDeleted)
				{
					BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] top for message {2} failed. message is deleted.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
					return;
				}
				
				// Unlike RETR, no size is given, and after the flush only the dot line is sent,
				// with no check of headerFinished.
				SendData("+OK\r\n");
				
				//Format and give reply: Give headers and nrLines of body
				this.messageFeederBuffer = new StringBuilder();
                try
                {
                    // Occasionally the message file is gone and we cannot process it. This method prevents errors from occuring and allows other messages
                    // to process. A template reply is sent in place of the missing message.
				    asyncTempMessage.FeedMessageHeaderAndLines(nrLines, new MessageLineFeederDelegate(MessageFeeder));
                }
                catch
                {
                    SendData(string.Format(TcpServerLib.POPSession.missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));
                }
				
				// Send last terminating message
				if (this.messageFeederBuffer.Length > 0)
				{
					SendData(this.messageFeederBuffer.ToString());
					this.messageFeederBuffer = new StringBuilder();
				}
				SendData(".\r\n");
				
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] top completed for message {2}", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
			}
		}
        private void ReportNewConnection()
        {
            // The flag makes the domain and user connection stats go up once per session.
            if (this.newDomainAndUserConnectionReported) return;
            this.newDomainAndUserConnectionReported = true;
            string domain = Parser.StripDomain(this.userName);
            this.mailman.AddDomainStat(domain, DomainStatType.Pop_NewConnections, 1);
            this.mailman.AddUserStat(this.userName, UserStatType.Pop_NewConnections, 1);
        }

		//END COMMAND IMPLEMENTATIONS
        private EvbeDex.ZallaLio.MailStore.User user = null;
		/// <summary>
		/// Looked up on first use if ValidateUser or APOP has not filled it; "/" and "%" in the
		/// name count as "@", so "bob%host" is looked up as "bob@host".
		/// </summary>
		public EvbeDex.ZallaLio.MailStore.User User
		{
			get
			{
				if (this.user == null)
					this.mailman.GetUser(userName.Replace("/", "@").Replace("%", "@"), out this.user);
				return this.user;
			}
		}
		
		private string GetUIDL( uint uid )
		{
			// Example: uid 255 gives "sm_000000FF_" followed by the user's Guid, so the id stays
			// the same across sessions while the uid and Guid do.
			return String.Format( "sm_{0:X8}_{1}", uid, this.User.Guid );
		}

		/// <summary>
		/// Same shape as LIST, but each line carries the GetUIDL id instead of the size; deleted
		/// messages are left out and numbers keep their gaps.
		/// </summary>
		private void UIDL( string argsText )
		{
			//UIDL <messageNr>
			//Parse arguments and check syntax
			string[] args = argsText.Split(' ');
			if(!this.isAuthenticated)
			{
				//did not authenticate
				BadCommand("-ERR You must authenticate first.\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] uidl failed.  Not authenticated.", this.connectedIP, this.sessionID), LogLevels.Detailed);
			}
			else if (args.Length > 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{UIDL [messageNr]}\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] uidl failed.  Syntax error.  Arguments: '{2}'", this.connectedIP, this.sessionID, argsText), LogLevels.Detailed);
			}
			else if (argsText.Length == 0) 
			{
				//Give the requested globler info or info about this.message nr
				int messageCount, messagesSize;
				GetMessageListInfo(out messageCount, out messagesSize);
				SendData(string.Format("+OK {0} messages ({1} octets)\r\n", messageCount, messagesSize));
				MailMessage asyncTempMessage = null;
				for (int rInt = 0; rInt < this.MessageList.Count; rInt++)
				{
					asyncTempMessage = (MailMessage)this.MessageList[rInt];
                    if (!asyncTempMessage.Flags.isDeleted)
						SendData(string.Format("{0} {1}\r\n", rInt + 1, GetUIDL(asyncTempMessage.Uid)));
				}
				SendData(".\r\n");
				if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] uidl list given for {2} messages", this.connectedIP, this.sessionID, messageCount), LogLevels.Detailed);
			}
			else
			{
				//Check and parse arguments
				try
				{
					// Bad number text throws into the catch below, which is shared with any error
					// raised while building the reply.
					int messageNr = Convert.ToInt32(args[0]);
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR no such message\r\n");
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] uidl for message {2} failed.  Message does not exist.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
						return;
					}
					MailMessage asyncTempMessage = (MailMessage)this.MessageList[messageNr - 1];
                    if (asyncTempMessage.Flags.isDeleted)
					{
						BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] uidl for message {2} failed.  Message is deleted.", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
					}
					else
					{
						SendData(string.Format("+OK {0} {1}\r\n", messageNr, GetUIDL(asyncTempMessage.Uid)));
						if (this.log != null)
							this.log.Add(string.Format("[{0}][{1}] uidl for message {2} given", this.connectedIP, this.sessionID, messageNr), LogLevels.Detailed);
					}
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (this.log != null)
						this.log.Add(string.Format("[{0}][{1}] uidl failed.  Bad message argument: '{2}'.", this.connectedIP, this.sessionID, args[0]), LogLevels.Detailed);
				}
			}
		}
				
		/// <summary>
		/// Logs in with one command and no USER/PASS: it checks the digest, then the domain, user
		/// and POP permission, then locks the Inbox. Plus paths do not apply here.
		/// </summary>
		private void APOP(string argsText) //APOP
		{
			//Parse arguments and check syntax
			string[] args = argsText.Split(' ');
			// Exactly two space-separated tokens are needed: the user name and the hex digest.
			if (args.Length != 2)
			{
				BadCommand("-ERR syntax error. Syntax:{APOP userName md5HexHash}\r\n");
				return;
			}
 
			//Check for user, this can be done more efficiently in the future
			string userName = args[0];
			string md5HexHash = args[1];
			// The lookup fills this.user, which the digest check and the permission checks below
			// read.
			if(!this.mailman.GetUser(userName, out this.user))
			{
				BadCommand("-ERR User does not exist\r\n");
				return;
			}
			// The digest is checked against the stored password for this user and the session's
			// challenge token.
			if(!ValidateUser(userName, this.user.Password, this.md5Prefix, md5HexHash))
			{
				BadCommand("-ERR Password is incorrect\r\n");
				return;
			}
			Domain domain;
			// A disabled domain or user gets the same generic error as a wrong password, so the
			// reply does not reveal which check failed.
			if (this.mailman.GetDomain(Parser.StripDomain(userName), out domain) && !domain.settings.isEnabled)
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}
			if (!this.user.Settings.isEnabled || !this.user.HasAccessToService(UserServicePermissions.Pop))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}
			if (!this.mailman.GetMailboxManager(userName, out this.mailboxManager))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}
			// RequestMailbox writes this.mailboxManager again; any result other than OK means
			// another session holds the lock.
			if (this.mailman.RequestMailbox(userName, this.sessionID, true, out this.mailboxManager) != MailboxAccessReplyType.OK)
			{
				BadCommand("-ERR Mailbox is locked\r\n");
				return;
			}
			// The ping hook keeps the lock alive; EndAsyncProcessing and the finally block in
			// StartProcessing remove it.
			this.mailboxManager.sessionPingEvent += new SessionPingDelegate(this.MailboxPingHandler);
			this.mailbox = this.mailboxManager.Inbox;
			this.userName = userName;
			this.mailman.LastLoginTimes.UpdateUser(userName);
			this.isAuthenticated = true;
			
			//Update stats and log
			ReportNewConnection();
			SetStatsUser(this.userName);
			if (this.log != null)
					this.log.Add(string.Format("[{0}][{1}] {2} logged in", this.connectedIP, this.sessionID, this.userName), LogLevels.Normal);
			SendData("+OK authentication was successful\r\n");
		}

		/// <summary>
		/// Answers the manager's ping by checking in with this session id, which shows the lock
		/// holder is still alive.
		/// </summary>
		private void MailboxPingHandler(object sender, SessionPingEventArgs args)
		{
			this.mailboxManager.SessionCheckIn(this.sessionID);
		}
		
		/// <summary>
		/// APOP check: MD5 over the token followed by the password, encoded with the default code
		/// page, then written as lowercase hex with no dashes.
		/// </summary>
		private bool ValidateUser(string userName, string password, string md5Prefix, string md5Hash)
		{
			byte[] passwordBytes = Encoding.Default.GetBytes(md5Prefix + password);
			
			MD5 md5Hasher = new MD5CryptoServiceProvider();
			byte[] hashBytes = md5Hasher.ComputeHash(passwordBytes);
			// BitConverter gives "AB-CD-..."; lowercasing and removing dashes gives the usual
			// 32-character hex digest.
			string hashHex = BitConverter.ToString(hashBytes).ToLowerInvariant().Replace("-", "");
			// Ordinal comparison, so a client digest in uppercase hex does not match.
			if (hashHex == md5Hash)
				return true;
			return false;
		}

		private void SendData(ArrayList dataLines)
		{
			foreach(string strLine in dataLines)
				SendData(strLine);
		}
                
		/// <summary>
		/// Every reply goes through here, so serverResponseEvent sees each chunk exactly as it was
		/// sent.
		/// </summary>
		private void SendData(string dataStr)
		{
            base.SendData(dataStr);
            if (this.serverResponseEvent != null)
                this.serverResponseEvent(this.sessionID, dataStr);
		}
		
		/// <summary>
		/// PASS check: normalizes the name, fills in a domain if needed, tries plus addressing,
		/// logs in, locks the mailbox and picks the folder. Returns false at the first failure.
		/// </summary>
		private bool ValidateUser(string userName, string password)
		{
			//First see if this user exists
			string path = "inbox";
			userName = userName.Replace("/", "@").Replace("%", "@");
			Domain domain;
			// A known but disabled domain fails at once, whatever the user's own settings are.
			if (this.mailman.GetDomain(Parser.StripDomain(userName), out domain))
			{
				if (!domain.settings.isEnabled)
					return false;
			}
			else if (userName.IndexOf("@") == -1)
			{
				// A bare name with no "@" gets the domain bound to the local IP the client
				// connected to; with no such domain the login fails.
				Domain whichDomain = this.mailman.GetDomainByIP(this.localIP);
				if (whichDomain != null)
					userName = string.Format("{0}@{1}", userName, whichDomain.name);
				else
					return false;
			}
			//All users are here
			if (this.mailman.GetUser(userName, out this.user))
			{
				// A disabled user or one without POP permission fails even if the password is
				// right.
				if (!this.user.Settings.isEnabled)
					return false;
				if (!this.user.HasAccessToService(UserServicePermissions.Pop))
					return false;
			}
			else if (userName.IndexOf("+") > -1)
			{
                // Kept so the name can be restored if no plus-address reading matches.
                string originalUserName = userName;
				// The original username is invalid, see if it contains a plus path
				string[] parts = userName.Split('@');
				// Plus addressing needs a domain part; a name with no "@" fails here.
				if (parts.Length < 2)
					return false;
				string user = parts[0];
				parts = user.Split('+');
				bool found = false;
				// Tries the longest user prefix first. Example: "a+b+c@dom" tries user "a+b" with
				// folder "c", then user "a" with folder "b+c".
				for (int i = parts.Length - 1; i > 0; i--)
				{
					userName = string.Join("+", parts, 0, i) + "@" + domain;
					// Underscores in the folder part become spaces, so "Work_Stuff" opens the
					// folder "Work Stuff".
					path = string.Join("+", parts, i, parts.Length - i).Replace("_", " ");
					if (this.mailman.GetUser(userName, out this.user))
					{
						if (!this.user.Settings.isEnabled)
							return false;
						// A user without plus addressing is skipped and the next, shorter prefix
						// is tried; a disabled user ends the check.
						if (this.user.Settings.plusAddressingEnabled)
						{
							found = true;
							break;
						}
					}
				}
			    // With no match, login goes on with the original name and the Inbox.
			    if (!found)
                {
                    userName = originalUserName;
			        path = "inbox";
                }
			}
			//Then check if login is possible
			if (!this.mailman.Login(userName, password))
				return false;
			// The mailbox lock is requested only after Login succeeds.
			if (this.mailman.RequestMailbox(userName, this.sessionID, true, out this.mailboxManager) != MailboxAccessReplyType.OK)
				return false;
			// The ping handler keeps the lock held by this session while the session lives.
			this.mailboxManager.sessionPingEvent += new SessionPingDelegate(this.MailboxPingHandler);

			//Then get access to this.mailbox
			if (path == "inbox")
				this.mailbox = this.mailboxManager.Inbox;
			else
				this.mailbox = this.mailboxManager.GetMailbox(path);
			// A folder named in a plus path that cannot be found fails the login.
			if (this.mailbox == null)
				return false;
			
			//All went well
			this.mailman.LastLoginTimes.UpdateUser(userName); 
			return true;
		}

		/// <summary>
		/// Expunge applies the deletions flagged during the session; nothing happens before login
		/// or without a mailbox.
		/// </summary>
		private void Update()
		{
			//Updates maildrop with changes made
			if (this.isAuthenticated && this.mailbox != null)
				this.mailbox.Expunge(new ArrayList());
		}

		/// <summary>
		/// Clears the deleted flag on every listed message and saves the mailbox state; messages
		/// left out of the list at load time stay as they were.
		/// </summary>
		private void Reset()
		{
			//Resets tempo changes made to maildrop
			if (this.mailbox == null)
				return;

			MailMessage message = null;
			for (int m = 0; m < this.MessageList.Count; m++)
			{
				message = (MailMessage)this.MessageList[m];
				message.Flags.isDeleted = false;
			}
			// SaveState writes the cleared flags, so the undo is stored and not only held in
			// memory.
			this.mailbox.SaveState(true);
		}

        private void LoadMessageList()
        {
            this.messageList = new ArrayList();
            this.messageListSize = 0;

            if (this.mailbox == null) return;
            // Works on a copy of MessageArr, so changes to the mailbox during the loop do not
            // affect this pass.
            List<MailMessage> beh = new List<MailMessage>(this.mailbox.MessageArr);
            MailMessage message = null;
            for (int mess = 0; mess < beh.Count; mess++)
            {
                message = beh[mess];
                if (!message.Flags.isDeleted)
                {
                    // messageList was set just above, so the property adds to it directly without
                    // calling this method again.
                    this.MessageList.Add(message);
                    this.messageListSize += message.Size;
                }
            }
        }

        /// <summary>
        /// Returns the zero-based index in mailbox.MessageArr of the first unseen message, or 0
        /// when every message is seen. Example: seen, seen, unseen gives 2.
        /// </summary>
        private uint GetMessageLast()
        {
            List<MailMessage> beh = new List<MailMessage>(this.mailbox.MessageArr);
            MailMessage message = null;
            for (int mess = 0; mess < beh.Count; mess++)
            {
                message = beh[mess];
                if (!message.Flags.isSeen)
                {
                    return (uint)mess;
                }
            }
            return 0;
        }

        /// <summary>
        /// Template for a message whose file cannot be read: {0} is the user name and {1} the RFC
        /// 2822 date, and the template has its own header/body blank line.
        /// </summary>
        private static string missingMessageMessage = "From: System Administrator\r\nTo: <{0}>\r\nDate: {1}\r\nSubject: Message removed\r\n\r\nA message has been removed from this mailbox by an entity other than this program, probably by a virus scanner.\r\nThis message is a replacement for the missing message.\r\n";

		/// <summary>
		/// Counts and sums the sizes of list entries not flagged deleted; STAT, LIST and UIDL use
		/// it for their totals.
		/// </summary>
		private void GetMessageListInfo(out int messageCount, out int messagesSize)
		{
			messageCount = 0; messagesSize = 0;
			MailMessage message = null;
			for (int messNr = 0; messNr < this.MessageList.Count; messNr++)
			{
				message = (MailMessage)this.MessageList[messNr];
                if (!message.Flags.isDeleted)
				{
					messageCount++;
					messagesSize += message.Size;
				}
			}
		}

		/// <summary>
		/// Example: "  LIST   3 " is trimmed and its spaces collapsed to "LIST 3", giving command
		/// "LIST" and arguments "3"; a line with no space is all command.
		/// </summary>
		private void ParsePOPCommandLine(string commandLine, out string command, out string argsText)
		{
			command = "";
			argsText = "";
			commandLine = commandLine.Trim();
			// Only runs of spaces are collapsed; tabs are left as they are.
			while (commandLine.IndexOf("  ") != -1)
				commandLine = commandLine.Replace("  ", " ");
			int spaceAt = commandLine.IndexOf(' ');
			if(spaceAt == -1)
			{
				//No arguments in commandLine
				command = commandLine;
				return;
			}
			
			//Get command
			command = commandLine.Substring(0, spaceAt).Trim();
			
			//Get argument
			argsText = commandLine.Substring(spaceAt, commandLine.Length - spaceAt).Trim();
		}

        //Generic POP specific helper method(s)
        public static string GetArgsText(string input, string commandTextToRemove)
        {
            // Cuts off as many characters as the command name has and trims the rest, so "top 1 5"
            // with "TOP" gives "1 5" whatever the case; inner runs of spaces are kept.
            string args = input.Trim();
            if (args.Length >= commandTextToRemove.Length)
                args = args.Substring(commandTextToRemove.Length).Trim();
            return args;
        }
        public static string ParseIPFromEndPoint(string endpoint)
        {
            int tmpInt = endpoint.IndexOf(":");
            if (tmpInt > 1)
                return endpoint.Substring(0, tmpInt);
            return endpoint;
        }
	}
}
