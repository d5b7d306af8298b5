using System.Collections.Generic;


namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    public class SpamCheckArgs
    {
        //these are values shared across 4 different methods in the check-rules method, so rather than make them globals in the spam.cs class, we are
        //putting them inside their own class.

        /// <summary>
        /// size of the file
        /// </summary>
        public long fileSize;

        /// <summary>
        /// The log file
        /// </summary>
        public Log logFile;

        /// <summary>
        /// IP Address of the sender
        /// </summary>
        public string sendersIp = "";

        /// <summary>
        /// Who the message is being sent by
        /// </summary>
        public string sender = "";

        /// <summary>
        /// Path of the message
        /// </summary>
        public string messagePath = "";

        /// <summary>
        /// List of local recipients
        /// </summary>
        public string[] localRecipients;

        /// <summary>
        /// List of remote recipients
        /// </summary>
        public string[] remoteRecipients;

        /// <summary>
        /// ID of the Message
        /// </summary>
        public string messageID = "";

        /// <summary>
        ///  Commtouch Results of the email
        /// </summary>
        public EvbeDex.Spam.Commtouch.CommtouchMessageResult commtouchResult;

        /// <summary>
        /// Gets the Sender's domain
        /// </summary>
        public string SendersDomain
        {
            get
            {
                // Derived from sender on first read and cached; an empty result is recomputed on
                // each read.
                if (sendersDomain.Length == 0)
                    sendersDomain = EvbeDex.Common.Parser.StripDomain(this.sender);
                return sendersDomain;
            }
        }

        /// <summary>
        /// Cache for SendersDomain; changing sender after the first non-empty read does not refresh
        /// it.
        /// </summary>
        private string sendersDomain = "";
    }
}
