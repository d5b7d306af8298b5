using System;
using EvbeDex.ZallaLio.RelayServer.ImapRetrieval;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Gmail and Exchange accounts. A Gmail account's mail is retrieved over IMAP, through the
    /// service's IMAP retrieval; its contacts and calendars need Google's services, which no code
    /// of the service reaches. No Exchange Web Services client is part of the service, so
    /// Exchange servers cannot be reached.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// Fails: there is no Exchange Web Services client to retrieve with.
        /// </summary>
        public void DoOneTimeExchangeRetrieval(string sessionStr, string email, ExchangeAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            GetUser(email);
            throw new InvalidOperationException("No Exchange Web Services client is available to retrieve from " + exchangeAccount.ServerAddress);
        }

        /// <summary>
        /// False: there is no Exchange Web Services client to connect with.
        /// </summary>
        public bool TestExchangeWebServiceConnection(string sessionStr, string email, ExchangeAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            return false;
        }

        /// <summary>
        /// Retrieves the account's mail once over IMAP, as a one-time IMAP account of the user.
        /// </summary>
        public void DoOneTimeGmailRetrieval(string sessionStr, string email, GmailAccountConfig gmailAccount)
        {
            ImapAccountConfig imapAccount = ExternalToImap(gmailAccount);
            imapAccount.UseOnlyOnce = true;
            imapAccount.UserDisplayed = gmailAccount.UserDisplayed;
            imapAccount.DeleteEverythingBeforeImport = gmailAccount.DeleteEverythingBeforeImport;
            imapAccount.DownloadToFolder = gmailAccount.DownloadToFolder;
            imapAccount.EnableSpamFilter = gmailAccount.EnableSpamFilter;
            imapAccount.IsManualRetrieval = gmailAccount.IsManualRetrieval;
            imapAccount.AccountTypeDescription = gmailAccount.AccountTypeDescription;
            DoOneTimeImapRetrieval(sessionStr, email, imapAccount);
        }

        /// <summary>
        /// Connects, logs in and disconnects over IMAP, as the Gmail retrieval does.
        /// </summary>
        public bool TestGmailWebServiceConnection(string sessionStr, string email, GmailAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            return new ImapRetrievalManager().TestConnection(ExternalToImap(exchangeAccount));
        }

        private static ImapAccountConfig ExternalToImap(GmailAccountConfig gmailAccount)
        {
            ImapAccountConfig imapAccount = new ImapAccountConfig();
            imapAccount.Guid = gmailAccount.Guid ?? "";
            imapAccount.ServerAddress = gmailAccount.ServerAddress;
            imapAccount.ServerPort = gmailAccount.ServerPort;
            imapAccount.UseSsl = gmailAccount.UseSsl;
            imapAccount.Username = gmailAccount.Username;
            imapAccount.Password = gmailAccount.Password;
            return imapAccount;
        }
    }
}
