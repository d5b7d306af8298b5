/*
 * Gives callers one static entry point to a remote IInstantMessenger object reached over .NET
 * Remoting on TCP port 17002. The static constructor registers a TCP client channel, and im then
 * holds the proxy that all callers share. Every public method reads IsConnected, which connects to
 * the loopback address only while im is still null, and throws if im stays null. Otherwise it
 * forwards its arguments unchanged to the matching remote method and returns that method's result.
 * Connect(string) may be called first to point im at another host, and later calls then reuse that
 * proxy.
 */
using System;
using RemoteIMInterface;
using System.Runtime.Remoting;

namespace EvbeDex.ZalsaNix.Remoting
{
	/// <summary>
	/// This class is the client wrapper for the InstantMessenger remote class.  It presents all
	///  functionality of the remote class in a single interface rather than calling the implementation
	///  directly from the client. It handles automatic connection to the remote server.
	/// </summary>
	public class RemoteIM
	{
		/// <summary>
		/// Proxy shared by every caller; it stays null until one of the Connect overloads assigns
		/// it.
		/// </summary>
		private static RemoteIMInterface.IInstantMessenger im;

		/// <summary>
		/// Connects lazily: on first use with im null it calls the parameterless Connect, so
		/// without an earlier Connect(string) the target is 127.0.0.1. Activator.GetObject builds a
		/// proxy without contacting the server, so true here means a proxy exists, not that the
		/// server answered; an unreachable server shows up as an exception from the forwarded call.
		/// </summary>
		private static bool IsConnected
		{
			get 
			{
				if (im == null)
				{
					Connect();
					// Reached only if Connect left im null; each caller turns this false into its
					// "Not connected" exception.
					if (im == null)
                        return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Runs before the first static member is used, so the TCP client channel is registered
		/// before any Activator.GetObject call in Connect.
		/// </summary>
		static RemoteIM()
		{
            im = null;
			try 
			{
				System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Tcp.TcpClientChannel());
			}
			catch 
			{
				// channel already registered
			}

			try 
			{
				string strHostName    = System.Net.Dns.GetHostName();
				System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName);
				System.Net.IPAddress [] addr = ipEntry.AddressList;
			}
			catch 
			{
			}
		}

		public static void Connect(string webServerAddress)
		{
			try 
			{
				// use the IP address of our web server
				im = (IInstantMessenger) Activator.GetObject(typeof(IInstantMessenger), 
																	"tcp://" + webServerAddress + ":17002/InstantMessenger");
			}
			catch 
			{
				// try to connect to the local host if we can't do it with the above IP (use IPv4 local host)
				im = (IInstantMessenger) Activator.GetObject(typeof(IInstantMessenger), 
																	"tcp://127.0.0.1:17002/InstantMessenger");
			}
		}

		/// <summary>
		/// Overwrites im with a loopback proxy. IsConnected calls this only while im is null, so it
		/// never replaces a proxy set by Connect(string).
		/// </summary>
		public static void Connect() 
		{
			im = (IInstantMessenger) Activator.GetObject(typeof(IInstantMessenger), 
																"tcp://127.0.0.1:17002/InstantMessenger");
		}


		public static bool IsKeyValid(string key)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			// Every wrapper below follows this pattern: the check comes first, so a missing proxy
			// gives a plain Exception rather than a NullReferenceException on im.
			return im.IsKeyValid(key);
		}


		public static bool IsSessionValid(string sessionStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.IsSessionValid(sessionStr);
		}

		public static string InitializeSession()
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.InitializeSession();
		}

		public static Credential GetCredentials()
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetCredentials();
		}

		/// <summary>
		/// All four byte arrays are passed through as given; nothing is encoded or checked on this
		/// side.
		/// </summary>
		public static bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.ChangeCredentials(encryptedKey, currentName, currentPassword, newName, newPassword);
		}

        //
		// Instant Messenger Server Managment
		//

		public static void Start(string sessionStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			// Returns nothing; a server-side failure reaches the caller only as an exception
			// thrown by the remote call.
			im.Start(sessionStr);
		}

		public static void Stop(string sessionStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.Stop(sessionStr);
		}

		public static bool IsRunning(string sessionStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.IsRunning(sessionStr);
		}


		//
		// Domain Management
		//

		public static Domain[] GetDomains(string sessionStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetDomains(sessionStr);
		}

		/// <summary>
		/// This overload adds searchStr and forwards it to the server's two-argument GetDomains, so
		/// any filtering happens remotely.
		/// </summary>
		public static Domain[] GetDomains(string sessionStr, string searchStr)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetDomains(sessionStr, searchStr);
		}

		public static Domain AddDomain(string sessionStr, Domain domain, DomainSettings domainSettings)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.AddDomain(sessionStr, domain, domainSettings);
		}

		public static void DeleteDomain(string sessionStr, string domainName)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.DeleteDomain(sessionStr, domainName);
		}

		public static DomainSettings GetDomainSettings(string sessionStr, string domainName)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetDomainSettings(sessionStr, domainName);
		}

		public static void SetDomainSettings(string sessionStr, string domainName, DomainSettings settings)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.SetDomainSettings(sessionStr, domainName, settings);
		}

		//
		// User Management
		//

		public static User[] GetUsers(string sessionStr, string domainName)
		{
			// The server's array is returned as is; no null or empty check is done here.
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetUsers(sessionStr, domainName);
		}

        //
		// Group Management
		//

		public static Group[] GetGroups(string sessionStr, string domainName)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetGroups(sessionStr, domainName);
		}

		//
		// User Action
		//

		public static User Login(string initializationStr, byte[] emailAddress, byte[] password)
		{
			// Unlike the session-based calls, this one takes initializationStr, and the e-mail
			// address and password arrive as byte arrays passed through unchanged.
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.Login(initializationStr, emailAddress, password);
		}

		//
		// User Management
		//

		public static User GetUser(string sessionStr, string emailAddress)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetUser(sessionStr, emailAddress);
		}

		public static User AddUser(string sessionStr, User user)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.AddUser(sessionStr, user);
		}

		public static void UpdateUser(string sessionStr, User user)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.UpdateUser(sessionStr, user);
		}

		public static void DeleteUser(string sessionStr, string emailAddress)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.DeleteUser(sessionStr, emailAddress);
		}

		public static UserSettings GetUserSettings(string sessionStr, string emailAddress)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetUserSettings(sessionStr, emailAddress);
		}

		public static void SetUserSettings(string sessionStr, string emailAddress, UserSettings settings)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.SetUserSettings(sessionStr, emailAddress, settings);
		}

		//
		// Group Management
		//

		public static Group GetGroup(string sessionStr, string emailAddress)
		{
			// The group is looked up by a parameter named emailAddress, forwarded as is to the
			// remote GetGroup; DeleteGroup below does the same.
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.GetGroup(sessionStr, emailAddress);
		}

		public static Group AddGroup(string sessionStr, Group group)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			return im.AddGroup(sessionStr, group);
		}

		public static void UpdateGroup(string sessionStr, Group group)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.UpdateGroup(sessionStr, group);
		}

		public static void DeleteGroup(string sessionStr, string emailAddress)
		{
			if (!IsConnected)
				throw new Exception("Not connected to remote server.");

			im.DeleteGroup(sessionStr, emailAddress);
		}
	}
}
