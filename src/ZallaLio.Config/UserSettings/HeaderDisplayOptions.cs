namespace ZallaLio.Config.UserSettings
{
	/// <summary>
	/// How detailed the message headers should be in user interfaces
	/// </summary>
	public enum HeaderDisplayOptions : int
	{
		/// <summary>
		/// Display basic headers only
		/// </summary>
		Basic = 0,
		
		/// <summary>
		/// Display full headers
		/// </summary>
		Full = 1
	}

}
