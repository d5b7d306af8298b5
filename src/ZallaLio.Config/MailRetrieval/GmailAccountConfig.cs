using System;
using System.Xml;

namespace ZallaLio.Config.MailRetrieval
{
    /// <summary>
    /// A Gmail account: its mail is retrieved over IMAP, its contacts and calendars through
    /// Google's services.
    /// </summary>
    [Serializable]
    public class GmailAccountConfig : BaseMailAccountConfig<GmailAccountConfig>
    {
        public static MailboxImportItem ImportCapabilities
        {
            get { return MailboxImportItem.Email | MailboxImportItem.Contacts | MailboxImportItem.Calendar; }
        }

        public override void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("GmailAccount");
            SaveBaseInformation(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the GmailAccount start element through its end element.
        /// </summary>
        public static GmailAccountConfig LoadFromXml(XmlTextReader xmlReader)
        {
            GmailAccountConfig accountConfig = new GmailAccountConfig();

            string currentTag = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "gmailaccount")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    currentTag = xmlReader.Name;
                else if (xmlReader.NodeType == XmlNodeType.Text)
                    LoadBaseValue(currentTag, xmlReader.Value.Trim(), ref accountConfig);
            }
            return accountConfig;
        }
    }
}
