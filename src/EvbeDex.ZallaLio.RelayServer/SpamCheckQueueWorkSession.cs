/*
 * Runs the virus and spam stages for one queued spool message and raises the completion event once
 * they finish. DoChecks runs the stages in order: the daemon virus scan, the licensed antivirus
 * product, the configured command-line programs, then the spam checks. A virus found by the scan,
 * or a message file that no longer exists after the external programs, stops the stages that
 * follow. Results go into the message's header file, while virus and connection counters are
 * static and shared by every session.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.MailStore.Spam1;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Events;
using EvbeDex.ZallaLio.Utilities;


namespace EvbeDex.ZallaLio.RelayServer
{
	public class SpamCheckQueueWorkSession
	{




		/// <summary>
		/// Backing delegate for completionEvent. It is invoked with the work item only when
		/// DoChecks finishes without an exception.
		/// </summary>
		private SpamCheckQueueWorkSessionCompletionDelegate _completionEvent = null;

		private MessageQueueWorkItem workItem = null;
		private MailStore.Log log = null;

		/// <summary>
		/// Created lazily by the mailman property and then shared by all sessions.
		/// </summary>
		private static Mailman _mailman = null;

		/// <summary>
		/// Static counters exposed through the properties below. The scan counters are changed with
		/// Interlocked because several sessions can scan at once.
		/// </summary>
		private static long virusCount = 0;
		private static int clamActiveConnections = 0;
		private static long clamNewConnections = 0;
		private static long clamFailedConnections = 0;

	

		public event SpamCheckQueueWorkSessionCompletionDelegate completionEvent
		{
			add
			{
				this._completionEvent += value;
			}
			remove
			{
				this._completionEvent -= value;
			}
		}

		protected static Mailman mailman
		{
			get
			{
				if (_mailman == null)
				{
					_mailman = Mailman.Get();

				}

				return _mailman;
			}
		}

		public static long VirusCount
		{
			get { return virusCount; }
		}

		public static long ClamActiveConnections
		{
			get { return clamActiveConnections; }
		}

		public static long ClamNewConnections
		{
			get { return clamNewConnections; }
		}

		public static long ClamFailedConnections
		{
			get { return clamFailedConnections; }
		}

		public bool trace = false;

		public SpamCheckQueueWorkSession( MessageQueueWorkItem workItem, MailStore.Log log )
		{
			
			this.workItem = workItem;
			this.log = log;
		}

		/// <summary>
		/// The later stages depend on processVirus. A virus found by the scan skips all the rest,
		/// and a missing message file after the command-line stage skips the spam checks. An
		/// exception in any stage skips the completion event and is only logged.
		/// </summary>
		public void DoChecks()
		{
			try
			{
				if (trace && log != null)
				{
					this.log.Add(string.Format("[{0}] Starting ClamD Check", this.workItem.spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
				}

				bool processVirus = DoClamDCheck();

				if (processVirus)
				{
					DoCommtouchCheck();
				}

				if (trace && log != null)
				{
					this.log.Add(string.Format("[{0}] ClamD Check Completed.  Starting Command Line Checks.", this.workItem.spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
				}

				if (processVirus)
				{
					processVirus = DoCommandLineChecks();
				}

				if (trace && log != null)
				{
					this.log.Add(string.Format("[{0}] Command Line Checks Completed.  Starting Spam Checks.", this.workItem.spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
				}

				if (processVirus)
				{
					DoSpamChecks();
				}

				if (trace && log != null)
				{
					this.log.Add(string.Format("[{0}] Spam Checks Completed.", this.workItem.spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
				}

				if (this._completionEvent != null)
				{
					this._completionEvent(this.workItem);
				}
			}
			catch (Exception ex)
			{
				string errorText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
				if (this.log != null)
					this.log.Add(errorText, global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
		}

		private void DoSpamChecks()
		{
			try
			{
				SpoolMessage spoolMessage = this.workItem.spoolMessage;

				string skipReason = "";
				// Skipped messages get no spam results written to their header file.
				if (this.SkipSpamCheck(spoolMessage, out skipReason))
				{
					if (log != null)
					{
						log.Add(string.Format("[{0}] Skipping spam checks: {1}", spoolMessage.ID, skipReason), global::ZallaLio.Config.Logging.LogLevels.Detailed);
					}
					return;
				}

				SpamCheckSession spamCheckSession = new SpamCheckSession(this.workItem.spoolMessage);

				// An empty check list means nothing is configured to run, so the header file is
				// left untouched.
				if (spamCheckSession.checkList.Count == 0)
					return;

				spamCheckSession.Log = log;
				spamCheckSession.Check();

				MailStore.Spam1.SpamCheckResult[] results = spamCheckSession.Results;
				List<SpoolHeaderKeyValuePair> headers = new List<SpoolHeaderKeyValuePair>();
				List<string> details = new List<string>();
				Dictionary<string, string> customSpamHeaders = new Dictionary<string, string>();

				// Each result adds a name/result pair to headers. Its details text is kept when
				// not empty, and every line detail is added to the same details list.
				for (int npResults = 0; npResults < results.Length; npResults++)
				{
					
					headers.Add(new SpoolHeaderKeyValuePair(results[npResults].name, results[npResults].result));
					
					if (results[npResults].details != string.Empty)
					{
						details.Add(results[npResults].details);
					}

					if (results[npResults].LineDetails.Count > 0)
					{
						foreach (string line in results[npResults].LineDetails)
						{
							// Need to also add the detail to the main list of details so it is encoded.
							details.Add(line);
						}
					}

					if (results[npResults].CustomSpamHeaders.Count > 0)
					{
						foreach (KeyValuePair<string,string> custSpamHeader in results[npResults].CustomSpamHeaders)
						{
							// A custom header name repeated across results makes Add throw. The
							// outer catch then logs the error, and none of these results reach the
							// header file.
							customSpamHeaders.Add(custSpamHeader.Key, custSpamHeader.Value);
						}
					}
				}

				spoolMessage.HeaderFile.AddSpamCheckResults(headers, details, customSpamHeaders);

				try
				{
					StringBuilder resultList = new StringBuilder();
					foreach (SpoolHeaderKeyValuePair header in spoolMessage.HeaderFile.SpamCheckResults)
					{
						// The log category is the upper-cased name cut at its first colon. For
						// example, a result named "Spf:helo" with value "pass" logs as "[SPF:
						// pass]". The trailing ", " is trimmed from the final entry.
						string category = header.name.ToUpperInvariant();

						if (category.Contains(":"))
							category = category.Substring(0, category.IndexOf(':'));

						resultList.AppendFormat("[{0}: {1}], ", category, header.val);
					}
					if (log != null)
					{
						log.Add(string.Format("[{0}] Spam check results: {1}", spoolMessage.ID, resultList.ToString().TrimEnd(new char[] { ',', ' ' })), global::ZallaLio.Config.Logging.LogLevels.Detailed);
					}
				}
				catch
				{
					// Logging Only, don't ruin flow
				}

			}
			catch (Exception ex)
			{
				string errorText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
				if (this.log != null)
					this.log.Add(errorText, global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
						
		}


		/// <summary>
		/// The checks are tried in order and the first match sets skipReason. First it looks for a
		/// remote recipient whose smart host has spam checks enabled. It then skips when there are
		/// no local recipients and no such smart host, when intra-domain skipping is on and the
		/// return path is local, when the sender authenticated, and when whitelisted-IP skipping is
		/// on and the sender's IP is permanently whitelisted.
		/// </summary>
		private bool SkipSpamCheck(SpoolMessage spoolMessage, out string skipReason)
		{
			skipReason = "";

			// Check if the domain(s) can receive through an email domainGateway
			bool domainHasGateway = false;
			foreach (Recipient recipient in spoolMessage.RemoteRecipients)
			{
				global::ZallaLio.Config.Smarthost.SmartHost smartHostBeingUsed = null;
				if (smartHostBeingUsed == null)
					spoolMessage.HeaderFile.GetSmartHostForRecipient(recipient.RecipientAddress, out smartHostBeingUsed);

				if (smartHostBeingUsed == null)
					mailman.settings.smartHostManager.AcceptMailFor(recipient.RecipientAddress, EvbeDex.Common.Parser.StripDomain(recipient.RecipientAddress), out smartHostBeingUsed);

				if (smartHostBeingUsed != null && smartHostBeingUsed.SpamChecksEnabled)
				{
					domainHasGateway = true;
					break;
				}
			}

			if (spoolMessage.LocalRecipients.Count == 0 && !domainHasGateway)
			{
				skipReason = "No local recipients";
				return true;
			}

			bool returnPathIsLocal = mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);
			if (mailman.settings.SpamCheckSettings.skipIntraDomainSpamFiltering)
			{
				if (returnPathIsLocal)
				{
					skipReason = "Intra-domain email";
					return true;
				}
			}

			if (spoolMessage.HeaderFile.IsAuthenticated)
			{
				skipReason = "User authenticated";
				return true;
			}

			if (mailman.settings.SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck)
			{
				if (mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(spoolMessage.Message.Header.SendersIP))
				{
					skipReason = "Whitelisted IP";
					return true;
				}
			}

			return false;
		}

		private void DoCommtouchCheck()
		{
			SpoolMessage spoolMessage = this.workItem.spoolMessage;

			// Runs only when the product is both licensed and enabled in settings.
			if (!mailman.settings.CommtouchAntiVirusLicensed || !mailman.settings.spamCheckCommtouch.AntiVirusEnabled)
			{
				return;
			}

			EvbeDex.Spam.Commtouch.CommtouchClientInterface ctClient = new EvbeDex.Spam.Commtouch.CommtouchClientInterface();
			EvbeDex.Spam.Commtouch.CommtouchMessageResult result = ctClient.ProcessMessage(spoolMessage.MessageFilePath, spoolMessage.LocalRecipients.ToStringArray(), spoolMessage.RemoteRecipients.ToStringArray(), mailman.settings.spamCheckCommtouch);

			if (result.Error)
			{
				if (log != null)
					log.Add(string.Format("[{0}] Unable to run Commtouch check: {1}", spoolMessage.ID, result.ErrorText), global::ZallaLio.Config.Logging.LogLevels.Exception);

				// A failed run is logged here and marked as already logged. Either way, the result
				// is stored on the header file below.
				result.ErrorLogged = true;
			}

			spoolMessage.HeaderFile.CommtouchResult = result;
		}

		/// <summary>
		/// Returns false only when the scan reports a virus. In that case recipients are notified
		/// through events, stats are recorded and the message file is deleted. A disabled scan, a
		/// scan error or an exception all return true, so the message goes on to the next stage.
		/// </summary>
		private bool DoClamDCheck()
		{
			// Get the spoolMessage from the item and create an easy reference
			SpoolMessage spoolMessage = this.workItem.spoolMessage;

			if (mailman.settings.spamCheckClamD.Enabled)
			{
				try
				{
					// Counts scans in flight. The matching decrement is in finally, so it runs on
					// every exit path, including the early return for a virus.
					Interlocked.Increment(ref clamActiveConnections);
					
					// Scan for virus with clam
					ClamDClient clamVirus = new ClamDClient(spoolMessage.MessageFilePath);

					// Should we use the remote stream or the direct shared file scan
					if (mailman.settings.spamCheckClamD.Remote)
						clamVirus.CheckStream();
					else
						clamVirus.CheckScan();

					// Log if there was an error running the check
					if (clamVirus.result.errored)
					{
						if (log != null)
						{
							log.Add(string.Format("[{0}] Unable to run Clam virus checks: {1}", spoolMessage.ID, clamVirus.result.errorText), global::ZallaLio.Config.Logging.LogLevels.Exception);
						}

						// Failed and successful scan connections are tallied separately, and the
						// enterprise edition also updates the matching performance counter.
						Interlocked.Increment(ref clamFailedConnections);
						if (mailman.IsEnterprise)
						{
							PerfCounterHelper.IncrementCounter("ClamAV Failed Connections");
						}
					}
					else
					{
						Interlocked.Increment(ref clamNewConnections);
						if (mailman.IsEnterprise)
						{
							PerfCounterHelper.IncrementCounter("ClamAV New Connections");
						}
					}
				

					// If it is a virus, report it
					if (clamVirus.result.virus)
					{

						// Log an event as well for virus
						foreach (LocalRecipient recipient in spoolMessage.LocalRecipients)
						{
							// Each event is fired inside its own try, so a failure for one
							// recipient does not stop the events for the others.
							try
							{
								List<EventArgument> args = new List<EventArgument>();
								args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
								args.Add(new EventArgumentString("toaddress", recipient.RecipientAddress));
								args.Add(new EventArgumentString("filename", spoolMessage.FileName));
								args.Add(new EventArgumentString("virusname", clamVirus.result.virusName));
								args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
								mailman.eventManager.FireEvent((int)EventHandle.VirusFound, args);
							}
							catch
							{
							}
						}

						// Remote recipients get the same event with the same arguments as local
						// ones.
						foreach (RemoteRecipient recipient in spoolMessage.RemoteRecipients)
						{
							try
							{
								List<EventArgument> args = new List<EventArgument>();
								args.Add(new EventArgumentString("fromaddress", spoolMessage.HeaderFile.ReturnPath));
								args.Add(new EventArgumentString("toaddress", recipient.RecipientAddress));
								args.Add(new EventArgumentString("filename", spoolMessage.FileName));
								args.Add(new EventArgumentString("virusname", clamVirus.result.virusName));
								args.Add(new EventArgumentString("subject", spoolMessage.Message.Header["subject"]));
								mailman.eventManager.FireEvent((int)EventHandle.VirusFound, args);
							}
							catch
							{
							}
						}

						ReportVirus(spoolMessage);

						if (File.Exists(spoolMessage.MessageFilePath))
							File.Delete(spoolMessage.MessageFilePath);

						if (log != null)
							log.Add(string.Format("[{0}] This message has been deleted because Clam found the following virus: {1}", spoolMessage.ID, clamVirus.result.virusName), global::ZallaLio.Config.Logging.LogLevels.Exception);

						return false;
					}
				}
				catch (Exception ex)
				{
					string errorText = string.Format("[{0}] Exception: {1}", this.workItem.spoolMessage.ID, ex.Message);
					if (log != null)
						log.Add(errorText, global::ZallaLio.Config.Logging.LogLevels.Exception);

				}
				finally
				{
					Interlocked.Decrement(ref clamActiveConnections);
				}
			}

			return true;
		}

		/// <summary>
		/// The external programs may alter or remove the spool file. If the file is gone
		/// afterwards, this returns false and the spam checks are not run.
		/// </summary>
		private bool DoCommandLineChecks()
		{
			// Get the spoolMessage from the item and create an easy reference
			SpoolMessage spoolMessage = this.workItem.spoolMessage;

			// Check for a command line AV application
			if (mailman.settings.VirusSettings.virusCommandEnabled)
			{
				RunCommandAV(spoolMessage, mailman.settings.VirusSettings.virusCommandPath);
			}

			// Check for an executable
			if (mailman.settings.VirusSettings.runExecutableOnSpoolMessages)
			{
				RunExe(spoolMessage);
			}

			if (!File.Exists(spoolMessage.MessageFilePath))
			{
				if (log != null)
					log.Add(string.Format("[{0}] This message no longer exists in the spool", spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);

				return false;
			}

			return true;
		}



		/// <summary>
		/// The sender's stats go to the authenticated user when one is recorded, and otherwise to
		/// the return path. When both are blank, only recipients are counted. Every local recipient
		/// also gets one virus added to its domain and user stats.
		/// </summary>
		private void ReportVirus(SpoolMessage spoolMessage)
		{
			// Update stats
			virusCount++;

			if ( mailman.IsEnterprise )
				PerfCounterHelper.IncrementCounter("Virus Count");

			string authenticatedUser = spoolMessage.HeaderFile.AuthenticatedUser;
			string returnPath = spoolMessage.HeaderFile.ReturnPath;
			string localDomainForStats = "";
			if (authenticatedUser.Trim().Length > 0)
			{
				localDomainForStats = EvbeDex.Common.Parser.StripDomain(authenticatedUser);
				mailman.AddDomainStat(localDomainForStats, DomainStatType.VirusCount, 1);
				mailman.AddUserStat(authenticatedUser, UserStatType.VirusCount, 1);
			}
			else if (returnPath.Trim().Length > 0)
			{
				localDomainForStats = EvbeDex.Common.Parser.StripDomain(returnPath);
				mailman.AddDomainStat(localDomainForStats, DomainStatType.VirusCount, 1);
				mailman.AddUserStat(returnPath, UserStatType.VirusCount, 1);
			}

			//always add stat for local recipients
			foreach (LocalRecipient recipient in spoolMessage.LocalRecipients)
			{
				mailman.AddDomainStat(recipient.DomainName, DomainStatType.VirusCount, 1);
				mailman.AddUserStat(recipient.RecipientAddress, UserStatType.VirusCount, 1);
			}
		}

		/// <summary>
		/// The configured antivirus command runs through SpoolExecutable. Its errors and log lines
		/// come back through the two handlers below, tagged with the message ID.
		/// </summary>
		private void RunCommandAV(SpoolMessage spoolMessage, string path)
		{
			try
			{
				SpoolExecutable spoolExe = new SpoolExecutable(spoolMessage, path);
				spoolExe.errorEvent += new SpoolExeErrorDelegate(LaunchCommandAV_errorEvent);
				spoolExe.logEvent += new SpoolExeLogDelegate(LaunchCommandAV_logEvent);

				spoolExe.Run();
			}
			catch (Exception ex)
			{
				string errorText = string.Format("[{2}] CommandLine AV Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID);
				if (log != null)
					log.Add(errorText, global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
		}

		private void LaunchCommandAV_errorEvent(SpoolMessage spoolMessage, Exception ex)
		{
			if (log != null)
				log.Add(string.Format("[{2}] CommandLine AV Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
		}

		private void LaunchCommandAV_logEvent(SpoolMessage spoolMessage, string logText)
		{
			if (log != null)
				log.Add(string.Format("[{0}] {1}", spoolMessage.ID, logText), global::ZallaLio.Config.Logging.LogLevels.Normal);
		}



		/// <summary>
		/// Works like RunCommandAV but runs the configured spool executable command line, and its
		/// log lines use the "CommandLine Exe" prefix.
		/// </summary>
		private void RunExe(SpoolMessage spoolMessage)
		{
			try
			{
				SpoolExecutable spoolExe = new SpoolExecutable(spoolMessage, mailman.settings.VirusSettings.spoolExecutableCmdLine);
				spoolExe.errorEvent += new SpoolExeErrorDelegate(spoolExe_errorEvent);
				spoolExe.logEvent += new SpoolExeLogDelegate(spoolExe_logEvent);

				spoolExe.Run();
			}
			catch (Exception ex)
			{
				if (log != null)
					log.Add(string.Format("[{2}] CommandLine Exe Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
			}
		}

		private void spoolExe_errorEvent(SpoolMessage spoolMessage, Exception ex)
		{
			if (log != null)
				log.Add(string.Format("[{2}] CommandLine Exe Exception: {0}\r\n{1}", ex.Message, ex.StackTrace, spoolMessage.ID), global::ZallaLio.Config.Logging.LogLevels.Exception);
		}

		private void spoolExe_logEvent(SpoolMessage spoolMessage, string logText)
		{
			if (log != null)
				log.Add(string.Format("[{0}] {1}", spoolMessage.ID, logText), global::ZallaLio.Config.Logging.LogLevels.Normal);
		}

	}
}
