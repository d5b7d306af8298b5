using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Calendaring;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The calendar views (UserControls/Calendar): the user's business hours by day, and the occurrences
	// an event's rule gives, worked out once for the shown range and then per day.
	public class BusinessHoursAndOccurrencesTests
	{
		[Fact]
		public void BusinessHoursByDayFillTheMissingDaysAndChangeTheStoredOnes()
		{
			CalendarSettings settings = new CalendarSettings();
			settings.BusinessHours.Add(new BusinessHourDay { Day = DayOfWeek.Monday, Enabled = true, Start = new TimeSpan(9, 0, 0), End = new TimeSpan(18, 0, 0) });

			Dictionary<DayOfWeek, BusinessHourDay> days = settings.ToDictionary();

			Assert.Equal(7, days.Count);
			Assert.Equal(9, days[DayOfWeek.Monday].Start.Hours);
			Assert.True(days[DayOfWeek.Friday].Enabled);
			Assert.False(days[DayOfWeek.Sunday].Enabled);
			Assert.Equal(17, days[DayOfWeek.Sunday].End.Hours);

			days[DayOfWeek.Sunday].Enabled = true;
			Assert.True(settings.ToDictionary()[DayOfWeek.Sunday].Enabled);
			Assert.Equal(7, settings.BusinessHours.Count);
		}

		[Fact]
		public void PreloadedOccurrencesGiveEachDayWhatTheRuleGives()
		{
			VCalendar calendar = VCalendar.Parse(
				"BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:7\r\nDTSTART:20261201T233000\r\nDTEND:20261202T003000\r\n" +
				"RRULE:FREQ=DAILY;INTERVAL=2\r\nEXDATE:20261205T233000\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			Event evt = calendar.GetMainEvent();
			DateTime first = new DateTime(2026, 12, 1);
			var expected = Enumerable.Range(0, 10).Select(i => evt.DatesInRange(first.AddDays(i), first.AddDays(i + 1), calendar, 0)).ToList();

			evt.PreloadDates(first, first.AddDays(10), calendar, 0);

			for (int i = 0; i < 10; i++)
				Assert.Equal(expected[i], evt.DatesInRange(first.AddDays(i), first.AddDays(i + 1), calendar, 0));
			Assert.Empty(evt.DatesInRange(first.AddDays(4), first.AddDays(5), calendar, 0).Where(d => d.Day == 5));
			Assert.Single(evt.DatesInRange(first.AddDays(12), first.AddDays(13), calendar, 0));
		}
	}
}
