namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// Whether an event is a meeting and the user's part in it, numbered as ActiveSync's
	/// MeetingStatus element (0 appointment, 1 organizer, 3 received, 5 cancelled, 7 cancelled
	/// and received).
	/// </summary>
	public enum MeetingStatus
	{
		Unset = 0,
		MyMeeting = 1,
		Attending = 3,
		Update = 5,
		AttendeeCancelled = 7
	}
}
