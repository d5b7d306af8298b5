using System;
using System.Xml;
using ZallaLio.Config.SmtpAccount;

namespace ZallaLio.Config.Gateway
{
    /// <summary>
    /// An outgoing gateway: a server that outbound mail of the priorities priorityLow to
    /// priorityHigh (1 to 10) is relayed through. A gateway that is itself a ZallaLio server can
    /// be asked for its spool size through its web service (smUrl).
    /// </summary>
    [Serializable]
    public class GatewayConfig
    {
        public string guid = "";
        public string description = "";
        public bool enabled = true;
        public string address = "";
        public int port = 25;
        public SmtpConnectionEncryptionType encryptionType = SmtpConnectionEncryptionType.None;
        public bool shouldAuthenticate = false;
        public string authUsername = "";
        public string authPassword = "";
        public int priorityLow = 1;
        public int priorityHigh = 10;
        public bool isZallaLioServer = false;
        public string smUrl = "";
        public string smUserName = "";
        public string smPassword = "";

        public string Guid { get { return guid; } set { guid = value; } }
        public string Description { get { return description; } set { description = value; } }
        public bool IsEnabled { get { return enabled; } set { enabled = value; } }
        public string Address { get { return address; } set { address = value; } }
        public int Port { get { return port; } set { port = value; } }
        public SmtpConnectionEncryptionType EncryptionType { get { return encryptionType; } set { encryptionType = value; } }
        public bool ShouldAuthenticate { get { return shouldAuthenticate; } set { shouldAuthenticate = value; } }
        public string AuthUsername { get { return authUsername; } set { authUsername = value; } }
        public string AuthPassword { get { return authPassword; } set { authPassword = value; } }
        public int PriorityLow { get { return priorityLow; } set { priorityLow = value; } }
        public int PriorityHigh { get { return priorityHigh; } set { priorityHigh = value; } }
        public bool IsZallaLioServer { get { return isZallaLioServer; } set { isZallaLioServer = value; } }
        public string SmUrl { get { return smUrl; } set { smUrl = value; } }
        public string SmUserName { get { return smUserName; } set { smUserName = value; } }
        public string SmPassword { get { return smPassword; } set { smPassword = value; } }

        public bool HandlesPriority(int priority)
        {
            return priority >= priorityLow && priority <= priorityHigh;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Gateway");
            writer.WriteElementString("Guid", guid);
            writer.WriteElementString("Description", description);
            writer.WriteElementString("Enabled", enabled.ToString());
            writer.WriteElementString("Address", address);
            writer.WriteElementString("Port", port.ToString());
            writer.WriteElementString("EncryptionType", encryptionType.ToString());
            writer.WriteElementString("ShouldAuthenticate", shouldAuthenticate.ToString());
            writer.WriteElementString("AuthUsername", authUsername);
            writer.WriteElementString("AuthPassword", authPassword);
            writer.WriteElementString("PriorityLow", priorityLow.ToString());
            writer.WriteElementString("PriorityHigh", priorityHigh.ToString());
            writer.WriteElementString("IsZallaLioServer", isZallaLioServer.ToString());
            writer.WriteElementString("SmUrl", smUrl);
            writer.WriteElementString("SmUserName", smUserName);
            writer.WriteElementString("SmPassword", smPassword);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the Gateway start element through its end element. Values that
        /// do not parse leave the defaults.
        /// </summary>
        public static GatewayConfig LoadFromXml(XmlReader reader)
        {
            GatewayConfig gateway = new GatewayConfig();
            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "gateway")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    currentTag = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    string value = reader.Value;
                    int number;
                    switch (currentTag)
                    {
                        case "guid": gateway.guid = value; break;
                        case "description": gateway.description = value; break;
                        case "enabled": bool.TryParse(value, out gateway.enabled); break;
                        case "address": gateway.address = value; break;
                        case "port": if (int.TryParse(value, out number)) gateway.port = number; break;
                        case "encryptiontype":
                            SmtpConnectionEncryptionType encryption;
                            if (Enum.TryParse(value, true, out encryption))
                                gateway.encryptionType = encryption;
                            break;
                        case "shouldauthenticate": bool.TryParse(value, out gateway.shouldAuthenticate); break;
                        case "authusername": gateway.authUsername = value; break;
                        case "authpassword": gateway.authPassword = value; break;
                        case "prioritylow": if (int.TryParse(value, out number)) gateway.priorityLow = number; break;
                        case "priorityhigh": if (int.TryParse(value, out number)) gateway.priorityHigh = number; break;
                        case "iszallalioserver": bool.TryParse(value, out gateway.isZallaLioServer); break;
                        case "smurl": gateway.smUrl = value; break;
                        case "smusername": gateway.smUserName = value; break;
                        case "smpassword": gateway.smPassword = value; break;
                    }
                }
            }
            return gateway;
        }
    }
}
