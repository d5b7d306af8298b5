/*
 * Holds SSL bindings, each pairing an IP (or * for all) with SMTP, POP and IMAP ports, a type
 * string and a certificate name. SSLSettings wraps a public list. Each SSLSetting writes itself as
 * one XML element under a tag the caller chooses, and LoadFromXml reads children until the
 * matching end tag, so the same tag name must be passed to both.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EvbeDex.LicensingEx;

namespace ZallaLio.Config
{
    /// <summary>
    /// Container class for storing multiple certs and IP params
    /// </summary>
    [Serializable]
    public sealed class SSLSettings
    {
        /// <summary>
        /// Ssl setting collection
        /// </summary>
        public List<SSLSetting> settings = new List<SSLSetting>();

        /// <summary>
        /// There is no duplicate check: adding a setting whose guid is already in the list keeps
        /// both entries.
        /// </summary>
        public void Add(SSLSetting setting)
        {
            settings.Add(setting);
        }

        public void Clear()
        {
            settings.Clear();
        }
    }


    /// <summary>
    /// SSLSetting object for holding cert + port/ip info
    /// </summary>
    [Serializable]
    public sealed class SSLSetting
    {
        /// <summary>
        /// GUID for this setting
        /// </summary>
        public string guid;
        /// <summary>
        /// IP address or * for all
        /// </summary>
        public string IP;
        /// <summary>
        /// SMTP port
        /// </summary>
        public int SMTP;
        /// <summary>
        /// POP port
        /// </summary>
        public int POP;
        /// <summary>
        /// Imap port
        /// </summary>
        public int IMAP;
        /// <summary>
        /// Whether this is a global setting or not
        /// </summary>
        public string Type;

        /// <summary>
        /// Certificate name
        /// </summary>
        public string Certificate;

        public SSLSetting(string guid, string IP, int SMTP, int POP, int IMAP, string Type, string Certificate)
        {
            this.guid = guid;
            this.IP = IP;
            this.SMTP = SMTP;
            this.POP = POP;
            this.IMAP = IMAP;
            this.Type = Type;
            this.Certificate = Certificate;
        }

        /// <summary>
        /// Children are written in the order IP, Guid, SMTP, POP, IMAP, Type, Certificate.
        /// LoadFromXml matches them by name, so their order does not matter when reading.
        /// </summary>
        public void SaveToXml(XmlTextWriter writer, string tagName)
        {
            writer.WriteStartElement(tagName);
            writer.WriteElementString("IP", IP);
            writer.WriteElementString("Guid", guid);
            writer.WriteElementString("SMTP", SMTP.ToString());
            writer.WriteElementString("POP", POP.ToString());
            writer.WriteElementString("IMAP", IMAP.ToString());
            writer.WriteElementString("Type", Type);
            writer.WriteElementString("Certificate", Certificate);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Expects the reader to be on the opening tagName element. Any field missing from the XML
        /// keeps the default set here: empty strings and port 0.
        /// </summary>
        public static SSLSetting LoadFromXml(XmlTextReader reader, string tagName)
        {
            string guid = "";
            string IP = "";
            int SMTP = 0;
            int POP = 0;
            int IMAP = 0;
            string Type = "";
            string Cert = "";

            string CurrentTag = "";

            while (reader.Read())
            {
                // The end tag is matched ignoring case. For example, tagName "SslBinding" also
                // stops at </sslbinding>.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tagName.ToLowerInvariant())
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    CurrentTag = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (CurrentTag.ToLowerInvariant())
                    {
                        case "guid":
                            guid = reader.Value;
                            break;
                        case "ip":
                            IP = reader.Value;
                            break;
                        case "smtp":
                            // Int32.Parse throws on a non-numeric or out-of-range value, which
                            // ends the whole load instead of defaulting the port.
                            SMTP = Int32.Parse(reader.Value);
                            break;
                        case "pop":
                            POP = Int32.Parse(reader.Value);
                            break;
                        case "imap":
                            IMAP = Int32.Parse(reader.Value);
                            break;
                        case "type":
                            Type = reader.Value;
                            break;
                        case "certificate":
                            Cert = reader.Value;
                            break;
                    }
                }
            }
            // An instance is returned even when no known child element was found.
            return new SSLSetting(guid, IP, SMTP, POP, IMAP, Type, Cert);

        }

    }
}
