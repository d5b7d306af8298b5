using System;
using System.IO;
using EvbeDex.Compression.Zip;
using EvbeDex.Standards.Calendaring;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	public class CalendarAndZipTests
	{
		private const string DailyMeeting =
			"BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:1\r\nSUMMARY:Stand-up\r\n" +
			"DTSTART:20261214T090000Z\r\nDTEND:20261214T091500Z\r\nRRULE:FREQ=DAILY;COUNT=3\r\n" +
			"BEGIN:VALARM\r\nACTION:DISPLAY\r\nTRIGGER:-PT15M\r\nEND:VALARM\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

		[Fact]
		public void RepeatingEventAlarmsFallInRangeInLocalTime()
		{
			VCalendar calendar = VCalendar.Parse(DailyMeeting);
			Event meeting = calendar.EventList[0];

			DateTime[] alarms = meeting.GetAllAlertsInRange(new DateTime(2026, 12, 14), new DateTime(2026, 12, 31), calendar, TimeSpan.FromHours(1), false);

			Assert.Equal("Stand-up", meeting.Summary);
			Assert.Equal(new[] { new DateTime(2026, 12, 14, 9, 45, 0), new DateTime(2026, 12, 15, 9, 45, 0), new DateTime(2026, 12, 16, 9, 45, 0) }, alarms);
			Assert.Equal(new DateTime(2026, 12, 15, 8, 45, 0), meeting.GetNextAlertInRange(new DateTime(2026, 12, 14, 9, 0, 0), DateTime.MaxValue.AddYears(-1), calendar));
			Assert.Equal(alarms, VCalendar.Parse(calendar.ToString()).EventList[0].GetAllAlertsInRange(new DateTime(2026, 12, 14), new DateTime(2026, 12, 31), calendar, TimeSpan.FromHours(1), false));
		}

		[Fact]
		public void ZipEntriesReadBackThroughTheWrappers()
		{
			MemoryStream buffer = new MemoryStream();
			ZipOutputStream zip = new ZipOutputStream(buffer);
			zip.IsStreamOwner = false;
			zip.UseZip64 = UseZip64.Off;
			zip.PutNextEntry(new ZipEntry("a.txt"));
			byte[] text = System.Text.Encoding.ASCII.GetBytes("hello zip");
			zip.Write(text, 0, text.Length);
			zip.Finish();
			zip.Close();

			buffer.Position = 0;
			ZipFile file = new ZipFile(buffer);
			ZipEntry entry = file.GetEntry("a.txt");
			using (StreamReader reader = new StreamReader(file.GetInputStream(entry)))
				Assert.Equal("hello zip", reader.ReadToEnd());
			foreach (ZipEntry each in file)
				Assert.Equal("a.txt", each.Name);
			Assert.Null(file.GetEntry("missing.txt"));
		}
	}
}
