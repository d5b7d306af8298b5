/*
 * Runs one LDAP client connection. StartProcessing drives ProcessMessageLoop, which polls the
 * socket and adds each read to bytes left over from earlier reads. CompleteMessagesLength then
 * cuts off the whole BER messages, which pass through a ClientMessageQueue to an LdapSwitchboard;
 * any response data is sent back. The loop ends when the command idle limit or the session limit
 * from the extra settings runs out, or when an AbortException escapes. An AbortException is logged
 * at Detailed level and other failures at Exception level; in every case the socket is closed and
 * the closed event raised.
 */
using System;
using System.Net.Sockets;

namespace TcpServerLib.LDAP
{
    /// <summary>
    /// An LDAP session.
    /// </summary>
    class Session : TcpSession
    {
        /// <summary>
        /// Shared format for the command and response events: the current time, then the event
        /// text.
        /// </summary>
        const string ReportTemplate = "Time: {0}; Event: {1}";
        ExtraSessionSettings _settings;

        public Session( TcpSessionSettings sessionSettings, ExtraSessionSettings extraSettings )
            : base( sessionSettings )
        {
            _settings = extraSettings;
        }

        protected override void ReportBandwidth( int bandwidthUsage )
        {}

        public override void StartProcessing()
        {
            try
            {
                ProcessMessageLoop();
            }
            catch( AbortException ae )
            {
                Utilities.Debugging.ToOutputWindow( "Session; error: " + ae );
                LogError( ae, global::ZallaLio.Config.Logging.LogLevels.Detailed );
            }
            catch( Exception ex )
            {
                Utilities.Debugging.ToOutputWindow( ex );
                LogError( ex );
            }
            finally
            {
                clientSocket.Close();
                clientConnectionClosedEvent( sessionID );
            }
        }

        void ProcessMessageLoop()
        {
            clientCommandEvent( sessionID, string.Format( ReportTemplate, System.DateTime.Now.ToString(), connectedIP ) );

            // Both limits are measured as TickCount differences: sessionStart never moves, while
            // lastActive is reset on every read.
            int sessionStart = Environment.TickCount;
            int lastActive = sessionStart;
            LdapSwitchboard switchboard = new LdapSwitchboard( this );
            // Holds the start of a message whose bytes have not all arrived, carried over to the
            // next read.
            byte[] pending = new byte[ 0 ];

            // Keep reading and processing client requests until either our session limit is up or
            // our command limit is up...
            while( Environment.TickCount - lastActive < _settings.msCommandTimeout &&
                   Environment.TickCount - sessionStart < _settings.msSessionTimeout )
            {
                // Make sure we have data to process...
                if( clientSocket.Available == 0 )
                {
                    // An idle poll does not touch lastActive, so waiting here counts against the
                    // command timeout.
                    System.Threading.Thread.Sleep( 10 );
                    continue;
                }

                // Update activity time...
                lastActive = Environment.TickCount;

                // Read socket...
                byte[] data = ReadFromSocket();
                // One read can hold several LDAP messages, or part of one; partial messages wait in
                // pending and the queue below splits the complete ones.
                Utilities.Debugging.ToOutputWindow( "Session; received bytes: " + data.Length );

                // Build queue of messages contained in the data we read...
                byte[] buffer = new byte[ pending.Length + data.Length ];
                Buffer.BlockCopy( pending, 0, buffer, 0, pending.Length );
                Buffer.BlockCopy( data, 0, buffer, pending.Length, data.Length );
                // Say the buffer holds 10 bytes that start with 0x30 0x05 followed by 5 content
                // bytes. That message ends at 7, so complete is 7 and pending keeps the last 3
                // bytes.
                int complete = CompleteMessagesLength( buffer );
                pending = new byte[ buffer.Length - complete ];
                Buffer.BlockCopy( buffer, complete, pending, 0, pending.Length );
                // Nothing whole has arrived yet; the bytes wait in pending until more data comes.
                if( complete == 0 )
                    continue;
                byte[] messages = new byte[ complete ];
                Buffer.BlockCopy( buffer, 0, messages, 0, complete );
                ClientMessageQueue queue = new ClientMessageQueue( messages );

                // Process messages...
                while( !queue.Empty )
                {
                    try
                    {
                        ClientMessage cm = queue.GetNext();
                        clientCommandEvent( sessionID, string.Format( ReportTemplate, System.DateTime.Now.ToString(), cm.AppID.Application.ToString() ) );

                        // Carry out client's request and respond...
                        ServerMessage response = switchboard.Process( cm );
                        // A response with null Data sends nothing but is still reported through
                        // serverResponseEvent.
                        if( clientSocket.Connected && response.Data != null )
                            SendData( response.Data );

                        serverResponseEvent( sessionID, string.Format( ReportTemplate, System.DateTime.Now.ToString(), response.ResponseApplication.ToString() ) );

                        Utilities.Debugging.ToOutputWindow( "Processed " +
                                                            switchboard.LastProcessedApplication +
                                                            "; responded with " +
                                                            ((response.Data == null) ? 0 : response.Data.Length) +
                                                            " bytes." );
                    }
                    catch( AbortException )
                    {
                        // Rethrowing lets an abort end the whole session in StartProcessing. Other
                        // errors are only logged, and the next message in the queue is still
                        // processed.
                        throw;
                    }
                    catch( Exception ex )
                    {
                        Utilities.Debugging.ToOutputWindow( "Session; error: " + ex );
                        LogError( ex );
                    }
                }
            }
        }

        byte[] ReadFromSocket()
        {
            byte[] b = new byte[ clientSocket.Available ];
            clientSocket.Receive( b );
            return b;
        }

        // The length of the whole messages at the start of buffer: each a tag, a length read as the
        // queue reads it, and that much content. A message whose length bytes or content have not
        // all arrived yet waits for the next read.
        static int CompleteMessagesLength( byte[] buffer )
        {
            int offset = 0;
            while( offset + 1 < buffer.Length )
            {
                // A length byte below 0x80 is the short form and has no extra bytes. Otherwise its
                // low 7 bits count the length bytes that follow.
                int lengthBytes = buffer[ offset + 1 ] < 0x80 ? 0 : buffer[ offset + 1 ] & 0x7F;
                // Stops when the tag or the length bytes are cut off. Counts above 4 skip this
                // check and go straight to DataLength.
                if( lengthBytes <= 4 && offset + 1 + lengthBytes >= buffer.Length )
                    break;
                BER.DataLength length = new BER.DataLength( buffer, offset + 1 );
                // DataLength.Bytes covers every length byte, so for 0x30 0x82 0x01 0x00 at offset
                // 0 the end is 0 + 1 + 3 + 256 = 260. The sum is done in long so a large length
                // cannot overflow int.
                long end = offset + 1L + length.Bytes.Length + length.Value;
                if( end > buffer.Length )
                    break;
                offset = (int)end;
            }
            // The start of the first incomplete message, or 0 when no message is whole.
            return offset;
        }

        internal void LogError( Exception ex, global::ZallaLio.Config.Logging.LogLevels level )
        {
            string msg;
            // This is an exact type match, so a class derived from SocketException falls through
            // to the ToString branch.
            if( ex.GetType() == typeof( SocketException ) )
            {
                SocketException sex = ex as SocketException;
                int errCode = sex.ErrorCode;

                // Error code 10053 gets a plain message; any other socket error code is included
                // in the text.
                if( errCode == 10053 )
                    msg = "Client disconnected.";
                else
                    msg = "Client disconnected (" + sex.ErrorCode + ")";
            }
            else if( ex is AbortException )
                msg = ex.Message;
            else
                msg = ex.ToString();

            // The socket hash code tags each line so entries from parallel sessions can be told
            // apart.
            log.Add( "[" + clientSocket.GetHashCode() + "] " + "Exception: " + msg, level );
        }

        internal void LogDebug( string message )
        {
            // Unlike LogError, this checks log for null before writing.
            if( log != null )
                log.Add( "[" + clientSocket.GetHashCode() + "] " + message, global::ZallaLio.Config.Logging.LogLevels.Detailed );
        }

        internal void LogError( Exception ex )
        {
            // Errors default to Exception; client aborts use Detailed.
            LogError( ex, global::ZallaLio.Config.Logging.LogLevels.Exception );
        }
    }
}
