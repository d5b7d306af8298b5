using System;
using System.Net;
using System.Runtime.Remoting;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Static client for the service's server-control object: ticketed jobs, licensing, starting
	/// and stopping each protocol service, statistics and saved reports.
	/// </summary>
	public partial class RemoteServers
	{
		/// <summary>
		/// One proxy shared by the whole process; it stays null until Connect runs, either called
		/// directly or through IsConnected.
		/// </summary>
		private static IServers servers;
		static RemoteServers()
		{
		}
		/// <summary>
		/// Specifies the Server server address to be used, so it can be remoted
		/// </summary>
		/// <param name="webServerAddress"></param>
		public static void Connect(string webServerAddress)
		{
			try
			{
				// Same address rules as RemoteSpool.Connect: "IPC" uses the local named pipe, null
				// uses loopback TCP, anything else is a host on port 17001.
				if(webServerAddress == "IPC")
					servers = (IServers)RemotingServices.Connect(typeof(IServers),"ipc://ZallaLio/Servers");
				else if(webServerAddress == null)
					servers = (IServers)RemotingServices.Connect(typeof(IServers),"tcp://127.0.0.1:17001/Servers");
				else
					servers = (IServers)RemotingServices.Connect(typeof(IServers),"tcp://" + webServerAddress + ":17001/Servers");
			}
			catch
			{
				// If building the proxy fails, the code falls back to loopback TCP, so a bad
				// address quietly ends up controlling the local service.
				servers = (IServers)RemotingServices.Connect(typeof(IServers),"tcp://127.0.0.1:17001/Servers");
			}
		}

		#region TicketedProcesses

		/// <summary>
		/// Submits a ticketed processes with the given options and gets a unique ticket id back for the process.
		/// </summary>
		/// <param name="processname">The name of the ticketed process.</param>
		/// <param name="options">The string based options to send.</param>
		/// <returns>The unique ticket string.</returns>
		public static string StartTickettedProcess(string processname, string options)
		{ 
			// Unlike the other members, the three ticketed-process calls skip the IsConnected
			// guard, so calling one before Connect throws NullReferenceException instead of
			// connecting lazily.
			return servers.StartTickettedProcess(processname, options);
		}

		/// <summary>
		/// Gets the results of previously submitted ticketed processes.
		/// </summary>
		/// <param name="ticket">The unique ticket to check.</param>
		/// <param name="includeResultBody">Whether to include the results body - it could be potentially large to retrieve every time, hence the option.</param>
		/// <returns>The results of the finished ticketed process.</returns>
		public static TicketResult GetTicketResults(string ticket, bool includeResultBody)
		{ 
			// Pass includeResultBody as false when polling so the possibly large result body is
			// not transferred on every check.
			return servers.GetTicketResults(ticket, includeResultBody);
		}

		/// <summary>
		/// Aborts a currently running ticketed process.
		/// </summary>
		/// <param name="ticket">The ticket to abort.</param>
		public static void AbortTickettedProcess(string ticket)
		{ 
			// No IsConnected guard here, so this also requires Connect to have run first.
			servers.AbortTickettedProcess(ticket);
		}

		#endregion

		/// <summary>
		/// Returns the activation string for Licensed functionality
		/// </summary>
		/// <returns>(string) Activation String</returns>
		public static string GetActivationString()
		{
			// Licensing calls take no session token; access to them depends only on reaching the
			// endpoint.
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return servers.GetActivationString();
		}

		/// <summary>
		/// Gets the current license key that is in use by ZallaLio
		/// </summary>
        /// <returns>A string version of the License Key</returns>
		public static string GetLicenseKey()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return servers.GetLicenseKey();
		}

        /// <summary>
        /// Returns the current License information
        /// </summary>
        /// <returns>A LicenseData Object</returns>
        public static LicenseData GetLicenseInfo()
        {
            if( !IsConnected ) throw new Exception( "Not connected to remote server." );
            return servers.GetLicenseInfo();
        }

		/// <summary>
		/// Sets the active license key for ZallaLio.
		/// </summary>
		/// <param name="licenseKey"></param>
		public static void SetLicenseKey( string licenseKey )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			servers.SetLicenseKey( licenseKey );
		}

		/// <summary>
		/// Sets the activation key for ZallaLio.
		/// </summary>
		/// <param name="activationKey">The license key.</param>
		public static void SetActivationKey(string activationKey)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			servers.SetActivationKey(activationKey);
		}

		/// <summary>
		/// Starts the SMTP Server
		/// </summary>
		public static void StartSMTPServer()
		{
			// A missing connection still throws, but any error raised while the server starts the
			// service is discarded, so the caller cannot tell whether the start worked.
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				// To confirm the result, read the matching status property, such as IsSMTPRunning,
				// afterwards.
				servers.StartSMTPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the SMTP Server
		/// </summary>
		public static void StopSMTPServer()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			try
			{
				// Stop failures are swallowed the same way; check IsSMTPRunning to confirm the
				// service actually stopped.
				servers.StopSMTPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the Spool
		/// </summary>
		public static void StartSpool()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			try
			{
				// Start and stop for the spool, IMAP, POP, both retrieval services and LDAP all
				// follow the same swallow-errors pattern as SMTP.
				servers.StartSpool();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the Spool
		/// </summary>
		public static void StopSpool()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			try
			{
				servers.StopSpool();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the IMAP Server
		/// </summary>
		public static void StartIMAPServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StartIMAPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the IMAP Server
		/// </summary>
		public static void StopIMAPServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopIMAPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the IMAP Retrieval Server
		/// </summary>
		public static void StartImapRetrievalServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				// The wrapper name uses "Imap" casing while the remote method uses "IMAP"; keep
				// both spellings when renaming either side.
				servers.StartIMAPRetrievalServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the IMAP Retrieval Server
		/// </summary>
		public static void StopImapRetrievalServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopIMAPRetrievalServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the POP Server
		/// </summary>
		public static void StartPOPServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StartPOPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the POP Server
		/// </summary>
		public static void StopPOPServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopPOPServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the POP Retrieval Server
		/// </summary>
		public static void StartPopRetrievalServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StartPopRetrievalServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the POP Retrieval Server
		/// </summary>
		public static void StopPopRetrievalServer()
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopPopRetrievalServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Starts the LDAP Server
		/// </summary>
		public static void LDAP_StartServer()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			try
			{
				servers.LDAP_StartServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Stops the LDAP Server
		/// </summary>
		public static void LDAP_StopServer()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			try
			{
				servers.LDAP_StopServer();
			}
			catch
			{ //don't prava have to let it fail
			}
		}

		/// <summary>
		/// Gets a list of the IP addresses that the servers are bound to
		/// </summary>
		/// <returns>(IPAddress[]) - List of binded IP Address</returns>
		public static IPAddress[] GetIpList()
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// Returns the addresses the services are bound to, which may differ from the local
			// address RemoteSpool resolves.
			return servers.GetIpList();
		}

		/// <summary>
		/// Gets a list of the logged in IMAP users
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <returns>(LoggedInUserInfo[]) - List of logged in users</returns>
		public static LoggedInUserInfo[] GetImapLoggedInUsers( string sessionStr )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return servers.GetImapLoggedInUsers( sessionStr );
		}

		/// <summary>
		/// Closes an IMAP Session
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="sessionId">IMAP Session to end</param>
		public static void KillImapSession( string sessionStr, string sessionId )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// sessionId names the IMAP connection to close, which is separate from the admin login
			// token in sessionStr.
			servers.KillImapSession( sessionStr, sessionId );
		}

		/// <summary>
		/// Sends the specified statistics on the current web activity to the Servers instance.
		/// </summary>
		/// <param name="webStats">a <see cref="WebStatistics" /> instance.</param>
		public static void UpdateWebStatistics(WebStatistics webStats)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			// Goes the other way from the other calls: the web tier pushes its own activity
			// figures to the service.
			servers.UpdateWebStatistics(webStats);
		}

		/// <summary>
		/// Retrieves statistics for IMAP, POP, and SMTP use.
		/// </summary>
		/// <returns>an <see cref="MessageTrafficStatistics"/> instance.</returns>
		public static MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr) 
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetMessageTrafficStatistics(sessionStr);
		}

		/// <summary>
		/// Retrieves the current statistics for this ZallaLio session.
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <returns>The current statistics.</returns>
		public static CurrentStatistics GetCurrentStatistics(string sessionStr)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetCurrentStatistics(sessionStr);
		}

		/// <summary>
		/// Gets stats for the identified logs.
		/// </summary>
		public static StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetStats2(sessionStr, statRequest);
		}
        
        /// <summary>
        /// Gets current stats for the homepage
        /// </summary>
		public static ServerStatInfoGroup GetStats(string sessionStr)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetStats(sessionStr);
		}

		/// <summary>
		/// Gets the server connections by the specified servers.
		/// </summary>
		/// <param name="sessionStr">Session string to use.</param>
		/// <param name="serverType">The type of server.</param>
		/// <returns>The current server connections.</returns>
		public static ServerConnection[] GetConnectionInfoByIP(string sessionStr, ServerType serverType)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");

			// Connections are reported only for the single server type passed in.
			return servers.GetConnectionInfoByIP(sessionStr, serverType);
		}

		/// <summary>
		/// Returns value whether or not Declude is installed.
		/// </summary>
		/// <param name="sessionStr">Session to use.</param>
		/// <returns>Value indicating whether or not Declude is installed.</returns>
		public static bool IsDecludeInstalled(string sessionStr)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			return servers.IsDecludeInstalled(sessionStr);
		}

		#region Reporting

		#region Favorite Reports

		/// <summary>
		/// Gets the specified favorite report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="idReport">The id of the report to get.</param>
		/// <returns>The specified report.</returns>
		public static FavoriteReport GetFavoriteReport(string sessionStr, string idReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			return servers.GetFavoriteReport(sessionStr, idReport);
		}

		/// <summary>
		/// Adds a favorite report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="favoriteReport">The report to add.</param>
		public static void AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.AddFavoriteReport(sessionStr, favoriteReport);
		}

		/// <summary>
		/// Updates a favorite report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="favoriteReport">The report to update.</param>
		public static void UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.UpdateFavoriteReport(sessionStr, favoriteReport);
		}

		/// <summary>
		/// Removes a favorite report
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="idReport">The id of the report to remove.</param>
		public static void RemoveFavoriteReport(string sessionStr, string idReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.RemoveFavoriteReport(sessionStr, idReport);
		}

		#endregion

		#region Custom Reports

		/// <summary>
		/// Gets the specified custom report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="idReport">The id of the report to get.</param>
		/// <returns>The specified report.</returns>
		public static CustomReport GetCustomReport(string sessionStr, string idReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			return servers.GetCustomReport(sessionStr, idReport);
		}

		/// <summary>
		/// Adds a custom report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="customReport">The report to add.</param>
		public static void AddCustomReport(string sessionStr, CustomReport customReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.AddCustomReport(sessionStr, customReport);
		}

		/// <summary>
		/// Updates a custom report.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="customReport">The report to update.</param>
		public static void UpdateCustomReport(string sessionStr, CustomReport customReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.UpdateCustomReport(sessionStr, customReport);
		}

		/// <summary>
		/// Removes a custom report
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <param name="idReport">The id of the report to remove.</param>
		public static void RemoveCustomReport(string sessionStr, string idReport)
		{
			if(!IsConnected)
				throw new Exception("Not connected to remote server.");

			servers.RemoveCustomReport(sessionStr, idReport);
		}
		#endregion

		/// <summary>
		/// Get a list of all of the favorite reports.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <returns>A list of favorite reports.</returns>
		public static FavoriteReport[] GetFavoriteReports(string sessionStr)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetFavoriteReports(sessionStr);
		}


		/// <summary>
		/// Get a list of all of the custom reports.
		/// </summary>
		/// <param name="sessionStr">The session string.</param>
		/// <returns>A list of custom reports.</returns>
		public static CustomReport[] GetCustomReports(string sessionStr)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetCustomReports(sessionStr);
		}
		#endregion

		#region Server Status Booleans
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified SMTP server is running or not
		/// </summary>
		public static bool IsSMTPRunning 
		{
			get 
			{
				// Status getters report false on any failure, so "not running" and "unreachable"
				// look the same to the caller.
				bool rtnVal = false;
				try 
				{
					// These getters skip IsConnected and never connect lazily; with a null proxy
					// the NullReferenceException is caught and false is returned.
					rtnVal = servers.IsSMTPRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified Spool process is running
		/// </summary>
		public static bool IsSpoolRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					rtnVal=servers.IsSpoolRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified POP server is running or not
		/// </summary>
		public static bool IsPOPRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					rtnVal= servers.IsPOPRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified IMAP server is running or not
		/// </summary>
		public static bool IsIMAPRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					rtnVal= servers.IsIMAPRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified IMAP server is running or not
		/// </summary>
		public static bool IsIMAPRetrievalRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					rtnVal= servers.IsIMAPRetrievalRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified POP server is running or not
		/// </summary>
		public static bool IsPopRetrievalRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					rtnVal= servers.IsPopRetrievalRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		/// <summary>
		/// Returns a Boolean specifying whether or not the specified LDAP server is running or not
		/// </summary>
		public static bool IsLDAPRunning 
		{
			get 
			{
				bool rtnVal = false;
				try 
				{
					// The remote method is named LDAP_IsRunning, unlike the pattern of the other
					// status checks.
					rtnVal= servers.LDAP_IsRunning();
				}
				catch {}
				
				return rtnVal;
			}
		}
		#endregion
			
		/// <summary>
		/// Checks if we are connected to the remote end or not.
		/// </summary>
		private static bool IsConnected
		{
			get
			{
				// Lazy connect to loopback TCP for members that use this guard, unlike the
				// ticketed calls and status getters above.
				if( servers == null )
				{
					Connect( null );
					// Connect assigns a proxy or throws from its catch, so in practice this false
					// branch is not reached.
					if( servers == null ) return false;
				}

				return true;
			}
		}

	}
}
