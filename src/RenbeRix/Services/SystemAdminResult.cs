using System;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SystemAdminResult.
    /// </summary>
    public class SystemAdminResult
    {
        [WSD("Unique identifier of the administrator")]
        public string ID;

        [WSD("Login name")]
        public string Username;

        [WSD("Description of the administrator")]
        public string Description;

        [WSD("When the administrator was created")]
        public DateTime DateCreated;

        [WSD("True for the primary system administrator")]
        public bool IsPrimaryAdmin;

        [WSD("True if logins are restricted by IP address")]
        public bool RestrictedByIp;
    }
}
