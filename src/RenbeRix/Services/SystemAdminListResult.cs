using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return SystemAdminListResult.
    /// </summary>
    public class SystemAdminListResult : GenericResult
    {
        [WSD("The system administrators")]
        public List<SystemAdminResult> Admins = new List<SystemAdminResult>();
    }
}
