/*
 * Holds one country code with a description and stores it as a RegionFilter element with
 * CountryCode and Description children. LoadFromXml reads such an element back, field by field.
 */
using System;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.Common.Networking;

namespace ZallaLio.Config
{
    [Serializable]
    public class CountryCodeConfig
    {
        public string countryCode = string.Empty;
        public string description = string.Empty;

        /// <summary>
        /// Write this config out to xml
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            // Element names are written in this casing, while LoadFromXml matches them ignoring
            // case.
            xmlWriter.WriteStartElement("RegionFilter");
            xmlWriter.WriteElementString("CountryCode", countryCode);
            xmlWriter.WriteElementString("Description", description);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads a configuration from an XmlTextReader
        /// </summary>
        /// <param name="xmlReader">XmlTextReader to load the config from</param>
        /// <returns>Instance of CountryCodeConfig</returns>
        public static CountryCodeConfig LoadFromXml(XmlTextReader xmlReader)
        {
            CountryCodeConfig config = new CountryCodeConfig();
            string tagName = "";

            // Reads up to the closing RegionFilter tag, compared ignoring case. It remembers the
            // last element name seen so that the text node after it goes to the right field.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "regionfilter")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    tagName = xmlReader.Name;
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (tagName.ToLowerInvariant())
                    {
                        case "countrycode":
                            config.countryCode = xmlReader.Value;
                            break;
                        case "description":
                            config.description = xmlReader.Value;
                            break;
                    }
                }
            }

            // When HasValue reports no country code, the caller gets null instead of a config,
            // even if a description was read.
            if ( ! config.countryCode.HasValue() )
                return null;

            return config;
        }
    }
}
