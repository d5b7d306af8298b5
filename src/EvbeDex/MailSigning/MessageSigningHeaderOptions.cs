namespace EvbeDex.MailSigning
{
    /// <summary>
    /// Which header fields a DKIM signature covers.
    /// </summary>
    public enum MessageSigningHeaderOptions
    {
        /// <summary>Every header field, each occurrence.</summary>
        All = 0,
        /// <summary>Every header field name once.</summary>
        AllNonRepeatable = 1,
        /// <summary>Only the fields in MessageSigningArgs.specifiedHeaders.</summary>
        Specified = 2,
        /// <summary>Every field name once, except those in specifiedHeaders.</summary>
        AllNotSpecified = 3
    }
}
