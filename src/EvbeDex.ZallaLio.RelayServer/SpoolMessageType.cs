namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Kind of a spooled message, written as a number on the "messageType:" line of its header
    /// file (the bouncer writes 2, the mailing list processor 5).
    /// </summary>
    public enum SpoolMessageType
    {
        Normal = 0,
        AutoResponse = 1,
        Bounce = 2,
        EmailReport = 3,
        EventEmail = 4,
        MailingList = 5,
        MailingListMessage = 6
    }
}
