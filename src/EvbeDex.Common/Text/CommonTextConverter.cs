using System;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// RFC 2047 encoded-words ("=?charset?B|Q?text?=") and base64 text.
    /// </summary>
    public static class CommonTextConverter
    {
        private static readonly Regex EncodedWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=", RegexOptions.Compiled);
        private static readonly Regex SpaceBetweenWords = new Regex(@"(\?=)\s+(=\?)", RegexOptions.Compiled);

        /// <summary>
        /// Decodes every encoded-word in the text; white space between two adjacent encoded-words
        /// is dropped (RFC 2047, 6.2). A word with an unknown charset is decoded as UTF-8. Null
        /// gives an empty string.
        /// </summary>
        public static string FindAndDecodeWords(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            text = SpaceBetweenWords.Replace(text, "$1$2");
            return EncodedWord.Replace(text, m =>
            {
                try
                {
                    Encoding enc = GetEncoding(m.Groups[1].Value);
                    if (m.Groups[2].Value.ToUpperInvariant() == "B")
                        return enc.GetString(Convert.FromBase64String(m.Groups[3].Value));
                    return TextEncodingConverter.DecodeQuotedPrintable(m.Groups[3].Value.Replace('_', ' '), enc);
                }
                catch (FormatException)
                {
                    return m.Value;
                }
            });
        }

        /// <summary>
        /// True when the text holds an encoded-word; <paramref name="codePage"/> is then the code
        /// page of the first one's charset, else 0.
        /// </summary>
        public static bool GetEncodingCharset(string text, out int codePage)
        {
            codePage = 0;
            Match m = text == null ? Match.Empty : EncodedWord.Match(text);
            if (!m.Success)
                return false;
            codePage = GetEncoding(m.Groups[1].Value).CodePage;
            return true;
        }

        /// <summary>
        /// The text with the five XML special characters written as entities, to stand as XML text.
        /// </summary>
        public static string XmlEncode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? "";
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        public static string base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string base64Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        internal static Encoding GetEncoding(string charset)
        {
            // RFC 2231 allows a language after '*': "utf-8*en".
            int star = charset.IndexOf('*');
            if (star >= 0)
                charset = charset.Substring(0, star);
            try
            {
                return Encoding.GetEncoding(charset);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }
    }
}
