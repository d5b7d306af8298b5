namespace EvbeDex.Events
{
    /// <summary>
    /// Ids of security events, as the mail store's EventRegistration registers them.
    /// </summary>
    public enum EventHandle
    {
        VirusFound = 10016
    }
}
