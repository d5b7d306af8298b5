namespace EvbeDex.Events
{
    /// <summary>
    /// Ids of the mail delivery events, as the mail store's EventRegistration registers them
    /// (LocalMessageDelivered, RemoteMessageDelivered). Constants, since FireEvent takes the id.
    /// </summary>
    public static class MailEventType
    {
        public const long ReceivedMessage = 30000;
        public const long SentMessage = 30001;
    }
}
