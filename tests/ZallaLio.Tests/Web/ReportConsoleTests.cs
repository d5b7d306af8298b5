using System;
using System.Data;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.Helpers;
using ZallaLio.Common.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Tests.Servers;
using Xunit;

namespace ZallaLio.Tests.Web
{
	/// <summary>
	/// What the web's report console rests on: the report's HTML and summary, the histogram
	/// groupings of the trend queries, and the spool statistics of the service.
	/// </summary>
	[Collection("Servers")]
	public class ReportConsoleTests
	{
		private static Report DiskReport()
		{
			ReportDefinition definition = new ReportDefinition { ReportID = "R-disk", ReportFriendlyName = "UR_SumDiskUsage", Title = "Disk" };
			ReportTableConfig table = new ReportTableConfig { DefaultRows = "2", Sort = "DiskUsage", SortOrder = "DESC" };
			table.Data.Add("Folder", "Folder", "left", "{0}", "STRING");
			table.Data.Add("DiskUsage", "Size", "right", "{0:N1}", "DOUBLE");
			definition.TableConfig.Add(table);

			Report report = new Report { UsedDefinition = definition, Title = "Disk <usage>" };
			report.DT = ReportingEngine.BuildDataTable(definition, DateTime.MinValue, DateTime.MinValue);
			report.DT.Rows.Add("Inbox", 1.0);
			report.DT.Rows.Add("<Sent>", 3.0);
			report.DT.Rows.Add("Drafts", 2.0);
			return report;
		}

		[Fact]
		public void GeneratedReportShowsTheTopRowsSortedWithTheSummaryTotal()
		{
			Report report = DiskReport();
			report.LoadSummary();
			string html = report.Generate(true);

			Assert.Contains("Disk &lt;usage&gt;", html);
			Assert.True(html.IndexOf("&lt;Sent&gt;") < html.IndexOf("Drafts"));
			Assert.DoesNotContain(">Inbox<", html);
			Assert.Contains("3.0", html);
			Assert.Equal("6", report.SummaryDT.Rows[0]["SummaryDiskUsage"]);
		}

		[Fact]
		public void HourOfDayGroupingSumsEachSeriesIntoTheRowOfItsHour()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Hour", typeof(string));
			table.Columns.Add("MessagesIn", typeof(double));
			for (int hour = 0; hour < 24; hour++)
				table.Rows.Add(hour.ToString(), DBNull.Value);
			DateTime[] dates = { new DateTime(2026, 1, 1, 9, 0, 0), new DateTime(2026, 1, 2, 9, 0, 0), new DateTime(2026, 1, 2, 17, 0, 0) };
			DomainStatData[] results = { new DomainStatData { values = new[] { 2, 3, 4 } } };

			Assert.True(ReportingHelper.IsHistogram("HourDay", table, dates, results));
			Assert.Equal(5.0, table.Rows[9]["MessagesIn"]);
			Assert.Equal(4.0, table.Rows[17]["MessagesIn"]);

			Assert.False(ReportingHelper.IsHistogram("daily", table, dates, results));
			table.Rows.RemoveAt(0);
			Assert.False(ReportingHelper.IsHistogram("hourday", table, dates, results));
		}

		// A spool table's sender address carries quotes; the chart must still get valid JSON.
		[Fact]
		public void ChartJsonKeepsQuotedSenderAddresses()
		{
			Report report = new Report { DT = new DataTable() };
			report.DT.Columns.Add("Sender", typeof(string));
			report.DT.Columns.Add("Messages", typeof(int));
			report.DT.Rows.Add("\"Ann Lee\" <ann@example.com>", 3);
			Newtonsoft.Json.Linq.JObject chart = Newtonsoft.Json.Linq.JObject.Parse(RenbeRix.Reports.ReportQuery.ConvertDataReportToJSON(report));
			Assert.Equal("\"Ann Lee\" <ann@example.com>", (string)chart["rows"][0]["c"][0]["v"]);
		}

		[Fact]
		public void SpoolStatisticsNeedAValidSession()
		{
			TimeSpan[] frames = { TimeSpan.FromMinutes(5), TimeSpan.FromHours(1), TimeSpan.FromHours(24) };
			global::EvbeDex.ZallaLio.Remoting.Servers servers = new global::EvbeDex.ZallaLio.Remoting.Servers();

			Assert.Throws<SessionTimeOutException>(() => servers.GetSpoolStats("no-such-session", SpoolStatType.SenderEmailAddress, frames, 10));
			string session = global::EvbeDex.ZallaLio.Remoting.EmailReports.RemoteWrapper.passStr;
			Assert.All(servers.GetSpoolStats(session, SpoolStatType.SenderEmailAddress, frames, 10).Values, counts => Assert.Equal(3, counts.Count));
		}
	}
}
