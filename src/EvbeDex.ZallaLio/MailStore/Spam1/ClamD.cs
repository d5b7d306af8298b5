/*
 * Asks a clamd daemon over TCP whether a message file contains a virus and records the verdict in
 * a ClamDResult. CheckScan sends a SCAN command with the file path. CheckStream asks for a data
 * port, sends the file's bytes to it, and reads the verdict on the command socket. Address, port,
 * timeout and restart threshold come from the Mailman settings. A static failure counter, shared
 * by all clients, calls restartDelegate when it reaches the threshold.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeDex.Events;

#endregion

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    /// <summary>
    /// checkSucceeded becomes true only when a reply parses as OK or FOUND. errored and errorText
    /// are set when an exception is caught.
    /// </summary>
    public class ClamDResult
    {
        public bool checkSucceeded = false;
        public string resultText = "";
        public bool virus = false;
        public string virusName = "";
        public bool errored = false;
        public string errorText = "";
    }

    public class ClamDClient
    {
        public delegate void RestartDelegate();

        /// <summary>
        /// Static cache of Mailman.Get(), fetched on first use and shared by all clients.
        /// </summary>
        private static Mailman _mailman = null;

        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }

                return _mailman;
            }
        }

        public static RestartDelegate restartDelegate;
        public ClamDResult result = new ClamDResult();

        private string filePath = "";
        /// <summary>
        /// Static, so failures from every client add to one count. A successful check or a restart
        /// sets it back to 0.
        /// </summary>
        public static int consecutiveFailures = 0;

        public ClamDClient(string filePath)
        {
            this.filePath = filePath;
        }

        private void RestartLocalServer()
        {
            if (restartDelegate != null)
            {
                restartDelegate();
            }

            // The count resets even when no restart delegate is set.
            consecutiveFailures = 0;
        }

        /// <summary>
        /// Every path returns true, so the read loops stop after the first chunk they receive. The
        /// verdict is read from character 8 on, the text after a leading "stream: ". "stream: Foo
        /// FOUND" sets virus and virusName "Foo". Any other reply, such as an error line, leaves
        /// the result unchanged.
        /// </summary>
        public bool ProcessStreamResultText(ref string resultText)
        {
            try
            {
                int i = resultText.IndexOf("stream: ");
                if (i == -1)
                    return true;

                string tmpText = resultText.Substring(8).Trim();
                if (tmpText.ToUpperInvariant() == "OK")
                {
                    //No virus or failure found
                    result.checkSucceeded = true;
                    result.virus = false;

                    return true;
                }
                else if (tmpText.ToUpperInvariant().EndsWith(" FOUND"))
                {
                    result.checkSucceeded = true;
                    string[] tempSplit = tmpText.Split(' ');
                    result.virusName = tempSplit[0];
                    result.virus = true;

                    return true;
                }
            }
            catch (Exception Ex)
            {
                result.errored = true;
                result.errorText = Ex.ToString();
            }

            return true;
        }

        /// <summary>
        /// The verdict is the text after the first ".eml: ". For "/q/m.eml: OK" it is "OK". For
        /// "... Foo FOUND" the first space-separated token, "Foo", becomes the virus name. This
        /// method also returns true on every path.
        /// </summary>
        public bool ProcessResultText(ref string resultText)
        {
            try
            {
                int i = resultText.IndexOf(".eml: ");
                if (i == -1)
                    return true;

                string tmpText = resultText.Substring(i + 6).Trim();
                if (tmpText.ToUpperInvariant() == "OK")
                {
                    //No virus or failure found
                    result.checkSucceeded = true;
                    result.virus = false;

                    return true;
                }
                else if (tmpText.ToUpperInvariant().EndsWith(" FOUND"))
                {
                    result.checkSucceeded = true;
                    string[] tempSplit = tmpText.Split(' ');
                    result.virusName = tempSplit[0];
                    result.virus = true;

                    return true;
                }
            }
            catch (Exception Ex)
            {
                result.errored = true;
                result.errorText = Ex.ToString();
            }

            return true;
        }

        public void CheckScan()
        {
            StringBuilder tmpBuilder = new StringBuilder();
            // In SCAN mode clamd opens the file by this path itself, so the path has to be
            // reachable from where clamd runs.
            tmpBuilder.AppendFormat("SCAN {0}\n", filePath);

            using (Socket clamSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    IPEndPoint remoteHost = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamD.IP),
                        mailman.settings.spamCheckClamD.Port);
                    clamSocket.Connect(remoteHost);

                    // This branch records a failure and may trigger a restart, but returns without
                    // setting errored.
                    if (!clamSocket.Connected)
                    {
                        consecutiveFailures++;
                        if (consecutiveFailures >= mailman.settings.spamCheckClamD.FailuresBeforeRestart)
                        {
                            RestartLocalServer();
                        }

                        result.checkSucceeded = false;
                        return;
                    }

                    clamSocket.Send(Encoding.ASCII.GetBytes(tmpBuilder.ToString()));

                    tmpBuilder = new StringBuilder();

                    // The timeout timer restarts whenever data arrives, and polling happens every
                    // 20 ms. Timeout is compared with TickCount in milliseconds: with 30000, 30
                    // seconds of silence throws.
                    int timeStart = Environment.TickCount;
                    while (clamSocket.Connected)
                    {
                        if (clamSocket.Available > 0)
                        {
                            byte[] resultBytes = new byte[clamSocket.Available];
                            clamSocket.Receive(resultBytes);

                            tmpBuilder.Append(Encoding.ASCII.GetString(resultBytes));

                            string resultCheck = tmpBuilder.ToString();
                            if (ProcessResultText(ref resultCheck) || resultCheck.Length > 0)
                                break;
                            
                            timeStart = System.Environment.TickCount;
                        }
                        else if (System.Environment.TickCount > (timeStart + mailman.settings.spamCheckClamD.Timeout))
                        {
                            throw new Exception("ClamD connection timed out");
                        }
                        else
                        {
                            Thread.Sleep(20);
                        }
                    }

                    clamSocket.Close();
                    // A completed check clears the shared failure count.
                    consecutiveFailures = 0;
                }
                catch (Exception E)
                {
                    // The event carries the failure count as it was before this failure, and the
                    // size in whole kilobytes: 2500 bytes gives 2. Errors while firing are
                    // swallowed so that the scan error is still recorded.
                    try
                    {   // Attempt to fire event
                        FileInfo fi = new FileInfo(filePath);
                        List<EventArgument> args = new List<EventArgument>();
                        args.Add(new EventArgumentString("clamip", mailman.settings.spamCheckClamD.IP));
                        args.Add(new EventArgumentInt("clamport", mailman.settings.spamCheckClamD.Port));
                        args.Add(new EventArgumentInt("consecutivefailures", consecutiveFailures));
                        args.Add(new EventArgumentString("filename", filePath));
                        args.Add(new EventArgumentInt("filesize", (int)(fi.Length / 1024)));
                        Mailman.Get().eventManager.FireEvent((int)EventId.MailStoreClamdError, args);
                    }
                    catch { }

                    consecutiveFailures++;
                    if (consecutiveFailures >= mailman.settings.spamCheckClamD.FailuresBeforeRestart)
                    {
                        RestartLocalServer();
                    }

                    result.errored = true;
                    result.errorText = E.ToString();
                }
                finally
                {
                    try
                    {
                        if (clamSocket != null)
                            clamSocket.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CheckScan, a failure here is recorded in result and reported as an event, but it
        /// neither increments consecutiveFailures nor triggers a restart.
        /// </summary>
        public void CheckStream()
        {
            StringBuilder tmpBuilder = new StringBuilder();
            // The first timeout is measured from here, so connecting also counts toward it.
            int timeStart = System.Environment.TickCount;
            string resultCheck;
            int socketPort = 0;

            using (Socket clamSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    IPEndPoint remoteHost = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamD.IP),
                        mailman.settings.spamCheckClamD.Port);
                    clamSocket.Connect(remoteHost);

                    clamSocket.Send(Encoding.ASCII.GetBytes("STREAM"));

                    while (true)
                    {
                        if (clamSocket.Available > 0)
                        {
                            byte[] resultBytes = new byte[clamSocket.Available];
                            clamSocket.Receive(resultBytes);

                            tmpBuilder.Append(Encoding.ASCII.GetString(resultBytes));

                            resultCheck = tmpBuilder.ToString();

                            // Expects the whole port reply in one read. It drops the first five
                            // characters and the last one: "PORT 1234\n" gives "1234".
                            resultCheck = resultCheck.Substring(5, resultCheck.Length - 6);

                            socketPort = int.Parse(resultCheck);

                            break;
                        }
                        else if (System.Environment.TickCount > (timeStart + mailman.settings.spamCheckClamD.Timeout))
                        {
                            throw new Exception("ClamD connection timed out");
                        }
                        else
                        {
                            Thread.Sleep(20);
                        }
                    }

                    using (Socket clamStreamSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        try
                        {
                            // The data connection goes to the same address on the port clamd
                            // announced. The file is sent in 1024-byte blocks.
                            remoteHost = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamD.IP), socketPort);
                            clamStreamSocket.Connect(remoteHost);

                            using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                            {
                                byte[] data = br.ReadBytes(1024);
                                while (data.Length > 0)
                                {
                                    clamStreamSocket.Send(data);
                                    data = br.ReadBytes(1024);
                                }
                                // Shutting down the send side tells clamd that the stream has
                                // ended, so it can report a verdict.
                                clamStreamSocket.Shutdown(SocketShutdown.Send);
                            }
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            // Errors while sending are passed on, and no verdict is then awaited
                            // on the command socket.
                            if (clamStreamSocket != null)
                                clamStreamSocket.Close();
                        }
                    }

                    tmpBuilder = new StringBuilder();

                    while (true)
                    {
                        if (clamSocket.Available > 0)
                        {
                            byte[] resultBytes = new byte[clamSocket.Available];
                            clamSocket.Receive(resultBytes);

                            tmpBuilder.Append(Encoding.ASCII.GetString(resultBytes));

                            resultCheck = tmpBuilder.ToString();
                            // The verdict arrives on the original command socket, not on the data
                            // socket.
                            if (ProcessStreamResultText(ref resultCheck) || resultCheck.Length > 0)
                                break;

                            timeStart = Environment.TickCount;
                        }
                        else if (Environment.TickCount > (timeStart + mailman.settings.spamCheckClamD.Timeout))
                        {
                            throw new Exception("ClamD connection timed out");
                        }
                        else
                        {
                            Thread.Sleep(20);
                        }
                    }

                    clamSocket.Close();
                    consecutiveFailures = 0;
                }
                catch (Exception E)
                {
                    try
                    {   // Attempt to fire event
                        FileInfo fi = new FileInfo(filePath);
                        List<EventArgument> args = new List<EventArgument>();
                        args.Add(new EventArgumentString("clamip", mailman.settings.spamCheckClamD.IP));
                        args.Add(new EventArgumentInt("clamport", mailman.settings.spamCheckClamD.Port));
                        args.Add(new EventArgumentInt("consecutivefailures", consecutiveFailures));
                        args.Add(new EventArgumentString("filename", filePath));
                        args.Add(new EventArgumentInt("filesize", (int) (fi.Length/1024)));
                        Mailman.Get().eventManager.FireEvent((int) EventId.MailStoreClamdError, args);
                    }
                    catch
                    {
                    }

                    result.errored = true;
                    result.errorText = E.ToString();
                }
                finally
                {
                    if (clamSocket != null)
                        clamSocket.Close();
                }
            }
        }
    }
}
