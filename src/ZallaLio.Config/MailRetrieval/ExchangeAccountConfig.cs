using System;
using System.Xml;

namespace ZallaLio.Config.MailRetrieval
{
	/// <summary>
	/// Holds configuration information about an Exchange MAPI account
	/// </summary>
	[Serializable]
    public class ExchangeAccountConfig : BaseMailAccountConfig<ExchangeAccountConfig>
    {
        /// <summary>
        /// Initializes a new instance of the ExchangeAccountConfig class
        /// </summary>
        public ExchangeAccountConfig()
        {
            // Default port 80, set after the base constructor has cleared it to zero.
            base.ServerPort = 80;
        }

        /// <summary>
        /// Saves the contents of this configuration to the XmlDocument
        /// </summary>
        /// <param name="xmlWriter">XmlTextWriter being written to</param>
        public override void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("ExchangeAccount");
            base.SaveBaseInformation(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads an instance of ExchangeConfig with an XmlTextReader
        /// </summary>
        /// <param name="xmlReader">The XmlTextReader with which to load data</param>
        /// <returns>An instance of ExchangeConfig</returns>
        public static ExchangeAccountConfig LoadFromXml(XmlTextReader xmlReader)
        {
            ExchangeAccountConfig exchangeAccountConfig = new ExchangeAccountConfig();

            string tagName = "";

            while (xmlReader.Read())
            {
                // The loop ends at the closing ExchangeAccount tag, matched without regard to
                // case.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "exchangeaccount")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    tagName = xmlReader.Name;

                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    string nodeName = tagName.ToLowerInvariant();
                    // Values are trimmed before use, so padded numbers and booleans still parse.
                    string val = xmlReader.Value.Trim();
                    BaseMailAccountConfig<ExchangeAccountConfig>.LoadBaseValue(nodeName, val, ref exchangeAccountConfig); 
                }
            }
            
            return exchangeAccountConfig;
        }


        /// <summary>EWS Url</summary>
        public string WebServiceUrl
        {
            get { return String.Format("{0}://{1}:{2}/EWS/Exchange.asmx", (UseSsl ? "https" : "http"), ServerAddress, (ServerPort != 80 ? ServerPort : (UseSsl ? 443 : 80))); }
        }

        /// <summary>
        /// What we can import
        /// </summary>
        public static MailboxImportItem ImportCapabilities
        {
            get
            {
                // Every import item is supported for this account type.
                return MailboxImportItem.All;
            }
            
        }


    }
}
