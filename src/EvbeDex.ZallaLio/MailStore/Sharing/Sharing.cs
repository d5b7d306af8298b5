using System;


namespace EvbeDex.ZallaLio.MailStore.Sharing
{
    /// <summary>
    /// Describes one grant of access to a shared item; the values are fixed at construction and
    /// never change afterwards.
    /// </summary>
    public class Share
    {
        private bool m_isGroup;
        private string m_id;
        private SharingPermission m_permission;

        public Share(string id, bool isGroup, SharingPermission permission) {
            m_id = id;
            m_permission = permission;
            m_isGroup = isGroup;
        }

        public string ID
        {
            get { return m_id; }
        }

        public SharingPermission Permission
        {
            get { return m_permission; }
        }

        /// <summary>
        /// True when ID names a user group rather than a single user.
        /// </summary>
        public bool IsShareuserUserGroup {
            get { return m_isGroup; }
        }
    }

    /// <summary>
    /// Used with a hashtable to lookup the shared objects for users.  Keys are case-insensitive.
    /// </summary>
    public class ShareConnector
    {
        public string OwnerUsername;
        public string ItemFriendlyName;
        public string ItemOriginalName;
        public ShareType Type;
        public bool Subscribed = true;

        public ShareConnector()
        {
        }

        /// <summary>
        /// Gets the 'key' used to connect users with their shared objects
        /// </summary>
        public string Key
        {
            get
            {
                // Built from ItemOriginalName, not ItemFriendlyName, so renaming the friendly name
                // does not change the lookup key.
                return BuildKey(this.OwnerUsername, this.ItemOriginalName);
            }
        }

        /// <summary>
        /// Builds a key from a set of parameters to query the shared objects hashtable with
        /// </summary>
        /// <param name="ownerUsername">The username of the account that owns the shared folder or calendar, etc.</param>
        /// <param name="itemName">The name of the shared item</param>
        /// <returns>The key</returns>
        public static string BuildKey(string ownerUsername, string itemName)
        {
            // Lower-casing makes keys case-insensitive, e.g. owner "Bob" and item "Inbox" give
            // "bob\inbox". A null part is formatted as an empty string.
            return string.Format("{0}\\{1}", ownerUsername, itemName).ToLower();
        }
    }
}
