using System;
using System.Xml;
using ZallaLio.Config.MailRetrieval;

namespace ZallaLio.Config.PopRetrieval
{
    /// <summary>
    /// Contains the settings configuration for the pop retrieval service.
    /// </summary>
	[Serializable]
    public class PopAccountConfig : BaseMailAccountConfig<PopAccountConfig>
    {
        public PopAccountConfig() : base()
        {
            // The base constructor runs first, so this overrides any port it sets with the
            // standard POP3 port.
            ServerPort = 110;
        }

        /// <summary>
        /// Gets the types of items that the pop account is able to import
        /// </summary>
        public static MailboxImportItem ImportCapabilities
        {
            get { return MailboxImportItem.Email; }
        }

        /// <summary>
        /// Specifies whether to leave messages on the pop server
        /// </summary>
        public bool LeaveMailOnServer { get; set; }

        /// <summary>
        /// Specifies whether to use apop when logging in
        /// </summary>
        public bool UseApop { get; set; }

        /// <summary>
        /// Write the pop account to xml
        /// </summary>
        /// <param name="xmlWriter">The xmlwriter to write to</param>
        public override void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("PopAccount");

            // Base fields are written before the POP-specific ones; LoadFromXml routes any
            // unrecognized tag back to LoadBaseValue, so the order of elements does not matter on
            // read.
            SaveBaseInformation(xmlWriter);

            xmlWriter.WriteElementString("LeaveMailOnServer", LeaveMailOnServer.ToString());
            xmlWriter.WriteElementString("UseAPOP", UseApop.ToString());
           
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads the pop account from xml
        /// </summary>
        /// <param name="xmlReader">The xmlreader to read from</param>
        public static PopAccountConfig LoadFromXml(XmlTextReader xmlReader)
        {
            PopAccountConfig accountConfig = new PopAccountConfig();

            string CurrentTag = "";
            while (xmlReader.Read())
            {
                // Stops at </PopAccount>, compared ignoring case, leaving the reader on that end
                // tag for the caller.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "popaccount")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    CurrentTag = xmlReader.Name;
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (CurrentTag.ToLowerInvariant())
                    {
                        case "leavemailonserver":
                            // bool.Parse accepts only "True" or "False" in any case, with
                            // surrounding whitespace trimmed, and otherwise throws
                            // FormatException.
                            accountConfig.LeaveMailOnServer = bool.Parse(xmlReader.Value.Trim());
                            break;
                        case "useapop":
                            accountConfig.UseApop = bool.Parse(xmlReader.Value.Trim());
                            break;
                        default:
                            LoadBaseValue(CurrentTag, xmlReader.Value.Trim(), ref accountConfig);
                            break;
                    }
                }
            }
            return accountConfig;
        }


    }
}
