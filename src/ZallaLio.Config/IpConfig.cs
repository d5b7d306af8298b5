using System;
using System.Xml;

namespace ZallaLio.Config
{
    /// <summary>
    /// A single IP address with a description, as listed in a bypass list.
    /// </summary>
    [Serializable]
    public class IpConfig
    {
        public string ipStr = "";
        public string description = "";

        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("IpFilter");
            xmlWriter.WriteElementString("Ip", ipStr);
            xmlWriter.WriteElementString("Description", description);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the IpFilter start element through its end element. Returns
        /// null when no address was found.
        /// </summary>
        public static IpConfig LoadFromXml(XmlTextReader xmlReader)
        {
            IpConfig config = new IpConfig();
            string currentElement = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "ipfilter")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                    currentElement = xmlReader.Name;
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (currentElement.ToLowerInvariant())
                    {
                        case "ip":
                            config.ipStr = xmlReader.Value;
                            break;
                        case "description":
                            config.description = xmlReader.Value;
                            break;
                    }
                }
            }

            return config.ipStr.Length > 0 ? config : null;
        }
    }
}
