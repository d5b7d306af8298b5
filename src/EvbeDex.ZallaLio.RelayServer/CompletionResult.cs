namespace EvbeDex.ZallaLio.RelayServer
{
    public enum CompletionResult
    {
        Delivered,
        Bounced,
        Deleted
    }
}
