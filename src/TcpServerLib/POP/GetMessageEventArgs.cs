using System;
using System.Security.Cryptography.X509Certificates;
namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// GetMessageHandler Description
	/// </summary>
	public delegate void GetMessageHandler(object sender, GetMessageEventArgs e);

	#endregion
}
