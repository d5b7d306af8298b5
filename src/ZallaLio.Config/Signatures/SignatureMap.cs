using System;
using System.Xml;

namespace ZallaLio.Config.Signatures
{
    /// <summary>
    /// This class represents how a signature is mapped to either a domain or a mailbox address
    /// </summary>
    [Serializable]
    public class SignatureMap
    {
        public string key = string.Empty;                           // Domain, mailbox, etc key that the SignatureConfig is mapped to
        public SignatureMapType type = SignatureMapType.DomainAlias;    // How the mapping key for this signature should be viewed and considered
        public string signatureGuid = string.Empty;                 // The GUID of the SignatureConfig that is mapped to the key
        public bool allowUsersToOverride = true;                  // Whether users are allowed to override signatures
        public SignatureMapOption mapOption = SignatureMapOption.UsePrimary;    // The mapping option for the signature

        /// <summary>
        /// Write this signature mapping to xml
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void SaveToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("SignatureMap");
            xmlWriter.WriteElementString("Type", type.ToString());
            xmlWriter.WriteElementString("Key", key);
            xmlWriter.WriteElementString("SignatureGuid", signatureGuid);
            xmlWriter.WriteElementString("AllowUsersToOverride", allowUsersToOverride.ToString());
            xmlWriter.WriteElementString("MapOption", mapOption.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Load a signature mapping from xml
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        public static SignatureMap LoadFromXml(XmlReader xmlReader)
        {
            SignatureMap config = new SignatureMap();

            string tagName = "";

            while (xmlReader.Read())
            {
                // The end tag is matched without regard to case, so "SIGNATUREMAP" also closes the
                // element.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "signaturemap")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    // Remembers the latest element name so the following text node can be assigned
                    // to the right field.
                    tagName = xmlReader.Name;
                    continue;
                }

                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (tagName.ToLowerInvariant())
                    {
                        case "type":
                            try
                            {
                                // A value that does not parse leaves the default DomainAlias in
                                // place instead of failing the load.
                                config.type = (SignatureMapType)Enum.Parse(typeof(SignatureMapType), xmlReader.Value);
                            }
                            catch { }
                            break;
                        case "key":
                            // Key and GUID are trimmed, but unlike SignatureConfig the GUID keeps
                            // its case.
                            config.key = xmlReader.Value.Trim();
                            break;
                        case "signatureguid":
                            config.signatureGuid = xmlReader.Value.Trim();
                            break;
                        case "allowuserstooverride":
                            // TryParse writes false into the field when parsing fails, so a bad
                            // value turns the default true into false.
                            bool.TryParse(xmlReader.Value, out config.allowUsersToOverride);
                            break;
                        case "mapoption":
                            try
                            {
                                config.mapOption = (SignatureMapOption)Enum.Parse(typeof(SignatureMapOption), xmlReader.Value);
                            }
                            catch { }
                            break;
                    }
                }
            }
            // A map is always returned, even when no child elements were read.
            return config;
        }
    }
}
