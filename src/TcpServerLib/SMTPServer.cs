using System;
using System.Net.Sockets;
using System.Collections;

namespace TcpServerLib
{
	public class SMTPServer : TcpServer
	{
		public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent = null;
		public UserSizeLimitExceededDelegate userSizeLimitExceededEvent = null;
		private EvbeDex.ZallaLio.MailStore.Mailman mailman = null;

		public SMTPServer( TcpServerSettings tcpSettings ) : base( tcpSettings )
		{
			try
			{
				mailman = EvbeDex.ZallaLio.MailStore.Mailman.Get();
				Log = new EvbeDex.ZallaLio.MailStore.Log( tcpSettings.LogFilePath , mailman.settings.LogSettings.smtpLogLevel );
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

			foreach( SMTPSession session in sessionHash.Values )
			{
				sessionInfo = new MailSessionInfo();
				try
				{
					sessionInfo.connectedIP = session.connectedIP;
						
					returnValue.Add( sessionInfo );
				}
				catch{}
			}

			return ( MailSessionInfo[] )returnValue.ToArray( typeof( MailSessionInfo ) );
		}

		protected override TcpSession TcpSessionClassFactory( TcpSessionSettings sessionSettings ) 
		{
			SMTPSession session = new SMTPSession( sessionSettings );
			session.userSizeLimitExceededEvent += new UserSizeLimitExceededDelegate( UserSizeLimitExceeded );
			session.domainSizeLimitExceededEvent += new DomainSizeLimitExceededDelegate( DomainSizeLimitExceeded );
			return session;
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

				if( socket.LocalEndPoint.ToString() != mailman.settings.SMTPSettings.SubPortIP + ":" + mailman.settings.SMTPSettings.SubPort.ToString() || !mailman.settings.SMTPSettings.SubEnabled )
				{
					if( mailman.settings.AccessManagers_Smtp.IsBlackListed( ip ) )
						return false;
				
					if( mailman.settings.AccessManagers_EmailHarvesting.IsBlackListedNoIncrement( ip ) )
						return false;
				}
			}
			return true;
		}

		private void UserSizeLimitExceeded( String userName )
		{
			if( userSizeLimitExceededEvent != null )
				userSizeLimitExceededEvent( userName );
		}

		private void DomainSizeLimitExceeded( String domainName )
		{
			if( domainSizeLimitExceededEvent != null )
				domainSizeLimitExceededEvent( domainName );
		}
	}
}
