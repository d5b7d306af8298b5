namespace EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval
{
    public delegate void ExchangeRetrievalSessionCompletedDelegate(string emailAddress);
    public delegate void ExchangeRetrievalSessionLogDelegate(string logText, string emailAddress, global::ZallaLio.Config.Logging.LogLevels importance);
}
