/*
 * Runs a console sub-process that takes commands from a parent service over named pipes, scans
 * mail messages with the Commtouch engine and pipes the verdicts back. Main starts a foreground
 * Idle thread, which registers the pipe listener on "sm-pipe-out" and then ticks every 100 ms,
 * watching for the "MailService" process and flushing the log. Each "c10" request gets its own
 * scan thread registered with TrackedThread, whose monitor loop aborts scans older than
 * MaxSecondsToSpendChecking and counts them in BadResults. More than two bad results makes scans
 * answer without the engine and starts a five-minute delayed exit. Settings persist in
 * SubProcessConfig.xml beside the executable, guarded by ConfigLockObj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Commtouch;
using System.Xml;
using System.Reflection;
using PipeClient = ZallaLio.Piping.PipeClient;
using PipeServer = ZallaLio.Piping.PipeServer;

using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Logging;

using System.Diagnostics;
using System.Threading.Tasks;

namespace CyrenClient
{
	/// <summary>
	/// Mixes per-instance engine state and test switches with static state that TrackedThread also
	/// reads and writes: BadResults, SoftShutdown, the pipes and the log.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Serializes LoadSubProcessConfig and SaveSubProcessConfig so the XML file is never read
		/// and written at the same time.
		/// </summary>
		private readonly object ConfigLockObj = new object();

		public Program()
		{
		}

		/// <summary>
		/// Reinitialized on each "c01" request from the connection string stored in
		/// CommtouchDaemon.connectionString.
		/// </summary>
		public CommtouchDaemon cyren = new CommtouchDaemon();
		/// <summary>
		/// Idle turns on inbound spam, outbound spam and virus scanning here, and every
		/// ProcessMessage call passes these settings.
		/// </summary>
		CommtouchSettings ctsettings = new CommtouchSettings();
		Random rand = new Random();
		Commtouch.CommtouchClientInterface commtouch = new Commtouch.CommtouchClientInterface();
		
		
		/// <summary>
		/// Static so static members such as ReportError can send; every outgoing message targets
		/// "sm-pipe-in".
		/// </summary>
		static PipeClient pc = new PipeClient();
		static PipeServer ps = new PipeServer();
		
		/// <summary>
		/// Timed-out scans increment this, and a clean result resets it to 0; a value above 2 puts
		/// scanning into skip mode.
		/// </summary>
		public static int BadResults = 0;
		/// <summary>
		/// Set when the delayed shutdown task starts, so concurrent timeouts start only one.
		/// </summary>
		public static bool SoftShutdown = false;

		/// <summary>
		/// Seconds between checks that MailService is running; each check takes 10 ticks of 100 ms
		/// per unit.
		/// </summary>
		private static int CheckZallaLioRunning = 20;
		/// <summary>
		/// Seconds between log flushes, counted in the same 100 ms ticks.
		/// </summary>
		private static int WriteLogCacheTiming = 4;

		public static int MaxSecondsToSpendChecking = 5;

		private static StringBuilder logCache;				// The Sub-Process Logging Cache
		static readonly object logCacheObj = new object();	// Object used for logging to SM and local log file

		public static bool logging = false;
		/// <summary>
		/// Volatile because Idle reads it on its own thread while Main and the pipe handler set it.
		/// </summary>
		volatile bool _stopped;

		#region Testing Bools

		/// <summary>
		/// fakeResults returns random levels, fakeError fails the next scan once, and sleepTest
		/// stalls scans so the timeout path runs.
		/// </summary>
		public bool fakeResults = false;
		public bool fakeError = false;
		public bool logMemory = false;
		public bool debugMode = false;
		public bool sleepTest = false;
		public bool dontInit = false;
		#endregion

		static Log log;

		readonly object TestObj = new object();
		public int __test = 0;
		/// <summary>
		/// Idle starts before the config is loaded, but it reads the interval fields on every tick,
		/// so loaded values take effect. Passing any command-line argument enables the console
		/// command loop. Without one, Main returns and the foreground Idle thread keeps the process
		/// alive.
		/// </summary>
		static void Main(string[] args)
		{
			log = new Log("cyren.log", LogLevels.Information);
			Program p = new Program();
			p.Start();
			
			logCache = new StringBuilder();
			p.LoadSubProcessConfig();

			if (args.Length > 0)
			{
				Console.WriteLine("Started in DEBUG Mode.");
				p.debugMode = true;
				CheckZallaLioRunning = 20;
				while (!p._stopped)
				{
					string cmd = Console.ReadLine();
					bool configChanged = false;
					switch (cmd.ToLower())
					{
						case ("init"):
							Console.WriteLine("Requesting license information from ZallaLio.");
							pc.Send("s02", "sm-pipe-in", 30000);
							break;
						case ("fakeon"):
							p.fakeResults = true;
							configChanged = true;
							Console.WriteLine("Turning ON faked results.");
							break;
						case ("fakeoff"):
							p.fakeResults = false;
							configChanged = true;
							Console.WriteLine("Turning OFF faked results.");
							break;
						case ("fake"):
							Console.WriteLine("Faking results: " + p.fakeResults.ToString());
							break;

						case ("logmemoryon"):
							p.logMemory = true;
							configChanged = true;
							Console.WriteLine("Turning ON logging for memory.");
							break;
						case ("logmemoryoff"):
							p.logMemory = false;
							configChanged = true;
							Console.WriteLine("Turning OFF logging for memory.");
							break;
						case ("logmemory"):
							Console.WriteLine("Logging Memory: " + p.logMemory.ToString());
							break;

						case ("errortest"):
							ReportError("Error Test", "99");
							break;

						case ("loggingon"):
							logging = true;
							configChanged = true;
							Console.WriteLine("Turning ON logging.");
							break;
						case ("loggingoff"):
							logging = false;
							configChanged = true;
							Console.WriteLine("Turning OFF logging.");
							break;

						case ("scanerrortest"):
							Console.WriteLine("The next message scanned will now generate an error for testing.");
							p.fakeError = true;
							break;

						case ("sleepteston"):
							p.sleepTest = true;
							Console.WriteLine("Turning ON sleep testing.");
							break;
						case ("sleeptestoff"):
							p.sleepTest = false;
							Console.WriteLine("Turning OFF sleep testing.");
							break;

						case ("addbadresult"):
							BadResults++;
							Console.WriteLine(string.Format("Adding bad result to BadResults, now at {0}.", BadResults));
							break;
						

						case ("stop"):
						case ("exit"):
							Console.WriteLine("Stopping...");
							p._stopped = true;
							// Environment.Exit ends the whole process at once, including running
							// scan threads, with exit code 1.
							Environment.Exit(1);
							break;
						case ("?"):
							Console.WriteLine("Commands: stop, exit, init, fake, fakeon, fakeoff, logmemory, logmemoryon, logmemoryoff, sleepteston, sleeptestoff, errortest, scanerrortest, loggingon, loggingoff, ?");
							break;
						default:
							Console.WriteLine("Hello.");
							break;
					}
					// Only the switches stored in the config file set configChanged, so
					// scanerrortest, the sleep test and addbadresult last for this session only.
					if (configChanged)
					{
						p.SaveSubProcessConfig();
					}
				}
			}

		}
		/// <summary>
		/// starts the work thread
		/// </summary>
		private void Start()
		{
			_stopped = false;
			Thread process = new Thread(Idle);
			process.Start();
		}
		private void Idle()
		{
			Log("MailService_SubProcess has Started!");
			
			// The message handler is attached before Listen starts, so the listener has a handler
			// from its first message.
			ps.PipeMessage += new ZallaLio.Piping.DelegateMessage(this.ReceivedDataFromZallaLio);
			ps.Listen("sm-pipe-out");
			ps.LogEvent += new ZallaLio.Piping.LogDelegate(Log);
			pc.LogEvent += new ZallaLio.Piping.LogDelegate(Log);

			ctsettings.AntiSpamEnabled = true;
			ctsettings.AntiSpamEnabledOut = true;
			ctsettings.AntiVirusEnabled = true;
			int d = 0;
			bool smDown = false;
			while (!_stopped)
			{
				d++;
				// d counts 100 ms ticks. Example: CheckZallaLioRunning = 20 checks every 201
				// ticks, which is about 20 seconds.
				if (d > (10 * CheckZallaLioRunning))
				{
					d = 0;

					// In debug mode, a "MailService.vshost" process using more than 200,000,000
					// bytes of private memory counts as running.
					if (Process.GetProcessesByName("MailService").Length == 0)
					{
						smDown = true;
						if (debugMode)
						{
							foreach (Process checker in Process.GetProcessesByName("MailService.vshost"))
							{
								using (Process proc = checker)
								{
									if (proc.PrivateMemorySize64 > 200000000L)
									{
										smDown = false;
									}
								}
							}
						}
						if (smDown)
						{
							Console.WriteLine("ZallaLio is not running, Stopping...");
							_stopped = true;
							Environment.Exit(1);
						}
					}

					if (logMemory)
					{
						LogMemory();
					}
				}

				// Example: WriteLogCacheTiming = 4 flushes when d is a multiple of 40, about every
				// 4 s. Because d resets at each process check, that cadence restarts after every
				// check.
				if (logging && d % (10 * WriteLogCacheTiming) == 0)
				{
					log?.Flush();
				}
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// The payload has six "~%!#~"-separated fields: id, address, client, domain, headers and
		/// body. Headers and body are split on "|~-|" with empty entries dropped. A thread that
		/// returns without calling RemoveThread is still dropped by the monitor once it is no
		/// longer alive.
		/// </summary>
		private void StartScanMessage(string data)
		{
			Console.WriteLine("Received request to scan a message...");
			String[] payload = data.Split(new String[] { "~%!#~" }, StringSplitOptions.None);
			if (payload.Length < 6)
			{
				ReportError("Error scanning message. Malformed data.", "00");
				return;
			}
			String messageID = payload[0];
			String addr = payload[1];
			String client = payload[2];
			String domain = payload[3];
			String[] headers = payload[4].Split(new String[] { "|~-|" }, StringSplitOptions.RemoveEmptyEntries);
			String[] body = payload[5].Split(new String[] { "|~-|" }, StringSplitOptions.RemoveEmptyEntries);

			CommtouchMessageResult cresult = new CommtouchMessageResult();


			// This will send an unknown result back to the service if Cyren has recently thrown 3+ errors, 
			// and an environment.ExitCode(0) will be done soon to restart.
			if (BadResults > 2)
			{
				// The reply keeps the normal "s10" layout and adds a "CYREN-BAD-STATE" field, so
				// the service can tell it apart from a real verdict.
				cresult.AntiSpamLevel = (Commtouch.CommtouchAntiSpamLevel)3;
				cresult.AntiVirusLevel = (Commtouch.CommtouchAntiVirusLevel)3;
				cresult.RefID = "";
				cresult.Flags = 0;
				cresult.ErrorText = "Skipping Cyren, trying again soon.";
				Console.WriteLine("[" + messageID + "] Sending Unknown result back to SM. Skipping Cyren...");
				Log("[" + messageID + "] Sending Unknown result back to SM. Skipping Cyren...");
				pc.Send("s10" + messageID + "~%!#~" + (int)cresult.AntiSpamLevel + "|~-|" + (int)cresult.AntiVirusLevel + "|~-|" + cresult.RefID + "|~-|" + cresult.Flags + "|~-|CYREN-BAD-STATE", "sm-pipe-in", 2000);
				// The scan removes itself before returning so the monitor does not count it as a
				// timeout.
				TrackedThread.RemoveThread(Thread.CurrentThread);
				return;
			}

			Console.WriteLine("Scanning Message: " + messageID);
			Log("Scanning Message: " + messageID);
			try{


				if (fakeError)
				{
					// The flag is cleared before throwing, so only one scan fails.
					fakeError = false;
					throw new Exception("Test Exception, nothing actually broke.");
				}

				if (!fakeResults)
				{
					if (commtouch == null)
					{
						commtouch = new CommtouchClientInterface();
					}
					if (sleepTest)
					{
						Console.WriteLine("Doing a test, thread for message (" + messageID + ") going to sleep for 5 hours.");
						// Five hours far exceeds MaxSecondsToSpendChecking, so the monitor aborts
						// this thread and counts a bad result.
						Thread.Sleep(TimeSpan.FromHours(5));
					}
					cresult = commtouch.ProcessMessage(addr, client, domain, headers, body, ctsettings);
				
				
				}
				else
				{
					// rand.Next(0, 5) yields a level from 0 to 4.
					cresult.AntiSpamLevel = (Commtouch.CommtouchAntiSpamLevel)rand.Next(0, 5);
					cresult.AntiVirusLevel = (Commtouch.CommtouchAntiVirusLevel)rand.Next(0, 5);
					cresult.RefID = "";
					cresult.Flags = 0;
				}
			}
			catch (ThreadAbortException)
			{
				// ResetAbort cancels the abort so the thread just returns. The monitor has already
				// sent the "took too long" error for this message.
				Thread.ResetAbort();
				return;
			}
			catch (NullReferenceException)
			{
				// A null reference is reported as an engine error code; any ErrorText the result
				// already holds is kept.
				if (!cresult.Error)
				{
					cresult.Error = true;
					cresult.ErrorText = "Cyren returned an error code; unable to process message: " + messageID;
				}
			}
			catch (Exception ex)
			{
				if (!cresult.Error)
				{
					cresult.Error = true;
					cresult.ErrorText = "Exception while processing message: " + messageID + ", Exception: " + ex.Message;
				}
			}

			if (cresult.Error)
			{
				// The error goes out as "e10" with the message id and text; BadResults is left
				// unchanged here.
				ReportError(messageID + "~%!#~" + cresult.ErrorText, "10");
				return;
			}

			// Inside the TestObj block, the counter wraps back to 1 once it passes 10,000,000, and
			// it is printed together with the send, so counter output matches send order across
			// scan threads.
			using (TestObj.FullLock(nameof(StartScanMessage)))
			{
				if (__test > 10000000)
				{
					__test = 1;
				}
				__test++;
				Console.WriteLine("C: " + __test);
				// Format: "s10" + id + "~%!#~" + spam level|~-|virus level|~-|RefID|~-|Flags, with
				// the levels written as integers.
				pc.Send("s10" + messageID + "~%!#~" + (int)cresult.AntiSpamLevel + "|~-|" + (int)cresult.AntiVirusLevel + "|~-|" + cresult.RefID + "|~-|" + cresult.Flags, "sm-pipe-in", 5000);
			}
			// This tells Sub-Process that the results were good since we have no errors.
			if (!cresult.Error && cresult.ErrorText.IsNullOrEmpty())
			{
				BadResults = 0;
			}
			Console.WriteLine("Sent Result(" + messageID + ":" + cresult.AntiSpamLevel.ToString() + "|" + cresult.AntiVirusLevel.ToString() + ") back to server");
			Log("Sent Result(" + messageID + ":" + cresult.AntiSpamLevel.ToString() + "|" + cresult.AntiVirusLevel.ToString() + ") back to server");
			TrackedThread.RemoveThread(Thread.CurrentThread);
			return;
		}
		/// <summary>
		/// Stores the received text as the engine connection string and reinitializes the daemon.
		/// An error text is reported as "e01"; on success "s011" follows.
		/// </summary>
		private void ProcessStartupInformation(string data)
		{
			Console.WriteLine("Received Cyren Connection data.");
			Log("Received Cyren connection data");
			if (data.Length < 6)
			{
				ReportError("Error executing startup. Malformed startup data.", "01");
			}
			CommtouchDaemon.connectionString = data;
			CommtouchInitializationResult r = null;
			Log("Connecting to Cyren using: " + GetResolverAddressFromConnectionData(CommtouchDaemon.connectionString));
			r = cyren.Reinitialize();
			if (r.IsErrored)
			{
				ReportError(r.ErrorText, "01");
			}
			else
			{
				// A 500 ms pause before "s011" tells ZallaLio that the engine connected.
				Thread.Sleep(500);
				pc.Send("s011", "sm-pipe-in", 30000);
			}
			
			Console.WriteLine("Connecting to Cyren was " + (r.IsErrored ? "Unsuccessful." : "Successful."));
			Log("Connecting to Cyren was " + (r.IsErrored ? "Unsuccessful." : "Successful."));
		}

		/// <summary>
		/// The first three characters are the command code and the rest is its payload. Example:
		/// "c05abc" gives t = "c05", and "abc" is relayed as "s05abc".
		/// </summary>
		private void ReceivedDataFromZallaLio(string Data)
		{
			string t = Data.Substring(0, 3);
			Data = Data.Remove(0, 3);
			switch (t)
			{
				case ("c01"):
					// Startup Instructions From ZallaLio
					try
					{
						ProcessStartupInformation(Data);
					}
					catch
					{
						ReportError("Error: Starting up.", "00");
					}
					break;
				case ("c02"):
					break;
				case ("c03"):
					// Shutdown Command From ZallaLio
					Console.WriteLine("Received Shutdown code from ZallaLio. Stopping...");
					_stopped = true;
					Environment.Exit(1);
					break;
				case ("c05"):
					// Relay pingcommand to ZallaLio
					pc.Send("s05" + Data, "sm-pipe-in", 30000);
					break;
				case ("c10"):
					// Message Scan Request Received From ZallaLio
					try
					{
						// A separate thread per scan lets the monitor abort one stuck scan without
						// blocking the pipe handler.
						Thread t2 = new Thread(() => StartScanMessage(Data));
						// The message id is the text before the first separator. If there is none,
						// IndexOf returns -1, Substring throws, and the catch sends "e00" without
						// starting the thread.
						string mId = Data.Substring(0, Data.IndexOf("~%!#~"));
						// The thread is registered before Start, so the RemoveThread call at the
						// end of the scan always finds its entry.
						TrackedThread.AddTrackedThread(t2, mId);
						t2.Start();
					}
					catch (Exception ex)
					{
						ReportError("Error: Starting Scan Message thread. Exception: " + ex.ToString(), "00");
					}
					break;
				case ("c11"):
					ReportNegative(Data);
					break;
				case ("c12"):
					ReportNegative(Data, 1);
					break;

			}
		}

		/// <summary>
		/// Acts only on exactly two fields, id and spam/virus text, and ignores anything else. Type
		/// 0 ("c11") reports a false negative, and any other type ("c12") a false positive.
		/// </summary>
		public void ReportNegative(string data, int type = 0)
		{
			String[] payload = data.Split(new String[] { "~%!#~" }, StringSplitOptions.None);
			if (payload.Length == 2)
			{
				String messageID = payload[0];
				String spamVirus = payload[1];
				if (type == 0)
				{
					Commtouch.CommtouchClientInterface.ReportFalseNegative(messageID, spamVirus);
				}
				else
				{
					Commtouch.CommtouchClientInterface.ReportFalsePositive(messageID, spamVirus);
				}
			}
		}

		/// <summary>
		/// Appends a timestamped private-memory reading, in bytes, to SP_log_memory.txt, a relative
		/// path resolved against the working directory.
		/// </summary>
		public void LogMemory()
		{
			long usage = 0L;
			using (Process proc = Process.GetCurrentProcess())
			{
				usage = proc.PrivateMemorySize64;
			}

			using (StreamWriter w = File.AppendText("SP_log_memory.txt"))
			{
				w.Write(Environment.NewLine + "Memory Log: ");
				w.WriteLine(string.Format("[{0:yyyy-MM-dd HH:mm:ss}], Memory: {1}", DateTime.Now, usage));
			}
		}
		// New logging done to file and gathered by ZallaLio.WindowsService
		public static void Log(string text, bool sendToSM = false)
		{
			if (sendToSM)
			{
				ReportError(text);
			}
			if (!logging)
				return;
			log?.Add(text, LogLevels.Information);
		}
		// Send an error directly to ZallaLio.WindowsService
		public static void ReportError(string error, string code = "00")
		{
			// This will report ZallaLio that there was an issue.
			Console.WriteLine("Sending ZallaLio error code: e" + code + Environment.NewLine + "Error Message: " + error);
			Log("Error Message: " + error);
			pc.Send("e" + code + error, "sm-pipe-in", 2000);
		}
		/// <summary>
		/// A missing file is created with the current defaults. Save takes ConfigLockObj itself,
		/// which is why it is called before this method takes the lock. The reader remembers the
		/// latest element name and applies that element's text, ignores unknown names, and stops at
		/// the closing SubProcessConfig tag.
		/// </summary>
		private void LoadSubProcessConfig()
		{
			string currElementName = "";
			string subProcessConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SubProcessConfig.xml");
			if (!File.Exists(subProcessConfigPath))
			{
				SaveSubProcessConfig();
				return;
			}
			using (ConfigLockObj.FullLock(nameof(LoadSubProcessConfig)))
			{
				using (XmlTextReader reader = new XmlTextReader(subProcessConfigPath))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("SubProcessConfig"))
							break;
						if (reader.NodeType == XmlNodeType.Element)
							currElementName = reader.Name;
						else if (reader.NodeType == XmlNodeType.Text && currElementName.HasValue())
						{
							switch (currElementName.ToLowerInvariant())
							{
								case "logging":
									logging = reader.Value.ToBool();
									break;
								case "logmemory":
									logMemory = reader.Value.ToBool();
									break;
								case "fakeresults":
									fakeResults = reader.Value.ToBool();
									break;
								case "checkzallaliorunningtime":
									CheckZallaLioRunning = reader.Value.ToInt32();
									break;
								case "writelogcachetiming":
									WriteLogCacheTiming = reader.Value.ToInt32();
									break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes all five settings as element text. Booleans become "True"/"False", which the
		/// loader reads back through ToBool.
		/// </summary>
		public void SaveSubProcessConfig()
		{
			string subProcessConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SubProcessConfig.xml");
			using (ConfigLockObj.FullLock(nameof(SaveSubProcessConfig)))
			{
				using (XmlTextWriter writer = new XmlTextWriter(subProcessConfigPath, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("SubProcessConfig");

					writer.WriteElementString("Logging", logging.ToString());
					writer.WriteElementString("LogMemory", logMemory.ToString());
					writer.WriteElementString("FakeResults", fakeResults.ToString());
					writer.WriteElementString("WriteLogCacheTiming", WriteLogCacheTiming.ToString());
					writer.WriteElementString("CheckZallaLioRunningTime", CheckZallaLioRunning.ToString());

					writer.WriteEndElement();
				}
			}
		}
		public void Stop()
		{
			_stopped = true;
		}
		/// <summary>
		/// Started without await from the monitor loop. After five minutes it exits with code 0
		/// only if BadResults is still above 2. Otherwise it clears SoftShutdown so a later run of
		/// timeouts can start another wait.
		/// </summary>
		public static async Task ShutdownCyrenAfterWaiting()
		{
			Console.WriteLine("Starting soft shutdown, Cyren will close in 5 minutes.");
			Log("Starting soft shutdown, Cyren will close in 5 minutes.");
			await Task.Delay(TimeSpan.FromMinutes(5));

			if(BadResults > 2)
			{
				Environment.Exit(0);
				return;
			}
			SoftShutdown = false;
		}
		/// <summary>
		/// Example: "ServerAddress=a.b;x" gives index 0 and endIndex 17, so Substring(14, 3)
		/// returns "a.b". With no ';' after the key, the result is "".
		/// </summary>
		public string GetResolverAddressFromConnectionData(string str)
		{
			int index = str.ToLower().IndexOf("serveraddress=");
			int endIndex = -1;
			if (index > -1)
			{
				endIndex = str.IndexOf(';', index);
			}
			if (index > -1 && endIndex > -1)
			{
				return str.Substring(index + 14, endIndex - index - 14);
			}
			return "";
		}
	}

	/// <summary>
	/// Registry of scan threads and their start times. The processing flag, read and set under
	/// ThreadsLock, keeps at most one monitor loop running while the list is non-empty.
	/// </summary>
	public class TrackedThread
	{
		public static List<TrackedThread> Threads = new List<TrackedThread>();
		private static readonly object ThreadsLock = new object();
		public static bool processing = false;
		public static void AddTrackedThread(Thread t, string mId)
		{
			bool startLoop = false;
			lock (ThreadsLock)
			{
				Threads.Add(new TrackedThread()
				{
					thread = t,
					messageId = mId
				});
				if (!processing)
				{
					processing = true;
					startLoop = true;
				}
			}
			if (startLoop)
			{
				// Not awaited: the first pass runs on the caller's thread up to Task.Delay, and
				// the rest continues on the thread pool.
				TrackThreads();
			}
		}
		public static void RemoveThread(Thread t)
		{
			lock (ThreadsLock)
			{
				Threads.RemoveAll(x => x.thread == t);
			}
		}
		public static async System.Threading.Tasks.Task TrackThreads()
		{
			bool shouldContinue;
			do
			{
				try
				{
					TrackedThread[] snapshot;
					lock (ThreadsLock)
					{
						snapshot = Threads.ToArray();
					}
					foreach (TrackedThread t in snapshot) {
						// Example: with MaxSecondsToSpendChecking = 5, a scan started 6 s ago is
						// aborted. Because passes run about a second apart, aborts land between
						// roughly 5 and 6 s.
						if ((DateTime.UtcNow - t.started).TotalSeconds > Program.MaxSecondsToSpendChecking)
						{
							Program.BadResults++;
							if(Program.BadResults > 2 && !Program.SoftShutdown)
							{
								Program.SoftShutdown = true;
								Program.ShutdownCyrenAfterWaiting();
							}
							// The entry is removed at the end of this same pass, before the next
							// snapshot, so each timeout is reported and counted once.
							t.killed = true;
							Program.ReportError(t.messageId + "~%!#~Empty result, took too long.", "10");
							Console.WriteLine("Removing Thread for " + t.messageId + ", took too long.");
							t.thread.Abort();
						}
					}
				}catch(Exception)
				{

				}
				await System.Threading.Tasks.Task.Delay(1000);
				// The list is shared with the scan and pipe threads, so every access takes
				// ThreadsLock.
				lock (ThreadsLock)
				{
					// This also drops threads that ended without calling RemoveThread. When the
					// list is empty the loop stops and processing is cleared, so the next
					// AddTrackedThread starts a new loop.
					Threads.RemoveAll(x => x.killed || !x.thread.IsAlive);
					shouldContinue = Threads.Count > 0;
					processing = shouldContinue;
				}
			} while (shouldContinue);
		}

		public Thread thread;
		public bool killed;
		/// <summary>
		/// Set when AddTrackedThread builds the entry, just before the scan thread starts.
		/// </summary>
		public DateTime started = DateTime.UtcNow;
		public string messageId = "";
	}
}
