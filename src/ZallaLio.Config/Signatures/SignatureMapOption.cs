namespace ZallaLio.Config.Signatures
{
	/// <summary>
	/// Enumerated data representing signature options
	/// </summary>
	public enum SignatureMapOption : int
	{
		/// <summary>
		/// No signature will be applied.
		/// </summary>
		None = 0,

		/// <summary>
		/// Apply signature defined by the user's primary domain.
		/// </summary>
		UsePrimary = 1,

		/// <summary>
		/// Signature will be specified in the signature map.
		/// </summary>
		SignatureSpecified = 2,

		/// <summary>
		/// Apply signature defined by domain default settings.
		/// </summary>
		UseDomainDefault = 3,

		/// <summary>
		/// Signatures are mapped to the addresses the user can send as.
		/// </summary>
		MapWhoCanSend = 4
	}
}
