namespace EvbeDex.ZallaLio.RelayServer
{
    public enum BounceReason
    {
        RecipientDoesNotExist,
        RecipientRefusedBySmtpServer,
        RejectedByRecipient,
        FailedAllAttempts,
        SizeLimitExceeded,
        DomainSizeLimitExceeded,
        MailboxSizeLimitExceeded
    }
}
