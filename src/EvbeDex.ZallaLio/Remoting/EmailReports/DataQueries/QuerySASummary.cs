/*
 * Builds per-domain tables for email reports from statistics fetched through the remote mail
 * interface, writing rows into the DataTable carried by the event args and returning that same
 * table. Disk usage comes from its own remote call. Every other report names a set of domain
 * statistic types and hands them to GetDataTableByDomain, which fetches totals through
 * GetStatisticsByDomain for the report's start and stop times converted to UTC. The caller's table
 * must already have a Domain column, followed by one column per statistic for the by-domain
 * reports. Only GetDiskUsage clears existing rows; the by-domain reports append to whatever the
 * table already holds.
 */
using System;
using System.Data;
using EvbeDex.Common.TimeZone;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries
{
    public class QuerySASummary
    {
        #region Disk Usage
        public static DataTable GetDiskUsage(ReportConsoleEventArgs e)
        {
            // Existing rows are removed first, so calling this twice on the same table does not
            // duplicate domains. The table must have Domain and TotalDisk columns.
            e.DataTbl.Rows.Clear();
            DataRow dr = null;

            DiskSpaceUsage[] dsUsage = RemoteWrapper.remMail.DiskUsageByDomain(RemoteWrapper.passStr);

            foreach (DiskSpaceUsage ds in dsUsage)
            {
                dr = e.DataTbl.NewRow();
                dr["Domain"] = ds.name;
                // The raw value is divided by 1,048,576 (1024 * 1024) in floating point, so
                // 5,242,880 becomes 5.0 and 1,572,864 becomes 1.5 instead of being truncated.
                double valueMB = ((double)ds.diskSpace / ((double)1024 * 1024));
                dr["TotalDisk"] = valueMB;
                e.DataTbl.Rows.Add(dr);
            }
            return e.DataTbl;
        }
        #endregion

        public static DataTable GetMessageData(ReportConsoleEventArgs e)
        {
            // Each totals array is copied into the table by position, so the caller's table must
            // have one column after Domain for each type listed here.
            DomainStatType[] dTypes = { DomainStatType.MessagesStored, DomainStatType.MessagesQuarantined };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetMessageTraffic(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.MessagesReceived, DomainStatType.MessagesSent, DomainStatType.MessagesFiltered, DomainStatType.OutgoingBlocked };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetThrottledMsgCon(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SpamThrottleAttempts, DomainStatType.SpamThrottleViolations, DomainStatType.SpamThrottleConnections };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetThrottleViolations(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.EmailThrottleMsgViolations, DomainStatType.EmailThrottleRcptViolations, DomainStatType.EmailThrottleBytesViolations };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetSMTPInUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SMTPInConnects, DomainStatType.SMTPInLogins };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetSMTPInErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SMTPInInvalidLogins, DomainStatType.SMTPInProtocolErrors, DomainStatType.SMTPInRejects };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetSMTPOutUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SMTPOutConnects, DomainStatType.SMTPOutLogins };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetSMTPOutErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.SMTPOutInvalidLogins, DomainStatType.SMTPOutProtocolErrors };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetPOPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.POPConnects, DomainStatType.POPLogins };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetPOPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.POPInvalidLogins, DomainStatType.POPProtocolErrors, DomainStatType.POPSocketErrors };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetIMAPUsage(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.IMAPConnects, DomainStatType.IMAPLogins };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetIMAPErrors(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.IMAPInvalidLogins, DomainStatType.IMAPProtocolErrors, DomainStatType.IMAPSocketErrors };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetIncSpam(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.IncomingMessages, DomainStatType.IncomingBlocked, DomainStatType.IncomingRejected, DomainStatType.MessagesFiltered };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetOutSpam(ReportConsoleEventArgs e)
        {
            // With a single type, the table must hold exactly Domain plus one column, or the
            // totals are not written.
            DomainStatType[] dTypes = { DomainStatType.OutgoingBlocked };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetGreyListing(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.GreyListingBlocked, DomainStatType.GreyListingSuppressed, DomainStatType.GreyListingWhiteListed };
            DataTable tempTable = GetDataTableByDomain(e, dTypes);
            return tempTable;
        }

        public static DataTable GetVirusesCount(ReportConsoleEventArgs e)
        {
            DomainStatType[] dTypes = { DomainStatType.VirusesFound };
            DataTable tempTable= GetDataTableByDomain(e, dTypes);
            
            return tempTable;
        }

        protected static DomainStatResult[] GetStatisticsByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            
            // The report's start and stop times are taken as local to the current time zone and
            // converted to UTC before being sent.
            EvbeDex.Common.TimeZone.TimeZoneInfo timeZoneInfo = TimeZoneImporter.GetCurrentTimeZone();

            DomainStatRequest dsRequest = new DomainStatRequest();
            dsRequest.startDate = timeZoneInfo.ConvertToUtc(e.DTStart);
            dsRequest.endDate = timeZoneInfo.ConvertToUtc(e.DTStop);
            dsRequest.types = types;
            dsRequest.timeZoneIndex = 0;

            return RemoteWrapper.remMail.GetStatsByDomain(RemoteWrapper.passStr, dsRequest);
        }

        /// <summary>
        /// Rows are appended without clearing the table first, so each call adds one row per
        /// returned domain to any rows already present.
        /// </summary>
        protected static DataTable GetDataTableByDomain(ReportConsoleEventArgs e, DomainStatType[] types)
        {
            DomainStatResult[] dsmResult = GetStatisticsByDomain(e, types);
            // This count includes the Domain column, so the statistic columns are indexes 1 to
            // dsmColCount - 1.
            int dsmColCount = e.DataTbl.Columns.Count;

            for (int i = 0; i < dsmResult.Length; i++)
            {
                DataRow dRow = e.DataTbl.NewRow();

                dRow["Domain"] = dsmResult[i].domainName;
                if (dsmResult[i].results.Length != 0)
                {

                    // Totals are copied only when the number of results equals the number of
                    // statistic columns. For example, with Domain plus 3 columns, 3 results fill
                    // columns 1 to 3. With 2 results the loop never runs, and the domain's
                    // statistic columns keep the table's default values.
                    for (int j = 0; j < dsmResult[i].results.Length && (dsmColCount - 1) == dsmResult[i].results.Length; j++)
                    {
                        // Result j goes to column j + 1 because column 0 holds the domain name.
                        dRow[j + 1] = dsmResult[i].results[j].total;
                    }
                }
                else
                {
                    // A domain that returns no results gets 0 in every statistic column, rather
                    // than empty cells.
                    for (int j = 0; j < dsmColCount - 1; ++j)
                    {
                        dRow[j + 1] = 0;
                    }
                }
                // The row is added in every case, including when the result count did not match
                // the column count.
                e.DataTbl.Rows.Add(dRow);
            }
            return e.DataTbl;
        }

    }
}
