/*
 * Builds the tables for the domain trend reports. Each public method picks the domain statistic
 * types for one chart and fetches them for the report's start, stop and grouping. It then writes
 * the values into the DataTable carried in e.DataTbl and returns that same table. Plain series go
 * through the GetDataTableForDomain overload that places each result by its index in Results. The
 * two percentage methods first turn raw counts into lists of doubles, then hand them with column
 * names to the overload that writes by name. The table's existing row and column counts decide
 * which path runs and which cell each value lands in.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Common.Helpers;

namespace RenbeRix.Reports.DataQueries {
    /// <summary>
    /// All members are static and the class keeps no state of its own; every result is written into
    /// the table passed in through the event arguments.
    /// </summary>
    public class QueryDATrend : QueryBase {
        public static DataTable GetMessageData(ReportConsoleEventArgs e) {
            // On the positional path, result i goes to column i, or to column i + 1 when the table
            // already has rows, so the order of Results fixes the column order.
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.MessagesReceived, DomainStatType.MessagesSent };
            return GetDataTableForDomain(e, tmp); ;
        }
        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.SmtpIn_NewConnections, DomainStatType.SmtpIn_Bandwidth };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.SmtpOut_NewConnections, DomainStatType.SmtpOut_Bandwidth };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetPOPUsage(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.Pop_NewConnections, DomainStatType.Pop_Bandwidth };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.Imap_NewConnections, DomainStatType.Imap_Bandwidth };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetSMTPOutCon(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.SmtpOut_Bandwidth, DomainStatType.SmtpOut_FailedConnections };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetOutSpamCounts(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[1] { DomainStatType.SpamOut_Blocked };
            return GetDataTableForDomain(e, tmp);
        }
        /// <summary>
        /// Gives outgoing blocked spam as a percentage of messages out per period, in the
        /// BlockedMessagesPerc column. Example: 200 out and 30 blocked give 30 / 200 * 100 = 15. A
        /// period with 0 out gives 0, and so does one with no MessagesOut value at that index, so
        /// the code never divides by zero.
        /// </summary>
        public static DataTable GetOutSpamPerc(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[2] { DomainStatType.MessagesOut, DomainStatType.SpamOut_Blocked };
            DomainStatDataResult stats = GetStatisticResultForDomain(e, tmp);
            List<double> vals = new List<double>();
            int messagesProcTmp = 0;
            List<int> messagesProc = new List<int>();
            for (int i = 0; i < stats.Results.Length; i++) {
                for (int j = 0; j < stats.Results[i].Values.Length; j++) {
                    // Results are read in order, so the MessagesOut series must come before
                    // SpamOut_Blocked for the divisor to be set when percentages are
                    // computed.
                    if (stats.Results[i].StatType == DomainStatType.MessagesOut) {
                        messagesProc.Add(stats.Results[i].Values[j]);
                    }
                    //now use it for our calculation
                    if (stats.Results[i].StatType == DomainStatType.SpamOut_Blocked) {
                        // Values are paired by index, so the jth blocked count is divided by the
                        // jth MessagesOut value.
                        messagesProcTmp = j < messagesProc.Count ? messagesProc[j] : 0;
                        vals.Add((messagesProcTmp != 0 ? (((double)(stats.Results[i].Values[j]) / messagesProcTmp) * 100) : 0));
                    }
                }
            }
            // The key is used as a column name when cells are written, so e.DataTbl needs a column
            // with this exact name.
            Dictionary<string, List<double>> vals2 = new Dictionary<string, List<double>>();
            vals2.Add("BlockedMessagesPerc", vals);
            return GetDataTableForDomain(e, stats, vals2);
        }
        public static DataTable GetVirusesCount(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[1] { DomainStatType.VirusCount };
            return GetDataTableForDomain(e, tmp);
        }
        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.MessagesIn, DomainStatType.MessagesOut });
        }
        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.ThrottledMessages_MessagesSent, DomainStatType.ThrottledMessages_SmtpOutBandwidth, DomainStatType.ThrottledConnections_BouncesReceived });
        }
        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.ThrottleViolations_MessagesSent, DomainStatType.ThrottleViolations_SmtpOutBandwidth, DomainStatType.ThrottleViolations_BouncesReceived });
        }
        public static DataTable GetIncSpamCounts(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.SpamIn_Low, DomainStatType.SpamIn_Medium, DomainStatType.SpamIn_High, DomainStatType.MessagesIn });
        }
        /// <summary>
        /// Each spam level as a percentage of the messages in for the same period, and their sum,
        /// in the LowSpamPerc, MedSpamPerc, HighSpamPerc and TotalSpamPerc columns.
        /// </summary>
        public static DataTable GetIncSpamPerc(ReportConsoleEventArgs e) {
            DomainStatType[] tmp = new DomainStatType[4] { DomainStatType.MessagesIn, DomainStatType.SpamIn_Low, DomainStatType.SpamIn_Medium, DomainStatType.SpamIn_High };
            DomainStatDataResult stats = GetStatisticResultForDomain(e, tmp);
            Dictionary<DomainStatType, List<double>> perc = new Dictionary<DomainStatType, List<double>>();
            int messagesInTmp = 0;
            List<int> messagesIn = new List<int>();
            for (int i = 0; i < stats.Results.Length; i++) {
                for (int j = 0; j < stats.Results[i].Values.Length; j++) {
                    // As in GetOutSpamPerc, the MessagesIn series must come first to set the divisor.
                    if (stats.Results[i].StatType == DomainStatType.MessagesIn) {
                        messagesIn.Add(stats.Results[i].Values[j]);
                        // The continue keeps MessagesIn out of perc, so it never gets a percentage
                        // column of its own.
                        continue;
                    }
                    // Example: with 400 messages in and 20 low, 10 medium and 6 high, the three
                    // levels give 5, 2.5 and 1.5.
                    messagesInTmp = j < messagesIn.Count ? messagesIn[j] : 0;
                    if (!perc.ContainsKey(stats.Results[i].StatType))
                        perc[stats.Results[i].StatType] = new List<double>();
                    perc[stats.Results[i].StatType].Add(messagesInTmp != 0 ? (((double)(stats.Results[i].Values[j]) / messagesInTmp) * 100) : 0);
                }
            }
            // A spam level with no result in the response gets an empty list, which leaves its
            // column unwritten and makes total empty too.
            List<double> low = perc.ContainsKey(DomainStatType.SpamIn_Low) ? perc[DomainStatType.SpamIn_Low] : new List<double>();
            List<double> med = perc.ContainsKey(DomainStatType.SpamIn_Medium) ? perc[DomainStatType.SpamIn_Medium] : new List<double>();
            List<double> high = perc.ContainsKey(DomainStatType.SpamIn_High) ? perc[DomainStatType.SpamIn_High] : new List<double>();
            List<double> total = new List<double>();
            // The total stops at the shortest of the three lists. With the earlier example, 5 +
            // 2.5 + 1.5 gives 9.
            for (int i = 0; i < low.Count && i < med.Count && i < high.Count; i++)
                total.Add(low[i] + med[i] + high[i]);
            Dictionary<string, List<double>> vals2 = new Dictionary<string, List<double>>();
            vals2.Add("LowSpamPerc", low);
            vals2.Add("MedSpamPerc", med);
            vals2.Add("HighSpamPerc", high);
            vals2.Add("TotalSpamPerc", total);
            return GetDataTableForDomain(e, stats, vals2);
        }
        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            return GetDataTableForDomain(e, new[] { DomainStatType.GreyListing_Blocked, DomainStatType.GreyListing_Passed, DomainStatType.GreyListing_Total });
        }


        #region Private Methods
        private static DomainStatData[] GetStatisticsForDomain(ReportConsoleEventArgs e, DomainStatType[] types) {
            return GetStatisticResultForDomain(e, types).Results;
        }
        /// <summary>
        /// Builds one request covering the report window, with the step taken from the grouping.
        /// </summary>
        private static DomainStatDataResult GetStatisticResultForDomain(ReportConsoleEventArgs e, DomainStatType[] types) {
            DomainStatRequest request = new DomainStatRequest();
            request.StartDate = e.DTStart;
            request.EndDate = e.DTStop;
            request.Step = GetGrouping(e.GroupBy);
            request.Types = types;

            // When impersonating, the call runs as the current admin, but the domain always comes
            // from the current user.
            return HelperClasses.RemoteWrapper.GetStatsForDomain(Global.IsImpersonating ? Global.CurrentAdmin : Global.CurrentUser, Global.CurrentUser.Domain, request);
        }

        private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, DomainStatType[] types) {
            DomainStatDataResult stats = GetStatisticResultForDomain(e, types);

            //for seperated columns (using histograms) we need to add the items to the row in the order they come in from the stats object. Stats at this point is one stat type per column.
            if (!ReportingHelper.IsHistogram(e.GroupBy, e.DataTbl, stats.ResultDates, stats.Results)) {
                // When the table already has rows, column 0 holds the group label, so only the
                // remaining columns count as data columns. Example: 3 columns with rows means 2
                // data columns, and 2 results fill columns 1 and 2.
                int cols = e.DataTbl.Columns.Count;
                bool hadRows = e.DataTbl.Rows.Count > 0;
                if (e.DataTbl.Rows.Count > 0) {
                    cols = e.DataTbl.Columns.Count - 1;
                }
                // If the result count differs from the data column count, the loop body never runs
                // and the table comes back unchanged.
                for (int i = 0; i < stats.Results.Length && stats.Results.Length == cols; i++) {
                    if (hadRows) {
                        AdjustRows(e, stats, i);
                    } else {
                        for (int j = 0; j < stats.Results[i].Values.Length; j++) {
                            // The first result creates the rows; each later result reuses row j
                            // and fills its own column.
                            DataRow newRow = j < e.DataTbl.Rows.Count ? e.DataTbl.Rows[j] : e.DataTbl.NewRow();
                            newRow[i] = stats.Results[i].Values[j];
                            // Only a row from NewRow is still detached, so each row is added to
                            // the table once.
                            if (newRow.RowState == DataRowState.Detached)
                                e.DataTbl.Rows.Add(newRow);
                        }
                    }
                }
            }
            return e.DataTbl;
        }

		/// <summary>
		/// Fills column resultIndex + 1 of the existing rows, stopping at whichever runs out first,
		/// the rows or that result's values. The check is positional: row k is compared only with
		/// ResultDates[k]. A mismatch writes "0" and does not search the other dates.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, DomainStatDataResult stats, int resultIndex) {
			int j = 1; //this is our extra column we have (the actual group column: hour, date, etc)
			for (int i = resultIndex, k = 0; k < e.DataTbl.Rows.Count && k < stats.Results[i].Values.Length; k++) {
				string temp = e.DataTbl.Rows[k][0].ToString();
				DateTime groupDate = new DateTime();
				//Include all the groups that end up empty.
				switch (e.GroupBy.ToLowerInvariant()) {
					case "hourly":
						groupDate = DateTime.Parse(temp);
						// Only the hour is compared, so the same hour on a different day still
						// counts as a match.
						if (groupDate.Hour == stats.ResultDates[k].Hour) {
							e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						} else {
							e.DataTbl.Rows[k][i + j] = "0";
						}
						break;

					case "daily":
						groupDate = DateTime.Parse(temp); //Group Datetime is Date
						// Both sides are formatted with the current culture's short date pattern,
						// so they compare equal exactly when the calendar dates agree.
						if (groupDate.Date.ToShortDateString() == stats.ResultDates[k].ToShortDateString()) {
							e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						} else {
							e.DataTbl.Rows[k][i + j] = "0";
						}
						break;

					case "weekly":
						groupDate = DateTime.Parse(temp); //Group Datetime is Sunday (First day of the week)
						DateTime weekStart = stats.ResultDates[k];
						// The loop moves back to the Sunday that starts the week, at most six
						// steps. Example: a Wednesday goes back three days.
						while (weekStart.DayOfWeek != DayOfWeek.Sunday) {
							weekStart = weekStart.AddDays(-1);
						}
						if (groupDate.Date.ToShortDateString() == weekStart.ToShortDateString()) {
							e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						} else {
							e.DataTbl.Rows[k][i + j] = "0";
						}
						break;

					case "monthly":
						groupDate = DateTime.Parse(temp);
						if (groupDate.Month == stats.ResultDates[k].Month && groupDate.Year == stats.ResultDates[k].Year) {
							e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						} else {
							e.DataTbl.Rows[k][i + j] = "0";
						}
						break;
					case "quarterly":
						DateTime quarterDateS = new DateTime();
						DateTime quarterDateE = new DateTime();

						// For a label such as "Q3 2024", IndexOf('Q') is 0, so the substring
						// starts at index 2 and gives " 2024", which is trimmed later. IndexOf
						// with a char is case-sensitive; with no 'Q' it returns -1 and the
						// substring starts at index 1.
						string yearStr = temp.Substring(temp.IndexOf('Q') + 2, temp.Length - (temp.IndexOf('Q') + 2));

						// If no quarter matches, both bounds stay at new DateTime(), the first day
						// of year 1, so the range check fails for any later date and the cell gets
						// "0".
						if (temp.ContainsInvariant("q1")) {
							// The quarter bounds are built as month/day/year strings and
							// parsed with the invariant culture, which reads that order.
							quarterDateS = DateTime.Parse("1/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("3/31/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q2")) {
							quarterDateS = DateTime.Parse("4/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("6/30/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q3")) {
							quarterDateS = DateTime.Parse("7/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("9/30/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q4")) {
							quarterDateS = DateTime.Parse("10/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("12/31/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						}

						// The start bound is inclusive and the range runs to the end of the
						// quarter's last day.
						if (stats.ResultDates[k] >= quarterDateS && stats.ResultDates[k] < quarterDateE.AddDays(1)) {
							e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						} else {
							e.DataTbl.Rows[k][i + j] = "0";
						}
						break;
					// Any other grouping writes the value with no date check.
					default:
						e.DataTbl.Rows[k][i + j] = stats.Results[i].Values[k];
						break;
				}
			}
		}

        private static DataTable GetDataTableForDomain(ReportConsoleEventArgs e, DomainStatDataResult stats, Dictionary<string, List<double>> calcResults) {
            //for seperated columns (using histograms) we need to add the items to the row in the order they come in from the stats object. Stats at this point is one stat type per column.
            if (!CalcIfHistogramData(e, stats, calcResults)) {
                // Each AdjustRows call fills the whole named column. The loop makes no call when
                // the table has no rows or the list is empty.
                foreach (KeyValuePair<string, List<double>> kpt in calcResults) {
                    List<double> vals = kpt.Value;
                    for (int l = 0; l < e.DataTbl.Rows.Count && l < vals.Count; l++) {
                        AdjustRows(e, stats, kpt.Value, kpt.Key);
                    }
                }
            }
            return e.DataTbl;
        }

		/// <summary>
		/// Writes usedData[i] to the column named colName for every row, using the same
		/// per-grouping date checks as the positional overload. ResultDates and usedData need an
		/// entry for each table row, because an index past the end of either throws.
		/// </summary>
		private static void AdjustRows(ReportConsoleEventArgs e, DomainStatDataResult stats, List<double> usedData, string colName) {
			for (int i = 0; i < e.DataTbl.Rows.Count; i++) {
				string temp = e.DataTbl.Rows[i][0].ToString();
				DateTime groupDate = new DateTime();
				switch (e.GroupBy.ToLowerInvariant()) {
					case "hourly":
						groupDate = DateTime.Parse(temp);
						if (groupDate.Hour == stats.ResultDates[i].Hour) {
							e.DataTbl.Rows[i][colName] = usedData[i];
						} else {
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;

					case "daily":
						groupDate = DateTime.Parse(temp); //Group Datetime is Date
						if (groupDate.Date.ToShortDateString() == stats.ResultDates[i].ToShortDateString()) {
							e.DataTbl.Rows[i][colName] = usedData[i];
						} else {
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;

					case "weekly":
						groupDate = DateTime.Parse(temp); //Group Datetime is Sunday (First day of the week)
						DateTime weekStart = stats.ResultDates[i];
						while (weekStart.DayOfWeek != DayOfWeek.Sunday) {
							weekStart = weekStart.AddDays(-1);
						}
						if (groupDate.Date.ToShortDateString() == weekStart.ToShortDateString()) {
							e.DataTbl.Rows[i][colName] = usedData[i];
						} else {
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;

					case "monthly":
						groupDate = DateTime.Parse(temp);
						if (groupDate.Month == stats.ResultDates[i].Month && groupDate.Year == stats.ResultDates[i].Year) {
							e.DataTbl.Rows[i][colName] = usedData[i];
						} else {
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					case "quarterly":
						DateTime quarterDateS = new DateTime();
						DateTime quarterDateE = new DateTime();

						string yearStr = temp.Substring(temp.IndexOf('Q') + 2, temp.Length - (temp.IndexOf('Q') + 2));

						if (temp.ContainsInvariant("q1")) {
							quarterDateS = DateTime.Parse("1/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("3/31/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q2")) {
							quarterDateS = DateTime.Parse("4/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("6/30/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q3")) {
							quarterDateS = DateTime.Parse("7/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("9/30/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						} else if (temp.ContainsInvariant("q4")) {
							quarterDateS = DateTime.Parse("10/1/" + yearStr.Trim(), CultureInfo.InvariantCulture);
							quarterDateE = DateTime.Parse("12/31/" + yearStr.Trim(), CultureInfo.InvariantCulture);
						}

						if (stats.ResultDates[i] >= quarterDateS && stats.ResultDates[i] < quarterDateE.AddDays(1)) {
							e.DataTbl.Rows[i][colName] = usedData[i];
						} else {
							e.DataTbl.Rows[i][colName] = "0";
						}
						break;
					default:
						e.DataTbl.Rows[i][colName] = usedData[i];
						break;
				}
			}
		}

		/// <summary>
		/// Returns true only for the hourday, dayweek and monthyear groupings, and only when the
		/// row count fits the layout. In that case each value is added into the bucket row for its
		/// date instead of being written by position. Any other grouping or row count returns
		/// false, and the caller writes by position.
		/// </summary>
		private static bool CalcIfHistogramData(ReportConsoleEventArgs e, DomainStatDataResult result, Dictionary<string, List<double>> calcResults) {
			bool isHist = false;

			switch (e.GroupBy.ToLowerInvariant()) {
				case "hourday":
					// An hour-of-day layout needs exactly 24 rows, indexed 0 to 23 by hour.
					if (e.DataTbl.Rows.Count != 24) {
						return false;
					}
					isHist = true;
					for (int i = 0; i < result.ResultDates.Length; i++) {
						foreach (KeyValuePair<string, List<double>> kpt in calcResults) {
							List<double> vals = kpt.Value;
							// A list shorter than the date list is skipped, so an empty or short
							// column is left untouched here.
							if (vals.Count >= result.ResultDates.Length) {
								object temp = e.DataTbl.Rows[result.ResultDates[i].Hour][kpt.Key];
								// A DBNull cell's ToString is empty and counts as 0, so values add
								// up. Example: two dates in the same hour with 10 and 20 leave 30
								// in that hour's row.
								double tempVal = temp == null || temp.ToString() == "" ? 0 : double.Parse(temp.ToString());
								tempVal += vals[i];
								e.DataTbl.Rows[result.ResultDates[i].Hour][kpt.Key] = tempVal;
							}
						}
					}

					break;
				case "dayweek":
					if (e.DataTbl.Rows.Count != 7) {
						return false;
					}
					isHist = true;
					for (int i = 0; i < result.ResultDates.Length; i++) {
						foreach (KeyValuePair<string, List<double>> kpt in calcResults) {
							List<double> vals = kpt.Value;
							if (vals.Count >= result.ResultDates.Length) {
								// DayOfWeek casts Sunday to 0, so the seven rows run Sunday
								// through Saturday.
								object temp = e.DataTbl.Rows[(int)result.ResultDates[i].DayOfWeek][kpt.Key];
								double tempVal = temp == null || temp.ToString() == "" ? 0 : double.Parse(temp.ToString());
								tempVal += vals[i];
								e.DataTbl.Rows[(int)result.ResultDates[i].DayOfWeek][kpt.Key] = tempVal;
							}
						}
					}
					break;
				case "monthyear":
					if (e.DataTbl.Rows.Count != 12) {
						return false;
					}
					isHist = true;
					for (int i = 0; i < result.ResultDates.Length; i++) {
						foreach (KeyValuePair<string, List<double>> kpt in calcResults) {
							List<double> vals = kpt.Value;
							if (vals.Count >= result.ResultDates.Length) {
								// Month runs from 1 to 12, so subtracting 1 puts January in row 0.
								object temp = e.DataTbl.Rows[result.ResultDates[i].Month - 1][kpt.Key];
								double tempVal = temp == null || temp.ToString() == "" ? 0 : double.Parse(temp.ToString());
								tempVal += vals[i];
								e.DataTbl.Rows[result.ResultDates[i].Month - 1][kpt.Key] = tempVal;
							}
						}
					}
					break;
			}
			return isHist;
		}

        #endregion
    }
}
