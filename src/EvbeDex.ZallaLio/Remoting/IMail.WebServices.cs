using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members only the older web generation calls (EvbeDex.ZallaLio.Remoting.RemoteWrapper).
	/// </summary>
	public partial interface IMail
	{
		global::ZallaLio.Config.Calendaring.CalendarLookup GetCalendarLookup();
		void UpdateCalendarLookup(global::ZallaLio.Config.Calendaring.CalendarLookup lookup);
	}
}
