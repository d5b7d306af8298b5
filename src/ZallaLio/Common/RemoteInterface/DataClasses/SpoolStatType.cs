namespace ZallaLio.Common.RemoteInterface.DataClasses
{
	/// <summary>
	/// What the spool's messages are counted by.
	/// </summary>
	public enum SpoolStatType
	{
		ClientIP,
		ClientRDNS,
		InboundDomain,
		InboundIP,
		InboundRecipient,
		InboundSender,
		LocalIP,
		Outbound,
		OutboundIP,
		OutboundSender,
		OutboundSenderEmailAddress,
		RecipientEmailAddress,
		SenderDomain,
		SenderEmailAddress
	}
}
