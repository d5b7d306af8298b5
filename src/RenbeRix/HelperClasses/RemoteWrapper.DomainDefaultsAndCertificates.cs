using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Hands the selected domain defaults to the service, which applies them to every hosted
        /// domain on its own thread.
        /// </summary>
        public static void UpdateAllDomainSettings(UserData usr, GlobalUpdate[] updateItems)
        {
            SessionCallWithConnection(usr, s => RemoteMail.mail.UpdateAllDomainSettings(s, updateItems));
        }

        /// <summary>
        /// The domains whose name contains searchString (any case). With includeAliases, also the
        /// domain of each domain alias whose name contains it, so a domain can come back more than
        /// once (callers reduce the list to distinct names).
        /// </summary>
        public static DomainData[] ListDomains(UserData usr, string searchString, bool includeAliases)
        {
            DomainData[] all = ListDomains(usr);
            List<DomainData> found = new List<DomainData>();
            foreach (DomainData domain in all)
            {
                if (domain.Name.ContainsInvariant(searchString))
                    found.Add(domain);
            }
            if (includeAliases)
            {
                foreach (DomainAliasData alias in GetDomainAliases(usr))
                {
                    if (!alias.Name.ContainsInvariant(searchString))
                        continue;
                    DomainData domain = Array.Find(all, d => d.Name.EqualsInvariant(alias.DomainName));
                    if (domain != null)
                        found.Add(domain);
                }
            }
            return found.ToArray();
        }

        public static void UpdateBayesianStatistics(UserData usr)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateBayesianStatistics(sessionStr));
        }

        public static void ForceGarbageCollection(UserData usr)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ForceGarbageCollection(sessionStr));
        }

        /// <summary>
        /// Checks, on the mail service's machine, that the certificate file exists and opens with
        /// the password.
        /// </summary>
        public static global::ZallaLio.Config.Bindings.CertificateTestResult VerifyCertificate(UserData usr, string certificatePath, string password)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.VerifyCertificate(sessionStr, certificatePath, password));
        }
    }
}
