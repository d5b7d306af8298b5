using System;
using System.Security.Cryptography.X509Certificates;
namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the PopClient.OnAuthUser event.
	/// </summary>
	public delegate void AuthUserEventHandler(object sender, AuthUserEventArgs e);
	#endregion

}
