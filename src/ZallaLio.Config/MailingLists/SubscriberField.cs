/*
 * Serializable named subscriber field value, keyed by subscriber and field IDs, with edit time.
 */
using System;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class SubscriberField
    {
        public int SubscriberID { get; set; }
        public int FieldID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public DateTime EditedOn { get; set; }
    }
}
