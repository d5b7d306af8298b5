using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;

namespace ZallaLio.Config.Smarthost
{
    /// <summary>
    /// A server this one accepts and forwards mail for: as backup MX (BackupMX, matched on the
    /// domain's MX addresses) or for listed domains (DomainForward). Users and domains can be
    /// checked by SMTP or by the other server's web service; the web service answers are cached.
    /// </summary>
    [Serializable]
    public class SmartHost
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString("n");
        public SmartHostType Type = SmartHostType.BackupMX;
        /// <summary>
        /// An IP address, or a range written "low-high".
        /// </summary>
        public string Address { get; set; } = "";
        public string[] DomainsToForward = new string[0];
        public DomainVerficationType DomainVerifyType = DomainVerficationType.SpecifiedDomains;
        public SmartHostUserVerficiationType VerifyType = SmartHostUserVerficiationType.None;
        public bool BypassGreylist = false;
        public bool ZallaLioMode = false;
        public string WebServiceUrl = "";
        public string ZallaLioUsername = "";
        public string ZallaLioPassword = "";
        public SmartHostSpamAction NoAction = new SmartHostSpamAction();
        public SmartHostSpamAction LowAction = new SmartHostSpamAction();
        public SmartHostSpamAction MedAction = new SmartHostSpamAction();
        public SmartHostSpamAction HighAction = new SmartHostSpamAction();

        // Web service caches: domain and user names are kept as hashes.
        [NonSerialized] public object CacheObj = new object();
        public List<int> DomainCache = new List<int>();
        public Dictionary<string, string> DomainAliasCache = new Dictionary<string, string>();
        public Dictionary<int, bool> CatchAllCache = new Dictionary<int, bool>();
        public Dictionary<int, List<int>> UserCache = new Dictionary<int, List<int>>();
        public Dictionary<int, DateTime> NextUpdateCache = new Dictionary<int, DateTime>();
        public DateTime NextUpdateDomainCache = DateTime.MinValue;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            CacheObj = new object();
        }

        // The gateway list's columns.
        public string TypeFriendly { get { return ResourceManager.GetGlobalResourceString("@" + Type); } }
        public string DomainsFriendly { get { return string.Join(", ", DomainsToForward); } }
        public string ZallaLioModeFriendly { get { return ResourceManager.GetGlobalResourceString(ZallaLioMode ? "@Yes" : "@No"); } }

        public bool IsRange
        {
            get { return Address.Contains("-"); }
        }

        /// <summary>
        /// The range of a "low-high" Address.
        /// </summary>
        public IPRange IPRange
        {
            get
            {
                string[] parts = Address.Split('-');
                return new IPRange(parts[0].Trim(), parts[parts.Length - 1].Trim());
            }
        }

        /// <summary>
        /// True when any spam level has an action.
        /// </summary>
        public bool SpamChecksEnabled
        {
            get
            {
                return NoAction.Type != SmartHostSpamActionType.None || LowAction.Type != SmartHostSpamActionType.None
                    || MedAction.Type != SmartHostSpamActionType.None || HighAction.Type != SmartHostSpamActionType.None;
            }
        }

        /// <summary>
        /// When the users of a domain (by its hash) may next be fetched from the web service.
        /// </summary>
        public DateTime NextUpdateUserCache(string domainName)
        {
            DateTime next;
            if (NextUpdateCache.TryGetValue(domainName.ToLowerInvariant().HashString(), out next))
                return next;
            return DateTime.MinValue;
        }

        /// <summary>
        /// The action for a spam level ("none", "low", "medium", "high"); its argument is
        /// returned in customSpamHeader.
        /// </summary>
        public SmartHostSpamActionType GetSpamAction(string spamLevel, ref string customSpamHeader)
        {
            SmartHostSpamAction action;
            switch ((spamLevel ?? "").ToLowerInvariant())
            {
                case "high": action = HighAction; break;
                case "medium": action = MedAction; break;
                case "low": action = LowAction; break;
                default: action = NoAction; break;
            }
            customSpamHeader = action.Value;
            return action.Type;
        }

        /// <summary>
        /// Asks the smart host on port 25 whether it accepts mail for the address: true when it
        /// answers 250 or 251 to RCPT TO. Any failure gives false.
        /// </summary>
        public bool CheckSMTPUser(string emailAddress)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.SendTimeout = 30000;
                    client.ReceiveTimeout = 30000;
                    client.Connect(IsRange ? Address.Split('-')[0].Trim() : Address, 25);
                    using (NetworkStream stream = client.GetStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
                    {
                        writer.NewLine = "\r\n";
                        writer.AutoFlush = true;
                        if (!ReadReply(reader).StartsWith("220"))
                            return false;
                        writer.WriteLine("HELO " + System.Net.Dns.GetHostName());
                        if (!ReadReply(reader).StartsWith("250"))
                            return false;
                        writer.WriteLine("MAIL FROM:<>");
                        if (!ReadReply(reader).StartsWith("250"))
                            return false;
                        writer.WriteLine("RCPT TO:<" + emailAddress + ">");
                        string reply = ReadReply(reader);
                        writer.WriteLine("QUIT");
                        return reply.StartsWith("250") || reply.StartsWith("251");
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one SMTP reply, skipping the continuation lines of a multi-line one.
        /// </summary>
        private static string ReadReply(StreamReader reader)
        {
            string line = reader.ReadLine() ?? "";
            while (line.Length > 3 && line[3] == '-')
                line = reader.ReadLine() ?? "";
            return line;
        }

        public void ToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("SmartHostServer");
            writer.WriteElementString("Guid", Guid);
            writer.WriteElementString("Type", Type.ToString());
            writer.WriteElementString("Address", Address);
            foreach (string domain in DomainsToForward)
                writer.WriteElementString("Domain", domain);
            writer.WriteElementString("DomainVerifyType", DomainVerifyType.ToString());
            writer.WriteElementString("VerifyType", VerifyType.ToString());
            writer.WriteElementString("BypassGreylist", BypassGreylist.ToString());
            writer.WriteElementString("ZallaLioMode", ZallaLioMode.ToString());
            writer.WriteElementString("WebServiceUrl", WebServiceUrl);
            writer.WriteElementString("ZallaLioUsername", ZallaLioUsername);
            writer.WriteElementString("ZallaLioPassword", ZallaLioPassword);
            WriteAction(writer, "NoAction", NoAction);
            WriteAction(writer, "LowAction", LowAction);
            WriteAction(writer, "MedAction", MedAction);
            WriteAction(writer, "HighAction", HighAction);
            writer.WriteEndElement();
        }

        private static void WriteAction(XmlTextWriter writer, string name, SmartHostSpamAction action)
        {
            writer.WriteElementString(name + "Type", action.Type.ToString());
            writer.WriteElementString(name + "Value", action.Value);
        }

        /// <summary>
        /// Reads from just after a SmartHostServer start element through its end element. Enum
        /// values are read by name; an unknown name leaves the default.
        /// </summary>
        public static SmartHost FromXml(XmlTextReader reader)
        {
            SmartHost sh = new SmartHost();
            List<string> domains = new List<string>();
            string current = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "smarthostserver")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    current = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    string value = reader.Value;
                    switch (current)
                    {
                        case "guid": sh.Guid = value; break;
                        case "type": TryParseEnum(value, ref sh.Type); break;
                        case "address": sh.Address = value; break;
                        case "domain": domains.Add(value); break;
                        case "domainverifytype": TryParseEnum(value, ref sh.DomainVerifyType); break;
                        case "verifytype": TryParseEnum(value, ref sh.VerifyType); break;
                        case "bypassgreylist": bool.TryParse(value, out sh.BypassGreylist); break;
                        case "zallaliomode": bool.TryParse(value, out sh.ZallaLioMode); break;
                        case "webserviceurl": sh.WebServiceUrl = value; break;
                        case "zallaliousername": sh.ZallaLioUsername = value; break;
                        case "zallaliopassword": sh.ZallaLioPassword = value; break;
                        case "noactiontype": TryParseEnum(value, ref sh.NoAction.Type); break;
                        case "noactionvalue": sh.NoAction.Value = value; break;
                        case "lowactiontype": TryParseEnum(value, ref sh.LowAction.Type); break;
                        case "lowactionvalue": sh.LowAction.Value = value; break;
                        case "medactiontype": TryParseEnum(value, ref sh.MedAction.Type); break;
                        case "medactionvalue": sh.MedAction.Value = value; break;
                        case "highactiontype": TryParseEnum(value, ref sh.HighAction.Type); break;
                        case "highactionvalue": sh.HighAction.Value = value; break;
                    }
                }
            }
            sh.DomainsToForward = domains.ToArray();
            return sh;
        }

        private static void TryParseEnum<T>(string value, ref T target) where T : struct
        {
            T parsed;
            if (Enum.TryParse(value, true, out parsed))
                target = parsed;
        }
    }
}
