using System.Security.Principal;

namespace EvbeDex.Common.Localization
{
    /// <summary>
    /// The names that well-known Windows groups have in the language of this machine
    /// ("Everyone" is "Jeder" on a German system), for settings that take a group by name.
    /// </summary>
    public static class LocalizedGroupNames
    {
        public const WellKnownSidType Everyone = WellKnownSidType.WorldSid;

        /// <summary>
        /// The account name of the well-known group on this machine.
        /// </summary>
        public static string GetUserName(WellKnownSidType group)
        {
            return new SecurityIdentifier(group, null).Translate(typeof(NTAccount)).Value;
        }
    }
}
