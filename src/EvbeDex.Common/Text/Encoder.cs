using System;
using System.Text;
using EvbeDex.Common.MIME;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Encodes message bodies and header values for sending.
    /// </summary>
    public static class Encoder
    {
        /// <summary>
        /// Pure ASCII text stays as it is (us-ascii, 7bit); other text is encoded with the code
        /// page and made quoted-printable.
        /// </summary>
        public static EncodedResult EncodeBodyString(string text, int codePage)
        {
            var result = new EncodedResult();
            if (IsAscii(text))
            {
                result.text = text;
                result.encoding = Encoding.ASCII;
                result.transferEncoding = EncodedResult.TransferEncodings.SevenBit;
                return result;
            }
            result.encoding = Encoding.GetEncoding(codePage);
            result.text = MimeEncoder.EncodeToQuotedPrintable(text, result.encoding);
            result.transferEncoding = EncodedResult.TransferEncodings.QuotedPrintable;
            return result;
        }

        /// <summary>
        /// Pure ASCII text stays as it is; other text becomes base64 encoded-words
        /// ("=?charset?B?...?=") in the code page, folded so that no line, the first one counted
        /// after <paramref name="headerPrefix"/>, is longer than 76 characters.
        /// </summary>
        public static EncodedResult EncodeHeaderString(string text, int codePage, string headerPrefix)
        {
            var result = new EncodedResult();
            if (IsAscii(text))
            {
                result.text = text;
                result.encoding = Encoding.ASCII;
                result.transferEncoding = EncodedResult.TransferEncodings.SevenBit;
                return result;
            }
            Encoding encoding = Encoding.GetEncoding(codePage);
            string start = "=?" + encoding.WebName + "?B?";
            var sb = new StringBuilder();
            int lineLength = (headerPrefix ?? "").Length;
            int pos = 0;
            while (pos < text.Length)
            {
                // Whole characters (never half a surrogate pair) as many as fit on the line.
                int room = Math.Max(76 - lineLength - start.Length - 2, 8) / 4 * 3;
                int count = 0;
                while (pos + count < text.Length)
                {
                    int next = char.IsHighSurrogate(text[pos + count]) && pos + count + 1 < text.Length ? 2 : 1;
                    if (count > 0 && encoding.GetByteCount(text.Substring(pos, count + next)) > room)
                        break;
                    count += next;
                }
                if (sb.Length > 0)
                {
                    sb.Append("\r\n ");
                    lineLength = 1;
                }
                string word = start + Convert.ToBase64String(encoding.GetBytes(text.Substring(pos, count))) + "?=";
                sb.Append(word);
                lineLength += word.Length;
                pos += count;
            }
            result.text = sb.ToString();
            result.encoding = encoding;
            result.transferEncoding = EncodedResult.TransferEncodings.SevenBit;
            return result;
        }

        /// <summary>
        /// The encoding of a code page (the user's text encoding setting).
        /// </summary>
        public static Encoding GetEncoder(int codePage)
        {
            return Encoding.GetEncoding(codePage);
        }

        /// <summary>
        /// A header value with its encoded-words ("=?charset?B|Q?...?=") decoded.
        /// </summary>
        public static string DecodeHeaderString(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : CommonTextConverter.FindAndDecodeWords(text);
        }

        internal static bool IsAscii(string text)
        {
            foreach (char c in text)
            {
                if (c > 127)
                    return false;
            }
            return true;
        }
    }
}
