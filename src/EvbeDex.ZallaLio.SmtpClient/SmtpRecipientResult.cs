using System.Management;
using System.Net.Sockets;

namespace EvbeDex.ZallaLio.SmtpClient
{
	#region Public Variables & Delegates
	// This contains the information about a recipient after we attempt to deliver.
	public class SmtpRecipientResult
	{
		public bool succeeded = false; // did the server accept the e-mail for delivery
		public int errorCode = 0; // error code returned by the server
		public string errorText = ""; // exact error returned by the server
		public bool finished = false; // set once the recipient has a final result
		public bool isSmarthostBlock = false; // not sent: an incoming gateway marked the message as spam
		public bool isOutgoingBlock = false; // not sent: outgoing spam blocking stopped the message
	}

	public enum DnsLookupOption
	{
		EvbeDex,
		Dart,
		Microsoft
	}

	// These guys are how this class gets data to the class that is using it.

	// Called when the current message is delivered to a single Recipient.
	public delegate void RecipientCompletionDelegate(string recipient, SmtpRecipientResult rcptResult);
	#endregion
}
