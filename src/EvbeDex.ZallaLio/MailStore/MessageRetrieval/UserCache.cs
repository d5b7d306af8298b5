using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval
{
    /// <summary>
    /// A non-persistent cache used for counting user processes.  Allows queries based on entire domain or on individual user.
    /// </summary>
    public class UserCache
    {
        /// <summary>
        /// Keyed by the trimmed, lower-cased full address; holds the same item objects as userList,
        /// so a count changed through one is seen through the other.
        /// </summary>
        private readonly Dictionary<string, UserCacheItem> usersDict = new Dictionary<string, UserCacheItem>();
        /// <summary>
        /// Kept beside usersDict so Users can hand out a snapshot in insertion order.
        /// </summary>
        private readonly List<UserCacheItem> userList = new List<UserCacheItem>();
        private readonly object cacheLockObj = new object();
        /// <summary>
        /// Running total per domain, kept equal to the sum of the counts of that domain's users by
        /// applying the delta in UpdateCache.
        /// </summary>
        private readonly Dictionary<string, int> domainCountDict = new Dictionary<string, int>();

        /// <summary>
        /// Pointer to all of the users that are in the cache.
        /// </summary>
        public UserCacheItem[] Users
        {
            get
            {
                // The lock returns a new array, so callers can enumerate it while other threads
                // add or remove users.
                var temp = new UserCacheItem[0];
                lock (cacheLockObj)
                    temp = userList.ToArray(); //copy pointers to local for list of users
                return temp; //return the list of the local copy
            }
        }

        /// <summary>
        /// Gets the total count of users for a given domain
        /// </summary>
        /// <param name="domainName">Domain to retrieve count for</param>
        /// <returns>Count of users for the given domain</returns>
        public int GetDomainRetrievalCount(string domainName)
        {
            // Normalized the same way as the keys written by UpdateCache, so "Example.COM " and
            // "example.com" hit the same total.
            var domain = domainName.Trim().ToLowerInvariant();
            var result = 0;
            lock (cacheLockObj)
            {
                if (domainCountDict.ContainsKey(domain))
                    result = domainCountDict[domain];
            }
            return result;
        }

        /// <summary>
        /// Updates the cache for a given email address based on a count.  If 0 or less is specified
        /// the user is removed from the cache
        /// </summary>
        /// <param name="emailAddress">Email address to update count for</param>
        /// <param name="count">number to set as the count for the email address, 0 or less will remove the user from the cache</param>
        public void UpdateCache(string emailAddress, int count)
        {
            // Domain and user name are taken from the normalized key, so stored items are always
            // lower case.
            string key = emailAddress.Trim().ToLowerInvariant();
            string domain = Parser.StripDomain(key);
            string username = Parser.StripUserName(key);
            int oldCount = 0;

            lock (cacheLockObj)
            {
                // On removal oldCount stays 0 if the user isn't found, so the domain total is
                // unchanged; when found, the total drops by the stored count only, a negative
                // count passed in being taken as 0.
                if (count <= 0)
                {
                    count = 0;
                    //remove user from cache
                    if (usersDict.ContainsKey(key))
                        usersDict.Remove(key);
                    for (int i = 0; i < userList.Count; i++)
                    {
                        // The list is searched separately because the dictionary entry is already
                        // gone; both collections must lose the same user.
                        if (userList[i].domainName == domain && userList[i].userName == username)
                        {
                            oldCount = userList[i].count;
                            userList.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    //update the cache for this user, create the user if not found
                    if (usersDict.ContainsKey(key))
                    {
                        var user = usersDict[key];
                        oldCount = user.count;
                        user.count = count;
                    }
                    else
                    {
                        var user = new UserCacheItem(username, domain, count);
                        usersDict[key] = user;
                        userList.Add(user);
                    }

                }
                // Delta update: with a domain total of 5 and a user going from 2 to 3, the new
                // total is 5 + 3 - 2 = 6.
                int currentDomainCount = 0;
                if (domainCountDict.ContainsKey(domain))
                    currentDomainCount = domainCountDict[domain];
                // A domain whose users have all been removed keeps an entry of 0, which reads the
                // same as a missing domain.
                domainCountDict[domain] = currentDomainCount + count - oldCount;
            }
        }

        /// <summary>
        /// Writes the current state of the user cache to a persistent file that will allow it to be loaded
        /// later.
        /// </summary>
        /// <param name="filePath">Path to persist the user cache to</param>
        public void WriteToFile(string filePath)
        {
            lock (cacheLockObj)
            {
                // The lock is re-entrant for the same thread, so Users can take cacheLockObj again
                // here.
                UserCacheItem[] items = Users;
                // OpenWrite doesn't truncate, so if the new content is shorter than the old file,
                // old bytes stay past the end; the reader stops after the stored count, so they
                // are never read.
                using (var writer = new BinaryWriter(File.OpenWrite(filePath)))
                {
                    // Format is an Int32 record count, then domain, user and Int32 count per
                    // record; LoadFromFile reads the fields in this exact order.
                    writer.Write(items.Length);
                    foreach (UserCacheItem item in items)
                    {
                        writer.Write(item.domainName);
                        writer.Write(item.userName);
                        writer.Write(item.count);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a user cache from a persisted user cache file
        /// </summary>
        /// <param name="filePath">File path to persisted user cache</param>
        public static UserCache LoadFromFile(string filePath)
        {
            var result = new UserCache();
            // A missing file gives an empty cache rather than an error.
            if (!File.Exists(filePath))
            {
                return result;
            }

            using (var reader = new BinaryReader(File.OpenRead(filePath)))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string domainName = reader.ReadString();
                    string userName = reader.ReadString();
                    int retrievalCount = reader.ReadInt32();

                    // Rebuilt as user@domain so UpdateCache splits it back the same way; records
                    // with a count of 0 or less add nothing.
                    string emailAddress = string.Format("{0}@{1}", userName, domainName);
                    result.UpdateCache(emailAddress, retrievalCount);
                }
            }

            return result;
        }
    }
}
