namespace EvbeDex.DNS
{
    /// <summary>
    /// Finds a domain's SPF record: its TXT record starting with "v=spf1".
    /// </summary>
    public static class SPFLookup
    {
        /// <summary>
        /// The SPF text, or "" when the domain publishes none.
        /// </summary>
        public static string Lookup(string domain)
        {
            foreach (string text in TXTLookup.Lookup(domain))
            {
                string trimmed = text.Trim();
                if (trimmed.Equals("v=spf1", System.StringComparison.OrdinalIgnoreCase) ||
                    trimmed.StartsWith("v=spf1 ", System.StringComparison.OrdinalIgnoreCase))
                    return trimmed;
            }
            return "";
        }
    }
}
