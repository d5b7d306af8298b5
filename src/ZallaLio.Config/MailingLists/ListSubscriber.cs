using System;
using System.Collections.Generic;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// A subscriber of one or more mailing lists of a domain.
    /// </summary>
    [Serializable]
    public class ListSubscriber
    {
        public int ID { get; set; }
        public string EmailAddress { get; set; }
        public int BounceCount { get; set; }
        /// <summary>The generated address bounces for this subscriber come back to.</summary>
        public string BounceAddress { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime EditedOn { get; set; }
        public List<SubscriberField> FieldValues { get; set; }
        public List<MailingList> SubscribedLists { get; set; }
        public List<BounceLogEntry> Bounces { get; set; }
        public List<MessageLog> MessageLog { get; set; }

        public ListSubscriber()
        {
            this.FieldValues = new List<SubscriberField>();
            this.SubscribedLists = new List<MailingList>();
            this.Bounces = new List<BounceLogEntry>();
            this.MessageLog = new List<MessageLog>();
        }

        public ListSubscriber(string emailAddress) : this()
        {
            this.EmailAddress = emailAddress;
        }
    }
}
