using System;
using System.Collections.Generic;
using System.Net;
using EvbeDex.DNS;

namespace EvbeDex.ZallaLio.SmtpClient
{
    /// <summary>
    /// Sends one message file to a list of recipients: through the gateway when one is set,
    /// otherwise to each recipient domain's mail exchangers (or its A records when it has no MX),
    /// trying each address until a server gives a definite answer. The outcome is left in each
    /// recipient's result; recipients without a finished result are to be retried later.
    /// </summary>
    public class MessageDelivery
    {
        /// <summary>
        /// Error code given to recipients whose domain has no MX and no A record.
        /// </summary>
        public const int DnsFailureCode = 600;

        private static readonly List<string> localIPs = new List<string>();

        public event LogDelegate logEvent;
        public event GatewayFailed gatewayFailure;
        public event SmtpClientStatReportDelegate statReportEvent;

        public SmtpClientSession clientSession = new SmtpClientSession();

        public bool UseSsl = false;
        public bool UseTlsIfAvailable = false;
        public bool ValidateAllCerts = false;
        public string DkSignature = "";
        public string DkimSignature = "";
        public string CustomHeaderText = "";

        private string localIPBinding = "";
        private string clientHostName = "";
        private bool fallbackToPrimary = true;

        private string gatewayAddress = "";
        private int gatewayPort = 25;
        private bool gatewayAuthenticate = false;
        private string gatewayUserName = "";
        private string gatewayPassword = "";

        public MessageDelivery()
        {
            clientSession.logEvent += Log;
            clientSession.bandwidthStat.statReportEvent += ReportStat;
            clientSession.newConnectionStat.statReportEvent += ReportStat;
            clientSession.failedConnectionStat.statReportEvent += ReportStat;
            clientSession.terminatedConnectionStat.statReportEvent += ReportStat;
        }

        /// <summary>
        /// Registers an address this server listens on; mail exchangers at such an address are
        /// skipped so mail never loops back to this server.
        /// </summary>
        public static void AddLocalIP(string ip)
        {
            lock (localIPs)
            {
                if (!localIPs.Contains(ip))
                    localIPs.Add(ip);
            }
        }

        public void SetLocalIpBinding(string localIP, string clientHostName, bool fallbackToPrimary)
        {
            localIPBinding = localIP ?? "";
            this.clientHostName = clientHostName ?? "";
            this.fallbackToPrimary = fallbackToPrimary;
        }

        /// <summary>
        /// Sends the next message through this server; the address may end in ":port".
        /// </summary>
        public void SetGatewayAddress(string address, bool shouldAuthenticate, string userName, string password)
        {
            int port = 25;
            int colon = address.LastIndexOf(':');
            if (colon > 0 && int.TryParse(address.Substring(colon + 1), out port))
                address = address.Substring(0, colon);
            else
                port = 25;
            SetGatewayAddress(address, port, shouldAuthenticate, userName, password);
        }

        /// <summary>
        /// Sends the next message through this server.
        /// </summary>
        public void SetGatewayAddress(string address, int port, bool shouldAuthenticate, string userName, string password)
        {
            gatewayAddress = address.Trim();
            gatewayPort = port;
            gatewayAuthenticate = shouldAuthenticate;
            gatewayUserName = userName;
            gatewayPassword = password;
        }

        public void SendFile(string from, IEnumerable<Recipient> recipients, string filePath, int fileSize)
        {
            try
            {
                if (gatewayAddress.Length > 0)
                {
                    List<Recipient> all = new List<Recipient>(recipients);
                    string[] ips = Resolve(gatewayAddress);
                    if (!SendToAny(from, all, ips, gatewayAddress, gatewayPort, false, filePath, fileSize) && gatewayFailure != null)
                        gatewayFailure(gatewayAddress);
                    return;
                }

                foreach (RecipientGroup group in GroupByDomain(recipients))
                {
                    MXRecord[] exchangers = group.MxRecords;
                    if (exchangers.Length == 0)
                        exchangers = group.ARecords;
                    if (exchangers.Length == 0)
                    {
                        Log(string.Format("No mail server found for {0}", group.domain));
                        foreach (Recipient r in group.recipientList)
                        {
                            r.result.errorCode = DnsFailureCode;
                            r.result.errorText = "DNS lookup failed for " + group.domain;
                        }
                        continue;
                    }

                    foreach (MXRecord exchanger in exchangers)
                    {
                        if (SendToAny(from, group.recipientList, exchanger.IPs, exchanger.exchange, 25, true, filePath, fileSize))
                            break;
                    }
                }
            }
            finally
            {
                gatewayAddress = "";
            }
        }

        /// <summary>
        /// Tries the addresses in turn; true once a server gave a definite answer.
        /// </summary>
        private bool SendToAny(string from, List<Recipient> recipients, string[] ips, string hostName, int port, bool skipLocal, string filePath, int fileSize)
        {
            foreach (string ip in ips)
            {
                if (skipLocal && IsLocalIP(ip))
                {
                    Log(string.Format("Skipping {0} ({1}): it is this server", hostName, ip));
                    continue;
                }

                List<Recipient> pending = recipients.FindAll(r => !r.result.finished);
                if (pending.Count == 0)
                    return true;

                clientSession.useSsl = UseSsl;
                clientSession.useTlsIfAvailable = UseTlsIfAvailable;
                clientSession.validateAllCerts = ValidateAllCerts;
                clientSession.dkSignature = DkSignature;
                clientSession.dkimSignature = DkimSignature;
                clientSession.customHeaderText = CustomHeaderText;
                clientSession.targetPort = port;
                clientSession.shouldAuthenticate = !skipLocal && gatewayAuthenticate;
                clientSession.authUserName = skipLocal ? "" : gatewayUserName;
                clientSession.authPassword = skipLocal ? "" : gatewayPassword;

                clientSession.SendFile(from, pending, ip, localIPBinding, fallbackToPrimary, clientHostName, hostName, filePath, fileSize);
                if (clientSession.smtpSessionSuccess)
                    return true;
            }
            return false;
        }

        private static List<RecipientGroup> GroupByDomain(IEnumerable<Recipient> recipients)
        {
            List<RecipientGroup> groups = new List<RecipientGroup>();
            foreach (Recipient r in recipients)
            {
                RecipientGroup group = groups.Find(g => g.domain == r.Domain.ToLowerInvariant());
                if (group == null)
                {
                    group = new RecipientGroup(r.Domain);
                    groups.Add(group);
                }
                group.recipientList.Add(r);
            }
            return groups;
        }

        private static string[] Resolve(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
                return new string[] { host };
            return ALookup.Lookup(host);
        }

        private static bool IsLocalIP(string ip)
        {
            lock (localIPs)
                return localIPs.Contains(ip);
        }

        private void ReportStat(SmtpClientStatType type, long total)
        {
            if (statReportEvent != null)
                statReportEvent(type, total);
        }

        private void Log(string logLine)
        {
            if (logEvent != null)
                logEvent(logLine);
        }
    }
}
