using System;
using EvbeDex.Common;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// A user group, which can be a group, list or everyone
    /// </summary>
    public abstract class UserGroup
    {
        /// <summary>
        /// The group guid
        /// </summary>
        public abstract string Guid
        {
            get;
        }
        /// <summary>
        /// Gets or sets the name of the group
        /// </summary>
        public abstract string Name
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the type of this object
        /// </summary>
        public abstract UserGroupType Type
        {
            get;
        }
        /// <summary>
        /// True if modifications are not allowed, false otherwise
        /// </summary>
        public abstract bool IsProtected
        {
            get;
        }
        /// <summary>
        /// Gets or sets the list of users in this group.  This is noted as an email address array to make it easier and use less memory
        /// </summary>
        public abstract string[] UserNames
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if a state group contains a specific user
        /// </summary>
        /// <param name="userName">user name to check for</param>
        /// <param name="isDomainAdmin">flag indicating if the user is a domain admin</param>
        /// <returns></returns>
        public abstract bool Contains(string userName, bool isDomainAdmin);
    }
}
