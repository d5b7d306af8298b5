using System;
using System.Net.Sockets;
using System.Collections;

namespace TcpServerLib
{
	public class IMAPServer : TcpServer
	{
		private EvbeDex.ZallaLio.MailStore.Mailman mailman = null;

		public IMAPServer( TcpServerSettings tcpSettings ) : base( tcpSettings )
		{
			try
			{
				mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
				Log = new EvbeDex.ZallaLio.MailStore.Log( tcpSettings.LogFilePath , mailman.settings.LogSettings.imapLogLevel );
			}
			catch
			{
				if( mailman == null )
					throw;
			}
		}

		public MailSessionInfo[] GetConnectionInfo()
		{
			Hashtable sessionHash = ( Hashtable )sessionsHash.Clone();
			MailSessionInfo sessionInfo = null;
			ArrayList returnValue = new ArrayList();

			foreach( IMAPSession session in sessionHash.Values )
			{
				sessionInfo = new MailSessionInfo();
				try
				{
					sessionInfo.connectedIP = session.connectedIP;
					sessionInfo.connectedUser = session.UserName;
				
					returnValue.Add( sessionInfo );
				}
				catch{}
			}

			return ( MailSessionInfo[] )returnValue.ToArray( typeof( MailSessionInfo ) );
		}

		protected override TcpSession TcpSessionClassFactory( TcpSessionSettings sessionSettings ) 
		{
			return new IMAPSession( sessionSettings );
		}

		protected override bool AcceptSocket( Socket socket )
		{
			if( mailman != null )
			{
				String ip = "";

				ip = socket.RemoteEndPoint.ToString();
				int comma = ip.LastIndexOf( ":" );
				if( comma > -1 )
				{
					ip = ip.Substring( 0, comma ).Trim( '[', ']' );
				}

				if( mailman.settings.AccessManagers_Imap.IsBlackListed( ip ) )
					return false;
			}
			return true;
		}
	}
}
