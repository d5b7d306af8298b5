// Stand-in for Abderaware.Net.Mime (outside MIME library): a whole message, whose address,
// subject, date and id properties are its header fields.
using System;
using System.IO;

namespace Abderaware.Net.Mime
{
    public class Message : Part
    {
        public Message(string contentType, string contentSubtype) : base(contentType, contentSubtype)
        {
            Headers.Add(new Header("MIME-Version", "1.0"));
        }

        public string Subject { get { return Get("Subject"); } set { Set("Subject", value); } }
        public string From { get { return Get("From"); } set { Set("From", value); } }
        public string ReplyTo { get { return Get("Reply-To"); } set { Set("Reply-To", value); } }
        public string To { get { return Get("To"); } set { Set("To", value); } }
        public string CC { get { return Get("Cc"); } set { Set("Cc", value); } }
        public string BCC { get { return Get("Bcc"); } set { Set("Bcc", value); } }
        public string Date { get { return Get("Date"); } set { Set("Date", value); } }
        public string MessageID { get { return Get("Message-ID"); } set { Set("Message-ID", value); } }

        /// <summary>
        /// Adds the file as a base64 attachment part named fileName, with the Content-ID contentId
        /// (for cid: links) when given. A message that is not multipart/mixed first moves its own
        /// content (body or sub-parts, with its content fields) into a first sub-part.
        /// </summary>
        public void AttachFile(string path, string fileName, string contentId)
        {
            if (!(string.Equals(ContentType, "multipart", StringComparison.OrdinalIgnoreCase) && string.Equals(ContentSubtype, "mixed", StringComparison.OrdinalIgnoreCase)))
            {
                Part content = new Part(ContentType, ContentSubtype) { Body = Body };
                content.ContentSubtypeParameters.AddRange(ContentSubtypeParameters);
                content.Parts.AddRange(Parts);
                Header transfer = Headers["Content-Transfer-Encoding"];
                if (transfer != null)
                {
                    content.Headers.Add(transfer);
                    Headers.Remove(transfer);
                }
                ContentType = "multipart";
                ContentSubtype = "mixed";
                ContentSubtypeParameters.Clear();
                Body = "";
                Parts.Clear();
                Parts.Add(content);
            }

            Part attachment = new Part("application", "octet-stream");
            attachment.ContentSubtypeParameters.Add("name", "\"" + fileName + "\"");
            attachment.Headers.Add(new Header("Content-Transfer-Encoding", "base64"));
            attachment.Headers.Add(new Header("Content-Disposition", "attachment; filename=\"" + fileName + "\""));
            if (!string.IsNullOrEmpty(contentId))
                attachment.Headers.Add(new Header("Content-ID", "<" + contentId + ">"));
            attachment.Body = Convert.ToBase64String(File.ReadAllBytes(path), Base64FormattingOptions.InsertLineBreaks);
            Parts.Add(attachment);
        }

        private string Get(string name)
        {
            Header header = Headers[name];
            return header == null ? "" : header.Value;
        }

        private void Set(string name, string value)
        {
            Headers[name] = new Header(name, value);
        }
    }
}
