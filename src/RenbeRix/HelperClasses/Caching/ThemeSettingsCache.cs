using System;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses.Caching
{
    /// <summary>
    /// The theme (colours, custom CSS) each user sees: the user's own unless it is set to use
    /// the default, else the domain's unless that is, else the system's. Kept in the application
    /// cache for ten minutes or until cleared.
    /// </summary>
    public static class ThemeSettingsCache
    {
        private const string KeyPrefix = "ThemeSettings--";

        public static ThemeSettings ActiveThemeInfo(UserData user, bool isImpersonating)
        {
            string owner = (user == null || string.IsNullOrEmpty(user.Domain)) ? "" : user.EmailAddress.ToLowerInvariant();
            string key = KeyPrefix + owner + (isImpersonating ? "--imp" : "");
            ThemeSettings theme = UserCache.GetCachedItem(key) as ThemeSettings;
            if (theme != null)
                return theme;

            if (owner.Length > 0)
            {
                // An impersonating admin sees the domain's look, not the impersonated user's.
                ThemeSettings userTheme = isImpersonating ? null : UserCache.GetUsersMailSettings(user, user.EmailAddress).Theme;
                if (userTheme != null && !userTheme.useDefault)
                    theme = userTheme;
                else
                {
                    ThemeSettings domainTheme = UserCache.GetDomainSettings(user, user.Domain).Theme;
                    if (domainTheme != null && !domainTheme.useDefault)
                        theme = domainTheme;
                }
            }
            if (theme == null)
                RemoteWrapper.GetSystemTheme(user, out theme);

            if (theme != null)
                UserCache.CacheItem(key, theme, TimeSpan.FromMinutes(10));
            return theme;
        }

        /// <summary>
        /// Drops every cached theme, so that a changed theme shows on the next request.
        /// </summary>
        public static void Clear()
        {
            System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();
            foreach (System.Collections.DictionaryEntry entry in UserCache.cache)
                if (((string)entry.Key).StartsWith(KeyPrefix, StringComparison.Ordinal))
                    keys.Add((string)entry.Key);
            foreach (string key in keys)
                UserCache.RemoveCachedItem(key);
        }
    }
}
