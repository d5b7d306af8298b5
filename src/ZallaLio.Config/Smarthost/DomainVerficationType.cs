namespace ZallaLio.Config.Smarthost
{
	/// <summary>
	/// Type of verification to use for domains in smarthost filter
	/// </summary>
    public enum DomainVerficationType : int
	{
		/// <summary>
		/// Use a web service to determine if domain should be filtered
		/// </summary>
		WebService = 0,

		/// <summary>
		/// Use individually specified domain to determine if domain should be filtered
		/// </summary>
		SpecifiedDomains = 1,

		/// <summary>
		/// Use specified domain to determine if domain should NOT be filtered (let everything else through)
		/// </summary>
		AllButSpecifiedDomains = 2
	}
}
