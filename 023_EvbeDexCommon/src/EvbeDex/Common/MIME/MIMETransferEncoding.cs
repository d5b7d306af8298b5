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
        Base64
    }
}
