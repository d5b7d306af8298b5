namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
    public delegate void PopRetrievalSessionCompletedDelegate(string emailAddress);
    public delegate void PopRetrievalSessionLogDelegate(string logText);
}
