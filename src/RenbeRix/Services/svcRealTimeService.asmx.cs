/*
 * Answers a session-bound script-service call that returns a GetUpdatesResult of status fields and
 * client script snippets. GetUpdates first handles a missing user, then runs CheckForAlerts and,
 * depending on whether an admin is acting, the per-user toast, calendar, folder and inbox checks.
 * Each check writes into the same result object and catches its own exceptions, so one failing
 * check does not stop the others. Watermarks kept in Session under "ToastTime__" keys and
 * "LastUIDInInbox" stop the same toasts and messages from being reported on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Web.Script.Services;

using RenbeRix.HelperClasses;
using Users = RenbeRix.HelperClasses.Users;
using Misc = RenbeRix.HelperClasses.Misc;
using EvbeDex.Web;
using EvbeDex.Common.Text;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.XSS;
using System.Data;
using ZallaLio.Common;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface;

namespace RenbeRix.Services
{
    /// <summary>
    /// ScriptService lets browser script call the methods with JSON, and GenerateScriptType gives
    /// the client a proxy type for GetUpdatesResult.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [GenerateScriptType(typeof(GetUpdatesResult))]
    [ScriptService]
    [WebServiceNoDocument]
    public class svcRealTimeService : System.Web.Services.WebService
    {
        private void AddLogging(string userEmail, string methodName, IEnumerable<string> parameters = null)
        {
        }

        /// <summary>
        /// The true argument enables session state, which CheckForToasts and CheckForNewMessages
        /// need for their Session watermarks.
        /// </summary>
        [WebMethod(true)]
        public GetUpdatesResult GetUpdates(string realTimeUpdateKey)
        {
            // The result is returned even after an exception, so the client gets whatever fields
            // were set before the failure.
            GetUpdatesResult res = new GetUpdatesResult();
            // Stays "N/A" if an exception is thrown before the caller's identity has been worked
            // out.
            string logParam = "N/A";
            try
            {
                // Logged out
                if (Global.CurrentUser == null)
                {
                    // The call returns early even when the silent relogin succeeds; only the
                    // message tells the client whether to reload or log out.
                    res.notLoggedIn = true;
                    HelperClasses.CustomPage.SilentRelogin(HttpContext.Current.Request, HttpContext.Current.Session);
                    if (Global.CurrentUser != null)
                        res.sessionTimeoutMessage = GlobalStrings.SessionTimeoutReload;
                    else
                        res.sessionTimeoutMessage = GlobalStrings.SessionTimeoutLogout;

                    return res;
                }

                logParam = (Global.CurrentAdmin?.SecurityFlags.IsSystemAdmin == true) 
                    ? (Global.CurrentUser == null) 
                        ? Global.CurrentAdmin.UserName 
                        : Global.CurrentUser.EmailAddress + " via " + Global.CurrentAdmin.UserName
                    : Global.CurrentUser.EmailAddress;

                AddLogging(logParam, "GetUpdates", new string[] { "realtimeUpdateKey: " + realTimeUpdateKey});

                // Alerts need to be checked regardless of current admin
                CheckForAlerts(res);

                // The calendar, user toast, folder and inbox checks run only when no admin is
                // acting; the admin path gets only the toast pass with an empty owner.
                if (Global.CurrentAdmin == null)
                {
                    CheckForCalendarUpdate(Global.CurrentUser);
                    CheckForToasts(res, Global.CurrentUser.EmailAddress);

                    // Domain admins get a second toast pass keyed by their domain, which keeps its
                    // own session watermark.
                    if (Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                        CheckForToasts(res, Global.CurrentUser.Domain);

                    // The client's realTimeUpdateKey is used as the folder name to watch.
                    CheckForFolderUpdates(realTimeUpdateKey, res);
                    CheckForNewMessages(res);
                }
                else
                {
                    CheckForToasts(res, "");
                }

                // The caption has the form "SystemAdministrator (name)" and is set only for system
                // admins.
                if(Global.CurrentUser.SecurityFlags.IsSystemAdmin)
                {
                    res.username = GlobalStrings.SystemAdministrator + " (" + Global.CurrentUser.UserName + ")";
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed, so the client still receives res.
                AddLogging(logParam, "GetUpdates - Exception: " + e.Message);
            }

            return res;
        }

        /// <summary>
        /// For each calendar view in the current user's settings, the cached calendar's
        /// CacheTimeUtc is compared with the server's last calendar update time for userData. A
        /// newer server time invalidates that cached calendar, so the next read reloads it. The
        /// default view maps to an empty UID.
        /// </summary>
        private void CheckForCalendarUpdate(UserData userData)
        {
            // The email address is used when present, and the user name otherwise.
            string logParam = userData.EmailAddress?.Trim();
            if(string.IsNullOrWhiteSpace(logParam))
            {
                logParam = userData.UserName;
            }

            try
            {
                // Check for calendar changes
                bool cacheUpdated = false;
                foreach (var displayType in Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar))
                {
                    string uid = displayType.IsDefault ? "" : displayType.UID;
                    ZallaLio.Config.Calendaring.CalendarData cachedCalendar = Users.UserCache.GetUsersCalendar(userData, userData.Domain, userData.UserName, uid);

                    // The server timestamp is fetched again on each iteration with the same user,
                    // domain and name.
                    if (RemoteWrapper.GetLastServiceSideCalendarUpdateUtc(userData, userData.Domain, userData.UserName) > cachedCalendar.CacheTimeUtc)
                    {
                        cacheUpdated = true;

                        Users.UserCache.InvalidateUsersCalendar(userData, userData.Domain, userData.UserName, uid);
                        AddLogging(logParam, "CheckForCalendarUpdate", new string[] { "uid: " + uid});
                    }
                }

                if (!cacheUpdated)
                {
                    AddLogging(logParam, "CheckForCalendarUpdate", new string[] { "No calendar updates"});
                }
            }
            catch(Exception e)
            {
                AddLogging(logParam, "CheckForCalendarUpdate - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Attaches any new toast notifications to the result
        /// </summary>
        /// <param name="res">The update object to attach result script to</param>
        /// <param name="owner">The toast notification owner/receiver string to include (email address or domain)</param>
        private void CheckForToasts(GetUpdatesResult res, string owner)
        {
            try
            {
                // The watermark is stored per owner. The "as" cast yields null when the key is
                // missing, and MinValue then lets every current toast through on the first call.
                DateTime? lastToastTime = Session["ToastTime__" + owner] as DateTime?;
                if (!lastToastTime.HasValue)
                    lastToastTime = DateTime.MinValue;

                StringBuilder sb = new StringBuilder();
                // The comparison is strict, so a toast whose Time equals the stored watermark is
                // not shown again.
                var toastsToShow = Misc.BackgroundThreads.GetToastNotifications().Where(t => t.Owner.EqualsInvariant(owner) && t.Time > lastToastTime.Value).ToList();
                foreach (var toast in toastsToShow)
                {
                    // Subject and body are HTML-encoded and then script-escaped before they are
                    // placed inside single-quoted JavaScript string literals.
                    sb.AppendLine("SpawnHyperToast('" + XSSHelper.SanitizeForScript(XSSHelper.SanitizeForHtml(toast.Subject)) + "','" + XSSHelper.SanitizeForScript(XSSHelper.SanitizeForHtml(toast.Body)) + "','event',null);");
                }

                // Script is appended rather than assigned, so the user, domain and new-message
                // passes all add to the same newMessages text.
                res.newMessages += sb.ToString();
                // The watermark becomes the current UTC time, and later toast Time values are
                // compared against it.
                Session["ToastTime__" + owner] = DateTime.UtcNow;

                AddLogging(owner, "CheckForToasts", new string[] { String.Format("numToasts: {0}", toastsToShow.Count)});
            }
            catch(Exception e)
            {
                AddLogging(owner, "CheckForToasts - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Attaches new message toasts to the result
        /// </summary>
        /// <param name="res">The update object to attach result script to</param>
        private void CheckForNewMessages(GetUpdatesResult res)
        {
            try
            {
                // The toast setting is read here for logging and read again below to decide
                // whether to continue.
                bool enableToasts = Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).EnableToasts;
                AddLogging(Global.CurrentUser.EmailAddress, "CheckForNewMessages", new string[] { String.Format("EnableToasts = {0}", enableToasts)});

                if (!Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).EnableToasts)
                    return;

                StringBuilder sb = new StringBuilder();

                // DetectChanges writes into the same builder, so folder-count script is sent only
                // when toasts are enabled.
                Misc.FolderCountHelper.DetectChanges(Session, sb);

                // On the first call the watermark starts at UInt32.MaxValue; after that it holds
                // the HighestUID the server last reported.
                if (Session["LastUIDInInbox"] == null)
                    Session["LastUIDInInbox"] = UInt32.MaxValue;

                uint lastUid = (uint)Session["LastUIDInInbox"];
                var since = RemoteWrapper.GetMessagesSince(Global.CurrentUser, Global.CurrentUser.EmailAddress, "Inbox", lastUid);
                AddLogging(Global.CurrentUser.EmailAddress, "CheckForNewMessages", new string[] { String.Format("MessagesSinces: {0}", since.Messages.Count)});
                Session["LastUIDInInbox"] = since.HighestUID;

                // At most three messages become toasts per call; the rest have already moved the
                // watermark and are not shown later.
                foreach (var message in since.Messages.Take(3))
                {
                    // Encoded words in Subject and From are decoded before escaping. The click
                    // handler opens the message by its UID in an 800x600 window.
                    sb.AppendLine("SpawnHyperToast('" + XSSHelper.SanitizeForScript(GlobalStrings.MessageReceived) + "','" + XSSHelper.SanitizeForScript(XSSHelper.SanitizeForHtml(CommonTextConverter.FindAndDecodeWords(message.Subject))) + " (" + XSSHelper.SanitizeForScript(XSSHelper.SanitizeForHtml(CommonTextConverter.FindAndDecodeWords(message.From))) + ")','toast',function() { OpenUniqueNewMessage('" + EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmMessage.aspx?folder=Inbox&messageid=" + message.UID + "', 800, 600, '" + message.UID + "'); });");
                }
                res.newMessages += sb.ToString();
            }
            catch(Exception e)
            {
                AddLogging(Global.CurrentUser.EmailAddress, "CheckForNewMessages - Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Checks for real time folder updates
        /// </summary>
        /// <param name="folder">The folder to check for updates</param>
        /// <param name="res">The results to attach any updates to</param>
        private void CheckForFolderUpdates(string folder, GetUpdatesResult res)
        {
            try
            {
                // With no key, the method returns without setting realTimeUpdateKey or
                // realTimeUpdateVal.
                if (!folder.HasValue())
                    return;

                // The key is echoed back with the folder's last change time so the client can tell
                // which folder the value belongs to.
                res.realTimeUpdateKey = folder;
                res.realTimeUpdateVal = RemoteWrapper.GetLastFolderChangeDateUtc(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, folder);

                AddLogging(Global.CurrentUser.EmailAddress, "CheckForFolderUpdates", new string[] { 
                    "realTimeUpdateKey: "+folder, 
                    String.Format("realTimeUpdateVal: {0}", res.realTimeUpdateVal)
                    });
            }
            catch(Exception e)
            {
                AddLogging(Global.CurrentUser.EmailAddress, "CheckForFolderUpdates - Exception: " + e.Message);
            }
        }
        
        /// <summary>
        /// Checks for alert messages/counts
        /// </summary>
        /// <param name="res">The results to attach any updates to</param>
        private void CheckForAlerts(GetUpdatesResult res)
        {
            try
            {
                int totalActiveAlerts = 0;
                bool updateReminders = false;
                bool updateAndShowReminders = false;

                // An acting admin reads only the system-admin counter; otherwise the user's
                // counter and, for domain admins, the domain counter are read.
                if (Global.CurrentAdmin != null)
                {
                    int activeAlerts = 0;
                    if (Users.UserCache.GetCachedItem("activealerts--systemadmin") != null)
                    {
                        // Reading and then removing the item consumes the counter, so each value
                        // is reported once. A negative value also asks for a popup: -3 becomes 3
                        // alerts with updateAndShowReminders set.
                        activeAlerts = (int)Users.UserCache.GetCachedItem("activealerts--systemadmin");
                        Users.UserCache.RemoveCachedItem("activealerts--systemadmin");
                        if (activeAlerts < 0)
                        {
                            activeAlerts = -activeAlerts;
                            updateAndShowReminders = true;
                        }

                        totalActiveAlerts = activeAlerts;
                        updateReminders = true;
                    }
                }
                else
                {
                    if (Users.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant()) != null)
                    {
                        int activeAlerts = (int)Users.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());
                        Users.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.EmailAddress.ToLowerInvariant());
                        if (activeAlerts < 0)
                        {
                            activeAlerts = -activeAlerts;
                            updateAndShowReminders = true;
                        }

                        totalActiveAlerts = activeAlerts;
                        updateReminders = true;
                    }

                    if (Global.CurrentUser.SecurityFlags.IsDomainAdmin && Users.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.Domain.ToLowerInvariant()) != null)
                    {
                        int activeAlerts = (int)Users.UserCache.GetCachedItem("activealerts--" + Global.CurrentUser.Domain.ToLowerInvariant());
                        Users.UserCache.RemoveCachedItem("activealerts--" + Global.CurrentUser.Domain.ToLowerInvariant());
                        if (activeAlerts < 0)
                        {
                            activeAlerts = -activeAlerts;
                            updateAndShowReminders = true;
                        }

                        // The domain counter is added to the user's: user 2 plus domain -1 gives a
                        // total of 3 and turns on the popup.
                        totalActiveAlerts += activeAlerts;
                        updateReminders = true;
                    }
                }

                // Even when a negative counter asked for it, the popup script is added only if the
                // user has AutoPopupReminders enabled.
                if (updateAndShowReminders && Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).AutoPopupReminders)
                    res.showReminderPopup = "GenericPopup('" + EvbeDex.Web.WebPath.VirtualAppPath + "Main/Alerts/frmAlertPopup.aspx?auto=true', 'AlertsPopup', 'width=600,height=500,resizable=no,scrollbars=no,status=no,toolbar=no');\r\n";

                // A total of 3 gives "Reminders (3)"; a consumed counter of 0 still updates the
                // label, without a count.
                if (updateReminders)
                    res.reminderText = GlobalStrings.Reminders + ((totalActiveAlerts > 0) ? " (" + totalActiveAlerts + ")" : "");

                AddLogging(Global.CurrentAdmin?.UserName ?? Global.CurrentUser.EmailAddress, "CheckForAlerts", new string[] { 
                    String.Format("remindersCount: {0}", totalActiveAlerts),
                    String.Format("update: {0}", updateReminders),
                    String.Format("popup: {0}", updateAndShowReminders)
                    });
            }
            catch(Exception e)
            {
                AddLogging(Global.CurrentAdmin?.UserName ?? Global.CurrentUser.EmailAddress, "CheckForAlerts - Exception: " + e.Message);
            }
        }
    }
}
