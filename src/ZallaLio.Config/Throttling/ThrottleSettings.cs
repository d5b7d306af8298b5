using System;

namespace ZallaLio.Config.Throttling
{
	/// <summary>
	/// The hourly limits of a domain or user: messages sent, bandwidth (MB) sent and bounces
	/// received, each with its action.
	/// </summary>
	[Serializable]
	public class ThrottleSettings
	{
		public int messagesPerHour;
		public ThrottlingActions messagesAction = ThrottlingActions.Disabled;
		public int bandwidthPerHour;
		public ThrottlingActions bandwidthAction = ThrottlingActions.Disabled;
		public int bouncesPerHour;
		public ThrottlingActions bouncesAction = ThrottlingActions.Disabled;

		public ThrottleSettings Copy()
		{
			return (ThrottleSettings)MemberwiseClone();
		}

		/// <summary>
		/// Whether an action turns a limit on in the mail store, which keeps only on/off (and
		/// delays the messages over it): every action but Disabled and Notification.
		/// </summary>
		internal static bool IsOn(ThrottlingActions action)
		{
			return action != ThrottlingActions.Disabled && action != ThrottlingActions.Notification;
		}

	}
}
