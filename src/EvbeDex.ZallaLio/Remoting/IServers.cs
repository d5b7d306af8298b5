/*
 * Declares the remote contract for SMTP, POP, IMAP, spool, retrieval and LDAP services: ticketed
 * background processes, start, stop and running checks, statistics, connection and IMAP session
 * queries, licensing, and stored report definitions. Statistics, connection, session and report
 * calls take a session string first, while service control, licensing and IP list calls take none.
 */
using System.Net;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	public partial interface IServers
	{
		/// <summary>
		/// The returned ticket string is the handle that GetTicketResults and AbortTickettedProcess
		/// take afterwards to fetch results or cancel the process.
		/// </summary>
		string StartTickettedProcess(string processname, string options);
		TicketResult GetTicketResults(string ticket, bool includeResultBody);
		void AbortTickettedProcess(string ticket);

		/// <summary>
		/// Each service checked here has a matching Start and Stop pair below; the LDAP members use
		/// an LDAP_ prefix instead.
		/// </summary>
		bool IsSMTPRunning();
		bool IsSpoolRunning();
		bool IsPOPRunning();
		bool IsIMAPRunning();
		bool IsPopRetrievalRunning();
		bool IsIMAPRetrievalRunning();
		bool LDAP_IsRunning();

		void StartSMTPServer();
		void StopSMTPServer();

		void StartPOPServer();
		void StopPOPServer();

		void StartIMAPServer();
		void StopIMAPServer();

		void StartSpool();
		void StopSpool();

		void StartPopRetrievalServer();
		void StopPopRetrievalServer();

		void StartIMAPRetrievalServer();
		void StopIMAPRetrievalServer();

		void LDAP_StartServer();
		void LDAP_StopServer();

		CurrentStatistics GetCurrentStatistics(string sessionStr);
		MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr);
		void UpdateWebStatistics(WebStatistics webStats);

		/// <summary>
		/// Unlike GetStats, this variant takes a request object describing which statistic data to
		/// return.
		/// </summary>
		StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest);

		ServerStatInfoGroup GetStats(string sessionStr);
		ServerConnection[] GetConnectionInfoByIP(string sessionStr, ServerType serverType);

		bool IsDecludeInstalled(string sessionStr);

		System.Net.IPAddress[] GetIpList();

		LoggedInUserInfo[] GetImapLoggedInUsers(string sessionStr);
		void KillImapSession(string sessionStr, string sessionId);

		/// <summary>
		/// License members take no session string, and the license key and activation key are set
		/// by separate calls.
		/// </summary>
		LicenseData GetLicenseInfo();
		string GetActivationString();
		string GetLicenseKey();
		void SetLicenseKey(string licenseKey);
		void SetActivationKey(string activationKey);

		/// <summary>
		/// Favorite and custom reports follow the same get-all, get-by-id, add, update and remove
		/// pattern, with single reports addressed by a string report id.
		/// </summary>
		FavoriteReport[] GetFavoriteReports(string sessionStr);
		FavoriteReport GetFavoriteReport(string sessionStr, string idReport);
		void AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport);
		void UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport);
		void RemoveFavoriteReport(string sessionStr, string idReport);

		CustomReport[] GetCustomReports(string sessionStr);
		CustomReport GetCustomReport(string sessionStr, string idReport);
		void AddCustomReport(string sessionStr, CustomReport customReport);
		void UpdateCustomReport(string sessionStr, CustomReport customReport);
		void RemoveCustomReport(string sessionStr, string idReport);
	}
}
