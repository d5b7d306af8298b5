/*
 * Checks whether an address exists by opening an SMTP session to its domain and sending VRFY; the
 * overridden response handler steps from the greeting or HELO reply to VRFY, then QUIT. Verify
 * reads the result only after StartSession returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;

namespace EvbeDex.ZallaLio.SmtpClient
{
	public class SmtpVerify : SmtpClient
	{
		private bool verificationResult = false;
		private string emailAddress = "";
		public SmtpVerify(string dns1, string dns2, string localDomain, int commandTimeOut) :
			base(dns1, dns2, localDomain, commandTimeOut){}

		public bool Verify(string emailAddress)
		{
			this.emailAddress = emailAddress.Replace("<", "").Replace(">", "").Trim();
			string[] emailParts = this.emailAddress.Split('@');
			if(emailParts.Length != 2)
				return false;
			// Postmaster addresses count as valid without any connection.
			if(emailAddress.ToUpper() == "POSTMASTER" || emailParts[0].ToUpper() == "POSTMASTER")
				return true;
			// Reset before each session so that a failed session returns false.
			verificationResult = false;
			StartSession(emailParts[1]);
			return verificationResult;
		}

		protected override void ResponseHandler(int responseCode, string responseText)
		{
			if(responseCode > 200 && responseCode < 300)
			{
				if(LastSmtpCommand == SmtpCommandType.Nothing || LastSmtpCommand == SmtpCommandType.Helo)
				{
					SendCommand(string.Format("VRFY {0}\r\n", this.emailAddress), SmtpCommandType.Vrfy);
					return;
				}
				if(LastSmtpCommand == SmtpCommandType.Vrfy)
				{
					// A 252 reply means the server cannot confirm the user, so it counts as
					// unverified.
					if(responseCode == 252)
						verificationResult = false;
					else
						verificationResult = true;
					SendCommand(string.Format("QUIT\r\n", this.emailAddress), SmtpCommandType.Quit);
					return;
				}
			}
			// Failure replies, and success replies to other commands, go to the base handler.
			base.ResponseHandler(responseCode, responseText);
		}
	}
}
