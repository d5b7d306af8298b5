using System;
using System.Net;
using System.Runtime.Remoting;
using ZallaLio.Config;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Gateway;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Remote access to <see cref="Spool"/> instance.
	/// </summary>
	public partial class RemoteSpool
	{
		/// <summary>
		/// Host address resolved once per process by the static constructor and not read anywhere
		/// else in this class.
		/// </summary>
		private static string localIP;
		/// <summary>
		/// Constructor
		/// </summary>
		static RemoteSpool()
		{
			// Loopback is the default so the field still holds an address when name resolution
			// fails or the host has no listed addresses.
			localIP="127.0.0.1";
			// Starts unconnected, so the first call through IsConnected connects to the loopback
			// TCP endpoint.
			spool=null;
			try
			{
				// DNS errors are swallowed by the empty catch below, so type initialization never
				// fails because of name lookup.
				string hostname=Dns.GetHostName();
				IPHostEntry hostEntry=Dns.GetHostEntry(hostname);
				IPAddress[] ipAddressList=hostEntry.AddressList;
				if(ipAddressList.Length > 0)
				{
					// Only the first listed address is kept, which may be IPv4 or IPv6 depending
					// on resolver order.
					localIP=ipAddressList[0].ToString();
				}
			}
			catch
			{}
		}
		/// <summary>
		/// Specifies the Spool server address to be used, so it can be remoted
		/// </summary>
		/// <param name="webServerAddress"></param>
		public static void Connect(string webServerAddress)
		{
			// RemotingServices.Connect only builds a proxy, so an unreachable server is usually
			// not detected here but on the first remote call.
			try
			{
				// "IPC" is an exact, case-sensitive token selecting the named-pipe channel, so the
				// web tier and the service must share the host.
				if(webServerAddress == "IPC")
					spool = (ISpool)RemotingServices.Connect(typeof(ISpool),"ipc://ZallaLio/Spool");
				else if(webServerAddress == null)
					spool = (ISpool)RemotingServices.Connect(typeof(ISpool),"tcp://127.0.0.1:17001/Spool");
				else
					spool = (ISpool)RemotingServices.Connect(typeof(ISpool),"tcp://" + webServerAddress + ":17001/Spool");
			}
			catch
			{
				// Any failure to build the requested proxy silently falls back to loopback TCP on
				// port 17001, so a bad address ends up talking to the local service.
				spool = (ISpool)RemotingServices.Connect(typeof(ISpool),"tcp://127.0.0.1:17001/Spool");
			}
		}
		/// <summary>
		/// Shared by every caller in the process; a later Connect replaces the proxy for all
		/// callers.
		/// </summary>
		private static ISpool spool;

		/// <summary>
		/// Checks if we are connected to the remote end or not.
		/// </summary>
		private static bool IsConnected
		{
			get
			{
				// Lazy connect: the first call before any explicit Connect targets loopback TCP.
				if( spool == null )
				{
					Connect( null );
					// Connect either assigns a proxy or throws from its catch block, so this false
					// branch is not reached in practice.
					if( spool == null ) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Gets the number of unsent messages in the spool
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="reload">True to reload all spools, False to return cached value.</param>
		/// <returns>(int) Number of Spool items</returns>
		public static int GetSpoolMessageCount( string sessionStr, bool reload )
		{
			// Every public member repeats this guard; remoting errors from the call itself
			// propagate unchanged to the caller.
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// With reload false the server may return a cached count instead of rescanning the
			// spools.
			return spool.GetSpoolMessageCount( sessionStr, reload );
		}

		/// <summary>
		/// Returns the number of messages currently in the Declude spool.</summary>
		/// <param name="sessionStr">Session to utilize.</param>
		/// <returns>The number of messages currently in the Declude spool.</returns>
		public static int GetDecludeMessageCount(string sessionStr, bool reload)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			// Same reload semantics as the spool count, applied to the Declude spool.
			return spool.GetDecludeMessageCount(sessionStr, reload);
		}

		/// <summary>
		/// Returns the count of mail currently in the Local, Remote and Foreign spools.
		/// </summary>
		/// <param name="sessionStr">Session to utilize.</param>
		/// <returns>The count of mail currently in the Local, Remote and Foreign spools.</returns>
		public static GatewayStats[] GetGatewaySpoolCounts(string sessionStr)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return spool.GetGatewaySpoolCounts(sessionStr);
		}

		/// <summary>
		/// Retrieves information about the specified message
		/// </summary>
		/// <param name="sessionStr">The active session</param>
		/// <param name="fileName">The message file name</param>
		/// <param name="spoolName">The spool name</param>
		/// <returns>A MessageData object representing the specified message</returns>
		public static MessageData GetSpoolMessage(string sessionStr, string fileName, string spoolName)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return spool.GetSpoolMessage(sessionStr,fileName, spoolName);
		}

		/// <summary>
		/// Gets all the unsent messages in the spools
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <returns>Object containing all Spool messages</returns>
		public static SpoolListData GetSpoolMessages( string sessionStr )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return spool.GetSpoolMessages( sessionStr );
		}

		/// <summary>
		/// Get the unsent messages in the Spools while taking into consideration the correct sorting
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="count">Maximum number of messages to return</param>
		/// <param name="sortStr">The string to sort by, if null returns normally ordered</param>
		/// <param name="filter">Filters the string with the sort, and the search</param>
		/// <param name="search">Filters the string with the sort, and the filter</param>
		/// <returns>Object containing all Spool messages</returns>
		public static SpoolListData GetSpoolMessages( string sessionStr, int count, string sortStr, string search, string filter )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// A null sortStr leaves the server's default order; count caps the number of messages
			// returned.
			return spool.GetSpoolMessages( sessionStr, count, sortStr, search, filter );
		}

		/// <summary>
		/// Gets the unsent messages in the spools, up to the given count
		/// </summary>
		/// <param name="sessionStr">The session to utilize</param>
		/// <param name="count">The maximum number of messages to return</param>
		public static SpoolListData GetSpoolMessages(string sessionStr, int count)
		{
			if(!IsConnected) throw new Exception("Not connected to remote server.");
			return spool.GetSpoolMessages(sessionStr, count);
		}

		/// <summary>
		/// Deletes a specific message from the spool
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="fileName">Unique message name</param>
		/// <param name="spoolName">Spool name</param>
		public static void RemoveMessage( string sessionStr, string fileName, string spoolName )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.RemoveMessage( sessionStr, fileName, spoolName );
		}

		/// <summary>
		/// Deletes all messages pending in the spools
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		public static void RemoveAllMessages( string sessionStr )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// Acts on every pending message in all spools in one call, with no confirmation step
			// here.
			spool.RemoveAllMessages( sessionStr );
		}

		/// <summary>
		/// Resets all messages pending in the spools
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		public static void ResetAllMessages(string sessionStr )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.ResetAllMessages( sessionStr );
		}

		/// <summary>
		/// Reloads the contents of the spool to make sure all things match up
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="count">The maximum number of messages to fill the epool</param>
		public static void Reload( string sessionStr, int count )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// count limits how many messages the server loads back into its in-memory spool.
			spool.Reload( sessionStr, count );
		}

		/// <summary>
		/// Specifies a specific message to skip retry time and attempt delivery.
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="fileName">File Name of the message.</param>
		/// <param name="spoolName">Name of the spool</param>
		public static void PushMessageDelivery(string sessionStr, string fileName, string spoolName)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// Asks the server to attempt delivery now instead of waiting for the message's retry
			// time.
			spool.PushMessageDelivery( sessionStr, fileName, spoolName );
		}

		/// <summary>
		/// Sets the priority level for the specified message.
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="fileName">File Name of the message.</param>
		/// <param name="spoolName">Name of the spool</param>
		/// <param name="priority">The message priority.</param>
		public static void SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.SetMessagePriority( sessionStr, fileName, spoolName, priority );
		}

		/// <summary>
		/// Lists the recipients of one queued message, identified by file name and spool name.
		/// </summary>
		public static SpoolMessageRecipient[] ListRecipients( string sessionStr, string fileName, string spoolName )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return spool.ListRecipients( sessionStr, fileName, spoolName );
		}

		/// <summary>
		/// Sends a mail list's pending email in digest format. (Threaded on the server)
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <param name="listAddress">The address of the list to send.</param>
		public static void SendMailListDigest( string sessionStr, string listAddress )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			// Returns once the request is sent; the digest itself is built on a server thread.
			spool.SendMailListDigest( sessionStr, listAddress );
		}

		/// <summary>
		/// Checks if the spool process is running
		/// </summary>
		/// <param name="sessionStr">Coded login session token</param>
		/// <returns>True is the spool process is running</returns>
		public static bool IsRunning( string sessionStr )
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return spool.IsRunning( sessionStr );
		}
	}
}
