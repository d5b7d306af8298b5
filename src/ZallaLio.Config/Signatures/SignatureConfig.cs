using System;
using System.Xml;

namespace ZallaLio.Config.Signatures
{
    /// <summary>
    /// This class represents a specific signature configuration
    /// </summary>
    [Serializable]
    public class SignatureConfig
    {
        public string name = string.Empty;      // The name given to the signature
        public string guid = string.Empty;      // The globally unique identifier of the signature
        public string text = string.Empty;      // The signature text itself

        /// <summary>
        /// Write this signature to xml
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void SaveToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Signature");
            xmlWriter.WriteElementString("Guid", guid);
            xmlWriter.WriteElementString("Name", name);
            xmlWriter.WriteElementString("Text", text);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Load a signature from xml
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        public static SignatureConfig LoadFromXml(XmlReader xmlReader)
        {
            SignatureConfig config = new SignatureConfig();

            string tagName = "";

            while (xmlReader.Read())
            {
                // Stops at the closing Signature tag whatever its case, and leaves the reader on
                // that element.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "signature")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    tagName = xmlReader.Name;
                    continue;
                }

                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (tagName.ToLowerInvariant())
                    {
                        case "guid":
                            // The GUID is trimmed and lowered, so lookups of a signature by GUID
                            // should compare in lower case.
                            config.guid = xmlReader.Value.Trim().ToLowerInvariant();
                            break;
                        case "name":
                            config.name = xmlReader.Value.Trim();
                            break;
                        case "text":
                            // Leading and trailing whitespace of the signature text is removed on
                            // load.
                            config.text = xmlReader.Value.Trim();
                            break;
                    }
                }
            }
            return config;
        }
    }
}
