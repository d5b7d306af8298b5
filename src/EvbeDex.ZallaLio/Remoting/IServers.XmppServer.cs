namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Server-control members the system admin's service page calls: starting and stopping the
	/// XMPP service.
	/// </summary>
	public partial interface IServers
	{
		void StartXmppServer();
		void StopXmppServer();
	}
}
