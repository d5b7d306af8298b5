using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using EvbeDex.DNS;

namespace EvbeDex.MailSigning
{
    /// <summary>
    /// Reads a signer's public key from the TXT record at selector._domainkey.domain.
    /// </summary>
    internal static class PublicKeyLookup
    {
        /// <summary>
        /// The key, or null with the reason: TemporaryDnsIssues when no record was found,
        /// Fail when the key is revoked (empty p=), InvalidSignatureFormat when it cannot be read.
        /// </summary>
        public static RSACryptoServiceProvider Get(string selector, string domain, out VerificationResult failure)
        {
            failure = VerificationResult.UnknownResult;
            string[] records = TXTLookup.Lookup(selector + "._domainkey." + domain);
            foreach (string record in records)
            {
                Dictionary<string, string> tags = TagList.Parse(record);
                string key;
                if (!tags.TryGetValue("p", out key))
                    continue;
                key = TagList.RemoveWhiteSpace(key);
                if (key.Length == 0)
                {
                    failure = VerificationResult.Fail;
                    return null;
                }
                try
                {
                    return PemHelper.GetPublicRsaKeyFromDer(Convert.FromBase64String(key));
                }
                catch (Exception)
                {
                    failure = VerificationResult.InvalidSignatureFormat;
                    return null;
                }
            }
            failure = VerificationResult.TemporaryDnsIssues;
            return null;
        }
    }
}
