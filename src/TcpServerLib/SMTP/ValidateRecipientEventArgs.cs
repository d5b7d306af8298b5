using System;

namespace TcpServerLib.SMTP
{
	#region Delegate

	/// <summary>
	/// Delegate for recipient validation
	/// </summary>
	public delegate void ValidateRecipientHandler(object sender, ValidateRecipientEventArgs e);
}
	#endregion
