namespace ZallaLio.Config.UserSettings
{
	/// <summary>
	/// Options for auto response restrictions
	/// </summary>
	public enum AutoResponseRestrictionOptions : int
	{
		/// <summary>
		/// No restrictions
		/// </summary>
		None = 0,

		/// <summary>
		/// Auto responses restricted to once per day per sender
		/// </summary>
		OncePerDayPerSender = 1
	}

}
