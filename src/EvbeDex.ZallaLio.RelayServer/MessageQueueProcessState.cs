namespace EvbeDex.ZallaLio.RelayServer
{
    public enum MessageQueueProcessState
    {
        NotProcessing,
        Processing,
        // A new work item is pending: the queue starts the items not processing.
        Pending = NotProcessing
    }
}
