/*
 * Plain data carrier with a subscriber's ID, email address and bounce count.
 */
using System;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class ListSubscriberForGridDTO
    {
        public int ID { get; set; }
        public string EmailAddress { get; set; }
        public int BounceCount { get; set; }
    }
}
