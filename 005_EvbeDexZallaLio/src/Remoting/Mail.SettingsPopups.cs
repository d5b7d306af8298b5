using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;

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
    }
}
