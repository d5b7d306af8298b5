using System;
using System.Text;

namespace EvbeDex.Common.MIME
{
    /// <summary>
    /// Encodes text for MIME bodies.
    /// </summary>
    public static class MimeEncoder
    {
        /// <summary>
        /// Quoted-printable (RFC 2045, 6.7) of the text's bytes in the encoding: line breaks stay
        /// CRLF, '=' and bytes outside printable ASCII become "=XX", a space or tab before a line
        /// break is encoded, and lines are broken with a soft break ("=") before 76 characters.
        /// </summary>
        public static string EncodeToQuotedPrintable(string text, Encoding encoding)
        {
            var sb = new StringBuilder();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                    sb.Append("\r\n");
                byte[] bytes = encoding.GetBytes(lines[l]);
                int lineLength = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    byte b = bytes[i];
                    bool last = i == bytes.Length - 1;
                    string piece = (b == (byte)'=' || b > 126 || (b < 32 && b != (byte)'\t') || ((b == (byte)' ' || b == (byte)'\t') && last))
                        ? "=" + b.ToString("X2")
                        : ((char)b).ToString();
                    if (lineLength + piece.Length > 75)
                    {
                        sb.Append("=\r\n");
                        lineLength = 0;
                    }
                    sb.Append(piece);
                    lineLength += piece.Length;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 7bit for ASCII text whose lines are at most 998 characters, else quoted-printable.
        /// </summary>
        public static MIMETransferEncoding GetBestEncoding(string text)
        {
            int lineLength = 0;
            foreach (char c in text)
            {
                if (c > 127)
                    return MIMETransferEncoding.QuotedPrintable;
                lineLength = c == '\n' ? 0 : lineLength + 1;
                if (lineLength > 998)
                    return MIMETransferEncoding.QuotedPrintable;
            }
            return MIMETransferEncoding._7Bit;
        }
    }
}
