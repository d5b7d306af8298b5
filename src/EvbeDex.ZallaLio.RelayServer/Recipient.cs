using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// A recipient of a spooled message. It is also the SMTP client's recipient, so a remote
    /// delivery session can hand it to the sender, which records the server's answer in result.
    /// </summary>
    public class Recipient : EvbeDex.ZallaLio.SmtpClient.Recipient
    {
        private string recipientAddress;
        private string rootRecipientAddress = "";
        public InheritedRecipientSettings irs = new InheritedRecipientSettings();
        public RFC2822Header customHeader = null;
        public string spamLevel = "none";
        public bool ranGlobalFilter = false;
        public bool ranDomainFilter = false;
        public string lastError = "";

        public string RecipientAddress
        {
            get { return recipientAddress; }
        }

        public string RootRecipientAddress
        {
            get { return rootRecipientAddress; }
        }

        public string DomainName
        {
            get
            {
                int i = recipientAddress.LastIndexOf('@');
                return i == -1 ? "" : recipientAddress.Substring(i + 1);
            }
        }

        public Recipient(string recipientAddress) : base(recipientAddress)
        {
            this.recipientAddress = recipientAddress.Trim();
        }

        public Recipient(string recipientAddress, string srsDomain, bool srs) : base(recipientAddress, srsDomain, srs)
        {
            this.recipientAddress = recipientAddress.Trim();
            irs.fwdDomain = srsDomain;
            irs.isForward = srs;
        }

        public Recipient(string recipientAddress, string rootRecipientAddress, InheritedRecipientSettings irs) : base(recipientAddress, irs.fwdDomain, irs.isForward)
        {
            this.recipientAddress = recipientAddress.Trim();
            this.rootRecipientAddress = rootRecipientAddress;
            this.irs = irs;
        }
    }
}
