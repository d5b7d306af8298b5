using System;
using System.IO;
using System.Text;

namespace EvbeDex.Common.Text
{
    /// <summary>
    /// Decodes MIME transfer encodings (quoted-printable, base64) and encoded-words to text.
    /// </summary>
    public static class TextEncodingConverter
    {
        public static string FindAndDecodeWords(string text)
        {
            return CommonTextConverter.FindAndDecodeWords(text);
        }

        /// <summary>
        /// Decodes quoted-printable text: "=XX" is a byte, "=" at a line end is a soft line break.
        /// A '=' not followed by two hex digits is kept as it is.
        /// </summary>
        public static string DecodeQuotedPrintable(string text, Encoding encoding)
        {
            var bytes = new MemoryStream(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '=')
                {
                    if (i + 2 < text.Length && text[i + 1] == '\r' && text[i + 2] == '\n')
                    {
                        i += 2;
                        continue;
                    }
                    if (i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i += 1;
                        continue;
                    }
                    int hi, lo;
                    if (i + 2 < text.Length && (hi = HexValue(text[i + 1])) >= 0 && (lo = HexValue(text[i + 2])) >= 0)
                    {
                        bytes.WriteByte((byte)(hi * 16 + lo));
                        i += 2;
                        continue;
                    }
                }
                if (c < 256)
                {
                    bytes.WriteByte((byte)c);
                }
                else
                {
                    byte[] b = encoding.GetBytes(c.ToString());
                    bytes.Write(b, 0, b.Length);
                }
            }
            return encoding.GetString(bytes.ToArray());
        }

        /// <summary>
        /// Decodes base64 text (line breaks and spaces are ignored) with the given encoding.
        /// </summary>
        public static string DecodeMimePartBase64(string text, Encoding encoding)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!char.IsWhiteSpace(c))
                    sb.Append(c);
            }
            return encoding.GetString(Convert.FromBase64String(sb.ToString()));
        }

        public static string DecodeString(string text, EncodingSubtype subtype, Charset charset)
        {
            Encoding encoding = Encoding.GetEncoding((int)charset);
            switch (subtype)
            {
                case EncodingSubtype.QuotedPrintable:
                    return DecodeQuotedPrintable(text, encoding);
                case EncodingSubtype.Base64:
                    return DecodeMimePartBase64(text, encoding);
                default:
                    return text;
            }
        }

        private static int HexValue(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }
    }
}
