/*
 * Wraps one blocking IPv4 TCP connection to an SMTP server for line-based exchange. A constructor
 * fixes the remote address and, optionally, a local one. Connect opens the socket, and InitiateSsl
 * can then layer TLS over it. From then on useSsl sends every write and read through the SslStream
 * instead of the raw socket. ReadLineFromSocket collects received bytes until they end in CRLF
 * with nothing more pending, or until it times out, and returns the text either way.
 * Encoding.Default converts text in both directions.
 */
using EvbeDex.ZallaLio.SmtpClient;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace EvbeDex.ZallaLio.SmtpClient
{
    public class ClientConnectionSync
    {
        private IPAddress localIP = null;
        private IPAddress remoteIP = null;
        private int remotePort;

        private int connectionId;
        private SslStream sslStream = null;
        private string serverIpStr = "";
        /// <summary>
        /// Passed to AuthenticateAsClient, so the server certificate is matched against this name,
        /// not against the IP.
        /// </summary>
        public string targetHostName = "";

        public Socket socket;

        /// <summary>
        /// Set only after a TLS handshake completes.
        /// </summary>
        public bool useSsl = false;

        public bool IsConnected
        {
            get
            {
                if (this.socket != null && this.socket.Connected == true)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Counts only bytes still in the socket buffer, so under TLS it misses data the SslStream
        /// has already decrypted.
        /// </summary>
        public bool Available
        {
            get
            {
                return this.socket != null && this.socket.Connected == true && this.socket.Available > 0;
            }
        }

        public ClientConnectionSync(string targetHostName, string remoteIpStr, int remotePort)
        {
            this.targetHostName = targetHostName;
            // IPAddress.Parse throws FormatException on malformed text, so a bad address fails
            // here rather than in Connect.
            this.remoteIP = IPAddress.Parse(remoteIpStr);
            this.remotePort = remotePort;
            this.serverIpStr = remoteIpStr;
        }

        public ClientConnectionSync(string targetHostName, string localIpStr, string remoteIpStr, int remotePort)
        {
            this.targetHostName = targetHostName;
            this.localIP = IPAddress.Parse(localIpStr);
            this.remoteIP = IPAddress.Parse(remoteIpStr);
            this.remotePort = remotePort;
            this.serverIpStr = remoteIpStr;
        }

        //#####################################################################
        public bool Connect(int connectionId)
        {
            this.connectionId = connectionId;

            try
            {
                IPEndPoint ep = new IPEndPoint(this.remoteIP, this.remotePort);

                // An IPv4-only socket, so an IPv6 remote address makes Connect throw; that
                // exception is caught and the method returns false.
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                                          ProtocolType.Tcp);

                if (this.localIP != null)
                {
                    // Port 0 lets the OS pick the source port while fixing the outgoing interface.
                    IPEndPoint localEp = new IPEndPoint(this.localIP, 0);
                    this.socket.Bind(localEp);
                }

                this.socket.Connect(ep);
            }
            catch
            {
            }

            // A failed Bind or Connect leaves the socket not connected, and a failed constructor
            // leaves no socket, so either failure returns false.
            if (this.socket == null)
                return false;

            return this.socket.Connected;

        }

        private static Boolean ValidateRemoteCertificate(
                 object sender,
                 X509Certificate certificate,
                 X509Chain chain,
                 SslPolicyErrors policyErrors)
        {
            // Accepts the certificate only if it has no name, chain or availability errors.
            return policyErrors == SslPolicyErrors.None;
        }

        public void InitiateSsl(bool validateAllCerts)
        {
            // A second call does nothing, so the handshake runs at most once per instance.
            if (sslStream != null)
                return;

            if (validateAllCerts)
                this.sslStream = new SslStream(new NetworkStream(this.socket), true, new RemoteCertificateValidationCallback(ValidateRemoteCertificate));
            else
                this.sslStream = new SslStream(new NetworkStream(this.socket));

            // Blocks until the handshake ends. If it throws, useSsl stays false but sslStream is
            // already set, so a later call returns early.
            this.sslStream.AuthenticateAsClient(this.targetHostName);

            this.useSsl = true;
        }

        public void Send(string sendText)
        {
            SendLine(sendText);
        }

        //##############################
        public void SendLine(string line)
        {
            // No line ending is added, so callers must include CRLF themselves.
            byte[] buf = System.Text.Encoding.Default.GetBytes(line);
            if (this.useSsl)
                this.sslStream.Write(buf);
            else
                this.socket.Send(buf);
        }

        //#####################################
        public void Close()
        {
            // The socket is closed only while it is still connected.
            if (this.socket != null && this.socket.Connected == true)
                this.socket.Close();

        }

        //################################
        public bool ReadLineFromSocket(int commandTimeOut,
                                       out string line,
                                       out int totalBytesReceived
                                      )
        {
            bool bReadLine = false;

            MemoryStream memStream = null;
            Byte[] b = null;
            Byte[] lineEndBytes = new Byte[2];

            totalBytesReceived = 0;
            line = null;
            string str = null;

            memStream = new MemoryStream();

            // Marks the time of the last received data, and is reset after each chunk, so the
            // timeout counts idle time, not total time.
            int ticks = System.Environment.TickCount;
            while (true)
            {
                // In TLS mode this branch is always taken, so waiting is done by the blocking read
                // and its ReadTimeout instead of the sleep loop.
                if (this.useSsl || this.socket.Available > 0)
                {
                    if (this.useSsl)
                    {
                        // A fixed 8192-byte buffer is used because Available does not give the
                        // decrypted size. The TLS stream may hold decrypted data that the socket
                        // no longer reports, so it is read directly with the command timeout.
                        b = new Byte[8192];
                        int cnt;
                        // A ReadTimeout of 0 is rejected, so Max turns 0 or a negative value into
                        // 1 ms.
                        this.sslStream.ReadTimeout = Math.Max(commandTimeOut, 1);
                        try
                        {
                            cnt = this.sslStream.Read(b, 0, 8192);
                        }
                        catch (IOException)
                        {
                            // A read timeout shows up as IOException and ends the loop with the
                            // bytes gathered so far, returning false.
                            break;
                        }
                        // A zero-byte read means the peer closed the stream.
                        if (cnt == 0)
                            break;
                        totalBytesReceived = totalBytesReceived + cnt;
                        memStream.Seek(0, SeekOrigin.End);
                        memStream.Write(b, 0, cnt);
                    }
                    else
                    {
                        // The buffer is sized to exactly the bytes pending, so one Receive drains
                        // them.
                        b = new Byte[this.socket.Available];

                        int cnt = this.socket.Receive(b);
                        totalBytesReceived = totalBytesReceived + cnt;
                        memStream.Seek(0, SeekOrigin.End);
                        memStream.Write(b, 0, cnt);
                    }


                    // Only the final two bytes are checked; an embedded CRLF does not end the
                    // read.
                    if (memStream.Length >= 2)
                    {
                        memStream.Position = memStream.Length - 2;

                        memStream.Read(lineEndBytes, 0, 2);
                        str = System.Text.Encoding.Default.GetString(lineEndBytes);

                        // For example, "250 OK\r\n" arriving with nothing further pending returns
                        // true. A multi-line reply whose first chunk ends in CRLF, with the rest
                        // not yet arrived, ends the read after that chunk.
                        if (this.socket.Available == 0 && str.IndexOf("\r\n") != -1)
                        {
                            bReadLine = true;
                            break;
                        }
                    }

                    ticks = System.Environment.TickCount;
                }
                else
                {
                    // With commandTimeOut 3000, the loop gives up once 3 seconds pass without new
                    // data, polling every 30 ms.
                    if (System.Environment.TickCount > (ticks + commandTimeOut))
                    {
                        break;
                    }
                    else
                        System.Threading.Thread.Sleep(30);
                }
            }

            // The text is returned even when no line ending was seen, so callers must check the
            // return value.
            line = System.Text.Encoding.Default.GetString(memStream.ToArray());
            return bReadLine;
        }


        private void SendData(byte[] bytes)
        {
            // Routes raw bytes the same way SendLine routes text.
            if (this.useSsl)
                this.sslStream.Write(bytes);
            else
                this.socket.Send(bytes);
        }
    }
}
