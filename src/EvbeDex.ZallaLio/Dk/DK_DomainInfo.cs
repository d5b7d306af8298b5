/*
 * Holds the per-domain key and signing settings for DomainKeys and DKIM. The signed header names
 * are stored as one colon-joined string and read back from it. For example, the array
 * {"from","to"} saves as "from:to".
 */
namespace EvbeDex.ZallaLio.Dk
{
    using System.Text;

    public class DK_DomainInfo
    {
        /// <summary>
        /// Both keys start empty; nothing in this class checks that they have been set before use.
        /// </summary>
        public string privateKey = "";
        public string publicKey = "";
        public string selector = "";
        public string canonicalizationAlgorithm = "nofws";

        /// <summary>
        /// Both canonicalization settings start as "relaxed", and the hash algorithm starts as
        /// "sha256".
        /// </summary>
        public string dkimCanonicalizationAlgorithm_Body = "relaxed";
        public string dkimCanonicalizationAlgorithm_Header = "relaxed";
        public string dkimHashAlgorithm = "sha256";
        public string dkimHeaderFieldOption = "allnonrepeatable";
        public string[] dkimHeaderFields = { "from", "to", "subject", "date", "message-id", "mime-version", "content-type" };

        /// <summary>
        /// Gets a properly formated header save string
        /// </summary>
        /// <returns>header save string</returns>
        public string GetHeaderFieldsSaveStr()
        {
            StringBuilder sb = new StringBuilder();
            // A colon goes before every name except the first, so an empty array gives "".
            for (int i = 0; i < dkimHeaderFields.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(":");
                }
                sb.Append(dkimHeaderFields[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads the header fields from the save string
        /// </summary>
        /// <param name="saveStr">header save string</param>
        public void LoadHeaderFields(string saveStr)
        {
            // String.Split gives a one-element array holding "" when the input is empty. So an
            // empty save string loads as one blank header name, not an empty list.
            dkimHeaderFields = saveStr.Split(':'); 
        }
    }
}
