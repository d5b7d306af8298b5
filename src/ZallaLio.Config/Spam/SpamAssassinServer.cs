using System;
using System.Xml;

namespace ZallaLio.Config.Spam
{
    /// <summary>
    /// A remote SpamAssassin (spamd) server that messages are sent to for checking. Enabled is
    /// cleared with downTime set when the server fails too often, and set again after a timeout.
    /// </summary>
    [Serializable]
    public class SpamAssassinServer
    {
        public string SpamAssassinServerName = "";
        public string SpamAssassinIP = "";
        public int SpamAssassinPort = 783;
        public bool Enabled = true;
        public bool Available = true;
        public DateTime downTime = DateTime.MinValue;

        /// <summary>
        /// Run-time counters, not saved.
        /// </summary>
        public int ConsecutiveFailures;
        public int current;
        public int totalConnections;

        public SpamAssassinServer()
        {
        }

        public SpamAssassinServer(string name, string ip, int port, bool enabled, bool available, DateTime downTime)
        {
            this.SpamAssassinServerName = name;
            this.SpamAssassinIP = ip;
            this.SpamAssassinPort = port;
            this.Enabled = enabled;
            this.Available = available;
            this.downTime = downTime;
        }

        public void SaveToXml(XmlTextWriter writer, string tagName)
        {
            writer.WriteStartElement(tagName);
            writer.WriteElementString("name", SpamAssassinServerName);
            writer.WriteElementString("ip", SpamAssassinIP);
            writer.WriteElementString("port", SpamAssassinPort.ToString());
            writer.WriteElementString("enabled", Enabled.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the start element through the end element named tagName. A port
        /// that is not a number leaves the default port.
        /// </summary>
        public static SpamAssassinServer LoadFromXml(XmlTextReader reader, string tagName)
        {
            SpamAssassinServer server = new SpamAssassinServer();
            string innerTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tagName.ToLowerInvariant())
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    innerTag = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (innerTag.ToLowerInvariant())
                    {
                        case "name":
                            server.SpamAssassinServerName = reader.Value;
                            break;
                        case "ip":
                            server.SpamAssassinIP = reader.Value;
                            break;
                        case "port":
                            int port;
                            if (int.TryParse(reader.Value, out port))
                                server.SpamAssassinPort = port;
                            break;
                        case "enabled":
                            bool.TryParse(reader.Value, out server.Enabled);
                            break;
                    }
                }
            }
            return server;
        }
    }
}
