using System;
using System.Text;

namespace EvbeDex.MailSigning.DKIM
{
    /// <summary>
    /// The settings of a DKIM signature and, once signed, its values (RFC 6376).
    /// </summary>
    public class DkimSignatureField
    {
        public string domain = "";
        public string selector = "";
        public KeyType keyType = KeyType.TypeRsa;
        public CanonicalizationAlgorithm canonicalizationAlgorithm_Header = CanonicalizationAlgorithm.RelaxedPolicies;
        public CanonicalizationAlgorithm canonicalizationAlgorithm_Body = CanonicalizationAlgorithm.RelaxedPolicies;
        public HashAlgorithm hashAlgorithm = HashAlgorithm.Sha256;
        public PublicKeyQueryMethod queryMethod = PublicKeyQueryMethod.Dns;

        public string[] signedHeaders = new string[0];
        public string bodyHash = "";
        public long timestamp;
        public string signature = "";

        /// <summary>
        /// The header field up to and including "b=", as it is signed.
        /// </summary>
        internal string GetUnsignedHeaderString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DKIM-Signature: v=1; a=rsa-").Append(hashAlgorithm == HashAlgorithm.Sha1 ? "sha1" : "sha256");
            sb.Append("; c=").Append(Name(canonicalizationAlgorithm_Header)).Append('/').Append(Name(canonicalizationAlgorithm_Body));
            sb.Append(";\r\n\td=").Append(domain).Append("; s=").Append(selector).Append("; q=dns/txt; t=").Append(timestamp).Append(';');
            sb.Append("\r\n\th=").Append(string.Join(":", signedHeaders)).Append(';');
            sb.Append("\r\n\tbh=").Append(bodyHash).Append(';');
            sb.Append("\r\n\tb=");
            return sb.ToString();
        }

        /// <summary>
        /// The whole DKIM-Signature header field, folded, without a final line end.
        /// </summary>
        public string GetHeaderString()
        {
            StringBuilder sb = new StringBuilder(GetUnsignedHeaderString());
            for (int i = 0; i < signature.Length; i += 72)
            {
                if (i > 0)
                    sb.Append("\r\n\t ");
                sb.Append(signature.Substring(i, Math.Min(72, signature.Length - i)));
            }
            return sb.ToString();
        }

        internal static string Name(CanonicalizationAlgorithm algorithm)
        {
            return algorithm == CanonicalizationAlgorithm.SimplePolicies ? "simple" : "relaxed";
        }
    }
}
