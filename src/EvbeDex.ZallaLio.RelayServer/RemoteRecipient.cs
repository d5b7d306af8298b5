namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// A recipient outside this server's domains.
    /// </summary>
    public class RemoteRecipient : Recipient
    {
        /// <summary>
        /// Server a gateway routes this recipient to; empty for MX delivery.
        /// </summary>
        public string targetServer = "";

        public RemoteRecipient(string recipientAddress, string rootRecipientAddress, InheritedRecipientSettings irs)
            : base(recipientAddress, rootRecipientAddress, irs)
        {
        }
    }
}
