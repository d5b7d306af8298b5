namespace ZallaLio.Config.Smarthost
{
	/// <summary>
	/// Possible actions to handle spam if spam is detected through spam scanner
    /// and an action is required for spam detection
	/// </summary>
	public enum SmartHostSpamActionType : int
	{
		/// <summary>
		/// No action
		/// </summary>
		None  = 0,
		/// <summary>
		/// Adds [SPAM] prefix to subject
		/// </summary>
		Subject = 1,

		/// <summary>
		/// Adds X-Spam* headers
		/// </summary>
		Header = 2,

		/// <summary>
		/// Reroutes message to a different recipient (spam filtering address or on filtered mail list)
		/// </summary>
		Reroute = 3,

		/// <summary>
		/// Deletes message
		/// </summary>
		Delete = 4,

		/// <summary>
		/// Passes the weight of the message on continue processing to maintain bucket/blacklist counters
		/// </summary>
		PassScore = 5
	}

}
