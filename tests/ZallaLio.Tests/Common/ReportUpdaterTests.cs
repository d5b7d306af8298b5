using System.Collections.Generic;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class ReportUpdaterTests
	{
		[Fact]
		public void AppliesChosenOptionsToTheReportsDefinition()
		{
			var definition = new ReportDefinition();
			definition.TableConfig.Add(new ReportTableConfig { DefaultRows = "10", Sort = "Date", SortOrder = "ASC" });
			var chart = new ReportChartConfig { ChartType = "line", Sort = "Date" };
			chart.YDataItem.Add("Sent", "Sent", "right", "", "int");
			chart.YDataItem.Add("Received", "Received", "right", "", "int");
			chart.YValueColor.AddRange(new[] { "#111111", "#222222" });
			definition.ChartConfig.Add(chart);
			var report = new Report { UsedDefinition = definition };

			ReportUpdater.UpdateReportConfig(report, "25", "", "Descending", "", new List<string> { "Received", "Unknown" }, "Domain");

			Assert.Equal("25", definition.TableConfig[0].DefaultRows);
			Assert.Equal("Date", definition.TableConfig[0].Sort);
			Assert.Equal("DESC", definition.TableConfig[0].SortOrder);
			Assert.Equal("line", chart.ChartType);
			Assert.Equal(new[] { "Received" }, chart.YDataItem.Column);
			Assert.Equal(new[] { "#222222" }, chart.YValueColor);
			Assert.Equal("Domain", report.Vars["GroupBy"]);
			Assert.True(ReportUpdater.DetermineDBSortOrder("Ascending"));
			Assert.Equal("DESC", ReportUpdater.DetermineDBSortOrder(false));
		}
	}
}
