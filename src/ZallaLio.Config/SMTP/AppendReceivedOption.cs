namespace ZallaLio.Config.SMTP
{
	/// <summary>
	/// Which incoming messages the SMTP service stamps with its Received line.
	/// </summary>
	public enum AppendReceivedOption
	{
		All = 0,
		None = 1,
		NonAuthenticatedMessages = 2
	}
}
