namespace RenbeRix.Reports.DataQueries
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;

	using global::ZallaLio.Config.FileStorage;
	using global::ZallaLio.RemoteInterface.DataClasses;

	using global::EvbeDex.ReportEngine;
	using global::EvbeDex.Common.Text;

	/// <summary>
	/// Report queries for a single user account. Each public method fills and returns the caller's
	/// DataTable held in the event args, so the table's columns must already be laid out for the
	/// report being built.
	/// </summary>
	public class QueryUR : QueryBase
	{
		/// <summary>
		/// Retrieves disk usage info from a user accout
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Populated datatable</returns>
		public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
		{

			// Rows are cleared first because the same table instance is reused between requests;
			// without this the folder rows would be appended to the old ones.
			e.DataTbl.Rows.Clear();
			foreach(Folder folder in HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, e.ImpUserEmail))
            {
                DataRow currentRow = e.DataTbl.NewRow();
				currentRow["Folder"] = folder.IsTranslatableAutomaticFolder ? ReportingEngine.Translate(folder.FolderResourceID) : FolderNameTranslater.UnTranslate(folder.Name);
                // Folder.Size is in bytes; dividing by 1048576.0 gives megabytes as a double, e.g.
                // 5242880 bytes becomes 5.0.
                currentRow["DiskUsage"] = folder.Size / 1048576.0;
                e.DataTbl.Rows.Add(currentRow);
            }

			// Add the user File Storage usage as well if it is enabled
			if(e.ImpDomainName == null || e.ImpDomainName.Length == 0)
			{
				// With no domain given, it is taken from the part after '@'. An address without
				// '@' makes index 1 throw.
				e.ImpDomainName = e.ImpUserEmail.Split('@')[1];
			}
			double totalSpaceUsedInKB = HelperClasses.RemoteWrapper.GetFileStoreSizeInKb(Global.CurrentUser, e.ImpDomainName, e.ImpUserEmail.Split('@')[0]);
			// File storage under 1 MB (1024 KB) gets no row at all, so an empty or tiny store
			// never shows in the chart.
			if(totalSpaceUsedInKB >= 1024)
			{
				DataRow currentRow = e.DataTbl.NewRow();
				// Square brackets mark this row as file storage rather than a mail folder of the
				// same name.
				currentRow["Folder"] = String.Format("[{0}]", ReportingEngine.Translate("@FileStorage"));
				currentRow["DiskUsage"] = totalSpaceUsedInKB / 1024.0;
				e.DataTbl.Rows.Add(currentRow);
			}

			return e.DataTbl;
		}

		/// <summary>
		/// Retrieves disk usage info for File Storage from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Populated datatable</returns>
		public static DataTable GetFileStorageDiskUsage(ReportConsoleEventArgs e)
		{
			e.DataTbl.Rows.Clear();

			// Add the user File Storage usage as well if it is enabled
			if (e.ImpDomainName == null || e.ImpDomainName.Length == 0)
			{
				e.ImpDomainName = e.ImpUserEmail.Split('@')[1];
			}

			// Here the user name comes from StripUserName rather than a split on '@'; the two must
			// resolve to the same account as GetDiskUsage does.
			FileStoreData fileStore = HelperClasses.RemoteWrapper.GetFileStore(Global.CurrentUser, e.ImpDomainName, e.ImpUserEmail.StripUserName());
			BuildDataTableForFileStorageDiskUsage(e.DataTbl, fileStore.RootFolder);

			return e.DataTbl;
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
		/// Builds the data table for file storage disk usage. Goes through all subfolders recursively.
		/// </summary>
		/// <param name="dataTbl">The data TBL.</param>
		/// <param name="folder">The folder.</param>
		private static void BuildDataTableForFileStorageDiskUsage(DataTable dataTbl, StoredFolderData folder)
		{
			DataRow currentRow = dataTbl.NewRow();
			currentRow["Folder"] = folder.GetPath().TrimEnd('\\');
			// The divisor is an integer, so the result is a whole number of megabytes when the sum
			// is integral, e.g. 1572864 bytes gives 1, not 1.5.
			currentRow["DiskUsage"] = folder.Files.Sum(f => f.Size) / 1048576;
			dataTbl.Rows.Add(currentRow);

			// Depth-first: each folder's row precedes the rows of its subfolders, so the table
			// reads in tree order.
			foreach (StoredFolderData subfolder in folder.Subfolders)
			{
				BuildDataTableForFileStorageDiskUsage(dataTbl, subfolder);
			}
		}

		/// <summary>
		/// Retrieves disk usage info from a user account
		/// </summary>
		/// <param name="args">Query event args</param>
		/// <returns>Datatable generated</returns>
		public static DataTable GetDiskUsageSummary(ReportConsoleEventArgs args, DataTable summaryDT)
		{
			UserMailSettingsData settings = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, args.ImpUserEmail);
			DataRow newRow = summaryDT.NewRow();
			newRow["SummaryName"] = ReportingEngine.Translate("@MaxDiskSpace");
			newRow["SummaryCssClass"] = "FooterOther";
			// A MaxSize of zero or less means no quota, shown as "N/A" instead of a number.
			if(settings.MaxSize > 0)
				newRow["SummaryDiskUsage"] = String.Format("{0:N0} {1}", settings.MaxSize, ReportingEngine.Translate("@MB"));
			else
				newRow["SummaryDiskUsage"] = ReportingEngine.Translate("@NA");
			summaryDT.Rows.Add(newRow);

			return summaryDT;
		}

		/// <summary>
		/// Retrieves message count info from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetMessageData(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.MessagesReceived, UserStatType.MessagesSent };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves SMTP Inbound data from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.SMTPInDataSize, UserStatType.SMTPInLoginCount };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves SMTP Outbound data from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.SMTPOutDataSize, UserStatType.SMTPOutLoginCount };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves SMTP Outbound error data from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.SMTPOutLoginFailures, UserStatType.SMTPOutFailures };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves POP Usage from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.POP3DataSize, UserStatType.POP3LoginCount };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves IMAP Usage from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.IMAPDataSize, UserStatType.IMAPLoginCount };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves Trusted sender info from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetTrustedSenders(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.TrustedSendersCount };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves OutSpam count from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetOutSpam(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.OutgoingSpam };

			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Retrieves virus count from a user account
		/// </summary>
		/// <param name="e">Query event args</param>
		/// <returns>Datatable of the result</returns>
		public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
		{
			UserStatType[] types = { UserStatType.VirusBlocked };
			return GetDataTableForUser(e, types);
		}

		/// <summary>
		/// Convenience wrapper that keeps only the per-type series and drops the result dates.
		/// </summary>
		private static UserStatData[] GetStatisticsForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
			return GetStatisticResultForUser(e, types).Results;
		}

		private static UserStatDataResult GetStatisticResultForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
			UserStatRequest request = new UserStatRequest();
			request.StartDate = e.DTStart;
			request.EndDate = e.DTStop;
			request.Step = GetGrouping(e.GroupBy);
			request.Types = types;
            
			//if no user was specified, then use the current user
			if (e.ImpUserEmail.Trim() == "")
				e.ImpUserEmail = Global.CurrentUser.EmailAddress;

			// While impersonating, the admin's credentials make the call, and the impersonated
			// address picks whose stats come back.
			UserStatDataResult statResult = HelperClasses.RemoteWrapper.GetStatsForUser(Global.IsImpersonating ? Global.CurrentAdmin : Global.CurrentUser, e.ImpUserEmail, request);

			return statResult;
		}

		private static DataTable GetDataTableForUser(ReportConsoleEventArgs e, UserStatType[] types)
		{
			UserStatDataResult stats = GetStatisticResultForUser(e, types);
			// Histogram groupings (hour of day and similar) are filled inside IsHistogram; the
			// code below only runs for time-series groupings.
			if (!ZallaLio.Common.Helpers.ReportingHelper.IsHistogram(e.GroupBy, e.DataTbl, stats.ResultDates, stats.Results))
			{
				// When rows already exist, column 0 holds the period labels and is not a data
				// column, so it is left out of the count that must match the number of returned
				// series.
				int columnCount = e.DataTbl.Columns.Count;
				bool hadRows = e.DataTbl.Rows.Count > 0;
				if (e.DataTbl.Rows.Count > 0)
				{
					columnCount = e.DataTbl.Columns.Count - 1;
				}
				// If the series count differs from the data column count, the loop never runs and
				// the table comes back unchanged.
				for (int x = 0; x < stats.Results.Length && stats.Results.Length == columnCount; x++)
				{
					if (hadRows)
					{
						AdjustRows(e, stats, x);
					}
					else
					{
						// With no label rows yet, the first series creates one row per value and
						// each series puts its values in its own column x of those rows.
						for (int iRowValues = 0; iRowValues < stats.Results[x].Values.Length; iRowValues++)
						{
							DataRow currentRow = iRowValues < e.DataTbl.Rows.Count ? e.DataTbl.Rows[iRowValues] : e.DataTbl.NewRow();
							currentRow[x] = stats.Results[x].Values[iRowValues];
							if (currentRow.RowState == DataRowState.Detached)
								e.DataTbl.Rows.Add(currentRow);
						}
					}
				}
			}

			return e.DataTbl;
		}

		/// <summary>
		/// Writes series resultIndex into column resultIndex + 1, row by row. It stops at the
		/// shorter of the table and the series, so rows and result dates are matched by position,
		/// not by searching for dates.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, int resultIndex)
		{
			int datatableOffset = 1;//1 b/c the first column on the data table hold the lables
			for (int i = resultIndex, iRows = 0; iRows < e.DataTbl.Rows.Count && iRows < stats.Results[i].Values.Length; iRows++)
			{
				String checkDate = e.DataTbl.Rows[iRows][0].ToString();
				DateTime parsedCheckDate = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						parsedCheckDate = DateTime.Parse(checkDate);
						// Only the hour is compared, so with hourly grouping the date part of the
						// label is ignored.
						if (parsedCheckDate.Hour == stats.ResultDates[iRows].Hour)
							e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						else
							e.DataTbl.Rows[iRows][i + datatableOffset] = "0";
						break;
					case "daily":
						parsedCheckDate = DateTime.Parse(checkDate);
						// Both sides are formatted with the current culture's short date pattern,
						// so they are compared as strings of the same format.
						if (parsedCheckDate.Date.ToShortDateString() == stats.ResultDates[iRows].ToShortDateString())
							e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						else
							e.DataTbl.Rows[iRows][i + datatableOffset] = "0";
						break;
					case "weekly":
						parsedCheckDate = DateTime.Parse(checkDate);
						// The result date is walked back to the previous Sunday, e.g. a Wednesday
						// goes back 3 days, and must then equal the row's label date.
						DateTime resultCheck = stats.ResultDates[iRows];
						//find the beginning of the week
						while (resultCheck.DayOfWeek != System.DayOfWeek.Sunday)
							resultCheck = resultCheck.AddDays(-1);
						//check if date is in the week
						if (parsedCheckDate.Date.ToShortDateString() == resultCheck.ToShortDateString())
							e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						else
							e.DataTbl.Rows[iRows][i + datatableOffset] = "0";
						break;
					case "monthly":
						parsedCheckDate = DateTime.Parse(checkDate);
						if (parsedCheckDate.Month == stats.ResultDates[iRows].Month && parsedCheckDate.Year == stats.ResultDates[iRows].Year)
							e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						else
							e.DataTbl.Rows[iRows][i + datatableOffset] = "0";
						break;
					case "quarterly":
						DateTime qStart = new DateTime();
						DateTime qStop = new DateTime();
						// Takes the text two characters after 'Q', e.g. "[Q1]-2008" gives "-2008"
						// and Trim leaves it as is. Labels with no 'Q' make IndexOf return -1, so
						// the text starts at index 1.
						string qYear = checkDate.Substring(checkDate.IndexOf('Q') + 2, checkDate.Length - (checkDate.IndexOf('Q') + 2));
						if (checkDate.ContainsInvariant("q1"))
						{
							//[Q1]-2008
							qStart = DateTime.Parse("1/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("3/31/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						else if (checkDate.ContainsInvariant("q2"))
						{
							//[Q2]-2008
							qStart = DateTime.Parse("4/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("6/30/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						else if (checkDate.ContainsInvariant("q3"))
						{
							//[Q3]-2008
							qStart = DateTime.Parse("7/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("9/30/" + qYear.Trim(), CultureInfo.InvariantCulture);
                        }
						else if (checkDate.ContainsInvariant("q4"))
						{
							//[Q4]-2008
							qStart = DateTime.Parse("10/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("12/31/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						// The range runs from the quarter's first day at midnight through the
						// end of its last day; result dates outside it write "0".
						if (stats.ResultDates[iRows] >= qStart && stats.ResultDates[iRows] < qStop.AddDays(1))
							e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						else
							e.DataTbl.Rows[iRows][i + datatableOffset] = "0";
						break;
					default:
						  e.DataTbl.Rows[iRows][i + datatableOffset] = stats.Results[i].Values[iRows];
						  break;
				}
			}
		}

		/// <summary>
		/// Fills columns by name from precomputed per-column values. Histogram groupings are
		/// aggregated first, and rows are adjusted only if the grouping is not a histogram.
		/// </summary>
		private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, UserStatDataResult stats, Dictionary<string, List<double>> calcResults)
		{
			if (!CalcIfHistogramData(e, stats, calcResults))
			{
				foreach (KeyValuePair<string, List<double>> kvp in calcResults)
				{
					AdjustRows(e, stats, kvp.Value, kvp.Key);
				}
			}

			return e.DataTbl;
		}

		/// <summary>
		/// Same period matching as the index-based overload, but the value goes to the named column
		/// and usedData must have at least as many entries as there are table rows.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, UserStatDataResult stats, List<double> usedData, string colName)
		{
			for (int iRows = 0; iRows < e.DataTbl.Rows.Count; iRows++)
			{
				String checkDate = e.DataTbl.Rows[iRows][0].ToString();
				DateTime parsedCheckDate = new DateTime();
				switch (e.GroupBy.ToLowerInvariant())
				{
					case "hourly":
						parsedCheckDate = DateTime.Parse(checkDate);
						if (parsedCheckDate.Hour == stats.ResultDates[iRows].Hour)
							e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						else
							e.DataTbl.Rows[iRows][colName] = "0";
						break;
					case "daily":
						parsedCheckDate = DateTime.Parse(checkDate);
						if (parsedCheckDate.Date.ToShortDateString() == stats.ResultDates[iRows].ToShortDateString())
							e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						else
							e.DataTbl.Rows[iRows][colName] = "0";
						break;
					case "weekly":
						parsedCheckDate = DateTime.Parse(checkDate);
						DateTime resultCheck = stats.ResultDates[iRows];
						//find the beginning of the week
						while (resultCheck.DayOfWeek != System.DayOfWeek.Sunday)
							resultCheck = resultCheck.AddDays(-1);
						//check if date is in the week
						if (parsedCheckDate.Date.ToShortDateString() == resultCheck.ToShortDateString())
							e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						else
							e.DataTbl.Rows[iRows][colName] = "0";
						break;
					case "monthly":
						parsedCheckDate = DateTime.Parse(checkDate);
						if (parsedCheckDate.Month == stats.ResultDates[iRows].Month && parsedCheckDate.Year == stats.ResultDates[iRows].Year)
							e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						else
							e.DataTbl.Rows[iRows][colName] = "0";
						break;
					case "quarterly":
						DateTime qStart = new DateTime();
						DateTime qStop = new DateTime();
						string qYear = checkDate.Substring(checkDate.IndexOf('Q') + 2, checkDate.Length - (checkDate.IndexOf('Q') + 2));
						if (checkDate.ContainsInvariant("q1"))
						{
							//[Q1]-2008
							qStart = DateTime.Parse("1/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("3/31/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						else if (checkDate.ContainsInvariant("q2"))
						{
							//[Q2]-2008
							qStart = DateTime.Parse("4/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("6/30/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						else if (checkDate.ContainsInvariant("q3"))
						{
							//[Q3]-2008
							qStart = DateTime.Parse("7/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("9/30/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						else if (checkDate.ContainsInvariant("q4"))
						{
							//[Q4]-2008
							qStart = DateTime.Parse("10/1/" + qYear.Trim(), CultureInfo.InvariantCulture);
							qStop = DateTime.Parse("12/31/" + qYear.Trim(), CultureInfo.InvariantCulture);
						}
						if (stats.ResultDates[iRows] >= qStart && stats.ResultDates[iRows] < qStop.AddDays(1))
							e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						else
							e.DataTbl.Rows[iRows][colName] = "0";
						break;
					default:
						  e.DataTbl.Rows[iRows][colName] = usedData[iRows];
						  break;
				}
			}
		}

		/// <summary>
		/// Adds values into fixed bucket rows for histogram groupings and returns true only when
		/// the table has the expected bucket count (24, 7 or 12). Otherwise it returns false and
		/// the table is left untouched.
		/// </summary>
		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, UserStatDataResult result, Dictionary<string, List<double>> calcResults)
		{
			bool histogramData = false;
			switch (e.GroupBy.ToLowerInvariant())
			{
				case "hourday":
					// Row index equals the hour 0-23, so the table must hold exactly 24 rows in
					// hour order.
					if (e.DataTbl.Rows.Count != 24)
						break;
					else
					{
						histogramData = true;
						for (int iresults = 0; iresults < result.ResultDates.Length; ++iresults)
						{
							foreach (KeyValuePair<string, List<double>> kvp in calcResults)
							{
								List<double> colData = kvp.Value;
								// Columns with fewer values than there are result dates are
								// skipped entirely rather than partly summed.
								if (colData.Count >= result.ResultDates.Length)
								{
									object curVal = e.DataTbl.Rows[result.ResultDates[iresults].Hour][kvp.Key];
									// Empty cells count as 0, so repeated dates in the same bucket
									// add up, e.g. two Mondays of 3 and 5 give 8.
									double parsVal = (curVal == null || curVal.ToString() == "") ? 0 : double.Parse(curVal.ToString());
									parsVal += colData[iresults];
									e.DataTbl.Rows[result.ResultDates[iresults].Hour][kvp.Key] = parsVal;
								}
							}
						}
					}
					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7)
						break;
					else
					{
						histogramData = true;
						for (int iresults = 0; iresults < result.ResultDates.Length; ++iresults)
						{
							foreach (KeyValuePair<string, List<double>> kvp in calcResults)
							{
								List<double> colData = kvp.Value;
								if (colData.Count >= result.ResultDates.Length)
								{
									// DayOfWeek casts to 0 for Sunday through 6 for Saturday, so
									// row 0 must be Sunday.
									object curVal = e.DataTbl.Rows[(int)result.ResultDates[iresults].DayOfWeek][kvp.Key];
									double parsVal = (curVal == null || curVal.ToString() == "") ? 0 : double.Parse(curVal.ToString());
									parsVal += colData[iresults];
									e.DataTbl.Rows[(int)result.ResultDates[iresults].DayOfWeek][kvp.Key] = parsVal;
								}
							}
						}
					}
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12)
						break;
					else
					{
						histogramData = true;
						for (int iresults = 0; iresults < result.ResultDates.Length; ++iresults)
						{
							foreach (KeyValuePair<string, List<double>> kvp in calcResults)
							{
								List<double> colData = kvp.Value;
								if (colData.Count >= result.ResultDates.Length)
								{
									// Month is 1-12, so subtracting 1 gives row 0 for January.
									object curVal = e.DataTbl.Rows[result.ResultDates[iresults].Month - 1][kvp.Key];
									double parsVal = (curVal == null || curVal.ToString() == "") ? 0 : double.Parse(curVal.ToString());
									parsVal += colData[iresults];
									e.DataTbl.Rows[result.ResultDates[iresults].Month - 1][kvp.Key] = parsVal;
								}
							}
						}
					}
					break;
			}

			return histogramData;
		}
	}
}
