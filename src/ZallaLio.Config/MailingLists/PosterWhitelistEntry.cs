using System;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class PosterWhitelistEntry
    {
        public int ID { get; set; }

        /// <summary>
        /// Address allowed to post to the list given by MailingListID.
        /// </summary>
        public string EmailAddress { get; set; }

        public int MailingListID { get; set; }
    }
}
