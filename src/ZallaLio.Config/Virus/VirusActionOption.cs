namespace ZallaLio.Config.Virus
{
	/// <summary>
	/// Defines the action that should be taken when a virus is detected
	/// </summary>
	public enum VirusActionOption : int
	{
		/// <summary>
		/// Delete the infected mail
		/// </summary>
		Delete = 0,
		/// <summary>
		/// Attempt to inform the sender
		/// </summary>
		InformSender = 1
	}
}
