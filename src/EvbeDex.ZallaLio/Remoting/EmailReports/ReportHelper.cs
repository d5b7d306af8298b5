/*
 * Turns saved custom report items into configured report objects and converts chart type names
 * between two naming schemes. A list of items is filtered by each report's level against a
 * domain's settings, and each remaining item is fetched from the reporting engine. Its row count,
 * sort, grouping column and chart settings are then written into every table and chart config of
 * the report. For charts, the variant flags already on the config are carried over to the new
 * chart type, and up to two Y value columns are set, added or removed as a group.
 */
using System;
using System.Collections.Generic;

using EvbeDex.Common;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
	using CustomReport = EvbeDex.ZallaLio.MailStore.Stats.CustomReport;
	using CustomReportItem = EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem;
	using global::ZallaLio.RemoteInterface.DataClasses;

	public class ReportHelper
	{
		/// <summary>
		/// Maps an internal chart code to its display label, e.g. "Bar3D" gives "Bar (3D)" and
		/// "Pie2D" gives "Pie (Flat)". The match uses case-sensitive Contains in a fixed order
		/// (Bar, Line, Area, Pie), so a string holding both "Bar" and "Line" resolves to Bar.
		/// Anything else yields "None".
		/// </summary>
		public static string DetermineChart(string chartType)
		{
			if (chartType.Contains("Bar") && chartType.Contains("3D"))
				return "Bar (3D)";
			else if (chartType.Contains("Bar") && chartType.Contains("2D"))
				return "Bar (Flat)";
			else if (chartType.Contains("Line") && chartType.Contains("3D"))
				return "Line (3D)";
			else if (chartType.Contains("Line") && chartType.Contains("2D"))
				return "Line (Flat)";
			else if (chartType.Contains("Area") && chartType.Contains("3D"))
				return "Area (3D)";
			else if (chartType.Contains("Area") && chartType.Contains("2D"))
				return "Area (Flat)";
			else if (chartType.Contains("Pie") && chartType.Contains("3D"))
				return "Pie (3D)";
			else if (chartType.Contains("Pie") && chartType.Contains("2D"))
				return "Pie (Flat)";
			else
				return "None";
		}

		/// <summary>
		/// Maps a display label back to an internal code with variant suffixes. It tests for "Flat"
		/// rather than "2D", so it accepts the labels produced by the other overload. Example:
		/// "Line (Flat)" with isSmooth and isStacked gives "Line2Dsmoothstacked". Suffixes are
		/// always appended in the order smooth, clustered, stacked.
		/// </summary>
		public static string DetermineChart(string chartType, bool isSmooth, bool isClustered, bool isStacked)
		{
			string chartOptions = string.Empty;
			if (isSmooth)
				chartOptions += "smooth";
			if (isClustered)
				chartOptions += "clustered";
			if (isStacked)
				chartOptions += "stacked";
			if (chartType.Contains("Bar") && chartType.Contains("3D"))
				return "Bar3D" + chartOptions;
			else if (chartType.Contains("Bar") && chartType.Contains("Flat"))
				return "Bar2D" + chartOptions;
			else if (chartType.Contains("Line") && chartType.Contains("3D"))
				return "Line3D" + chartOptions;
			else if (chartType.Contains("Line") && chartType.Contains("Flat"))
				return "Line2D" + chartOptions;
			else if (chartType.Contains("Area") && chartType.Contains("3D"))
				return "Area3D" + chartOptions;
			else if (chartType.Contains("Area") && chartType.Contains("Flat"))
				return "Area2D" + chartOptions;
			else if (chartType.Contains("Pie") && chartType.Contains("3D"))
				return "Pie3D" + chartOptions;
			else if (chartType.Contains("Pie") && chartType.Contains("Flat"))
				return "Pie2D" + chartOptions;
			else
				return "None";
		}

		/// <summary>
		/// Splits a comma-separated string without trimming. "a,,b" gives ["a", "", "b"] and ",a"
		/// gives ["", "a"], but a trailing comma adds no empty entry ("a," gives ["a"]) because the
		/// tail is only added when start is still inside the string. An empty string gives an empty
		/// list.
		/// </summary>
		public static List<string> FilterFromQuery(string filters)
		{
			List<string> filterList = new List<string>();
			int start = 0;
			int length = 0;
			for (int i = 0; i < filters.Length; i++)
			{
				if (filters[i] == ',')
				{
					length = i - start;
					filterList.Add(filters.Substring(start, length));
					start = i + 1;
				}
			}
			if (start < filters.Length)
				filterList.Add(filters.Substring(start));
			return filterList;
		}

		/// <summary>
		/// Returns a list of reports for a custom report aggregation
		/// </summary>
		public static List<Report> CreateCustomReportList(CustomReport customReport, Dictionary<string, object> specs, Domain domain) 
		{
			List<Report> rptList = new List<Report>();

			// Items keep their saved order. Items whose report level is hidden for the domain are
			// skipped rather than returned empty.
			foreach (CustomReportItem item in customReport.CustomReportItems) 
				if (CheckViewingSettings(item.idReport, domain))
					rptList.Add(CreateCustomReport(item, specs));
			
			return rptList;
		}

		/// <summary>
		/// Creates a custom version of a report using the CustomReportItem object and common
		/// specifications. This will allow things like the style to be altered.
		/// </summary>
		/// <param name="item">The item to use to build the report</param>
		/// <param name="specs">The specifications used to generate the report</param>
		/// <returns>A report with style changes based on the CustomReportItem</returns>
		public static Report CreateCustomReport(CustomReportItem item, Dictionary<string, object> specs)
		{
			// The shared specs dictionary is changed in place, so each item's grouping replaces
			// the previous one, and the caller sees the last item's value afterwards. GroupBy is
			// only overwritten when the caller already supplied that key.
			if (specs.ContainsKey("GroupBy"))
				specs["GroupBy"] = item.groupBy;

			Report rpt = ReportingEngine.GetReport(item.idReport, specs, "");
			rpt.Title = item.name;
			// The title is set before the config update, and the stored sort order is passed as
			// text so UpdateReportConfig can match "True" or "Ascending".
			return UpdateReportConfig(rpt, item.rowsToShow.ToString(), item.sortBy, item.sortOrder.ToString(), item.chartType, item.chartValue1, item.chartValue2, item.groupBy);
		}

		/// <summary>
		/// Used to check the level of the report and verify the domain has been marked
		/// to show the specified report level.
		/// </summary>
		public static bool CheckViewingSettings(string rptId, Domain domain)
		{
			// With no domain there are no settings to check, so every report is shown.
			if (domain == null)
				return true;

			bool alwaysShow = false;
			bool alwaysShowParsed = false;
			// alwaysShow only takes effect when it parses as a boolean and is true; a missing key,
			// "false" or unparsable text falls through to the level check.
			if(ReportingEngine.GetCustomVariables(rptId).ContainsKey("alwaysShow"))
				alwaysShowParsed = bool.TryParse(ReportingEngine.GetCustomVariables(rptId)["alwaysShow"], out alwaysShow);
			if (!alwaysShowParsed || !alwaysShow)
			{
				// A missing reportLevel becomes "", and any level other than domainadmin or user
				// is always shown. The comparison ignores case.
				string reportLevel = ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel") ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
				if ((reportLevel.ToLowerInvariant() == "domainadmin") && (!domain.settings.showDomainReports))
					return false;
				if ((reportLevel.ToLowerInvariant() == "user") && (!domain.settings.showUserReports))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Any exception in the loops is caught, and the report is returned with only the changes
		/// made before the failure. A null groupby or chartType therefore leaves the remaining
		/// configs unchanged instead of throwing.
		/// </summary>
		public static Report UpdateReportConfig(Report rptToUpdate, object defaultRows, object sort, object sortOrder, object chartType, object value1, object value2, string groupby)
		{
			try
			{
				foreach (ReportTableConfig rcc in rptToUpdate.UsedDefinition.TableConfig)
				{
					rcc.DefaultRows = defaultRows.ToString();
					rcc.Sort = sort.ToString();
					
					//Hack to work around issues when sort order is saved in IE.
					if(sortOrder.ToString().ToUpper() == "TRUE" || sortOrder.ToString().ToUpper() == "ASCENDING")
						rcc.SortOrder = "ASC";
					else
						rcc.SortOrder = "DESC";

					// Only the first data column and its localized title change. An unrecognized
					// grouping leaves the report's own first column in place.
					switch (groupby.ToLowerInvariant())
					{
						case "hourly":
							rcc.Data.Column[0] = "Hourly";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_Hourly");
							break;
						case "hourday":
							rcc.Data.Column[0] = "HourDay";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_HourDay");
							break;
						case "daily":
							rcc.Data.Column[0] = "Daily";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_Daily");
							break;
						case "dayweek":
							rcc.Data.Column[0] = "DayWeek";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_DayWeek");
							break;
						case "weekly":
							rcc.Data.Column[0] = "Weekly";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_Weekly");
							break;
						case "monthly":
							rcc.Data.Column[0] = "Monthly";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_Monthly");
							break;
						case "monthyear":
							rcc.Data.Column[0] = "MonthYear";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_MonthYear");
							break;
						case "quarterly":
							rcc.Data.Column[0] = "Quarterly";
							rcc.Data.Title[0] = ResourceManager.GetGlobalResourceString("~ReportColTitle_Quarterly");
							break;
					}
				}
				foreach (ReportChartConfig rcc in rptToUpdate.UsedDefinition.ChartConfig)
				{
					rcc.Sort = sort.ToString();
					
					//Hack to work around issues when sort order is saved in IE.
					if (sortOrder.ToString().ToUpper() == "TRUE" || sortOrder.ToString().ToUpper() == "ASCENDING")
						rcc.SortOrder = "ASC";
					else
						rcc.SortOrder = "DESC";


					bool isSmooth = false;
					bool isClustered = false;
					bool isStacked = false;

					// The variant flags are read from the config's current chart type before it is
					// replaced, so the variant survives a type change. Example: an existing
					// "Bar3Dstacked" with chartType "Line (Flat)" becomes "Line2Dstacked".
					if (rcc.ChartType.ToUpper().Contains("CLUSTERED"))
						isClustered = true;
					if (rcc.ChartType.ToUpper().Contains("STACKED"))
						isStacked = true;
					if (rcc.ChartType.ToUpper().Contains("SMOOTH"))
						isSmooth = true;
					
                    rcc.ChartType = DetermineChart(chartType.ToString(), isSmooth, isClustered, isStacked);

					// This switch uses the same grouping names as the table switch above, so table
					// and chart label the same column.
					switch (groupby.ToLowerInvariant())
					{
						case "hourly":
							rcc.LabelCol = "Hourly";
							break;
						case "hourday":
							rcc.LabelCol = "HourDay";
							break;
						case "daily":
							rcc.LabelCol = "Daily";
							break;
                        case "dayweek":
                            rcc.LabelCol = "DayWeek";
                            break;
						case "weekly":
							rcc.LabelCol = "Weekly";
							break;
						case "monthly":
							rcc.LabelCol = "Monthly";
							break;
						case "monthyear":
							rcc.LabelCol = "MonthYear";
							break;
						case "quarterly":
							rcc.LabelCol = "Quarterly";
							break;
					}

					// Runs after ChartType is set, because it may reset ChartType to "None".
					DetermineChartOptions(value1.ToString(), value2.ToString(), rptToUpdate, rcc);
				}

			}
			catch { }

			return rptToUpdate;
		}
		
		/// <summary>
		/// Only visible report options named Value1 or Value2 have an effect. YDataItem's Column,
		/// Align, Title, FormatString and ColType lists and YValueColor are parallel, so every add
		/// or remove touches all six at the same index.
		/// </summary>
		private static void DetermineChartOptions(string chartVal1, string chartVal2, Report Rpt, ReportChartConfig rcc)
		{
			for (int i = 0; i < Rpt.UsedDefinition.RptOptions.Count; i++)
			{
				if (Rpt.UsedDefinition.RptOptions[i].Visible)
				{

					switch (Rpt.UsedDefinition.RptOptions[i].Name)
					{
						case "Value1":
							if (rcc.YDataItem.Column.Count > 0)
							{
								if (chartVal1.ToUpper() != "NONE")
								{
									// Replacing an existing first series keeps its Align,
									// FormatString and ColType entries and only changes the
									// column, title and first palette color.
									rcc.YDataItem.Column[0] = chartVal1;
									rcc.YDataItem.Title[0] = ReportingEngine.GetReportTitle(Rpt, chartVal1);
									rcc.YValueColor[0] = ReportingEngine.ColorWheel.RptColors[0].DatColorHex;
								}
								else
									rcc.ChartType = "None";
							}
							else
							{
								if (chartVal1.ToUpper() != "NONE")
								{
									// Appending to empty lists puts this series at index 0 and
									// fills every parallel list with defaults.
									rcc.YDataItem.Column.Add(chartVal1);
									rcc.YDataItem.Align.Add("left");
									rcc.YDataItem.Title.Add(ReportingEngine.GetReportTitle(Rpt, chartVal1));
									rcc.YDataItem.FormatString.Add("{0:0}");
									rcc.YDataItem.ColType.Add("STRING");
									rcc.YValueColor.Add(ReportingEngine.ColorWheel.RptColors[0].DatColorHex);
								}
								else
									rcc.ChartType = "None";
							}
							break;
						case "Value2":
							if (rcc.YDataItem.Column.Count > 1)
							{
								// A second series equal to the first, or "None", is removed at
								// index 1 from all six lists so their lengths stay matched.
								if (chartVal2.ToUpper() != "NONE" && chartVal2 != chartVal1)
								{
									rcc.YDataItem.Column[1] = chartVal2;
									rcc.YDataItem.Title[1] = ReportingEngine.GetReportTitle(Rpt, chartVal2);
									rcc.YValueColor[1] = ReportingEngine.ColorWheel.RptColors[1].DatColorHex;
								}
								else
								{
									rcc.YDataItem.Column.RemoveAt(1);
									rcc.YDataItem.Align.RemoveAt(1);
									rcc.YDataItem.Title.RemoveAt(1);
									rcc.YDataItem.FormatString.RemoveAt(1);
									rcc.YDataItem.ColType.RemoveAt(1);
									rcc.YValueColor.RemoveAt(1);
								}
							}
							else
							{
								// Appending here lands at index 1 only if Value1 has already
								// filled index 0. If this option is handled first on empty lists,
								// it becomes the only series but still takes the second palette
								// color.
								if (chartVal2 != chartVal1 && chartVal2.ToUpper() != "NONE")
								{
									rcc.YDataItem.Column.Add(chartVal2);
									rcc.YDataItem.Align.Add("left");
									rcc.YDataItem.Title.Add(ReportingEngine.GetReportTitle(Rpt, chartVal2));
									rcc.YDataItem.FormatString.Add("{0:0}");
									rcc.YDataItem.ColType.Add("STRING");
									rcc.YValueColor.Add(ReportingEngine.ColorWheel.RptColors[1].DatColorHex);
								}
							}
							break;
					}
				}
			}
			// A chart left with no Y columns is switched off even if neither option was visible.
			if (rcc.YDataItem.Column.Count == 0)
				rcc.ChartType = "None";
		}
	}
}
