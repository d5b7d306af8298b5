namespace EvbeDex.ZallaLio.RelayServer.ImapRetrieval
{
    public delegate void ImapRetrievalSessionCompletedDelegate(string emailAddress);
    public delegate void ImapRetrievalSessionLogDelegate(string logText);
}
