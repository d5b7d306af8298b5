using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Settings for digests for ZallaLio mail lists
    /// </summary>
    [Serializable]
    public class MailListDigestSettings
    {
        /// <summary> Flag to use a header in the digest </summary>
        public bool useHeader;
        /// <summary> Flag to use a separator in the digest </summary>
        public bool useSeparator;
        /// <summary> Flag to use a trailer in the digest </summary>
        public bool useTrailer;
        /// <summary> Flag to set up a next send date </summary>
        public MailListDigestSendType sendType;
        /// <summary> Flag to setup a trigger for sending the next digest </summary>
        public int sendTriggerSize;
        /// <summary> Defines the size of the digest </summary>
        public long digestSize;
        /// <summary> Strip Attachments option </summary>
        public bool stripNonTextAttachments = true;
        /// <summary> Last Send Date </summary>
        public DateTime lastSendDate = DateTime.Now;
        /// <summary> Next Send Date </summary>
        public DateTime nextSendDate = DateTime.MaxValue;
        /// <summary> Send Trigger Type </summary>
        public MailListDigestSendTriggerType sendTriggerType = MailListDigestSendTriggerType.Weekly;
        /// <summary> The digest subject </summary>
        public string subject = "";
        /// <summary> The local user that will recieve the digest </summary>
        public string mailbox = "";
    }
}
