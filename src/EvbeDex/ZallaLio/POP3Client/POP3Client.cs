using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.ZallaLio.POP3Client
{
    /// <summary>
    /// Downloads the messages of one POP3 account into .eml files of a folder. Messages are
    /// deleted from the server after download unless they are to stay there; then the UIDL file
    /// keeps them from being downloaded twice.
    /// </summary>
    public class POP3Client
    {
        public event LogDelegate logEvent;
        public event EventHandler MessageDownloaded;

        public static int timeout = 30000;

        private readonly POP3ClientAccountSettings settings;
        private readonly string downloadPath;
        private TcpClient tcpClient;
        private Stream stream;
        private StreamReader reader;
        private PopCommandType lastCommand = PopCommandType.None;
        private PopSessionCompletionStatus completionStatus = PopSessionCompletionStatus.Unknown;

        public bool Success
        {
            get { return completionStatus == PopSessionCompletionStatus.Success; }
        }

        public PopSessionCompletionStatus CompletionStatus
        {
            get { return completionStatus; }
        }

        public POP3Client(POP3ClientAccountSettings settings, string downloadPath)
        {
            this.settings = settings;
            this.downloadPath = downloadPath;
        }

        public void DoPOPRetrieval()
        {
            completionStatus = PopSessionCompletionStatus.Unknown;
            try
            {
                if (!Connect())
                {
                    completionStatus = PopSessionCompletionStatus.ConnectionFailed;
                    return;
                }

                string greeting = ReadLine();
                if (!IsOk(greeting) || !Login(greeting))
                {
                    completionStatus = PopSessionCompletionStatus.LoginFailed;
                    return;
                }

                Dictionary<int, string> uidls = ListUidls();
                HashSet<string> downloaded = LoadUidls();
                HashSet<string> keep = new HashSet<string>();

                foreach (KeyValuePair<int, string> message in uidls)
                {
                    if (settings.leaveMailOnServer && downloaded.Contains(message.Value))
                    {
                        keep.Add(message.Value);
                        continue;
                    }

                    DownloadMessage(message.Key);
                    if (MessageDownloaded != null)
                        MessageDownloaded(this, EventArgs.Empty);

                    if (settings.leaveMailOnServer)
                        keep.Add(message.Value);
                    else if (!IsOk(SendCommand(PopCommandType.Dele, "DELE " + message.Key)))
                        throw new IOException("DELE " + message.Key + " failed");
                }

                if (settings.leaveMailOnServer)
                    SaveUidls(keep);

                SendCommand(PopCommandType.Quit, "QUIT");
                completionStatus = PopSessionCompletionStatus.Success;
            }
            catch (IOException ex)
            {
                Log("POP3 session with " + settings.serverAddress + " ended: " + ex.Message);
                completionStatus = PopSessionCompletionStatus.TimeOut;
            }
            catch (Exception ex)
            {
                Log("POP3 session with " + settings.serverAddress + " failed: " + ex.Message);
                completionStatus = PopSessionCompletionStatus.Exception;
            }
            finally
            {
                if (tcpClient != null)
                    tcpClient.Close();
                tcpClient = null;
            }
        }

        /// <summary>
        /// Whether the server can be reached and accepts the login.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                if (!Connect())
                    return false;
                string greeting = ReadLine();
                bool ok = IsOk(greeting) && Login(greeting);
                SendCommand(PopCommandType.Quit, "QUIT");
                return ok;
            }
            catch (Exception ex)
            {
                Log("POP3 test of " + settings.serverAddress + " failed: " + ex.Message);
                return false;
            }
            finally
            {
                if (tcpClient != null)
                    tcpClient.Close();
                tcpClient = null;
            }
        }

        private bool Connect()
        {
            try
            {
                tcpClient = new TcpClient();
                tcpClient.ReceiveTimeout = timeout;
                tcpClient.SendTimeout = timeout;
                tcpClient.Connect(settings.serverAddress, settings.serverPort);
                stream = tcpClient.GetStream();
                if (settings.useSSL)
                {
                    // Retrieval accounts often use self-signed certificates, so any is accepted.
                    SslStream ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => true);
                    ssl.AuthenticateAsClient(settings.serverAddress);
                    stream = ssl;
                }
                reader = new StreamReader(stream, Encoding.Default);
                Log("Connected to " + settings.serverAddress + ":" + settings.serverPort);
                return true;
            }
            catch (Exception ex)
            {
                Log("Failed to connect to " + settings.serverAddress + ":" + settings.serverPort + ": " + ex.Message);
                return false;
            }
        }

        private bool Login(string greeting)
        {
            if (settings.useAPOP)
            {
                int start = greeting.IndexOf('<');
                int end = greeting.IndexOf('>', start == -1 ? 0 : start);
                if (start == -1 || end == -1)
                {
                    Log("The server offers no APOP timestamp");
                    return false;
                }
                string digest = Md5Hex(greeting.Substring(start, end - start + 1) + settings.password);
                return IsOk(SendCommand(PopCommandType.Apop, "APOP " + settings.userName + " " + digest));
            }

            return IsOk(SendCommand(PopCommandType.User, "USER " + settings.userName))
                && IsOk(SendCommand(PopCommandType.Pass, "PASS " + settings.password));
        }

        private Dictionary<int, string> ListUidls()
        {
            Dictionary<int, string> uidls = new Dictionary<int, string>();
            if (!IsOk(SendCommand(PopCommandType.Uidl, "UIDL")))
                throw new Exception("UIDL failed");
            foreach (string line in ReadMultiLine())
            {
                string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2)
                    uidls[int.Parse(parts[0])] = parts[1];
            }
            return uidls;
        }

        private void DownloadMessage(int number)
        {
            if (!IsOk(SendCommand(PopCommandType.Retr, "RETR " + number)))
                throw new Exception("RETR " + number + " failed");

            string filePath = Path.Combine(downloadPath, Guid.NewGuid().ToString("N") + ".eml");
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.Default))
            {
                foreach (string line in ReadMultiLine())
                    writer.Write(line + "\r\n");
            }
        }

        private HashSet<string> LoadUidls()
        {
            HashSet<string> uidls = new HashSet<string>();
            if (settings.uidlPath.Length > 0 && File.Exists(settings.uidlPath))
            {
                foreach (string line in File.ReadAllLines(settings.uidlPath))
                {
                    if (line.Trim().Length > 0)
                        uidls.Add(line.Trim());
                }
            }
            return uidls;
        }

        private void SaveUidls(HashSet<string> uidls)
        {
            if (settings.uidlPath.Length > 0)
                File.WriteAllLines(settings.uidlPath, new List<string>(uidls).ToArray());
        }

        private string SendCommand(PopCommandType command, string line)
        {
            lastCommand = command;
            byte[] bytes = Encoding.Default.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            return ReadLine();
        }

        /// <summary>
        /// The lines of a multi-line answer up to the closing ".", with dot-stuffing undone.
        /// </summary>
        private List<string> ReadMultiLine()
        {
            List<string> lines = new List<string>();
            string line;
            while ((line = ReadLine()) != ".")
                lines.Add(line.StartsWith("..") ? line.Substring(1) : line);
            return lines;
        }

        private string ReadLine()
        {
            string line = reader.ReadLine();
            if (line == null)
                throw new IOException("connection closed after " + lastCommand);
            return line;
        }

        private static bool IsOk(string reply)
        {
            return reply.StartsWith("+OK");
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.Default.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        private void Log(string text)
        {
            if (logEvent != null)
                logEvent(text);
        }
    }
}
