using System;
using EvbeDex.Common;
using EvbeDex.Standards;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class SubscriberListMapping
    {
        /// <summary>The subscriber's id.</summary>
        public int SubscriberID { get; set; }
        /// <summary>The list ID for this mapping.</summary>
        public int ListID { get; set; }
        /// <summary>The subscriber's subscription type.</summary>
        public ListSubscriberType SubscriberType { get; set; }
        /// <summary>True if the subscriber is active for the list.</summary>
        public bool OptedIn { get; set; }
        /// <summary>Date and time the subscriber subscribed to the mapped list.</summary>
        public DateTime SubscribedOn { get; set; }
    }
}
