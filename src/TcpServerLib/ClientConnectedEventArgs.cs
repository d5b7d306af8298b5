/*
 * Value type carrying the session ID and client IP given to its constructor.
 */
namespace TcpServerLib
{
	public struct ClientConnectedEventArgs
	{
		public string sessionID;
		public string clientIP;

		public ClientConnectedEventArgs(string sessionID, string clientIP)
		{
			this.sessionID = sessionID;
			this.clientIP = clientIP;
		}
	}
}
