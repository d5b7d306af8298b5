namespace ZallaLio.Config.Throttling
{
	/// <summary>
	/// What happens when an hourly throttle limit is reached. Disabled turns the limit off; the
	/// mail store keeps only on/off and delays the messages over the limit.
	/// </summary>
	public enum ThrottlingActions
	{
		Disabled = 0,
		Delay = 1,
		Reject = 2,
		Enabled = 3,
		NoAction = 4,
		Notification = 5
	}
}
