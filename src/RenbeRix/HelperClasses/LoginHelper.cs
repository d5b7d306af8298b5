using System;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// The web interface's login: the login page, the silent re-login from the settings cookie
    /// and the system admin's impersonation of a domain admin all come here.
    /// </summary>
    public static class LoginHelper
    {
        /// <summary>
        /// Logs the address (or the system admin's name) in; null when the service refuses the
        /// login or the account may not use the web interface.
        /// </summary>
        /// <param name="impersonationLogin">A system admin signing in as the user with the user's
        /// stored password</param>
        /// <param name="visitorIpAddress">The visitor's address, "" for the request's own</param>
        public static UserData DoLogin(string emailAddress, string password, bool impersonationLogin, string visitorIpAddress)
        {
            if (string.IsNullOrEmpty(emailAddress) || password == null)
                return null;

            UserData user = RemoteWrapper.Login(emailAddress.Trim(), password, true, impersonationLogin);
            if (user == null || user.Equals(UserData.Empty))
                return null;

            if (!user.SecurityFlags.IsSystemAdmin && (user.Permissions & UserServicePermissions.WebMail) == 0)
                return null;

            return user;
        }
    }
}
