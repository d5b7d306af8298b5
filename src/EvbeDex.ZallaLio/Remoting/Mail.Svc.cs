using System;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Bindings;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members the SOAP services call: the ports the service listens on, and when a
    /// folder last changed.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The ports MailServer.LoadEndPoints binds: each domain's SMTP (and enabled alternate
        /// SMTP), POP, IMAP and LDAP port, the submission port when it is on, and the ports of the
        /// SSL settings (SSL, or TLS by their Type, with their certificate). A protocol and port
        /// appear once. Per IP address, the ports bound on it: each domain's on its server IP, the
        /// submission port on its IP, each SSL setting's on its IP (see BindingsAddAddresses for
        /// the machine's addresses).
        /// </summary>
        public IPBindingManager GetBindingInfo(string sessionStr)
        {
            CheckSession(sessionStr);
            IPBindingManager bindings = new IPBindingManager();
            foreach (Domain domain in mailman.DomainsArr)
            {
                DomainSettings settings = domain.settings;
                BindingsAdd(bindings, IPBindingType.SMTP, settings.smtpPort, false, "", settings.serverIP);
                if (settings.altSmtpPortEnabled && settings.altSmtpPort > 0)
                    BindingsAdd(bindings, IPBindingType.SMTP, settings.altSmtpPort, false, "", settings.serverIP);
                BindingsAdd(bindings, IPBindingType.POP, settings.popPort, false, "", settings.serverIP);
                BindingsAdd(bindings, IPBindingType.IMAP, settings.imapPort, false, "", settings.serverIP);
                BindingsAdd(bindings, IPBindingType.LDAP, settings.ldapPort, false, "", settings.serverIP);
            }

            if (mailman.settings.SMTPSettings.SubEnabled)
                BindingsAdd(bindings, IPBindingType.SubmissionPort, mailman.settings.SMTPSettings.SubPort, false, "", mailman.settings.SMTPSettings.SubPortIP);

            foreach (global::ZallaLio.Config.SSLSetting ssl in mailman.settings.ServerSettings.sslSettings.settings)
            {
                // A setting that holds one port is that port, named by the setting's guid.
                string uid = string.IsNullOrEmpty(ssl.guid) || (ssl.SMTP > 0 ? 1 : 0) + (ssl.POP > 0 ? 1 : 0) + (ssl.IMAP > 0 ? 1 : 0) != 1 ? null : ssl.guid;
                BindingsAddSecure(bindings, IPBindingType.SMTP, ssl.SMTP, ssl, uid);
                BindingsAddSecure(bindings, IPBindingType.POP, ssl.POP, ssl, uid);
                BindingsAddSecure(bindings, IPBindingType.IMAP, ssl.IMAP, ssl, uid);
            }
            BindingsAddAddresses(bindings);
            return bindings;
        }

        /// <summary>
        /// When a message last arrived in or was expunged from the folder: its Mailbox.lastChanged
        /// (UTC ticks). The web's real-time updates compare it with the value they saw before.
        /// </summary>
        public long GetLastFolderChangeDateUtc(string sessionStr, string domainName, string userName, string folder)
        {
            CheckSession(sessionStr);
            return FoldersGetMailbox(userName + "@" + domainName, folder).lastChanged;
        }

        /// <summary>
        /// Adds the port (once per UID, by default its protocol and port) and lists it on the IP
        /// address (none for one that does not parse); gives the listed port, or null for none.
        /// </summary>
        private static IPBindingPort BindingsAdd(IPBindingManager bindings, IPBindingType type, int port, bool ssl, string certificate, string ip, string uid = null)
        {
            if (port <= 0)
                return null;
            uid = uid ?? (type + "-" + port).ToLowerInvariant();
            IPBindingPort listed = bindings.GetPort(uid);
            if (listed == null)
                bindings.BindingPorts.Add(listed = new IPBindingPort { UID = uid, Name = type + " " + port, Port = port, Type = type, IsSSL = ssl, CertificatePath = certificate ?? "" });
            BindingsAddOnIP(bindings, ip, uid);
            return listed;
        }

        /// <summary>
        /// Adds an SSL setting's port as BindingsAdd does: SSL, or TLS when the setting's Type is
        /// TLS. A TLS setting on a plain port already listed (for SMTP, also the submission port)
        /// makes that port TLS.
        /// </summary>
        private static void BindingsAddSecure(IPBindingManager bindings, IPBindingType type, int port, global::ZallaLio.Config.SSLSetting ssl, string uid)
        {
            if (port <= 0)
                return;
            bool tls = ssl.Type == "TLS";
            IPBindingPort plain = tls ? bindings.BindingPorts.Find(p => p.Port == port && !p.IsSSL && (p.Type == type || type == IPBindingType.SMTP && p.Type == IPBindingType.SubmissionPort)) : null;
            IPBindingPort added = BindingsAdd(bindings, type, port, !tls, ssl.Certificate, ssl.IP, plain != null ? plain.UID : uid);
            added.IsSSL = !tls;
            added.IsTls = tls;
            added.CertificatePath = ssl.Certificate ?? "";
        }
    }
}
