using System;
using System.Linq;
using ZallaLio.Config.Spam;
using EvbeDex.DNS;
using EvbeDex.Spam.SpamAssassin;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Checks the IP from a URI to a rbl list
    /// </summary>
    public class URIBLChecker
    {
        private readonly EvbeDex.Spam.SpamAssassin.MessageContext messageContext;
        public URIBLChecker(MessageContext messageContext)
        {
            this.messageContext = messageContext;
        }

        /// <summary>
        /// Looks up domain
        /// </summary>
        public int Process(Ip4rLookup lookup)
        {
            var rblMatches = 0;

            // Only entries not starting with "http" are queried, because a scheme prefix can't
            // form part of a DNS name.
            var uris = messageContext.MessageUris.Where(uri => uri.StartsWithInvariant("http")==false).ToList();
            foreach (var uri in uris)
            {
                // The entry is prepended to the list's zone, for example "host.tld.zone", and an A
                // record result means it is listed.
                var uriRbl = string.Format("{0}.{1}", uri, lookup.lookupDomain);
                var ip = ALookup.LookupSingle(uriRbl);

                if (lookup.requireLookupMatch)
                {
                    if (lookup.useBitmap)
                    {
                        if (lookup.CheckBitMapValue(ip))
                            rblMatches++;
                    }
                    else if (ip == lookup.requiredIP)
                        rblMatches++;
                }
                else if (ip.StartsWith("127"))//If no match is blank, then use the general 127.0.0.* check literally
                    rblMatches++;
            }

            return rblMatches;
        }
    }
}
