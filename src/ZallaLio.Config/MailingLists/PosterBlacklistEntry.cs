/*
 * Serializable record tying one blacklisted poster's email address to a mailing list ID.
 */
using System;

namespace ZallaLio.Config.MailingLists
{
    [Serializable]
    public class PosterBlacklistEntry
    {
        public int ID { get; set; }

        public string EmailAddress { get; set; }

        public int MailingListID { get; set; }
    }
}
