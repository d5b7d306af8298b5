using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Common.Config.Security;
using ZallaLio.Config;
using ZallaLio.Config.Security;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Password rules, the system administrator's login and the users' acquaintances, as the newer
    /// web pages ask for them.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// The id of the one system administrator login the settings hold (UserData.AdminId of its
        /// sessions).
        /// </summary>
        public const string PrimaryAdminId = "primary";

        /// <summary>
        /// The rules of the password settings the password breaks: the length (when it is on),
        /// the user name inside it, and the upper, lower, number and other characters asked for.
        /// Nothing when strength checks are off. fromLogin doesn't change the check.
        /// </summary>
        public PasswordRequirementFlags CheckForPasswordRequirements(string sessionStr, string username, string domain, string password, bool fromLogin)
        {
            CheckSession(sessionStr);
            return AdminsPasswordFlags(username, password ?? "");
        }

        /// <summary>
        /// The users (name or domain containing searchString) whose passwords break the rules.
        /// </summary>
        public List<UsersOutOfPasswordCompliance> GetUsersOutOfPasswordCompliance(string sessionStr, string searchString)
        {
            CheckSession(sessionStr);
            List<UsersOutOfPasswordCompliance> list = new List<UsersOutOfPasswordCompliance>();
            foreach (Domain domain in mailman.ListDomains(""))
            {
                foreach (User user in domain.ListUsers(""))
                {
                    PasswordRequirementFlags flags = AdminsPasswordFlags(user.UserName, user.Password);
                    if (flags == PasswordRequirementFlags.None)
                        continue;
                    if (!string.IsNullOrEmpty(searchString) && (user.UserName + "@" + domain.name).IndexOf(searchString, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    list.Add(new UsersOutOfPasswordCompliance { Username = user.UserName, Domain = domain.name, RequirementFlags = flags, DisplayName = user.contactInformation.Name.DisplayAs });
                }
            }
            return list;
        }

        private static PasswordRequirementFlags AdminsPasswordFlags(string username, string password)
        {
            PasswordSettings rules = mailman.settings.PasswordSettings;
            PasswordRequirementFlags flags = PasswordRequirementFlags.None;
            if (rules.disablePassStrength)
                return flags;
            if (rules.passLengthEnabled && password.Length < rules.passLength)
                flags |= PasswordRequirementFlags.MinEightCharacters;
            if (rules.passNotUsername && !string.IsNullOrEmpty(username) && password.IndexOf(username, StringComparison.OrdinalIgnoreCase) >= 0)
                flags |= PasswordRequirementFlags.CannotContainUsername;
            if (rules.passCapital && !password.Any(char.IsUpper))
                flags |= PasswordRequirementFlags.ContainsUpperCharacter;
            if (rules.passLower && !password.Any(char.IsLower))
                flags |= PasswordRequirementFlags.ContainsLowerCharacter;
            if (rules.passNumber && !password.Any(char.IsDigit))
                flags |= PasswordRequirementFlags.ContainsNumberCharacter;
            if (rules.passSymbol && password.All(char.IsLetterOrDigit))
                flags |= PasswordRequirementFlags.ContainsOtherCharacters;
            return flags;
        }

        /// <summary>
        /// The settings hold one system administrator login: the list has it when its name holds
        /// searchString.
        /// </summary>
        public List<SystemAdminLogin> GetSystemAdminLogins(string sessionStr, string searchString, string sortString)
        {
            CheckSession(sessionStr);
            List<SystemAdminLogin> list = new List<SystemAdminLogin>();
            SystemAdminLogin admin = AdminsPrimary();
            if (string.IsNullOrEmpty(searchString) || admin.Username.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                list.Add(admin);
            return list;
        }

        /// <summary>
        /// The primary login can't be deleted; there is no other.
        /// </summary>
        public void DeleteSystemAdminLogins(string sessionStr, List<string> idsToDelete)
        {
            CheckSession(sessionStr);
            if (idsToDelete.Contains(PrimaryAdminId))
                throw new InvalidOperationException("The primary system administrator can't be deleted.");
        }

        /// <summary>
        /// Renames the primary login; the settings keep no other login to add.
        /// </summary>
        public void SaveSystemAdminLogin(string sessionStr, SystemAdminLogin adminLogin)
        {
            CheckSession(sessionStr);
            if (adminLogin.ID != PrimaryAdminId)
                throw new InvalidOperationException("This mail service keeps one system administrator login.");
            mailman.settings.SysAdminSettings.sysAdminUserName = adminLogin.Username.Trim();
            mailman.settings.Save();
        }

        public SystemAdminLogin GetSystemAdminLoginByID(string sessionStr, string adminId)
        {
            CheckSession(sessionStr);
            return adminId == PrimaryAdminId ? AdminsPrimary() : null;
        }

        public SystemAdminLogin GetPrimarySystemAdminLogin(string sessionStr)
        {
            CheckSession(sessionStr);
            return AdminsPrimary();
        }

        private static SystemAdminLogin AdminsPrimary()
        {
            return new SystemAdminLogin
            {
                ID = PrimaryAdminId,
                Username = mailman.settings.SysAdminSettings.sysAdminUserName,
                IsPrimaryAdmin = true,
                AllowPasswordsInAPI = true,
                AllowImpersonation = true
            };
        }

        // A user's acquaintances are the addresses the user wrote to (Mail.Webmail.cs).

        public List<BasicUserEmailData> GetMiscellaneousUserEmailDataForAutoComplete(string sessionStr, string username, string domain)
        {
            CheckSession(sessionStr);
            return WebmailAcquaintances(domain, username, null, null).Cast<BasicUserEmailData>().ToList();
        }

        public AcquaintanceInfo GetAcquaintances(string sessionStr, string domain, string username, int high, int low, string filter, string sortString)
        {
            CheckSession(sessionStr);
            return WebmailAcquaintancePage(domain, username, high, low, filter, sortString);
        }

        public void DeleteAcquaintances(string sessionStr, string domain, string userName, List<string> idsToDelete)
        {
            CheckSession(sessionStr);
            WebmailRemoveAcquaintances(domain, userName, idsToDelete);
        }

        public List<string> GetAcquaintanceIdsInRange(string sessionStr, string domain, string username, string start, string end, bool all, string filter, string sortString)
        {
            CheckSession(sessionStr);
            return WebmailAcquaintanceIds(domain, username, start, end, all, filter, sortString);
        }

        /// <summary>
        /// The white (or black) listed IPs of the SMTP, POP and IMAP lists, one item an IP with the
        /// services it is listed for (the description of the first list that has it).
        /// </summary>
        public List<global::ZallaLio.Config.Security.IPAccessItem> GetIpAccessList(string sessionStr, bool isWhitelist)
        {
            CheckSession(sessionStr);
            IPAccessType wanted = isWhitelist ? IPAccessType.WhiteList : IPAccessType.BlackList;
            List<global::ZallaLio.Config.Security.IPAccessItem> items = new List<global::ZallaLio.Config.Security.IPAccessItem>();
            AdminsIpAccess(items, mailman.settings.smtpIPAccessList, wanted, global::ZallaLio.Config.Security.ProtocolType.Smtp);
            AdminsIpAccess(items, mailman.settings.popIPAccessList, wanted, global::ZallaLio.Config.Security.ProtocolType.Pop3);
            AdminsIpAccess(items, mailman.settings.imapIPAccessList, wanted, global::ZallaLio.Config.Security.ProtocolType.Imap);
            return items;
        }

        private static void AdminsIpAccess(List<global::ZallaLio.Config.Security.IPAccessItem> items, List<IPAccess> accessList, IPAccessType wanted, global::ZallaLio.Config.Security.ProtocolType protocol)
        {
            lock (accessList)
            {
                foreach (IPAccess access in accessList)
                {
                    if (access.type != wanted)
                        continue;
                    global::ZallaLio.Config.Security.IPAccessItem item = items.Find(i => i.IP == access.ip);
                    if (item == null)
                        items.Add(new global::ZallaLio.Config.Security.IPAccessItem { IP = access.ip, ProtocolMask = protocol, Description = access.description });
                    else
                        item.ProtocolMask |= protocol;
                }
            }
        }

        /// <summary>
        /// A reset link goes to the user's recovery address, which the store doesn't keep: so the
        /// answer is why none was sent (retrieval off in the password settings, no such user, no
        /// recovery address).
        /// </summary>
        public ForgotPasswordFlags UserPasswordRetrieval(string sessionStr, string emailAddress, string pageLink)
        {
            CheckSession(sessionStr);
            if (!mailman.settings.PasswordSettings.EnablePasswordRetrieval)
                return ForgotPasswordFlags.RetrievalDisabled;
            User user;
            if (!mailman.GetUser(emailAddress, out user))
                return ForgotPasswordFlags.UserNotFound;
            return ForgotPasswordFlags.NoRecoveryAddress;
        }

        /// <summary>
        /// The address a reset token was issued for; null, as no token is ever issued (see
        /// UserPasswordRetrieval).
        /// </summary>
        public string FindPasswordResetToken(string sessionStr, string token)
        {
            CheckSession(sessionStr);
            return null;
        }
    }
}
