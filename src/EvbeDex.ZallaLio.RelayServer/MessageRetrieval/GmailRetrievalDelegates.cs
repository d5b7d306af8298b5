namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval
{
    public delegate void GmailRetrievalSessionCompletedDelegate(string emailAddress);
    public delegate void GmailRetrievalSessionLogDelegate(string logText, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount, string emailAddress, global::ZallaLio.Config.Logging.LogLevels importance);
}
