using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvbeDex.ReportEngine;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	public class ReportingEngineTests
	{
		[Fact]
		public void ReportIsBuiltFromItsDefinitionAndFilledByTheQueryHandler()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				File.WriteAllText(Path.Combine(dir, "Colors.xml"), "<Colors><Color DatColorHex=\"#112233\"/></Colors>");
				File.WriteAllText(Path.Combine(dir, "DataItems.xml"), "<DataItems><DataItem Column=\"DiskUsage\" Title=\"Disk\" ColType=\"DOUBLE\"/></DataItems>");
				File.WriteAllText(Path.Combine(dir, "disk.xml"),
					"<Report ID=\"R1\" FriendlyName=\"UR_DiskUsage\" Title=\"Disk usage\"><Variable Name=\"reportLevel\" Value=\"user\"/>" +
					"<Table><Column Name=\"Folder\"/><Column Name=\"DiskUsage\"/></Table><Chart ChartType=\"Bar\" LabelCol=\"Folder\"><Column Name=\"DiskUsage\"/></Chart></Report>");
				File.WriteAllText(Path.Combine(dir, "list.txt"), "disk.xml\n");
				ReportingEngine.ConfigDirectory = dir;
				ReportingEngine.AddColorWheel(Path.Combine(dir, "Colors.xml"));
				ReportingEngine.AddDataItems(Path.Combine(dir, "DataItems.xml"));
				ReportingEngine.AddReportFromConfig(Path.Combine(dir, "list.txt"));

				ReportQueryEventHandler fill = (sender, args) =>
				{
					DataTable table = ReportingEngine.BuildDataTable(args.DataReport.UsedDefinition, DateTime.MinValue, DateTime.MinValue);
					table.Rows.Add("Inbox", 2.5);
					args.DataReport.DT = table;
				};
				ReportingEngine.OnQueryData += fill;
				Report report = ReportingEngine.GetReport("R1", new Dictionary<string, object>());
				ReportingEngine.OnQueryData -= fill;

				Assert.Equal("Disk usage", report.Title);
				Assert.Equal(typeof(double), report.DT.Columns["DiskUsage"].DataType);
				Assert.Equal(2.5, report.DT.Rows[0]["DiskUsage"]);
				Assert.Equal("Disk", ReportingEngine.GetReportTitle(report, "DiskUsage"));
				Assert.Equal("#112233", report.UsedDefinition.ChartConfig[0].YValueColor[0]);
				Assert.Equal("user", ReportingEngine.GetCustomVariables("R1")["reportLevel"]);
				Assert.Throws<ArgumentException>(() => ReportingEngine.GetReport("nope", null));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
