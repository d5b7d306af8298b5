using System;
using System.Xml;

namespace ZallaLio.Config.MessageArchive
{
    /// <summary>
    /// Message archive rule that contains information about how to archive messages to disk
    /// </summary>
    [Serializable]
    public class MessageArchiveRule : IComparable
    {
        /// <summary>
        /// The domain that should have messages archived; use GetHashKey for a lookup key.
        /// </summary>
        public string domain = "";
        /// <summary>
        /// The path to archive messages to
        /// </summary>
        public string archivePath = "";
        /// <summary>
        /// Whether to archive incoming messages within the domain
        /// </summary>
        public bool incoming = false;
        /// <summary>
        /// Whether to archive outgoing messages from the domain
        /// </summary>
        public bool outgoing = false;

        public MessageArchiveRule()
        {
        }

        public MessageArchiveRule(string domain)
        {
            this.domain = domain;
        }

        /// <summary>
        /// Normalizes a domain into a lookup key by trimming and lowercasing.
        /// </summary>
        public static string GetHashKey(string domain)
        {
            return domain.Trim().ToLower();
        }

        public int CompareTo(Object obj)
        {
            return this.domain.CompareTo(((MessageArchiveRule)obj).domain);
        }

        public void SaveToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("MessageArchiveRule");
            writer.WriteElementString("domain", domain);
            writer.WriteElementString("archivePath", archivePath);
            writer.WriteElementString("incoming", incoming.ToString());
            writer.WriteElementString("outgoing", outgoing.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the MessageArchiveRule start element through its end element.
        /// Returns null when no domain was read.
        /// </summary>
        public static MessageArchiveRule LoadFromXml(XmlTextReader reader)
        {
            MessageArchiveRule rule = new MessageArchiveRule();
            string currentElement = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "messagearchiverule")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    currentElement = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentElement.ToLowerInvariant())
                    {
                        case "domain":
                            rule.domain = reader.Value;
                            break;
                        case "archivepath":
                            rule.archivePath = reader.Value;
                            break;
                        case "incoming":
                            bool.TryParse(reader.Value, out rule.incoming);
                            break;
                        case "outgoing":
                            bool.TryParse(reader.Value, out rule.outgoing);
                            break;
                    }
                }
            }

            return rule.domain != "" ? rule : null;
        }
    }
}
