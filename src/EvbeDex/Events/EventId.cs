namespace EvbeDex.Events
{
    /// <summary>
    /// Ids of events the mail store fires; each matches the id its event is registered under in
    /// the mail store's EventRegistration.
    /// </summary>
    public enum EventId
    {
        MailStoreClamdError = 10013
    }
}
