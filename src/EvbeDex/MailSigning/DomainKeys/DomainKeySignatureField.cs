using System;
using System.Text;

namespace EvbeDex.MailSigning.DomainKeys
{
    /// <summary>
    /// The settings of a DomainKeys signature and, once signed, its value (RFC 4870).
    /// </summary>
    public class DomainKeySignatureField
    {
        public string domain = "";
        public string selector = "";
        public KeyType keyType = KeyType.TypeRsa;
        public CanonicalizationAlgorithm canonicalizationAlgorithm = CanonicalizationAlgorithm.NoWhiteSpacePolicies;
        public HashAlgorithm hashAlgorithm = HashAlgorithm.Sha1;
        public PublicKeyQueryMethod queryMethod = PublicKeyQueryMethod.Dns;

        public string signature = "";

        /// <summary>
        /// The whole DomainKey-Signature header field, folded, without a final line end.
        /// </summary>
        public string GetHeaderString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DomainKey-Signature: a=rsa-sha1; q=dns; c=").Append(canonicalizationAlgorithm == CanonicalizationAlgorithm.SimplePolicies ? "simple" : "nofws").Append(';');
            sb.Append("\r\n\ts=").Append(selector).Append("; d=").Append(domain).Append(';');
            sb.Append("\r\n\tb=");
            for (int i = 0; i < signature.Length; i += 72)
            {
                if (i > 0)
                    sb.Append("\r\n\t ");
                sb.Append(signature.Substring(i, Math.Min(72, signature.Length - i)));
            }
            sb.Append(';');
            return sb.ToString();
        }
    }
}
