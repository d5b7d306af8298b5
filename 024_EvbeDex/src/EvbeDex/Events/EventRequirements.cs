namespace EvbeDex.Events
{
    /// <summary>
    /// What must be present for an event, condition or action to be offered and to run.
    /// </summary>
    public enum EventRequirements
    {
        None = 0,
        ServerPresent = 1,
        DomainPresent = 2,
        MessagesPresent = 3,
        ActionConstrained = 4,
        ThrottlingPresent = 5
    }
}
