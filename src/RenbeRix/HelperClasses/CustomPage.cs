/*
 * Runs the per-request session, theme and access checks shared by the application's pages. In
 * PreInit it ends a session flagged in the user cache, tries a silent re-login from the "settings"
 * cookie when no user is in session, picks the theme from the query string, the session or
 * SkinHelper, and points the master page at that theme's folder. OnLoad then clears the result
 * messages and, unless AllowEveryone is set, runs the password, user and role checks in that
 * order, stopping at the first one that fails. TipText turns those result messages into markup,
 * and OnPreRender adds startup script for the count changes collected by FolderCountHelper and
 * RssCountHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface;
using RenbeRix.HelperClasses.Security;
using EvbeDex;
using EvbeDex.Web;
using System.Web.SessionState;
using System.IO;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Misc;

namespace RenbeRix.HelperClasses
{
    public partial class CustomPage : CustomMailPage
    {
        /// <summary>
        /// Whether to allow the password check and user check on page load, validating the password does not expire and the user exists
        /// </summary>
        public bool AllowEveryone;

        /// <summary>
        /// The page's path and query string, as requested (the return path pages hand on).
        /// </summary>
        public string PagePathAndQuery
        {
            // AbsolutePath has no query, so the query is added back, e.g. "/app/Main/x.aspx" +
            // "?id=3".
            get { return Request.Url.AbsolutePath + Request.Url.Query; }
        }
        protected override void OnPreInit(EventArgs e)
        {
            // System admins skip the kick check.
            if (Global.CurrentUser != null && Global.CurrentUser.SecurityFlags.IsSystemAdmin == false)
            {
                // The key joins the email address and the client host address, so a kick flag only
                // hits that user from that address.
                string userHash = "EndUserSession:" + Global.CurrentUser.EmailAddress + ":" + Page.Request.UserHostAddress;
                object result = UserCache.GetCachedItem(userHash);
                if (result != null && result.ToString().EqualsInvariant("true"))
                {
                    // user has been marked as being kicked
                    Global.CurrentUser = null;
                    Global.CurrentAdmin = null;
                    // The flag is removed once used so the next login from the same address is not
                    // kicked again.
                    UserCache.cache.Remove(userHash);
                    try
                    {
                        // Clears the TopBarSection value inside STHashCookie so the saved
                        // navigation section does not carry into the next login; any error here is
                        // ignored so the logout redirect below still runs.
                        HttpCookie cookie = EvbeDex.Web.CookieParser.ModifyValueInCookie(Page.Request, "STHashCookie", "TopBarSection", "");
                        if (cookie != null && cookie.Value != null)
                            Page.Response.Cookies.Set(cookie);
                    }
                    catch { }

                    // force a logout
                    Page.Response.Redirect(Path.Combine(EvbeDex.Web.WebPath.VirtualAppPath, "Logout.aspx"));
                }
            }

            if (Global.CurrentUser == null)
            {
                try
                {
                    // SilentRelogin catches errors inside its own try, so a bad cookie usually
                    // just leaves CurrentUser null and OnLoad's UserExists then sends the user to
                    // the login page.
                    SilentRelogin(Page.Request, Page.Session);
                }
                catch
                {
                    // couldn't relogin, boot them out to force them to login.
                    Page.Response.Redirect(Path.Combine(EvbeDex.Web.WebPath.VirtualAppPath, "Logout.aspx"));
                }
            }

            // Check for Base Stylesheet Cache Refresh              
            if (Page.Request.QueryString["enablecss"] != null)
            {
                // Only the exact text "true" or "false" changes the session flag; any other value
                // keeps the previous setting.
                if (Page.Request.QueryString["enablecss"] == "true")
                    Page.Session["EnableCss"] = true;
            }
            if (Page.Request.QueryString["enablecss"] != null)
            {
                if (Page.Request.QueryString["enablecss"] == "false")
                    Page.Session["EnableCss"] = false;
            }

            // Check for Theme Cache Refresh
            if (Page.Request.QueryString["changeskin"] != null)
                Page.Session["Theme"] = Page.Request.QueryString["changeskin"];

            // Handle Theme
            if (Page.Session["Theme"] != null)
            {
                // A theme in session wins; the changeskin value was written to session just above,
                // so it takes effect on this same request.
                Page.Theme = (string)Page.Session["Theme"];
            }
            else
            {
                try
                {
                    // The resolved theme is stored in session, so SkinHelper is asked once per
                    // session; if it throws, "Default" is stored instead.
                    Page.Theme = SkinHelper.GetTheme();
                    Page.Session["Theme"] = Page.Theme;
                }
                catch
                {
                    Page.Theme = "Default";
                    Page.Session["Theme"] = "Default";
                }
            }

            // The existence check covers session and query values too; the "Default" fallback is
            // not written back to session, so it is applied again on each request.
            if (!SkinHelper.ThemeExists(Page.Theme))
                Page.Theme = "Default";

            // master page
            string MasterPage = MasterPageMappings.GetMasterPage(HttpContext.Current);

            // Only pages that declare a master page get one; the mapped file name goes under the
            // theme folder, e.g. theme "Default" and a mapping of "Inner.master" give
            // "<app>/MasterPages/Default/Inner.master".
            if (!string.IsNullOrEmpty(Page.MasterPageFile))
                Page.MasterPageFile = WebPath.VirtualAppPath + "MasterPages/" + Page.Theme + "/" + MasterPage;

            // These maintenance calls need a system admin in CurrentAdmin; the query parameter
            // only has to be present, with any value.
            if (Page.Request.QueryString["forcefreememory"] != null && Global.CurrentAdmin != null && Global.CurrentAdmin.SecurityFlags.IsSystemAdmin)
                RenbeRix.HelperClasses.RemoteWrapper.ForceFreeMemory(Global.CurrentAdmin);

            if (Page.Request.QueryString["forcecleancache"] != null && Global.CurrentAdmin != null && Global.CurrentAdmin.SecurityFlags.IsSystemAdmin)
                RenbeRix.HelperClasses.RemoteWrapper.ForceCleanCache(Global.CurrentAdmin);

            // Theme and MasterPageFile are set before this call because ASP.NET only accepts them
            // during PreInit.
            base.OnPreInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Reset the failure and success string to empty
            ResultFailure = String.Empty;
            // Cleared first so TipText shows the plain tip text unless later code sets a result
            // message.
            ResultSuccess = String.Empty;

            // Make sure the current users password is not expired (the wizard that changes it is the way out).
            if (!AllowEveryone && !(Page is RenbeRix.Main.frmChangePasswordWizard) && !RenbeRix.HelperClasses.Security.PasswordStrength.IsPasswordSecure())
            {
                // The wizard page is excluded above so it cannot redirect to itself; returning
                // skips base.OnLoad, so the page's own Load handlers never run.
                Page.Response.Redirect(WebPath.VirtualAppPath + "Main/frmChangePasswordWizard.aspx");
                return;
            }

            // On a callback UserExists passes with no user, and HasPermissions then returns false
            // without a redirect, so the load just stops.
            if (!AllowEveryone && !UserExists())
                return;

            if (!AllowEveryone && !HasPermissions())
                return;

            base.OnLoad(e);

            // Set after base.OnLoad so a Title assigned by the page's Load handlers is part of the
            // composed title.
            Page.Title = this.ApplicationTitleString;
        }

        public string ExtraHelpID = "";

        public string TipText
        {
            get
            {
                // Success beats failure, which beats the plain tip text: with both messages set
                // only the success paragraph is returned.
                string success = ResultSuccess != null ? ResultSuccess : String.Empty;
                string failure = ResultFailure != null ? ResultFailure : String.Empty;

                if (success.Length > 0)
                    return string.Format("<p class=\"success\">{0}</p>", success);

                else if (failure.Length > 0)
                    return string.Format("<p class=\"failure\">{0}</p>", failure);

                return tipText;
            }
            // Null is stored as empty, so the fallback path never returns null.
            set { tipText = value ?? String.Empty; }
        }
        private string tipText = String.Empty;

        public bool ShowShareInfo;

        public bool HideTabStripBreak
        {
            get
            {
                // Stored in view state so the value survives postbacks; unset reads as false.
                object obj = ViewState["_hTSB"];
                if (obj == null)
                    return false;

                return (bool)obj;
            }
            set
            {
                ViewState["_hTSB"] = value;
            }
        }

        /// <summary>
        /// Whether the page shows its search row (a grid page with a search in force); kept in the
        /// view state like ShowGridFooter.
        /// </summary>
        public bool ShowSearchRow
        {
            get
            {
                object obj = ViewState["_sSR"];
                if (obj == null)
                    return false;

                return (bool)obj;
            }
            set
            {
                ViewState["_sSR"] = value;
            }
        }

        public bool ShowGridFooter
        {
            get
            {
                object obj = ViewState["_sGF"];
                // Unlike the other view-state flags, an unset footer flag reads as true.
                if (obj == null)
                    return true;

                return (bool)obj;
            }
            set
            {
                ViewState["_sGF"] = value;
            }
        }

        public string VPath
        {
            get
            {
                return EvbeDex.Web.WebPath.VirtualAppPath;
            }
        }

        public string VR
        {
            get
            {
                return EvbeDex.Web.WebPath.VirtualAppPath;
            }
        }

        /// <summary>
        /// Returning empty stops ASP.NET from applying the theme as a stylesheet theme; the theme
        /// chosen in OnPreInit is still applied as Theme.
        /// </summary>
        public override string StyleSheetTheme
        {
            get
            {
                // Disable base class functionality from using Theme for stylesheets; we will use Theme for the skin differently
                return "";
            }
        }

        public static string SectionSessionName
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // Outside a request, with no HttpContext, the normal key is used.
                if (context == null)   // normal behavior
                    return "NavigationSessionCurrent";

                // The impersonation key needs both the global impersonation flag and
                // Impersonating=true in the query, so navigation state for the impersonated view
                // stays apart from the normal one.
                if (Global.IsImpersonating && context.Request.QueryBool("Impersonating") == true)
                    return "ImpNavigationSessionCurrent";

                return "NavigationSessionCurrent";
            }
        }

        public void SetSecondaryTitle(string text)
        {
            // The local named Page hides the Page property; with any master that is not Inner the
            // call does nothing.
            EvbeDex.MasterPages.V5.Inner Page = this.Page.Master as EvbeDex.MasterPages.V5.Inner;
            if (Page != null)
            {
                Page.SetSecondaryTitle(text);
            }
        }

        public void SetSecondaryTitleToItemCount(long count)
        {
            // "n0" groups thousands and drops decimals for the current culture, e.g. 12345 becomes
            // "12,345" under en-US.
            SetSecondaryTitle(string.Format("{0:n0}", count));
        }

        public void Notify(string type, string text, string elem = "")
        {
            // Each value is JavaScript-encoded and elem falls back to "div.tiptext", so
            // Notify("failure", "x") yields { elem: 'div.tiptext', type: 'error', text: 'x' }.
            string json = string.Format("{{ elem: '{0}', type: '{1}', text: '{2}' }}",
                HttpUtility.JavaScriptStringEncode(elem.HasValue() ? elem : "div.tiptext"),
                HttpUtility.JavaScriptStringEncode(type == "failure" ? "error" : type), // "error" changes to "failure" when read back from plain text; this covers the conversion both ways
                HttpUtility.JavaScriptStringEncode(text)
            );
            // The top window's notifier is used when present, so a page shown in a frame reports
            // in the outer page.
            var script = string.Format("if (top.notifier) {{ top.notifier.spawn({0}); }} else {{ notifier.spawn({0}); }}", json);
            // The fixed key "Notify" means ScriptManager keeps only the first Notify registered
            // for this page type in a request; later calls are ignored.
            ScriptManager.RegisterStartupScript(this, GetType(), "Notify", script, true);
        }

        #region Login Logic

        public static void SilentRelogin(HttpRequest request, HttpSessionState session)
        {
            //We need to login to get the currentuser out of session  
            HttpCookie loginCookie = request.Cookies["settings"];
            // A missing or empty cookie, or one holding the literal "empty", means no re-login is
            // tried.
            if (loginCookie == null || string.IsNullOrEmpty(loginCookie.Value) || loginCookie.Value == "empty")
                return;

            try
            {
                // The decoded cookie text is split on '|' and must give exactly two parts, which
                // become the two login arguments below; anything else leaves userData null.
                string[] login = CryptographyHelper.DecodeFromBase64(Convert.ToInt64(0), Convert.ToInt64(5280), System.Web.HttpUtility.UrlDecode(loginCookie.Value)).Split(new char[] { '|' });

                UserData userData = null;
                if (login.Length == 2)
                    userData = LoginHelper.DoLogin(login[0], login[1], false, "");

                if (userData == null)
                    return;

                // A system admin is held only in CurrentAdmin with CurrentUser null; every other
                // user goes in CurrentUser.
                if (userData.SecurityFlags.IsSystemAdmin)
                {
                    Global.CurrentUser = null;
                    Global.CurrentAdmin = userData;
                }
                else
                {
                    Global.CurrentUser = userData;
                    Global.CurrentAdmin = null;
                }

                // The navigation section is restored from the TopBarSection cookie hash only when
                // the session has none yet.
                if (session[SectionSessionName] == null)
                {
                    string cookieHashValue = EvbeDex.Web.CookieParser.GetCookieHashValue(request, "TopBarSection");

                    if (!string.IsNullOrEmpty(cookieHashValue))
                        NavigationSection.SetCurrentSection(session, cookieHashValue, SectionSessionName);
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Determines if the current user exists
        /// </summary>
        /// <returns>true if user exists, false if not</returns>
        private bool UserExists()
        {
            // Callbacks pass even with no user.
            if (Global.CurrentUser != null || Page.IsCallback)
                return true;

            string redirectUrl = WebPath.VirtualAppPath + "login.aspx";

            // While impersonating, no RedirectUrl is added, so login does not return to the
            // requested page.
            if (!Global.IsImpersonating)
                redirectUrl += "?RedirectUrl=" + System.Web.HttpUtility.UrlEncode(Page.Request.RawUrl);

            Page.Response.Redirect(redirectUrl);
            return false;
        }

        /// <summary>
        /// Determines if the current user has permissions to access this page
        /// </summary>
        /// <returns>true if the user has proper security rights, false if not</returns>
        private bool HasPermissions()
        {
            if (Global.CurrentUser == null)
                return false;

            bool HasPermission = true;

            // Every role listed for the page must pass; the first failure redirects to the error
            // page at once.
            string[] roles = PagePermissions.GetRolesForPage(HttpContext.Current);
            foreach (string role in roles)
            {
                if (AllowEveryone)
                    break;

                switch (role.ToLowerInvariant())
                {
                    case "user":
                        // The "user" role rejects a system admin who is not impersonating.
                        if (Global.IsImpersonating == false && Global.CurrentUser.SecurityFlags.IsSystemAdmin == true)
                            HasPermission = false;
                        break;

                    case "domainadmin":
                        if (Global.IsImpersonating == false && (Global.CurrentUser.SecurityFlags.IsSystemAdmin || !Global.CurrentUser.SecurityFlags.IsDomainAdmin))
                            HasPermission = false;
                        break;

                    case "systemadmin":
                        // The "systemadmin" role checks CurrentAdmin, yet the null test above
                        // still requires a CurrentUser before any role is checked.
                        if (Global.CurrentAdmin == null || Global.CurrentAdmin.SecurityFlags.IsSystemAdmin != true)
                            HasPermission = false;
                        break;
                }

                // if the user does not have permission, kick them out
                if (!HasPermission)
                {
                    // The failing page's full URL is URL-encoded into PageURL.
                    Page.Response.Redirect(WebPath.VirtualAppPath + "frmError.aspx?permerror=true&PageURL=" + HttpUtility.UrlEncode(Page.Request.Url.ToString()));
                    return false;
                }
            }
            return true;
        }

        public void AddNoCacheHeadItems()
        {
            AddHeadItem("<meta http-equiv=\"cache-control\" content=\"no-cache\">");
            AddHeadItem("<meta http-equiv=\"pragma\" content=\"no-cache\">");
        }

        public void SetListValue(DropDownList ddl, string val, string fallbackValue = null)
        {
            try
            {
                // Setting SelectedValue to a value the list lacks throws, which leads to the
                // fallback; if the fallback also fails, the selection stays as it was.
                ddl.SelectedValue = val;
            }
            catch
            {
                if (fallbackValue != null)
                {
                    try
                    {
                        ddl.SelectedValue = fallbackValue;
                    }
                    catch { }
                }
            }
        }

        public void DoSecurityCheck(Func<UserData, bool> check)
        {
            // The check gets CurrentAdmin when one is set, otherwise CurrentUser, which may be
            // null.
            if (Global.CurrentAdmin != null)
            {
                if(!check(Global.CurrentAdmin))
                    Page.Response.Redirect(VPath + "Logout.aspx");
            }
            else
            {
                if(!check(Global.CurrentUser))
                    Page.Response.Redirect(VPath + "Logout.aspx");
            }
        }

        public static string ToBase64String(string text)
        {
            // Encodes as UTF-8 before Base64; FromBase64String below reverses it and throws a
            // FormatException on text that is not valid Base64.
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
        }

        public static string FromBase64String(string text)
        {
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        protected override void OnPreRender(EventArgs e)
        {
            StringBuilder script = new StringBuilder();

            // Both helpers append any script they need to the same builder; it is registered only
            // when something was added.
            FolderCountHelper.DetectChanges(Page.Session, script);
            RssCountHelper.DetectChanges(Page.Session, script);

            if (script.Length > 0)
                ScriptManager.RegisterStartupScript(Page, GetType(), "FolderUpdate", script.ToString(), true);

            base.OnPreRender(e);
        }

        public override bool EnableEventValidation
        {
            get
            {
                return false;
            }
        }
    }
}
