namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.Diagnostics;
using System.Linq;
using EvbeDex.ZallaLio.BusinessLogicLayer.EmailReports;
using global::ZallaLio.RemoteInterface.DataClasses;

/// <summary>
/// Class for holding the Email reports data query methods
/// </summary>
public class QueryUR : QueryBase
{
	/// <summary>
	/// Pull the disk usage data
	/// </summary>
	/// <param name="e">The event args</param>
	/// <returns>The query data.</returns>
	public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
	{
		// Rows are cleared first, so running the report again on the same table does not append a
		// second set of folders.
		e.DataTbl.Rows.Clear();
		DataRow r;

		// One row is added per folder, in the order the list comes back. An empty list leaves the
		// table with no rows.
		var f = RemoteWrapper.remMail.ListFolders(RemoteWrapper.passStr, e.UserAddress, false);

		foreach (Folder fold in f)
		{
			r = e.DataTbl.NewRow();

			// The two well-known folder names are matched case-insensitively and shown under their
			// translated labels. Every other folder keeps its stored name.
			if (fold.Name.ToLowerInvariant() == "junk e-mail")
				r["Folder"] = ReportingEngine.Translate("@JunkEmail");
			else if (fold.Name.ToLowerInvariant() == "deleted items")
				r["Folder"] = ReportingEngine.Translate("@DeletedItems");
			else
				r["Folder"] = fold.Name;

			// 1048576 is 1024 × 1024, so a folder of 5,242,880 bytes shows as 5 MB. Dividing by a
			// double keeps the fraction.
			r["DiskUsage"] = (fold.Size / 1048576d); //Move to MB from bytes

			e.DataTbl.Rows.Add(r);
		}

		return e.DataTbl;
	}

	/// <summary>
	/// Get MessageData
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetMessageData(ReportConsoleEventArgs e)
	{
		// Result sets are written into the table's value columns by position, so the order of this
		// array decides which column each stat lands in.
		UserStatType[] statResults = new UserStatType[] { UserStatType.MessagesReceived, UserStatType.MessagesSent };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Message Traffic
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = { UserStatType.Aggregated, UserStatType.DomainMailIn, UserStatType.EmailForwarded, UserStatType.OutgoingSpam };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Throttled Message connections
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.ThrottledTooManyNewConnectionsFrom, UserStatType.ThrottledTooManyNewMsgsPerUser, UserStatType.ThrottledTooManyNewTotalMsgsPerUser };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Throttled limit violations
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.ThrottledMaxMsgSizeExceeded, UserStatType.ThrottledOverMaxNewConnectionsFrom, UserStatType.ThrottledOverMaxNewMsgsPerUser };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get SMTP In Usage
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.SmtpIncomingUsage, UserStatType.SmtpIncomingReceived };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get SMTP In Errors
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.SmtpIncomingBadMessage, UserStatType.SmtpIncomingException, UserStatType.SmtpIncomingException2 };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get SMTP Out Usage
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.SmtpOutgoingUsage, UserStatType.SmtpOutgoingAdded };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get SMTP Out Errors
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.SmtpOutgoingBadMessage, UserStatType.SmtpOutgoingException };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get POP Usage
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.PopUsage, UserStatType.PopDownloaded };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get POP Errors
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.PopBadUsernamePassword, UserStatType.PopException, UserStatType.PopException2 };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get IMAP Usage
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.ImapUsage, UserStatType.ImapFetched };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get IMAP Errors
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.ImapBadCommand, UserStatType.ImapBadUsernamePassword, UserStatType.ImapException };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Trusted Senders
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.TrustedSender};
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Containing Spam Header messages
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetIncSpam(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.SpamDeleted, UserStatType.SpamJunk, UserStatType.SpamSubject, UserStatType.EmailForwarded };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Outgoing SPAM
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetOutSpam(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.OutgoingSpam };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get GraayListing
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetGreyListing(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.Grey, UserStatType.GreyRecorded, UserStatType.GreyExpired };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Get Viruses Count
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
	{
		UserStatType[] statResults = new UserStatType[] { UserStatType.Viruses };
		return GetDataTableForUser(e, statResults);
	}

	/// <summary>
	/// Gets the stats
	/// </summary>
	/// <returns></returns>
	private static UserStatData[] GetStatisticsForUser(ReportConsoleEventArgs e, UserStatType[] types)
	{
		UserStatDataResult requestResults = GetStatisticResultForUser(e, types);
		return requestResults.results;
	}

	/// <summary>
	/// Gets the stats
	/// </summary>
	/// <returns></returns>
	private static UserStatDataResult GetStatisticResultForUser(ReportConsoleEventArgs e, UserStatType[] types)
	{
		// The report range is given in the user's local time. Both ends are converted to UTC with
		// the user's zone before the request, and the zone index is sent along as well.
		int timeZoneIndex = DateRangeHelper.GetUsersTimeZoneIndex(e.UserAddress);
		var tz = EvbeDex.Common.TimeZone.TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
		UserStatRequest sRequest = new UserStatRequest
			{
				startDate = tz.ConvertToUtc(e.DTStart),
				endDate = tz.ConvertToUtc(e.DTStop),
				step = GetGrouping(e.GroupBy),
				types = types,
				timeZoneIndex = timeZoneIndex
			};

		return RemoteWrapper.remMail.GetStatsForUser(RemoteWrapper.passStr, e.UserAddress, sRequest);
	}

	/// <summary>
	/// Pulls the actual statistics data from the database using the userstats system and formats it for display
	/// </summary>
	/// <param name="e"></param>
	/// <param name="types"></param>
	/// <returns></returns>
	private static DataTable GetDataTableForUser(ReportConsoleEventArgs e, UserStatType[] types)
	{
		// Get the stats for this reporting set
		var stats = GetStatisticResultForUser(e, types);

		// Check if the data is there for a histogram report form, then check for the grouping
		if (!CalcIfHistogramData(e, stats))
		{
			// number of result sets the table expects
			int rowCount = e.DataTbl.Columns.Count;

			// if the table already has the row set and count
			if (e.DataTbl.Rows.Count > 0)
				rowCount = e.DataTbl.Columns.Count - 1;

			// write values to the report
			for (int i = 0; i < stats.results.Length && stats.results.Length == rowCount; i++)
			{
				// Values are written only when the number of result sets equals rowCount. That is
				// the column count for an empty table, or one less once rows exist, because column
				// 0 then holds the period label. Any other count leaves the table as it was.
				if (e.DataTbl.Rows.Count > 0) // if the first row already has been built
				{
					// Once rows exist, each later result set is matched onto them row by row
					// rather than adding new rows.
					AdjustRows(e, stats, i);
				}
				else // if the first row was never built
				{
					// for every value we got back in the array, build a new entry in the datatable
					for (int ii = 0; ii < stats.results[i].values.Length; ii++)
					{
						// On an empty table the first result set creates rows, one per value, and
						// every result set fills its own column in those rows.
						DataRow newRow = e.DataTbl.NewRow();
						// Each value is stored in column k, the position of its result set.
						for (int k = 0; k < stats.results.Length; k++)
							if (ii < stats.results[k].values.Length)
								newRow[k] = stats.results[k].values[ii];
						e.DataTbl.Rows.Add(newRow);
					}

					// All result sets are written, so none of them go through AdjustRows.
					break;
				}
			}
		}

		return e.DataTbl;
	}

	/// <summary>
	/// Writes result set resultIndex into column resultIndex + 1 of the existing rows, pairing row
	/// b with resultDates[b] and values[b] by position. A value is written only when the row's
	/// period label matches that date for the current grouping; otherwise the cell gets "0".
	/// </summary>
	private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, int resultIndex)
	{
		// Column 0 holds the period label, so value columns start at 1.
		int rowOffset = 1;
		
		// Stops at whichever is shorter, the rows or the values, so any surplus on either side is
		// left untouched.
		for (int j = resultIndex, b = 0; b < e.DataTbl.Rows.Count && b < stats.results[j].values.Length; b++)
			{
				string compareValue = e.DataTbl.Rows[b][0].ToString();
				DateTime parsedCompareValue = new DateTime();

				switch (e.GroupBy.ToLowerInvariant())
					{
						#region Hourly
					case "hourly":
						{
							// get the date
							parsedCompareValue = DateTime.Parse(compareValue);

							// check for the hour being the same, if so add it
							if (parsedCompareValue.Hour == stats.resultDates[b].Hour)
								e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							else
								e.DataTbl.Rows[b][j + rowOffset] = "0";
							break;
						}
						#endregion
						#region Daily
					case "daily":
						{
							// get the date
							parsedCompareValue = DateTime.Parse(compareValue);

							// check for the date being the same, if so add it
							if (parsedCompareValue.Date.ToShortDateString() == stats.resultDates[b].ToShortDateString())
								e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							else
								e.DataTbl.Rows[b][j + rowOffset] = "0";

							break;
						}
						#endregion
						#region Weekly
					case "weekly":
						{
							// get the date
							parsedCompareValue = DateTime.Parse(compareValue);

							DateTime compareDate = stats.resultDates[b];
							// Walks back to the Sunday that starts the week, at most six days; a
							// Wednesday moves back three days. The row label must be that Sunday's
							// date for the value to be kept.
							while (compareDate.DayOfWeek != DayOfWeek.Sunday) //Get starting day of the week
								compareDate = compareDate.AddDays(-1);

							if (parsedCompareValue.Date.ToShortDateString() == compareDate.ToShortDateString())
								e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							else
								e.DataTbl.Rows[b][j + rowOffset] = "0";

							break;
						}
						#endregion
						#region Monthly
					case "monthly":
						{
							// get the date
							parsedCompareValue = DateTime.Parse(compareValue);

							// check for the date being the same, if so add it
							if (parsedCompareValue.Month == stats.resultDates[b].Month && parsedCompareValue.Year == stats.resultDates[b].Year)
								e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							else
								e.DataTbl.Rows[b][j + rowOffset] = "0";

							break;
						}
						#endregion
						#region Quarterly
					case "quarterly":
						{
							// get the date
							DateTime startRange = new DateTime();
							DateTime endRange = new DateTime();
							// The year is everything from two characters after the first 'Q', so a
							// label of "Q3" followed by a space and the year gives the year text.
							// Trim removes any surrounding spaces.
							string year = compareValue.Substring(compareValue.IndexOf('Q') + 2, compareValue.Length - (compareValue.IndexOf('Q') + 2));

							// check for the date being the same, if so add it
							if (compareValue.ToLowerInvariant().Contains("q1"))
							{
								// The date strings are written month/day/year and parsed with the
								// invariant culture.
								startRange = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
								endRange = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
							}
							else if (compareValue.ToLowerInvariant().Contains("q2"))
							{
								startRange = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
								endRange = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
							}
							else if (compareValue.ToLowerInvariant().Contains("q3"))
							{
								startRange = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
								endRange = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
							}
							else if (compareValue.ToLowerInvariant().Contains("q4"))
							{
								startRange = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
								endRange = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
							}

							// The range runs from the quarter's first day at midnight through the
							// end of its last day. A label with none of q1 to q4 leaves both
							// bounds at DateTime.MinValue, and every cell becomes "0".
							if (stats.resultDates[b] >= startRange && stats.resultDates[b] < endRange.AddDays(1))
								e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							else
								e.DataTbl.Rows[b][j + rowOffset] = "0";

							break;
						}
						#endregion
					default:
						{
							// Groupings not named above write the value with no date check.
							e.DataTbl.Rows[b][j + rowOffset] = stats.results[j].values[b];
							break;
						}
				}
			}
	}

	/// <summary>
	/// See if the data is for the histogram forms, if so slam the data together with the grouping added to the end.
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result)
	{
		// Column 0 holds the label, so result set ii goes into column ii + 1.
		int rowOffset = 1;
		bool returnVal = false;

		// Only the three folded groupings can return true. Any other grouping returns false, and
		// the caller then writes one row per period instead.
		switch (e.GroupBy.ToLowerInvariant())
		{
			// Hourly day
			case "hourday":
				{
					// safety never to be hit really, but just incase of a corrupt report
					if (e.DataTbl.Rows.Count != 24)
						return false;

					// The 24-row check, like the 7 and 12 below, returns false instead of folding
					// when the table is not laid out for that view.
					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						for (int ii = 0; ii < result.results.Length; ii++)
						{
							// Each date adds into the row for its hour, 0 to 23, so values from
							// different days accumulate: 3 at 09:00 one day and 4 at 09:00 the
							// next leave 7 in row 9. Every result set needs at least one value per
							// entry in resultDates.
							object currVal = e.DataTbl.Rows[result.resultDates[i].Hour][ii + rowOffset];
							// An empty or null cell counts as 0; anything else must parse as an
							// int.
							var currIntVal = currVal == null || currVal.ToString() == "" ? 0 : int.Parse(currVal.ToString());
							currIntVal += result.results[ii].values[i];
							e.DataTbl.Rows[result.resultDates[i].Hour][ii + rowOffset] = currIntVal;
						}
					}
				}
				break;
			// Day of week
			case "dayweek":
				{
					// safety never to be hit really, but just incase of a corrupt report
					if (e.DataTbl.Rows.Count != 7)
						return false;

					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						for (int ii = 0; ii < result.results.Length; ii++)
						{
							// DayOfWeek numbers Sunday as 0, so Sunday lands in row 0 and Saturday
							// in row 6.
							object currVal = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][ii + rowOffset];
							var currIntVal = currVal == null || currVal.ToString() == "" ? 0 : int.Parse(currVal.ToString());
							currIntVal += result.results[ii].values[i];
							e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][ii + rowOffset] = currIntVal;
						}
					}
				}
				break;
			// Month of year
			case "monthyear":
				{
					// safety never to be hit really, but just incase of a corrupt report
					if (e.DataTbl.Rows.Count != 12)
						return false;

					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						for (int ii = 0; ii < result.results.Length; ii++)
						{
							// Month runs from 1 to 12, so January goes to row 0 and December to
							// row 11.
							object currVal = e.DataTbl.Rows[result.resultDates[i].Month - 1][ii + rowOffset];
							var currIntVal = currVal == null || currVal.ToString() == "" ? 0 : int.Parse(currVal.ToString());
							currIntVal += result.results[ii].values[i];
							e.DataTbl.Rows[result.resultDates[i].Month - 1][ii + rowOffset] = currIntVal;
						}
					}
				}
				break;
		}
		return returnVal;
	}

	/// <summary>
	/// Writes already calculated values into the table, one column per entry
	/// </summary>
	/// <param name="e"></param>
	/// <param name="stats"></param>
	/// <param name="calcResults"></param>
	/// <returns></returns>
	private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, UserStatDataResult stats, Dictionary<string, List<double>> calcResults)
	{
		// Same flow as the per-user path, but the values are already computed doubles keyed by
		// column name.
		if (!CalcIfHistogramData(e, stats, calcResults))
		{
			foreach (KeyValuePair<string, List<double>> calcResult in calcResults)
				AdjustRows(e, stats, calcResult.Value, calcResult.Key);
		}

		return e.DataTbl;
	}

	/// <summary>
	/// usedData and stats.resultDates must each hold at least as many entries as the table has
	/// rows, since row indexes both.
	/// </summary>
	private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, List<double> usedData, string colName)
	{
		for (int row = 0; row < e.DataTbl.Rows.Count; row++)
		{
			string compareValue = e.DataTbl.Rows[row][0].ToString();
			DateTime parsedCompareValue = new DateTime();

			switch (e.GroupBy.ToLowerInvariant())
			{
				case "hourly":
					{
						parsedCompareValue = DateTime.Parse(compareValue);

						if (parsedCompareValue.Hour == stats.resultDates[row].Hour)
							e.DataTbl.Rows[row][colName] = usedData[row];
						else
							e.DataTbl.Rows[row][colName] = "0";
						break;
					}
				case "daily":
					{
						parsedCompareValue = DateTime.Parse(compareValue);

						if (parsedCompareValue.Date.ToShortDateString() == stats.resultDates[row].ToShortDateString())
							e.DataTbl.Rows[row][colName] = usedData[row];
						else
							e.DataTbl.Rows[row][colName] = "0";
						break;
					}
				case "weekly":
					{
						parsedCompareValue = DateTime.Parse(compareValue);

						DateTime compareDate = stats.resultDates[row];
						while (compareDate.DayOfWeek != DayOfWeek.Sunday) //Get starting day of the week
							compareDate = compareDate.AddDays(-1);

						if (parsedCompareValue.Date.ToShortDateString() == compareDate.ToShortDateString())
							e.DataTbl.Rows[row][colName] = usedData[row];
						else
							e.DataTbl.Rows[row][colName] = "0";
						break;
					}
				case "monthly":
					{
						parsedCompareValue = DateTime.Parse(compareValue);

						if (parsedCompareValue.Month == stats.resultDates[row].Month && parsedCompareValue.Year == stats.resultDates[row].Year)
							e.DataTbl.Rows[row][colName] = usedData[row];
						else
							e.DataTbl.Rows[row][colName] = "0";
						break;
					}
				case "quarterly":
					{
						DateTime startRange = new DateTime();
						DateTime endRange = new DateTime();
						string year = compareValue.Substring(compareValue.IndexOf('Q') + 2, compareValue.Length - (compareValue.IndexOf('Q') + 2));

						if (compareValue.ToLowerInvariant().Contains("q1"))
						{
							startRange = DateTime.Parse("1/1/" + year.Trim(), CultureInfo.InvariantCulture);
							endRange = DateTime.Parse("3/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (compareValue.ToLowerInvariant().Contains("q2"))
						{
							startRange = DateTime.Parse("4/1/" + year.Trim(), CultureInfo.InvariantCulture);
							endRange = DateTime.Parse("6/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (compareValue.ToLowerInvariant().Contains("q3"))
						{
							startRange = DateTime.Parse("7/1/" + year.Trim(), CultureInfo.InvariantCulture);
							endRange = DateTime.Parse("9/30/" + year.Trim(), CultureInfo.InvariantCulture);
						}
						else if (compareValue.ToLowerInvariant().Contains("q4"))
						{
							startRange = DateTime.Parse("10/1/" + year.Trim(), CultureInfo.InvariantCulture);
							endRange = DateTime.Parse("12/31/" + year.Trim(), CultureInfo.InvariantCulture);
						}

						if (stats.resultDates[row] >= startRange && stats.resultDates[row] < endRange.AddDays(1))
							e.DataTbl.Rows[row][colName] = usedData[row];
						else
							e.DataTbl.Rows[row][colName] = "0";
						break;
					}
				default:
					{
						e.DataTbl.Rows[row][colName] = usedData[row];
						break;
					}
			}
		}
	}

	/// <summary>
	/// See if the data is for the histogram forms, if so add the calculated values into the matching rows.
	/// </summary>
	/// <param name="e"></param>
	/// <param name="result"></param>
	/// <param name="calcResults"></param>
	/// <returns></returns>
	private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result, Dictionary<string, List<double>> calcResults)
	{
		// Unlike the per-user version, values are doubles and columns are addressed by name rather
		// than position.
		bool returnVal = false;

		switch (e.GroupBy.ToLowerInvariant())
		{
			// Hourly day
			case "hourday":
				{
					if (e.DataTbl.Rows.Count != 24)
						return false;

					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						foreach (KeyValuePair<string, List<double>> calcResult in calcResults)
						{
							List<double> values = calcResult.Value;
							// A column whose list has fewer values than there are dates is skipped
							// entirely rather than partly added.
							if (values.Count < result.resultDates.Length)
								continue;

							object currVal = e.DataTbl.Rows[result.resultDates[i].Hour][calcResult.Key];
							// Existing cell text must parse as a double; an empty or null cell
							// starts from 0.
							double currDoubleVal = currVal == null || currVal.ToString() == "" ? 0d : double.Parse(currVal.ToString());
							currDoubleVal += values[i];
							e.DataTbl.Rows[result.resultDates[i].Hour][calcResult.Key] = currDoubleVal;
						}
					}
				}
				break;
			// Day of week
			case "dayweek":
				{
					if (e.DataTbl.Rows.Count != 7)
						return false;

					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						foreach (KeyValuePair<string, List<double>> calcResult in calcResults)
						{
							List<double> values = calcResult.Value;
							if (values.Count < result.resultDates.Length)
								continue;

							object currVal = e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][calcResult.Key];
							double currDoubleVal = currVal == null || currVal.ToString() == "" ? 0d : double.Parse(currVal.ToString());
							currDoubleVal += values[i];
							e.DataTbl.Rows[(int)result.resultDates[i].DayOfWeek][calcResult.Key] = currDoubleVal;
						}
					}
				}
				break;
			// Month of year
			case "monthyear":
				{
					if (e.DataTbl.Rows.Count != 12)
						return false;

					returnVal = true;
					for (int i = 0; i < result.resultDates.Length; i++)
					{
						foreach (KeyValuePair<string, List<double>> calcResult in calcResults)
						{
							List<double> values = calcResult.Value;
							if (values.Count < result.resultDates.Length)
								continue;

							object currVal = e.DataTbl.Rows[result.resultDates[i].Month - 1][calcResult.Key];
							double currDoubleVal = currVal == null || currVal.ToString() == "" ? 0d : double.Parse(currVal.ToString());
							currDoubleVal += values[i];
							e.DataTbl.Rows[result.resultDates[i].Month - 1][calcResult.Key] = currDoubleVal;
						}
					}
				}
				break;
		}
		return returnVal;
	}
}
