/*
 * Fills a report's data table when the report engine asks for data, then turns that table into
 * chart JSON. ReportEngine_OnQueryData first obtains a ReportConsoleEventArgs. It either reuses
 * one already stored in the report's Vars under "EventArgs" or builds one from other Vars keys and
 * the current user, and then attaches a new table from ReportingEngine.BuildDataTable to it. A
 * switch on the report definition's friendly name passes these args to one query helper, and the
 * helper's result becomes the report's DT. ConvertDataReportToJSON writes DT's columns and rows
 * into a cols/rows JSON string, with ConvertSystemTypeToJavascript naming each column type. Any
 * exception on the query path is logged and not rethrown.
 */
using Newtonsoft.Json;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.Reports.DataQueries;
using ZallaLio.Common.RemoteInterface.DataClasses;
using EvbeDex.ReportEngine;
using EvbeDex.Web;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Text;

namespace RenbeRix.Reports
{
    /// <summary>
    /// Has only static members and keeps no state between calls, so each query works only on the
    /// Report and Vars it is handed.
    /// </summary>
    public class ReportQuery
    {
        /// <summary>
        /// Event handler with the engine's (sender, args) shape; sender is never read. Its effect
        /// is a side effect: args.DataReport.DT is replaced, and for one report SummaryDT as well.
        /// A friendly name that matches no case leaves DT as it was, and the JSON step still runs
        /// on that table.
        /// </summary>
        public static void ReportEngine_OnQueryData(object sender, ReportQueryEventArgs args)
        {
            try
            {
                // Both branches below replace this default instance, so it only gives the variable
                // a value before the branches.
                ReportConsoleEventArgs args2 = new ReportConsoleEventArgs();
                DataTable dataTbl;
                // A stored args object is reused as a whole, so in that case the GroupBy, date and
                // Imp* keys below are ignored. The stored value is cast directly; a value of any
                // other type throws InvalidCastException, which the catch at the end logs.
                if (args.DataReport.Vars.ContainsKey("EventArgs"))
                {
                    // Console has already loaded an event args, just reuse it and work from there
                    args2 = (ReportConsoleEventArgs)args.DataReport.Vars["EventArgs"];
                }
                else
                {
                    // Build a new event args to get things started with
                    string grpByCol = string.Empty;
                    // Defaults come from the signed-in user: domainName starts as the user's email
                    // address and _ImpDomName as the user's domain, and the Imp* keys below can
                    // override them.
                    string domainName = Global.CurrentUser.EmailAddress;
                    string _ImpDomName = Global.CurrentUser.Domain;
                    // DateTime.MinValue stands for "no range given" and stays in place when the
                    // date keys are absent.
                    DateTime dtStart = DateTime.MinValue;
                    DateTime dtStop = DateTime.MinValue;
                    // Without a GroupBy key the grouping column stays an empty string.
                    if (args.DataReport.Vars.ContainsKey("GroupBy"))
                        grpByCol = args.DataReport.Vars["GroupBy"].ToString();

                    // Both keys must be present. With only StartDate set, both dates stay
                    // DateTime.MinValue. DateTime.Parse uses the current culture and throws
                    // FormatException on text it can't read, which ends the whole query in the
                    // catch block with DT untouched.
                    if (args.DataReport.Vars.ContainsKey("StartDate") && args.DataReport.Vars.ContainsKey("EndDate"))
                    {
                        dtStart = DateTime.Parse(args.DataReport.Vars["StartDate"].ToString());
                        dtStop = DateTime.Parse(args.DataReport.Vars["EndDate"].ToString());
                    }

                    // The two Imp* keys override the user defaults independently, so either one
                    // can be given without the other.
                    if (args.DataReport.Vars.ContainsKey("ImpUserEmail"))
                        domainName = args.DataReport.Vars["ImpUserEmail"].ToString();
                    if (args.DataReport.Vars.ContainsKey("ImpDomainName"))
                        _ImpDomName = args.DataReport.Vars["ImpDomainName"].ToString();

                    // Argument order matters here: group-by column, then _ImpDomName, then
                    // domainName (which holds the email address), then start and stop dates.
                    args2 = new ReportConsoleEventArgs(grpByCol, _ImpDomName, domainName, dtStart, dtStop);
                }

                // Runs after either branch. A reused args object therefore also gets a freshly
                // built table, taken from the report definition and the args' own dates, replacing
                // whatever DataTbl it carried before.
                dataTbl = ReportingEngine.BuildDataTable(args.DataReport.UsedDefinition, args2.DTStart, args2.DTStop);
                // Storing the table on args2 means the single object passed to each query helper
                // carries the table together with the dates, grouping and user values.
                args2.DataTbl = dataTbl;

                // Names are matched exactly and case-sensitively. SA_ names go to _Predefined,
                // QuerySASummary or QuerySATrend; DA_ names go to QueryDASummary or QueryDATrend;
                // UR_ names go to QueryUR. Within SA_ and DA_, Sum and Tnd pick the summary or
                // trend class.
                switch (args.DataReport.UsedDefinition.ReportFriendlyName)
                {
                    // The six spool tables share GetSpoolRows. They differ only in the
                    // SpoolStatType and the key column name passed in, which is "EmailAddress",
                    // "IPAddress" or "Domain".
                    case "SA_SpoolOutboundSendersTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.OutboundSender, "EmailAddress");
                        break;
                    case "SA_SpoolOutboundIPsTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.OutboundIP, "IPAddress");
                        break;
                    case "SA_SpoolInboundRecipientsTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.InboundRecipient, "EmailAddress");
                        break;
                    case "SA_SpoolInboundSendersTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.InboundSender, "EmailAddress");
                        break;
                    case "SA_SpoolInboundDomainsTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.InboundDomain, "Domain");
                        break;
                    case "SA_SpoolInboundIPsTable":
                        args.DataReport.DT = _Predefined.GetSpoolRows(args2, SpoolStatType.InboundIP, "IPAddress");
                        break;
                    case "SA_SpoolMessageActivity":
                        // Message activity takes only the args, with no stat type or key column.
                        args.DataReport.DT = _Predefined.GetSpoolMessageActivity(args2);
                        break;
                    //Dashboard Queries
                    case "SA_DashboardTrafficCharts":
                        // Dashboard queries are served by _Predefined rather than by the summary
                        // or trend classes.
                        args.DataReport.DT = _Predefined.GetDashboardTrafficChart(args2);
                        break;
                    case "SA_DashboardTrafficTables":
                        args.DataReport.DT = _Predefined.GetDashboardTrafficTables(args2);
                        break;
                    case "SA_DashboardSystemIncSpamChart":
                        args.DataReport.DT = _Predefined.GetDashboardSystemIncSpamChart(args2);
                        break;
                    case "SA_DashboardSystemIncSpamTable":
                        args.DataReport.DT = _Predefined.GetDashboardSystemIncSpamTable(args2);
                        break;
                    case "SA_DashboardSystemOutSpam":
                        args.DataReport.DT = _Predefined.GetDashboardSystemOutSpam(args2);
                        break;
                    case "SA_DashboardSystemGreylist":
                        args.DataReport.DT = _Predefined.GetDashboardSystemGreylist(args2);
                        break;
                    case "SA_DashboardSystemViruses":
                        args.DataReport.DT = _Predefined.GetDashboardSystemViruses(args2);
                        break;

                    //SA Summary Queries
                    case "SA_SumOnlineUsers":
                        // SA_SumOnlineUsers is the one SA_Sum name served by _Predefined; every
                        // other SA_Sum name goes to QuerySASummary.
                        args.DataReport.DT = _Predefined.GetOnlineUsers(args2);
                        break;
                    case "SA_SumDiskUsage":
                        args.DataReport.DT = QuerySASummary.GetDiskUsage(args2);
                        break;
                    case "SA_SumMsgData":
                        args.DataReport.DT = QuerySASummary.GetMessageData(args2);
                        break;
                    case "SA_SumMsgTraffic":
                        args.DataReport.DT = QuerySASummary.GetMessageTraffic(args2);
                        break;
                    case "SA_SumThrottleMsgCon":
                        args.DataReport.DT = QuerySASummary.GetThrottledMsgCon(args2);
                        break;
                    case "SA_SumThrottleViolations":
                        args.DataReport.DT = QuerySASummary.GetThrottleViolations(args2);
                        break;
                    case "SA_SumSMTPInUsage":
                        args.DataReport.DT = QuerySASummary.GetSMTPInUsage(args2);
                        break;
                    case "SA_SumSMTPInErrors":
                        args.DataReport.DT = QuerySASummary.GetSMTPInErrors(args2);
                        break;
                    case "SA_SumSMTPOutUsage":
                        args.DataReport.DT = QuerySASummary.GetSMTPOutUsage(args2);
                        break;
                    case "SA_SumSMTPOutErrors":
                        args.DataReport.DT = QuerySASummary.GetSMTPOutErrors(args2);
                        break;
                    case "SA_SumPOPUsage":
                        args.DataReport.DT = QuerySASummary.GetPOPUsage(args2);
                        break;
                    case "SA_SumPOPErrors":
                        args.DataReport.DT = QuerySASummary.GetPOPErrors(args2);
                        break;
                    case "SA_SumIMAPUsage":
                        args.DataReport.DT = QuerySASummary.GetIMAPUsage(args2);
                        break;
                    case "SA_SumIMAPErrors":
                        args.DataReport.DT = QuerySASummary.GetIMAPErrors(args2);
                        break;
                    case "SA_SumIncSpam":
                        args.DataReport.DT = QuerySASummary.GetIncSpam(args2);
                        break;
                    case "SA_SumOutSpam":
                        args.DataReport.DT = QuerySASummary.GetOutSpam(args2);
                        break;
                    case "SA_SumGreyList":
                        args.DataReport.DT = QuerySASummary.GetGreyListing(args2);
                        break;
                    case "SA_SumViruses":
                        args.DataReport.DT = QuerySASummary.GetVirusesCount(args2);
                        break;

                    //SA Trend Queries
                    case "SA_TndSvrStatus":
                        // SA trend names largely mirror the summary names but go to QuerySATrend.
                        // Trend-only entries follow, such as server status, priority traffic and
                        // bandwidth, per-scanner statistics and per-drive disk stats.
                        args.DataReport.DT = QuerySATrend.GetServerStatus(args2);
                        break;
                    case "SA_TndMsgTraffic":
                        args.DataReport.DT = QuerySATrend.GetMessageTraffic(args2);
                        break;
                    case "SA_TndMsgData":
                        args.DataReport.DT = QuerySATrend.GetMessageData(args2);
                        break;
                    case "SA_TndThrottleMsgCon":
                        args.DataReport.DT = QuerySATrend.GetThrottledMsgCon(args2);
                        break;
                    case "SA_TndThrottleViolations":
                        args.DataReport.DT = QuerySATrend.GetThrottleViolations(args2);
                        break;
                    case "SA_TndTrafficPriority":
                        args.DataReport.DT = QuerySATrend.GetPriorityTraffic(args2);
                        break;
                    case "SA_TndBandwidthPriority":
                        args.DataReport.DT = QuerySATrend.GetPriorityBandwidth(args2);
                        break;
                    case "SA_TndSMTPInUsage":
                        args.DataReport.DT = QuerySATrend.GetSMTPInUsage(args2);
                        break;
                    case "SA_TndSMTPInErrors":
                        args.DataReport.DT = QuerySATrend.GetSMTPInErrors(args2);
                        break;
                    case "SA_TndSMTPOutUsage":
                        args.DataReport.DT = QuerySATrend.GetSMTPOutUsage(args2);
                        break;
                    case "SA_TndSMTPOutErrors":
                        args.DataReport.DT = QuerySATrend.GetSMTPOutErrors(args2);
                        break;
                    case "SA_TndPOPUsage":
                        args.DataReport.DT = QuerySATrend.GetPOPUsage(args2);
                        break;
                    case "SA_TndPOPErrors":
                        args.DataReport.DT = QuerySATrend.GetPOPErrors(args2);
                        break;
                    case "SA_TndIMAPUsage":
                        args.DataReport.DT = QuerySATrend.GetIMAPUsage(args2);
                        break;
                    case "SA_TndIMAPErrors":
                        args.DataReport.DT = QuerySATrend.GetIMAPErrors(args2);
                        break;
                    case "SA_TndSpamAssassin":
                        args.DataReport.DT = QuerySATrend.GetSpamAssassin(args2);
                        break;
                    case "SA_TndSMTPOut":
                        args.DataReport.DT = QuerySATrend.GetSMTPOutCon(args2);
                        break;
                    case "SA_TndClamAV":
                        args.DataReport.DT = QuerySATrend.GetClamAV(args2);
                        break;
                    case "SA_TndIncSpam":
                        args.DataReport.DT = QuerySATrend.GetIncSpamCounts(args2);
                        break;
                    case "SA_TndIncSpamPerc":
                        args.DataReport.DT = QuerySATrend.GetIncSpamPerc(args2);
                        break;
                    case "SA_TndOutSpam":
                        args.DataReport.DT = QuerySATrend.GetOutSpamCounts(args2);
                        break;
                    case "SA_TndOutSpamPerc":
                        args.DataReport.DT = QuerySATrend.GetOutSpamPerc(args2);
                        break;
                    case "SA_TndGreyList":
                        args.DataReport.DT = QuerySATrend.GetGreyListing(args2);
                        break;
                    case "SA_TndViruses":
                        args.DataReport.DT = QuerySATrend.GetVirusesCount(args2);
                        break;
                    case "SA_TndIDS":
                        args.DataReport.DT = QuerySATrend.GetIDS(args2);
                        break;
                    case "SA_TndBlackWhite":
                        args.DataReport.DT = QuerySATrend.GetBlackWhiteList(args2);
                        break;
                    // The 26 names SA_TndDiskA through SA_TndDiskZ all fall through to one shared
                    // call.
                    case "SA_TndDiskA":
                    case "SA_TndDiskB":
                    case "SA_TndDiskC":
                    case "SA_TndDiskD":
                    case "SA_TndDiskE":
                    case "SA_TndDiskF":
                    case "SA_TndDiskG":
                    case "SA_TndDiskH":
                    case "SA_TndDiskI":
                    case "SA_TndDiskJ":
                    case "SA_TndDiskK":
                    case "SA_TndDiskL":
                    case "SA_TndDiskM":
                    case "SA_TndDiskN":
                    case "SA_TndDiskO":
                    case "SA_TndDiskP":
                    case "SA_TndDiskQ":
                    case "SA_TndDiskR":
                    case "SA_TndDiskS":
                    case "SA_TndDiskT":
                    case "SA_TndDiskU":
                    case "SA_TndDiskV":
                    case "SA_TndDiskW":
                    case "SA_TndDiskX":
                    case "SA_TndDiskY":
                    case "SA_TndDiskZ":
                        // Index 10 is the character right after the ten-character prefix
                        // "SA_TndDisk". For example, "SA_TndDiskC" passes the char 'C' to
                        // GetDiskStats.
                        args.DataReport.DT = QuerySATrend.GetDiskStats(args2, args.DataReport.UsedDefinition.ReportFriendlyName[10]);
                        break;
                    case "SA_TndCommTouchAntispam":
                        args.DataReport.DT = QuerySATrend.GetCommtouchAntispamStats(args2);
                        break;
                    case "SA_TndCommTouchAntivirus":
                        args.DataReport.DT = QuerySATrend.GetCommtouchAntivirusStats(args2);
                        break;
                    case "SA_TndMessageSnifferAntispam":
                        args.DataReport.DT = QuerySATrend.GetMessageSnifferAntispamStats(args2);
                        break;

                    //DA Summary Queries
                    case "DA_SumDiskUsage":
                        // DA summary names go to QueryDASummary. This set includes
                        // DA_SumTrustedSenders and has no online-users entry.
                        args.DataReport.DT = QueryDASummary.GetDiskUsage(args2);
                        break;
                    case "DA_SumMsgData":
                        args.DataReport.DT = QueryDASummary.GetMessageData(args2);
                        break;
                    case "DA_SumMsgTraffic":
                        args.DataReport.DT = QueryDASummary.GetMessageTraffic(args2);
                        break;
                    case "DA_SumThrottleMsgCon":
                        args.DataReport.DT = QueryDASummary.GetThrottledMsgCon(args2);
                        break;
                    case "DA_SumThrottleViolations":
                        args.DataReport.DT = QueryDASummary.GetThrottleViolations(args2);
                        break;
                    case "DA_SumSMTPInUsage":
                        args.DataReport.DT = QueryDASummary.GetSMTPInUsage(args2);
                        break;
                    case "DA_SumSMTPInErrors":
                        args.DataReport.DT = QueryDASummary.GetSMTPInErrors(args2);
                        break;
                    case "DA_SumSMTPOutUsage":
                        args.DataReport.DT = QueryDASummary.GetSMTPOutUsage(args2);
                        break;
                    case "DA_SumSMTPOutErrors":
                        args.DataReport.DT = QueryDASummary.GetSMTPOutErrors(args2);
                        break;
                    case "DA_SumPOPUsage":
                        args.DataReport.DT = QueryDASummary.GetPOPUsage(args2);
                        break;
                    case "DA_SumPOPErrors":
                        args.DataReport.DT = QueryDASummary.GetPOPErrors(args2);
                        break;
                    case "DA_SumIMAPUsage":
                        args.DataReport.DT = QueryDASummary.GetIMAPUsage(args2);
                        break;
                    case "DA_SumIMAPErrors":
                        args.DataReport.DT = QueryDASummary.GetIMAPErrors(args2);
                        break;
                    case "DA_SumTrustedSenders":
                        args.DataReport.DT = QueryDASummary.GetTrustedSenders(args2);
                        break;
                    case "DA_SumIncSpam":
                        args.DataReport.DT = QueryDASummary.GetIncSpam(args2);
                        break;
                    case "DA_SumOutSpam":
                        args.DataReport.DT = QueryDASummary.GetOutSpam(args2);
                        break;
                    case "DA_SumGreyList":
                        args.DataReport.DT = QueryDASummary.GetGreyList(args2);
                        break;
                    case "DA_SumViruses":
                        args.DataReport.DT = QueryDASummary.GetVirusesCount(args2);
                        break;

                    //DA Trending Queries
                    case "DA_TndMsgTraffic":
                        // DA trend names go to QueryDATrend. This set has usage entries but no
                        // Errors entries, so a name such as "DA_TndPOPErrors" matches no case and
                        // leaves DT unchanged.
                        args.DataReport.DT = QueryDATrend.GetMessageTraffic(args2);
                        break;
                    case "DA_TndMsgData":
                        args.DataReport.DT = QueryDATrend.GetMessageData(args2);
                        break;
                    case "DA_TndThrottleMsgCon":
                        args.DataReport.DT = QueryDATrend.GetThrottledMsgCon(args2);
                        break;
                    case "DA_TndThrottleViolations":
                        args.DataReport.DT = QueryDATrend.GetThrottleViolations(args2);
                        break;
                    case "DA_TndSMTPInUsage":
                        args.DataReport.DT = QueryDATrend.GetSMTPInUsage(args2);
                        break;
                    case "DA_TndSMTPOutUsage":
                        args.DataReport.DT = QueryDATrend.GetSMTPOutUsage(args2);
                        break;
                    case "DA_TndPOPUsage":
                        args.DataReport.DT = QueryDATrend.GetPOPUsage(args2);
                        break;
                    case "DA_TndIMAPUsage":
                        args.DataReport.DT = QueryDATrend.GetIMAPUsage(args2);
                        break;
                    case "DA_TndSMTPOut":
                        args.DataReport.DT = QueryDATrend.GetSMTPOutCon(args2);
                        break;
                    case "DA_TndIncSpam":
                        args.DataReport.DT = QueryDATrend.GetIncSpamCounts(args2);
                        break;
                    case "DA_TndOutSpam":
                        args.DataReport.DT = QueryDATrend.GetOutSpamCounts(args2);
                        break;
                    case "DA_TndIncSpamPerc":
                        args.DataReport.DT = QueryDATrend.GetIncSpamPerc(args2);
                        break;
                    case "DA_TndOutSpamPerc":
                        args.DataReport.DT = QueryDATrend.GetOutSpamPerc(args2);
                        break;
                    case "DA_TndGreyList":
                        args.DataReport.DT = QueryDATrend.GetGreyListing(args2);
                        break;
                    case "DA_TndViruses":
                        args.DataReport.DT = QueryDATrend.GetVirusesCount(args2);
                        break;

                    //UR Summary Queries
                    case "UR_SumDiskUsage":
                        // UR names go to QueryUR, and only the two disk-usage names carry a Sum
                        // marker.
                        args.DataReport.DT = QueryUR.GetDiskUsage(args2);
                        // LoadSummary runs after DT is set and before GetDiskUsageSummary. That
                        // call receives the current SummaryDT, and its return value replaces it.
                        // This is the only case that touches SummaryDT.
                        args.DataReport.LoadSummary();
                        args.DataReport.SummaryDT = QueryUR.GetDiskUsageSummary(args2, args.DataReport.SummaryDT);
                        break;
                    case "UR_SumFileStorageDiskUsage":
                        // File storage usage fills only DT and leaves SummaryDT as it was.
                        args.DataReport.DT = QueryUR.GetFileStorageDiskUsage(args2);
                        break;
                    case "UR_MsgData":
                        args.DataReport.DT = QueryUR.GetMessageData(args2);
                        break;
                    case "UR_MsgTraffic":
                        args.DataReport.DT = QueryUR.GetMessageTraffic(args2);
                        break;
                    case "UR_ThrottleMsgCon":
                        args.DataReport.DT = QueryUR.GetThrottledMsgCon(args2);
                        break;
                    case "UR_ThrottleViolations":
                        args.DataReport.DT = QueryUR.GetThrottleViolations(args2);
                        break;
                    case "UR_SMTPInUsage":
                        args.DataReport.DT = QueryUR.GetSMTPInUsage(args2);
                        break;
                    case "UR_SMTPInErrors":
                        args.DataReport.DT = QueryUR.GetSMTPInErrors(args2);
                        break;
                    case "UR_SMTPOutUsage":
                        args.DataReport.DT = QueryUR.GetSMTPOutUsage(args2);
                        break;
                    case "UR_SMTPOutErrors":
                        args.DataReport.DT = QueryUR.GetSMTPOutErrors(args2);
                        break;
                    case "UR_POPUsage":
                        args.DataReport.DT = QueryUR.GetPOPUsage(args2);
                        break;
                    case "UR_POPErrors":
                        args.DataReport.DT = QueryUR.GetPOPErrors(args2);
                        break;
                    case "UR_IMAPUsage":
                        args.DataReport.DT = QueryUR.GetIMAPUsage(args2);
                        break;
                    case "UR_IMAPErrors":
                        args.DataReport.DT = QueryUR.GetIMAPErrors(args2);
                        break;
                    case "UR_TrustedSenders":
                        args.DataReport.DT = QueryUR.GetTrustedSenders(args2);
                        break;
                    case "UR_IncSpam":
                        args.DataReport.DT = QueryUR.GetIncSpam(args2);
                        break;
                    case "UR_OutSpam":
                        args.DataReport.DT = QueryUR.GetOutSpam(args2);
                        break;
                    case "UR_GreyList":
                        args.DataReport.DT = QueryUR.GetGreyListing(args2);
                        break;
                    case "UR_Viruses":
                        args.DataReport.DT = QueryUR.GetVirusesCount(args2);
                        break;

                }

                //Convert the report to a JSON for GVisualization
                ConvertDataReportToJSON(args.DataReport);

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the engine sees no error. DT keeps
                // whatever value it held when the failure happened, which may be a query result if
                // the failure came later in the JSON step.
                Utility.LogError(ex, "Error is occuring from method: ReportQuery.cs/ReportEngine_OnQueryData");
            }
        }

        /// <summary>
        /// Builds chart JSON with cols and rows arrays. Captions and cell values are written into
        /// the quoted strings escaped.
        /// </summary>
        public static string ConvertDataReportToJSON(Report DataReport)
        {
            // Output has the shape {"cols": [...], "rows": [...]} and is assembled as text in a
            // StringBuilder.
            StringBuilder jsonString = new StringBuilder();
            jsonString.Append("{");
            jsonString.Append("\"cols\": [");

            // i counts the columns still to be written. After the decrement, i > 0 means another
            // column follows, so commas go between items and none after the last. With three
            // columns i becomes 2, 1, 0, giving commas after the first two only. A table with no
            // columns yields "cols": [].
            int i = DataReport.DT.Columns.Count;
            foreach (DataColumn dc in DataReport.DT.Columns)
            {
                i--;
                // id and pattern are always empty strings. label is the column caption, escaped by
                // JavaScriptStringEncode so quotes or backslashes in it can't end the JSON string
                // early. type is mapped from the column type's full .NET name.
                jsonString.Append("{\"id\":\"\",\"label\":\"" + HttpUtility.JavaScriptStringEncode(dc.Caption) + "\",\"pattern\":\"\",\"type\":\"" + ConvertSystemTypeToJavascript(dc.DataType.ToString()) + "\"}");
                if (i > 0)
                {
                    jsonString.Append(",");
                }
            }
            jsonString.Append("], \"rows\": [");

            // Uses the same countdown as the columns: zero rows give "rows": [], and a single row
            // gets no comma.
            i = DataReport.DT.Rows.Count;
            foreach (DataRow dr in DataReport.DT.Rows)
            {
                i--;
                // Each row writes only its first two cells, whatever the column count, so the
                // table needs at least two columns or ItemArray[1] throws
                // IndexOutOfRangeException. Values are always quoted strings from ToString, even
                // in number or date columns, and f is always null. A DBNull cell becomes an empty
                // string.
                jsonString.Append("{\"c\":[{\"v\":\"" + HttpUtility.JavaScriptStringEncode(dr.ItemArray[0].ToString()) + "\",\"f\":null},{\"v\":\"" + HttpUtility.JavaScriptStringEncode(dr.ItemArray[1].ToString()) + "\",\"f\":null}]}");
                if (i > 0)
                {
                    jsonString.Append(",");
                }
            } jsonString.Append("]}");


            // The JSON is only returned; this method does not store it on the report.
            return jsonString.ToString();
        }

        /// <summary>
        /// Maps a .NET type's full name to a chart column type: "System.String" becomes "string",
        /// "System.DateTime" becomes "date", and "System.Double" becomes "number".
        /// </summary>
        public static string ConvertSystemTypeToJavascript(string type)
        {
            // The match is on the exact full type name, so a name without the "System." namespace
            // matches no case.
            switch (type)
            {
                case "System.String":
                    type = "string";
                    break;
                case "System.DateTime":
                    type = "date";
                    break;
                case "System.Double":
                    type = "number";
                    break;
            }
            
            // Any other name comes back unchanged. For example, "System.Int32" or "System.Decimal"
            // reaches the JSON as that literal text rather than "number".
            return type;
        }
    }
}
