using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// The result to a request for user statistcis
    ///</summary>
    [Serializable()]
    public class UserStatResult
    {
        /// <summary>
        /// The account type associtaed with a request for user statistics
        /// </summary>
        public StatAccountType accountType;

        /// <summary>
        /// The user name associated with a request for user statisitcs.
        /// </summary>
        public string userName = "";

        /// <summary>
        /// The results returned to a request for user statistics.
        /// </summary>
        public UserStatResultItem[] results = new UserStatResultItem[0];

    	public StatAccountType AccountType { get { return accountType; } set { accountType = value; } }
    	public string UserName { get { return userName; } set { userName = value; } }
    	public UserStatResultItem[] Results { get { return results; } set { results = value; } }
    }
}
