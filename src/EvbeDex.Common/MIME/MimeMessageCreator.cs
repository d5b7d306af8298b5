using System;
using System.Text;
using EvbeDex.Common.Text;

namespace EvbeDex.Common.MIME
{
    /// <summary>
    /// A whole message to write: a <see cref="MimePart"/> with the message headers in front.
    /// A subject that is not ASCII is written as encoded-words.
    /// </summary>
    public class MimeMessageCreator : MimePart
    {
        public string To = string.Empty;
        public string From = string.Empty;
        public string Subject = string.Empty;
        public string Date = string.Empty;
        public string CC = string.Empty;

        /// <summary>
        /// The blind copies: never written into the message, so they stay hidden from the other
        /// recipients (the sender gives them as envelope recipients).
        /// </summary>
        public string BCC = string.Empty;

        public MimeMessageCreator(string contentType, string contentSubtype)
            : base(contentType, contentSubtype)
        {
        }

        public MimeMessageCreator(string contentType, string contentSubtype, int codePage, MIMETransferEncoding transferEncoding)
            : base(contentType, contentSubtype, codePage, transferEncoding)
        {
        }

        /// <summary>
        /// A message whose body is <paramref name="body"/>, with a new Message-ID in the sender's domain.
        /// </summary>
        public MimeMessageCreator(MimePart body, string domain)
            : base(body.ContentType, body.ContentSubtype, body.CodePage, body.TransferEncoding)
        {
            Data = body.Data;
            Parts = body.Parts;
            SetHeader("Message-ID", "<" + Guid.NewGuid().ToString("N") + "@" + domain + ">");
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // A header the caller set itself (a copied message's From, To, Subject) stands instead of the field.
            if (GetHeader("From") == null)
                sb.Append("From: ").Append(From).Append("\r\n");
            if (GetHeader("To") == null)
                sb.Append("To: ").Append(To).Append("\r\n");
            if (!string.IsNullOrEmpty(CC) && GetHeader("Cc") == null)
                sb.Append("Cc: ").Append(CC).Append("\r\n");
            if (GetHeader("Subject") == null)
                sb.Append("Subject: ").Append(EvbeDex.Common.Text.Encoder.EncodeHeaderString(Subject ?? string.Empty, Encoding.UTF8.CodePage, "Subject: ").text).Append("\r\n");
            if (GetHeader("Date") == null)
                sb.Append("Date: ").Append(Date.Length > 0 ? Date : Rfc822DateTime.ToString(DateTime.Now)).Append("\r\n");
            if (GetHeader("MIME-Version") == null)
                sb.Append("MIME-Version: 1.0\r\n");
            sb.Append(base.ToString());
            return sb.ToString();
        }
    }
}
