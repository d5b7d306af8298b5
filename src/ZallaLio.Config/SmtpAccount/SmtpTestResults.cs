namespace ZallaLio.Config.SmtpAccount
{
	/// <summary>
	/// The possible results of an SMTP test
	/// </summary>
	public enum SmtpTestResults: int
	{
		/// <summary>
		/// Success test results
		/// </summary>
		Success					= 1,
		/// <summary>
		/// Failed to resolve hostname test result
		/// </summary>
		FailedToResolveHostname	= 2,
		/// <summary>
		/// Failed to connect test result
		/// </summary>
		FailedToConnect			= 3,
		/// <summary>
		/// Received a bad response test result
		/// </summary>
		ReceivedBadResponse		= 4,
		/// <summary>
		/// Ssl negotiation failed test result
		/// </summary>
		SslNegotiationFailed	= 5,
		/// <summary>
		/// Tls not supported test result
		/// </summary>
		TlsNotSupported			= 6,
		/// <summary>
		/// Tls negotiation failed test result
		/// </summary>
		TlsNegotiationFailed	= 7,
		/// <summary>
		/// Authentication failed test result
		/// </summary>
		AuthenticationFailed	= 8,
		/// <summary>
		/// Unknown error test result
		/// </summary>
		UnknownError			= 100,
		/// <summary>
		/// Unknown test result
		/// </summary>
		Unknown					= 200
	}
}
