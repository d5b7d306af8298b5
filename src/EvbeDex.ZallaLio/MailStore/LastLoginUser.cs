/*
 * Pairs a user name with a time and orders instances by that time alone, so a sorted list puts the
 * earliest time first.
 */
using System;
using ZallaLio.Config.AutoClean;

namespace EvbeDex.ZallaLio.MailStore
{
    public class LastLoginUser : IComparable<LastLoginUser>
    {
        public string user;
        public DateTime time;
        public LastLoginUser(string user, DateTime time)
        {
            this.user = user;
            this.time = time;
        }

        #region IComparable Members

        public int CompareTo(LastLoginUser b)
        {
            return time.CompareTo(b.time);
        }

        #endregion
    }
}
