namespace ZallaLio.Config.Delivery
{
	/// <summary>
	/// Options for performing dns lookups for mail domains
	/// </summary>
	public enum DnsLookupOption : int
	{
		/// <summary>
		/// Use evbedex DNS to lookup MX/IP for mail
		/// </summary>
		EvbeDex = 0,
		/// <summary>
		/// Use System.DNS library/control to lookup MX/IP for mail
		/// </summary>
        Dart = 1,
		/// <summary>
		/// Use the system DNS setup to lookup MX/IP for mail
		/// </summary>
		Microsoft = 2,

        /// <summary>
        /// Use the DNS library only, not the fallback to system Dns options
        /// </summary>
		OnlyDart = 3,

		UsePrimaryTryOthers = 4,
		UsePublicTryOthers = 5,
		UseSystemOnly = 6,
		UseSystemTryOthers = 7
	}
}
