using System;
using System.Security.Cryptography.X509Certificates;

namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the PopClient.OnGetMessageTopLines event.
	/// </summary>
	public delegate void GetTopLinesHandler(object sender, GetTopLinesEventArgs e);

	#endregion
}
