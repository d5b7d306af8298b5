namespace ZallaLio.Config.Signatures
{
	/// <summary>
	/// Enumerated data representing signature map types.
	/// </summary>
	public enum SignatureMapType : int
	{
		/// <summary>
		/// Signature from domain belonging to user.
		/// </summary>
		DomainAlias = 1,
	}
}
