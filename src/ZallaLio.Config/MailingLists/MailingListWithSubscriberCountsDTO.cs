/*
 * Carries one mailing list's summary row for display: its identity, state, names, and its regular
 * and digest subscriber counts, with no behaviour of its own.
 */
using System;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class MailingListWithSubscriberCountsDTO
    {
        public int ID { get; set; }
        public bool Disabled { get; set; }
        public string ListName { get; set; }
        public string Moderator { get; set; }
        public string Description { get; set; }
        public int SubscriberCount { get; set; }
        public int DigestSubscriberCount { get; set; }
        public bool HasDoubleOptIn { get; set; }
    }
}
