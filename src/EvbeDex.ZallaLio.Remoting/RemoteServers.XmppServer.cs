using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Starting and stopping the XMPP service, as the other services: a refusal is not let fail.
	/// </summary>
	public partial class RemoteServers
	{
		public static void StartXmppServer()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StartXmppServer();
			}
			catch { }
		}

		public static void StopXmppServer()
		{
			if (!IsConnected) throw new Exception("Not connected to remote server.");
			try
			{
				servers.StopXmppServer();
			}
			catch { }
		}
	}
}
