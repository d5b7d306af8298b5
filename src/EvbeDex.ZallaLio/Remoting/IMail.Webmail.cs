using ZallaLio.Config.Searching;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the webmail pages call: a user's saved advanced searches.
	/// </summary>
	public partial interface IMail
	{
		void SaveAdvancedSearch(string sessionStr, string domain, string username, AdvancedSearch search);
	}
}
