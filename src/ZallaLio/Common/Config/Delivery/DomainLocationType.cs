namespace ZallaLio.Common.Config.Delivery
{
	/// <summary>
	/// Where a domain's mailboxes are.
	/// </summary>
	public enum DomainLocationType
	{
		Local = 0,
		ThisServer = 1,
		ExternalHostAddress = 2,
		ExternalMXRecord = 3,
		ExternalMXReference = 4
	}
}
