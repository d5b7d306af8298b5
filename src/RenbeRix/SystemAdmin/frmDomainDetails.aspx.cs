/*
 * Builds a read-only detail view of one mail domain for a system administrator, and lets that
 * administrator sign in as the domain's admin. Page_Load reads the domain name from the "domain"
 * query string and fetches the domain and its settings remotely. It hands them to DisplayDomain,
 * which fills five tiled panels with label/value rows. Without a query value, DisplayEmptyDomain
 * fills the same panels with placeholder values. The cached _domainName field is shared by the
 * DomainName property, Page_Load and the btnManage click handler, so the handler depends on
 * Page_Load having read the property earlier in the same request.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZallaLio.Common.Config.Delivery;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Security;

namespace RenbeRix.SystemAdmin
{
    public class frmDomainDetails : CustomPage
    {
        /// <summary>
        /// Backing field for DomainName; it is filled lazily from the query string and read
        /// directly by btnManage_Click.
        /// </summary>
        private string _domainName;

        protected EvbeDex.Web.WebControls.MenuBar menuDomainDetails;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnManage;
        protected RenbeRix.Common.Controls.DeleteConfirmation AP1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.Web.Controls.TiledItem tiledDetails;
        protected EvbeDex.Web.Controls.TiledItem tiledStats;
        protected EvbeDex.Web.Controls.TiledItem tiledThrottling;
        protected EvbeDex.Web.Controls.TiledItem tiledPriority;
        protected EvbeDex.Web.Controls.TiledItem tiledFeatures;
        protected System.Web.UI.WebControls.LinkButton lnkUpdate;

        public string DomainName
        {
            get
            {
                // A null or empty cached value falls back to the query string on every read, so
                // assigning an empty string through the setter does not hide the query value.
                if (string.IsNullOrEmpty(_domainName))
                {
                    _domainName = Request.QueryString["domain"];
                }

                return _domainName;
            }
            set => _domainName = value;
        }

        /// <summary>
        /// Re-read from the licensing details on each access; it decides whether the
        /// location-related rows are added to the details panel.
        /// </summary>
        private bool IsEnterprise => LicensingHelper.Details.HasEnterpriseFunctionality;

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit so it is in place when the postback's
            // click event is raised later in the page life cycle.
            btnManage.Click += btnManage_Click;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Domains;

            // Only the presence of the key is tested here; the value itself is read through
            // DomainName.
            if (Request.QueryString["domain"] != null)
            {
                DomainData domain;

                // A failed lookup ends Page_Load silently, which leaves the panels without rows
                // and also skips the impersonation check at the end of the method.
                try
                {
                    domain = RemoteWrapper.GetDomain(Global.CurrentAdmin, DomainName);
                }
                catch
                {
                    return;
                }

                DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, DomainName);
                // The same early exit happens when either remote call returns nothing, so
                // btnManage visibility is not set on this path either.
                if (domain == null || domainSettings == null) return;

                DisplayDomain(domain, domainSettings);

                // The domain name is URI-escaped for the query string, and the whole URL is then
                // JavaScript-string-encoded because it is placed inside a single-quoted script
                // literal.
                var showURL = $"{WebPath.VirtualAppPath}SystemAdmin/frmDomain.aspx?domain={Uri.EscapeDataString(DomainName)}";
                btnEdit.ClientSideCommand = "OpenNewMessage('" + HttpUtility.JavaScriptStringEncode(showURL) + "', 800, 600, '');";
            }
            else
            {
                DisplayEmptyDomain();
            }

            // Runs for both the filled and the placeholder view; if no login record comes back,
            // btnManage keeps the visibility it already had.
            SystemAdminLogin admin = RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, Global.CurrentUser.AdminId);
            if (admin != null)
            {
                btnManage.Visible = admin.AllowImpersonation;
            }
        }

        private void DisplayEmptyDomain()
        {
            // Encoded once and reused as the value of every placeholder row.
            string na = HttpUtility.HtmlEncode(GlobalStrings.NA);

            Title = GlobalStrings.Domains;

            tiledDetails.HeaderText = GlobalStrings.Details;
            tiledStats.HeaderText = GlobalStrings.Statistics;
            tiledFeatures.HeaderText = GlobalStrings.Features;
            tiledThrottling.HeaderText = GlobalStrings.Throttling;
            tiledPriority.HeaderText = GlobalStrings.Priority;

            // The name, location and deliver-locally placeholders are added only under an
            // enterprise licence.
            if (IsEnterprise)
            {
                tiledDetails.AddSubHeader(GlobalStrings.DomainName, na);
                tiledDetails.AddSubHeader(GlobalStrings.DomainLocation, na);
                tiledDetails.AddSubHeader(GlobalStrings.DeliverLocally, na);
            }

            tiledDetails.AddSubHeader(GlobalStrings.Active, na);
            tiledDetails.AddSubHeader(GlobalStrings.DomainAdmin, na);
            tiledDetails.AddSubHeader(GlobalStrings.OutboundIP, na);
            tiledDetails.AddSubHeader(GlobalStrings.DomainPath, na);
            tiledDetails.AddSubHeader(GlobalStrings.TLS, na);
            tiledDetails.AddSubHeader(GlobalStrings.RequireSMTPAuth, na);

            tiledStats.AddSubHeader(GlobalStrings.Users, na);
            tiledStats.AddSubHeader(GlobalStrings.Aliases, na);
            tiledStats.AddSubHeader(GlobalStrings.MailingLists, na);
            tiledStats.AddSubHeader(GlobalStrings.Size, na);
            tiledStats.AddSubHeader(GlobalStrings.FileStorage, na);
            tiledStats.AddSubHeader(GlobalStrings.DomainAliases, na);
            tiledStats.AddSubHeader(GlobalStrings.MaxMessageSize, na);

            tiledFeatures.AddSubHeader(GlobalStrings.ActiveDirectory, na);
            tiledFeatures.AddSubHeader(GlobalStrings.EWS, na);
            tiledFeatures.AddSubHeader(GlobalStrings.FileStorage, na);
            tiledFeatures.AddSubHeader(GlobalStrings.GoogleDrive, na);
            tiledFeatures.AddSubHeader(GlobalStrings.IMAPRetrieval, na);
            tiledFeatures.AddSubHeader(GlobalStrings.POPRetrieval, na);
            tiledFeatures.AddSubHeader(GlobalStrings.SyncML, na);
            tiledFeatures.AddSubHeader(GlobalStrings.XMPP, na);

            tiledThrottling.AddSubHeader(GlobalStrings.MaxMessagesSentPerHour, na);
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, na);
            tiledThrottling.AddSubHeader(GlobalStrings.BandwidthPerHour, na);
            // Each throttling limit row is followed by its own action row, which is why the action
            // label appears three times.
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, na);
            tiledThrottling.AddSubHeader(GlobalStrings.MaxBouncesReceivedPerHour, na);
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, na);

            tiledPriority.AddSubHeader(GlobalStrings.StandardMessagePriority, na);
            tiledPriority.AddSubHeader(GlobalStrings.MailingLists, na);
            tiledPriority.AddSubHeader(GlobalStrings.AutoResponders, na);
            tiledPriority.AddSubHeader(GlobalStrings.Bounces, na);
            tiledPriority.AddSubHeader(GlobalStrings.EmailReports, na);
            tiledPriority.AddSubHeader(GlobalStrings.EventEmails, na);
        }

        /// <summary>
        /// Maps the three known location types to display strings; any other value yields an empty
        /// string, which then shows as a blank row.
        /// </summary>
        private string DomainLocationToString(DomainLocationType location)
        {
            switch (location)
            {
                case DomainLocationType.ThisServer:
                    return GlobalStrings.DomainLocationLocal;
                case DomainLocationType.ExternalMXRecord:
                    return GlobalStrings.DomainLocationExternalMXRecord;
                case DomainLocationType.ExternalHostAddress:
                    return GlobalStrings.DomainLocationExternalHostAddress;
            }

            return string.Empty;
        }

        /// <summary>
        /// Values are HTML-encoded before being passed to AddSubHeader, so the tiles receive
        /// ready-made markup.
        /// </summary>
        private void DisplayDomain(DomainData domain, DomainSettingsData domainSettings)
        {
            // The global mail settings are needed only to decide which outbound IP rows appear.
            GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            Title = domain.Name;

            tiledDetails.HeaderText = GlobalStrings.Details;
            tiledStats.HeaderText = GlobalStrings.Statistics;
            tiledFeatures.HeaderText = GlobalStrings.Features;
            tiledThrottling.HeaderText = GlobalStrings.Throttling;
            tiledPriority.HeaderText = GlobalStrings.Priority;

            tiledDetails.AddSubHeader(GlobalStrings.DomainName, HttpUtility.HtmlEncode(domain.Name));

            if (IsEnterprise)
            {
                tiledDetails.AddSubHeader(GlobalStrings.DomainLocation, HttpUtility.HtmlEncode(DomainLocationToString(domainSettings.DomainLocation)));

                // The external host address row appears only for the ExternalHostAddress location,
                // and the deliver-locally row for any location other than ThisServer.
                if (domainSettings.DomainLocation == DomainLocationType.ExternalHostAddress)
                {
                    tiledDetails.AddSubHeader(GlobalStrings.DomainExternalHostAddress, HttpUtility.HtmlEncode(domainSettings.DomainLocationAddress));
                }

                if (domainSettings.DomainLocation != DomainLocationType.ThisServer)
                {
                    tiledDetails.AddSubHeader(GlobalStrings.DeliverLocally, domainSettings.DeliverLocallyForExternalDomain ? GlobalStrings.Enabled : GlobalStrings.Disabled);
                }
            }
            // A disabled domain gets its encoded text wrapped in an InactiveText span so it can be
            // styled apart; an enabled one is plain encoded text.
            tiledDetails.AddSubHeader(GlobalStrings.Active, domain.IsEnabled ? HttpUtility.HtmlEncode(GlobalStrings.Enabled) : "<span class='InactiveText'>" + HttpUtility.HtmlEncode(GlobalStrings.Disabled) + "</span>");
            tiledDetails.AddSubHeader(GlobalStrings.DomainAdmin, HttpUtility.HtmlEncode(domainSettings.MainDomainAdmin));

            string failoverIp = gms.FailoverIPAddress;
            // A configured failover address other than "NONE" replaces the per-domain outbound
            // addresses with a single row. Otherwise the domain's IPv4 address is shown, and its
            // IPv6 address too unless the default IPv6 binding is "disable" in any letter case.
            if (!string.IsNullOrWhiteSpace(failoverIp) && !failoverIp.EqualsInvariant("NONE"))
            {
                tiledDetails.AddSubHeader(GlobalStrings.OutboundIP, HttpUtility.HtmlEncode(failoverIp));
            }
            else
            {
                // IPv4
                tiledDetails.AddSubHeader(GlobalStrings.OutboundIP, HttpUtility.HtmlEncode(domainSettings.OutgoingIP));

                //IPv6
                if (gms.DeliverySettings.DefaultOutboundDeliveryBindingIPv6.ToLower() != "disable")
                {
                    tiledDetails.AddSubHeader(GlobalStrings.OutboundIPv6, HttpUtility.HtmlEncode(domainSettings.OutgoingIPv6));
                }
            }

            tiledDetails.AddSubHeader(GlobalStrings.DomainPath, HttpUtility.HtmlEncode(domain.Path));
            // The TLS enum name is shown as is, except ServerDefault, which is replaced by the
            // localized use-server-default text.
            tiledDetails.AddSubHeader(GlobalStrings.TLS, HttpUtility.HtmlEncode(domainSettings.TLSOption.ToString().EqualsInvariant("ServerDefault") ? GlobalStrings.UseServerDefault : domainSettings.TLSOption.ToString()));
            tiledDetails.AddSubHeader(GlobalStrings.RequireSMTPAuth, HttpUtility.HtmlEncode(domainSettings.RequireSmtpAuthentication ? GlobalStrings.Enabled : GlobalStrings.Disabled));

            // A limit of 0 means unlimited. With UserCount 12 and MaxUsers 50, the format receives
            // 12 and "50"; with MaxUsers 0, it receives 12 and the Unlimited text. The alias, list
            // and domain-alias rows follow the same rule.
            tiledStats.AddSubHeader(GlobalStrings.Users, HttpUtility.HtmlEncode(string.Format(GlobalStrings.FormattedOf, domain.UserCount, domainSettings.MaxUsers != 0 ? Convert.ToString(domainSettings.MaxUsers) : GlobalStrings.Unlimited)));
            tiledStats.AddSubHeader(GlobalStrings.Aliases, HttpUtility.HtmlEncode(string.Format(GlobalStrings.FormattedOf, domain.AliasCount, domainSettings.MaxAliases != 0 ? Convert.ToString(domainSettings.MaxAliases) : GlobalStrings.Unlimited)));
            tiledStats.AddSubHeader(GlobalStrings.MailingLists, HttpUtility.HtmlEncode(string.Format(GlobalStrings.FormattedOf, domain.ListCount, domainSettings.MaxLists != 0 ? Convert.ToString(domainSettings.MaxLists) : GlobalStrings.Unlimited)));
            // A MaxSize of 0 shows only the Unlimited text, without the used size.
            if (domainSettings.MaxSize == 0)
            {
                tiledStats.AddSubHeader(GlobalStrings.Size, HttpUtility.HtmlEncode(GlobalStrings.Unlimited));
            }
            else
            {
                // The limit is divided by 1024 in integer arithmetic and labelled MB, so 5120
                // becomes "5 MB" and 1500 becomes "1 MB".
                tiledStats.AddSubHeader(GlobalStrings.Size, HttpUtility.HtmlEncode(string.Format(GlobalStrings.FormattedOf, domain.SizeMb, $"{Convert.ToString(domainSettings.MaxSize / 1024)} {GlobalStrings.MB}")));
            }

            // The file storage row shows the space used, zero included; no domain-setting limit
            // is used here.
            tiledStats.AddSubHeader(GlobalStrings.FileStorage, HttpUtility.HtmlEncode($"{domain.FileStorageSizeMb} {GlobalStrings.MB}"));

            tiledStats.AddSubHeader(GlobalStrings.DomainAliases, HttpUtility.HtmlEncode(string.Format(GlobalStrings.FormattedOf, domain.DomainAliasCount, domainSettings.MaxDomainAliases != 0 ? Convert.ToString(domainSettings.MaxDomainAliases) : GlobalStrings.Unlimited)));

            // As with size, 0 shows Unlimited; any other value is shown unchanged with a KB label.
            if (domainSettings.MaxMessageSize == 0)
            {
                tiledStats.AddSubHeader(GlobalStrings.MaxMessageSize, HttpUtility.HtmlEncode(GlobalStrings.Unlimited));
            }
            else
            {
                tiledStats.AddSubHeader(GlobalStrings.MaxMessageSize, HttpUtility.HtmlEncode($"{domainSettings.MaxMessageSize} {GlobalStrings.KB}"));
            }

            // Each feature flag becomes the localized Enabled or Disabled text before encoding.
            tiledFeatures.AddSubHeader(GlobalStrings.ActiveDirectory, HttpUtility.HtmlEncode(domainSettings.ActiveDirectoryIntegration ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.EWS, HttpUtility.HtmlEncode(domainSettings.EnableEWS ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.FileStorage, HttpUtility.HtmlEncode(domainSettings.EnableFileStorage ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.GoogleDrive, HttpUtility.HtmlEncode(domainSettings.EnableGoogleDriveIntegration ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.IMAPRetrieval, HttpUtility.HtmlEncode(domainSettings.EnableImapRetrieval ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.POPRetrieval, HttpUtility.HtmlEncode(domainSettings.EnablePopRetrieval ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.SmtpAccounts, HttpUtility.HtmlEncode(domainSettings.EnableSmtpAccounts ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.SyncML, HttpUtility.HtmlEncode(domainSettings.SyncML ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.XMPP, HttpUtility.HtmlEncode(domainSettings.EnableXmpp ? GlobalStrings.Enabled : GlobalStrings.Disabled));
            tiledFeatures.AddSubHeader(GlobalStrings.LoginDisplayCustomization, HttpUtility.HtmlEncode(domainSettings.CustomLoginDisplay ? GlobalStrings.Enabled : GlobalStrings.Disabled));

            // Throttle values are encoded as they come from the settings, with each limit followed
            // by its action, in the same order as the placeholder view.
            tiledThrottling.AddSubHeader(GlobalStrings.MaxMessagesSentPerHour, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.messagesPerHour));
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.messagesAction));
            tiledThrottling.AddSubHeader(GlobalStrings.BandwidthPerHour, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.bandwidthPerHour));
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.bandwidthAction));
            tiledThrottling.AddSubHeader(GlobalStrings.MaxBouncesReceivedPerHour, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.bouncesPerHour));
            tiledThrottling.AddSubHeader(GlobalStrings.MessageThrottlingAction, HttpUtility.HtmlEncode(domainSettings.ThrottleSettings.bouncesAction));

            // Each priority number is turned into text by GetPriorityText before encoding.
            tiledPriority.AddSubHeader(GlobalStrings.StandardMessagePriority, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriority)));
            tiledPriority.AddSubHeader(GlobalStrings.MailingLists, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriorityMailingListPriority)));
            tiledPriority.AddSubHeader(GlobalStrings.AutoResponders, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriorityAutoResponderPriority)));
            tiledPriority.AddSubHeader(GlobalStrings.Bounces, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriorityBouncePriority)));
            tiledPriority.AddSubHeader(GlobalStrings.EmailReports, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriorityEmailReportPriority)));
            tiledPriority.AddSubHeader(GlobalStrings.EventEmails, HttpUtility.HtmlEncode(GetPriorityText(domainSettings.MessagePriorityEventEmailPriority)));
        }

        /// <summary>
        /// Only 1, 5 and 10 get a named level: 5 becomes "5 - " followed by the Normal text, while
        /// 3 or 7 stay as the bare number.
        /// </summary>
        private string GetPriorityText(int priority)
        {
            var pri = $"{priority}";

            switch (priority)
            {
                case 1: pri = $"{priority} - {GlobalStrings.Low}"; break;
                case 5: pri = $"{priority} - {GlobalStrings.Normal}"; break;
                case 10: pri = $"{priority} - {GlobalStrings.High}"; break;
            }

            return pri;
        }

        /// <summary>
        /// Settings are re-fetched to confirm the domain still exists. If they are gone, the
        /// impersonation window is closed and the parent grid is asked to refresh, if the parent
        /// offers UpdateGrid.
        /// </summary>
        private void btnManage_Click(object sender, EventArgs e)
        {
            if (RemoteWrapper.GetDomainSettings(Global.CurrentAdmin, _domainName) == null)
            {
                // The distinct "popup" and "refresh" keys keep both scripts; registering the same
                // type and key twice would keep only the first.
                ScriptManager.RegisterStartupScript(this, GetType(), "popup", "CloseImpersonationWindow();", true);
                ScriptManager.RegisterStartupScript(this, GetType(), "refresh", "if (parent.UpdateGrid) parent.UpdateGrid();", true);
                return;
            }

            // When no primary admin is set, the first user flagged as domain admin is promoted to
            // primary before signing in; if none is found, only the parent grid is refreshed.
            UserData adminUser = RemoteWrapper.GetPrimaryDomainAdmin(Global.CurrentAdmin, _domainName);
            if (adminUser.Equals(UserData.Empty))
            {
                adminUser = GetFirstDomainAdmin(_domainName);
                if (adminUser.Equals(UserData.Empty))
                {
                    ScriptManager.RegisterStartupScript(this, GetType(), "refresh", "if (parent.UpdateGrid) parent.UpdateGrid();", true);
                    return;
                }

                RemoteWrapper.SetPrimaryDomainAdmin(Global.CurrentAdmin, _domainName, adminUser.UserName);
            }

            // Signs in with the chosen admin's stored address and password and replaces
            // Global.CurrentUser with the result before the client opens the impersonation window.
            Global.CurrentUser = LoginHelper.DoLogin(adminUser.EmailAddress, adminUser.Password, true, "");
            ScriptManager.RegisterStartupScript(this, GetType(), "popup", "OpenImpersonationWindow();", true);
        }

        /// <summary>
        /// Returns UserData.Empty rather than null when no user in the domain is flagged as domain
        /// admin, matching the Equals checks in btnManage_Click.
        /// </summary>
        private UserData GetFirstDomainAdmin(string domain)
        {
            var users = RemoteWrapper.ListUsers(Global.CurrentAdmin, domain);
            return users.FirstOrDefault(p => p.SecurityFlags.IsDomainAdmin) ?? UserData.Empty;
        }
    }
}
