using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.Spam.SpamAssassin
{
    /// <summary>
    /// A message read once for the content checks: its header fields (with an index of their
    /// positions by lower-case name), raw header and body text, the decoded text of each text
    /// part, and the links found in them.
    /// </summary>
    public class MessageContext
    {
        /// <summary>
        /// The decoded text of one text part: PlainText is the text (HTML with its tags removed),
        /// HtmlText the HTML source of an HTML part.
        /// </summary>
        public class TextPartInfo
        {
            public string PlainText = "";
            public string HtmlText = "";
        }

        private static readonly Regex UriPattern = new Regex(@"\b(?:https?://|www\.)[^\s""'<>()\[\]]+", RegexOptions.IgnoreCase);
        private static readonly Regex TagPattern = new Regex(@"<(script|style)[^>]*>[\s\S]*?</\1\s*>|<[^>]*>", RegexOptions.IgnoreCase);

        public RFC2822Header Header;
        public string RawHeaderText = "";
        public string RawBody = "";
        public Dictionary<string, List<int>> HeaderFieldMap = new Dictionary<string, List<int>>();
        public Dictionary<MimePart, TextPartInfo> KnownTextPartStrings = new Dictionary<MimePart, TextPartInfo>();
        public List<string> MessageUris = new List<string>();

        public void Load(string messagePath)
        {
            MimeReader reader = new MimeReader(messagePath);
            Header = reader.Header;

            string text = File.ReadAllText(messagePath, Encoding.Default);
            int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int splitLength = 4;
            if (split < 0)
            {
                split = text.IndexOf("\n\n", StringComparison.Ordinal);
                splitLength = 2;
            }
            RawHeaderText = split < 0 ? text : text.Substring(0, split + splitLength);
            RawBody = split < 0 ? "" : text.Substring(split + splitLength);

            HeaderFieldMap.Clear();
            for (int i = 0; i < Header.Fields.Count; i++)
            {
                string name = Header.Fields[i].Name.Trim().ToLowerInvariant();
                List<int> indexes;
                if (!HeaderFieldMap.TryGetValue(name, out indexes))
                    HeaderFieldMap[name] = indexes = new List<int>();
                indexes.Add(i);
            }

            KnownTextPartStrings.Clear();
            MessageUris.Clear();
            foreach (MimePart part in MimePart.GetLinearPartList(reader.MainPart))
            {
                if (part.Parts.Count > 0 || !part.Header.ContentType.Equals("text", StringComparison.OrdinalIgnoreCase))
                    continue;
                string decoded = Decode(reader.ExtractPart(part), part.Header);
                TextPartInfo info = new TextPartInfo();
                if (part.Header.ContentSubtype.Equals("html", StringComparison.OrdinalIgnoreCase))
                {
                    info.HtmlText = decoded;
                    info.PlainText = System.Web.HttpUtility.HtmlDecode(TagPattern.Replace(decoded, " "));
                }
                else
                    info.PlainText = decoded;
                KnownTextPartStrings[part] = info;
                AddUris(decoded);
            }
        }

        private void AddUris(string text)
        {
            foreach (Match match in UriPattern.Matches(text))
            {
                string uri = match.Value.TrimEnd('.', ',', ';', ':', '!', '?');
                if (!MessageUris.Contains(uri))
                    MessageUris.Add(uri);

                string host = uri.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? uri : uri.Substring(uri.IndexOf("//", StringComparison.Ordinal) + 2);
                int end = host.IndexOfAny(new[] { '/', '?', '#', ':' });
                if (end >= 0)
                    host = host.Substring(0, end);
                host = host.ToLowerInvariant();
                if (host.Length > 0 && !MessageUris.Contains(host))
                    MessageUris.Add(host);
            }
        }

        /// <summary>
        /// Undoes the part's transfer encoding (base64, quoted-printable) and reads its charset.
        /// </summary>
        private static string Decode(string body, MimeHeader header)
        {
            MimeHeaderField typeField = header["content-type"];
            MimeHeaderField encodingField = header["content-transfer-encoding"];
            string transfer = encodingField == null ? "" : encodingField.UnfoldedValue.Trim().ToLowerInvariant();

            Encoding charset = Encoding.Default;
            try
            {
                string name = typeField == null ? "" : typeField["charset"];
                if (!string.IsNullOrEmpty(name))
                    charset = Encoding.GetEncoding(name.Trim('"', ' '));
            }
            catch (ArgumentException) { }

            byte[] bytes;
            if (transfer == "base64")
            {
                try
                {
                    bytes = Convert.FromBase64String(Regex.Replace(body, @"[^A-Za-z0-9+/=]", ""));
                }
                catch (FormatException)
                {
                    return body;
                }
            }
            else if (transfer == "quoted-printable")
                bytes = DecodeQuotedPrintable(body);
            else
                return body;
            return charset.GetString(bytes);
        }

        private static byte[] DecodeQuotedPrintable(string body)
        {
            List<byte> bytes = new List<byte>();
            byte[] raw = Encoding.Default.GetBytes(body.Replace("=\r\n", "").Replace("=\n", ""));
            for (int i = 0; i < raw.Length; i++)
            {
                int value;
                if (raw[i] == '=' && i + 2 < raw.Length &&
                    int.TryParse(((char)raw[i + 1]).ToString() + (char)raw[i + 2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    bytes.Add((byte)value);
                    i += 2;
                }
                else
                    bytes.Add(raw[i]);
            }
            return bytes.ToArray();
        }
    }
}
