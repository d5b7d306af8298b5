using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members of the web's other RemoteServers copy that its callers use: the licence's
	/// activation signature and methods, and the indexing and XMPP services.
	/// </summary>
	public partial class RemoteServers
	{
		public static string GetActivationSignature()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetActivationSignature();
		}

		public static string GetActivationStringMethod()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetActivationStringMethod();
		}

		public static string GetActivationSignatureMethod()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			return servers.GetActivationSignatureMethod();
		}

		/// <summary>
		/// The activation key with the method and signature the activation server sent. The
		/// service reads the method and signature back from the activation key itself, so only
		/// the key is passed on.
		/// </summary>
		public static void SetActivationKey(string activationKey, string activationKeyMethod, string activationSignature, string activationSignatureMethod)
		{
			SetActivationKey(activationKey);
		}

		/// <summary>
		/// Like the other status getters: false on any failure.
		/// </summary>
		public static bool IsIndexingRunning
		{
			get
			{
				bool rtnVal = false;
				try
				{
					rtnVal = servers.IsIndexingRunning();
				}
				catch { }

				return rtnVal;
			}
		}

		public static bool IsXMPPRunning
		{
			get
			{
				bool rtnVal = false;
				try
				{
					rtnVal = servers.IsXMPPRunning();
				}
				catch { }

				return rtnVal;
			}
		}

		public static void StartIndexingServer()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StartIndexingServer();
			}
			catch { }
		}

		public static void StopIndexingServer()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopIndexingServer();
			}
			catch { }
		}

		/// <summary>
		/// The disconnect is sent only while the XMPP service runs; otherwise nothing happens.
		/// </summary>
		public static void DisconnectXmppUser(string ip)
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			if (servers.IsXMPPRunning())
				servers.DisconnectXmppUser(ip);
		}
	}
}
