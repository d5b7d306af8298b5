namespace ZallaLio.Config.SmtpAccount
{
	/// <summary>
	/// SmtpConnectionEncryptionType object
	/// </summary>
	public enum SmtpConnectionEncryptionType: int
	{
		/// <summary>
		/// None
		/// </summary>
		None = 0,
		/// <summary>
		/// SSL
		/// </summary>
		SSL = 1,
		/// <summary>
		/// TLS,
		/// </summary>
		TLS = 2,

		/// <summary>
		/// Names the delivery code uses for SSL and TLS.
		/// </summary>
		Encrypted = SSL,
		SSLV23 = SSL,
		Tls = TLS
	}
}
