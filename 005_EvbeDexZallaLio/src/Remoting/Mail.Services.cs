using System;
using System.Collections.Generic;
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
        /// and per SSL setting: the submission port is on when the set lists one (and takes its
        /// number); a domain's port the set no longer lists for its protocol moves to the set's first
        /// port of that protocol (the alternate SMTP port goes off); an SSL setting's port the set no
        /// longer lists goes off. A port the set adds that no domain or SSL setting uses stays unbound.
        /// </summary>
        public void SetBindingInfo(string sessionStr, IPBindingManager bindings)
        {
            CheckSession(sessionStr);
            global::ZallaLio.Config.GlobalSettings.SMTPSettings smtp = mailman.settings.SMTPSettings;
            IPBindingPort submission = bindings.BindingPorts.Find(p => p.Type == IPBindingType.SubmissionPort && !p.IsSSL);
            smtp.SubEnabled = submission != null;
            if (submission != null)
                smtp.SubPort = submission.Port;

            foreach (Domain domain in mailman.DomainsArr)
            {
                DomainSettings settings = domain.settings;
                settings.smtpPort = ServicesBoundPort(bindings, IPBindingType.SMTP, false, settings.smtpPort);
                settings.popPort = ServicesBoundPort(bindings, IPBindingType.POP, false, settings.popPort);
                settings.imapPort = ServicesBoundPort(bindings, IPBindingType.IMAP, false, settings.imapPort);
                settings.ldapPort = ServicesBoundPort(bindings, IPBindingType.LDAP, false, settings.ldapPort);
                if (settings.altSmtpPortEnabled && !ServicesIsBound(bindings, IPBindingType.SMTP, false, settings.altSmtpPort))
                    settings.altSmtpPortEnabled = false;
                domain.SaveSettings();
            }

            foreach (global::ZallaLio.Config.SSLSetting ssl in mailman.settings.ServerSettings.sslSettings.settings)
            {
                if (!ServicesIsBound(bindings, IPBindingType.SMTP, true, ssl.SMTP)) ssl.SMTP = 0;
                if (!ServicesIsBound(bindings, IPBindingType.POP, true, ssl.POP)) ssl.POP = 0;
                if (!ServicesIsBound(bindings, IPBindingType.IMAP, true, ssl.IMAP)) ssl.IMAP = 0;
            }
            mailman.settings.Save();
        }

        /// <summary>
        /// The store's aliases have no expiry, so it keeps no disposable alias: null, which the
        /// caller takes as none.
        /// </summary>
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

        private static int ServicesBoundPort(IPBindingManager bindings, IPBindingType type, bool ssl, int port)
        {
            if (ServicesIsBound(bindings, type, ssl, port))
                return port;
            IPBindingPort first = bindings.BindingPorts.Find(p => p.Type == type && p.IsSSL == ssl);
            return first != null ? first.Port : port;
        }
    }
}
