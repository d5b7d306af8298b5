using System;
using System.Data;
using System.Collections.Generic;
using EvbeDex.ReportEngine;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting.EmailReports.DataQueries;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    //The class to generate the reports and perform the queries to the db
    public class ReportQuery
    {
        #region Report Engine events

        // Event triggered by the engine when the data must be gathered
        public static void ReportEngine_OnQueryData(object sender, ReportQueryEventArgs args)
        {
            // Every failure in this method surfaces through the single catch at the end. That
            // includes reading the variables, building the table, and running the chosen query.
            try
            {
                // Get the data from the vars passed in
                ReportConsoleEventArgs rqArgs;
                // When the engine passes a ready-made ReportConsoleEventArgs under "EventArgs", it
                // is used as is, and GroupBy, StartDate, EndDate and UserAddress are ignored. Vars
                // must really be a Dictionary<string, object>. Otherwise the cast throws, and the
                // error ends in the catch below.
                if (((Dictionary<string, object>)args.DataReport.Vars).ContainsKey("EventArgs"))
                {
                    // The stored object must be a ReportConsoleEventArgs. Any other type makes
                    // this cast throw instead of falling back to reading the separate keys.
                    rqArgs = (ReportConsoleEventArgs)((Dictionary<string, object>)args.DataReport.Vars)["EventArgs"];
                }
                else
                {
                    // These defaults stand for keys that are absent: an empty group, an empty user
                    // address, and DateTime.MinValue for both ends of the range. Queries must cope
                    // with these values.
                    string sGroup = "";
                    string sUserAddress = "";
                    DateTime dtStart = DateTime.MinValue;
                    DateTime dtStop = DateTime.MinValue;
                    if (((Dictionary<string, object>)args.DataReport.Vars).ContainsKey("GroupBy"))
                        sGroup = ((Dictionary<string, object>)args.DataReport.Vars)["GroupBy"].ToString();
                    // The range is read only when both keys are present. If only StartDate is
                    // given, both ends stay at DateTime.MinValue, so the lone start date is
                    // dropped rather than used as an open-ended range.
                    if (((Dictionary<string, object>)args.DataReport.Vars).ContainsKey("StartDate") && ((Dictionary<string, object>)args.DataReport.Vars).ContainsKey("EndDate"))
                    {
                        // DateTime.Parse reads the text with the current thread culture. A string
                        // it cannot read throws FormatException, and a null value under the key
                        // throws on ToString(). Both are rethrown by the catch below.
                        dtStart = DateTime.Parse(((Dictionary<string, object>)args.DataReport.Vars)["StartDate"].ToString());
                        dtStop = DateTime.Parse(((Dictionary<string, object>)args.DataReport.Vars)["EndDate"].ToString());
                    }
                    // A missing key leaves the address empty. This path never produces a null
                    // address.
                    if (((Dictionary<string, object>)args.DataReport.Vars).ContainsKey("UserAddress"))
                        sUserAddress = ((Dictionary<string, object>)args.DataReport.Vars)["UserAddress"].ToString();

                    // Built only when no prepared args were supplied. From here on both paths are
                    // handled the same way.
                    rqArgs = new ReportConsoleEventArgs(sGroup, sUserAddress, dtStart, dtStop);
                }
                // The empty result table is shaped from the report definition and the date range
                // before any query runs. It takes the dates from rqArgs, so prepared args supply
                // their own range here as well.
                DataTable dt = EvbeDex.ReportEngine.ReportingEngine.BuildDataTable(args.DataReport.UsedDefinition, rqArgs.DTStart, rqArgs.DTStop);
                // This is attached to rqArgs before the switch so every query receives the
                // prepared table. Prepared args passed in under "EventArgs" have any earlier
                // DataTbl replaced at this point.
                rqArgs.DataTbl = dt;

                ReportQuery repQuery = new ReportQuery();

                // Names are matched exactly and case-sensitively against the definition's friendly
                // name. There is no default branch, so an unknown name runs no query and leaves
                // DataReport.DT holding whatever it held before.
                switch (args.DataReport.UsedDefinition.ReportFriendlyName)
                {
                    #region Sys admin reports
                    // SA_SumDiskUsage, SA_SumMsgData, SA_SumMsgTraffic

                    // Report Query - Disk usage for the system admin
                    case "SA_SumDiskUsage":
                        args.DataReport.DT = QuerySASummary.GetDiskUsage(rqArgs);
                        break;

                    // Report Query - Message data for the system admin
                    case "SA_SumMsgData":
                        args.DataReport.DT = QuerySASummary.GetMessageData(rqArgs);
                        break;

                    // Report Query - Message traffic for the system admin
                    case "SA_SumMsgTraffic":
                        args.DataReport.DT = QuerySASummary.GetMessageTraffic(rqArgs);
                        break;

                    // Report Query - Connections throttled for the system admin
                    case "SA_SumThrottleMsgCon":
                        args.DataReport.DT = QuerySASummary.GetThrottledMsgCon(rqArgs);
                        break;

                    // Report Query - Throttle violations for the system admin
                    case "SA_SumThrottleViolations":
                        args.DataReport.DT = QuerySASummary.GetThrottleViolations(rqArgs);
                        break;

                    // Report Query - SMTP In activity for the system admin
                    case "SA_SumSMTPInUsage":
                        args.DataReport.DT = QuerySASummary.GetSMTPInUsage(rqArgs);
                        break;

                    // Report Query - SMTP In errors for the system admin
                    case "SA_SumSMTPInErrors":
                        args.DataReport.DT = QuerySASummary.GetSMTPInErrors(rqArgs);
                        break;

                    // Report Query - SMTP Out activity for the system admin
                    case "SA_SumSMTPOutUsage":
                        args.DataReport.DT = QuerySASummary.GetSMTPOutUsage(rqArgs);
                        break;

                    // Report Query - SMTP Out errors for the system admin
                    case "SA_SumSMTPOutErrors":
                        args.DataReport.DT = QuerySASummary.GetSMTPOutErrors(rqArgs);
                        break;

                    // Report Query - POP activity for the system admin
                    case "SA_SumPOPUsage":
                        args.DataReport.DT = QuerySASummary.GetPOPUsage(rqArgs);
                        break;

                    // Report Query - POP errors for the system admin
                    case "SA_SumPOPErrors":
                        args.DataReport.DT = QuerySASummary.GetPOPErrors(rqArgs);
                        break;

                    // Report Query - IMAP activity for the system admin
                    case "SA_SumIMAPUsage":
                        args.DataReport.DT = QuerySASummary.GetIMAPUsage(rqArgs);
                        break;

                    // Report Query - IMAP errors for the system admin
                    case "SA_SumIMAPErrors":
                        args.DataReport.DT = QuerySASummary.GetIMAPErrors(rqArgs);
                        break;

                    // Report Query - Incoming spam for the system admin
                    case "SA_SumIncSpam":
                        args.DataReport.DT = QuerySASummary.GetIncSpam(rqArgs);
                        break;

                    // Report Query - Outgoing spam for the system admin
                    case "SA_SumOutSpam":
                        args.DataReport.DT = QuerySASummary.GetOutSpam(rqArgs);
                        break;

                    // Report Query - Grey Listing spam for the system admin
                    case "SA_SumGreyList":
                        args.DataReport.DT = QuerySASummary.GetGreyListing(rqArgs);
                        break;

                    // Report Query - Virus activity for the system admin
                    case "SA_SumViruses":
                        args.DataReport.DT = QuerySASummary.GetVirusesCount(rqArgs);
                        break;

                    // Report Query - Status of the mail server for the system admin
                    case "SA_TndSvrStatus":
                        // This case sits among the summary reports but is served by QuerySATrend.
                        // Case placement in the switch has no effect on routing.
                        args.DataReport.DT = QuerySATrend.GetServerStatus(rqArgs);
                        break;
                    #endregion

                    #region Sys admin trend reports
                    // SA_TndMsgData, SA_TndMsgTraffic, 

                    // Sys Admin Trend - Message data for the system admin
                    case "SA_TndMsgData":
                        args.DataReport.DT = QuerySATrend.GetMessageData(rqArgs);
                        break;

                    // Sys Admin Trend - Message traffic for the system admin
                    case "SA_TndMsgTraffic":
                        args.DataReport.DT = QuerySATrend.GetMessageTraffic(rqArgs);
                        break;

                    // Sys Admin Trend - Connections throttled for the system admin
                    case "SA_TndThrottleMsgCon":
                        args.DataReport.DT = QuerySATrend.GetThrottledMsgCon(rqArgs);
                        break;

                    // Sys Admin Trend - Throttle violations for the system admin
                    case "SA_TndThrottleViolations":
                        args.DataReport.DT = QuerySATrend.GetThrottleViolations(rqArgs);
                        break;

                    // Sys Admin Trend - Traffic Priority for the system admin
                    case "SA_TndTrafficPriority":
                        args.DataReport.DT = QuerySATrend.GetPriorityTraffic(rqArgs);
                        break;

                    // Sys Admin Trend - Bandwidth Priority for the system admin
                    case "SA_TndBandwidthPriority":
                        args.DataReport.DT = QuerySATrend.GetPriorityBandwidth(rqArgs);
                        break;

                    // Sys Admin Trend - Overall SMTP Ins for the system admin
                    case "SA_TndSMTPInUsage":
                        args.DataReport.DT = QuerySATrend.GetSMTPInUsage(rqArgs);
                        break;

                    // Sys Admin Trend - Overall SMTP In errors for the system admin
                    case "SA_TndSMTPInErrors":
                        args.DataReport.DT = QuerySATrend.GetSMTPInErrors(rqArgs);
                        break;

                    // Sys Admin Trend - Overall SMTP Outs for the system admin
                    case "SA_TndSMTPOutUsage":
                        args.DataReport.DT = QuerySATrend.GetSMTPOutUsage(rqArgs);
                        break;

                    // Sys Admin Trend - Overall SMTP Out errors for the system admin
                    case "SA_TndSMTPOutErrors":
                        args.DataReport.DT = QuerySATrend.GetSMTPOutErrors(rqArgs);
                        break;

                    // Sys Admin Trend - POPs for the system admin
                    case "SA_TndPOPUsage":
                        args.DataReport.DT = QuerySATrend.GetPOPUsage(rqArgs);
                        break;

                    // Sys Admin Trend - POP errors for the system admin
                    case "SA_TndPOPErrors":
                        args.DataReport.DT = QuerySATrend.GetPOPErrors(rqArgs);
                        break;

                    // Sys Admin Trend - IMAPs for the system admin
                    case "SA_TndIMAPUsage":
                        args.DataReport.DT = QuerySATrend.GetIMAPUsage(rqArgs);
                        break;

                    // Sys Admin Trend - IMAP errors for the system admin
                    case "SA_TndIMAPErrors":
                        args.DataReport.DT = QuerySATrend.GetIMAPErrors(rqArgs);
                        break;

                    // Sys Admin Trend - Spamassassin for the system admin
                    case "SA_TndSpamAssassin":
                        args.DataReport.DT = QuerySATrend.GetSpamAssassin(rqArgs);
                        break;

                    // Sys Admin Trend - SMTP Out for the system admin
                    case "SA_TndSMTPOut":
                        // SA_TndSMTPOut is a different report from SA_TndSMTPOutUsage and calls a
                        // different query, GetSMTPOutCon.
                        args.DataReport.DT = QuerySATrend.GetSMTPOutCon(rqArgs);
                        break;

                    // Sys Admin Trend - Virus Activity for the system admin
                    case "SA_TndClamAV":
                        // SA_TndClamAV and SA_TndViruses are separate reports with the same
                        // description. They call different queries, GetClamAV and GetVirusesCount.
                        args.DataReport.DT = QuerySATrend.GetClamAV(rqArgs);
                        break;

                    // Sys Admin Trend - Incoming Spam for the system admin
                    case "SA_TndIncSpam":
                        // The count report and the percentage report (SA_TndIncSpamPerc) are
                        // separate names with separate queries.
                        args.DataReport.DT = QuerySATrend.GetIncSpamCounts(rqArgs);
                        break;

                    // Sys Admin Trend - Incoming Spam % for the system admin
                    case "SA_TndIncSpamPerc":
                        args.DataReport.DT = QuerySATrend.GetIncSpamPerc(rqArgs);
                        break;

                    // Sys Admin Trend - Outgoing Spam for the system admin
                    case "SA_TndOutSpam":
                        args.DataReport.DT = QuerySATrend.GetOutSpamCounts(rqArgs);
                        break;

                    // Sys Admin Trend - Outgoing Spam % for the system admin
                    case "SA_TndOutSpamPerc":
                        args.DataReport.DT = QuerySATrend.GetOutSpamPerc(rqArgs);
                        break;

                    // Sys Admin Trend - Grey Listing for the system admin
                    case "SA_TndGreyList":
                        args.DataReport.DT = QuerySATrend.GetGreyListing(rqArgs);
                        break;

                    // Sys Admin Trend - Virus Activity for the system admin
                    case "SA_TndViruses":
                        args.DataReport.DT = QuerySATrend.GetVirusesCount(rqArgs);
                        break;

                    // Sys Admin Trend - IDS for the system admin
                    case "SA_TndIDS":
                        args.DataReport.DT = QuerySATrend.GetIDS(rqArgs);
                        break;

                    // Sys Admin Trend - BlackWhiteList requests for the system admin
                    case "SA_TndBlackWhite":
                        args.DataReport.DT = QuerySATrend.GetBlackWhiteList(rqArgs);
                        break;
                    #endregion

                    #region Domain Admin Reports
                    // DA_SumDiskUsage, DA_SumMsgData, DA_SumMsgTraffic

                    // Report Query - Disk usage for the domain admin reports
                    case "DA_SumDiskUsage":
                        // Domain admin cases mirror the system admin names with the DA_ prefix,
                        // but they route to QueryDASummary and QueryDATrend. Keep the prefix and
                        // the query class in step when adding a report.
                        args.DataReport.DT = QueryDASummary.GetDiskUsage(rqArgs);
                        break;

                    // Report Query - Message data for the domain admin
                    case "DA_SumMsgData":
                        args.DataReport.DT = QueryDASummary.GetMessageData(rqArgs);
                        break;

                    // Report Query - Message traffic for the domain admin
                    case "DA_SumMsgTraffic":
                        args.DataReport.DT = QueryDASummary.GetMessageTraffic(rqArgs);
                        break;

                    // Report Query - Connections throttled for the domain admin
                    case "DA_SumThrottleMsgCon":
                        args.DataReport.DT = QueryDASummary.GetThrottledMsgCon(rqArgs);
                        break;

                    // Report Query - Throttle violations for the domain admin
                    case "DA_SumThrottleViolations":
                        args.DataReport.DT = QueryDASummary.GetThrottleViolations(rqArgs);
                        break;

                    // Report Query - SMTP In activity for the domain admin
                    case "DA_SumSMTPInUsage":
                        args.DataReport.DT = QueryDASummary.GetSMTPInUsage(rqArgs);
                        break;

                    // Report Query - SMTP In errors for the domain admin
                    case "DA_SumSMTPInErrors":
                        args.DataReport.DT = QueryDASummary.GetSMTPInErrors(rqArgs);
                        break;

                    // Report Query - SMTP Out activity for the domain admin
                    case "DA_SumSMTPOutUsage":
                        args.DataReport.DT = QueryDASummary.GetSMTPOutUsage(rqArgs);
                        break;

                    // Report Query - SMTP Out errors for the domain admin
                    case "DA_SumSMTPOutErrors":
                        args.DataReport.DT = QueryDASummary.GetSMTPOutErrors(rqArgs);
                        break;

                    // Report Query - POP activity for the domain admin
                    case "DA_SumPOPUsage":
                        args.DataReport.DT = QueryDASummary.GetPOPUsage(rqArgs);
                        break;

                    // Report Query - POP errors for the domain admin
                    case "DA_SumPOPErrors":
                        args.DataReport.DT = QueryDASummary.GetPOPErrors(rqArgs);
                        break;

                    // Report Query - IMAP activity for the domain admin
                    case "DA_SumIMAPUsage":
                        args.DataReport.DT = QueryDASummary.GetIMAPUsage(rqArgs);
                        break;

                    // Report Query - IMAP errors for the domain admin
                    case "DA_SumIMAPErrors":
                        args.DataReport.DT = QueryDASummary.GetIMAPErrors(rqArgs);
                        break;

                    // Report Query - Trusted senders activity for the domain admin
                    case "DA_SumTrustedSenders":
                        // Trusted senders exists for domain admin and user reports only. No SA_
                        // name reaches a trusted senders query.
                        args.DataReport.DT = QueryDASummary.GetTrustedSenders(rqArgs);
                        break;

                    // Report Query - Incoming Spam for the domain admin
                    case "DA_SumIncSpam":
                        args.DataReport.DT = QueryDASummary.GetIncSpam(rqArgs);
                        break;

                    // Report Query - Outgoing Spam for the domain admin
                    case "DA_SumOutSpam":
                        args.DataReport.DT = QueryDASummary.GetOutSpam(rqArgs);
                        break;

                    // Report Query - Grey Listing for the domain admin
                    case "DA_SumGreyList":
                        // This domain admin query is named GetGreyList, unlike the GetGreyListing
                        // used by the other grey listing cases.
                        args.DataReport.DT = QueryDASummary.GetGreyList(rqArgs);
                        break;

                    // Report Query - Virus activity for the domain admin
                    case "DA_SumViruses":
                        args.DataReport.DT = QueryDASummary.GetVirusesCount(rqArgs);
                        break;
                    #endregion

                    #region Domain Admin Trend Reports
                    // DA_TndMsgTraffic, DA_TndMsgData

                    // Domain Admin Trend - Message traffic for the domain admin
                    case "DA_TndMsgTraffic":
                        args.DataReport.DT = QueryDATrend.GetMessageTraffic(rqArgs);
                        break;

                    // Domain Admin Trend - Message data for the domain admin
                    case "DA_TndMsgData":
                        args.DataReport.DT = QueryDATrend.GetMessageData(rqArgs);
                        break;
                    // Domain Admin Trend - Connections throttled for the domain admin
                    case "DA_TndThrottleMsgCon":
                        args.DataReport.DT = QueryDATrend.GetThrottledMsgCon(rqArgs);
                        break;
                    // Domain Admin Trend - Throttle violations for the domain admin
                    case "DA_TndThrottleViolations":
                        args.DataReport.DT = QueryDATrend.GetThrottleViolations(rqArgs);
                        break;
                    // Domain Admin Trend - Overall SMTP Ins for the domain admin
                    case "DA_TndSMTPInUsage":
                        args.DataReport.DT = QueryDATrend.GetSMTPInUsage(rqArgs);
                        break;

                    // Domain Admin Trend - Overall SMTP Outs for the domain admin
                    case "DA_TndSMTPOutUsage":
                        args.DataReport.DT = QueryDATrend.GetSMTPOutUsage(rqArgs);
                        break;

                    // Domain Admin Trend - POPs for the domain admin
                    case "DA_TndPOPUsage":
                        args.DataReport.DT = QueryDATrend.GetPOPUsage(rqArgs);
                        break;

                    // Domain Admin Trend - IMAPs for the domain admin
                    case "DA_TndIMAPUsage":
                        args.DataReport.DT = QueryDATrend.GetIMAPUsage(rqArgs);
                        break;

                    // Domain Admin Trend - SMTP Out for the domain admin
                    case "DA_TndSMTPOut":
                        // DA_TndSMTPOut is distinct from DA_TndSMTPOutUsage and calls
                        // GetSMTPOutCon.
                        args.DataReport.DT = QueryDATrend.GetSMTPOutCon(rqArgs);
                        break;

                    // Domain Admin Trend - Incoming Spam for the domain admin
                    case "DA_TndIncSpam":
                        args.DataReport.DT = QueryDATrend.GetIncSpamCounts(rqArgs);
                        break;

                    // Domain Admin Trend - Outgoing Spam for the domain admin
                    case "DA_TndOutSpam":
                        args.DataReport.DT = QueryDATrend.GetOutSpamCounts(rqArgs);
                        break;

                    // Domain Admin Trend - Incoming Spam % for the domain admin
                    case "DA_TndIncSpamPerc":
                        args.DataReport.DT = QueryDATrend.GetIncSpamPerc(rqArgs);
                        break;

                    // Domain Admin Trend - Outgoing Spam % for the domain admin
                    case "DA_TndOutSpamPerc":
                        args.DataReport.DT = QueryDATrend.GetOutSpamPerc(rqArgs);
                        break;

                    // Domain Admin Trend - Grey Listing for the domain admin
                    case "DA_TndGreyList":
                        args.DataReport.DT = QueryDATrend.GetGreyListing(rqArgs);
                        break;

                    // Domain Admin Trend - Virus Activity for the domain admin
                    case "DA_TndViruses":
                        args.DataReport.DT = QueryDATrend.GetVirusesCount(rqArgs);
                        break;
                    #endregion

                    #region User Reports
                    // UR_SumDiskUsage, UR_MsgData, UR_MsgTraffic, UR_GreyList, UR_IMAPErrors, UR_IMAPUsage, UR_IncSpam, UR_OutSpam
                    // UR_POPErrors, UR_POPUsage, UR_SMTPInErrors, UR_SMTPInUsage, UR_SMTPOutErrors, UR_SMTPOutUsage, UR_TrustedSenders
                    // UR_Viruses

                    // User Report - Disk usage for the user reports
                    case "UR_SumDiskUsage":
                        // User report names mostly lack the Sum/Tnd part. UR_SumDiskUsage is the
                        // only one with Sum, so a new user report name must match its definition
                        // exactly. rqArgs carries the address read from "UserAddress", which is
                        // empty when that key was missing.
                        args.DataReport.DT = QueryUR.GetDiskUsage(rqArgs);
                        break;

                    // User Report - Message traffic for the user
                    case "UR_MsgTraffic":
                        // The user report name is UR_MsgTraffic, not UR_SumMsgTraffic.
                        args.DataReport.DT = QueryUR.GetMessageTraffic(rqArgs);
                        break;

                    // User Report - Message data for user
                    case "UR_MsgData":
                        args.DataReport.DT = QueryUR.GetMessageData(rqArgs);
                        break;

                    // User Report - Connections throttled for the user
                    case "UR_ThrottleMsgCon":
                        args.DataReport.DT = QueryUR.GetThrottledMsgCon(rqArgs);
                        break;

                    // User Report - Throttle violations for the user
                    case "UR_ThrottleViolations":
                        args.DataReport.DT = QueryUR.GetThrottleViolations(rqArgs);
                        break;
                    
                    // User Report - SMTP In activity for the user
                    case "UR_SMTPInUsage":
                        args.DataReport.DT = QueryUR.GetSMTPInUsage(rqArgs);
                        break;

                    // User Report - SMTP In errors for the user
                    case "UR_SMTPInErrors":
                        args.DataReport.DT = QueryUR.GetSMTPInErrors(rqArgs);
                        break;

                    // User Report - SMTP Out activity for the user
                    case "UR_SMTPOutUsage":
                        args.DataReport.DT = QueryUR.GetSMTPOutUsage(rqArgs);
                        break;

                    // User Report - SMTP Out errors for the user
                    case "UR_SMTPOutErrors":
                        args.DataReport.DT = QueryUR.GetSMTPOutErrors(rqArgs);
                        break;

                    // User Report - POP activity for the user
                    case "UR_POPUsage":
                        args.DataReport.DT = QueryUR.GetPOPUsage(rqArgs);
                        break;

                    // User Report - POP errors for the user
                    case "UR_POPErrors":
                        args.DataReport.DT = QueryUR.GetPOPErrors(rqArgs);
                        break;

                    // User Report - IMAP activity for the user
                    case "UR_IMAPUsage":
                        args.DataReport.DT = QueryUR.GetIMAPUsage(rqArgs);
                        break;

                    // User Report - IMAP errors for the user
                    case "UR_IMAPErrors":
                        args.DataReport.DT = QueryUR.GetIMAPErrors(rqArgs);
                        break;

                    // User Report - Trusted senders activity for the user
                    case "UR_TrustedSenders":
                        args.DataReport.DT = QueryUR.GetTrustedSenders(rqArgs);
                        break;

                    // User Report - Incoming Spam for the user
                    case "UR_IncSpam":
                        args.DataReport.DT = QueryUR.GetIncSpam(rqArgs);
                        break;

                    // User Report - Outgoing Spam for the user
                    case "UR_OutSpam":
                        args.DataReport.DT = QueryUR.GetOutSpam(rqArgs);
                        break;

                    // User Report - Grey Listing for the user
                    case "UR_GreyList":
                        args.DataReport.DT = QueryUR.GetGreyListing(rqArgs);
                        break;

                    // User Report - Virus activity for the user
                    case "UR_Viruses":
                        args.DataReport.DT = QueryUR.GetVirusesCount(rqArgs);
                        break;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception that holds only the message. The original
                // exception type, inner exception and stack trace are not kept, so a handler
                // cannot tell a parse failure from a cast or query failure except by the message
                // text.
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
