namespace ZallaLio.Config.Security
{
	public enum SmtpBlockRuleType
	{
		EmailAddress,
		EhloDomain
	}
}
