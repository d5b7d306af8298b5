using System;

namespace TcpServerLib.SMTP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the SmtpServer.OnAuthUser event.
	/// </summary>
	public delegate void AuthUserEventHandler(object sender, AuthUserEventArgs e);

	#endregion
}
