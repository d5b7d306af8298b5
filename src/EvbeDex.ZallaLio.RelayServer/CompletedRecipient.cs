namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// A recipient the spooled message has finished with.
    /// </summary>
    public class CompletedRecipient : Recipient
    {
        public CompletedRecipient(string recipientAddress) : base(recipientAddress)
        {
        }
    }
}
