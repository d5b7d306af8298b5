using System;
using EvbeDex.ZallaLio.MailStore;
using System.Collections;
using ZallaLio.Config;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Defines a custom (user defined) group, which can contain a list of specific usernames as its members
    /// </summary>
    public class CustomUserGroup : UserGroup
    {
        /// <summary>
        /// Membership checks use a lazily built hashtable of normalized names. It is reset to null
        /// whenever the names change.
        /// </summary>
        private string[] userNames = new string[0];
        private object userNamesLockObj = new object();
        private string guid = "";
        private Hashtable userNameHT = null;
        private string name = "";

        /// <summary>
        /// Identifier for this group, GUID
        /// </summary>
        public override string Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// Name of the group
        /// </summary>
        public override string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The type of this group
        /// </summary>
        public override UserGroupType Type
        {
            get { return UserGroupType.Custom; }
        }

        /// <summary>
        /// Determines whether or not the user group is protected, in which case it can't be deleted or updated
        /// </summary>
        public override bool IsProtected
        {
            get { return false; }
        }

        /// <summary>
        /// User names that are members of this group
        /// </summary>
        public override string[] UserNames
        {
            // Returns a copy so callers cannot change the array behind the cached hashtable.
            get { return (string[])this.userNames.Clone(); }
            set
            {
                lock (this.userNamesLockObj)
                {
                    this.userNames = (string[])value.Clone();
                    // Clearing the cache forces the next Contains to rebuild it from the new
                    // names.
                    this.userNameHT = null;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the group</param>
        /// <param name="userNames">User names that are members of the group</param>
        public CustomUserGroup(string name, string[] userNames)
        {
            // GUID without dashes, lower case, 32 hex characters. This matches the normalization
            // of the other constructor.
            this.guid = System.Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
            this.name = name;
            // The caller's array is kept without cloning, unlike the UserNames setter. Later edits
            // to it are not reflected in a cache that has already been built.
            this.userNames = userNames;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="guid">Identifier for the group, GUID</param>
        /// <param name="name">Name of the group</param>
        /// <param name="userNames">User names that are members of the group</param>
        public CustomUserGroup(string guid, string name, string[] userNames)
        {
            this.guid = guid.Trim().ToLowerInvariant();
            this.name = name;
            this.userNames = userNames;
        }

        /// <summary>
        /// Return a hashkey for this user group, currently the GUID
        /// </summary>
        /// <returns>The hashkey, currently the GUID</returns>
        public string GetHashKey()
        {
            return this.guid;
        }

        /// <summary>
        /// Gets a hashkey from a guid for this usertype
        /// </summary>
        /// <param name="guid">Identifier for the group, GUID</param>
        /// <returns>The hashkey</returns>
        public static string GetHashKey(string guid)
        {
            // Same trim and lower-case rule as member names, so lookups ignore case and
            // surrounding spaces.
            return guid.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Determines if this group contains a username in it member list
        /// </summary>
        /// <param name="userName">Username to search for</param>
        /// <returns>True if the username is a member, false otherwise</returns>
        public bool Contains(string userName)
        {
            return this.Contains(userName, false);
        }

        /// <summary>
        /// Determines if this group contains a username in it member list
        /// </summary>
        /// <param name="userName">Username to search for</param>
        /// <param name="isDomainAdmin">Determines whether or not the user is a domain admin, and if so getting users will use the "all users" search mechanism</param>
        /// <returns>True if the username is a member, false otherwise</returns>
        public override bool Contains(string userName, bool isDomainAdmin)
        {
            // isDomainAdmin is ignored here; membership is decided only by the name list.
            bool ret;
            lock (this.userNamesLockObj)
            {
                if (this.userNameHT == null) this.LoadHT();

                string hashKey = GetHashKey(userName);
                ret = this.userNameHT.Contains(hashKey);
            }
            
            return ret;
        }

        private void LoadHT()
        {
            this.userNameHT = new Hashtable();
            for (int j = 0; j < this.userNames.Length; j++)
            {
                string hashKey = GetHashKey(this.userNames[j]);
                // The value is unused; only key presence matters, and duplicate names collapse to
                // one key.
                this.userNameHT[hashKey] = 0;
            }
        }
    }
}
