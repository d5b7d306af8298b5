using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EvbeDex.ZallaLio.RelayServer.ImapRetrieval;
using EvbeDex.ZallaLio.RelayServer.PopRetrieval;
using ZallaLio.Common.Config.MailRetrieval;
using ZallaLio.Config;
using ZallaLio.Config.Logging;
using ZallaLio.Config.MailRetrieval;
using ZallaLio.Config.PopRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval
{
    /// <summary>
    /// The service's mailbox migration queue. A request (the key=value pairs of the user admin
    /// service's QueueMailBoxMigration: IMPORTTYPE, ACCOUNTTYPE, DESTINATION, USERNAME, PASSWORD,
    /// SERVERADDRESS, PORT, USESSL, DOMAIN, IMPORTITEMS, DELETECURRENTMAILBOX) waits until the
    /// queue's thread runs it, one at a time, as a one-time account of the destination user through
    /// the POP, IMAP, Gmail or Exchange retrieval session. Its status (Queued, Running, Complete
    /// or Failed with the retrieval's error) stays listed until it is removed; removing a running
    /// migration stops its session.
    /// </summary>
    public static class MigrationQueue
    {
        private class Migration
        {
            public MigrationGridItem Row;
            public Dictionary<string, string> Args;
            public Action Kill;
        }

        private static readonly List<Migration> migrations = new List<Migration>();
        private static Thread worker;

        public static void Start()
        {
            lock (migrations)
            {
                if (worker != null)
                    return;
                worker = new Thread(Run) { IsBackground = true, Name = "migrationQueue" };
                worker.Start();
            }
        }

        public static void Add(Dictionary<string, string> args)
        {
            lock (migrations)
                migrations.Add(new Migration { Row = new MigrationGridItem { ID = Guid.NewGuid(), DestinationAddress = args["DESTINATION"], statusString = "Queued" }, Args = args });
        }

        public static void Remove(Guid id)
        {
            Migration migration;
            lock (migrations)
            {
                migration = migrations.FirstOrDefault(m => m.Row.ID == id);
                migrations.Remove(migration);
            }
            if (migration != null && migration.Kill != null)
                migration.Kill();
        }

        public static List<MigrationGridItem> Items
        {
            get
            {
                lock (migrations)
                    return migrations.Select(m => new MigrationGridItem { ID = m.Row.ID, DestinationAddress = m.Row.DestinationAddress, statusString = m.Row.statusString }).ToList();
            }
        }

        private static void Run()
        {
            while (true)
            {
                Migration next;
                lock (migrations)
                    next = migrations.FirstOrDefault(m => m.Row.statusString == "Queued");
                if (next == null)
                    Thread.Sleep(1000);
                else
                    RunMigration(next);
            }
        }

        private static void RunMigration(Migration migration)
        {
            Mailman mailman = Mailman.Get();
            string destination = migration.Row.DestinationAddress.Trim().ToLowerInvariant();
            string guid = migration.Row.ID.ToString("N");
            string error = null;
            migration.Row.statusString = "Running";
            try
            {
                User user;
                if (!mailman.GetUser(Parser.StripDomain(destination), Parser.StripUserName(destination), out user))
                    throw new ArgumentException("Destination mailbox not found.");
                MailboxImportStatus old = mailman.MailboxImportManager.GetCurrentStatus(destination);
                if (old != null && old.Status.Values.All(s => s.Done))
                    mailman.MailboxImportManager.RemoveImport(destination);

                Dictionary<string, string> args = migration.Args;
                string retrievalPath = mailman.settings.PathSettings.imapRetrievalDownloadPath;
                Action<string, LogLevels> log = (text, importance) =>
                {
                    if (importance == LogLevels.Exception)
                        error = text;
                    if (mailman.mailboxImportLog != null)
                        mailman.mailboxImportLog.Add(String.Format("(Migration) [{0}] - {1}", destination, text), importance);
                };
                Func<bool> isRunning;
                Action removeAccount;
                switch (args["IMPORTTYPE"])
                {
                    case "gmail":
                        GmailAccountConfig gmail = Fill(new GmailAccountConfig(), args, guid, "Gmail");
                        gmail.ItemsToImport = ImportItems(args);
                        user.gmailAccountCollection.AddGmailAccount(gmail);
                        GmailRetrievalSession gmailSession = new GmailRetrievalSession(destination, user.UserName, Parser.StripDomain(destination)) { gmailRetrievalFolderPath = retrievalPath };
                        gmailSession.logEvent += (text, account, email, importance) => log(text, importance);
                        user.Save();
                        gmailSession.RunSingle(guid);
                        isRunning = () => gmailSession.IsRunning;
                        migration.Kill = gmailSession.Kill;
                        removeAccount = () => user.gmailAccountCollection.RemoveGmailAccount(guid);
                        break;
                    case "exchange2007orlater":
                        ExchangeAccountConfig exchange = Fill(new ExchangeAccountConfig(), args, guid, "Exchange 2007 Sp1 or Later");
                        exchange.Domain = args["DOMAIN"];
                        exchange.ServerPort = 80;
                        exchange.ItemsToImport = ImportItems(args);
                        user.exchangeAccountCollection.AddExchangeAccount(exchange);
                        ExchangeRetrievalSession exchangeSession = new ExchangeRetrievalSession(destination, user.UserName, Parser.StripDomain(destination)) { exchangeRetrievalFolderPath = retrievalPath };
                        exchangeSession.logEvent += (text, email, importance) => log(text, importance);
                        user.Save();
                        exchangeSession.RunSingle(guid);
                        isRunning = () => exchangeSession.IsRunning;
                        migration.Kill = exchangeSession.Kill;
                        removeAccount = () => user.exchangeAccountCollection.RemoveExchangeAccount(guid);
                        break;
                    default:
                        if (args["ACCOUNTTYPE"] == "pop")
                        {
                            PopAccountConfig pop = Fill(new PopAccountConfig(), args, guid, args["IMPORTTYPE"]);
                            pop.LeaveMailOnServer = true;
                            // The folder the POP session delivers to (it warns of an empty one).
                            pop.DownloadToFolder = "Inbox";
                            user.popAccountCollection.AddPopAccount(pop);
                            PopRetrievalSession popSession = new PopRetrievalSession(destination, user.UserName, Parser.StripDomain(destination)) { popRetrievalFolderPath = mailman.settings.PathSettings.popRetrievalDownloadPath };
                            // The POP client also logs its connection; the rest are failures.
                            popSession.logEvent += text => log(text, text.Contains("] Connected to ") ? LogLevels.Detailed : LogLevels.Exception);
                            user.Save();
                            popSession.RunSingle(guid);
                            isRunning = () => popSession.IsRunning;
                            migration.Kill = popSession.Kill;
                            removeAccount = () => user.popAccountCollection.RemovePopAccount(guid);
                        }
                        else
                        {
                            ImapAccountConfig imap = Fill(new ImapAccountConfig(), args, guid, args["IMPORTTYPE"]);
                            user.imapAccountCollection.AddImapAccount(imap);
                            ImapRetrievalSession imapSession = new ImapRetrievalSession(destination, user.UserName, Parser.StripDomain(destination)) { imapRetrievalFolderPath = retrievalPath };
                            imapSession.logEvent += text => log(text, LogLevels.Exception);
                            user.Save();
                            imapSession.RunSingle(guid);
                            isRunning = () => imapSession.IsRunning;
                            migration.Kill = imapSession.Kill;
                            removeAccount = () => user.imapAccountCollection.RemoveImapAccount(guid);
                        }
                        break;
                }

                MailboxImportStatus status = null;
                while (isRunning())
                {
                    Thread.Sleep(200);
                    status = mailman.MailboxImportManager.GetCurrentStatus(destination) ?? status;
                    migration.Row.statusString = "Running: " + Counts(status);
                }
                status = mailman.MailboxImportManager.GetCurrentStatus(destination) ?? status;
                // A failed one-time account is left behind by its session.
                removeAccount();
                user.Save();
                mailman.MailboxImportManager.RemoveImport(destination);
                migration.Row.statusString = error == null ? "Complete: " + Counts(status) : "Failed: " + error;
            }
            catch (Exception ex)
            {
                migration.Row.statusString = "Failed: " + ex.Message;
            }
            finally
            {
                migration.Kill = null;
            }
        }

        private static T Fill<T>(T account, Dictionary<string, string> args, string guid, string description) where T : BaseMailAccountConfig<T>
        {
            account.Guid = guid;
            account.Username = args["USERNAME"];
            account.Password = args["PASSWORD"];
            account.UseSsl = bool.Parse(args["USESSL"]);
            account.DeleteEverythingBeforeImport = bool.Parse(args["DELETECURRENTMAILBOX"]);
            if (args.ContainsKey("SERVERADDRESS"))
                account.ServerAddress = args["SERVERADDRESS"];
            if (args.ContainsKey("PORT"))
                account.ServerPort = Convert.ToInt32(args["PORT"]);
            account.EnableSpamFilter = false;
            account.IsManualRetrieval = true;
            account.UserDisplayed = false;
            account.UseOnlyOnce = true;
            account.AccountTypeDescription = description;
            return account;
        }

        private static MailboxImportItem ImportItems(Dictionary<string, string> args)
        {
            MailboxImportItem items = MailboxImportItem.None;
            foreach (string item in args["IMPORTITEMS"].Split(','))
            {
                MailboxImportItem one;
                if (Enum.TryParse(item.Trim(), true, out one))
                    items |= one;
            }
            return items;
        }

        private static string Counts(MailboxImportStatus status)
        {
            return status == null ? "0 imported" : String.Join(" ", status.Status.Select(s => s.Value.NumberImported + " " + s.Key));
        }
    }
}
