namespace ZallaLio.Config
{
	/// <summary>
	/// Type of IP entry
	/// </summary>
	public enum IPType : int
	{
		/// <summary>
		/// IP address
		/// </summary>
		Single = 0,

		/// <summary>
		/// Range of IP addresses
		/// </summary>
		Range = 1
	}
}
