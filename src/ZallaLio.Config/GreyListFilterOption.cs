namespace ZallaLio.Config
{
	/// <summary>
	/// What target types the grey list should be used on
	/// </summary>
	public enum GreyListFilterOption : int
	{
		/// <summary>
		/// Will grey list everyone
		/// </summary>
		Everyone = 1,

		/// <summary>
		/// Will grey list only the whitelisted addresses/domains/ips
		/// </summary>
		SpecifiedOnly = 2,

        /// <summary>
        /// Will grey list all EXCEPT the whitelisted entries
        /// </summary>
        EveryoneNotSpecified = 3
	}

}
