namespace ZallaLio.Config.Smarthost
{
	/// <summary>
	/// The types of smarthost filters that are possible
	/// </summary>
	public enum SmartHostType : int
	{
        /// <summary>
        /// Backup MX filter - mail addressed to local system will be accepted regardless of service availability when sender attempts delivery, 
        /// then forwarded to primary MX when appropriate for local system
        /// </summary>
        BackupMX = 0,
        
        /// <summary>
        /// Domain forwarding filter - mail addressed to a specified domain (or filter-specific list if applicable) will be forwarded to that domain
        /// </summary>
        DomainForward = 1
	}
}
