using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the system admin pages call.
	/// </summary>
	public partial interface IMail
	{
		string AttachUser(string sessionStr, string email);
	}
}
