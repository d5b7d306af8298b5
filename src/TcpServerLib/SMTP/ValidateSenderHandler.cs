using System;

namespace TcpServerLib.SMTP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the SmtpClient.OnVaidateSender event.
	/// </summary>
	public delegate void ValidateSenderHandler(object sender, ValidateSenderEventArgs e);

	#endregion
}
