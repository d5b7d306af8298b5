using System;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ImapRetrieval;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval
{
	/// <summary>
	/// Retrieves a user's Gmail accounts: their mail over IMAP (the account's server, port and
	/// SSL), as the IMAP retrieval copies an INBOX. A one-time account reports its progress to
	/// the mailbox import status and is removed once run.
	/// </summary>
	public class GmailRetrievalSession
	{
		#region Properties
		public bool IsRunning
		{
			get { return runThread != null && runThread.IsAlive; }
		}

		public string ZallaLioAddress
		{
			get { return zallaLioAddress; }
		}
		#endregion

		#region Events
		public event GmailRetrievalSessionCompletedDelegate sessionCompletionEvent;
		public event GmailRetrievalSessionLogDelegate logEvent;
		#endregion

		public GmailRetrievalSession(string zallaLioAddress, string userName, string domainName)
		{
			this.zallaLioAddress = zallaLioAddress;
			this.userName = userName;
			this.domainName = domainName;
		}

		#region Retrieval Control
		public void Run()
		{
			Start("");
		}

		public void RunSingle(string guid)
		{
			Start(guid);
		}

		public void Kill()
		{
			try
			{
				if (runThread != null && runThread.IsAlive)
					runThread.Abort();
			}
			catch { }
		}

		private void Start(string guid)
		{
			lock (runThreadLockObj)
			{
				if (runThread != null)
					return;
				gmailAccountGUID = guid;
				runThread = new Thread(ProcessAccounts);
				runThread.IsBackground = true;
				runThread.Start();
			}
		}
		#endregion

		#region Account/Message Processing
		/// <summary>
		/// Every account not retrieved by hand, or only the one chosen by RunSingle.
		/// </summary>
		private void ProcessAccounts()
		{
			try
			{
				User user;
				if (!mailman.GetUser(domainName, userName, out user))
					return;

				foreach (GmailAccountConfig account in user.gmailAccountCollection.GmailAccounts)
				{
					if (gmailAccountGUID.Length > 0 ? account.Guid == gmailAccountGUID : !account.IsManualRetrieval)
						ProcessAccount(user, account);
				}
			}
			finally
			{
				if (sessionCompletionEvent != null)
					sessionCompletionEvent(zallaLioAddress);
			}
		}

		private void ProcessAccount(User user, GmailAccountConfig account)
		{
			if (account.UseOnlyOnce)
				mailman.MailboxImportManager.AddNewImport(zallaLioAddress, account.AccountTypeDescription, MailboxImportItem.Email, account.Guid);
			try
			{
				ImapRetrievalSession imapSession = new ImapRetrievalSession(zallaLioAddress, userName, domainName);
				imapSession.imapRetrievalFolderPath = gmailRetrievalFolderPath;
				imapSession.logEvent += logText => AddLog(logText, account, LogLevels.Exception);
				int count = imapSession.ProcessAccount(user, ToImapAccount(account));
				if (account.UseOnlyOnce)
					mailman.MailboxImportManager.UpdateCurrentStatus(zallaLioAddress, "email", count, false);
			}
			finally
			{
				if (account.UseOnlyOnce)
				{
					mailman.MailboxImportManager.SetAsDone(zallaLioAddress);
					user.gmailAccountCollection.RemoveGmailAccount(account.Guid);
					user.Save();
					mailman.gmailRetrievalUserCache.UpdateCache(zallaLioAddress, user.gmailAccountCollection.Count);
					mailman.SaveGmailRetrievalCache();
				}
			}
		}
		#endregion

		#region Helper Methods / Events
		/// <summary>
		/// The account as an IMAP account of the same guid, so the IMAP retrieval keeps its last
		/// message copied.
		/// </summary>
		public static ImapAccountConfig ToImapAccount(GmailAccountConfig gmailAccount)
		{
			ImapAccountConfig imapAccount = new ImapAccountConfig();
			imapAccount.Guid = gmailAccount.Guid ?? "";
			imapAccount.ServerAddress = gmailAccount.ServerAddress;
			imapAccount.ServerPort = gmailAccount.ServerPort;
			imapAccount.UseSsl = gmailAccount.UseSsl;
			imapAccount.Username = gmailAccount.Username;
			imapAccount.Password = gmailAccount.Password;
			imapAccount.DownloadToFolder = gmailAccount.DownloadToFolder;
			return imapAccount;
		}

		private void AddLog(string logText, GmailAccountConfig account, LogLevels importance)
		{
			if (logEvent != null)
				logEvent(logText, account, zallaLioAddress, importance);
		}
		#endregion

		/// <summary>
		/// Each account gets a subfolder named after its guid under this root.
		/// </summary>
		public string gmailRetrievalFolderPath = "";

		private readonly Mailman mailman = Mailman.Get();
		private readonly string zallaLioAddress;
		private readonly string userName;
		private readonly string domainName;
		private string gmailAccountGUID = "";
		private Thread runThread;
		private readonly object runThreadLockObj = new object();
	}
}
