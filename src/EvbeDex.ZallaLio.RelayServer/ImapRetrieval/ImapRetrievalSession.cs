using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.ImapRetrieval
{
    /// <summary>
    /// Copies the new messages of a user's remote IMAP accounts (their INBOX) into the user's
    /// mailbox. The highest UID copied is kept per account in imap_GUID.dat in the user's
    /// mailbox directory, so each message is copied once; nothing is removed from the server.
    /// </summary>
    public class ImapRetrievalSession
    {
        public event ImapRetrievalSessionCompletedDelegate sessionCompletionEvent;
        public event ImapRetrievalSessionLogDelegate logEvent;

        /// <summary>
        /// Each account gets a subfolder named after its guid under this root.
        /// </summary>
        public string imapRetrievalFolderPath = "";

        private readonly Mailman mailman = Mailman.Get();
        private readonly string zallaLioAddress;
        private readonly string userName;
        private readonly string domainName;
        private readonly string email;
        private string imapAccountGUID = "";
        private Thread runThread;
        private readonly object runThreadLockObj = new object();

        public bool IsRunning
        {
            get { return runThread != null && runThread.IsAlive; }
        }

        public string ZallaLioAddress
        {
            get { return zallaLioAddress; }
        }

        public ImapRetrievalSession(string zallaLioAddress, string userName, string domainName)
        {
            this.zallaLioAddress = zallaLioAddress;
            this.userName = userName;
            this.domainName = domainName;
            email = String.Format("{0}@{1}", userName, domainName);
        }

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
                imapAccountGUID = guid;
                runThread = new Thread(ProcessAccounts);
                runThread.IsBackground = true;
                runThread.Start();
            }
        }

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

                foreach (ImapAccountConfig account in user.imapAccountCollection.IMAPAccounts)
                {
                    if (imapAccountGUID.Length > 0 ? account.Guid == imapAccountGUID : !account.IsManualRetrieval)
                    {
                        // A one-time account reports its progress to the mailbox import status.
                        if (account.UseOnlyOnce)
                            mailman.MailboxImportManager.AddNewImport(zallaLioAddress, account.AccountTypeDescription, MailboxImportItem.Email, account.Guid);
                        ProcessAccount(user, account);
                        if (account.UseOnlyOnce)
                            mailman.MailboxImportManager.SetAsDone(zallaLioAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                AddLog("IMAP retrieval failed: " + ex.Message);
            }
            finally
            {
                if (sessionCompletionEvent != null)
                    sessionCompletionEvent(email);
            }
        }

        /// <summary>
        /// Copies the account's new messages; the number copied (the Gmail retrieval runs it too).
        /// </summary>
        internal int ProcessAccount(User user, ImapAccountConfig account)
        {
            string uidPath = Path.Combine(user.MailboxPath, String.Format("imap_{0}.dat", account.Guid));
            string downloadPath = Path.Combine(imapRetrievalFolderPath, account.Guid);
            int lastUid = 0;
            int copied = 0;
            if (File.Exists(uidPath))
                int.TryParse(File.ReadAllText(uidPath).Trim(), out lastUid);

            MailboxManager mm;
            if (!mailman.GetMailboxManager(zallaLioAddress, out mm))
                return 0;
            string folder = String.IsNullOrEmpty(account.DownloadToFolder) ? "Inbox" : account.DownloadToFolder;
            Mailbox destination = mm.GetMailbox(folder);
            if (destination == null)
            {
                AddLog(String.Format("Failed to retrieve destination folder \"{0}\".  Will deliver to Inbox.", folder));
                destination = mm.GetMailbox("Inbox");
            }
            if (destination == null)
            {
                AddLog("Failed to retrieve inbox.");
                return 0;
            }

            EvbeDex.IMAPClient.IMAPClient client = new EvbeDex.IMAPClient.IMAPClient(account.ServerAddress, account.ServerPort);
            client.UseSSL = account.UseSsl;
            try
            {
                if (!client.Connect() || !client.Authenticate(account.Username, account.Password))
                {
                    AddLog(String.Format("Could not log in to {0} as {1}", account.ServerAddress, account.Username));
                    return 0;
                }
                if (!client.SelectFolder("INBOX") || !client.RefreshMessageListingQuick(lastUid + 1))
                {
                    AddLog(String.Format("Could not list the INBOX of {0} on {1}", account.Username, account.ServerAddress));
                    return 0;
                }

                Directory.CreateDirectory(downloadPath);
                List<int> uids = new List<int>(client.MessageList.Keys);
                uids.Sort();
                foreach (int uid in uids)
                {
                    if (uid <= lastUid)
                        continue;
                    string text = client.GetMessage(uid);
                    if (text.Length == 0)
                        break;

                    string filePath = Path.Combine(downloadPath, uid + ".eml");
                    // The client gives one character per byte read, so ISO-8859-1 writes the bytes back unchanged.
                    File.WriteAllText(filePath, text, System.Text.Encoding.GetEncoding("iso-8859-1"));
                    MessageFlags flags = new MessageFlags(false, false, false, false, false, false, false);
                    if (!destination.AddMessageWithDate(filePath, flags, (int)new FileInfo(filePath).Length, DateTime.Now))
                        break;
                    File.Delete(filePath);

                    lastUid = uid;
                    copied++;
                    if (account.UseOnlyOnce)
                        mailman.MailboxImportManager.UpdateCurrentStatus(zallaLioAddress, "email", copied, false);
                    File.WriteAllText(uidPath, lastUid.ToString());
                }
                client.Disconnect();

                if (account.UseOnlyOnce)
                {
                    user.imapAccountCollection.RemoveImapAccount(account.Guid);
                    user.Save();
                }
            }
            catch (Exception ex)
            {
                AddLog(String.Format("IMAP retrieval from {0} failed: {1}", account.ServerAddress, ex.Message));
            }
            return copied;
        }

        private void AddLog(string logText)
        {
            if (logEvent != null)
                logEvent(String.Format("[{0}] {1}", zallaLioAddress, logText));
        }
    }
}
