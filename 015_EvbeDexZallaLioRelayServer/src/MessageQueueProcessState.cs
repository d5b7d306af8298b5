namespace EvbeDex.ZallaLio.RelayServer
{
    public enum MessageQueueProcessState
    {
        Pending,
        Processing,
        NotProcessing
    }
}
