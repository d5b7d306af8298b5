/*
 * Keeps upload tokens issued to a user for one folder, and lets the upload endpoint check a token
 * against the request's path, user name and domain. Tokens are stored with the current time and
 * stay valid until CleanOldAuthorizations purges them by age. IsAuthorized never removes a token,
 * so one token can pass several requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.ExtensionMethods;

namespace RenbeRix.HelperClasses.FileStorage
{
    /// <summary>
    /// Process-wide table of upload tokens. Adding, cleaning and IsAuthorized all take the
    /// lock.
    /// </summary>
    public static class FileStorageAuthorizer
    {
        private static readonly object Locker = new object();
        private static readonly Dictionary<String, FileStorageAuthorization> FileStorageAuthorizationMap = new Dictionary<string, FileStorageAuthorization>();

        public static void AddAuthorization(String uploadToken, UserData userToAuthorize, string authorizedPath)
        {
            FileStorageAuthorization fsa = new FileStorageAuthorization()
            {
                AuthorizedPath = authorizedPath,
                AuthorizedUser = userToAuthorize,
                TimeAuthorized = DateTime.Now
            };

            using (Locker.FullLock())
            {
                // Dictionary.Add throws if the token is already present, so each token must be
                // unique.
                FileStorageAuthorizationMap.Add(uploadToken, fsa);
            }
        }

        public static void CleanOldAuthorizations(TimeSpan whatIsOld)
        {
            using (Locker.FullLock())
            {
                // Matching entries are copied into a new dictionary first, because removing keys
                // while enumerating the live map would invalidate the enumerator.
                foreach (String key in FileStorageAuthorizationMap.Where(
                    kvp => kvp.Value.TimeAuthorized.Add(whatIsOld) <= DateTime.Now
                    ).ToDictionary(kvp => kvp.Key, kvp => kvp.Value).Keys)
                {
                    FileStorageAuthorizationMap.Remove(key);
                }
            }
        }

        public static bool IsAuthorized(String uploadToken, string path, String username, String domain)
        {
            FileStorageAuthorization fsa;
            using (Locker.FullLock())
            {
                if (!FileStorageAuthorizationMap.TryGetValue(uploadToken, out fsa))
                    return false;
            }
            // Only the lookup holds the lock; the comparison uses the fetched entry. Leading and
            // trailing backslashes are ignored, so "\Docs\" matches "Docs". User name and domain
            // must match exactly, including case.
            return (fsa.AuthorizedPath.Trim(new char[] { '\\' }) == path.Trim(new char[] { '\\' })
                && username == fsa.AuthorizedUser.UserName
                && domain == fsa.AuthorizedUser.Domain);
        }
    }
}
