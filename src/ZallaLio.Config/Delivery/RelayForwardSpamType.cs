namespace ZallaLio.Config.Delivery
{
	/// <summary>
	/// Forward spam level based on spam detection threshold
	/// </summary>
	public enum RelayForwardSpamType : int
	{
		/// <summary>
		/// Do not forward spam messages
		/// </summary>
		None = 0,

		/// <summary>
		/// Forward low level spam messages
		/// </summary>
		Low = 1,

		/// <summary>
		/// Forward medium level spam messages
		/// </summary>
		Medium = 2,

		/// <summary>
		/// Forward high level spam messages
		/// </summary>
		High = 3
	}
}
