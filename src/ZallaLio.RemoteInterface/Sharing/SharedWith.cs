/*
 * Records one sharing grant for a mailbox: a permission paired with either a user or a group. Each
 * constructor sets one of the two and leaves the other null, and nothing reassigns them later, so
 * callers check which of User and Group is non-null.
 */
namespace ZallaLio.RemoteInterface.Sharing
{
    using System;

    using global::ZallaLio.Config.Sharing;
    using global::ZallaLio.RemoteInterface.DataClasses;

    /// <summary>
    /// Class containing info on who we shared a certain mailbox with
    /// </summary>
    [Serializable]
    public class SharedWith
    {
        /// <summary>
        /// A grant to a single user; Group stays null.
        /// </summary>
        public SharedWith(UserData user, SharingPermission permission)
        {
            m_user = user;
            m_permission = permission;
        }

        /// <summary>
        /// A grant to a group; User stays null.
        /// </summary>
        public SharedWith(UserGroup group, SharingPermission permission)
        {
            m_group = group;
            m_permission = permission;
        }

        private UserData m_user;

        public SharingPermission Permission
        {
            get { return m_permission; }
        }

        public UserData User
        {
            get
            {
                return m_user;
            }
        }

        private UserGroup m_group;

        public UserGroup Group
        {
            get
            {
                return m_group;
            }
        }
        
        private SharingPermission m_permission;
    }
}
