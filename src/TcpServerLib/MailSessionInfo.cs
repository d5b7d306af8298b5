/*
 * Mutable holder for one mail session's IP, user, SSL flag and port.
 */
namespace TcpServerLib
{
	public class MailSessionInfo
	{
		public string connectedIP = "";
		public string connectedUser = "";
		public bool isSSL = false;
		public int port = 0;

		public MailSessionInfo()
		{
		}
	}
}
