using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// An individual item in a UserStatResponse.
    ///</summary>
    [Serializable()]
    public class UserStatResultItem
    {
        ///<summary>
        /// The total of a UserStatResultItem
        ///</summary>
        public long total;

        /// <summary>
        /// The type of a UserStatResultItem
        /// </summary>
        public UserStatType type = UserStatType.MessagesIn_FromTrustedSenders;

    	public long Total { get { return total; } set { total = value; } }
    }
}
