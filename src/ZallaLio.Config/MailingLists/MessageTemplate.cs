using System;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// A saved message text a user can start a list message from.
    /// </summary>
    [Serializable]
    public class MessageTemplate
    {
        public int ID { get; set; }
        public string OwnerUsername { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime EditedOn { get; set; }
    }
}
