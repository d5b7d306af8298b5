/*
 * Base for a per-connection session that reads CRLF-terminated input and writes replies over
 * either the raw socket or an SSL stream, chosen by isSSL. The constructor copies the socket, logs
 * and SSL state from the settings and splits both endpoints into address and port. Subclasses
 * supply StartProcessing and ReportBandwidth, and the read and send helpers pass each byte count
 * to ReportBandwidth. A socket failure while sending sets disconnectedException, after which sends
 * are skipped. Banner text may carry #Name# or #Name:format# tokens, which are filled in from the
 * current connection and clock.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Security;
using System.Threading;
using System.Net.Sockets;

using EvbeDex;
using ZallaLio.Config;
using EvbeDex.DNS;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib
{
    public abstract class TcpSession
    {
        #region Initialization
        public ClientConnectionClosedHandler clientConnectionClosedEvent;
        public ClientConnectionOpenedHandler clientConnectionOpenedEvent;
        public ClientConnectionLoginHandler clientConnectionLoginEvent;
        public ClientCommandHandler clientCommandEvent;
        public ServerResponseHandler serverResponseEvent;
        public ErrorHandler errorEvent;
        protected Log log;
        protected Log msgIDLog;
        public string sessionID;
        public string connectedIP;
        public string localIP;
        public int localPort;
        public Socket clientSocket;
        public SslStream sslStream;
        public bool isSSL = false;
        public SSLSetting sslSetting;
        public ConvertToSSLDelegate convertToSSL;

        public TcpSession(TcpSessionSettings sessionSettings)
        {
            this.clientSocket = sessionSettings.ClientSocket;
            this.sessionID    = sessionSettings.SessionID;
            this.log = sessionSettings.Log;
            this.msgIDLog = sessionSettings.MessageIDLog;

            // Without a tcpItem, isSSL stays false and sslStream stays null, so all I/O uses the
            // raw socket.
            if (sessionSettings.tcpItem != null)
            {
                this.sslStream = sessionSettings.tcpItem.sslStream;
                this.isSSL = sessionSettings.tcpItem.isSSL;
            }

            this.connectedIP = this.clientSocket.RemoteEndPoint.ToString();

            // Cutting at the last colon also handles IPv6 endpoints, whose address is bracketed;
            // the brackets are trimmed once the port is removed.
            int portIndex = this.connectedIP.LastIndexOf(":");

            if (portIndex > -1)
            {
                this.connectedIP = this.connectedIP.Substring(0, portIndex).Trim('[', ']');
            }

            this.localIP = this.clientSocket.LocalEndPoint.ToString();
            portIndex = this.localIP.LastIndexOf(":");

            if (portIndex > -1)
            {
                try
                {
                    // A port that fails to parse is ignored, leaving localPort at 0.
                    this.localPort = int.Parse(this.localIP.Substring(portIndex + 1));
                }
                catch { }
                this.localIP = this.localIP.Substring(0, portIndex).Trim('[', ']');
            }

        }

        #endregion Initialization
        
        public virtual void StartAsyncProcessing()
        {
        }
        public abstract void StartProcessing();
        public virtual void EndAsyncProcessing()
        {
        }
        protected abstract void ReportBandwidth(int bandwidthUsage);
        /// <summary>
        /// Once SendData sets this after a SocketException, every later SendData call returns
        /// without sending.
        /// </summary>
        public bool disconnectedException = false;
        public virtual bool CheckAndPerformTimeOut()
        {
            return false;
        }

        public virtual bool WaitForCRLF()
        {
            return true; // Always true by default!
        }

        public virtual bool ProcessAsyncData(byte[] memStream)
        {
            return false;
        }

        protected void ReplaceBannerVariables(ref string banner, TcpSessionSettings sessionSettings)
        {
            // Selectively compute variables existing in the string
            if (banner.IndexOf('#') == -1) return;

            Mailman mailman = Mailman.Get();

            ReplaceBannerVariable(ref banner, "HostName", mailman.settings.GetHostName(sessionSettings.ClientSocket.LocalEndPoint));
            ReplaceBannerVariable(ref banner, "ConnectedIP", this.connectedIP);
            ReplaceBannerVariable(ref banner, "Time", DateTime.Now);
            ReplaceBannerVariable(ref banner, "UnixTime", DateTime.UtcNow.ToUnixTime().ToString());
            ReplaceBannerVariable(ref banner, "TimeUTC", DateTime.UtcNow);
        }

        private void ReplaceBannerVariable(ref string banner, string variableName, object value)
        {
            // The formatted form #Name:format# is tried first, and the plain #Name# form is
            // replaced only when none exists, so one call handles just one form. The colon keeps
            // #Time: from matching #TimeUTC:.
            int startPos = banner.IndexOfInvariant("#" + variableName + ":");
            if (startPos != -1)
            {
                int endPos = banner.IndexOf('#', startPos + 1);
                if (endPos != -1)
                {
                    // Skips the '#' and ':' around the name. In "Up #Time:HH:mm#", startPos is 3,
                    // so dataStart is 3+2+4=9 and the format is "HH:mm". The whole token
                    // "#Time:HH:mm#" is then replaced wherever it occurs. A format cannot contain
                    // '#', because the next '#' ends it.
                    int dataStart = startPos + 2 + variableName.Length;
                    string dataString = banner.Substring(dataStart, endPos - dataStart);
                    string tempBanner = banner.Substring(startPos, endPos - startPos + 1);
                    banner = banner.Replace(tempBanner, GetObjectValue(value, dataString));
                }
            }
            else
            {
                banner = banner.ReplaceInvariant("#" + variableName + "#", value.ToString());
            }
        }
        private string GetObjectValue(object o, string formatString)
        {
            // Strings come back unchanged, so a format given for HostName, ConnectedIP or UnixTime
            // is dropped; only DateTime values use it.
            if (o is string)
            {
                return o as string;
            }
            else if (o is DateTime)
            {
                return ((DateTime)o).ToString(formatString);
            }
            else
            {
                return o.ToString();
            }
        }

        // Set this delegate to automatically adjust the ssl session
        public delegate void ConvertToSSLDelegate(SSLSetting setting);

        /// <summary>
        /// Collects bytes until the data so far ends with CRLF, no data arrives for commandTimeOut
        /// milliseconds, or the SSL read fails or reaches end of stream. Everything collected,
        /// including the CRLF, becomes the line; a timeout with nothing received yields an empty
        /// string.
        /// </summary>
        internal void ReadLineFromSocket(int commandTimeOut, out string line)
        {
            MemoryStream ms = null;
            byte[] buffer = null;
            byte[] lfInBuffer = new byte[2];
            string lfTemp;
            int lastReceivedByteCount;
            int startTickCount;
            int totalBytes = 0;
            line = null;
            ms = new MemoryStream();
            startTickCount = Environment.TickCount;
            while (true)
            {
                if (isSSL || clientSocket.Available > 0)
                {
                    if (isSSL)
                    {
                        buffer = new byte[8192];
                        // The SSL read blocks, so its timeout replaces the polling below; Math.Max
                        // keeps it at least 1 ms, and a timeout surfaces as IOException, which
                        // ends the read.
                        sslStream.ReadTimeout = Math.Max(commandTimeOut, 1);
                        try
                        {
                            lastReceivedByteCount = sslStream.Read(buffer, 0, 8192);
                        }
                        catch (IOException)
                        {
                            break;
                        }
                        if (lastReceivedByteCount == 0) break;
                        totalBytes += lastReceivedByteCount;
                    }
                    else
                    {
                        buffer = new byte[clientSocket.Available];
                        lastReceivedByteCount = clientSocket.Receive(buffer);
                        totalBytes += lastReceivedByteCount;
                    }

                    // Seeks to the end so the write appends after the tail check below has moved
                    // the position.
                    ms.Seek(0, SeekOrigin.End);
                    ms.Write(buffer, 0, lastReceivedByteCount);
                    // Only the last two bytes are checked, so a CRLF followed by more bytes in the
                    // same chunk does not stop reading, and the result can hold several lines.
                    if (ms.Length >= 2)
                    {
                      ms.Position = ms.Length - 2;
                      ms.Read(lfInBuffer, 0, 2);
                      lfTemp = Encoding.Default.GetString(lfInBuffer);
                      if (lfTemp.IndexOf("\r\n") != -1) break;
                    }

                    // Resetting the start time makes commandTimeOut a limit on idle time since the
                    // last data, not on the whole read.
                    startTickCount = Environment.TickCount;
                }
                else if (Environment.TickCount > startTickCount + commandTimeOut)
                    break;
                else
                    Thread.Sleep(30);
            }

            line = Encoding.Default.GetString(ms.ToArray());
            ReportBandwidth(totalBytes);
        }

        protected void SendData(string dataStr)
        {
            byte[] bytes = Encoding.Default.GetBytes(dataStr);
            SendData(bytes);
        }

        protected void SendData(byte[] bytes)
        {
            if (disconnectedException) return;
            try
            {
                if (isSSL)
                {
                    sslStream.Write(bytes);
                    sslStream.Flush();
                }
                else
                {
                    clientSocket.Send(bytes);
                }
                // Reached only when the write did not throw, so failed sends report no bandwidth;
                // non-socket exceptions are swallowed without setting the flag.
                ReportBandwidth(bytes.Length);
            }
            catch (SocketException)
            {
                this.disconnectedException = true;
            }
            catch { }
        }
    }
}
