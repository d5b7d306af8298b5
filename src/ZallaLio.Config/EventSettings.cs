/*
 * Serializable container for event alert settings. Every list starts empty rather than null, and
 * popupAlertTimeUTC starts at DateTime.MaxValue until it is set.
 */
using System;
using System.Collections.Generic;

using EvbeDex.Events;

namespace ZallaLio.Config
{
	[Serializable]
	public sealed class EventSettings
	{
		public List<string> eventGroups = new List<string>();
		public List<AlertProfile> alertProfiles = new List<AlertProfile>();
		public List<PopupAlertItem> popupAlerts = new List<PopupAlertItem>();
		public DateTime popupAlertTimeUTC = DateTime.MaxValue;
		public List<string> usedReminderIds = new List<string>();
		public string lastAlertedVersion = "";
	}
}
