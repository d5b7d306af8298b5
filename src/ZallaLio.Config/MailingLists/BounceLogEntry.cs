using System;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// One bounce received for a subscriber.
    /// </summary>
    [Serializable]
    public class BounceLogEntry
    {
        public int ID { get; set; }
        public int SubscriberID { get; set; }
        public DateTime BounceTime { get; set; }
    }
}
