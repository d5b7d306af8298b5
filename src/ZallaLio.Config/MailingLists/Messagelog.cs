/*
 * Plain record linking a mailing list, a subscriber and a message UID with a send time.
 */
using System;

namespace ZallaLio.Config.MailingLists
{
	[Serializable]
	public class MessageLog
	{
        public int ID { get; set; }
        public int MailingListID { get; set; }
        public int SubscriberID { get; set; }
        public uint MessageUID { get; set; }
        public DateTime SentAt { get; set; }
	}
}
