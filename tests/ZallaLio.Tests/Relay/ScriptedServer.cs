using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZallaLio.Tests.Relay
{
    /// <summary>
    /// A one-connection line server on 127.0.0.1 for client tests: sends a greeting, then
    /// answers each line with what the handler returns (nothing for "", closing for null), and
    /// records the lines it got.
    /// </summary>
    public sealed class ScriptedServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Thread thread;
        public readonly List<string> Received = new List<string>();

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public ScriptedServer(string greeting, Func<string, string> handler)
            : this(0, greeting, handler)
        {
        }

        public ScriptedServer(int port, string greeting, Func<string, string> handler)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            thread = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        writer.WriteLine(greeting);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (Received)
                                Received.Add(line);
                            string reply = handler(line);
                            if (reply == null)
                                break;
                            if (reply.Length > 0)
                                writer.Write(reply + "\r\n");
                        }
                    }
                }
                catch (IOException) { }
                catch (SocketException) { }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Stop();
            thread.Join(5000);
        }
    }
}
