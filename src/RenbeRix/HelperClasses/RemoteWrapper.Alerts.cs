using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Events;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// These are RemoteWrappers with exclusively Event methods
    /// </summary>
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Retrieves all the event categories for a given domain or system.
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="systemLevel"></param>
        /// <param name="domainLevel"></param>
        /// <param name="userLevel"></param>
        /// <returns></returns>
        public static List<string> GetEventCategories(UserData usr, string domain, bool systemLevel, bool domainLevel, bool userLevel)
        {
            // The three level flags are passed through unchanged. Which combination the server
            // accepts, and what it returns when all are false, is decided there.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventCategories(sessionStr, domain, systemLevel, domainLevel, userLevel));
        }

        /// <summary>
        /// Retrieves a specific event hook using the guid of the hook
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static EventHook GetEventHookByGuid(UserData usr, string guid)
        {
            // When no hook has this guid, the result is whatever the server returns.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventHookByGuid(sessionStr, guid));
        }

        /// <summary>
        /// Retrieves all event hooks of a specific user
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static List<EventHook> GetEventHooksByOwner(UserData usr, string owner)
        {
            // The owner is passed separately from usr, so it can name someone other than the
            // signed-in user.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventHooksByOwner(sessionStr, owner));
        }

        /// <summary>
        /// Retrieves all events for a given category
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static List<Event> GetEventsByCategory(UserData usr, string domain, string category)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventsByCategory(sessionStr, domain, category));
        }

        /// <summary>
        /// Gets a list of all events, mapped as ID to event
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static Dictionary<int, Event> GetEventList(UserData usr)
        {
            // The dictionary is keyed by the event's integer id. GetEventByGuid, in contrast,
            // looks events up by guid string.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventList(sessionStr));
        }

        /// <summary>
        /// Gets an event for a specific ID
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Event GetEventByGuid(UserData usr, string guid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetEventByGuid(sessionStr, guid));
        }

        /// <summary>
        /// Add a user alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="profile"></param>
        public static void AddUserAlertProfile(UserData usr, string email, AlertProfile profile)
        {
            // The email argument picks the mailbox whose profile is added, independent of the
            // caller in usr.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddUserAlertProfile(sessionStr, email, profile));
        }

        /// <summary>
        /// Updates a specific user alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="profile"></param>
        public static void UpdateUserAlertProfile(UserData usr, string email, AlertProfile profile)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateUserAlertProfile(sessionStr, email, profile));
        }

        /// <summary>
        /// Removes a user alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="profileGuid"></param>
        public static void RemoveUserAlertProfile(UserData usr, string email, string profileGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveUserAlertProfile(sessionStr, email, profileGuid));
        }

        /// <summary>
        /// Gets all alert profiles for a user
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static List<AlertProfile> GetUserAlertProfiles(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUserAlertProfiles(sessionStr, email));
        }

        /// <summary>
        /// Retrieve a specific user alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="profileGuid"></param>
        /// <returns></returns>
        public static AlertProfile GetUserAlertProfile(UserData usr, string email, string profileGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUserAlertProfile(sessionStr, email, profileGuid));
        }

        /// <summary>
        /// Add a domain alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="profile"></param>
        public static void AddDomainAlertProfile(UserData usr, string domain, AlertProfile profile)
        {
            // This is the domain-level counterpart of the user profile calls and uses the same
            // session pattern.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddDomainAlertProfile(sessionStr, domain, profile));
        }

        /// <summary>
        /// Updates a specific domain alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="profile"></param>
        public static void UpdateDomainAlertProfile(UserData usr, string domain, AlertProfile profile)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateDomainAlertProfile(sessionStr, domain, profile));
        }

        /// <summary>
        /// Removes a domain alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="profileGuid"></param>
        public static void RemoveDomainAlertProfile(UserData usr, string domain, string profileGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveDomainAlertProfile(sessionStr, domain, profileGuid));
        }

        /// <summary>
        /// Gets all alert profiles for a domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static List<AlertProfile> GetDomainAlertProfiles(UserData usr, string domain)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainAlertProfiles(sessionStr, domain));
        }

        /// <summary>
        /// Retrieve a specific domain alert profile
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="profileGuid"></param>
        /// <returns></returns>
        public static AlertProfile GetDomainAlertProfile(UserData usr, string domain, string profileGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainAlertProfile(sessionStr, domain, profileGuid));
        }

        /// <summary>
        /// Add a system alert profile
        /// </summary>
        public static void AddSystemAlertProfile(UserData usr, AlertProfile profile)
        {
            // System-level profiles take no domain or email, so the session alone decides whether
            // the call is allowed.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddSystemAlertProfile(sessionStr, profile));
        }

        /// <summary>
        /// Updates a specific system alert profile
        /// </summary>
        public static void UpdateSystemAlertProfile(UserData usr, AlertProfile profile)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateSystemAlertProfile(sessionStr, profile));
        }

        /// <summary>
        /// Removes a system alert profile
        /// </summary>
        /// <param name="profileGuid"></param>
        public static void RemoveSystemAlertProfile(UserData usr, string profileGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveSystemAlertProfile(sessionStr, profileGuid));
        }

        /// <summary>
        /// Gets all alert profiles for the system
        /// </summary>
        /// <returns></returns>
        public static List<AlertProfile> GetSystemAlertProfiles(UserData usr)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemAlertProfiles(sessionStr));
        }

        /// <summary>
        /// Retrieve a specific system alert profile
        /// </summary>
        /// <param name="profileGuid"></param>
        /// <returns></returns>
        public static AlertProfile GetSystemAlertProfile(UserData usr, string profileGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemAlertProfile(sessionStr, profileGuid));
        }

        /// <summary>
        /// Add an event hook
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="hook"></param>
        public static void AddEventHook(UserData usr, EventHook hook)
        {
            // The hook object is sent whole, so its own fields carry the owner and guid used later
            // by GetEventHooksByOwner and RemoveEventHook.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddEventHook(sessionStr, hook));
        }

        /// <summary>
        /// Removes an event hook
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="guid"></param>
        public static void RemoveEventHook(UserData usr, string guid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveEventHook(sessionStr, guid));
        }

        /// <summary>
        /// Gets all the event groups for a domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static List<string> GetDomainsEventGroups(UserData usr, string domain)
        {
            // A null result from the server would make the Sort below throw
            // NullReferenceException.
            var result = SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainsEventGroups(sessionStr, domain));
            // List.Sort sorts in place with the default culture-sensitive string comparer. The
            // caller gets the same list instance, now ordered.
            result.Sort();
            return result;
        }

        /// <summary>
        /// Sets the event groups for a domain
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="eventGroups"></param>
        public static void SetDomainsEventGroups(UserData usr, string domain, List<string> eventGroups)
        {
            // The list given here is sent as the domain's event groups.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetDomainsEventGroups(sessionStr, domain, eventGroups));
        }

        /// <summary>
        /// Gets all the system event groups
        /// </summary>
        /// <param name="usr"></param>
        /// <returns></returns>
        public static List<string> GetSystemEventGroups(UserData usr)
        {
            // The list is sorted the same way as the domain groups, in place with the default
            // comparer.
            var result = SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemEventGroups(sessionStr));
            result.Sort();
            return result;
        }

        /// <summary>
        /// Sets the system event groups
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="eventGroups"></param>
        public static void SetSystemEventGroups(UserData usr, List<string> eventGroups)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetSystemEventGroups(sessionStr, eventGroups));
        }

        /// <summary>
        /// Checks for active alerts for all the specified users.
        /// </summary>
        /// <returns>
        /// Dictionary with unique user level email address as key and popup count as value
        /// </returns>
        public static Dictionary<string, int> CheckForActiveAlerts(UserData usr, List<string> onlineUsers)
        {
            // The empty dictionary is what callers get whenever the call below fails or never
            // runs.
            Dictionary<string, int> result = new Dictionary<string, int>();
            try
            {
                // When the server is not connected this throws, and the catch below turns that
                // into the empty result.
                RemoteMail.ThrowErrorIfNotConnected();
                // No session string is passed, so there is no session to expire. That is why this
                // method has no refresh-and-retry path.
                using (new EvbeDex.Common.IO.Logging.RemotingTracker("CheckForActiveAlerts"))
                    result = EvbeDex.ZallaLio.Remoting.RemoteMail.mail.CheckForActiveAlerts(null, onlineUsers);
            }
            catch { }

            // Every exception is absorbed, including timeouts and errors inside the remote call.
            // Callers cannot tell "no active alerts" apart from a failed check.
            return result;
        }



        /// <summary>
        /// Gets all the event groups for a user
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static List<string> GetUsersEventGroups(UserData usr, string email)
        {
            // The list is sorted in place with the default comparer, and a null result would
            // throw.
            var result = SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUsersEventGroups(sessionStr, email));
            result.Sort();
            return result;
        }

        /// <summary>
        /// Sets the event groups for a user
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="eventGroups"></param>
        public static void SetUsersEventGroups(UserData usr, string email, List<string> eventGroups)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetUsersEventGroups(sessionStr, email, eventGroups));
        }

        /// <summary>
        /// Gets the users popup alerts
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public static List<PopupAlertItem> GetUsersPopupAlerts(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUsersPopupAlerts(sessionStr, email));
        }

        /// <summary>
        /// Sets the users popup alerts
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="email"></param>
        /// <param name="popupAlerts"></param>
        public static void SetUsersPopupAlerts(UserData usr, string email, List<PopupAlertItem> popupAlerts)
        {
            // The list given here is sent as the user's popup alerts.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetUsersPopupAlerts(sessionStr, email, popupAlerts));
        }

        /// <summary>
        /// Gets the domains popup alerts
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static List<PopupAlertItem> GetDomainsPopupAlerts(UserData usr, string domain)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetDomainsPopupAlerts(sessionStr, domain));
        }

        /// <summary>
        /// Sets the domains popup alerts
        /// </summary>
        /// <param name="usr"></param>
        /// <param name="domain"></param>
        /// <param name="popupAlerts"></param>
        public static void SetDomainsPopupAlerts(UserData usr, string domain, List<PopupAlertItem> popupAlerts)
        {
            // This is the domain-level counterpart of SetUsersPopupAlerts.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetDomainsPopupAlerts(sessionStr, domain, popupAlerts));
        }
    }
}
