namespace EvbeDex.Common.MIME
{
    /// <summary>
    /// A Content-Transfer-Encoding.
    /// </summary>
    public enum MIMETransferEncoding
    {
        _7Bit,
        _8Bit,
        QuotedPrintable,
        Base64,
        /// <summary>
        /// The data is already in its transfer encoding (a part copied from another message): it is
        /// written as it stands, under the Content-Type and Content-Transfer-Encoding headers set on
        /// the part.
        /// </summary>
        ThirtyTwoBitLinefeeds
    }
}
