/*
 * Builds the report tables for an administration console from remote server statistics, spool
 * counts and lists of logged-in users. Most queries take a ReportConsoleEventArgs, clear the rows
 * of its DataTbl, fetch figures through RemoteWrapper for the current user, add a fixed set of
 * rows and return that same table; the attributes declare each query's name and columns. The spool
 * query adds per-row action tokens and red status markers, looking up users, SMTP block rules and
 * IP access entries. For IP keys it shows reverse DNS names from a static cache that background
 * tasks fill and an hourly timer empties. The online-user queries combine web sessions from Global
 * with IMAP logins, and the searchable form also adds a GeoIP country.
 */
using ZallaLio.Common.CustomAttributes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using ZallaLio.Common.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using EvbeDex.DNS;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Security;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;

namespace RenbeRix.Reports.DataQueries
{
    /// <summary>
    /// This class holds the logic for our "predefined" reports.  They have these hard-coded here as
    /// opposed to another run file (js, vbscript,etc) so that they're guaranteed to be installed and
    /// work.
    /// </summary>
    public class _Predefined
    {
        /// <summary>
        /// Maps an IP address string to a resolved host name or the not-available text. It is
        /// shared by GetReverseDNS, which reads it, AddrDNSEntry, which writes it from pool
        /// threads, and the timer handler, which clears it; every access locks the dictionary
        /// itself.
        /// </summary>
        public static Dictionary<string, string> rDNSCache = new Dictionary<string, string>();
        /// <summary>
        /// System.Timers interval in milliseconds, so 3600000 is one hour. It stays stopped until
        /// the first GetReverseDNS call enables it. Its handler then empties the cache on each
        /// tick, so a host name is resolved again at most an hour after it was cached.
        /// </summary>
        public static Timer rDNSCacheTimer = new Timer(3600000);

        /// <summary>
        /// Gets the overall view of spool stats
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetSpoolRows", "Access IPs", Description = "Gets a the spools that are delayed.")]
        [MappedColumns("EmailAddress", "Last5min", "LastHour", "Last24Hours")]
        [ColumnOverrides("Last5min", "Last 5 min", "Last24Hours", "Last 24 hours", "EmailAddress", "Description")]
        public static DataTable GetSpoolRows(ReportConsoleEventArgs e, SpoolStatType type, string dataRowName = "EmailAddress")
        {
            // An exception anywhere in the loop, including a missing column in the caller's
            // DataTbl, ends filling without error and returns the rows added before the failure.
            try
            {

                // The three windows are passed in this order, and the loop reads the result lists
                // by position: index 0 for 5 minutes, 1 for 60 minutes and 2 for 24 hours.
                var timespans = new TimeSpan[3];
                timespans[0] = TimeSpan.FromMinutes(5);
                timespans[1] = TimeSpan.FromMinutes(60);
                timespans[2] = TimeSpan.FromHours(24);

                var results = HelperClasses.RemoteWrapper.GetSpoolStats(Global.CurrentUser, type, timespans, 10);

                // Only the rows are removed. The caller's table must already define the Last5min,
                // LastHour, Last24Hours, Actions, ReverseDNS and dataRowName columns that the loop
                // writes.
                e.DataTbl.Rows.Clear();
                DataRow newRow;
                var startTime = e.DTStart;
                var rowCount = 0;

                foreach (var row in results)
                {
                    rowCount++;

                    // Users are looked up only for the two email-address stat types, and only the
                    // sender case reads the result. If the lookup throws, the whole row is skipped
                    // rather than shown without user data.
                    ZallaLio.RemoteInterface.DataClasses.UserData uInfo = null;
                    if (type == SpoolStatType.SenderEmailAddress ||
                        type == SpoolStatType.RecipientEmailAddress)
                    {
                        try
                        {
                            uInfo = HelperClasses.RemoteWrapper.GetUser(Global.CurrentAdmin, row.Key);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }

                    // Each result key becomes one row, so the table has as many rows as the remote
                    // call returned keys, minus any skipped above.
                    newRow = e.DataTbl.NewRow();
                    newRow["Last5min"] = row.Value[0].Amount;
                    newRow["LastHour"] = row.Value[1].Amount;
                    // A result list with only two entries gives 0 for the 24-hour column instead
                    // of an index error. For example, Value of [4, 9] yields Last5min 4, LastHour
                    // 9 and Last24Hours 0.
                    newRow["Last24Hours"] = row.Value.Count > 2 ? row.Value[2].Amount : 0;
                    // Base action token, used when the stat type matches none of the cases below.
                    // Each case replaces it with its own token, and a variant with D when the
                    // status marker is added.
                    newRow["Actions"] = "!~0~!";

                    var data = row.Key;
                    // The key is HTML-encoded before any marker span is appended. The key text
                    // therefore shows literally, while the appended span stays markup.
                    var display = System.Net.WebUtility.HtmlEncode(data);
                    var reverseDns = "";

                    switch (type)
                    {
                        case SpoolStatType.SenderEmailAddress:
                            // A sender that resolved to a user with the disabled security flag
                            // gets the red Disabled marker and the D token. A failure while
                            // reading the flag leaves the plain sender token in place.
                            newRow["Actions"] = "!~1~!";

                            try
                            {
                                if (uInfo != null && uInfo.SecurityFlags.IsDisabled)
                                {
                                    display += "<span style='color:red;'>  <b>[Disabled]</b>";
                                    newRow["Actions"] = "!~1D~!";
                                }
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        case SpoolStatType.RecipientEmailAddress:
                            newRow["Actions"] = "!~2~!";
                            break;
                        case SpoolStatType.SenderDomain:
                            newRow["Actions"] = "!~3~!";

                            try
                            {
                                // The full block-rule list is fetched again for each domain row. A
                                // match needs AddressToBlock to equal the key under
                                // EqualsInvariant; a substring or wildcard rule that is not equal
                                // does not mark the row.
                                var blocked = HelperClasses.RemoteWrapper.GetSmtpBlockRules(Global.CurrentAdmin).ToList();
                                if (blocked.FirstOrDefault(s => s.AddressToBlock.EqualsInvariant(data)) != null)
                                {
                                    display += "<span style='color:red;'>  <b>[SMTP Blocked]</b>";
                                    newRow["Actions"] = "!~3D~!";
                                }
                            }
                            catch (Exception)
                            {

                            }
                            break;
                        case SpoolStatType.ClientIP:
                        case SpoolStatType.ClientRDNS:
                            // On the first sight of an address this returns the loading text and
                            // starts a background lookup. The resolved name only appears when the
                            // report is run again after that lookup has finished and before the
                            // hourly clear.
                            reverseDns = GetReverseDNS(data);
                            // Names over 40 characters are cut to 40 and followed by three dots. A
                            // 55-character host name, for example, becomes a 43-character value.
                            if (reverseDns.Length > 40)
                                reverseDns = reverseDns.Substring(0, 40) + "...";

                            newRow["ReverseDNS"] = reverseDns;
                            newRow["Actions"] = "!~4~!";


                            try
                            {
                                // Only the SMTP access list is checked, and the address must
                                // match exactly. If retrieval fails, the row is shown without the
                                // Blacklist marker.
                                var ip =
                                    HelperClasses.RemoteWrapper.GetIpAccess(Global.CurrentAdmin, ServiceType.Smtp)
                                        .ToList()
                                        .FirstOrDefault(s => s.Address == data);

                                // An access entry that exists but has any type other than
                                // BlackList adds no marker, and the row keeps the plain IP token.
                                if (ip != null && ip.DataType == IPAccessDataType.BlackList)
                                {
                                    display += "<span style='color:red;'>  <b>[Blacklist]</b>";
                                    newRow["Actions"] = "!~4D~!";
                                }

                            }
                            catch (Exception)
                            {

                            }

                            break;
                        case SpoolStatType.OutboundSenderEmailAddress:
                            newRow["Actions"] = "!~5~!";

                            try
                            {
                                // Same exact-match block-rule test as the sender-domain case, but
                                // applied to the outbound sender key and paired with the outbound
                                // tokens.
                                var blocked = HelperClasses.RemoteWrapper.GetSmtpBlockRules(Global.CurrentAdmin).ToList();
                                if (blocked.FirstOrDefault(s => s.AddressToBlock.EqualsInvariant(data)) != null)
                                {
                                    display += "<span style='color:red;'>  <b>[SMTP Blocked]</b>";
                                    newRow["Actions"] = "!~5D~!";
                                }
                            }
                            catch (Exception)
                            {

                            }
                            break;

                    }


                    // The encoded key, plus any marker, goes into the column named by dataRowName.
                    // With the default, that is EmailAddress, the column that the attributes map
                    // and relabel as Description.
                    newRow[dataRowName] = display;
                    e.DataTbl.Rows.Add(newRow);

                    startTime = startTime.AddMinutes(-10);
                }

            }
            catch (Exception) { }
            // On both success and failure this returns the caller's own table object, not a copy.
            return e.DataTbl;
        }

        /// <summary>
        /// Never blocks on DNS. It returns the cached value, which is either a host name or the
        /// not-available text, when one exists. Otherwise it queues AddrDNSEntry and returns the
        /// loading text at once.
        /// </summary>
        public static string GetReverseDNS(string ipAddress)
        {
            // The first call starts the hourly clear. The handler is attached only while the timer
            // is disabled, and the timer is never disabled here, so later calls do not attach it
            // again.
            if (!rDNSCacheTimer.Enabled)
            {
                rDNSCacheTimer.Enabled = true;
                rDNSCacheTimer.Elapsed += new ElapsedEventHandler(RDNSCacheTimer_Elapsed);
            }

            string cachedName;
            bool cached;
            // The lock covers only the lookup, so the DNS query started below runs outside it.
            lock (rDNSCache)
                cached = rDNSCache.TryGetValue(ipAddress, out cachedName);
            if (cached)
            {
                return cachedName;
            }
            else
            {
                // Calls made for the same address before the first lookup finishes each start
                // another task. The dictionary keeps one entry per key, and a later Add for a key
                // that is already present throws and is swallowed below, so the first stored
                // result wins.
                System.Threading.Tasks.Task.Run(() => AddrDNSEntry(ipAddress));
                return GlobalStrings.Loading;
            }
        }

        /// <summary>
        /// Runs on a thread-pool task. It stores either the PTR host name or the not-available
        /// text, so a failed resolution is also cached and is not retried until the next hourly
        /// clear.
        /// </summary>
        public static void AddrDNSEntry(string ipAddress)
        {
            try
            {
                string hostname;
                // A lookup that throws stores nothing. The address therefore stays uncached, and
                // the next GetReverseDNS call for it tries again.
                if (PTRLookup.TryGetHostName(ipAddress, out hostname))
                {
                    lock (rDNSCache)
                        rDNSCache.Add(ipAddress, hostname);
                }
                else
                {
                    lock (rDNSCache)
                        rDNSCache.Add(ipAddress, GlobalStrings.NA);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread, so the clear takes the same lock as the
        /// readers and writers.
        /// </summary>
        private static void RDNSCacheTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (rDNSCache)
                rDNSCache.Clear();
        }


        /// <summary>
        /// Returns data pertaining to message activity
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>

        [DataQuery("GetSpoolMessageActivity", "Last Update", Description = "Gets the activity data for the past few minutes, hour, and 24 hours.")]
        [MappedColumns("MessagesDelivered", "ImageSource")]
        [ColumnOverrides("MessagesDelivered", "Message Activity")]
        public static DataTable GetSpoolMessageActivity(ReportConsoleEventArgs e)
        {
            // Gives four rows in fixed order: last 5 minutes, last hour, last 24 hours and since
            // the last start. Each row has total, local and remote delivery counts.
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            ServerStatInfoGroup ss = HelperClasses.RemoteWrapper.GetStats(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_Last5Min;
            // N0 gives group separators and no decimals in the current culture, so 12345 becomes
            // "12,345" under an English culture. The cells are therefore strings, not numbers.
            newRow["MessagesDelivered"] = ms.DeliveryCountLast5Minutes.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLast5Minutes.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLast5Minutes.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_LastHour;
            newRow["MessagesDelivered"] = ms.DeliveryCountLastHour.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLastHour.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLastHour.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_Last24Hours;
            newRow["MessagesDelivered"] = ms.DeliveryCountLast24Hours.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLast24Hours.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLast24Hours.ToString("N0");
            e.DataTbl.Rows.Add(newRow);


            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_SinceStart;
            newRow["MessagesDelivered"] = ms.DeliveryCountSinceLastStart.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountSinceLastStart.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            return e.DataTbl;
        }

        /// <summary>
        /// This returns the chart of the connections for the last hour
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardTrafficChart", "Last Update", ResultColumnCount = 94)]
        [MappedColumns("IMAPCon10Min", "POPCon10Min", "SMTPCon10Min", "DeliveryThreads10Min", "LDAPCon10Min")]
        public static DataTable GetDashboardTrafficChart(ReportConsoleEventArgs e)
        {
            // Builds a seven-point series of connection and delivery thread counts from the
            // 10-minute samples, labelled backward in 10-minute steps from e.DTStart.
            ServerStatInfoGroup ss = HelperClasses.RemoteWrapper.GetStats(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            var startTime = e.DTStart;

            // The array's last index is treated as the newest sample, and the loop walks toward
            // older ones.
            var ssTop = ss.DataEvery10Minutes.Length - 1;

            // Reads exactly seven samples, indexes ssTop down to ssTop - 6. With 12 samples that
            // is indexes 11 through 5.
            for (var i = ssTop; i >= ssTop - 6; i--)
            {
                newRow = e.DataTbl.NewRow();

                // The first sample read, the newest, is labelled e.DTStart, and each older one is
                // 10 minutes earlier. With a start of 12:00 the labels run from 12:00 back to
                // 11:00.
                newRow["Hour"] = startTime.ToShortTimeString();
                newRow["IMAPCon10Min"] = ss.DataEvery10Minutes[i].ImapThreadCount;
                newRow["POPCon10Min"] = ss.DataEvery10Minutes[i].PopThreadCount;
                newRow["SMTPCon10Min"] = ss.DataEvery10Minutes[i].SmtpThreadCount;
                newRow["DeliveryThreads10Min"] = ss.DataEvery10Minutes[i].DeliveryCount;
                newRow["LDAPCon10Min"] = ss.DataEvery10Minutes[i].LDAPThreadCount;

                // Inserting at position 0 reverses the read order, so the finished table runs from
                // oldest to newest. In the example above it goes from 11:00 to 12:00.
                e.DataTbl.Rows.InsertAt(newRow, 0);
                startTime = startTime.AddMinutes(-10);
            }

            return e.DataTbl;
        }

        /// <summary>
        /// This query is bound to a grid on the page. When the data changes on the page, this query
        /// will be called again and the data repopulated on the grid.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardTrafficTables", "Last Update", ResultColumnCount = 38)]
        [MappedColumns("MsgActivityDesc", "MessagesDelivered", "LocalDeliveries", "RemoteDeliveries", "GenActivityDesc",
            "IMAPConnections", "POPConnections", "SMTPConnections", "DeliveryThreads", "LDAPConnections", "MessagesInSpool", "ImageSource")]
        [ColumnOverrides("MessagesDelivered", "Message Activity", "IMAPConnections", "General Activity")]
        public static DataTable GetDashboardTrafficTables(ReportConsoleEventArgs e)
        {
            // Each of the four rows pairs a message-activity period on the left with a
            // general-activity figure on the right. Both sides are filled in the same row, so the
            // grid shows two tables side by side.
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            ServerStatInfoGroup ss = HelperClasses.RemoteWrapper.GetStats(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_Last5Min;
            newRow["MessagesDelivered"] = ms.DeliveryCountLast5Minutes.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLast5Minutes.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLast5Minutes.ToString("N0");
            // Only the first row uses live current counts, including the spool size. The rows
            // after it use averages.
            newRow["GenActivityDesc"] = GlobalStrings.ReportData_Current;
            newRow["IMAPConnections"] = ss.CurrentStats.ImapThreadCount.ToString("N0");
            newRow["POPConnections"] = ss.CurrentStats.PopThreadCount.ToString("N0");
            newRow["SMTPConnections"] = ss.CurrentStats.SmtpThreadCount.ToString("N0");
            newRow["DeliveryThreads"] = ss.CurrentStats.DeliveryCount.ToString("N0");
            newRow["LDAPConnections"] = ss.CurrentStats.LDAPThreadCount.ToString("N0");
            newRow["MessagesInSpool"] = ss.CurrentStats.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_LastHour;
            newRow["MessagesDelivered"] = ms.DeliveryCountLastHour.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLastHour.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLastHour.ToString("N0");
            newRow["GenActivityDesc"] = GlobalStrings.ReportData_Last5MinAvg;
            // A missing 5-minute average shows "0" in every general column rather than failing.
            // The later average rows follow the same rule.
            newRow["IMAPConnections"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.ImapThreadCount.ToString("N0");
            newRow["POPConnections"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.PopThreadCount.ToString("N0");
            newRow["SMTPConnections"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.SmtpThreadCount.ToString("N0");
            newRow["DeliveryThreads"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.DeliveryCount.ToString("N0");
            newRow["LDAPConnections"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.LDAPThreadCount.ToString("N0");
            newRow["MessagesInSpool"] = ss.StatAvgLast5Min == null ? "0" : ss.StatAvgLast5Min.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_Last24Hours;
            newRow["MessagesDelivered"] = ms.DeliveryCountLast24Hours.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountLast24Hours.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountLast24Hours.ToString("N0");
            newRow["GenActivityDesc"] = GlobalStrings.ReportData_LastHourAvg;
            newRow["IMAPConnections"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.ImapThreadCount.ToString("N0");
            newRow["POPConnections"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.PopThreadCount.ToString("N0");
            newRow["SMTPConnections"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.SmtpThreadCount.ToString("N0");
            newRow["DeliveryThreads"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.DeliveryCount.ToString("N0");
            newRow["LDAPConnections"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.LDAPThreadCount.ToString("N0");
            newRow["MessagesInSpool"] = ss.StatAvgLastHour == null ? "0" : ss.StatAvgLastHour.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["MsgActivityDesc"] = GlobalStrings.ReportData_SinceStart;
            newRow["MessagesDelivered"] = ms.DeliveryCountSinceLastStart.ToString("N0");
            newRow["LocalDeliveries"] = ms.LocalDeliveryCountSinceLastStart.ToString("N0");
            newRow["RemoteDeliveries"] = ms.RemoteDeliveryCountSinceLastStart.ToString("N0");
            newRow["GenActivityDesc"] = GlobalStrings.ReportData_Last24HoursAvg;
            // The fourth row's general figures come from StatAvgSinceUp, under the label text
            // assigned just above.
            newRow["IMAPConnections"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.ImapThreadCount.ToString("N0");
            newRow["POPConnections"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.PopThreadCount.ToString("N0");
            newRow["SMTPConnections"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.SmtpThreadCount.ToString("N0");
            newRow["DeliveryThreads"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.DeliveryCount.ToString("N0");
            newRow["LDAPConnections"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.LDAPThreadCount.ToString("N0");
            newRow["MessagesInSpool"] = ss.StatAvgSinceUp == null ? "0" : ss.StatAvgSinceUp.SpoolMessageCount.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            return e.DataTbl;
        }



        /// <summary>
        /// This report shows the activity of virus activity.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardSystemViruses", "Last Update",
            Description = "This query returns data about virus activity.")]
        [MappedColumns("Last5min", "LastHour", "Last24Hours", "SinceStart", "ImageSource")]
        [ColumnOverrides("Description", "Deleted")]
        public static DataTable GetDashboardSystemViruses(ReportConsoleEventArgs e)
        {
            // Gives a single row of virus counts for four periods, labelled with the Deleted text.
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.Deleted;
            newRow["Last5min"] = ms.VirusCountLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.VirusCountLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.VirusCountLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.VirusCountSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            return e.DataTbl;
        }

        /// <summary>
        /// This report show spam activity for the highest rates of spam.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardSystemIncSpamChart", "Last Update", ResultColumnCount = 97, IgnoreRows = true)]
        [MappedColumns("Spam10Min")]
        public static DataTable GetDashboardSystemIncSpamChart(ReportConsoleEventArgs e)
        {
            // Gives up to seven spam counts from the 10-minute samples, with time labels built
            // like those of the traffic chart but stored as plain strings.
            ServerStatInfoGroup ss = HelperClasses.RemoteWrapper.GetStats(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;
            var startTime = e.DTStart;

            var rowIdx = 0;
            // Read after the rows were cleared, so this holds the row count at that point. Only
            // that many existing rows can be overwritten in place before new rows are appended.
            var rowCount = e.DataTbl.Rows.Count;

            newRow = e.DataTbl.NewRow();
            var timestamps = new List<string>();
            var spamValues = new List<string>();

            // Like the traffic chart, this reads the seven newest entries from newest to oldest.
            // It stops early when fewer than seven exist, so an empty array yields an empty chart.
            for (var i = ss.DataEvery10Minutes.Length - 1; i >= 0 && i >= ss.DataEvery10Minutes.Length - 7; i--)
            {

                timestamps.Add(startTime.ToShortTimeString());
                spamValues.Add(ss.DataEvery10Minutes[i].SpamCount.ToString());

                startTime = startTime.AddMinutes(-10);
            }

            // Walking the lists backward writes the oldest collected sample first. With a start of
            // 12:00 and seven samples, the rows go from 11:00 to 12:00.
            for (var i = timestamps.Count - 1; i >= 0; i--)
            {
                if (rowIdx < rowCount)
                {
                    // The update path reuses an existing row by position, overwriting its Hour and
                    // Spam10Min cells.
                    e.DataTbl.Rows[rowIdx]["Hour"] = timestamps[i];
                    e.DataTbl.Rows[rowIdx]["Spam10Min"] = spamValues[i];
                    rowIdx++;
                }
                else // Cannot rely on IDs being sequential
                {
                    // Rows beyond the existing count are appended, each with a label and a spam
                    // count as text.
                    newRow = e.DataTbl.NewRow();
                    newRow["Hour"] = timestamps[i];
                    newRow["Spam10Min"] = spamValues[i];
                    e.DataTbl.Rows.Add(newRow);
                }
            }

            return e.DataTbl;

        }

        /// <summary>
        /// This report on a table shows spam activity.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardSystemIncSpamTable", "Last Update")]
        [MappedColumns("Last5min", "LastHour", "Last24Hours", "SinceStart", "ImageSource")]
        [ColumnOverrides("Description", "Spam Low")]
        public static DataTable GetDashboardSystemIncSpamTable(ReportConsoleEventArgs e)
        {
            // Gives four rows: low, medium and high spam counts, then a Blocked row that takes its
            // figures from the incoming counters.
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.ReportData_SpamLow;
            newRow["Last5min"] = ms.SpamLowCountLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.SpamLowCountLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.SpamLowCountLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.SpamLowCountSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.ReportData_SpamMed;
            newRow["Last5min"] = ms.SpamMedCountLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.SpamMedCountLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.SpamMedCountLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.SpamMedCountSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.ReportData_SpamHigh;
            newRow["Last5min"] = ms.SpamHighCountLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.SpamHighCountLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.SpamHighCountLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.SpamHighCountSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.Blocked;
            newRow["Last5min"] = ms.IncomingLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.IncomingLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.IncomingLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.IncomingSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            return e.DataTbl;
        }

        /// <summary>
        /// This report shows blocked outbound spam.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [DataQuery("GetDashboardSystemOutSpam", "Last Update", Description = "This query returns data about outbound spam messages sent.")]
        [MappedColumns("Last5min", "LastHour", "Last24Hours", "SinceStart", "ImageSource")]
        [ColumnOverrides("Description", "Blocked")]
        public static DataTable GetDashboardSystemOutSpam(ReportConsoleEventArgs e)
        {
            // Gives one Blocked row built from the outgoing counters for the same four periods.
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.Blocked;
            newRow["Last5min"] = ms.OutgoingLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.OutgoingLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.OutgoingLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.OutgoingSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);

            return e.DataTbl;
        }


        /// <summary>
        /// Gives two rows from the greylisting counters: messages blocked, then messages allowed.
        /// </summary>
        [DataQuery("GetDashboardSystemGreylist", "Last Update", Description = "This query returns data about the greylist message activity.")]
        [MappedColumns("Last5min", "LastHour", "Last24Hours", "SinceStart", "ImageSource")]
        [ColumnOverrides("Description", "Blocked")]
        public static DataTable GetDashboardSystemGreylist(ReportConsoleEventArgs e)
        {
            MessageTrafficStatistics ms = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);
            e.DataTbl.Rows.Clear();
            DataRow newRow;

            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.Blocked;
            newRow["Last5min"] = ms.GreylistingBlockedLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.GreylistingBlockedLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.GreylistingBlockedLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.GreylistingBlockedSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);


            newRow = e.DataTbl.NewRow();
            newRow["Description"] = GlobalStrings.Allowed;
            newRow["Last5min"] = ms.GreylistingAllowedLast5Minutes.ToString("N0");
            newRow["LastHour"] = ms.GreylistingAllowedLastHour.ToString("N0");
            newRow["Last24Hours"] = ms.GreylistingAllowedLast24Hours.ToString("N0");
            newRow["SinceStart"] = ms.GreylistingAllowedSinceLastStart.ToString("N0");
            e.DataTbl.Rows.Add(newRow);
            return e.DataTbl;
        }



        /// <summary>
        /// Searchable list of web sessions and IMAP logins. It builds its own eleven-column table
        /// instead of filling a caller's DataTbl.
        /// </summary>
        [DataQuery("GetOnlineUsers", "Search All", ResultColumnCount = 11)]
        [MappedColumns("Identifier", "Username", "Impersonate", "Type", "IP", "StartDate", "Duration", "StartDateTicks", "DurationTicks", "rowNum", "IPLocation")]
        [ColumnOverrides("Username", "Username", "IP", "IP", "StartDate", "Start date", "Duration", "Duration")]
        public static DataTable GetOnlineUsers(string criteria)
        {
            DataTable dTable = new DataTable();
            dTable.Columns.Add("Identifier", typeof(string));
            dTable.Columns.Add("Username", typeof(string));
            dTable.Columns.Add("Impersonate", typeof(string));
            dTable.Columns.Add("Type", typeof(string));
            dTable.Columns.Add("IP", typeof(string));
            dTable.Columns.Add("StartDate", typeof(string));
            dTable.Columns.Add("Duration", typeof(string));
            dTable.Columns.Add("StartDateTicks", typeof(long));
            dTable.Columns.Add("DurationTicks", typeof(long));
            dTable.Columns.Add("rowNum", typeof(int));
            dTable.Columns.Add("IPLocation", typeof(string));

            // Opens the GeoIP database from App_Data on every call; both row helpers use it to
            // fill IPLocation.
            var maxMindLookupService = new EvbeDex.ZallaLio.MailStore.GeoIP.LookupService(System.IO.Path.Combine(System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data"), "GeoIP.dat"), EvbeDex.ZallaLio.MailStore.GeoIP.LookupService.GEOIP_STANDARD);

            var onlineUsers = Global.GetOnlineUsers();
            foreach (var item in onlineUsers)
            {
                // Criteria must not be null, because Trim is called on it. Whitespace-only
                // criteria counts as empty, so every web session is listed.
                if (criteria.Trim() == "" || criteria == string.Empty)
                {
                    AddUserRow(dTable, item, maxMindLookupService);
                }
                else
                {
                    // A web session matches when its email address contains the trimmed text under
                    // ContainsInvariant, or when its IP contains it as an ordinary substring.
                    // Entering "web" lists every web session. For example, " 10.0 " matches an IP
                    // of 10.0.0.5.
                    if (item.emailAddress.ContainsInvariant(criteria.Trim()) || criteria.Trim().EqualsInvariant("web") || item.ipAddress.Contains(criteria.Trim()))
                    {
                        AddUserRow(dTable, item, maxMindLookupService);
                    }
                }
            }

            // IMAP logins are appended after the web sessions and filtered the same way, except
            // that the keyword is "imap" and the fields used are EmailAddress and IPAddress.
            var imap = HelperClasses.RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser);
            foreach (var item in imap)
            {
                if (criteria.Trim() == "" || criteria == string.Empty)
                {
                    AddIMAPRow(dTable, item, maxMindLookupService);
                }
                else
                {
                    // A "web" search falls through to this test and adds only the IMAP logins
                    // whose email or IP contains "web". The "imap" keyword has the same effect on
                    // the web list above.
                    if (item.EmailAddress.ContainsInvariant(criteria.Trim()) || criteria.Trim().EqualsInvariant("imap") || item.IPAddress.Contains(criteria.Trim()))
                    {
                        AddIMAPRow(dTable, item, maxMindLookupService);
                    }
                }
            }

            return dTable;
        }

        /// <summary>
        /// This helper function that can quickly add a user to the dtable.
        /// </summary>
        /// <param name="dTable"></param>
        /// <param name="item"></param>
        /// <param name="lookupService"></param>
        private static void AddUserRow(DataTable dTable, HelperClasses.Users.LoggedInUserInfo item, EvbeDex.ZallaLio.MailStore.GeoIP.LookupService lookupService)
        {
            // Sessions whose address equals the empty user's address are left out entirely.
            if (item.emailAddress != UserData.Empty.EmailAddress)
            {
                DataRow dr = dTable.NewRow();
                // An impersonating session shows the system administrator text instead of the real
                // address. That text also goes into Identifier.
                string emailAddress = item.isImpersonating ? GlobalStrings.SystemAdministrator : item.emailAddress;
                // The key has the form IP|name|Web|True or False, with the bool printed by
                // ToString. The IMAP rows use IMAP and a dash in the last two parts.
                dr["Identifier"] = item.ipAddress + "|" + emailAddress + "|Web|" + item.isImpersonating.ToString();
                dr["Username"] = emailAddress;
                dr["Impersonate"] = item.isImpersonating ? GlobalStrings.Yes : GlobalStrings.No;
                dr["Type"] = GlobalStrings.Web;
                dr["IP"] = item.ipAddress;
                // Raw ticks are stored next to the formatted text, so the start date and duration
                // can be sorted by value rather than as strings.
                dr["StartDateTicks"] = item.sessionStartDate.Ticks;
                dr["StartDate"] = item.sessionStartDate.ToShortDateString() + " " + item.sessionStartDate.ToShortTimeString();
                EvbeDex.Common.Utilities.TimeSpanMinutesOnly timespan = new EvbeDex.Common.Utilities.TimeSpanMinutesOnly(item.Duration);
                dr["DurationTicks"] = item.Duration.Ticks;
                dr["Duration"] = timespan.ToString();
                EvbeDex.ZallaLio.MailStore.GeoIP.Country country = lookupService.getCountry(item.ipAddress);
                // When the lookup finds no country for the IP, the location cell gets null instead
                // of a name.
                dr["IPLocation"] = country == null ? null : country.getName();
                dTable.Rows.Add(dr);
            }
        }

        /// <summary>
        /// This helper function that can quickly add a imap login to the dtable.
        /// </summary>
        /// <param name="dTable"></param>
        /// <param name="item"></param>
        /// <param name="lookupService"></param>
        private static void AddIMAPRow(DataTable dTable, LoggedInUserInfo item, EvbeDex.ZallaLio.MailStore.GeoIP.LookupService lookupService)
        {
            // Skips logins whose address matches the empty user's address, as the web helper does.
            if (item.EmailAddress != UserData.Empty.EmailAddress)
            {
                DataRow dr = dTable.NewRow();
                // The last part is a dash because IMAP logins have no impersonation state, which
                // matches the Impersonate cell below.
                dr["Identifier"] = item.IPAddress + "|" + item.EmailAddress + "|IMAP|-";
                dr["Username"] = item.EmailAddress;
                dr["Type"] = GlobalStrings.IMAP;
                dr["Impersonate"] = "-";
                dr["IP"] = item.IPAddress;
                // Uses the full DateTime.ToString form, while the web rows join the short date and
                // the short time.
                dr["StartDate"] = item.LoginDate.ToString();
                dr["StartDateTicks"] = item.LoginDate.Ticks;
                EvbeDex.Common.Utilities.TimeSpanMinutesOnly timespan = new EvbeDex.Common.Utilities.TimeSpanMinutesOnly(item.Duration);
                dr["Duration"] = timespan.ToString();
                dr["DurationTicks"] = item.Duration.Ticks;
                EvbeDex.ZallaLio.MailStore.GeoIP.Country country = lookupService.getCountry(item.IPAddress);
                dr["IPLocation"] = country == null ? null : country.getName();
                dTable.Rows.Add(dr);

            }
        }
        /// <summary>
        /// Fills the caller's table with web sessions and then IMAP logins, with no filtering, no
        /// empty-address check and no Identifier, ticks or location values. Type uses literal Web
        /// and IMAP text.
        /// </summary>
        [DataQuery("GetOnlineUsers", "Last Update")]
        [MappedColumns("Username", "Type", "Impersonate", "IP", "StartDate", "Duration")]
        [ColumnOverrides("Username", "Username", "IP", "IP", "StartDate", "Start date", "Duration", "Duration")]
        public static DataTable GetOnlineUsers(ReportConsoleEventArgs e)
        {
            // Rows are cleared first, so each refresh replaces the list instead of adding to it.
            e.DataTbl.Rows.Clear();
            var onlineUsers = Global.GetOnlineUsers();
            foreach (var item in onlineUsers)
            {
                DataRow dr = e.DataTbl.NewRow();
                dr["Username"] = item.emailAddress;
                dr["Type"] = "Web";
                dr["Impersonate"] = "-";
                dr["IP"] = item.ipAddress;
                dr["StartDate"] = item.sessionStartDate.ToShortDateString() + " " + item.sessionStartDate.ToShortTimeString();
                EvbeDex.Common.Utilities.TimeSpanMinutesOnly timespan = new EvbeDex.Common.Utilities.TimeSpanMinutesOnly(item.Duration);
                dr["Duration"] = timespan.ToString();
                e.DataTbl.Rows.Add(dr);
            }

            var imap = HelperClasses.RemoteWrapper.GetImapLoggedInUsers(Global.CurrentUser);
            foreach (var item in imap)
            {
                DataRow dr = e.DataTbl.NewRow();
                dr["Username"] = item.EmailAddress;
                dr["Type"] = "IMAP";
                dr["Impersonate"] = "-";
                dr["IP"] = item.IPAddress;
                dr["StartDate"] = item.LoginDate.ToString();
                EvbeDex.Common.Utilities.TimeSpanMinutesOnly timespan = new EvbeDex.Common.Utilities.TimeSpanMinutesOnly(item.Duration);
                dr["Duration"] = timespan.ToString();
                e.DataTbl.Rows.Add(dr);
            }

            return e.DataTbl;
        }

        /// <summary>
        /// Demo query that fills numeric columns of the caller's table with random values for 24
        /// hourly rows. Existing rows are overwritten in place and are not cleared.
        /// </summary>
        [DataQuery("GetRandomData", "Hour", ResultColumnCount = 2)]
        [MappedColumns("RandomData", "ImageSource", "URL", "EmailAddress", "ColumnB")]
        [ColumnOverrides("RandomData", "Random Data")]
        public static DataTable GetRandomData(ReportConsoleEventArgs e)
        {
            // this is a function to return data from a remote server, or wherever.  We start with a ReportConsoleEventArgs object that contains the time period we are 
            // concerned with (generally the data range) and the groupBy (generally whatever the X-axis is labeled as) and a DataTbl that contains the Resource Alias and the 
            // column names we should be using
            DateTime d = DateTime.Today;
            Random rNoGen = new Random();
            // The match ignores case, and any other grouping returns the table unchanged.
            if (e.GroupBy.EqualsInvariant("hour"))
            {
                //For this demo, we generate random data for every hour.  Some of the rows could be null, & you have to consider that too
                for (int z = 0; z < 24; z++)
                {
                    // Each hour gets its own generator, seeded from the shared one. This is so
                    // that generators created in quick succession do not share a time-based seed.
                    Random r = new Random((z + 1) * rNoGen.Next());
                    Random r2 = new Random((z + 1) * rNoGen.Next() + 50);

                    for (int i = 0; i < e.DataTbl.Columns.Count; i++)
                    {
                        // Only double and int columns receive values; columns of any other type in
                        // row z are left as they are.
                        if (e.DataTbl.Columns[i].DataType == typeof(double) || e.DataTbl.Columns[i].DataType == typeof(int))
                        {
                            // A coin flip picks the range. Next uses an exclusive upper bound, so
                            // the values fall in 0–149 or in 0–399.
                            if (r.Next(0, 2) == 1)
                            {
                                try
                                {
                                    // The indexer throws when row z does not exist. The catch then
                                    // appends a new row instead.
                                    e.DataTbl.Rows[z][i] = r.Next(0, 150);
                                }
                                catch
                                {
                                    // The appended row gets 11 in column i and nothing else. For
                                    // each later numeric column in the same hour, another appended
                                    // row is added, until enough rows exist for Rows[z] to
                                    // succeed.
                                    DataRow rw = e.DataTbl.NewRow();
                                    rw[i] = 11;
                                    e.DataTbl.Rows.Add(rw);
                                }
                            }
                            else
                            {
                                try
                                {
                                    e.DataTbl.Rows[z][i] = r.Next(0, 400);
                                }
                                catch
                                {
                                    DataRow rw = e.DataTbl.NewRow();
                                    rw[i] = 11;
                                    e.DataTbl.Rows.Add(rw);
                                }
                            }
                        }
                    }
                }
            }
            // Returns the caller's table with all the random values written or appended above.
            return e.DataTbl;
        }

        /// <summary>
        /// This shortcut gets a global string from the datafile.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string GlobalString(string text)
        {
            // Passes the key straight to the global resource lookup and returns whatever that
            // lookup returns.
            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(text);
        }
    }
}
