namespace ZallaLio.Config.Delivery
{
	/// <summary>
	/// Gateway options - which ips to perform outbound delivery with
	/// </summary>
	public enum OutboundDeliveryBindingOption : int
	{
		/// <summary>
		/// Outbound delivery uses primary IP address
		/// </summary>
		PrimaryIP = 0,
		/// <summary>
		/// Outbound delivery uses an outbound IP
		/// </summary>
		SpecifiedIP = 1,
		/// <summary>
		/// Outbound delivery uses the IP matching PTR record for the host
		/// </summary>
		DomainsIP = 2,
		/// <summary>
		/// No outbound delivery over this address family
		/// </summary>
		Disable = 3
	}
}
