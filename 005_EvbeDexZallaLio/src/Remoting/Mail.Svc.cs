using System;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Bindings;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members the SOAP services call: the ports the service listens on.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The ports MailServer.LoadEndPoints binds: each domain's SMTP (and enabled alternate
        /// SMTP), POP, IMAP and LDAP port, the submission port when it is on, and the ports of the
        /// SSL settings (SSL, with their certificate). A protocol and port appear once.
        /// </summary>
        public IPBindingManager GetBindingInfo(string sessionStr)
        {
            CheckSession(sessionStr);
            IPBindingManager bindings = new IPBindingManager();
            foreach (Domain domain in mailman.DomainsArr)
            {
                DomainSettings settings = domain.settings;
                BindingsAdd(bindings, IPBindingType.SMTP, settings.smtpPort, false, "");
                if (settings.altSmtpPortEnabled && settings.altSmtpPort > 0)
                    BindingsAdd(bindings, IPBindingType.SMTP, settings.altSmtpPort, false, "");
                BindingsAdd(bindings, IPBindingType.POP, settings.popPort, false, "");
                BindingsAdd(bindings, IPBindingType.IMAP, settings.imapPort, false, "");
                BindingsAdd(bindings, IPBindingType.LDAP, settings.ldapPort, false, "");
            }

            if (mailman.settings.SMTPSettings.SubEnabled)
                BindingsAdd(bindings, IPBindingType.SubmissionPort, mailman.settings.SMTPSettings.SubPort, false, "");

            foreach (global::ZallaLio.Config.SSLSetting ssl in mailman.settings.ServerSettings.sslSettings.settings)
            {
                BindingsAdd(bindings, IPBindingType.SMTP, ssl.SMTP, true, ssl.Certificate);
                BindingsAdd(bindings, IPBindingType.POP, ssl.POP, true, ssl.Certificate);
                BindingsAdd(bindings, IPBindingType.IMAP, ssl.IMAP, true, ssl.Certificate);
            }
            return bindings;
        }

        /// <summary>
        /// This service binds the ports of the domains' settings and the SSL settings; a port list
        /// of its own is not kept, so it can't be replaced here.
        /// </summary>
        public void SetBindingInfo(string sessionStr, IPBindingManager bindings)
        {
            CheckSession(sessionStr);
            throw new InvalidOperationException("The ports of this mail service are set in the domains' settings and the SSL settings.");
        }

        private static void BindingsAdd(IPBindingManager bindings, IPBindingType type, int port, bool ssl, string certificate)
        {
            if (port <= 0)
                return;
            string uid = (type + "-" + port).ToLowerInvariant();
            if (bindings.GetPort(uid) != null)
                return;
            bindings.BindingPorts.Add(new IPBindingPort { UID = uid, Name = type + " " + port, Port = port, Type = type, IsSSL = ssl, CertificatePath = certificate ?? "" });
        }
    }
}
