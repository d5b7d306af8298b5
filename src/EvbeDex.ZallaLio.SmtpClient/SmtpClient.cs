/*
 * Runs one outbound SMTP session per StartSession call. Targets come from a gateway, an MX lookup
 * or a literal IPv4 address, and port 25 on each target IP is tried in order until a session
 * succeeds. Replies reach ResponseCatcher through ClientConnection events and go on to the
 * overridable ResponseHandler, whose base version only greets and quits. Meanwhile the calling
 * thread polls in Block until the session ends or commandTimeOut milliseconds pass without a
 * command or reply.
 */
using System;
using System.Collections;
using System.Net;
using System.Threading;
using System.Runtime.CompilerServices;

namespace EvbeDex.ZallaLio.SmtpClient
{
	public abstract class SmtpClient
	{
		public static string[] restrictedIPs = new string[0];
		/// <summary>
		/// Shared by every client; only the keys matter, and access locks SyncRoot.
		/// </summary>
		private static Hashtable localIPHT = new Hashtable();

		public static void AddLocalIP(string ipStr)
		{
			lock(localIPHT.SyncRoot)
			{
				if (localIPHT.Contains(ipStr) == false)
					localIPHT.Add(ipStr, 0);
			}
		}
		
		private static bool IsLocalIP(string ipStr)
		{
			bool found = false;
			lock(localIPHT.SyncRoot)
				found = localIPHT.Contains(ipStr);
			return found;
		}
		
		private LogDelegate logHandler = null;
		public event LogDelegate logEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { logHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { logHandler -= value; }
		}

		private ClientConnection clientConnection = null;
		private SmtpCommandType lastSmtpCommand = SmtpCommandType.None;
		private bool isSmtpSessionActive = false;
		public bool smtpSessionSuccess = false;
		private int commandTimeOut = 0;
		/// <summary>
		/// Incremented on each connect; disconnection events carrying an older ID are ignored.
		/// </summary>
		private int connectionID = 0;
		/// <summary>
		/// Tick count of the last command or reply; Block measures the timeout from it.
		/// </summary>
		protected long lastCommandTime = 0;
		private string dns1 = "";
		private string dns2 = "";
		private string localDomain = "";
		
		private string gatewayIP = "";
		private bool useGateway = false;

		public MailServerAttributes serverAttr = new MailServerAttributes();

		public SmtpCommandType LastSmtpCommand
		{   
			get
			{
				return lastSmtpCommand;
			}
		}

		public bool IsSmtpSessionActive
		{
			get
			{
				return isSmtpSessionActive;
			}
		}

		/// <summary>
		/// Last dns1,dns2 pair pushed to MXLookupDart, so the shared server list is rewritten only
		/// when the settings change.
		/// </summary>
		private static string lastsetDNS = "";

		public SmtpClient(string dns1, string dns2, string localDomain, int commandTimeOut)
		{
			this.dns1 = dns1;
			this.dns2 = dns2;
			this.localDomain = localDomain;
			this.commandTimeOut = commandTimeOut;
		}
		
		/// <summary>
		/// A blank gateway is ignored and a resolve exception leaves gateway mode off; on success
		/// the first resolved address becomes the gateway IP.
		/// </summary>
		public void UseGateway(string gateway)
		{
			if (gateway.Length == 0)
				return;
			try
			{
				System.Net.IPHostEntry ihe = System.Net.Dns.Resolve(gateway);
				if (ihe.AddressList.Length > 0)
					gatewayIP = ihe.AddressList[0].ToString();
				useGateway = true;
			}
			catch
			{
			}
		}
		
		public void StartSession(string domainName)
		{
			// Non-blank settings replace MXLookupDart's process-wide list; with only one of the
			// two set, the list has that single entry.
			if (dns1.Trim().Length > 0 || dns2.Trim().Length > 0)
			{
				string curSetDNS = dns1.Trim() + "," + dns2.Trim();
				if (curSetDNS != lastsetDNS)
				{
					lock(lastsetDNS)
					{
						string tmpDns1 = dns1.Trim();
						string tmpDns2 = dns2.Trim();
						if (tmpDns1.Length > 0 && tmpDns2.Length > 0)
							MXLookupDart.DnsServers = new string[] { tmpDns1, tmpDns2 };
						else if (tmpDns1.Length > 0)
							MXLookupDart.DnsServers = new string[] { tmpDns1 };
						else
							MXLookupDart.DnsServers = new string[] { tmpDns2 };
						lastsetDNS = curSetDNS;
					}
				}
			}
				
			MXRecord[] mxRecords = new MXRecord[0];
			ResetSessionState();
			
			// foundLocalIPs stays true unless an IP of the first MX record is a registered local
			// IP. True sends everything to the gateway, also when no MX record exists; false
			// empties the list so DoSend falls back to the domain's A record.
			if (useGateway)
			{
				mxRecords = GetMXRecords(domainName);
				bool foundLocalIPs = true;
				if (mxRecords.Length >= 1)
				{
					foreach (string ipStr in mxRecords[0].IPs)
					{
						if (IsLocalIP(ipStr))
						{
							foundLocalIPs = false;
							break;
						}
					}
				}

				if (foundLocalIPs)
				{
					mxRecords = new MXRecord[1];
					MXRecord gwRecord = new MXRecord();
					gwRecord.IP = gatewayIP;
					mxRecords[0] = gwRecord;
				}
				else
					mxRecords = new MXRecord[0];
				DoSend(domainName, mxRecords);
				return;
			}

			// A domain is resolved by MX; an IPv4 literal becomes the only target.
			if (VerifyIP(domainName) == false) // Its not an IP, its a domain
			{
				mxRecords = GetMXRecords(domainName);
				DoSend(domainName, mxRecords);
				return;
			}

			mxRecords = new MXRecord[1];
			MXRecord mxRecord = new MXRecord();
			mxRecord.IP = domainName.Trim();
			mxRecords[0] = mxRecord;

			DoSend(domainName, mxRecords);
			
		}

		/// <summary>
		/// Exceptions thrown by the lookup are logged the same way, and the result is never null.
		/// </summary>
		MXRecord[] GetMXRecords(string domainName)
		{
			MXRecord[] mxRecords = new MXRecord[0];
			try
			{
				mxRecords = MXLookupDart.GetMXRecords(domainName);
				// A null or empty result is logged as a failure. An empty list is returned to the
				// caller.
				if (mxRecords == null || mxRecords.Length == 0)
					throw new Exception("Could not resolve " + domainName);
			}
			catch (Exception e)
			{
				if (logHandler != null)
					logHandler(e.Message);
			}
			return mxRecords == null ? new MXRecord[0] : mxRecords;
		}

		/// <summary>
		/// Records are walked in order. A record holding a local IP stops the whole send, so later
		/// records are never tried; otherwise each of its non-empty IPs is tried until one session
		/// succeeds.
		/// </summary>
		private void DoSend(string domainName, MXRecord[] mxRecords)
		{
			if (mxRecords.Length == 0)// No Valid MX Records found, try by A record for domain
			{
				string domainIP = ResolveDns(domainName);
				string[] parts = domainIP.Split('.');
				// A resolved address without four dot-separated parts, or the empty string from a
				// failed resolve, leaves the list empty and nothing is sent.
				if (parts.Length >= 4)
				{
					MXRecord mxr = new MXRecord();

					mxRecords = new MXRecord[1];
					mxr = new MXRecord();
					mxr.IP = domainIP;
						
					mxRecords[0] = mxr;
				}
			}
			
			foreach (MXRecord mxr in mxRecords)
			{
				string[] ips = mxr.IPs;
				for (int i = 0; i < ips.Length; i++)
				{
					if (IsLocalIP(ips[i]))
					{
						if (logHandler != null)
							logHandler(String.Format("The mx record ip '{0}' is a local ip.  All ip's of a lower preference have been tried.", ips[i]));
						return;
					}
				}
				
				//Sessions are broken into either 1 email sent = 3 mx records, so the loop cancels if success
				//Or if by send type = 1 mx record with 5 emails, so it tries that 1 record and cancels
				foreach (string mxIP in ips)
				{
					if (mxIP.Length == 0)
						continue;
					try
					{
						ResetSessionState();
						
						if (logHandler != null)
							logHandler(String.Format("Connecting to {0}", mxIP));

						if (Connect(mxIP) == false)
						{
							if (logHandler != null)
								logHandler(String.Format("Connection to {0} failed", mxIP));
							continue;
						}
						try
						{
							if (logHandler != null)
								logHandler(String.Format("Connection to {0} succeeded", mxIP));
						}
						catch{}
						// Returns when a handler or a disconnect clears isSmtpSessionActive, or on
						// timeout.
						Block();

						if (clientConnection != null)
						{
							clientConnection.Close();
							clientConnection = null;
						}

						if (smtpSessionSuccess)
							return;
					}
					catch (Exception e)
					{
						if (logHandler != null)
							logHandler(e.Message);
					}
				}
			}
		}
		
		/// <summary>
		/// Every reply refreshes lastCommandTime, so the timeout measures server silence. Lines
		/// coded -1, such as continuation lines, are logged but not handled; any exception ends the
		/// session as failed so that Block returns.
		/// </summary>
		private void ResponseCatcher(string responseLine)
		{
			try
			{
				int replyCode = GetReplyCode(responseLine);
				string responseText = responseLine.Length > 4 ? responseLine.Substring(4).Trim() : "";
				lastCommandTime = Environment.TickCount;

				if (logHandler != null)
					logHandler("RSP: " + responseLine.Replace("\r\n", ""));
				if (replyCode != -1)
					ResponseHandler(replyCode, responseText);
			}
			catch (Exception e)
			{
				if (logHandler != null)
					logHandler(String.Format("[SmtpClient Exception]\r\n{0}\r\n{1}", e.Message, e.StackTrace));
				isSmtpSessionActive = false;
				smtpSessionSuccess = false;
			}
		}
		
		/// <summary>
		/// Example: 220 sends EHLO, a 250 reply sends QUIT, and the 221 that follows closes the
		/// connection and marks success. A 5xx before any command was sent answers with HELO; any
		/// other 5xx, and every other class, sends QUIT.
		/// </summary>
		protected virtual void ResponseHandler(int responseCode, string responseText)
		{
			switch (responseCode / 100)
			{
				case 2:	if (responseCode == 220)
						{
							SendCommand(String.Format("EHLO {0}\r\n", localDomain), SmtpCommandType.Ehlo);
						}
						else if (responseCode == 221)
						{
							clientConnection.Close();
							clientConnection = null;
							isSmtpSessionActive = false;
							smtpSessionSuccess = true;
						}
						else
							SendCommand("QUIT\r\n", SmtpCommandType.Quit);
						break;
				case 5:	if (lastSmtpCommand == SmtpCommandType.None)
							SendCommand(String.Format("HELO {0}\r\n", localDomain), SmtpCommandType.Helo);
						else
							SendCommand("QUIT\r\n", SmtpCommandType.Quit);
						break;
				default: SendCommand("QUIT\r\n", SmtpCommandType.Quit);
					break;
			}
		}
		
		private void ResetSessionState()
		{
			serverAttr.Reset();
			lastSmtpCommand = SmtpCommandType.None;
			lastCommandTime = Environment.TickCount;
			isSmtpSessionActive = true;
			smtpSessionSuccess = false;
			if (clientConnection != null)
				clientConnection.Close();
			clientConnection = null;
		}

		/// <summary>
		/// Moves lastCommandTime back so Block gives up about 5 s after QUIT: with timeout T it
		/// breaks once the tick count exceeds now − T + 5000 + T, that is now + 5000.
		/// </summary>
		protected void SendQuit()
		{
			SendCommand("QUIT\r\n", SmtpCommandType.Quit);
			lastCommandTime = Environment.TickCount - commandTimeOut + 5000;
		}

		protected void SendCommand(string commandLine, SmtpCommandType commandType)
		{
			if (logHandler != null)
				logHandler("CMD: " + commandLine.Replace("\r\n", ""));
			lastSmtpCommand = commandType;
			SendLine(commandLine);
		}
		
		protected void SendLine(string line)
		{					
			clientConnection.SendCommand(line);
		}
		
		private void Block()
		{
			while (isSmtpSessionActive)//We should not have to wait for ever, but lets not cause a memory hole either
			{
				Thread.Sleep(100); //Make sure we let the other processes breathe, but check back often
				if (Environment.TickCount > lastCommandTime + commandTimeOut)
				{
									if (logHandler != null)
				logHandler("The smtp session has timed out.");
					break;
				}
			}
		}
		
		private void ClientConnectionError(string error)
		{
			if (logHandler != null)
				logHandler("Connection Error: " + error);
		}
		
		/// <summary>
		/// Handlers are attached before connecting so replies during the connect reach
		/// ResponseCatcher; any exception closes the connection and returns false.
		/// </summary>
		private bool Connect(string ip)
		{
			if (ip.Length == 0)
				return false;
			try
			{
				clientConnection = new ClientConnection(ip, 25);
				clientConnection.serverReplyEvent += new ServerReplyHandler(ResponseCatcher);
				clientConnection.errorEvent += new ErrorHandler(ClientConnectionError);
				clientConnection.disconnectionEvent += new ServerDisconnectionHandler(clientConnection_disconnectionEvent);
				clientConnection.Connect(++connectionID);
			}
			catch
			{
				if (clientConnection != null)
				{
					clientConnection.Close();
					clientConnection = null;
				}
				return false;
			}
			return clientConnection.IsConnected;
		}
		
		private bool receivingAttributes = false;

		/// <summary>
		/// A code exists only when the first space is at index 3: "250 OK" gives 250, while
		/// "250-SIZE 1000" gives none. After a 220 greeting, 250 lines are parsed for capabilities;
		/// continuations return -1, and the final "250 " line returns 250 and ends attribute
		/// reading.
		/// </summary>
		private int GetReplyCode(string responseLine)
		{
			int tIndex = responseLine.IndexOf(" ");
			string replyCode = "";
			if (tIndex == 3)
			{
				replyCode = responseLine.Substring(0, tIndex);
			}

			try
			{
				if (receivingAttributes)
				{
					if (responseLine.StartsWith("250"))
					{
						ParseServerCapabilities(responseLine);
						if (replyCode.Length == 0) // Multi-Line Capabilities reporting will not say "250", it will say "250-" and finish with a "250 ", so don't return -1 and go to the next block
							return -1;
					}
				}
				
				int replyNum = Convert.ToInt32(replyCode.Trim());
				receivingAttributes = replyNum == 220;
				return replyNum;
			}
			catch	{	}
			return -1;
		}
		
		private void ParseServerCapabilities(string responseLine)
		{
			// Drops the four-character code prefix; for "size 1000" the last token becomes the
			// limit, while a bare "size" keeps Int32.MaxValue. A non-numeric limit throws into
			// GetReplyCode's catch, so that line yields -1.
			responseLine = responseLine.Substring(4).ToLower();
			if (responseLine.StartsWith("size"))
			{
				serverAttr.supportsSize = true;
				string[] parts = responseLine.Split(' ');
				if (parts.Length > 1)
				{
					serverAttr.maxMessageSize = Convert.ToInt32(parts[parts.Length - 1]);
				}
			}
			
		}
		
		public bool VerifyIP(string ip)
		{
			string[] parts = ip.Split('.');
			if (parts.Length != 4)
				return false;
				
			foreach(string part in parts)
			{
				try
				{
					int ipByte = Convert.ToInt32(part);
					if (ipByte < 0 || ipByte > 255)
						return false;
				}
				catch { return false;}
			}
			return true;
		}

		
		private string ResolveDns(string dns)
		{
			if (dns.Length == 0)
				return "";
			try
			{
				System.Net.IPHostEntry ihe = System.Net.Dns.Resolve(dns);
				if (ihe.AddressList.Length > 0)
					return ihe.AddressList[0].ToString();
			}
			catch {}
			return "";
		}

		private void clientConnection_disconnectionEvent(int connectionID)
		{
			// Ignores events from earlier connections; for the current one it ends the session
			// without setting success, so Block returns.
			if (this.connectionID == connectionID)
			{
				try
				{
					clientConnection.Close();
				}
				catch{}
				clientConnection = null;
				isSmtpSessionActive = false;
			}
		}
	}
}
