/*
 * Renders a spool dashboard from seven reports and handles postback actions that toggle a user's
 * disabled flag, an incoming SMTP block rule or an SMTP IP blacklist entry. ReportCode generates
 * the reports and replaces their placeholder tokens with action dropdowns. It then stores the HTML
 * in the user cache for half a second. Page_Load first dispatches any action named by
 * __EVENTTARGET, then sets the spool count title and writes the report into the literal.
 * UpdatePanel1_Load writes the same report on partial updates. Within the 500 ms cache window,
 * repeated reads reuse one generated copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ReportEngine;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.Security;

namespace RenbeRix.SystemAdmin
{
    public partial class frmSpoolPreview : CustomPage
    {
        /// <summary>
        /// Built from the application's virtual path; for example a VirtualAppPath of "/" gives
        /// "/UserControls/Popups/frmDeleteConfirm.aspx".
        /// </summary>
        public string DeleteFolderLocation
        {
            get { return EvbeDex.Web.WebPath.VirtualAppPath + "UserControls/Popups/frmDeleteConfirm.aspx"; }
        }

        /// <summary>
        /// Template of the report
        /// </summary>
        public string ReportCode
        {
            get
            {
                // A cached copy is returned if present. The entry expires 500 ms after it is
                // stored, so Page_Load and UpdatePanel1_Load in one request usually share one
                // generation.
                string html = UserCache.GetCachedItem("SpoolDashboardCode") as string;
                if (html != null)
                    return html;

                // Start and end are both the current time; the date range is hidden on each report
                // below.
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    {"StartDate", DateTime.Now},
                    {"EndDate", DateTime.Now}
                };
                var rptOutboundDomains = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900001", parameters);
                var rptOutboundIps = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900002", parameters);
                var rptOutboundUsers = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900005", parameters);

                var rptInboundDomains = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900003", parameters);
                var rptInboundIps = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900004", parameters);
                var rptInboundUsers = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900007", parameters);
                var rptInboundRcpts = ReportingEngine.GetReport("AA478A1B0DED42EF81FD537D19900006", parameters);

                rptOutboundDomains.UsedDefinition.ShowDateRange = false;
                rptOutboundIps.UsedDefinition.ShowDateRange = false;
                rptOutboundUsers.UsedDefinition.ShowDateRange = false;

                rptInboundDomains.UsedDefinition.ShowDateRange = false;
                rptInboundIps.UsedDefinition.ShowDateRange = false;
                rptInboundUsers.UsedDefinition.ShowDateRange = false;
                rptInboundRcpts.UsedDefinition.ShowDateRange = false;

                rptInboundDomains.Target = ReportTarget.WebDisplay;
                rptInboundIps.Target = ReportTarget.WebDisplay;
                rptInboundUsers.Target = ReportTarget.WebDisplay;
                rptInboundRcpts.Target = ReportTarget.WebDisplay;

                rptOutboundDomains.Target = ReportTarget.WebDisplay;
                rptOutboundIps.Target = ReportTarget.WebDisplay;
                rptOutboundUsers.Target = ReportTarget.WebDisplay;

                // The concatenation order sets the layout on the page and differs from the order
                // in which the reports were fetched.
                html = rptInboundRcpts.Generate(true) + rptOutboundDomains.Generate(true) + rptInboundUsers.Generate(true) + rptOutboundIps.Generate(true) +
                       rptInboundDomains.Generate(true) +
                       rptOutboundUsers.Generate(true) + rptInboundIps.Generate(true);

                // Placeholders are replaced before caching, so the cached HTML already contains
                // the dropdowns.
                html = AddActions(html);

                UserCache.CacheItemAbsolute("SpoolDashboardCode", html, TimeSpan.FromMilliseconds(500));

                return html;
            }
        }
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "Reporting/");

            // Enables page methods on the ScriptManager.
            ScriptManager.GetCurrent(Page).EnablePageMethods = true;
            Title = GlobalStrings.SpoolPreview;
            
            if(IsPostBack)
            {
                // The client's postback names the action in __EVENTTARGET and passes the address,
                // email or IP in __EVENTARGUMENT. A missing argument becomes an empty string.
                var eventTarget = Request["__EVENTTARGET"] ?? "";
                switch (eventTarget)
                {
                    case "userDisableSending":
                        UserDisableToggle(Request["__EVENTARGUMENT"] ?? "");
                        break;
                    case "inboundUserBlock":
                        InboundUserBlockToggle(Request["__EVENTARGUMENT"] ?? "");
                        break;
                    case "IPBlock":
                        IPBlockToggle(Request["__EVENTARGUMENT"] ?? "");
                        break;
                    case "inboundDomainBlock":
                        InboundUserBlockToggle(Request["__EVENTARGUMENT"] ?? "");
                        break;
                }

                //We don't want anything other than the report to be cached
                UserCache.RemoveCachedItem("DashboardSystemOtherReportCode");
            }

            ((Inner) Page.Master).SetSecondaryTitle(RemoteWrapper.GetSpoolMessageCount(Global.CurrentAdmin, false).ToString());
            litReport.Mode = LiteralMode.PassThrough;
            // Set after any toggle above has run, though a copy cached within the last 500 ms can
            // still be returned.
            litReport.Text = ReportCode;
        }

        protected void UpdatePanel1_Load(object sender, EventArgs e)
        {
            litReport.Mode = LiteralMode.PassThrough;
            litReport.Text = ReportCode;
        }

        protected string AddActions(string html)
        {
            // {0} is the dropdown id and {1} is an optional "D" suffix. For example "!~1D~!"
            // becomes a link calling showDrop(this, "drop_OutboundSendersD"). No token contains
            // another, so the order of the replacements does not matter.
            var actionTemplate = "<div class='dropdown'><a onclick='showDrop(this, \"{0}{1}\")' class='dropbtn'>" + GlobalString("@Actions") + "<i class='fa fa-caret-down dropbtn'/></a></div>";
            html = html.Replace("!~1~!", string.Format(actionTemplate, "drop_OutboundSenders", ""));
            html = html.Replace("!~1D~!", string.Format(actionTemplate, "drop_OutboundSenders", "D"));
            html = html.Replace("!~2~!", string.Format(actionTemplate, "drop_InboundRecipients", ""));
            html = html.Replace("!~3~!", string.Format(actionTemplate, "drop_InboundSenders", ""));
            html = html.Replace("!~3D~!", string.Format(actionTemplate, "drop_InboundSenders", "D"));
            html = html.Replace("!~4~!", string.Format(actionTemplate, "drop_IPAddresses", ""));
            html = html.Replace("!~4D~!", string.Format(actionTemplate, "drop_IPAddresses", "D"));
            html = html.Replace("!~5~!", string.Format(actionTemplate, "drop_InboundDomains", ""));
            html = html.Replace("!~5D~!", string.Format(actionTemplate, "drop_InboundDomains", "D"));

            return html;
        }
        protected void UserDisableToggle(string email)
        {
            // An address with no matching user leaves everything unchanged.
            var user = RemoteWrapper.GetUserNoEx(Global.CurrentAdmin, email);
            if (user == null)
                return;

            // Flips the current flag and writes the whole user object back.
            user.SecurityFlags.IsDisabled = !user.SecurityFlags.IsDisabled;
            RemoteWrapper.UpdateUser(Global.CurrentAdmin, email, user);
        }

        protected void InboundUserBlockToggle(string data)
        {
            Random rand = new Random();
            var rules = RemoteWrapper.GetSmtpBlockRules(Global.CurrentAdmin).ToList();
            // A rule whose AddressToBlock matches is removed; otherwise an incoming email-address
            // rule is added, so repeated clicks alternate.
            var found = rules.FirstOrDefault(s => s.AddressToBlock.EqualsInvariant(data));
            if (found != null)
                rules.Remove(found);
            else
                rules.Add(new SmtpBlockRule()
                {
                    AddressToBlock = data,
                    Description = "Block from Spool Dashboard",
                    Direction = SmtpBlockRuleDirection.Incoming,
                    ID = "SPB" + rand.Next(1000, 100000),
                    Type = SmtpBlockRuleType.EmailAddress
                });

            // The full rule set is written back, replacing the server's list.
            RemoteWrapper.SetSmtpBlockRules(Global.CurrentAdmin, rules.ToArray());
        }

        protected void IPBlockToggle(string ip)
        {
            // This toggles a blacklist entry for the SMTP service, where the spool's mail comes
            // from, matching the address exactly.
            var list = RemoteWrapper.GetIpAccess(Global.CurrentAdmin, ServiceType.Smtp).ToList();
            // Uses plain == string comparison, so only an identical address string toggles off an
            // existing entry.
            var found = list.FirstOrDefault(s => s.Address == ip);
            if (found != null)
                list.Remove(found);
            else
                list.Add(new IPAccessData()
                {
                    Address = ip,
                    DataType = IPAccessDataType.BlackList,
                    Description = "Block from Spool Dashboard"
                });
            // The whole SMTP IP access list is written back, including the entries that were not
            // changed.
            RemoteWrapper.SetIpAccess(Global.CurrentAdmin, list.ToArray(), ServiceType.Smtp);
        }
    }
}
