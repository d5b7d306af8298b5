using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// The folder the service gives a new domain of this name when no path is chosen.
        /// </summary>
        public static string GetDefaultDomainPath(UserData usr, string domainName)
        {
            return SessionCall(usr, sessionStr => RemoteMail.GetDefaultDomainPath(sessionStr, domainName));
        }
    }
}
