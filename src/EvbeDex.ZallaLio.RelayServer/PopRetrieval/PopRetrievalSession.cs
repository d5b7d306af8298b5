using System;
using System.Collections.Concurrent;
using System.Linq;

using System.IO;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.POP3Client;
using EvbeDex.ActiveSync;
using ZallaLio.Config;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.PopRetrieval;
using EvbeDex.ZallaLio.RelayServer.MessageRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
	using POP3Client = EvbeDex.ZallaLio.POP3Client.POP3Client;
	/// <summary>
	/// <see cref="PopRetrievalSession" /> is designed to handle the download of message data over an input stream and store in the user's mailbox
	/// </summary>
	public class PopRetrievalSession
	{
		#region Properties
		/// <summary>
		/// Gets whether the user's POP retrieval is currently running
		/// </summary>
		public bool IsRunning
		{
			// True only while the worker thread exists and has not finished, so it turns false
			// once the run ends, even though the thread reference is kept.
			get
			{
				return (runThread != null && runThread.IsAlive);
			}
		}

		/// <summary>
		/// Gets the ZallaLio email address whose POP retrieval is running
		/// </summary>
		public string ZallaLioAddress
		{
			get
			{
				return zallaLioAddress;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Called when a POP retrieval session is completed
		/// </summary>
		public event PopRetrievalSessionCompletedDelegate sessionCompletionEvent;

		/// <summary>
		/// Called when a POP retrieval session needs to log a message
		/// </summary>
		public event PopRetrievalSessionLogDelegate logEvent;
		#endregion

		/// <summary>
		/// <see cref="PopRetrievalSession" /> is designed to handle the download of message data over an input stream and store in the user's mailbox
		/// </summary>
		/// <param name="zallaLioAddress">ZallaLio email address of the user to perform the POP retrieval for</param>
		/// <param name="userName">ZallaLio username of the user to perform the POP retrieval</param>
		/// <param name="domainName">ZallaLio domain name of the user to perform the POP retrieval</param>
		public PopRetrievalSession(string zallaLioAddress, string userName, string domainName)
		{
			this.userName = userName;
			this.domainName = domainName;
			this.email = String.Format("{0}@{1}", userName, domainName);
			this.zallaLioAddress = zallaLioAddress;
		}

		#region Retrieval Control 
		/// <summary>
		/// Starts the POP retrieval session for the user
		/// </summary>
		public void Run()
		{
			// A session starts at most one worker thread. runThread is never reset to null, so
			// once either Run or RunSingle has started, later calls on the same instance do
			// nothing.
			lock (runThreadLockObj)
				if (runThread == null)
				{
					runThread = new System.Threading.Thread(ProcessUsersPopAccounts);
					// A background thread does not keep the process alive at shutdown.
					runThread.IsBackground = true;
					runThread.Start();
				}
		}

		public void RunSingle(string guid)
		{
			lock (runThreadLockObj)
				if (runThread == null)
				{
					// Set before the thread starts so ProcessUsersPopAccount reads this account's
					// guid.
					this.popAccountGUID = guid;
					runThread = new System.Threading.Thread(ProcessUsersPopAccount);
					runThread.IsBackground = true;
					runThread.Start();
				}
		}

		/// <summary>
		/// Stops the executing POP retrieval session
		/// </summary>
		public void Kill()
		{
			try
			{
				// Any exception from checking or aborting the thread is swallowed, so Kill never
				// throws.
				if (runThread != null && runThread.IsAlive)
					runThread.Abort();
			}
			catch { }
		}
		#endregion

		#region Account/Message Processing
		/// <summary>
		/// Starts and oversees the import process
		/// </summary>
		private void ProcessUsersPopAccounts()
		{
			try
			{
				User user;
				if (!mailman.GetUser(domainName, userName, out user))
					return;

                foreach (PopAccountConfig usedAccount in user.popAccountCollection.PopAccounts)
                {
                    // Manual-retrieval accounts are skipped in the bulk run. RunSingle processes
                    // the chosen account whatever this flag is.
                    if (usedAccount.IsManualRetrieval)
                        continue;

                    ProcessAccount(user, usedAccount);
                }
			}
			finally
			{
				// Raised on every exit path, including an unknown user or an exception. It passes
				// the userName@domainName address built in the constructor, not ZallaLioAddress.
				if(sessionCompletionEvent != null)
                    sessionCompletionEvent(this.email);
			}
		}
		private void ProcessUsersPopAccount()
		{
			try
			{
				User user;
				if (!mailman.GetUser(domainName, userName, out user))
					return;
				// An empty guid means no account to look up, so only the completion event fires.
				if (String.IsNullOrEmpty(popAccountGUID))
					return;

                PopAccountConfig usedAccount = null;
				foreach (PopAccountConfig config in user.popAccountCollection.PopAccounts)
				{
					if (config.Guid == popAccountGUID)
					{
						usedAccount = config;
						break;
					}
				}
				if (usedAccount == null) 
					return;

                ProcessAccount(user, usedAccount);
			}
			finally
			{
				if (sessionCompletionEvent != null)
					sessionCompletionEvent(this.email);
			}
		}

        /// <summary>
        /// Processes a user account for POP retrieval
        /// </summary>
        /// <param name="user">the user</param>
        /// <param name="usedAccount">The account to use for POP retrieval</param>
        private void ProcessAccount(User user, PopAccountConfig usedAccount)
		{
			try
			{
				// Each account has its own download folder and its own UIDL file in the user's
				// mailbox, so accounts never share staged files or seen-message lists.
				string downloadPath = Path.Combine(popRetrievalFolderPath, usedAccount.Guid);
				string uidlPath = Path.Combine(user.MailboxPath, String.Format("pop_{0}.dat", usedAccount.Guid));

				#region Delete At Session Start
				if (usedAccount.DeleteEverythingBeforeImport)
				{
					MailboxManager mm;
					if (!mailman.GetMailboxManager(zallaLioAddress, out mm))
						return;

					// Folder names are copied into an array before any are deleted, so the deletes
					// do not run against the live collection. The Inbox is emptied but kept.
					string[] folderPaths = mm.MailboxNames.Select(box => box.name).Where(box => box != mm.Inbox.Name).ToArray();
					mm.Inbox.ClearMessages();

					string errors = null;
					foreach (string folderPath in folderPaths)
						mm.DeleteMailbox(folderPath, out errors);
				}
				#endregion

				// Called before downloading. If a marker was left by an earlier run, those staged
				// messages are delivered now. Without a marker, stray .eml files are deleted, so
				// the new download starts from an empty folder.
				DeliverDownloadedMessages(email, usedAccount.DownloadToFolder, downloadPath, usedAccount.EnableSpamFilter);

                // The deliver.txt marker is written only when the download succeeded. After a
                // failed download, the next call finds no marker and deletes the partial .eml
                // files.
                if (DownloadMessages(usedAccount, downloadPath, uidlPath))
					using (File.Create(Path.Combine(downloadPath, "deliver.txt"))) { }
				DeliverDownloadedMessages(email, usedAccount.DownloadToFolder, downloadPath, usedAccount.EnableSpamFilter);

                // A one-time account is removed and saved only after both deliveries complete
                // without an exception.
                if (usedAccount.UseOnlyOnce)
				{
                    user.popAccountCollection.RemovePopAccount(usedAccount.Guid);
                    user.Save();
                }
            }
			catch {}
		}
		/// <summary>
		/// Move the messages in the specified folder to the specified destination
		/// </summary>
		/// <param name="email">the user's email address</param>
		/// <param name="destMailboxFolder">the mailbox to deliver the messages to</param>
		/// <param name="downloadPath">the path we have messages to deliver</param>
		/// <param name="enableFiltering">whether to enable filtering on the messages</param>
		private void DeliverDownloadedMessages(string email, string destMailboxFolder, string downloadPath, bool enableFiltering)
		{
			// deliver.txt marks the staged files as complete and ready to deliver. Its absence
			// means any .eml here is discarded.
			string deliverTrackFile = Path.Combine(downloadPath, "deliver.txt");
			if (!File.Exists(deliverTrackFile))
			{
				// If we don't have a token to deliver, we should double check to make sure we don't have orphaned emails.
				if (Directory.Exists(downloadPath))
				{
					// Trash all emails we have waiting for some reason.
					string[] filePathCollection = Directory.GetFiles(downloadPath, "*.eml");
					foreach (string filePath in filePathCollection)
					{
						try { File.Delete(filePath); }
						catch { }
					}
				}
				return;
			}
			
			if (enableFiltering) // Spam filter is enabled
			{
				SpoolManager spoolManager = new SpoolManager();

				string[] filePathCollection = Directory.GetFiles(downloadPath, "*.eml");
				foreach (string filePath in filePathCollection)
				{
					DateTime receivedDate = DateTime.Now;

                    string sender = email;
                    // Only the sender is passed to the spool. The date parsed here is not used in
                    // this branch.
                    if (!MessageRetrievalHelper.TryExtractDate(filePath, out receivedDate))
						receivedDate = DateTime.Now;
					using (StreamReader reader = new StreamReader(filePath))
					{
                        while (!reader.EndOfStream)
                        {
                            string line = reader.ReadLine();
                            if (line.StartsWithInvariant("return-path"))
                            {
                                string s = line.Substring("Return-Path:".Length).Trim(new char[] { ' ', '<', '>', '\t', '\r', '\n' });
                                if (s.Contains("@")) sender = s;
                            }
                            else if (line.IsNullOrEmpty())
                                break;
                        }
                    }

					SpoolMessage.AddFilePathToSpool(spoolManager.NextPath, sender, new string[] { email }, filePath, destMailboxFolder, SpoolMessageType.Normal);
					File.Delete(filePath);
				}

				// The marker is removed only after every file is spooled. If an exception stops
				// the loop, the marker stays and the remaining files are delivered on the next
				// call.
				File.Delete(deliverTrackFile);
			}
			else // No spam filter enabled
			{
				// Get mailbox
				MailboxManager mm = null;
				// Returning here leaves the marker and files in place, so delivery is retried on
				// the next run.
				if (!mailman.GetMailboxManager(email, out mm))
					return;
				Mailbox desinationMailbox = mm.GetMailbox(destMailboxFolder);
				if (desinationMailbox == null)
				{
					AddLog(String.Format("Failed to retrieve destination folder \"{0}\".  Will deliver to Inbox.", destMailboxFolder));
					desinationMailbox = mm.GetMailbox("Inbox");
				}
				if (desinationMailbox == null)
				{
					AddLog("Failed to retrieve inbox.");
					return;
				}

				// Process messages
				string[] filePathCollection = Directory.GetFiles(downloadPath, "*.eml");
				foreach (string filePath in filePathCollection)
				{
					// Message specifics
					DateTime receivedDate = DateTime.Now;
					FileInfo fileInfo = new FileInfo(filePath);

					try
					{
						using (StreamReader reader = new StreamReader(filePath))
						{
							while (!reader.EndOfStream)
							{
								string line = reader.ReadLine();
								// Only the first Received header is used. Continuation lines
								// starting with a space or tab are folded in, and the date is the
								// text after the last ';'. For "by mx; <date>" that is "<date>".
								// If parsing fails, the time of delivery is used instead.
								if (line.StartsWith("received:", true, System.Globalization.CultureInfo.InvariantCulture))
								{
									while (!reader.EndOfStream)
									{
										string receivedDateLine = reader.ReadLine();
										if (!receivedDateLine.StartsWith(" ") && !receivedDateLine.StartsWith("\t"))
											break;
										line += receivedDateLine;
									}
									// Last ';' shoud separate the received-by value and the date portion, attempt to parse out the full date internet timestamp
									int dateIndex = line.LastIndexOf(';');
									string receivedDateString = line.Substring(dateIndex + 1).Trim();
									try
									{
										receivedDate = DateTime.Parse(receivedDateString);
										break;
									}
									catch
									{
										break;
									}
								}
							}
						}
					}
					catch { }
					
					// Save message as new
					MessageFlags flags = new MessageFlags(false, false, false, false, false, false, false);
					// The notification is sent before the message is added to the mailbox.
					PingRequest.EmailSaved(email, destMailboxFolder);
					// The file size is cast to int.
					desinationMailbox.AddMessageWithDate(filePath, flags, (int)fileInfo.Length, receivedDate);
					File.Delete(filePath);
				}
				File.Delete(deliverTrackFile);
			}
		}

		/// <summary>
		/// Downloads messages in POP3
		/// </summary>
        /// <param name="popAccount">account settings to use for the pop retrieval</param>
		/// <param name="downloadPath">the directory to create the eml files in</param>
		/// <param name="uidlPath">the path of the uidl file</param>
		private bool DownloadMessages(PopAccountConfig popAccount, string downloadPath, string uidlPath)
		{
			POP3ClientAccountSettings accountSettings;
            accountSettings = new POP3ClientAccountSettings(popAccount.ServerAddress, popAccount.ServerPort, popAccount.Username, popAccount.Password);
            accountSettings.useAPOP = popAccount.UseApop;

            // per-user settings
            accountSettings.leaveMailOnServer = popAccount.LeaveMailOnServer;
            accountSettings.uidlPath = uidlPath;
            accountSettings.useSSL = popAccount.UseSsl;

			if (!Directory.Exists(downloadPath))
				Directory.CreateDirectory(downloadPath);

			POP3Client popClient = new POP3Client(accountSettings, downloadPath);
			popClient.logEvent += popClient_logEvent;

			int numberOfMessagesDownloaded = 0;
			// Import progress is tracked only for one-time accounts. Each downloaded message adds
			// one to the "email" count.
			if (popAccount.UseOnlyOnce)
                mailman.MailboxImportManager.AddNewImport(zallaLioAddress, popAccount.AccountTypeDescription, MailboxImportItem.Email, popAccount.Guid);
			popClient.MessageDownloaded += new EventHandler((object sender, EventArgs args) =>
			{
				if (!popAccount.UseOnlyOnce)
					return;
				numberOfMessagesDownloaded++;
				mailman.MailboxImportManager.UpdateCurrentStatus(zallaLioAddress, "email", numberOfMessagesDownloaded, false);
			});
			popClient.DoPOPRetrieval();
            if (popAccount.UseOnlyOnce)
				mailman.MailboxImportManager.SetAsDone(zallaLioAddress);

			// The result decides whether the marker file is written and the staged messages are
			// delivered.
			return popClient.Success;
		}
		#endregion

		#region Helper Methods / Events
		/// <summary>
		/// Helper method for writing log information to the <see cref="PopRetrievalSession" /> log
		/// </summary>
		/// <param name="logText">the text to log</param>
		private void AddLog(string logText)
		{
			// Each log line is prefixed with the address, as "[a@b] Failed to retrieve inbox.".
			if (logEvent != null)
				logEvent(String.Format("[{0}] {1}", zallaLioAddress, logText));
		}
		#endregion

		#region POP Client Events
		/// <summary>
		/// Occurs when the POP Client has a new log line
		/// </summary>
		/// <param name="logText">the log line</param>
		private void popClient_logEvent(string logText)
		{
			if (logEvent != null)
				logEvent(String.Format("[{0}] {1}", zallaLioAddress, logText));
		}
		#endregion

		/// <summary>
		/// Each account gets a subfolder named after its guid under this root.
		/// </summary>
		public string popRetrievalFolderPath = @"c:\ZallaLio\PopRetrieval";
		Mailman mailman = Mailman.Get();

		string userName = "";
		string domainName = "";
		string email = "";

		System.Threading.Thread runThread;
		object runThreadLockObj = new object();

		string zallaLioAddress = "";
        string popAccountGUID = "";
	}
}
