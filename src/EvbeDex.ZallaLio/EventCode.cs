namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Ids of the system events the service fires; each matches the id its event is registered
    /// under in the mail store's EventRegistration.
    /// </summary>
    public enum EventCode : long
    {
        ServiceStart = 10000,
        ServiceStop = 10001,
        SpoolCountChanged = 10002,
        ServerUpTimeUpdated = 10003,
        ServerMemoryChanged = 10009,
        ServerThreadCountChanged = 10010,
        ZallaLioUpdatesAvailable = 10018,
        DomainThrottleViolation = 20009
    }
}
