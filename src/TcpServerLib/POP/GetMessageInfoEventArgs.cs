using System;
using System.Security.Cryptography.X509Certificates;

namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the PopClient.OnGetMessagesInfo event.
	/// </summary>
	public delegate void GetMessagesInfoHandler(object sender, GetMessageInfoEventArgs e);
	#endregion
}
