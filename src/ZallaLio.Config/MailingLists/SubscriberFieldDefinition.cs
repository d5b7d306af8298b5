using System;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// Describes a custom field on mailing-list subscribers.
    /// </summary>
    [Serializable]
    public class SubscriberFieldDefinition
    {
        /// <summary>
        /// Unique identifier
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Field name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// When last edited
        /// </summary>
        public DateTime EditedOn { get; set; }
        /// <summary>
        /// When created
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// The value used when a subscriber has no value for this field.
        /// </summary>
        public string DefaultValue { get; set; }
    }
}
