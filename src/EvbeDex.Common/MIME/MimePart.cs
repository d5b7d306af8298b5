using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Common.MIME
{
    /// <summary>
    /// A MIME part to write: its headers, and either text (<see cref="Data"/>) or, for a
    /// multipart type, <see cref="Parts"/>. <see cref="ToString"/> gives the part as sent.
    /// </summary>
    public class MimePart
    {
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");

        public string ContentType;
        public string ContentSubtype;
        public int CodePage;
        public MIMETransferEncoding TransferEncoding;
        public string Data = string.Empty;
        public List<MimePart> Parts = new List<MimePart>();
        private readonly string attachmentName;
        private readonly byte[] attachmentBytes;

        /// <summary>
        /// A multipart/alternative container (a text and an HTML body of the same message).
        /// </summary>
        public MimePart()
            : this("multipart", "alternative")
        {
        }

        /// <summary>
        /// An attachment holding the file's bytes, sent in base64 under <paramref name="attachmentName"/>
        /// (already header-encoded by the caller), its type taken from the name's extension. With a
        /// content id it is an inline part that the body refers to as "cid:".
        /// </summary>
        public MimePart(string fileName, string attachmentName, string contentId)
            : this("application", "octet-stream", Encoding.UTF8.CodePage, MIMETransferEncoding.Base64)
        {
            string[] type = System.Web.MimeMapping.GetMimeMapping(EvbeDex.Common.Text.Encoder.DecodeHeaderString(attachmentName)).Split('/');
            ContentType = type[0];
            ContentSubtype = type[1];
            this.attachmentName = attachmentName;
            attachmentBytes = System.IO.File.ReadAllBytes(fileName);
            if (string.IsNullOrEmpty(contentId))
            {
                SetHeader("Content-Disposition", "attachment;\r\n\tfilename=\"" + attachmentName + "\"");
            }
            else
            {
                SetHeader("Content-Disposition", "inline;\r\n\tfilename=\"" + attachmentName + "\"");
                SetHeader("Content-ID", "<" + contentId.Trim('<', '>') + ">");
            }
        }

        public MimePart(string contentType, string contentSubtype)
            : this(contentType, contentSubtype, Encoding.UTF8.CodePage, MIMETransferEncoding._7Bit)
        {
        }

        public MimePart(string contentType, string contentSubtype, int codePage, MIMETransferEncoding transferEncoding)
        {
            ContentType = contentType;
            ContentSubtype = contentSubtype;
            CodePage = codePage;
            TransferEncoding = transferEncoding;
        }

        /// <summary>
        /// Sets a header, replacing one of the same name (case ignored).
        /// </summary>
        public void SetHeader(string name, string value)
        {
            int i = headers.FindIndex(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            var header = new KeyValuePair<string, string>(name, value);
            if (i >= 0)
                headers[i] = header;
            else
                headers.Add(header);
        }

        protected string GetHeader(string name)
        {
            int i = headers.FindIndex(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 ? headers[i].Value : null;
        }

        private bool IsMultipart
        {
            get { return string.Equals(ContentType, "multipart", StringComparison.OrdinalIgnoreCase); }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            bool copied = TransferEncoding == MIMETransferEncoding.ThirtyTwoBitLinefeeds;
            foreach (var header in headers)
            {
                if (copied || !string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(header.Key, "Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                    sb.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            Encoding encoding = Encoding.GetEncoding(CodePage);
            if (copied)
            {
                if (GetHeader("Content-Type") == null)
                    sb.Append("Content-Type: ").Append(ContentType).Append('/').Append(ContentSubtype).Append("\r\n");
                sb.Append("\r\n").Append(Data).Append("\r\n");
                return sb.ToString();
            }
            sb.Append("Content-Type: ").Append(ContentType).Append('/').Append(ContentSubtype);
            if (IsMultipart)
            {
                sb.Append(";\r\n\tboundary=\"").Append(boundary).Append("\"\r\n\r\n");
                foreach (MimePart part in Parts)
                    sb.Append("--").Append(boundary).Append("\r\n").Append(part.ToString()).Append("\r\n");
                sb.Append("--").Append(boundary).Append("--\r\n");
                return sb.ToString();
            }
            if (attachmentName != null)
                sb.Append(";\r\n\tname=\"").Append(attachmentName).Append("\"\r\n");
            else
                sb.Append(";\r\n\tcharset=\"").Append(encoding.WebName).Append("\"\r\n");
            sb.Append("Content-Transfer-Encoding: ").Append(TransferEncodingName).Append("\r\n\r\n");
            switch (TransferEncoding)
            {
                case MIMETransferEncoding.QuotedPrintable:
                    sb.Append(MimeEncoder.EncodeToQuotedPrintable(Data, encoding));
                    break;
                case MIMETransferEncoding.Base64:
                    sb.Append(Convert.ToBase64String(attachmentBytes ?? encoding.GetBytes(Data), Base64FormattingOptions.InsertLineBreaks));
                    break;
                default:
                    sb.Append(Data);
                    break;
            }
            sb.Append("\r\n");
            return sb.ToString();
        }

        private string TransferEncodingName
        {
            get
            {
                switch (TransferEncoding)
                {
                    case MIMETransferEncoding._8Bit: return "8bit";
                    case MIMETransferEncoding.QuotedPrintable: return "quoted-printable";
                    case MIMETransferEncoding.Base64: return "base64";
                    default: return "7bit";
                }
            }
        }
    }
}
