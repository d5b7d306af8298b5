/*
 * Holds a user name, domain name and count together as one record with public fields, set by the
 * constructor.
 */
#region


#endregion

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval
{
	public class UserCacheItem
	{
		public string userName = "";
		public string domainName = "";
		public int count = 0;

		public UserCacheItem(string userName, string domainName, int count)
		{
			this.userName = userName;
			this.domainName = domainName;
			this.count = count;
		}
	}
}
