using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Most recent logins
    /// </summary>
    [Serializable]
    public class LastLoginUser : IComparable<LastLoginUser>
    {
        /// <summary> the user </summary>
        public string user;

        /// <summary> Time of last login </summary>
        public DateTime time;

        /// <summary>
        ///     Instantiate a new last logged in user
        /// </summary>
        /// <param name="user"> The user </param>
        /// <param name="time"> Time of the login </param>
        public LastLoginUser(string user, DateTime time)
        {
            // The user is not checked for null and the time keeps whatever DateTimeKind it was
            // given.
            this.user = user;
            this.time = time;
        }

        /// <summary>
        ///     Compares a date<br/>
        /// </summary>
        /// <param name="b"> Last logged in user to compare </param>
        /// <returns> -1 if the last logged in user is before the second last logged in user, 0 if it is equal, 1 if it is after </returns>
        public int CompareTo(LastLoginUser b)
        {
            // Orders by login time only, oldest first, and throws if b is null; two users with the
            // same time compare as equal.
            return time.CompareTo(b.time);
        }

    	public DateTime Time { get { return time; } set { time = value; } }
    	public string User { get { return user; } set { user = value; } }
    }
}
