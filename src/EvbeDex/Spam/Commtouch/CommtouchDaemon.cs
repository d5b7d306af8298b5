using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ZallaLio.Piping;

namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// The service's side of the anti-spam engine, which runs in the CyrenClient helper process.
    /// Commands go to the helper on "sm-pipe-out" (c01 connect, c05 ping, c10 scan); its replies
    /// come back on "sm-pipe-in" (s011 connected, s02 asks for the connection data, s05 ping,
    /// s10 verdict, e01/e10 errors).
    /// </summary>
    public class CommtouchDaemon
    {
        private const string HelperPipe = "sm-pipe-out";
        private const string ReplyPipe = "sm-pipe-in";
        private const string Separator = "~%!#~";

        public static CommtouchLicenseDetails LicenseDetails;

        private static readonly object instanceLock = new object();
        private static CommtouchDaemon instance;

        private readonly PipeServer server = new PipeServer();
        private readonly PipeClient client = new PipeClient();
        /// <summary>
        /// Replies being waited for, by key; a null value means not arrived yet.
        /// </summary>
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        private Process helper;

        public static CommtouchDaemon Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new CommtouchDaemon();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// True after the helper reported that the engine connected with the licence.
        /// </summary>
        public bool IsConnected { get; private set; }

        private CommtouchDaemon()
        {
            server.PipeMessage += Received;
            server.LogEvent += (text, notify) => Trace.TraceError("Commtouch: " + text);
            client.LogEvent += (text, notify) => Trace.TraceError("Commtouch: " + text);
            server.Listen(ReplyPipe);
        }

        /// <summary>
        /// Starts the helper unless one already answers a ping, then sends it the connection data
        /// from LicenseDetails. The helper answers s011 or e01 later.
        /// </summary>
        public void Reinitialize()
        {
            IsConnected = false;
            if (!Ping(2000))
            {
                StartHelper();
            }
            SendStartup();
        }

        /// <summary>
        /// Sends c05 with a fresh token and waits for the helper to relay it back as s05.
        /// </summary>
        public bool Ping(int timeout)
        {
            string token = Guid.NewGuid().ToString("N");
            return Request("s05" + token, "c05" + token, timeout) != null;
        }

        /// <summary>
        /// Sends a c10 scan request and waits for its s10 or e10 reply. Returns the reply's code
        /// followed by what comes after the message id, or null when none came in time.
        /// </summary>
        internal string Scan(string messageID, string addr, string clientName, string domain, string[] headers, string[] body, int timeout)
        {
            string request = "c10" + messageID + Separator + addr + Separator + clientName + Separator + domain + Separator
                + string.Join("|~-|", headers) + Separator + string.Join("|~-|", body);
            return Request(messageID, request, timeout);
        }

        private void StartHelper()
        {
            // A helper that is running but no longer answers is replaced.
            if (helper != null && !helper.HasExited)
            {
                helper.Kill();
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(folder, "CyrenClient.exe"));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.WorkingDirectory = folder;
            helper = Process.Start(info);
        }

        private void SendStartup()
        {
            if (LicenseDetails != null)
            {
                client.Send("c01" + LicenseDetails.ConnectionString, HelperPipe, 30000);
            }
        }

        private string Request(string key, string message, int timeout)
        {
            lock (replies)
            {
                replies[key] = null;
            }
            try
            {
                if (!client.Send(message, HelperPipe, timeout))
                {
                    return null;
                }
                DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
                lock (replies)
                {
                    while (replies[key] == null)
                    {
                        TimeSpan left = end - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            return null;
                        }
                        Monitor.Wait(replies, left);
                    }
                    return replies[key];
                }
            }
            finally
            {
                lock (replies)
                {
                    replies.Remove(key);
                }
            }
        }

        private void Answer(string key, string reply)
        {
            lock (replies)
            {
                if (replies.ContainsKey(key))
                {
                    replies[key] = reply;
                    Monitor.PulseAll(replies);
                }
            }
        }

        private void Received(string data)
        {
            if (data.Length < 3)
            {
                return;
            }
            string code = data.Substring(0, 3);
            string payload = data.Substring(3);
            int idEnd = payload.IndexOf(Separator);
            switch (code)
            {
                case "s01":
                    IsConnected = payload == "1";
                    break;
                case "s02":
                    SendStartup();
                    break;
                case "s05":
                    Answer(data, payload);
                    break;
                case "s10":
                case "e10":
                    if (idEnd > -1)
                    {
                        Answer(payload.Substring(0, idEnd), code + payload.Substring(idEnd + Separator.Length));
                    }
                    break;
                case "e01":
                    IsConnected = false;
                    Trace.TraceError("Commtouch: the engine did not connect: " + payload);
                    break;
                default:
                    Trace.TraceError("Commtouch: CyrenClient reported " + data);
                    break;
            }
        }
    }
}
