namespace EvbeDex.Common.Text
{
    /// <summary>
    /// A MIME content transfer encoding to decode.
    /// </summary>
    public enum EncodingSubtype
    {
        None,
        QuotedPrintable,
        Base64
    }
}
