/*
 * Serves popup alerts to a notification client as reminders over ASMX SOAP, and lets the client
 * read, count, dismiss and snooze them. Each web method logs in with the supplied credentials,
 * checks access to the data user through VerifyUser, and only then reads or rewrites one or more
 * remote alert lists. A system admin works on the system-wide list, a domain admin on the data
 * user's domain list and then the user list, and any other account on the user list alone.
 * Outcomes are reported through Result, ResultCode and Message instead of SOAP faults. Exceptions
 * from the remote calls are caught and become code -2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using SmarterNotify.Connector;
using EvbeDex.Events;

namespace RenbeRix.Services
{
    /// <summary>
    /// The class has no fields, so nothing carries over between requests. Every call logs in again
    /// and fetches fresh lists, and two calls that change the same list can interleave between
    /// their read and their write.
    /// </summary>
    [WebService(Namespace = "SmarterNotify")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [EvbeDex.Common.Attributes.WebServiceNoDocumentAttribute]
    public class svcNotifications : WebService, INotifyProvider
    {
        /// <summary>
        /// Builds a "ClassName - Method: (args, )" trace line. It returns an empty string when the
        /// method is null, and arguments must not be null.
        /// </summary>
        private string CreateLogString(System.Reflection.MethodBase method, List<string> arguments)
        {
            // The arguments are formatted before method is checked, so even a null method walks
            // the whole list.
            string args = ListToString(arguments.ToArray());
            if (method != null)
            {
                // GetType() gives the runtime type, so a call from PingService with arguments x
                // and y yields "svcNotifications - PingService: (x, y, )".
                return GetType().Name + " - " + method.Name + ": " + args;
            }
            return "";
        }

        /// <summary>
        /// Every item is followed by ", ", including the last one, so two items give "(a, b, )". A
        /// null array gives an empty string.
        /// </summary>
        private string ListToString(string[] items)
        {
            // Only a null array gives the empty string. An empty array still gives "()".
            if (items != null)
            {
                var sb = new StringBuilder("(");
                foreach (string item in items)
                {
                    // Concatenating a null item adds nothing but the separator, so an array
                    // holding one null gives "(, )".
                    sb.Append(item + ", ");
                }
                sb.Append(")");
                return sb.ToString();
            }
            return "";
        }

        /// <summary>
        /// Availability here reflects only the login outcome. No alert list is read, and no
        /// permission check is made.
        /// </summary>
        [WebMethod(Description = "Attempts to connect to the web service using the provided credentials")]
        public IsAvailableResult PingService(string authUsername, string authPassword, string dataUsername)
        {
            // IsAvailable is assigned in both branches below, so the result never depends on its
            // default value.
            var result = new IsAvailableResult();

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            // Login returns null when login attempts are throttled and UserData.Empty when the
            // credentials are wrong. Both count as unavailable.
            if (authUser != null && authUser != UserData.Empty)
            {
                result.IsAvailable = true;
            }
            else
            {
                result.IsAvailable = false;
            }

            return result;
        }

        [WebMethod(Description = "Retrieves all reminders that exist for the specified data username")]
        public RemindersResult GetAllReminders(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            // The defaults describe success. Each failure branch below overwrites Result,
            // ResultCode and Message together. Reminders starts as an empty list, so a failed call
            // still returns a non-null list.
            var result = new RemindersResult();
            result.Message = "";
            result.Reminders = new List<ReminderValue>();
            result.Result = true;
            result.ResultCode = 0;

            // The guard chain below is the same in every web method. Code -20 means login is
            // throttled, -1 means a failed login, -21 covers both a permission denial and a failed
            // data-user lookup, and -2 means a remote call failed.
            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            // VerifyUser assigns this through its out parameter. It stays null for system admins
            // and for failed lookups.
            UserData dataUser = null;
            // The null check must come before the Empty check, because null means too many
            // attempts rather than bad credentials.
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                // VerifyUser also returns false when dataUsername is null or blank, so those
                // inputs land here too.
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                // A non-admin can only reach this branch after VerifyUser passed but GetUser
                // returned null. Stopping here matters because the branches below dereference
                // dataUser.Domain and dataUser.EmailAddress.
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    var reminders = new List<ReminderValue>();
                    // A system admin sees only system-wide alerts, whatever dataUsername names.
                    // Other accounts see their domain alerts first when they are a domain admin,
                    // then the data user's own alerts.
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        // The system branch never touches dataUser, which is why a null dataUser
                        // is accepted for system admins.
                        var popups = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        foreach (PopupAlertItem popup in popups)
                        {
                            // The type string tags each reminder with the scope it came from, so a
                            // client can tell system, domain and user alerts apart in one list.
                            reminders.Add(GetReminderValue(popup, GlobalStrings.System));
                        }
                    }
                    else
                    {
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            // The domain comes from the looked-up data user, not from the admin's
                            // own record.
                            var popups = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain);
                            foreach (PopupAlertItem popup in popups)
                            {
                                reminders.Add(GetReminderValue(popup, GlobalStrings.Domain));
                            }
                        }
                        // A domain admin gets both lists concatenated, domain entries first. An
                        // alert stored in both lists therefore appears twice, once with each type
                        // tag.
                        var popupsUser = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                        foreach (PopupAlertItem popup in popupsUser)
                        {
                            reminders.Add(GetReminderValue(popup, GlobalStrings.User));
                        }
                    }
                    // The list is assigned only after every source has been read, so a failure
                    // part way through leaves the empty list set at the start.
                    result.Reminders = reminders;
                }
                catch (Exception)
                {
                    // Reminders is not cleared here. It still holds the empty list from the start,
                    // because the assignment after the loops was never reached.
                    result.ResultCode = -2;
                    result.Message = "Failed to get the active remidners for user '" + authUser.EmailAddress + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        [WebMethod(Description = "Retrieves a reminder that exists for the specified data username with the provided ID")]
        public ReminderResult GetReminder(string authUsername, string authPassword, string dataUsername, string reminderID, List<InputValue> customVariables)
        {
            // ReminderResult has no list to preset. Reminder stays unassigned on every failure
            // path.
            var result = new ReminderResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // When no alert matches, this freshly constructed value is returned as is,
                    // without any attributes added by GetReminderValue. Result stays true and
                    // ResultCode stays 0.
                    ReminderValue reminder = new ReminderValue();
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        var popups = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        foreach (PopupAlertItem popup in popups)
                        {
                            // Only an exact, case-sensitive string match counts here. Unlike
                            // dismiss and snooze, a stored null Guid matches only when reminderID
                            // is itself null.
                            if (popup.Guid == reminderID)
                            {
                                reminder = GetReminderValue(popup, GlobalStrings.System);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The found flag decides whether the user list is fetched at all, which
                        // saves a remote call when the domain list already matched.
                        bool found = false;
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            var popups = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain);
                            foreach (PopupAlertItem popup in popups)
                            {
                                if (popup.Guid == reminderID)
                                {
                                    reminder = GetReminderValue(popup, GlobalStrings.Domain);
                                    found = true;
                                    break;
                                }
                            }
                        }
                        // Domain alerts take precedence, and the user's alerts are fetched only
                        // when the domain list had no match.
                        if (!found)
                        {
                            // Non-admins reach this branch directly, because found is still false.
                            var popups = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                            foreach (PopupAlertItem popup in popups)
                            {
                                if (popup.Guid == reminderID)
                                {
                                    reminder = GetReminderValue(popup, GlobalStrings.User);
                                    break;
                                }
                            }
                        }
                    }
                    // Assigned only after the search completes, so an exception during a fetch
                    // leaves Reminder unset.
                    result.Reminder = reminder;
                }
                catch (Exception)
                {
                    // The message names the admin's address, even when dataUser was resolved.
                    result.ResultCode = -2;
                    result.Message = "Failed to get the active reminders for user '" + authUser.EmailAddress + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        [WebMethod(Description = "Dismisses all reminders that exists for the specified data username")]
        public GenericResult DismissAllReminders(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            // Dismissing everything replaces each list in scope with an empty one rather than
            // removing alerts one at a time.
            var result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        // The system admin's call clears only the system list, whatever
                        // dataUsername names.
                        RemoteWrapper.SetSystemPopupAlerts(authUser, new List<PopupAlertItem>());
                    }
                    else
                    {
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            // The domain list is cleared before the user list. If the user write
                            // then throws, the domain alerts stay cleared and the call still
                            // reports -2.
                            RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.Domain, new List<PopupAlertItem>());
                        }
                        RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, new List<PopupAlertItem>());
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    // dataUser is null only for a system admin, so the message falls back to the
                    // admin's own address.
                    result.Message = "Failed to dismiss the active reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        [WebMethod(Description = "Dismisses a reminder that exists for the specified data username with the provided ID")]
        public GenericResult DismissReminder(string authUsername, string authPassword, string dataUsername, string reminderID, List<InputValue> customVariables)
        {
            var result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // This initial empty list is always replaced by a fetched list before it is
                    // used.
                    var popups = new List<PopupAlertItem>();
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        // The fetched list is edited in place and then sent back through the
                        // matching Set call.
                        popups = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        // The loop walks a copy because removing from the list being enumerated
                        // would throw InvalidOperationException. The remaining list is written
                        // back in full, which replaces the stored system alerts.
                        foreach (PopupAlertItem popup in new List<PopupAlertItem>(popups))
                        {
                            // A stored alert whose Guid is null matches any requested ID. Only the
                            // first match in list order is removed, so one call dismisses at most
                            // one alert from this list.
                            if (popup.Guid == reminderID || popup.Guid == null)
                            {
                                popups.Remove(popup);
                                // The write happens only when a match is found. An unknown ID
                                // makes no remote write, yet the call still reports success with
                                // code 0.
                                RemoteWrapper.SetSystemPopupAlerts(authUser, popups);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The removed flag keeps one call from dismissing alerts in both the
                        // domain list and the user list.
                        bool removed = false;
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            // For example, if the domain list holds alerts A and B and reminderID
                            // names B, the saved domain list becomes just A and the user list is
                            // not fetched.
                            popups = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain);
                            foreach (PopupAlertItem popup in new List<PopupAlertItem>(popups))
                            {
                                if (popup.Guid == reminderID || popup.Guid == null)
                                {
                                    popups.Remove(popup);
                                    RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.Domain, popups);
                                    removed = true;
                                    break;
                                }
                            }
                        }
                        // The user's list is searched only when no domain alert was removed, so
                        // one call never dismisses from both lists.
                        if (!removed)
                        {
                            // Non-admins and unmatched domain admins both search this list.
                            popups = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                            foreach (PopupAlertItem popup in new List<PopupAlertItem>(popups))
                            {
                                if (popup.Guid == reminderID || popup.Guid == null)
                                {
                                    popups.Remove(popup);
                                    // The user list is written only when an alert was actually
                                    // removed from it.
                                    RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, popups);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    // For non-admins the message uses the data user's address, which VerifyUser
                    // has already resolved.
                    result.Message = "Failed to dismiss the active reminder for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        [WebMethod(Description = "Snoozes a reminder that exists for the specified data username with the provided ID")]
        public GenericResult SnoozeNotification(string authUsername, string authPassword, string dataUsername, string reminderID, int snoozeSeconds, List<InputValue> customVariables)
        {
            var result = new GenericResult();
            result.Message = "";
            result.Result = true;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // Unlike dismiss, snooze changes a field on the matched alert and keeps it in
                    // the list.
                    var popups = new List<PopupAlertItem>();
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        // PopupAlertItem must be a reference type for the foreach below to assign
                        // its properties. The change therefore lands in the list object that is
                        // written back.
                        popups = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        foreach (PopupAlertItem popup in popups)
                        {
                            // As with dismiss, an alert with a null Guid matches any ID, and only
                            // the first match in list order is changed.
                            if (popup.Guid == reminderID || popup.Guid == null)
                            {
                                // Zero or a negative value clears the snooze by storing
                                // DateTime.MinValue. A positive value sets it relative to the
                                // server's current UTC time, for example 300 gives now plus five
                                // minutes.
                                if (snoozeSeconds <= 0)
                                {
                                    // DateTime.MinValue serves as the "not snoozed" marker, and
                                    // GetReminderValue passes it to clients as formatted text.
                                    popup.SnoozeTimeUTC = DateTime.MinValue;
                                }
                                else
                                {
                                    // An int holds at most 2,147,483,647 seconds, about 68 years,
                                    // so adding it to the current time stays inside DateTime's
                                    // range.
                                    popup.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);
                                }
                                break;
                            }
                        }
                        // The whole list is written back even when nothing matched, so a call with
                        // an unknown ID rewrites the system alerts unchanged.
                        RemoteWrapper.SetSystemPopupAlerts(authUser, popups);
                    }
                    else
                    {
                        // found is set only by a domain match. A non-admin therefore always goes
                        // on to the user list.
                        bool found = false;
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            // The domain list is fetched and later saved on every domain-admin
                            // call, even when the ID turns out to be a user alert.
                            popups = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain);
                            foreach (PopupAlertItem popup in popups)
                            {
                                // The snooze rule here matches the system branch: zero or less
                                // clears the snooze, and a positive value adds seconds to the
                                // current UTC time.
                                if (popup.Guid == reminderID || popup.Guid == null)
                                {
                                    if (snoozeSeconds <= 0)
                                    {
                                        popup.SnoozeTimeUTC = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        popup.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);
                                    }
                                    found = true;
                                    break;
                                }
                            }
                            // The domain list is saved whether or not a match was found. If
                            // nothing matched, the search continues in the user's own alerts.
                            RemoteWrapper.SetDomainsPopupAlerts(authUser, dataUser.Domain, popups);
                        }
                        // The user's alerts are searched only when the domain list had no match,
                        // so an ID in both lists changes only the domain alert.
                        if (!found)
                        {
                            // This reassignment drops the reference to the domain list, which has
                            // already been saved by then.
                            popups = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                            foreach (PopupAlertItem popup in popups)
                            {
                                if (popup.Guid == reminderID || popup.Guid == null)
                                {
                                    if (snoozeSeconds <= 0)
                                    {
                                        popup.SnoozeTimeUTC = DateTime.MinValue;
                                    }
                                    else
                                    {
                                        popup.SnoozeTimeUTC = DateTime.UtcNow.AddSeconds(snoozeSeconds);
                                    }
                                    break;
                                }
                            }
                            // Written back even without a match, so an unknown ID rewrites the
                            // user's alerts unchanged and still reports success.
                            RemoteWrapper.SetUsersPopupAlerts(authUser, dataUser.EmailAddress, popups);
                        }
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to snooze the reminder you specified for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// The count is taken from the fetched lists themselves, so it includes snoozed alerts and
        /// any alert that sits in both lists.
        /// </summary>
        [WebMethod(Description = "Gets the total reminder count for the specified data username")]
        public IntRequestResult GetReminderCount(string authUsername, string authPassword, string dataUsername, List<InputValue> customVariables)
        {
            var result = new IntRequestResult();
            result.Message = "";
            result.Result = true;
            // RequestResult starts at 0 and is overwritten only on success, so every failure code
            // comes with a count of 0.
            result.RequestResult = 0;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // For example, a domain admin whose domain list has 3 alerts and whose data
                    // user has 2 gets 5.
                    int count = 0;
                    // This count covers the same scopes as GetAllReminders, so it equals the
                    // number of reminders that method would return.
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        // The system branch replaces the count rather than adding to it, since it
                        // is the only source for system admins.
                        count = RemoteWrapper.GetSystemPopupAlerts(authUser).Count;
                    }
                    else
                    {
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            count += RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain).Count;
                        }
                        count += RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress).Count;
                    }
                    // Assigned only after every fetch has succeeded, so a failure after the domain
                    // fetch cannot return a partial total.
                    result.RequestResult = count;
                }
                catch (Exception)
                {
                    // Code -2 comes with RequestResult still 0 from its initial value.
                    result.ResultCode = -2;
                    result.Message = "Failed to get the number of active reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        [WebMethod(Description = "Gets the total number of new reminders for the specified data username")]
        public IntRequestResult GetNewReminderCount(string authUsername, string authPassword, string dataUsername, string lastCheckDateUTC, List<InputValue> customVariables)
        {
            var result = new IntRequestResult();
            result.Message = "";
            result.Result = true;
            result.RequestResult = 0;
            result.ResultCode = 0;

            UserData authUser = RemoteWrapper.Login(authUsername, authPassword, Context);
            UserData dataUser = null;
            if (authUser == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (authUser == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!VerifyUser(authUser, dataUsername, out dataUser))
            {
                result.ResultCode = -21;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else if (dataUser == null && !authUser.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -21;
                result.Message = "Unable to get user information at this time.";
                result.Result = false;
            }
            else
            {
                try
                {
                    DateTime lastCheckAlert = DateTime.UtcNow;
                    // If the text cannot be parsed, TryParse still overwrites the out value with
                    // DateTime.MinValue. So the UtcNow default never survives, and every alert
                    // with a later time counts as new.
                    DateTime.TryParse(lastCheckDateUTC, out lastCheckAlert);
                    // DateTime comparison ignores Kind and compares ticks only. The text is
                    // therefore read as if it were already UTC. TryParse adjusts text carrying a
                    // "Z" or an offset to local time, which shifts the threshold by the server's
                    // UTC offset.
                    int count = 0;
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        var popups = RemoteWrapper.GetSystemPopupAlerts(authUser);
                        foreach (PopupAlertItem popup in popups)
                        {
                            // The comparison is strictly greater, so an alert stamped exactly at
                            // the last check time is not counted again.
                            if (popup.TimeOccuredUTC > lastCheckAlert)
                            {
                                // For example, with last check time T, alerts at T and T plus one
                                // second give a count of 1.
                                count++;
                            }
                        }
                    }
                    else
                    {
                        if (authUser.SecurityFlags.IsDomainAdmin)
                        {
                            var popups = RemoteWrapper.GetDomainsPopupAlerts(authUser, dataUser.Domain);
                            foreach (PopupAlertItem popup in popups)
                            {
                                // Domain and user counts are added into the same counter. An alert
                                // in both lists that is newer than the threshold counts twice.
                                if (popup.TimeOccuredUTC > lastCheckAlert)
                                {
                                    count++;
                                }
                            }
                        }
                        // Non-admins reach only this loop, so their count covers their own alerts
                        // alone.
                        var popupsUser = RemoteWrapper.GetUsersPopupAlerts(authUser, dataUser.EmailAddress);
                        foreach (PopupAlertItem popup in popupsUser)
                        {
                            if (popup.TimeOccuredUTC > lastCheckAlert)
                            {
                                count++;
                            }
                        }
                    }
                    // The result is set only after every loop has finished, so a failed fetch
                    // leaves it at 0.
                    result.RequestResult = count;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the number of new reminders for user '" + (dataUser != null ? dataUser.EmailAddress : authUser.EmailAddress) + "'";
                    result.Result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// The Description attribute carries the subject and RawDescription carries the body text.
        /// Both times are formatted with the server's current culture.
        /// </summary>
        private ReminderValue GetReminderValue(PopupAlertItem alert, string type)
        {
            // Seven pairs are added in a fixed order: Guid, Subject, Description, Type,
            // RawDescription, SnoozeTime, Time. Clients that read them by position depend on that
            // order.
            var value = new ReminderValue();
            value.ReminderAttributes = new List<ReminderValuePair>();
            // The Guid is passed through unchanged. Clients send it back as the reminderID for
            // GetReminder, dismiss and snooze.
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Guid, alert.Guid));
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Subject, alert.Subject));
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Description, alert.Subject));
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Type, type));
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.RawDescription, alert.Text));
            // A cleared snooze appears as the text form of DateTime.MinValue in the server
            // culture, not as an empty value.
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.SnoozeTime, alert.SnoozeTimeUTC.ToString()));
            // TimeOccuredUTC is also the field GetNewReminderCount compares against the client's
            // last-check time.
            value.ReminderAttributes.Add(new ReminderValuePair(ReminderValuePair.ReminderAttributes.Time, alert.TimeOccuredUTC.ToString()));
            return value;
        }

        /// <summary>
        /// The method returns true when the account may act for emailUsername. It sets dataUser
        /// only for non-system-admins who pass the address or domain test.
        /// </summary>
        private bool VerifyUser(UserData authUser, string emailUsername, out UserData dataUser)
        {
            bool verified = false;
            // The out parameter is set first, so every exit path, including the catch, leaves it
            // at least null.
            dataUser = null;
            // The try covers the null username, a null Domain or StripDomain result, and any
            // exception from GetUser. Each of these leaves verified false.
            try
            {
                // Trim throws on a null username. The catch below turns that into an unverified
                // result rather than a fault.
                if (authUser != null && authUser != UserData.Empty && emailUsername.Trim().Length > 0)
                {
                    // A system admin passes for any username, but dataUser stays null. Callers
                    // therefore allow a null dataUser only for system admins, and their
                    // system-admin branches never read it.
                    if (authUser.SecurityFlags.IsSystemAdmin)
                    {
                        verified = true;
                    }
                    else if (authUser.EmailAddress == emailUsername || (authUser.SecurityFlags.IsDomainAdmin && authUser.Domain.ToLowerInvariant() == EvbeDex.Common.Parser.StripDomain(emailUsername).ToLowerInvariant()))
                    {
                        // The data user is looked up with the admin's credentials. A null return
                        // leaves verified true, and callers report that case separately with code
                        // -21.
                        dataUser = RemoteWrapper.GetUser(authUser, emailUsername);
                        // This is reached when the username equals the admin's address exactly,
                        // using case-sensitive ordinal string equality, or when a domain admin's
                        // Domain matches StripDomain's result for the username, with case ignored
                        // through lower-casing. Two addresses that differ only in letter case
                        // therefore fail the first test and can pass only the domain test.
                        verified = true;
                    }
                }
            }
            catch
            {
            }
            // Callers treat false as code -21 "Invalid Permissions", and a caught exception is
            // reported the same way.
            return verified;
        }
    }
}
