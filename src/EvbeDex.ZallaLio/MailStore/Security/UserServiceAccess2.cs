using System;
using ZallaLio.Config.Security;

namespace EvbeDex.ZallaLio.MailStore.Security
{
    /// <summary>
    /// Object used to check the permissions a user has for a certain service
    /// </summary>
    public class UserServiceAccess2
    {
        private readonly User user;

        public UserServiceAccess2(User user)
        {
            this.user = user;
        }

        /// <summary>
        /// Determines if the user has a certain service enabled.  Domain admins always have access to email aliases
        /// </summary>
        /// <param name="service">The type of user service to check</param>
        /// <returns>True if the user has access to the specified service</returns>
        public bool HasAccess(UserServicePermissions service)
        {
            // && binds tighter than ||, so a domain admin always gets EmailAlias. Otherwise every
            // bit of service must be set in serviceLevelMap, so a combined value needs all of its
            // flags.
            return user.Security.isDomainAdmin && service == UserServicePermissions.EmailAlias || (user.Settings.serviceLevelMap & service) == service;
        }
    }
}
