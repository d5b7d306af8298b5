namespace ZallaLio.Config.Smarthost
{
	/// <summary>
	/// Possible types for verification of a user
	/// </summary>
	public enum SmartHostUserVerficiationType : int
	{
		/// <summary>
		/// Perform no verification
		/// </summary>
		None = 0,

		/// <summary>
		/// Use a web service to determine if a user is valid
		/// </summary>
		WebService = 1,

		/// <summary>
		/// Use SMTP to determine if a user is valid
		/// </summary>
		SMTP = 2
	}

}
