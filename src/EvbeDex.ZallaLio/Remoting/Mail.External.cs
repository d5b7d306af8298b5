using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EvbeDex.ZallaLio.RelayServer.MessageRetrieval;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Gmail and Exchange accounts: a one-time import is stored as an account of the user (it
    /// removes itself once run) and run by the Gmail or Exchange retrieval in the background.
    /// </summary>
    public partial class Mail
    {
        public void DoOneTimeExchangeRetrieval(string sessionStr, string email, ExchangeAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.exchangeAccountCollection.AddExchangeAccount(exchangeAccount);
            user.Save();
            mailman.exchangeRetrievalUserCache.UpdateCache(email, user.exchangeAccountCollection.Count);
            mailman.SaveExchangeRetrievalCache();
            ExchangeRetrievalManager manager = new ExchangeRetrievalManager();
            manager.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "exchangeRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
            manager.UserEmail = email;
            manager.StartSingle(exchangeAccount.Guid);
            AddOneTimeImport(email, exchangeAccount.Guid, manager.KillSessions);
        }

        public bool TestExchangeWebServiceConnection(string sessionStr, string email, ExchangeAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            return new ExchangeRetrievalManager { UserEmail = email }.TestConnection(exchangeAccount);
        }

        public void DoOneTimeGmailRetrieval(string sessionStr, string email, GmailAccountConfig gmailAccount)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.gmailAccountCollection.AddGmailAccount(gmailAccount);
            user.Save();
            mailman.gmailRetrievalUserCache.UpdateCache(email, user.gmailAccountCollection.Count);
            mailman.SaveGmailRetrievalCache();
            GmailRetrievalManager manager = new GmailRetrievalManager();
            manager.Log = new Log(Path.Combine(mailman.settings.PathSettings.logPath, "gmailRetrieval.log"), mailman.settings.LogSettings.imapRetrievalLogLevel);
            manager.UserEmail = email;
            manager.StartSingle(gmailAccount.Guid);
            AddOneTimeImport(email, gmailAccount.Guid, manager.KillSessions);
        }

        /// <summary>
        /// Connects, logs in and disconnects over IMAP, as the Gmail retrieval does.
        /// </summary>
        public bool TestGmailWebServiceConnection(string sessionStr, string email, GmailAccountConfig exchangeAccount)
        {
            CheckSession(sessionStr);
            return new GmailRetrievalManager().TestConnection(exchangeAccount);
        }
    }
}
