namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Server-control members the newer web code calls: the licence's activation signature and
	/// methods, and the indexing and XMPP services' state.
	/// </summary>
	public partial interface IServers
	{
		string GetActivationSignature();
		string GetActivationStringMethod();
		string GetActivationSignatureMethod();

		bool IsIndexingRunning();
		void StartIndexingServer();
		void StopIndexingServer();

		bool IsXMPPRunning();
		void DisconnectXmppUser(string ip);
	}
}
