using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using global::ZallaLio.Config.Bindings;
using AssociatedItemSearchResults = global::ZallaLio.Common.RemoteInterface.DataClasses.AssociatedItemSearchResults;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members of the SOAP services and the newer RemoteWrapper: saving the server's
    /// bindings, disposable aliases and a contact's associated items.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// Saves a binding set as GetBindingInfo reads it from the store, which binds per domain
        /// and per SSL setting. Plain ports go to the domains: a domain's port the set no longer
        /// lists for its protocol moves to the set's first port of that protocol, and a second
        /// plain SMTP port is the alternate SMTP port. The submission port listens on the first
        /// address it is ticked on. Each SSL or TLS port of SMTP, POP or IMAP gets an SSL setting
        /// (Type SSL or TLS) on each address it is ticked on, named by the port's ID when that is
        /// a GUID. Where a port listens: ServicesAddresses.
        /// </summary>
        public void SetBindingInfo(string sessionStr, IPBindingManager bindings)
        {
            CheckSession(sessionStr);
            IPBindingManager stored = GetBindingInfo(sessionStr);
            global::ZallaLio.Config.GlobalSettings.SMTPSettings smtp = mailman.settings.SMTPSettings;
            IPBindingPort submission = bindings.BindingPorts.Find(p => p.Type == IPBindingType.SubmissionPort && !p.IsSSL);
            List<string> submissionAddresses = submission == null ? new List<string>() : ServicesAddresses(bindings, stored, submission);
            smtp.SubEnabled = submissionAddresses.Count > 0;
            if (smtp.SubEnabled)
            {
                smtp.SubPort = submission.Port;
                smtp.SubPortIP = submissionAddresses[0];
            }

            foreach (Domain domain in mailman.DomainsArr)
            {
                DomainSettings settings = domain.settings;
                settings.smtpPort = ServicesBoundPort(bindings, IPBindingType.SMTP, false, settings.smtpPort);
                settings.popPort = ServicesBoundPort(bindings, IPBindingType.POP, false, settings.popPort);
                settings.imapPort = ServicesBoundPort(bindings, IPBindingType.IMAP, false, settings.imapPort);
                settings.ldapPort = ServicesBoundPort(bindings, IPBindingType.LDAP, false, settings.ldapPort);
                List<IPBindingPort> others = bindings.BindingPorts.FindAll(p => p.Type == IPBindingType.SMTP && !p.IsSSL && !p.IsTls && p.Port != settings.smtpPort);
                IPBindingPort alternate = others.Find(p => p.Port == settings.altSmtpPort) ?? others.FirstOrDefault();
                settings.altSmtpPortEnabled = alternate != null;
                if (alternate != null)
                    settings.altSmtpPort = alternate.Port;
                domain.SaveSettings();
            }

            global::ZallaLio.Config.SSLSettings sslSettings = mailman.settings.ServerSettings.sslSettings;
            sslSettings.Clear();
            foreach (IPBindingPort port in bindings.BindingPorts)
            {
                if (!(port.IsSSL || port.IsTls) || port.Type == IPBindingType.LDAP || port.Type == IPBindingType.XMPP)
                    continue;
                Guid id;
                string guid = Guid.TryParse(port.UID, out id) ? port.UID : Guid.NewGuid().ToString("n");
                bool pop = port.Type == IPBindingType.POP, imap = port.Type == IPBindingType.IMAP;
                foreach (string ip in ServicesAddresses(bindings, stored, port))
                    sslSettings.Add(new global::ZallaLio.Config.SSLSetting(guid, ip, pop || imap ? 0 : port.Port, pop ? port.Port : 0, imap ? port.Port : 0,
                        port.IsSSL ? "SSL" : "TLS", port.CertificatePath));
            }
            mailman.settings.Save();
        }

        /// <summary>
        /// The user's disposable address in the domain that has not expired, or null.
        /// </summary>
        public AliasData GetDisposableAlias(UserData usr, string sessionStr, string domain)
        {
            CheckSession(sessionStr);
            foreach (Alias alias in GetDomain(domain).ListAlias(""))
            {
                Alias found;
                if (GetDomain(domain).GetAlias(alias.Name, out found) && found.IsDisposable
                    && Array.Exists(found.AliasTargetList, t => string.Equals(t, usr.EmailAddress, StringComparison.OrdinalIgnoreCase)))
                    return new AliasData(found.Name, found.AliasTargetList, found.BypassGreylist, found.EnableForXmpp, found.HideFromGAL, found.InternalOnly, found.IncludeAllDomainUsers, true, found.DisposeExpireTime, found.DisposeFolder);
            }
            return null;
        }

        /// <summary>
        /// The messages of each of the owner's folders sent from or to the contact's address, also
        /// matching the text query when one is given.
        /// </summary>
        public AssociatedItemSearchResults SearchContactAssociatedItems(string sessionStr, string ownerEmail, string contactEmail, string optionalTextQuery)
        {
            CheckSession(sessionStr);
            MailboxManager mm;
            if (!mailman.GetMailboxManager(ownerEmail, out mm))
                throw new ArgumentException("User not found: " + ownerEmail);
            AssociatedItemSearchResults results = new AssociatedItemSearchResults();
            foreach (MailboxInfo info in mm.MailboxNames)
            {
                Mailbox mailbox = mm.GetMailbox(info.name);
                if (mailbox == null)
                    continue;
                Dictionary<uint, MessageInfo> found = new Dictionary<uint, MessageInfo>();
                foreach (string field in new[] { "FROM", "TO" })
                {
                    List<string> arguments = new List<string> { field, contactEmail };
                    if (!string.IsNullOrEmpty(optionalTextQuery))
                        arguments.AddRange(new[] { "TEXT", optionalTextQuery });
                    int total = 0;
                    foreach (MessageInfo message in RetrievalSearch(mailbox, arguments.ToArray(), -1, -1, ref total))
                        found[message.Uid] = message;
                }
                if (found.Count > 0)
                    results.Messages[info.name] = new List<MessageInfo>(found.Values).ToArray();
            }
            return results;
        }

        private static bool ServicesIsBound(IPBindingManager bindings, IPBindingType type, bool ssl, int port)
        {
            return bindings.BindingPorts.Exists(p => p.Type == type && p.IsSSL == ssl && p.Port == port);
        }

        /// <summary>
        /// The addresses that parse on which the set ticks the port. A port that the store lists
        /// on no address (a new one) and that the set ticks nowhere listens where the domains do
        /// (their server IP).
        /// </summary>
        private List<string> ServicesAddresses(IPBindingManager bindings, IPBindingManager stored, IPBindingPort port)
        {
            IPAddress parsed;
            List<string> addresses = bindings.BindingInfo.Where(i => i.Items.Contains(port.UID) && IPAddress.TryParse(i.IPAddress, out parsed)).Select(i => i.IPAddress).Distinct().ToList();
            if (addresses.Count == 0 && !stored.BindingInfo.Exists(i => i.Items.Contains(port.UID)))
                addresses = mailman.DomainsArr.Select(d => d.settings.serverIP).Where(ip => IPAddress.TryParse(ip, out parsed)).Distinct().ToList();
            return addresses;
        }

        private static int ServicesBoundPort(IPBindingManager bindings, IPBindingType type, bool ssl, int port)
        {
            if (ServicesIsBound(bindings, type, ssl, port))
                return port;
            IPBindingPort first = bindings.BindingPorts.Find(p => p.Type == type && p.IsSSL == ssl);
            return first != null ? first.Port : port;
        }
    }
}
