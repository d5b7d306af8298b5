using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmToday;

namespace RenbeRix.UserControls.TodayPageTemplates
{
	/// <summary>
	/// The today page's calendar panel: the user's events of today and of tomorrow, in the user's
	/// time, each opening its event page.
	/// </summary>
	public class CalendarToday : System.Web.UI.UserControl
	{
		protected Literal litEvents;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			DateTime today = UserInformation.GetUsersLocalTime().Date;
			CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			StringBuilder html = new StringBuilder();
			html.Append("<h3>").Append(GlobalStrings.Today).Append("</h3>").Append(DayList(calendar, today));
			html.Append("<h3>").Append(Strings.Tomorrow).Append("</h3>").Append(DayList(calendar, today.AddDays(1)));
			litEvents.Text = html.ToString();
		}

		private static string DayList(CalendarData calendar, DateTime day)
		{
			List<KeyValuePair<DateTime[], Event>> found = new List<KeyValuePair<DateTime[], Event>>();
			if (calendar != null)
			{
				if (!calendar.Parsed)
					calendar.ParseAllEvents();
				foreach (VCalendar cal in calendar.ParsedEvents.Cast<VCalendar>())
				{
					foreach (Event ev in cal.EventList)
					{
						ev.PreloadDates(day.AddDays(-1), day.AddDays(2), cal, RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex);
						foreach (DateTime dt in ev.DatesInRange(day, day.AddDays(1), cal, UserInformation.GetUserTimeZoneBias(ev.DateStart.Date)))
						{
							DateTime[] span = ev.Constrain(dt, day);
							if (span != null)
								found.Add(new KeyValuePair<DateTime[], Event>(span, ev));
						}
					}
				}
			}
			if (found.Count == 0)
				return "<p>" + Strings.NoEvents + "</p>";
			StringBuilder html = new StringBuilder("<ul>");
			foreach (KeyValuePair<DateTime[], Event> item in found.OrderBy(f => f.Key[0]))
				html.AppendFormat("<li><a href=\"{0}Main/Calendar/frmEvent.aspx?edit={1}\">[{2:t} - {3:t}] {4}</a></li>", EvbeDex.Web.WebPath.VirtualAppPath,
					HttpUtility.UrlEncode(item.Value.UID), item.Key[0], item.Key[1], HttpUtility.HtmlEncode(item.Value.Summary));
			return html.Append("</ul>").ToString();
		}
	}
}
