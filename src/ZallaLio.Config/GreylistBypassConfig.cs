using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace ZallaLio.Config
{
    /// <summary>
    /// The senders greylisting treats specially, by IP address, IP range or country, and how
    /// the list is applied (filterOption). Kept in its own xml file.
    /// </summary>
    [Serializable]
    public class GreylistBypassConfig
    {
        public GreyListFilterOption filterOption = GreyListFilterOption.EveryoneNotSpecified;
        public List<IpConfig> ipList = new List<IpConfig>();
        public List<IpRangeConfig> ipRangeList = new List<IpRangeConfig>();
        public List<CountryCodeConfig> countryCodeList = new List<CountryCodeConfig>();

        /// <summary>
        /// Writes the file through a temp file, keeping the previous one as _bak.
        /// </summary>
        public void SaveToXml(string filePath)
        {
            string tempFile = filePath.Replace(".xml", "_temp.xml");
            using (XmlTextWriter writer = new XmlTextWriter(tempFile, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("GreylistBypass");
                writer.WriteElementString("FilterOption", filterOption.ToString());
                foreach (IpConfig ip in ipList)
                    ip.SaveToXml(writer);
                foreach (IpRangeConfig range in ipRangeList)
                    range.SaveToXml(writer);
                foreach (CountryCodeConfig country in countryCodeList)
                    country.SaveToXml(writer);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            FileHelper.CommitTempFile(tempFile, filePath.Replace(".xml", "_bak.xml"), filePath);
        }

        /// <summary>
        /// Reads the file; entries that have no value are skipped and an unknown filter option
        /// leaves the default.
        /// </summary>
        public static GreylistBypassConfig LoadFromXml(string filePath)
        {
            GreylistBypassConfig config = new GreylistBypassConfig();
            using (XmlTextReader reader = new XmlTextReader(filePath))
            {
                reader.XmlResolver = null;
                string current = "";
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        current = reader.Name.ToLowerInvariant();
                        switch (current)
                        {
                            case "ipfilter":
                                IpConfig ip = IpConfig.LoadFromXml(reader);
                                if (ip != null)
                                    config.ipList.Add(ip);
                                break;
                            case "iprangefilter":
                                IpRangeConfig range = IpRangeConfig.LoadFromXml(reader);
                                if (range != null)
                                    config.ipRangeList.Add(range);
                                break;
                            case "regionfilter":
                                CountryCodeConfig country = CountryCodeConfig.LoadFromXml(reader);
                                if (country != null)
                                    config.countryCodeList.Add(country);
                                break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Text && current == "filteroption")
                    {
                        GreyListFilterOption option;
                        if (Enum.TryParse(reader.Value, true, out option))
                            config.filterOption = option;
                    }
                }
            }
            return config;
        }
    }
}
