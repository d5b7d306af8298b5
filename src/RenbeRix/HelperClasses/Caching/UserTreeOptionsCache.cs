using System;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses.Caching
{
    /// <summary>
    /// The tree options of each signed-in user, from the settings of the user's domain, kept in
    /// the application cache for ten minutes or until cleared.
    /// </summary>
    public static class UserTreeOptionsCache
    {
        private static string Key(string emailAddress)
        {
            return "UserTreeOptions--" + emailAddress.ToLowerInvariant();
        }

        public static UserTreeOptions ActiveUserTreeOptions(UserData user)
        {
            string key = Key(user.EmailAddress);
            UserTreeOptions options = UserCache.GetCachedItem(key) as UserTreeOptions;
            if (options != null)
                return options;

            DomainSettingsData domain = UserCache.GetDomainSettings(user, user.Domain);
            options = new UserTreeOptions
            {
                ShowCalendar = domain.showCalendar,
                ShowChat = domain.showIMMenu,
                ShowContacts = domain.showContacts,
                EnableFileStorage = domain.EnableFileStorage,
                ShowNotes = domain.showNotes,
                ShowTasks = domain.showTasks,
                ShowReports = user.SecurityFlags.IsDomainAdmin ? domain.showDomainReports || domain.showUserReports : domain.showUserReports
            };
            UserCache.CacheItem(key, options, TimeSpan.FromMinutes(10));
            return options;
        }

        /// <summary>
        /// Drops the user's options so that the next request reads the domain's settings again.
        /// </summary>
        public static void Clear(string emailAddress)
        {
            UserCache.RemoveCachedItem(Key(emailAddress));
        }
    }
}
