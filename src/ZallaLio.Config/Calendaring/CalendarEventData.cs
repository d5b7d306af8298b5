/*
 * Holds one calendar event's stored text with change tracking. Setting Data marks the event
 * changed and hashes the text. When earlier hashed text differs, it bumps DataVersion, stamps
 * LastModifiedUTC and resets the cached start time and recurrence.
 */
using System;
using EvbeDex.Common;

namespace ZallaLio.Config.Calendaring
{
	[Serializable]
	public class CalendarEventData
	{
		public string UID;
		public bool   Changed = true;
		public int    DataHash;
		public int    DataVersion;
		public string Accepted;
		public string Data
		{
			get
			{
				return _data;
			}
			set
			{
				Changed = true;
				int hashVal = TextHelper.HashString(value);
				// A DataHash of zero counts as no earlier text, so the first assignment only
				// records the hash without adding a version.
				if (DataHash != 0 && hashVal != DataHash)
				{
					DataVersion++;
					LastModifiedUTC = DateTime.UtcNow;
					cachedRecurring = -1;
					cachedStartTime = DateTime.MinValue;
				}
				DataHash = hashVal;
				_data    = value;
			}
		}
        public DateTime cachedStartTime = DateTime.MinValue;
        public int cachedRecurring = -1;
		
		private string _data = String.Empty;
		public DateTime LastModifiedUTC = DateTime.UtcNow;
		public DateTime NextEvent = DateTime.UtcNow;

		/// <summary>
		/// The sensitivity and meeting status a device sent; carried, not kept in the event's iCalendar text.
		/// </summary>
		public SensitivityTypes? SensitivityType { get; set; }
		public MeetingStatus? MeetingStatus { get; set; }
	}
}
