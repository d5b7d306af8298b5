// Stand-in for Abderaware.Net.Mime (outside MIME library): a whole message, whose address,
// subject, date and id properties are its header fields.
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
        public string Date { get { return Get("Date"); } set { Set("Date", value); } }
        public string MessageID { get { return Get("Message-ID"); } set { Set("Message-ID", value); } }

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
