using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The DKIM record of a domain
    /// </summary>
    [Serializable]
    public class DK_DomainInfo
    {
        /// <summary>
        /// The private key
        /// </summary>
        public string privateKey = "";

        /// <summary>
        /// The public key
        /// </summary>
        public string publicKey = "";

        /// <summary>
        /// The selector
        /// </summary>
        public string selector = "";

        /// <summary>
        /// The canonicalization
        /// </summary>
        public string canonicalizationAlgorithm = "nofws";

        /// <summary>
        /// The dkim canonicalization for the body.
        /// </summary>
        public string dkimCanonicalizationAlgorithm_Body = "relaxed";

        /// <summary>
        /// The dkim canonicalization for the header.
        /// </summary>
        public string dkimCanonicalizationAlgorithm_Header = "relaxed";

        /// <summary>
        /// The DKIM hash algorithm.
        /// </summary>
        public string dkimHashAlgorithm = "sha256";

        /// <summary>
        /// The DKIM Header Field option
        /// </summary>
        public string dkimHeaderFieldOption = "allnonrepeatable";

        /// <summary>
        /// The DKIM Header fields
        /// </summary>
        public string[] dkimHeaderFields = new string[0];

        public string PrivateKey { get { return privateKey; } set { privateKey = value; } }
        public string PublicKey { get { return publicKey; } set { publicKey = value; } }
        public string Selector { get { return selector; } set { selector = value; } }
        public string DkimCanonicalizationAlgorithmBody { get { return dkimCanonicalizationAlgorithm_Body; } set { dkimCanonicalizationAlgorithm_Body = value; } }
        public string DkimCanonicalizationAlgorithmHeader { get { return dkimCanonicalizationAlgorithm_Header; } set { dkimCanonicalizationAlgorithm_Header = value; } }
        public string DkimHashAlgorithm { get { return dkimHashAlgorithm; } set { dkimHashAlgorithm = value; } }
        public string DkimHeaderFieldOption { get { return dkimHeaderFieldOption; } set { dkimHeaderFieldOption = value; } }
        public string[] DkimHeaderFields { get { return dkimHeaderFields; } set { dkimHeaderFields = value; } }
    }
}
