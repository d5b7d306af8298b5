/*
 * Works out which skin the current web request should use, and hides navigation tree nodes whose
 * requirements the current user, domain, server settings or license do not meet. GetTheme walks a
 * server, domain and user cascade of skin settings. For a signed-in user with a domain, it stores
 * the result in the session and in a long-lived cookie that requests without a user read back.
 * AdjustTree walks a node tree recursively and asks HasPermissions to evaluate the comma-separated
 * requirement tokens of each node that carries a Requires attribute. Server drive lists are
 * fetched once and kept in a static field for all later callers.
 */
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses.Users;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace RenbeRix.HelperClasses.Misc
{
    public static class SkinHelper
    {
        public const string DefaultSkin = "Default";
        /// <summary>
        /// Filled on the first call to GetServerDrives and never cleared, so one list is shared by
        /// every request and user in the application domain.
        /// </summary>
        private static List<string> _serverDrives;

        public static string GetTheme()
        {
            // With no signed-in user, the skin stored in the cookie by an earlier call wins;
            // without that cookie, the server-wide default is read using an empty user.
            if (Global.CurrentUser == null)
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies["SM5Skin"];
                if (cookie == null)
                    return RemoteWrapper.GetGlobalMailSettings(UserData.Empty).SysAdminSettings.defaultSkin;
                return cookie.Value;
            }

            ZallaLio.Config.GlobalMailSettingsData gmSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // A signed-in user with no domain gets the server default directly, and this path
            // returns before the session value and cookie are written.
            if (string.IsNullOrEmpty(Global.CurrentUser.Domain))
                return gmSettings.SysAdminSettings.defaultSkin;

            // Both lookups run before the cascade, even when the server setting means neither
            // result will be read.
            DomainSettingsData dSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            UserMailSettingsData uSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            string skin;
            // The server switch gates everything: when domains may not pick skins, the server
            // default is used and the sentinel checks below are skipped.
            if (!gmSettings.SysAdminSettings.allowSkinSettingForDomains)
                skin = gmSettings.SysAdminSettings.defaultSkin;
            else
            {
                if (!dSettings.AllowSkinSettingForUsers)
                    skin = dSettings.DefaultSkin;
                else
                {
                    skin = uSettings.DefaultSkin;
                    // The user's stored value may be this sentinel instead of a skin name, meaning
                    // the domain's choice applies.
                    if (skin == "Use Domain Default")
                        skin = dSettings.DefaultSkin;
                }

                // This check runs after the domain step, so it catches the sentinel whether it
                // came from the user or the domain; e.g. user "Use Domain Default" and domain "Use
                // Server Default" resolve to the server's defaultSkin.
                if (skin == "Use Server Default")
                    skin = gmSettings.SysAdminSettings.defaultSkin;
            }

            // Session and cookie are written only when the user has a domain; the cookie lasts ten
            // years so that later requests without a user take the cookie branch above.
            HttpContext.Current.Session["Theme"] = skin;

            HttpContext.Current.Response.Cookies.Add(new HttpCookie("SM5Skin", skin) { Expires = System.DateTime.Now.AddYears(10) });

            return skin;
        }

        /// <summary>
        /// Recursively checks Tree nodes for permissions set in the Requires attribute and 
        /// toggles their visibility accordingly.
        /// </summary>
        public static void AdjustTree(HyperTreeViewNodeCollection viewNodeCollection)
        {
            // Nodes without a Requires attribute keep their current visibility, and children are
            // visited even when their parent has just been hidden.
            foreach (HyperTreeViewNode viewNode in viewNodeCollection)
            {
                if (viewNode.Attributes.ContainsKey("Requires"))
                {
                    string requires = viewNode.Attributes["Requires"];
                    // Each call fetches the global and domain settings again, so a tree with many
                    // guarded nodes makes that many lookups.
                    viewNode.Visible = HasPermissions(requires);
                }
                if (viewNode.Nodes.Count > 0)
                {
                    AdjustTree(viewNode.Nodes);
                }
            }
        }
        
        /// <summary>
        /// The user argument matters only on the first call; later calls return the cached list
        /// whatever user is passed.
        /// </summary>
        private static List<string> GetServerDrives(UserData user)
        {
            if (_serverDrives == null)
                _serverDrives = RemoteWrapper.GetServerDrives(user, false, false, false);

            return _serverDrives;
        }

        /// <summary>
        /// Tokens that end in break act as ANDed conditions, while tokens that return decide the
        /// whole result at once. For example, "ADMIN,DOMAINTHEME" needs both, but
        /// "DOMAINTHEME,ADMIN" returns the domain-theme flag without checking ADMIN.
        /// </summary>
        private static bool HasPermissions(string req)
        {
            ZallaLio.RemoteInterface.DataClasses.UserData user = Global.CurrentUser;
            // A default-constructed settings object stands in when the user has no domain or the
            // lookup fails, so the domain checks below read its default field values.
            ZallaLio.RemoteInterface.DataClasses.DomainSettingsData domain = new ZallaLio.RemoteInterface.DataClasses.DomainSettingsData();            
            ZallaLio.Config.GlobalMailSettingsData gMailSettings = UserCache.GetGlobalMailSettings(Global.CurrentUser);
            List<string> serverDrives = GetServerDrives(user);

            {
                // Failures here, including a null current user, are swallowed so that evaluation
                // can continue with the default domain settings.
                try
                {
                    if (!string.IsNullOrEmpty(user.Domain))
                        domain = UserCache.GetDomainSettings(user, user.Domain);
                }
                catch
                {
                }
            }

            // An empty or null requirement passes, but only after all the settings above have been
            // fetched.
            if (string.IsNullOrEmpty(req))
                return true;

            // Splitting "ADMIN, CALENDAR" gives "ADMIN" and " CALENDAR"; the space is removed by
            // the Trim in the switch.
            string[] reqs = req.Split(new char[] { ',' });

            try
            {
                foreach (string r in reqs)
                {
                    // Matching is case-insensitive because tokens are upper-cased first; a token
                    // that matches no case is treated as met and the loop moves on.
                    switch (r.ToUpperInvariant().Trim())
                    {
                        case "ALLOWDOMAINSKINS":
                            if (!gMailSettings.SysAdminSettings.allowSkinSettingForDomains)
                                return false;
                            break;

                        case "ALLOWUSERSKINS":
                            if (!domain.AllowSkinSettingForUsers)
                                return false;
                            break;

                        case "ADMIN":
                            // Passes when an admin session exists or the user is a system admin.
                            if (Global.CurrentAdmin == null && !user.SecurityFlags.IsSystemAdmin)
                                return false;

                            break;

                        case "AUTORESPONDER":

                            // This requirement fails only when the restriction level is
                            // AllowEnhancedResponse and passes for every other level.
                            if (gMailSettings.DeliverySettings.AutoResponseRestrictionLevel == ZallaLio.Config.Delivery.AutoResponseRestrictionLevel.AllowEnhancedResponse)
                                return false;

                            break;

                        case "CALENDAR":

                            if (!domain.ShowCalendar)
                                return false;

                            break;

                        case "DECLUDE":
                            {
                                // The global spam settings decide the result here, ending the
                                // check regardless of later tokens.
                                ZallaLio.RemoteInterface.DataClasses.SpamSettingsData spam = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
                                return spam.SpamCheckDeclude.Enabled;
                            }

                        case "FREEVERSION":

                            if (!LicensingHelper.IsFreeKey(LicensingHelper.CurrentLicenseKey))
                                return false;

                            break;

                        case "DOMAINFOLDERAUTOCLEAN":

                            if (!gMailSettings.AutoCleanSettings.AutoCleanAllowDomainOverride)
                                return false;

                            break;

                        case "DOMAINADMIN":

                            if (!user.SecurityFlags.IsDomainAdmin && !user.SecurityFlags.IsSystemAdmin)
                                return false;

                            break;

                        case "DOMAINFOOTERS":

                            if (!gMailSettings.FooterSettings.AllowOverride)
                                return false;

                            break;

                        case "DOMAINACTIVESYNC":
                            // Needs both the license flag and the domain switch.
                            return LicensingHelper.Details.IsActiveSyncEnabled && domain.EnableActiveSyncAccountManagement;

                        case "DOMAINGOOGLEDRIVEINTEGRATION":
                            return domain.EnableGoogleDriveIntegration;

                        case "DOMAINSETTINGS":
                            // Passes when any one of the four settings is on, so a domain with
                            // only the list menu shown still gets this node.
                            return gMailSettings.SysAdminSettings.allowSkinSettingForDomains ||
                                gMailSettings.SysAdminSettings.allowDomainsToOverrideUrl ||
                                domain.SharedCalendars ||
                                domain.ShowListMenu;

                        case "DOMAINHISTORY":
                            return user.SecurityFlags.IsSystemAdmin || domain.EnableDomainHistory;

                        case "DOMAINTHEME":
                            return gMailSettings.SysAdminSettings.allowSkinSettingForDomains;

                        case "USERTHEME":
                            return domain.AllowSkinSettingForUsers;

                        case "ENABLEMESSAGERETRIEVAL":
                            return (domain.EnablePopRetrieval && user.EnablePopRetrieval)
                                || (domain.EnableImapRetrieval && user.EnableImapRetrieval);

                        case "ENABLESMTPACCOUNTS":
                            return domain.EnableSmtpAccounts && user.EnableSmtpAccounts;

                        case "NOTDOMAINADMIN":

                            // The inverse of DOMAINADMIN, for nodes meant only for ordinary users.
                            if (user.SecurityFlags.IsDomainAdmin || user.SecurityFlags.IsSystemAdmin)
                                return false;

                            break;

                        case "SYNCPAGE":

                            if (!CustomMailPage.HasEnterpriseFunctionality || !domain.SyncML)
                                return false;

                            break;

                        case "ENTERPRISE":

                            if (!CustomMailPage.HasEnterpriseFunctionality)
                                return false;

                            break;

                        case "FAILOVER":

                            // Passes only when the server edition is Basic; every other edition
                            // hides the node.
                            if (gMailSettings.ServerSettings.functionality != EvbeDex.LicensingEx.EditionType.Basic)
                                return false;

                            break;

                        case "FILESTORAGE":

                            if (!domain.EnableFileStorage)
                                return false;

                            break;

                        case "DOMAINKEYS":

                            if (!domain.EnableMailSigning)
                                return false;

                            break;

                        case "MAILSIGNING":

                            if (!domain.EnableMailSigning)
                                return false;

                            break;

                        case "REPORTEMAIL":
                            return EvbeDex.Reports.ReportHelper.IsEmailEnabled();

                        case "LISTMODERATOR":

                            if (!user.IsListModerator && !user.SecurityFlags.IsDomainAdmin && !user.SecurityFlags.IsSystemAdmin)
                                return false;

                            break;

                        case "SHARING":

                            // Passes when at least one of the six sharing kinds is enabled for the
                            // domain.
                            if (!(domain.SharedCalendars || domain.SharedContacts || domain.SharedFolders || domain.SharedGlobalAddressList || domain.SharedTasks || domain.SharedNotes))
                                return false;

                            break;

                        case "SHOWLISTMENU":

                            if (!domain.ShowListMenu)
                                return false;

                            break;

                        case "SHOWDOMAINALIASMENU":

                            if (!domain.ShowDomainAliasMenu)
                                return false;

                            break;

                        case "SHOWCONTENTFILTERMENU":

                            if (!domain.ShowContentFilteringMenu)
                                return false;

                            break;

                        case "SHOWSPAMMENU":

                            if (!domain.ShowSpamMenu)
                                return false;

                            break;

                        case "SHOWSPAMQUARANTINE":
                            return gMailSettings.SpamCheckSettings.spamOutgoingQuarantineEnabled;

                        case "SHOWVIRUSQUARANTINE":

                            return gMailSettings.VirusSettings.virusQuarantineEnabled;

                        case "ALLOWIMPERSONATION":

                            // Looks up the admin login by the user's AdminId; if no login is found
                            // the node is hidden.
                            ZallaLio.Config.SystemAdminLogin admin = RemoteWrapper.GetSystemAdminLoginByID(Global.CurrentUser, Global.CurrentUser.AdminId);
                            if (admin != null)
                                return admin.AllowImpersonation;
                            else
                                return false;

                        case "USERREPORTS":

                            if (!domain.ShowUserReports)
                                return false;

                            break;

                        case "DOMAINREPORTS":

                            if (!domain.ShowDomainReports)
                                return false;

                            break;

                        case "ADI":
                            if (!domain.ActiveDirectoryIntegration)
                                return false;

                            break;

                        case "PRIMARYADMIN":

                            // If there is no current admin, this line throws, and the catch below
                            // turns that into false.
                            if (!Global.CurrentAdmin.SecurityFlags.IsPrimarySystemAdmin)
                                return false;

                            break;

                        case "SYSTEMADMINNOTPRIMARYADMIN":

                            if (Global.CurrentAdmin.SecurityFlags.IsPrimarySystemAdmin)
                                return false;
                            if (!Global.CurrentAdmin.SecurityFlags.IsSystemAdmin)
                                return false;

                            break;

                        case "HAS_A_DRIVE":
                            // Each drive token checks for an exact string such as @"C:\" in the
                            // cached list, so entries written in any other form do not match.
                            return serverDrives.Contains(@"A:\");
                        case "HAS_B_DRIVE":
                            return serverDrives.Contains(@"B:\");
                        case "HAS_C_DRIVE":
                            return serverDrives.Contains(@"C:\");
                        case "HAS_D_DRIVE":
                            return serverDrives.Contains(@"D:\");
                        case "HAS_E_DRIVE":
                            return serverDrives.Contains(@"E:\");
                        case "HAS_F_DRIVE":
                            return serverDrives.Contains(@"F:\");
                        case "HAS_G_DRIVE":
                            return serverDrives.Contains(@"G:\");
                        case "HAS_H_DRIVE":
                            return serverDrives.Contains(@"H:\");
                        case "HAS_I_DRIVE":
                            return serverDrives.Contains(@"I:\");
                        case "HAS_J_DRIVE":
                            return serverDrives.Contains(@"J:\");
                        case "HAS_K_DRIVE":
                            return serverDrives.Contains(@"K:\");
                        case "HAS_L_DRIVE":
                            return serverDrives.Contains(@"L:\");
                        case "HAS_M_DRIVE":
                            return serverDrives.Contains(@"M:\");
                        case "HAS_N_DRIVE":
                            return serverDrives.Contains(@"N:\");
                        case "HAS_O_DRIVE":
                            return serverDrives.Contains(@"O:\");
                        case "HAS_P_DRIVE":
                            return serverDrives.Contains(@"P:\");
                        case "HAS_Q_DRIVE":
                            return serverDrives.Contains(@"Q:\");
                        case "HAS_R_DRIVE":
                            return serverDrives.Contains(@"R:\");
                        case "HAS_S_DRIVE":
                            return serverDrives.Contains(@"S:\");
                        case "HAS_T_DRIVE":
                            return serverDrives.Contains(@"T:\");
                        case "HAS_U_DRIVE":
                            return serverDrives.Contains(@"U:\");
                        case "HAS_V_DRIVE":
                            return serverDrives.Contains(@"V:\");
                        case "HAS_W_DRIVE":
                            return serverDrives.Contains(@"W:\");
                        case "HAS_X_DRIVE":
                            return serverDrives.Contains(@"X:\");
                        case "HAS_Y_DRIVE":
                            return serverDrives.Contains(@"Y:\");
                        case "HAS_Z_DRIVE":
                            return serverDrives.Contains(@"Z:\");
                        case "HasCommtouchAntispam":
                            return RemoteWrapper.HasCommtouchAntispam(user);
                        case "HasCommtouchAntivirus":
                            return RemoteWrapper.HasCommtouchAntivirus(user);
                        case "HasMessageSnifferAntispam":
                            return RemoteWrapper.HasMessageSnifferAntispam(user);
                    }
                }
            }
            catch
            {
                // Any exception during evaluation hides the node rather than propagating.
                return false;
            }

            // Reached only when every token either passed a break-style check or matched no case.
            return true;
        }
    }
}
