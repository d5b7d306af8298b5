using System;
using EvbeDex.Standards.Calendaring;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	public class RecurrenceTests
	{
		[Fact]
		public void MonthlyAndYearlyRulesExpandOrdinalsSetPosAndSkipMissingDays()
		{
			RecurringRule lastFriday = RecurringRule.Parse("FREQ=MONTHLY;BYDAY=-1FR;COUNT=3");
			Assert.Equal(new[] { new DateTime(2026, 1, 30, 10, 0, 0), new DateTime(2026, 2, 27, 10, 0, 0), new DateTime(2026, 3, 27, 10, 0, 0) },
				lastFriday.GetDates(new DateTime(2026, 1, 30, 10, 0, 0)));

			RecurringRule lastWeekday = RecurringRule.Parse("FREQ=MONTHLY;BYDAY=MO,TU,WE,TH,FR;BYSETPOS=-1;COUNT=2");
			Assert.Equal(new[] { new DateTime(2026, 1, 30), new DateTime(2026, 2, 27) }, lastWeekday.GetDates(new DateTime(2026, 1, 30)));

			RecurringRule leapDay = RecurringRule.Parse("FREQ=YEARLY;BYMONTH=2;BYMONTHDAY=29;COUNT=2");
			Assert.Equal(new[] { new DateTime(2024, 2, 29), new DateTime(2028, 2, 29) }, leapDay.GetDates(new DateTime(2024, 2, 29)));
			Assert.Equal("FREQ=YEARLY;COUNT=2;BYMONTHDAY=29;BYMONTH=2", leapDay.ToString());
		}

		[Fact]
		public void WeeklyEventWithIntervalUntilAndExcludedDateGivesItsDatesInRange()
		{
			VCalendar calendar = VCalendar.Parse(
				"BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:2\r\nDTSTART:20261214T090000Z\r\nDTEND:20261214T100000Z\r\n" +
				"RRULE:FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE;UNTIL=20261231T235959Z\r\nEXDATE:20261216T090000Z\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			Event meeting = calendar.GetMainEvent();

			DateTime[] dates = meeting.DatesInRange(new DateTime(2026, 12, 1), new DateTime(2027, 1, 31), calendar, TimeSpan.FromHours(1));

			Assert.Equal(new[] { new DateTime(2026, 12, 14, 10, 0, 0), new DateTime(2026, 12, 28, 10, 0, 0), new DateTime(2026, 12, 30, 10, 0, 0) }, dates);
			Assert.Equal(RecurringRule.FrequencyTypes.Weekly, meeting.RRule.Frequency);
			Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Wednesday }, meeting.RRule.Days);
		}
	}
}
