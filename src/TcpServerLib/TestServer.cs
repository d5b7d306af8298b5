using System.Net.Sockets;

namespace TcpServerLib
{
	public class TestServer : TcpServer
	{
		public TestServer( TcpServerSettings tcpSettings ) : base( tcpSettings )
		{
		}

		protected override TcpSession TcpSessionClassFactory( TcpSessionSettings sessionSettings ) 
		{
			return new TestSession( sessionSettings );
		}
	}
}
