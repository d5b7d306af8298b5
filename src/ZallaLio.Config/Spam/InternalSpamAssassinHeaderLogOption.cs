namespace ZallaLio.Config.Spam
{
	/// <summary>
	/// Information logged in the spam assassin header
	/// </summary>
	public enum InternalSpamAssassinHeaderLogOption : int
	{
		/// <summary>
		/// Log score only
		/// </summary>
		Score = 0,
		/// <summary>
        /// Log score and test name
		/// </summary>
		ScoreAndTestName = 1,
		/// <summary>
        /// Log score, test name and test description
		/// </summary>
		ScoreAndTestNameAndDescription = 2
	}
}
