namespace ZallaLio.Config.Security
{
	public enum SmtpBlockRuleDirection
	{
		Unspecified,
		Incoming,
		Outgoing,
		Both
	}
}
