using System;

namespace ZallaLio.RemoteInterface.Sharing
{
    /// <summary>
    /// Contains information about whether and how an item is shared to other users
    /// </summary>
    [Serializable()]
    public class ShareableItemSecurity
    {
        #region ShareableItemSecurity Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ShareableItemSecurity()
        {
            // A new instance is private: it is not shared and has no people attached.
            m_shared = false;
        }
        #endregion


        #region Accessors
        /// <summary>
        /// True if the item is shared with at least one user somehow, false for private
        /// </summary>
        public bool Shared
        {
            // There is no setter, so Shared stays false unless it is changed through serialization
            // or inside this class.
            get { return m_shared; }
        }
        /// <summary>
        /// Holds all of the people who have access to the item
        /// </summary>
        public SharedWith People
        {
            // May return null; callers must check before using it.
            get
            {
                if (m_who == null)
                {
                    m_who = null;
                }
                return m_who;
            }
        }

        #endregion

        #region Data Members
        private bool m_shared;
        private SharedWith m_who;
        #endregion
    }
}
