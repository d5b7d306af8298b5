using System;

namespace TcpServerLib.SMTP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the SmtpServer.OnNewMail event.
	/// </summary>
	public delegate void NewMailEventHandler(object sender, NewMailEventArgs e);

	#endregion
}
