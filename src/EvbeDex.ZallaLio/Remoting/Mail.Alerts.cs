using System;
using System.Collections.Generic;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        #region Alert Profiles

        public void AddUserAlertProfile(string sessionStr, string email, AlertProfile profile)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.alertProfiles.Add(profile);
            user.Save();
        }

        public void UpdateUserAlertProfile(string sessionStr, string email, AlertProfile profile)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            AlertsReplaceProfile(user.Settings.alertProfiles, profile);
            user.Save();
        }

        public void RemoveUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.alertProfiles.RemoveAll(p => AlertsSameGuid(p.Uid, profileGuid));
            user.Save();
        }

        public List<AlertProfile> GetUserAlertProfiles(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return new List<AlertProfile>(GetUser(email).Settings.alertProfiles);
        }

        public AlertProfile GetUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            CheckSession(sessionStr);
            return GetUser(email).Settings.alertProfiles.Find(p => AlertsSameGuid(p.Uid, profileGuid));
        }

        public void AddDomainAlertProfile(string sessionStr, string domain, AlertProfile profile)
        {
            CheckSession(sessionStr);
            Domain dom = GetDomain(domain);
            dom.settings.alertProfiles.Add(profile);
            dom.SaveSettings();
        }

        public void UpdateDomainAlertProfile(string sessionStr, string domain, AlertProfile profile)
        {
            CheckSession(sessionStr);
            Domain dom = GetDomain(domain);
            AlertsReplaceProfile(dom.settings.alertProfiles, profile);
            dom.SaveSettings();
        }

        public void RemoveDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            CheckSession(sessionStr);
            Domain dom = GetDomain(domain);
            dom.settings.alertProfiles.RemoveAll(p => AlertsSameGuid(p.Uid, profileGuid));
            dom.SaveSettings();
        }

        public List<AlertProfile> GetDomainAlertProfiles(string sessionStr, string domain)
        {
            CheckSession(sessionStr);
            return new List<AlertProfile>(GetDomain(domain).settings.alertProfiles);
        }

        public AlertProfile GetDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            CheckSession(sessionStr);
            return GetDomain(domain).settings.alertProfiles.Find(p => AlertsSameGuid(p.Uid, profileGuid));
        }

        public void AddSystemAlertProfile(string sessionStr, AlertProfile profile)
        {
            CheckSession(sessionStr);
            mailman.settings.EventSettings.alertProfiles.Add(profile);
            mailman.settings.Save();
        }

        public void UpdateSystemAlertProfile(string sessionStr, AlertProfile profile)
        {
            CheckSession(sessionStr);
            AlertsReplaceProfile(mailman.settings.EventSettings.alertProfiles, profile);
            mailman.settings.Save();
        }

        public void RemoveSystemAlertProfile(string sessionStr, string profileGuid)
        {
            CheckSession(sessionStr);
            mailman.settings.EventSettings.alertProfiles.RemoveAll(p => AlertsSameGuid(p.Uid, profileGuid));
            mailman.settings.Save();
        }

        public List<AlertProfile> GetSystemAlertProfiles(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<AlertProfile>(mailman.settings.EventSettings.alertProfiles);
        }

        public AlertProfile GetSystemAlertProfile(string sessionStr, string profileGuid)
        {
            CheckSession(sessionStr);
            return mailman.settings.EventSettings.alertProfiles.Find(p => AlertsSameGuid(p.Uid, profileGuid));
        }

        #endregion

        #region Event Hooks and Events

        /// <summary>
        /// Adds the hook, or replaces the one with its Guid; it is saved with its GroupID's hooks.
        /// </summary>
        public void AddEventHook(string sessionStr, EventHook hook)
        {
            CheckSession(sessionStr);
            mailman.eventManager.HookEvent(hook);
        }

        public void RemoveEventHook(string sessionStr, string guid)
        {
            CheckSession(sessionStr);
            mailman.eventManager.UnhookEvent(guid);
        }

        public List<EventHook> GetEventHooksByOwner(string sessionStr, string owner)
        {
            CheckSession(sessionStr);
            return mailman.eventManager.GetHooksByOwner(owner);
        }

        /// <summary>
        /// The hook with the Guid among the server's hooks and those of every domain, or null.
        /// </summary>
        public EventHook GetEventHookByGuid(string sessionStr, string guid)
        {
            CheckSession(sessionStr);
            List<string> groups = new List<string>();
            groups.Add("");
            foreach (Domain domain in mailman.ListDomains(""))
                groups.Add(domain.name);
            foreach (string group in groups)
            {
                EventHook hook = mailman.eventManager.GetHooksByGroup(group).Find(h => h.Guid == guid);
                if (hook != null)
                    return hook;
            }
            return null;
        }

        /// <summary>
        /// The categories of the events offered at the chosen levels, in event order: server events
        /// are the system level, events that need no domain the user level, the others the domain
        /// level. Events the domain restricts are left out.
        /// </summary>
        public List<string> GetEventCategories(string sessionStr, string domain, bool systemLevel, bool domainLevel, bool userLevel)
        {
            CheckSession(sessionStr);
            List<string> categories = new List<string>();
            foreach (Event ev in AlertsOfferedEvents(domain).Values)
            {
                bool system = ev.Requirements == EventRequirements.ServerPresent;
                bool user = ev.Requirements == EventRequirements.None || ev.Requirements == EventRequirements.MessagesPresent;
                bool offered = system ? systemLevel : user ? userLevel : domainLevel;
                if (offered && !categories.Contains(ev.Category))
                    categories.Add(ev.Category);
            }
            return categories;
        }

        public List<Event> GetEventsByCategory(string sessionStr, string domain, string category)
        {
            CheckSession(sessionStr);
            List<Event> list = new List<Event>();
            foreach (Event ev in AlertsOfferedEvents(domain).Values)
                if (string.Equals(ev.Category, category, StringComparison.OrdinalIgnoreCase))
                    list.Add(ev);
            return list;
        }

        public Dictionary<int, Event> GetEventList(string sessionStr)
        {
            CheckSession(sessionStr);
            return new Dictionary<int, Event>(mailman.eventManager.Events);
        }

        /// <summary>
        /// The registered event with the id, or null.
        /// </summary>
        public Event GetEventByGuid(string sessionStr, string guid)
        {
            CheckSession(sessionStr);
            int eventId;
            return int.TryParse(guid, out eventId) ? mailman.eventManager.GetEvent(eventId) : null;
        }

        #endregion

        #region Event Groups

        public List<string> GetUsersEventGroups(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return new List<string>(GetUser(email).Settings.eventGroups);
        }

        public void SetUsersEventGroups(string sessionStr, string email, List<string> eventGroups)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.eventGroups = new List<string>(eventGroups);
            user.Save();
        }

        public List<string> GetDomainsEventGroups(string sessionStr, string domain)
        {
            CheckSession(sessionStr);
            return new List<string>(GetDomain(domain).settings.eventGroups);
        }

        public void SetDomainsEventGroups(string sessionStr, string domain, List<string> eventGroups)
        {
            CheckSession(sessionStr);
            Domain dom = GetDomain(domain);
            dom.settings.eventGroups = new List<string>(eventGroups);
            dom.SaveSettings();
        }

        public List<string> GetSystemEventGroups(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<string>(mailman.settings.EventSettings.eventGroups);
        }

        public void SetSystemEventGroups(string sessionStr, List<string> eventGroups)
        {
            CheckSession(sessionStr);
            mailman.settings.EventSettings.eventGroups = new List<string>(eventGroups);
            mailman.settings.Save();
        }

        #endregion

        #region Popup Alerts

        public List<PopupAlertItem> GetUsersPopupAlerts(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return new List<PopupAlertItem>(GetUser(email).Settings.popupAlerts);
        }

        public void SetUsersPopupAlerts(string sessionStr, string email, List<PopupAlertItem> popupAlerts)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.popupAlerts = new List<PopupAlertItem>(popupAlerts);
            user.Save();
        }

        public List<PopupAlertItem> GetDomainsPopupAlerts(string sessionStr, string domain)
        {
            CheckSession(sessionStr);
            return new List<PopupAlertItem>(GetDomain(domain).settings.popupAlerts);
        }

        public void SetDomainsPopupAlerts(string sessionStr, string domain, List<PopupAlertItem> popupAlerts)
        {
            CheckSession(sessionStr);
            Domain dom = GetDomain(domain);
            dom.settings.popupAlerts = new List<PopupAlertItem>(popupAlerts);
            dom.SaveSettings();
        }

        public List<PopupAlertItem> GetSystemPopupAlerts(string sessionStr)
        {
            CheckSession(sessionStr);
            return new List<PopupAlertItem>(mailman.settings.EventSettings.popupAlerts);
        }

        public void SetSystemPopupAlerts(string sessionStr, List<PopupAlertItem> popupAlerts)
        {
            CheckSession(sessionStr);
            mailman.settings.EventSettings.popupAlerts = new List<PopupAlertItem>(popupAlerts);
            mailman.settings.Save();
        }

        /// <summary>
        /// For each of the addresses that is a user with popups due now (occurred and not
        /// snoozed), the count of those popups. The web calls this without a session.
        /// </summary>
        public Dictionary<string, int> CheckForActiveAlerts(string sessionStr, List<string> addresses)
        {
            Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            DateTime now = DateTime.UtcNow;
            foreach (string address in addresses)
            {
                User user;
                if (result.ContainsKey(address) || !mailman.GetUser(address, out user))
                    continue;
                int count = user.Settings.popupAlerts.FindAll(p => p.TimeOccuredUTC <= now && p.SnoozeTimeUTC <= now).Count;
                if (count > 0)
                    result.Add(address, count);
            }
            return result;
        }

        /// <summary>
        /// Marks whether the domain's user has reminders.
        /// </summary>
        public void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts)
        {
            CheckSession(usr.sessionStr);
            // The domain compares names exactly against its lower-case list.
            GetDomain(domain).SetUsersReminders(name.ToLowerInvariant(), hasAlerts);
        }

        #endregion


        private static bool AlertsSameGuid(string a, string b)
        {
            return string.Compare(a, b, true, System.Globalization.CultureInfo.InvariantCulture) == 0;
        }

        private static void AlertsReplaceProfile(List<AlertProfile> profiles, AlertProfile profile)
        {
            int index = profiles.FindIndex(p => AlertsSameGuid(p.Uid, profile.Uid));
            if (index >= 0)
                profiles[index] = profile;
        }

        /// <summary>
        /// The registered events less those the domain (when there is one) restricts.
        /// </summary>
        private static SortedDictionary<int, Event> AlertsOfferedEvents(string domainName)
        {
            Domain domain;
            List<int> restricted = !string.IsNullOrEmpty(domainName) && mailman.GetDomain(domainName, out domain) ? domain.settings.restrictedEvents : new List<int>();
            SortedDictionary<int, Event> events = new SortedDictionary<int, Event>();
            foreach (KeyValuePair<int, Event> pair in mailman.eventManager.Events)
                if (!restricted.Contains(pair.Key))
                    events.Add(pair.Key, pair.Value);
            return events;
        }
    }
}
