/*
 * Builds report objects for the reporting pages, restores per-session saved settings onto them,
 * and routes custom and email report operations to the remote service for either an admin or the
 * signed-in user. CreateReports builds either every visible item of a custom report or one report
 * item. For each report it then applies the last-used settings from session, appends a level to
 * the title and fills the date-range pre-summary. Report settings travel through ReportUpdater's
 * shared properties, which are set and applied under ReportHelperLocker. Across the CRUD methods,
 * isUser together with Global.CurrentAdmin chooses the admin or per-user RemoteWrapper overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.ReportEngine.Definition;
using EvbeDex.Web;
using RenbeRix;
using RenbeRix.HelperClasses;
using EvbeDex.ReportEngine;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Reports;

namespace EvbeDex.Reports
{
    /// <summary>
    /// Helper class for ZallaLio to assist in running Reports
    /// </summary>
	public static class ReportHelper
	{
        #region Last Used Report Variables

        /// <summary>
        /// Lock object for Report Helper
        /// </summary>
        private static readonly object ReportHelperLocker = new object();

        /// <summary>
        /// Gets the last used report vars for the specified ID
        /// </summary>
        /// <param name="parentReportID"></param>
        /// <returns></returns>
        public static List<SerializableReportVars> GetLastUsedReportVars(string parentReportID)
	    {
	        // With no HTTP context there is no session, so an empty list is returned that is never
	        // stored; anything added to it is lost.
	        if (HttpContext.Current == null)
                return new List<SerializableReportVars>();

	        List<SerializableReportVars> reportVars;
	        // The session lookup and the create-and-store step sit in one block inside the lock,
	        // so the null check and the store act as a single step.
	        using (ReportHelperLocker.FullLock())
	        {
	            // The key is the parent report ID plus "_reportvars", so an ID of "42" gives
	            // "42_reportvars"; a stored value of any other type reads as null and is replaced.
	            reportVars = HttpContext.Current.Session[parentReportID + "_reportvars"] as List<SerializableReportVars>;
	            if (reportVars == null)
	            {
	                reportVars = new List<SerializableReportVars>();
	                // The same list instance is stored and returned, so callers that add entries
	                // to it change what later requests in this session see.
	                HttpContext.Current.Session[parentReportID + "_reportvars"] = reportVars;
	            }
	        }

	        // The list is returned outside the lock, so later reads and writes on it are not
	        // covered by that lock.
	        return reportVars;
	    }

        /// <summary>
        /// Applys the last used report vars for the specified ID and report to the report that will be created
        /// </summary>
        /// <param name="parentReportID"></param>
        /// <param name="TheReport"></param>
        public static void ApplyLastUsedReportVars(string parentReportID, Report TheReport)
	    {
            // Only the first saved entry whose ReportItemID equals the report's definition ID is
            // used; any later duplicates are ignored.
            SerializableReportVars reportVars = GetLastUsedReportVars(parentReportID).FirstOrDefault(p => p.ReportItemID == TheReport.UsedDefinition.ReportID);

	        // With no saved entry the report keeps whatever settings the engine gave it.
	        if (reportVars == null) return;
	        // Sort by
	        string[] Sort = reportVars.Vars.GetValueOrDefault("SortBy") as string[] ?? new string[] {};

	        // Sort order
	        string[] SortOrder = reportVars.Vars.GetValueOrDefault("SortOrder") as string[] ?? new string[] {};

	        // Group by
	        string[] GroupBy = reportVars.Vars.GetValueOrDefault("GroupBy") as string[] ?? new string[] {};

	        // Chart value
	        string[] ChartVariables = reportVars.Vars.GetValueOrDefault("ChartValues") as string[] ?? new string[] {};

	        // Max rows
	        string[] Rows = reportVars.Vars.GetValueOrDefault("MaxRows") as string[] ?? new string[] {};

	        // Chart type
	        string[] ChartType = reportVars.Vars.GetValueOrDefault("ChartType") as string[] ?? new string[] {};

	        // Each saved date is cast to DateTime and written both to the report property and to
	        // its Vars; a stored value of another type throws InvalidCastException.
	        object tempObj;
	        // dates
	        if (reportVars.Vars.TryGetValue("StartDate", out tempObj))
	        {
	            TheReport.StartDate = (DateTime) tempObj;
                TheReport.Vars["StartDate"] = (DateTime)tempObj;
	        }

	        if (reportVars.Vars.TryGetValue("EndDate", out tempObj))
	        {
	            TheReport.EndDate = (DateTime) tempObj;
                TheReport.Vars["EndDate"] = (DateTime)tempObj;
	        }

	        // imp info
	        if (reportVars.Vars.TryGetValue("ImpUserEmail", out tempObj) && ((string) tempObj).HasValueTrimmed())
	        {
	            // Impersonation values are copied only when they hold more than whitespace, so a
	            // blank saved value leaves the report's own value in place.
	            TheReport.Vars["ImpUserEmail"] = tempObj;
	        }

	        if (reportVars.Vars.TryGetValue("ImpDomainName", out tempObj) && ((string) tempObj).HasValueTrimmed())
	        {
	            TheReport.Vars["ImpDomainName"] = tempObj;
	        }

	        // Only the first element of a saved array is used, so a saved GroupBy of {"Domain",
	        // "User"} yields "Domain".
	        if (GroupBy.Length > 0)
	        {
	            TheReport.Vars["GroupBy"] = GroupBy[0];
	        }

            // Empty saved arrays fall back to "10" rows and empty sort, order and group; the chart
            // string always starts with "smooth,clustered,". The settings are shared statics, so
            // they are set and applied under the same lock as UpdateReportConfig below.
            lock (ReportHelperLocker)
            {
                // Every saved chart type is joined into the chart string, so a saved ChartType of
                // {"line"} becomes "smooth,clustered,line", and all chart values are passed as a
                // list.
                ReportUpdater.UpdateReportConfig(TheReport, Rows.Length > 0 ? Rows[0] : "10", Sort.Length > 0 ? Sort[0] : "", 
                    SortOrder.Length > 0 ? SortOrder[0] : "", DetermineChart(ChartType, true, true, false), ChartVariables.ToList(), GroupBy.Length > 0 ? GroupBy[0] : "");
            }
        }
        #endregion

        #region Report Helper Methods

        /// <summary>
        /// Each prefix ends in a comma, so it joins cleanly with the types. The flags are added in
        /// the fixed order smooth, clustered, stacked, then the types are joined by commas, so
        /// {"bar", "pie"} with isSmooth and isStacked gives "smooth,stacked,bar,pie".
        /// </summary>
        public static string DetermineChart(string[] chartType, bool isSmooth, bool isClustered, bool isStacked)
        {
            string chartToSpRead = "";
            if (isSmooth) chartToSpRead += "smooth,";
            if (isClustered) chartToSpRead += "clustered,";
            if (isStacked) chartToSpRead += "stacked,";
            return chartToSpRead + chartType.Join(",");
        }


        /// <summary>
        /// Creates the reports for the specified report type. Valid reportType: custom, reportitem
        /// </summary>
        /// <param name="reportType"></param>
        /// <param name="reportId"></param>
        /// <param name="domain"></param>
        /// <param name="user"></param>
        /// <param name="pageTheme"></param>
        /// <param name="isUser"></param>
        /// <returns></returns>
        public static List<Report> CreateReports(string reportType, string reportId, string domain, string user, string pageTheme, bool isUser)
        {
            // The list starts empty, so a reportType other than the two handled values returns an
            // empty list.
            List<Report> rptList = new List<Report>();
            // The specs are seeded from ReportUpdater's current StartDate, EndDate and GroupBy, so
            // values left by an earlier UpdateReportConfig carry into these reports.
            Dictionary<string, object> specs = new Dictionary<string, object>
            {
                {"StartDate", ReportUpdater.StartDate},
                {"EndDate", ReportUpdater.EndDate},
                {"GroupBy", ReportUpdater.GroupBy}
            };
            // Domain and user are added only when not null, so the engine sees impersonation
            // values only for an impersonated view.
            if (domain != null) specs["ImpDomainName"] = domain;
            if (user != null) specs["ImpUserEmail"] = user;

            // The comparison is exact and case-sensitive, so "Custom" matches neither case.
            switch (reportType)
            {
                case "custom":
                    rptList = CreateCustomReportList(reportId, specs, pageTheme, isUser);
                    break;
                case "reportitem":
                    // Here reportId is a single report definition ID rather than a custom report
                    // ID.
                    rptList.Add(ReportingEngine.GetReport(reportId, specs, pageTheme));
                    break;
            }

            foreach (Report rpt in rptList)
            {
				// Every report gets the same reportId as its parent key, so all items of one
				// custom report share one session list and each finds its own entry by definition
				// ID.
				ApplyLastUsedReportVars(reportId, rpt);
                string rptLevel = DetermineReportLevel(rpt.UsedDefinition.ReportID, domain, user);
                rpt.AppendLevelToTitle(rptLevel);
                // Any exception while building the date-range summary is caught and ignored, which
                // leaves that report's PreSummary as it was.
                try
                {
                    // ToShortDateString formats with the current culture, so the range text
                    // follows the request's culture settings.
                    string startDate = rpt.StartDate.ToShortDateString();
                    string endDate = rpt.EndDate.ToShortDateString();
                    List<SummaryItem> sumItem = new List<SummaryItem>
                    {
                        new SummaryItem(GlobalStrings.DateRange,string.Format(GlobalStrings.DateRangeValue,startDate,endDate))
                    };
                    rpt.PreSummary.Title = ReportingEngine.Translate(rpt.Title);
                    rpt.PreSummary.SubTitle = rpt.SecondaryTitle;
                    rpt.PreSummary.SummaryItems = sumItem;
                    rpt.PreSummary.Visible = true;
                }
                catch 
                {
                }
            }
            return rptList;
        }

        /// <summary>
        /// The level comes from the report's "reportLevel" custom variable; when that is missing,
        /// or matches none of the checks below, the result is "".
        /// </summary>
        private static string DetermineReportLevel(string rptId, string domain, string user)
        {
            string tempReportLevel = ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel") ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
            // System-level reports get the System label only for system admins or while
            // impersonating; every other user gets "".
            if (tempReportLevel.EqualsInvariant("systemadmin") || tempReportLevel.EqualsInvariant("systeadmindashboard"))
            {
                if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.IsImpersonating)
                    return "";
                return GlobalStrings.System;
            }
            
            if (tempReportLevel.EqualsInvariant("domainadmin"))
            {
                // An explicit domain wins; otherwise a system admin gets "" and any other user
                // gets their own domain.
                if (domain.HasValue()) return domain;
                return Global.CurrentUser.SecurityFlags.IsSystemAdmin ? "" : Global.CurrentUser.Domain;
            }

            if (tempReportLevel.EqualsInvariant("user"))
            {
                if (user.HasValue()) return user + "@" + GetLastDomainName();
                // Without an explicit user, a system admin who is impersonating gets "" and
                // everyone else gets their own email address.
                return Global.CurrentUser.SecurityFlags.IsSystemAdmin && Global.IsImpersonating ? "" : Global.CurrentUser.EmailAddress;
            }
        
            return "";
        }

        private static string GetLastDomainName()
        {
            // Returns the string form of the session value stored under "LastDomainReportName", or
            // "" when nothing is stored.
            var tempNameSessionObj = HttpContext.Current.Session["LastDomainReportName"];
            if (tempNameSessionObj != null)
                return tempNameSessionObj.ToString();
            return "";
        }

        /// <summary>
        /// Creates a list of custom reports
        /// </summary>
        /// <param name="customID"></param>
        /// <param name="specs"></param>
        /// <param name="theme"></param>
        /// <param name="isUser"></param>
        /// <returns></returns>
        public static List<Report> CreateCustomReportList(string customID, Dictionary<string, object> specs, string theme, bool isUser)
        {
            // The custom report is fetched through the admin or the user path according to isUser.
            CustomReport custRpt = GetCustomReport(customID, isUser);
            List<Report> rptList = new List<Report>();
            foreach (var customReportItem in custRpt.ReportItems)
            {
                // Items that fail the viewing check are skipped, so the result keeps item order
                // but can be shorter than ReportItems.
                if (CheckViewingSettings(customReportItem.ReportID))
                {
                    // Every item receives the same specs dictionary, and CreateCustomReport
                    // changes it in place.
                    rptList.Add(CreateCustomReport(customReportItem, specs, theme));
                }
            }
            return rptList;
        }

        /// <summary>
        /// Creates a custom report using the specified report item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="specs"></param>
        /// <param name="theme"></param>
        /// <returns></returns>
        public static Report CreateCustomReport(CustomReportItem item, Dictionary<string, object> specs, string theme)
        {
            // The GroupBy entry is overwritten in the caller's dictionary, so after the loop in
            // CreateCustomReportList it holds the last item's value. When GroupBy is absent but
            // "EventArgs" is present, that entry must be a ReportConsoleEventArgs or the cast
            // throws.
            if (specs.ContainsKey("GroupBy"))
                specs["GroupBy"] = item.GroupBy;
            else if (specs.ContainsKey("EventArgs"))
            {
                ReportConsoleEventArgs tempArgs = (ReportConsoleEventArgs)specs["EventArgs"];
                tempArgs.GroupBy = item.GroupBy;
                specs["EventArgs"] = tempArgs;
            }
            // The engine builds the report from the item's definition ID, and the custom item's
            // name then replaces the engine's title.
            var rpt = ReportingEngine.GetReport(item.ReportID, specs, theme);
            rpt.Title = item.Name;
            return UpdateReportConfig(rpt, item.RowsToShow, item.SortBy, item.SortOrder, item.ChartType, item.ChartValue1, item.ChartValue2, item.GroupBy);
        }

        /// <summary>
        /// Each argument is turned into a string with ToString, so a null argument throws
        /// NullReferenceException; Values always gets exactly two entries.
        /// </summary>
        public static Report UpdateReportConfig(Report rptToUpdate, object defaultRows, object sort, object sortOrder, object chartType, object value1, object value2, string groupby)
        {
            // The shared ReportUpdater properties are set and applied inside one lock, so another
            // thread cannot change them between the assignments and the apply.
            lock (ReportHelperLocker)
            {
                ReportUpdater.MaxRows = defaultRows.ToString();
                ReportUpdater.Sort = sort.ToString();
                ReportUpdater.SortOrder = sortOrder.ToString();
                ReportUpdater.ChartType = chartType.ToString();
                ReportUpdater.Values = new List<string> { value1.ToString(), value2.ToString() };
                ReportUpdater.GroupBy = groupby;
                return ReportUpdater.UpdateReportConfig(rptToUpdate);
            }
        }

        /// <summary>
        /// Returns true if the specified report should be shown. This check is done to see if the report is enabled.
        /// </summary>
        /// <param name="rptId"></param>
        /// <returns></returns>
        public static bool CheckViewingSettings(string rptId)
        {
            bool alwaysShow;
            // Only a flag that parses as true makes the report always shown.
            if (ReportingEngine.GetCustomVariables(rptId).ContainsKey("alwaysShow") && bool.TryParse(ReportingEngine.GetCustomVariables(rptId)["alwaysShow"], out alwaysShow) && alwaysShow)
                return true;
            // When a current admin is present, every report is shown regardless of its level or
            // the domain settings.
            if (Global.CurrentAdmin != null)
                return true;

            //Current admin is null and not impersonating, should be domain or regular user
            DomainSettingsData tempDomainSetting = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            // Only the "domainadmin" and "user" levels are checked against the domain settings;
            // any other level, including none, is shown.
            var tempReportLevel = ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel") ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
            if (tempReportLevel.EqualsInvariant("domainadmin"))
            {
                if (!tempDomainSetting.ShowDomainReports)
                    return false;
            }
            else if (tempReportLevel.EqualsInvariant("user"))
            {
                if (!tempDomainSetting.ShowUserReports)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When email reports are required but off, admins on the admin path go to the domain
        /// details page and everyone else to their mail page; the return keeps the enterprise check
        /// below from running after that redirect.
        /// </summary>
        public static void RedirectIfNotEnterprise(bool checkEmailEnabled, bool isUser)
        {
            if (checkEmailEnabled && !IsEmailEnabled())
            {
                if (!isUser && Global.CurrentAdmin != null)
                    HttpContext.Current.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomainDetails.aspx");
                else
                    HttpContext.Current.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
                return;
            }

            RedirectIfNotEnterprise(isUser);
        }

        public static void RedirectIfNotEnterprise(bool isUser)
        {
            // Without enterprise functionality the same two destinations are used as in the email
            // check above.
            if (!CustomMailPage.HasEnterpriseFunctionality)
            {
                if (!isUser && Global.CurrentAdmin != null)
                    HttpContext.Current.Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomainDetails.aspx");
                else
                    HttpContext.Current.Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }
        }

        public static string DetermineEmailReportName(string cusID, string repID, bool isUser)
        {
            CustomReport cr = new CustomReport();
            // With an empty custom ID the freshly created CustomReport is kept, and the name check
            // below decides whether it is used.
            if (!String.IsNullOrEmpty(cusID))
                cr = GetCustomReport(cusID, isUser);
            // If the custom report's name is not the empty string it is returned; otherwise the
            // name comes from the report definition for repID.
            if (cr.Name != "")
                return cr.Name;
            Report rpt = ReportingEngine.GetReport(repID);
            return rpt.UsedDefinition.ReportTitle;
        }

        public static bool IsEmailEnabled()
        {
            if (!CustomMailPage.HasEnterpriseFunctionality)
                return false;

            // A user who is neither a system admin nor impersonating gets their own domain's
            // EnableEmailReports setting.
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.IsImpersonating)
            {
                var tempDomainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                return tempDomainSettings.EnableEmailReports;
            }

            // Only system admins and impersonators get here, so the result is true just for a
            // system admin who is not impersonating.
            return Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.IsImpersonating;
        }

        public static void SendEmailMessage(string[] recipients, string text, bool isUser)
        {
            // The admin path sends with an empty sender string, and the user path sends from the
            // current user's own address.
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.SendMessageForSysAdmin(Global.CurrentUser, "", recipients, text);
            else
                RemoteWrapper.SendMessage(Global.CurrentUser, Global.CurrentUser.EmailAddress, recipients, text, true);
        }

        /// <summary>
        /// The admin overload is used only when isUser is false and an admin is signed in;
        /// otherwise the call is scoped to the current user's email address. The remaining methods
        /// route the same way.
        /// </summary>
        public static CustomReport GetCustomReport(string id, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                return RemoteWrapper.GetCustomReport(Global.CurrentUser, id);
            return RemoteWrapper.GetCustomReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
        }

        public static CustomReport[] GetCustomReports(bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                return RemoteWrapper.GetCustomReports(Global.CurrentUser);
            return RemoteWrapper.GetCustomReports(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        /// <summary>
        /// The new custom report is added to the admin's list or to the current user's list,
        /// following the same rule.
        /// </summary>
        public static void AddCustomReport(CustomReport customRpt, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.AddCustomReport(Global.CurrentUser, customRpt);
            else
                RemoteWrapper.AddCustomReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, customRpt);
        }

        public static void UpdateCustomReport(CustomReport customRpt, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.UpdateCustomReport(Global.CurrentUser, customRpt);
            else
                RemoteWrapper.UpdateCustomReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, customRpt);
        }

        /// <summary>
        /// The custom report is removed by ID from whichever scope the rule selects.
        /// </summary>
        public static void DeleteCustomReport(string id, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.RemoveCustomReport(Global.CurrentUser, id);
            else
                RemoteWrapper.RemoveCustomReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
        }

        /// <summary>
        /// Email reports follow the same admin-or-user routing as custom reports.
        /// </summary>
        public static EmailReport GetEmailReport(string id, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                return RemoteWrapper.GetEmailReport(Global.CurrentUser, id);
            return RemoteWrapper.GetEmailReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
        }

        public static EmailReport[] GetEmailReports(bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                return RemoteWrapper.GetEmailReports(Global.CurrentUser);
            return RemoteWrapper.GetEmailReports(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        public static void AddEmailReport(EmailReport emailRpt, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.AddEmailReport(Global.CurrentUser, emailRpt);
            else
                RemoteWrapper.AddEmailReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, emailRpt);
        }

        public static void UpdateEmailReport(EmailReport emailRpt, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.UpdateEmailReport(Global.CurrentUser, emailRpt);
            else
                RemoteWrapper.UpdateEmailReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, emailRpt);
        }

        public static void DeleteEmailReport(string id, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.RemoveEmailReport(Global.CurrentUser, id);
            else
                RemoteWrapper.RemoveEmailReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
        }

        /// <summary>
        /// Sending an email report by ID uses the same scope that was used to store it.
        /// </summary>
        public static void SendEmailReport(string id, bool isUser)
        {
            if (!isUser && Global.CurrentAdmin != null)
                RemoteWrapper.SendEmailReport(Global.CurrentUser, id);
            else
                RemoteWrapper.SendEmailReport(Global.CurrentUser, Global.CurrentUser.EmailAddress, id);
        }
        #endregion

        /// <summary>
        /// One saved settings entry: ReportItemID matches a report definition ID, and Vars holds
        /// values such as "SortBy" arrays or a "StartDate" DateTime. [Serializable] lets session
        /// state that serializes its contents keep it.
        /// </summary>
        [Serializable]
        [SmartAssembly.Attributes.DoNotObfuscateType]
        public class SerializableReportVars
        {
            public SerializableReportVars()
            {
                // Vars starts empty, so lookups on a new entry find nothing instead of failing on
                // a null dictionary.
                Vars = new Dictionary<string, object>();
            }

            public string ReportItemID { get; set; }

            public Dictionary<string, object> Vars { get; set; }
        }
    }
}
