using System;
using System.Collections;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Compares and sorts different types of contact data
    /// </summary>
    public class ContactDataComparer : IComparer
    {
        /// <summary>
        /// What to sort the users by
        /// </summary>
        public enum SortBy
        {
            /// <summary>
            /// Sort by the username
            /// </summary>
            Username,
        }

        ContactData[] m_users;
        SortBy m_sortBy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="users">The users to sort</param>
        public ContactDataComparer(ContactData[] users)
        {
            m_users = users;
        }

        /// <summary>
        /// Sorts the collection
        /// </summary>
        /// <param name="sortBy"></param>
        public void Sort(SortBy sortBy)
        {
            ArrayList list = new ArrayList(m_users);
            // The sort key must be set before sorting because Compare reads it.
            m_sortBy = sortBy;
            list.Sort(this);
            // The ArrayList copies the input, so the caller's array keeps its order and
            // SortedUsers returns a new array.
            m_users = (list.ToArray(typeof(ContactData)) as ContactData[]);
        }

        /// <summary>
        /// Returns the sorted contacts
        /// </summary>
        public ContactData[] SortedUsers
        {
            get { return m_users; }
        }

        /// <summary>
        /// Compares to objects
        /// </summary>
        /// <param name="x">First contact data object</param>
        /// <param name="y">Second contact data object</param>
        /// <returns>
        /// Less than zero if the first object sorts before the second of the objects. 
        /// Zero if both objects are equal.
        /// Greater than zero if the first object sorts after the second.
        /// </returns>
        public int Compare(object x, object y)
        {
            ContactData contactA = (ContactData)x;
            ContactData contactB = (ContactData)y;

            int result = 0;
            switch (m_sortBy)
            {
                case SortBy.Username:

                    // Lowercasing both names before the ordinal compare makes the order
                    // case-insensitive, so "alice" sorts before "Bob". A null Username throws
                    // here.
                    result = string.CompareOrdinal(contactA.Username.ToLower(), contactB.Username.ToLower());
                    break;
            }
            return result;
        }
    }//end class ContactDataComparer
}
