using System.Text;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Text as <see cref="Encoder"/> encoded it, with the character set and transfer encoding
    /// chosen.
    /// </summary>
    public class EncodedResult
    {
        public enum TransferEncodings
        {
            SevenBit,
            QuotedPrintable
        }

        public string text;
        public Encoding encoding;
        public TransferEncodings transferEncoding;
    }
}
