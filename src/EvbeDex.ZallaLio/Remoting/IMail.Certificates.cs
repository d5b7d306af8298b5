using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the system admin pages call.
	/// </summary>
	public partial interface IMail
	{
		global::ZallaLio.Config.Bindings.CertificateTestResult VerifyCertificate(string sessionStr, string certificatePath, string password);
	}
}
