using System;

namespace TcpServerLib.SMTP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the mailbox size validation event.
	/// </summary>
	public delegate void ValidateMailboxSizeHandler(object sender, ValidateMailboxSizeEventArgs e);

	#endregion
}
