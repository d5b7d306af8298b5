using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using global::ZallaLio.Common.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        /// <summary>
        /// Gives the user a new name in the domain: the user's folder moves to the new name and the
        /// account is taken in again under it (as a deleted user's other traces go: aliases, shares).
        /// </summary>
        public void RenameUser(string sessionStr, string domainName, string userName, string newUserName)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            User user = GetUser(userName + "@" + domainName);
            if (string.IsNullOrWhiteSpace(newUserName) || domain.AccountList.Exists(newUserName))
                throw new Exception("The name '" + newUserName + "' is already used in the domain.");

            Directory.Move(domain.GetUserDirectory(user.UserName), domain.GetUserDirectory(newUserName));
            domain.DeleteUser(user.UserName);
            if (!domain.AttachUser(newUserName))
                throw new Exception("The user '" + newUserName + "' could not be taken into the domain.");
            User renamed = GetUser(newUserName + "@" + domainName);
            renamed.contactInformation.EmailAddress = newUserName + "@" + domainName;
            renamed.Save();
        }

        /// <summary>
        /// Gives the user a new temporary password, valid for a day.
        /// </summary>
        public TemporaryPasswordData GenerateTemporaryPassword(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.tempPassword = Guid.NewGuid().ToString("N").Substring(0, 12);
            user.Settings.tempPasswordExpUtc = DateTime.UtcNow.AddDays(1);
            user.Save();
            return TemporaryPassword(user);
        }

        /// <summary>
        /// Gives the user's temporary password another day.
        /// </summary>
        public TemporaryPasswordData ExtendTemporaryPassword(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            if (user.Settings.tempPassword == "" || user.Settings.tempPasswordExpUtc <= DateTime.UtcNow)
                return new TemporaryPasswordData();
            user.Settings.tempPasswordExpUtc = user.Settings.tempPasswordExpUtc.AddDays(1);
            user.Save();
            return TemporaryPassword(user);
        }

        public TemporaryPasswordData RevokeTemporaryPassword(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.tempPassword = "";
            user.Settings.tempPasswordExpUtc = DateTime.MinValue;
            user.Save();
            return new TemporaryPasswordData { Success = true };
        }

        private static TemporaryPasswordData TemporaryPassword(User user)
        {
            return new TemporaryPasswordData { Success = true, TemporaryPassword = user.Settings.tempPassword, TemporaryPasswordExpUtc = user.Settings.tempPasswordExpUtc };
        }
    }
}
