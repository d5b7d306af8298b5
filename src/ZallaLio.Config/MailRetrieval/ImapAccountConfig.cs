using System;
using System.Xml;

namespace ZallaLio.Config.MailRetrieval
{
    /// <summary>
    /// An IMAP account whose mail is retrieved into a user's mailbox.
    /// </summary>
    [Serializable]
    public class ImapAccountConfig : BaseMailAccountConfig<ImapAccountConfig>
    {
        public ImapAccountConfig() : base()
        {
            ServerPort = 143;
            FolderTransferMethod = "RootFolders";
        }

        /// <summary>
        /// "RootFolders": the account's folders are retrieved as root folders of the mailbox;
        /// "SubFolders": under DownloadToFolder.
        /// </summary>
        public string FolderTransferMethod { get; set; }

        public static MailboxImportItem ImportCapabilities
        {
            get { return MailboxImportItem.Email; }
        }

        public override void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ImapAccount");
            SaveBaseInformation(xmlWriter);
            xmlWriter.WriteElementString("FolderTransferMethod", FolderTransferMethod);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the ImapAccount start element through its end element.
        /// </summary>
        public static ImapAccountConfig LoadFromXml(XmlTextReader xmlReader)
        {
            ImapAccountConfig accountConfig = new ImapAccountConfig();

            string currentTag = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "imapaccount")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    currentTag = xmlReader.Name;
                else if (xmlReader.NodeType == XmlNodeType.Text && currentTag.ToLowerInvariant() == "foldertransfermethod")
                    accountConfig.FolderTransferMethod = xmlReader.Value.Trim();
                else if (xmlReader.NodeType == XmlNodeType.Text)
                    LoadBaseValue(currentTag, xmlReader.Value.Trim(), ref accountConfig);
            }
            return accountConfig;
        }
    }
}
