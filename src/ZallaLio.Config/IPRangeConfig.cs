/*
 * Holds an IP range and its description, and converts it to and from text and XML. ToString
 * renders "start-end", and SaveToXml writes that string inside an IpRangeFilter element.
 * LoadFromXml reads such an element back, parses the range with FromString and reattaches the
 * description. Addresses are kept as plain strings and are not validated here.
 */
using System;
using System.Xml;

namespace ZallaLio.Config
{
    [Serializable]
    public class IpRangeConfig
    {
        public string startIp;
        public string endIp;
        public string description = "";

        public IpRangeConfig(String startIp, String endIp)
        {
            this.startIp = startIp;
            this.endIp = endIp;
        }

        public IpRangeConfig(String startIp, String endIp, string description)
        {
            this.startIp = startIp;
            this.endIp = endIp;
            this.description = description;
        }

        public override string ToString()
        {
            return String.Format("{0}-{1}", startIp, endIp);
        }

        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("IpRangeFilter");
            xmlWriter.WriteElementString("IpRange", ToString());
            xmlWriter.WriteElementString("Description", description);
            xmlWriter.WriteEndElement();
        }

        public static IpRangeConfig FromString(string ipRangeStr)
        {
            string[] parts = ipRangeStr.Split(new char[] { '-' });
            string startIp, endIp;

            if (parts.Length == 1)
            {
                startIp = parts[0];
                endIp   = parts[0];
            }
            else
            {
                startIp = parts[0];
                endIp = parts[1];
            }

            return new IpRangeConfig(startIp, endIp);
        }

        public static IpRangeConfig LoadFromXml(XmlTextReader xmlReader)
        {
            string ipRange = "";
            string description = "";
            string currentElement = "";

            while (xmlReader.Read())
            {
                // Reading stops at the closing IpRangeFilter tag, compared without case, which
                // leaves the reader on that end element.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "iprangefilter")
                {
                    break;
                }

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    currentElement = xmlReader.Name;
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (currentElement.ToLowerInvariant())
                    {
                        case "iprange":
                            ipRange = xmlReader.Value;
                            break;
                        case "description":
                            description = xmlReader.Value;
                            break;
                    }
                }
            }
            // If ipRange has no value by HasValue, null is returned instead of a config, and any
            // description read is discarded, so callers must handle null.
            if (ipRange.HasValue())
            {
                IpRangeConfig ipRangeConfig = FromString(ipRange);
                ipRangeConfig.description = description;
                return ipRangeConfig;
            }
            else
            {
                return null;
            }
        }
    }
}
