/*
 * Runs a minimal line-based test server. It greets the client, then reads command lines and
 * answers each with "Command received: " plus the line, raising the command and response events
 * around the reply. After more than 80 seconds without incoming data it sends a timeout notice and
 * leaves the loop. Exceptions go to errorEvent, and the finally block raises the closed event
 * before closing the socket.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace TcpServerLib
{
	/// <summary>
	/// 	Acknowledges every command line it receives until the client stays idle too long.
	/// 	Demonstrates a very simple tcp server.
	/// </summary>
	public class TestSession : TcpSession
	{
		#region constructor...
			public TestSession( TcpSessionSettings sessionSettings ) : base( sessionSettings )
			{
			}
		#endregion

		protected override void ReportBandwidth( int bandwidthUsage )
		{}

		#region public methods...
			public override void StartProcessing()
			{
				try
				{
                    SendData( "TCP Test Server Says Hello.");

					int lastActiveTime = Environment.TickCount;
					while( true )
					{
						if( clientSocket.Available > 0 )
						{
							// read command
							string clientCommand;
							// Waits up to 60000 ms for a line; a null command is reported through
							// errorEvent rather than answered.
							ReadLineFromSocket( 60000, out clientCommand);
							if( clientCommand != null )
							{
								if( clientCommandEvent != null )
									clientCommandEvent( sessionID, clientCommand);

								string serverResponse = "Command received: " + clientCommand;
								// send response
								SendData( serverResponse );

								if( serverResponseEvent != null )
									serverResponseEvent( sessionID, serverResponse);
							}
							else
							{
								if( errorEvent != null )
									errorEvent( new Exception( "Client command is null. connectedIP = " + connectedIP ) );
							}

							// Any read, even one that yields null, restarts the idle timer.
							lastActiveTime = Environment.TickCount;
						}
						else
						{
							// Idle time is only checked while no data is available, polling every
							// 30 ms.
							if( Environment.TickCount - lastActiveTime > 80000 )
							{
								SendData( "Session timeout, Server signing off\r\n");
								break;
							}
							System.Threading.Thread.Sleep( 30 );
						}
					} // while( true )
				}
				catch( Exception ex )
				{
					if( errorEvent != null )
						errorEvent( ex );
				}
				finally
				{
					if( clientConnectionClosedEvent != null )
						clientConnectionClosedEvent( this.sessionID );

					clientSocket.Close();
				}
			}
		#endregion
	} // class
}
