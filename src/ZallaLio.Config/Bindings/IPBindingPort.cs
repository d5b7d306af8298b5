using System;

namespace ZallaLio.Config.Bindings
{
	/// <summary>
	/// A port the service listens on, with its protocol and encryption.
	/// </summary>
	[Serializable]
	public class IPBindingPort
	{
		public string UID = "";
		public string Name = "";
		public string Description = "";
		public int Port;
		public IPBindingType Type;
		public bool IsSSL;
		public bool IsTls;
		public string CertificatePath = "";
		/// <summary>The password of the certificate file (a .pfx).</summary>
		public string Password = "";
	}
}
