/*
 * Runs one spam check per client over the spamc protocol: Check picks an enabled server from the
 * shared list, ExternalCheck streams the message file to it and polls for the reply, and
 * ProcessResultText parses the reply into the result object. Server health lives on the shared
 * SpamAssassinServer entries: exceptions raise ConsecutiveFailures and can disable a server, a
 * parsed reply resets the count, and GetRandomServer re-enables servers once their down time
 * passes the timeout. Static connection counters are updated with Interlocked and are shared by
 * every client. The result object is the only output; callers read it after Check returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZallaLio.Config.Spam;
using EvbeDex.Events;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    /// <summary>
    /// Holds the outcome of one check. checkSucceeded becomes true only after both score and
    /// threshold parse, errored with errorText marks every failure path, and resultText carries
    /// either the raw server reply or an exception message with its stack trace.
    /// </summary>
    public class SpamAssassinResult
    {
        public bool checkSucceeded = false;
        public bool isSpam = false;
        public float score = 0;
        public float threshold = 0;
        public bool errored = false;
        public string resultText = "";
        public string server = "";
        public string[] failedChecks = new string[0];
        public string errorText = "";
    }

    /// <summary>
    /// Sends a stored message file to a randomly chosen enabled scoring server over the spamc
    /// protocol and parses the score.
    /// </summary>
    public class SpamAssassinClient
    {
        private static Mailman _mailman = null;
        /// <summary>
        /// The first access calls Mailman.Get and caches the instance in the static field, so later
        /// accesses across all clients reuse it.
        /// </summary>
        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Filled in by Check and the methods it calls; callers read it after Check returns.
        /// </summary>
        public SpamAssassinResult result = new SpamAssassinResult();
        /// <summary>
        /// Each client has its own Random, used only to pick among enabled servers.
        /// </summary>
        private Random randomNum = new Random();
        public string msgId;


        private string filePath;

        public SpamAssassinClient(string filePath)
        {
            this.filePath = filePath;
        }

        public void AddLog(string text)
        {
        }

        /// <summary>
        /// Rises only after the connection is made and the header sent, and falls in
        /// ExternalCheck's finally, so it counts checks currently talking to a server.
        /// </summary>
        private static int activeSpamAssassinConnections;
        public static int ActiveSpamAssassinConnections
        {
            get { return activeSpamAssassinConnections; }
        }
        private static int totalSpamAssassinConnections;
        public static int TotalSpamAssassinConnections
        {
            get { return totalSpamAssassinConnections; }
        }
        /// <summary>
        /// Rises only when ExternalCheck catches an exception; timeouts and unparsable replies do
        /// not count here.
        /// </summary>
        private static int totalSpamAssassinFailedConnections;		
		public static int TotalSpamAssassinFailedConnections
		{
			get { return totalSpamAssassinFailedConnections; }
		}

        /// <summary>
        /// Servers disabled for at least the timeout in minutes are re-enabled first. If none is
        /// enabled, Next(0) returns 0 and the index throws, so null is returned.
        /// </summary>
        public SpamAssassinServer GetRandomServer()
        {
            SpamAssassinServer sav;
            try
            {
                // Locking the list keeps the re-enable pass and the pick consistent among threads
                // that lock the same list object.
                lock (mailman.settings.SpamCheckSettings.spamAssassinServerList)
                {
                    mailman.settings.SpamCheckSettings.spamAssassinServerList.Each(sas => {
                        // Re-enable any servers that have been in the disabled state
                        // for longer than mailman.settings.spamCheckSpamAssassin.Timeout.
                        if ((DateTime.UtcNow - sas.downTime).TotalMinutes >= mailman.settings.spamCheckSpamAssassin.Timeout)
                            sas.Enabled = true;
                    });
                    List<SpamAssassinServer> enabledSpamAssassinServers = mailman.settings.SpamCheckSettings.spamAssassinServerList.Where(s => s.Enabled).ToList();
                    // The pick is uniform over enabled servers; with three enabled, Next(3) yields
                    // 0, 1 or 2.
                    sav = enabledSpamAssassinServers[randomNum.Next(enabledSpamAssassinServers.Count)];
                }
            }
            catch
            {
                sav = null;
            }
            return sav;
        }

        // Checks the e-mail message.
        public void Check()
        {
            AddLog("Begin Check()");
            // Called outside the try block because GetRandomServer catches its own errors and
            // returns null instead of throwing.
            SpamAssassinServer sav = GetRandomServer();
            try
            {
                // Both a null and a disabled server give the same error text and return before any
                // network work starts.
                if ((sav == null) || (!sav.Enabled))
                {
                    result.errored = true;
                    result.errorText = "No Spam Assassin servers available";
                    if (sav == null)
                        AddLog("Server is null.");
                    else
                        AddLog("Chose disabled server: " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort + ". Current Connections: " + sav.current + ". Consecutive failures: " + sav.ConsecutiveFailures);
                    return;
                }
                AddLog("Chose server: " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort + ". Current Connections: " + sav.current + ". Consecutive failures: " + sav.ConsecutiveFailures);
                
                // result.server is set before the check so that failures can still report which
                // server was used.
                sav.totalConnections++;
                result.server = sav.SpamAssassinIP + ":" + sav.SpamAssassinPort;

				AddLog("Performing external check");
                // Socket and reply errors are handled inside ExternalCheck, but an exception
                // thrown before its socket exists, such as from reading the file size or mapping
                // the log option, reaches the empty catch below and leaves errored and
                // checkSucceeded both false.
                ExternalCheck(sav);
				if (result.checkSucceeded)
				{
					AddLog("Check succeeded");
					// Only a parsed reply resets the count; timeouts and invalid replies leave it
					// unchanged.
					sav.ConsecutiveFailures = 0;
				}
				else
				{
					AddLog("Check Failed");
				}
            }
            catch 
            {
            }
			finally
			{
				if (sav != null)
				{
					// Runs on every path once a server was chosen, including the
					// no-server-available return.
					sav.current--;
				}
			}
        }

        private void ExternalCheck(SpamAssassinServer sav)
        {
            DateTime requestStart = DateTime.UtcNow;

            StringBuilder header = new StringBuilder();

            // The file size is read once here and used both for the Content-length header and for
            // the failure event.
            FileInfo fi = new FileInfo(filePath);
            // Runs before the socket is created, so an unmapped option throws out of ExternalCheck
            // rather than into its catch.
            string option = GetReportWordFromOption();
            
            // The Content-length header must equal the file size in bytes, since the server reads
            // exactly that much.
            header.AppendFormat("{0} SPAMC/1.2\r\n", option);
            header.AppendFormat("Content-length: {0}\r\n\r\n", fi.Length);

            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                AddLog("Creating socket: " + s.GetHashCode());
                bool activeIncremented = false;

                try
                {
                    // IPAddress.Parse throws on a host name, so the configured address must be an
                    // IP literal; otherwise the exception lands in the catch below and counts as a
                    // server failure.
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(sav.SpamAssassinIP), sav.SpamAssassinPort);
                    AddLog("Connecting to " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort);
                    s.Connect(ep);
                    s.Send(Encoding.ASCII.GetBytes(header.ToString()));

                    AddLog("Sending data");

                    // The flag makes sure the finally block decrements only when this call
                    // incremented the counter.
                    activeIncremented = true;
                    // Because the counters rise only after Connect and the header send succeed, a
                    // refused connection never counts as active or total.
                    Interlocked.Increment(ref activeSpamAssassinConnections);
                    Interlocked.Increment(ref totalSpamAssassinConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin New Connections");

                    // ReadBytes returns an empty array at end of file, which ends the loop; a
                    // 2500-byte file goes out as 1024, 1024 and 452 bytes.
                    using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                    {
                        byte[] msgByte = br.ReadBytes(1024);
                        while (msgByte.Length > 0)
                        {
                            s.Send(msgByte);
                            msgByte = br.ReadBytes(1024);
                        }
                        // Shutting down the send side signals the end of the message to the
                        // server.
                        s.Shutdown(SocketShutdown.Send);
                    }

                    AddLog("Data sent");

                    header = new StringBuilder();
                    string headerText = "";
                    // TickCount counts milliseconds, so CheckTimeout is compared here as a number
                    // of milliseconds.
                    int connectionTickCount = System.Environment.TickCount;
                    AddLog("Receiving data");

                    // Polls every 20 ms. The timeout counts from the last data received, not from
                    // the start of the request.
                    while (true)
                    {
                        if (s.Available > 0)
                        {
                            // The buffer is sized to whatever is waiting now, and the whole
                            // accumulated reply is parsed again after each read.
                            byte[] data = new byte[s.Available];
                            s.Receive(data);

                            header.Append(Encoding.ASCII.GetString(data));
                            headerText = header.ToString();

                            // A true return ends reading whether the reply parsed or not;
                            // result.checkSucceeded tells the two apart.
                            if (ProcessResultText(ref headerText))
                                break;

                            connectionTickCount = System.Environment.TickCount;
                        }
                        else
                        {
                            if (System.Environment.TickCount > connectionTickCount + mailman.settings.spamCheckSpamAssassin.CheckTimeout)
                            {
                                AddLog("Connection timed out");
								result.errorText = "Connection timed out";
								result.errored = true;
								// Leaves checkSucceeded false and ConsecutiveFailures unchanged;
								// the finally block still closes the socket and lowers the active
								// count, and the failed-connection counter is not raised.
								return;
                            }
                            Thread.Sleep(20);
                        }
                    }
                    AddLog("Spam Assassin (" + result.server + ") took: " + DateTime.UtcNow.Subtract(requestStart));

                    // The raw reply is kept even when ProcessResultText marked it invalid.
                    result.resultText = headerText;
                }
                catch (Exception e)
                {
					try
					{
						// Event reporting sits in its own try so that a failure here cannot skip
						// the failure bookkeeping that follows.
						var args = new List<EventArgument>();
						args.Add(new EventArgumentString("spamassassinip", sav.SpamAssassinIP));
						args.Add(new EventArgumentInt("spamassassinport", sav.SpamAssassinPort));
						args.Add(new EventArgumentString("spamassassinname", sav.SpamAssassinServerName));
						args.Add(new EventArgumentInt("consecutivefailures", sav.ConsecutiveFailures));
						args.Add(new EventArgumentString("filename", filePath));
						// Size is reported in whole kilobytes by integer division, so a 3000-byte
						// file reports 2.
						args.Add(new EventArgumentInt("filesize", (int)(fi.Length / 1024)));
						Mailman.Get().eventManager.FireEvent(10011, args);
					}
					catch
					{
					}
                    AddLog("Exception: " + e.ToString());
                    // With FailuresBeforeRestart at 3, the third consecutive exception disables
                    // the server and stamps its down time.
                    sav.ConsecutiveFailures++;
                    // After enough consecutive failures the server is disabled and timestamped,
                    // and GetRandomServer re-enables it after the timeout.
                    if (sav.ConsecutiveFailures >= mailman.settings.spamCheckSpamAssassin.FailuresBeforeRestart)
                    {
                        sav.Enabled = false;
                        sav.downTime = DateTime.UtcNow;
                    }
                    result.errored = true;
                    result.errorText = e.ToString();
                    result.resultText = e.Message + "\r\n" + e.StackTrace;
                    Interlocked.Increment(ref totalSpamAssassinFailedConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin Failed Connections");
                }
                finally
                {
                    // Shutdown errors, for example after the send side was already shut, are
                    // swallowed so the counter decrement below still runs.
                    try
                    {
                        AddLog("Closing Socket");
                        if (s != null)
                        {
                            s.Shutdown(SocketShutdown.Both);
                            s.Close();
                        }
                        else
                            AddLog("Socket is null, can't close");
                    }
                    catch
                    {
                    }
                    if (activeIncremented)
                        Interlocked.Decrement(ref activeSpamAssassinConnections);
                }
            }
        }

        private string GetReportWordFromOption()
        {
            // Maps the configured log detail to the spamc command word sent in the request line;
            // any other value throws.
            switch (mailman.settings.spamCheckSpamAssassin.HeaderLogOption)
            {
                case InternalSpamAssassinHeaderLogOption.Score:
                    return "CHECK";

                case InternalSpamAssassinHeaderLogOption.ScoreAndTestName:
                    return "SYMBOLS";

                case InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription:
                    return "REPORT";
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns false while more data is needed and true when finished, whether successful or
        /// not. The first line must be a status line with code 0.
        /// </summary>
        private bool ProcessResultText(ref string resultText)
        {
            AddLog("Attempting to process result");
            // Line endings are normalized so the reply splits the same way whether the server
            // sends CRLF or LF.
            string text = resultText.Replace("\r\n", "\n");
            string[] lines = text.Split('\n');
            // Until the first newline arrives the text splits into a single piece, so reading
            // continues; a status line followed by a newline already gives two pieces.
            if (lines.Length < 2)
            {
                AddLog("Result too short, waiting");
                return false;
            }

            text = lines[0];
            string[] codes = text.Split(' ');

            // The status line must have at least three space-separated pieces with "0" second, as
            // in "SPAMD/1.1 0 EX_OK"; any other code ends the check as an error without waiting
            // for more data.
            bool isSsc = codes.Length > 2 && codes[1] == "0";
            if (!isSsc)
            {
                AddLog("Invalid header: " + text);
                result.errored = true;
                result.errorText = "Invalid header: " + text;
                result.checkSucceeded = false;
                return true;
            }

            text = lines[1];
            codes = text.Split(' ');

            // Expects a line like "Spam: True ; 5.3 / 5.0", where piece 3 is the score and piece 5
            // the threshold.
            if (codes.Length < 6)
            {
                AddLog("Result too short, waiting for more data");
                result.checkSucceeded = false;
                return false;
            }

            try
            {
                // Invariant culture makes "5.3" parse the same on every machine locale; a piece
                // that is not a number ends the check as an error.
                result.score = float.Parse(codes[3], CultureInfo.InvariantCulture);
                result.threshold = float.Parse(codes[5], CultureInfo.InvariantCulture);
                AddLog("Parsed score. Score=" + result.score + ",Threshold=" + result.threshold);
            }
            catch (Exception e)
            {
                AddLog("Exception: " + e.ToString());
                result.errored = true;
                result.errorText = e.ToString();
                result.checkSucceeded = false;
                return true;
            }

            // A score equal to the threshold is not counted as spam here.
            result.isSpam = result.score > result.threshold;
            result.checkSucceeded = true;
            AddLog("Result processing complete");
            return true;
        }
    }
}
