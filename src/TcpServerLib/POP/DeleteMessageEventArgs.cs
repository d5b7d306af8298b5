using System;
using System.Security.Cryptography.X509Certificates;

namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the PopClient.OnDeleteMessage event.
	/// </summary>
	public delegate void DeleteMessageHandler(object sender, DeleteMessageEventArgs e);

	#endregion
}
