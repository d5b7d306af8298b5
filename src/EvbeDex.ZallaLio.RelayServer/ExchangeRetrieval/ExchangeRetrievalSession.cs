using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval
{
    /// <summary>
    /// Imports a user's Exchange accounts (their folders, contacts, calendar, tasks and notes, as
    /// each account asks) into the user's store. A one-time account reports its progress to the
    /// mailbox import status and is removed once run.
    /// </summary>
    public class ExchangeRetrievalSession
    {
        public event ExchangeRetrievalSessionCompletedDelegate sessionCompletionEvent;
        public event ExchangeRetrievalSessionLogDelegate logEvent;

        /// <summary>
        /// Each account gets a subfolder named after its guid under this root.
        /// </summary>
        public string exchangeRetrievalFolderPath = "";

        private readonly Mailman mailman = Mailman.Get();
        private readonly string zallaLioAddress;
        private readonly string userName;
        private readonly string domainName;
        private string exchangeAccountGUID = "";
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

        public ExchangeRetrievalSession(string zallaLioAddress, string userName, string domainName)
        {
            this.zallaLioAddress = zallaLioAddress;
            this.userName = userName;
            this.domainName = domainName;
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
                exchangeAccountGUID = guid;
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

                foreach (ExchangeAccountConfig account in user.exchangeAccountCollection.ExchangeAccounts)
                {
                    if (exchangeAccountGUID.Length > 0 ? account.Guid == exchangeAccountGUID : !account.IsManualRetrieval)
                        ProcessAccount(user, account);
                }
            }
            finally
            {
                if (sessionCompletionEvent != null)
                    sessionCompletionEvent(zallaLioAddress);
            }
        }

        private void ProcessAccount(User user, ExchangeAccountConfig account)
        {
            // An account read back from the user's file has no items to import kept: all of them.
            MailboxImportItem items = account.ItemsToImport == MailboxImportItem.None ? ExchangeAccountConfig.ImportCapabilities : account.ItemsToImport;
            if (account.UseOnlyOnce)
                mailman.MailboxImportManager.AddNewImport(zallaLioAddress, account.AccountTypeDescription, items, account.Guid);
            Dictionary<string, int> counts = new Dictionary<string, int>();
            try
            {
                string downloadPath = Path.Combine(exchangeRetrievalFolderPath, account.Guid);
                Directory.CreateDirectory(downloadPath);

                ExchangeClient client = new ExchangeClient(user, account.Username, account.Password, account.Domain, account.WebServiceUrl, zallaLioAddress, AddLog);
                FolderTree tree = client.GetFolderStructure(items);
                foreach (FolderTreeNode node in tree.Root.Descendants())
                {
                    node.ItemDownloaded += (sender, args) =>
                    {
                        int count;
                        counts.TryGetValue(args.type, out count);
                        counts[args.type] = ++count;
                        if (account.UseOnlyOnce)
                            mailman.MailboxImportManager.UpdateCurrentStatus(zallaLioAddress, args.type, count, false);
                    };
                }

                if (account.DeleteEverythingBeforeImport)
                {
                    tree.Root.DeleteAllExistingItems();
                    File.Delete(FolderTreeNode.ImportRecordPath(user));
                }
                tree.Root.DownloadAllItems(downloadPath);
            }
            catch (Exception ex)
            {
                AddLog(String.Format("Exchange retrieval from {0} failed: {1}{2}", account.ServerAddress, ex.Message, ex.InnerException != null ? ": " + ex.InnerException.Message : ""), zallaLioAddress, LogLevels.Exception);
            }
            finally
            {
                if (account.UseOnlyOnce)
                {
                    mailman.MailboxImportManager.SetAsDone(zallaLioAddress);
                    user.exchangeAccountCollection.RemoveExchangeAccount(account.Guid);
                    user.Save();
                    mailman.exchangeRetrievalUserCache.UpdateCache(zallaLioAddress, user.exchangeAccountCollection.Count);
                    mailman.SaveExchangeRetrievalCache();
                }
            }
        }

        private void AddLog(string logText, string emailAddress, LogLevels importance)
        {
            if (logEvent != null)
                logEvent(logText, emailAddress, importance);
        }
    }
}
