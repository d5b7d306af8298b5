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
        ThrottlingPresent = 5,
        // Flags the web pages test with '&': the level an alert, condition or action needs.
        DomainLevel = 8,
        OnlyDomainLevel = 16,
        SystemLevel = 32,
        EnterpriseOnly = 64,
        Domain = DomainLevel,
        NoSystem = OnlyDomainLevel,
        SystemOnly = SystemLevel,
        Enterprise = EnterpriseOnly
    }
}
