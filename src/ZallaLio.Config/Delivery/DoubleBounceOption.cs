namespace ZallaLio.Config.Delivery
{
	/// <summary>
	/// Options for double bounce messages
	/// </summary>
	public enum DoubleBounceOption : int
	{
		/// <summary>
		/// Delete the torch file
		/// </summary>
		Delete = 0,
		/// <summary>
		/// Send to postmaster
		/// </summary>
		SendToPostmaster = 1
	}
}
