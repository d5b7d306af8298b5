using System;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// A message the list server sends (help, subscribe, errors, headers and footers), stored
    /// per list under Name. NeedsSubject is not stored; it comes from the default message.
    /// </summary>
    [Serializable]
    public class SystemMessage
    {
        public int ID { get; set; }
        public int MailingListID { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string Value { get; set; }
        public bool NeedsSubject { get; set; }
        public DateTime EditedOn { get; set; }
    }
}
