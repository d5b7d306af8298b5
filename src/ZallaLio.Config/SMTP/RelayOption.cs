namespace ZallaLio.Config.SMTP
{
	/// <summary>
	/// Mail relay options
	/// </summary>
	public enum RelayOption : int
	{
		/// <summary>
		/// No relaying - blocked
		/// </summary>
		Noone = 0,
		
		/// <summary>
		/// Anyone can relay - not secure
		/// </summary>
		Anyone = 1,
		
		/// <summary>
		/// SMTP gateway hosts (local) and authenticated users (IP or Relay password) can relay
		/// </summary>
		LocalHosts = 2,
		
		/// <summary>
		/// Only local hosts (IP or Relay password), people on local domains, or authenticated users can Relay
		/// </summary>
		LocalUsers = 3
	}

}
