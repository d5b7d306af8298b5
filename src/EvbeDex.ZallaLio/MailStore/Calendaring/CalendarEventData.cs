using System;

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	/// <summary>
	/// Defines a calendar event
	/// </summary>
	[Serializable]
	public class CalendarEventData
	{
		private string _data;
		/// <summary>
		/// The ICS text of the event
		/// </summary>
		public string Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				// Setting Data always marks the event changed, even when the value is the same;
				// loading from XML sets it too.
				this.Changed = true;
			}
		}

		/// <summary>
		/// The GUID of the event
		/// </summary>
		public string UID;

		/// <summary>
		/// The next event date/time
		/// </summary>
		public DateTime NextEvent;

		/// <summary>
		/// Whether or not the invitation is accepted
		/// </summary>
		public string Accepted;
		/// <summary>
		/// True if the event has been edited since the last write
		/// </summary>
		public bool Changed = true;
	}
}
