using System;
using System.Security.Cryptography.X509Certificates;

namespace TcpServerLib.POP
{
	#region Delegate

	/// <summary>
	/// Represents the method that will handle the the PopClient.OnValidateIP event.
	/// </summary>
	public delegate void ValidateIPHandler(object sender, ValidateIPEventArgs e);

	#endregion
}
