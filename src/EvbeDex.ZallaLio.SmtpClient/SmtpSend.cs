using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Text;
using System.Net.Sockets;

namespace EvbeDex.ZallaLio.SmtpClient
{
	/// <summary>
	/// This class sends an email message to all the recipients given.
	///  
	/// To use: Create an SmtpSend, Subscribe to the recipientCompleted event, then call Send()
	/// with the recipient list and email data.  On each recipientCompleted event the 
	/// user of SmtpSend will be informed of how that recipient fared.
	/// </summary>
	public class SmtpSend : SmtpClient
	{
		public event RecipientCompletionDelegate recipientCompletionEvent
		{
			add { recipientCompletion += value; }
			remove { recipientCompletion -= value; }
		}
		public new event LogDelegate logEvent
		{
			add { log += value; }
			remove { log -= value; }
		}
		#region Private Variables
		private RecipientCompletionDelegate recipientCompletion = null;
		private LogDelegate log = null;
		private bool recipientsAccepted = false;
		private RecipientBatch[] recipientBatches = new RecipientBatch[0];
		private ArrayList recipientList = new ArrayList();
		private Recipient currentRecipient = null;
		private RecipientBatch currentRecipientBatch = null;
		private bool bounce = false;
		private string returnPath = "";
		private string emailText = "";
		private bool sendFromFile = false;
		private string filePath = "";
		private SmtpRecipientResult smtpSendResult = new SmtpRecipientResult();
		#endregion
		#region Public Properties
		private int size = 0;
		public bool Bounce{ get{ return bounce; } set{ bounce = value; } }
		#endregion
		
		public string customHeaderText = "";


		#region Public Methods
		public SmtpSend(string dns1, string dns2, string localDomain, int commandTimeOut) :
			base(dns1, dns2, localDomain, commandTimeOut)
		{
			base.logEvent += new LogDelegate(LogCatcher);
		}

		private void LogCatcher(string logLine)
		{
			if(log != null)
				log(string.Format("{0} to {1}: {2}", returnPath, currentRecipient.ToString(), logLine));
		}
		/// <param name="returnPath">Set to blank "" for a bounce message</param>
		/// <param name="recipients"></param>
		/// <param name="emailText"></param>
		public void Send(string returnPath, string[] recipients, string emailText)
		{
			this.emailText = emailText;
			this.size = emailText.Length;
			this.sendFromFile = false;

			LoadRecipients(recipients);
			Send(returnPath);
		}

		public void SendToGateway(string returnPath, string[] recipients, string emailText, string gateway)
		{
			this.emailText = emailText;
			this.size = emailText.Length;
			this.sendFromFile = false;

			RecipientBatch batch = new RecipientBatch(gateway);
			for(int i=0; i<recipients.Length; i++)
				batch.AddRecipient(new Recipient(recipients[i].Replace("<", "").Replace(">", "").Trim()));

			this.recipientBatches = new RecipientBatch[] {batch};

			UseGateway(gateway);
			Send(returnPath);
		}

		public void SendFromFile(string returnPath, string[] recipients, string filePath, int fileSize)
		{
			this.filePath = filePath;
			this.size = fileSize;
			this.sendFromFile = true;

			LoadRecipients(recipients);
			Send(returnPath);
		}

		public void SendFromFileToGateway(string returnPath, string[] recipients, string filePath, int fileSize, string gateway)
		{
			this.filePath = filePath;
			this.size = fileSize;
			this.sendFromFile = true;

			RecipientBatch batch = new RecipientBatch(gateway);
			for(int i=0; i<recipients.Length; i++)
				batch.AddRecipient(new Recipient(recipients[i].Replace("<", "").Replace(">", "").Trim()));

			this.recipientBatches = new RecipientBatch[] {batch};

			UseGateway(gateway);
			Send(returnPath);
		}
		#endregion Public Methods

		#region Private and Protected Methods
		/// <summary>
		/// This sends an email to all of the "current batch" of recipients loaded previously.
		/// Each recipient in each batch gets a status.
		/// </summary>
		/// <param name="returnPath"></param>
		private void Send(string returnPath)
		{
			this.returnPath = returnPath.Replace("<", "").Replace(">", "").Trim();
			for(int i=0; i<recipientBatches.Length; i++)
			{
				this.currentRecipientBatch = recipientBatches[i];				
				// this loop processes the current batch
				while(!currentRecipientBatch.Finished)
				{
					try
					{	
						recipientList.Clear();
						recipientsAccepted = false;
						currentRecipient = currentRecipientBatch.CurrentRecipient;
						StartSession(currentRecipientBatch.Domain);
					}
					catch(Exception ex)
					{
						if(log != null) log(ex.Message);
					}
					if(!smtpSessionSuccess)
					{
						BatchFailed(smtpSendResult.errorCode, smtpSendResult.errorText);
					}
					if(recipientCompletion != null)
					{
						for(int recipientIndex=0; recipientIndex<recipientList.Count; recipientIndex++)
						{
							Recipient recipient = (Recipient)recipientList[recipientIndex];
							recipientCompletion(recipient.address, recipient.result);
						}
					}
				}
			}
		}
		
		protected override void ResponseHandler(int responseCode, string responseText)
		{
			bool callBase = true;
			if(LastSmtpCommand == SmtpCommandType.Nothing || LastSmtpCommand == SmtpCommandType.Helo)
			{
				callBase = HandleHelloResponse(responseCode, ref responseText);
			}
			else if(LastSmtpCommand == SmtpCommandType.Mail)
			{
				callBase = HandleMailResponse(responseCode, ref responseText);
			}
			else if(LastSmtpCommand == SmtpCommandType.Rcpt)
			{
				callBase = HandleRecipientResponse(responseCode, ref responseText);
			}
			else if(LastSmtpCommand == SmtpCommandType.Data)
			{
				callBase = HandleDataResponse(responseCode, ref responseText);
			}

			// Allow the SmtpClient base class to handle quit commands and close down the socket.
			if(callBase)
			{
				if(responseCode >= 400 && LastSmtpCommand != SmtpCommandType.Nothing)
				{
					smtpSendResult.errorCode = responseCode;
					smtpSendResult.errorText = responseText;
				}
				base.ResponseHandler(responseCode, responseText);
			}
		}

		/// <summary>
		/// This method handles responses from the server to a RCPT TO command.  It will
		/// send the next RCPT TO command or the DATA command if it receives a response from
		/// the last RCPT TO command. 
		/// </summary>
		/// <param name="responseCode">Response code from the server.</param>
		/// <param name="responseText">The text returned with the response code from the server.</param>
		/// <returns>False if the base.ResponseHandler should not be invoked.</returns>
		private bool HandleRecipientResponse(int responseCode, ref string responseText)
		{
			bool callBase = false;
			// success, batch of recipients moving forward
			if(responseCode > 200 && responseCode < 300)
			{
				recipientsAccepted = true;
				recipientList.Add(currentRecipient);
				callBase = true;
				currentRecipient.result.succeeded = true;
			}
			else // failure, current recipient rejected
			{
				recipientList.Add(currentRecipient);
				currentRecipient.result.succeeded = false;
				currentRecipient.result.errorCode = responseCode;
				currentRecipient.result.errorText = responseText;
				callBase = true;
			}
			// if we are able to send another RCPT TO do so
			if(callBase && currentRecipientBatch.MoveNext())
			{
				currentRecipient = currentRecipientBatch.CurrentRecipient;
				SendCommand("RCPT TO:<" + currentRecipient.address + ">\r\n", SmtpCommandType.Rcpt);
			}
			// if accepted send DATA, if not, send Quit so next batch can start
			else
			{
				if(recipientsAccepted)
					SendCommand("DATA\r\n", SmtpCommandType.Data);
				else
					SendCommand("QUIT\r\n", SmtpCommandType.Quit);
			}
			return false;
		}


		/// <summary>
		/// This method is used to send the file or string or String.
		/// </summary>
		/// <param name="responseCode">Response code from the server.</param>
		/// <param name="responseText">The text returned with the response code from the server.</param>
		/// <returns>False if the base.ResponseHandler should not be invoked.</returns>
		private bool HandleDataResponse(int responseCode, ref string responseText)
		{
			if(responseCode == 354)
			{
				SendData();
			}
			else if(responseCode > 200 && responseCode < 300)
			{
				smtpSessionSuccess = true;
				SendQuit();
			}
			else
			{
				RecipientsFailed(responseCode, responseText);
				return true;
			}
			return false;
		}

		/// <summary>
		/// This method updates all the remaining recipients with the failure code for each event handling. 
		/// </summary>
		/// <param name="responseCode">Response code from the server.</param>
		/// <param name="responseText">The text returned with the response code from the server.</param>
		private void RecipientsFailed(int responseCode, string responseText)
		{
			for(int i=0; i<recipientList.Count; i++)
			{
				Recipient recipient = (Recipient)recipientList[i];
				recipient.result.succeeded = false;
				recipient.result.errorCode = responseCode;
				recipient.result.errorText = responseText;
			}
		}

		/// <summary>
		/// This method invokes the per recipient errors for the entire batch of recipients.
		/// </summary>
		/// <param name="errorCode">The error code for the batch.</param>
		/// <param name="errorText">The error text for the batch.</param>
		private void BatchFailed(int errorCode, string errorText)
		{
			for(int i=0; i<recipientList.Count; i++)
			{
				Recipient recipient = (Recipient)recipientList[i];
				if(!recipient.result.succeeded) continue;
				recipient.result.succeeded = false;
				recipient.result.errorCode = errorCode;
				recipient.result.errorText = errorText;
			}
			while(!currentRecipientBatch.Finished)
			{
				currentRecipient = currentRecipientBatch.CurrentRecipient;
				currentRecipient.result.succeeded = false;
				currentRecipient.result.errorCode = errorCode;
				currentRecipient.result.errorText = errorText;
				recipientList.Add(currentRecipient);
				currentRecipientBatch.MoveNext();
			}
		}

		/// <summary>
		/// This method handles the response from the Hello command.
		/// </summary>
		/// <param name="responseCode">Response code from the server.</param>
		/// <param name="responseText">The text returned with the response code from the server.</param>
		private bool HandleHelloResponse(int responseCode, ref string responseText)
		{
			if(responseCode > 200 && responseCode < 300)
			{
				if(serverAttr.supportsSize)
				{
					if(serverAttr.maxMessageSize > 0 && size > serverAttr.maxMessageSize)
					{
						BatchFailed(552, string.Format("Message size of '{0}' exceeds max message size of '{1}'", size, serverAttr.maxMessageSize));
						SendCommand("QUIT\r\n", SmtpCommandType.Quit);
						return false;
					}
					SendCommand(string.Format("MAIL FROM:<{0}> SIZE={1}\r\n", bounce ? "" : returnPath, size), SmtpCommandType.Mail);
				}
				else
					SendCommand(string.Format("MAIL FROM:<{0}>\r\n", bounce ? "" : returnPath), SmtpCommandType.Mail);
				return false;
			}
			else
			{
				if(LastSmtpCommand == SmtpCommandType.Helo && responseCode >= 400)
				{
					BatchFailed(responseCode, responseText);
				}
			}
			return true;
		}

		/// <summary>
		/// This method handles the response from the Mail From: command.
		/// </summary>
		/// <param name="responseCode">Response code from the server.</param>
		/// <param name="responseText">The text returned with the response code from the server.</param>
		private bool HandleMailResponse(int responseCode, ref string responseText)
		{
			if(responseCode > 200 && responseCode < 300)
			{
				SendCommand("RCPT TO:<" + currentRecipient.address + ">\r\n", SmtpCommandType.Rcpt);
				return false;
			}
			else if(responseCode >= 400)
			{
				BatchFailed(responseCode, responseText);
			}
			return true;
		}

		/// <summary>
		/// This method reads from a file or string and sends the data to the mail server.
		/// </summary>
		private void SendData()
		{
			if(sendFromFile)
			{
				StreamReader dataFile = null;
				Stream dataStream = null;
				try
				{
					dataStream = new BufferedStream(File.OpenRead(filePath));
					dataFile = new StreamReader(dataStream, System.Text.Encoding.Default, true);

					// Skip any server return path key.
					if(customHeaderText.Length == 0)
						SkipReturnPath(dataFile);
					else
					{
						SendCustomHeader();
						SkipHeader(dataFile);
					}

					SendData(dataFile);
				}
				finally
				{
					if(dataFile != null)
						dataFile.Close();
					else if(dataStream != null)
						dataStream.Close();
				}
			}
			else
			{
				string text = emailText.Replace("\r\n", "\r").Replace("\n", "\r");
				string[] dataLines = text.Split('\r');

				int curIndex = 0;

				// Skip the Return-Path if present.
				if(customHeaderText.Length == 0)
					curIndex = SkipReturnPath(dataLines);
				else
				{
					SendCustomHeader();
					curIndex = SkipHeader(dataLines);
				}

				SendData(dataLines, curIndex);
			}
			this.lastCommandTime = Environment.TickCount;
		}
		
		/// <summary>
		/// This method sends all lines of a file over the smtp session.
		/// </summary>
		/// <param name="sr"></param>
		private void SendData(StreamReader sr)
		{
			while(sr.Peek() != -1)
			{
				string line = sr.ReadLine();
				if(line == null) break;
				if(line.Length >= 1 && line[0] == '.')
					SendLine("." + line + "\r\n");
				else
					SendLine(line + "\r\n");

				this.lastCommandTime = Environment.TickCount;
			}
			SendLine("\r\n.\r\n");
		}

		/// <summary>
		/// This method sends all lines of a string over the smtp session.
		/// </summary>
		/// <param name="lines"></param>
		/// <param name="index"></param>
		private void SendData(string[] lines, int index)
		{
			for(;index < lines.Length; index++)
			{
				if(lines[index].StartsWith("."))
					lines[index] = "." + lines[index];
				SendLine(lines[index] + "\r\n");
				this.lastCommandTime = Environment.TickCount;
			}
			SendLine("\r\n.\r\n");
		}

		/// <summary>
		/// This method replaces the default headers with the custom header text.
		/// </summary>
		private void SendCustomHeader()
		{
			string normalizedHeaderText = customHeaderText.Trim().Replace("\r", "");
			string[] customHeaderLines = normalizedHeaderText.Split('\n');

			string line;
			foreach(string customHeaderLine in customHeaderLines)
			{
				line = customHeaderLine;
				if(line.StartsWith("."))
					line = "." + line;
				SendLine(line + "\r\n");

				this.lastCommandTime = Environment.TickCount;
			}

			SendLine("\r\n");
		}

		/// <summary>
		/// This method skips the headers when reading a message from a file.
		/// </summary>
		/// <param name="sr"></param>
		private void SkipHeader(StreamReader sr)
		{
			string s = sr.ReadLine();
			while(s != null && s.Trim().Length != 0)
			{
				s = sr.ReadLine();
			}
		}
		/// <summary>
		/// This method skips the headers when reading the message from a string.
		/// </summary>
		/// <param name="lines"></param>
		/// <returns></returns>
		private int SkipHeader(string[] lines)
		{
			for(int index = 0; index < lines.Length; index++)
			{
				if(lines[index].Trim().Length == 0)
					return ++index;
			}
			return lines.Length - 1;
		}

		/// <summary>
		/// This function splits the recipients into batches for delivery.
		/// </summary>
		/// <param name="recipients"></param>
		private void LoadRecipients(string[] recipients)
		{
			ArrayList batches = new ArrayList();
			bool addedToBatch = false;
			foreach(string recipient in recipients)
			{
				addedToBatch = false;
				for(int index = 0; index < batches.Count; index++)
				{
					RecipientBatch batch = (RecipientBatch)batches[index];
					if(batch.AddRecipient(new Recipient(recipient.Replace("<", "").Replace(">", "").Trim())))
					{
						addedToBatch = true;
						break;
					}
				}
				if(!addedToBatch)
				{
					RecipientBatch newBatch = new RecipientBatch();
					newBatch.AddRecipient(new Recipient(recipient.Replace("<", "").Replace(">", "").Trim()));
					batches.Add(newBatch);
				}
			}
			this.recipientBatches = (RecipientBatch[])batches.ToArray(typeof(RecipientBatch));
		}

		/// <summary>
		/// This handles the return-path header key.
		/// </summary>
		/// <param name="sr"></param>
		private void SkipReturnPath(StreamReader sr)
		{
			if(sr.Peek() != -1)
			{
				string line = sr.ReadLine();
				if(line.ToUpper().StartsWith("RETURN-PATH:"))
				{
					while(sr.Peek() != -1)
					{
						line = sr.ReadLine();
						if(!line.StartsWith(" ") && !line.StartsWith("\t"))
							break;
					}
				}
				SendLine(line + "\r\n");
			}
		}
		/// <summary>
		/// This method handles the return-path header key.
		/// </summary>
		/// <param name="emailLines"></param>
		/// <returns></returns>
		private int SkipReturnPath(string[] emailLines)
		{
			int curIndex = 0;
			if(emailLines.Length > 0 && emailLines[0].ToUpper().StartsWith("RETURN-PATH:"))
			{
				while(++curIndex < emailLines.Length)
				{
					string line = emailLines[curIndex];
					if(!line.StartsWith(" ") && !line.StartsWith("\t"))
						break;
				}
			}
			return curIndex;
		}
		#endregion Private and Protected Methods
	}
}
