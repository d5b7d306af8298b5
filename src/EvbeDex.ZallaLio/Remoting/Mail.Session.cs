using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;
using LastLoginUser = ZallaLio.RemoteInterface.DataClasses.LastLoginUser;
using UserSettings = ZallaLio.RemoteInterface.DataClasses.UserSettings;
using ZallaLio.Config.Exceptions;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        #region Initialize Session

        /// <summary>
        /// A new key for one login: the client decodes it from base64 to its characters and
        /// encrypts the login's email and password with them (see Login).
        /// </summary>
        public string InitializeSession()
        {
            return RemoteSecurity.GetNewKey().EncryptedKey;
        }

        #endregion

        /// <summary>
        /// Checks the encrypted login against the mail store (a name without '@' against the
        /// system admin login) and returns the user with the session string of the key, or
        /// UserData.Empty when the login is refused.
        /// </summary>
        public UserData Login(string initializationStr, byte[] email, byte[] password, bool recordLogin, bool isImpersonationLogin)
        {
            if (!RemoteSecurity.IsValid(initializationStr))
                throw new SessionTimeOutException();
            SecurityKey key = RemoteSecurity.GetKey(initializationStr);
            CryptographyHelper helper = MiscCredentialHelper(key.Key);
            string emailStr = SessionBytesToString(helper.Decode(email)).Trim();
            string passwordStr = SessionBytesToString(helper.Decode(password));

            UserData userData;
            if (emailStr.IndexOf('@') < 0)
            {
                global::ZallaLio.Config.SystemAdminSettings admin = mailman.settings.SysAdminSettings;
                if (!string.Equals(emailStr, admin.sysAdminUserName, StringComparison.OrdinalIgnoreCase) || passwordStr != admin.sysAdminPassword)
                    return UserData.Empty;
                userData = new UserData(new SecurityFlagsData(true, false), "", admin.sysAdminUserName, "", passwordStr, global::ZallaLio.Config.Security.UserServicePermissions.All);
                userData.securityFlags.IsPrimarySystemAdmin = true;
                userData.adminId = PrimaryAdminId;
            }
            else
            {
                User user;
                if (!mailman.Login(emailStr, passwordStr, out user, isImpersonationLogin))
                    return UserData.Empty;
                userData = SessionToUserData(user, emailStr.Split('@')[1]);
                if (recordLogin)
                    mailman.LastLoginTimes.UpdateUser(emailStr);
            }
            userData.sessionStr = key.SessionStr;
            return userData;
        }

        /// <summary>
        /// The user of the address, or UserData.Empty when there is none.
        /// </summary>
        public UserData GetUser(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            User user;
            if (!mailman.GetUser(email, out user))
                return UserData.Empty;
            return SessionToUserData(user, email.Split('@')[1]);
        }

        public UserData[] ListUsers(string sessionStr, string domainName)
        {
            return ListUsers(sessionStr, domainName, "");
        }

        public UserData[] ListUsers(string sessionStr, string domainName, string searchStr)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            List<UserData> list = new List<UserData>();
            foreach (User user in domain.ListUsers(searchStr))
                list.Add(SessionToUserData(user, domain.name));
            return list.ToArray();
        }

        public void AddUser(string sessionStr, string domainName, UserData userData)
        {
            CheckSession(sessionStr);
            if (!mailman.WithinLimits(0, mailman.UserCount + 1))
                throw new global::ZallaLio.Config.Exceptions.SystemLimitExceededException();
            SecurityFlags flags = new SecurityFlags(userData.securityFlags.IsSystemAdmin, userData.securityFlags.IsDomainAdmin);
            if (!mailman.AddUser(domainName, userData.userName, userData.password, userData.fullName, flags, userData.passwordLocked, userData.maxMailboxSize, userData.Description))
                throw new ArgumentException("The user could not be added: " + userData.userName + "@" + domainName);
            User user;
            if (mailman.GetUser(domainName, userData.userName, out user))
            {
                user.enablePopRetrieval = userData.enablePopRetrieval;
                user.enableImapRetrieval = userData.enableImapRetrieval;
                user.Settings.serviceLevelMap = userData.permissions;
                user.Settings.enableAnimations = userData.enableAnimations;
                user.contactInformation.Name.FirstName = userData.firstName;
                user.contactInformation.Name.LastName = userData.lastName;
                user.Save();
            }
        }

        /// <summary>
        /// Updates the user's login, rights and account settings from the passed data.
        /// </summary>
        public void UpdateUser(string sessionStr, string email, UserData userData)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Password = userData.password;
            user.contactInformation.Name.DisplayAs = userData.fullName;
            user.contactInformation.Name.FirstName = userData.firstName;
            user.contactInformation.Name.LastName = userData.lastName;
            user.Security.isSystemAdmin = userData.securityFlags.IsSystemAdmin;
            user.Security.isDomainAdmin = userData.securityFlags.IsDomainAdmin;
            user.maxMailboxSize = userData.maxMailboxSize;
            user.LockPassword = userData.passwordLocked;
            user.enablePopRetrieval = userData.enablePopRetrieval;
            user.enableImapRetrieval = userData.enableImapRetrieval;
            user.Settings.serviceLevelMap = userData.permissions;
            user.Settings.enableAnimations = userData.enableAnimations;
            user.Description = userData.Description;
            user.Save();
        }

        public void DeleteUser(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            mailman.DeleteUser(domainName, userName);
        }

        /// <summary>
        /// Changes the password when the old one matches and the password is not locked.
        /// </summary>
        public void SetPassword(string sessionStr, string email, string oldPassword, string newPassword)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            if (user.Password != oldPassword)
                throw new ArgumentException("The old password is wrong.");
            if (user.LockPassword)
                throw new InvalidOperationException("The password of " + email + " is locked.");
            user.Password = newPassword;
            user.Save();
        }

        public void SetSecurityLevel(string sessionStr, string email, SecurityFlagsData securityFlagsData)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Security.isSystemAdmin = securityFlagsData.IsSystemAdmin;
            user.Security.isDomainAdmin = securityFlagsData.IsDomainAdmin;
            user.Save();
        }

        /// <summary>
        /// The domain's primary admin, or UserData.Empty when it has none.
        /// </summary>
        public UserData GetPrimaryDomainAdmin(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            string adminEmail = GetDomain(domainName).MainDomainAdminEmail;
            if (adminEmail.Length == 0)
                return UserData.Empty;
            return GetUser(sessionStr, adminEmail);
        }

        /// <summary>
        /// Makes a user of the domain its primary admin (and so a domain admin).
        /// </summary>
        public void SetPrimaryDomainAdmin(string sessionStr, string domainName, string adminUserName)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            User user;
            if (!domain.GetUser(adminUserName, out user))
                throw new ArgumentException("No such user: " + adminUserName + "@" + domain.name);
            user.Security.isDomainAdmin = true;
            user.Save();
            domain.settings.mainDomainAdmin = user.UserName;
            domain.SaveSettings();
        }

        /// <summary>
        /// The domain's settings for new users; fields of the same name and type are copied.
        /// </summary>
        public UserSettings GetNewUserDefaultSettings(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            UserSettings result = new UserSettings();
            DefaultUserSettings defaults = GetDomain(domainName).settings.NewUserDefaultSettings;
            if (defaults == null)
                return SystemNewUserDefaults(result);
            foreach (FieldInfo to in typeof(UserSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo from = typeof(DefaultUserSettings).GetField(to.Name, BindingFlags.Public | BindingFlags.Instance);
                if (from != null && to.FieldType.IsAssignableFrom(from.FieldType))
                    to.SetValue(result, from.GetValue(defaults));
            }
            global::ZallaLio.Config.DeleteOptionType deleteOption;
            if (Enum.TryParse(defaults.DeletedMessageAction, true, out deleteOption))
                result.DeleteOption = deleteOption;
            result.throttleSettings.messagesPerHour = result.maxMessagesSentPerHour;
            result.throttleSettings.messagesAction = result.maxMessagesSentPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
            result.throttleSettings.bandwidthPerHour = result.maxSmtpOutBandwidthPerHour;
            result.throttleSettings.bandwidthAction = result.maxSmtpOutBandwidthPerHourEnabled ? global::ZallaLio.Config.Throttling.ThrottlingActions.Delay : global::ZallaLio.Config.Throttling.ThrottlingActions.Disabled;
            return result;
        }

        /// <summary>
        /// The system's settings for new users, where the domain has none of its own; their fields
        /// are named as these but capitalised.
        /// </summary>
        private UserSettings SystemNewUserDefaults(UserSettings result)
        {
            global::ZallaLio.Config.UserDefaultSettings defaults = mailman.settings.userDefaultSettings;
            foreach (FieldInfo to in typeof(UserSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo from = typeof(global::ZallaLio.Config.UserDefaultSettings).GetField(to.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (from != null && to.FieldType.IsAssignableFrom(from.FieldType))
                    to.SetValue(result, from.GetValue(defaults));
            }
            result.plusAddressingEnabled = defaults.PlusAddressingEnable;
            result.ThrottleSettings = defaults.ThrottleSettings;
            return result;
        }

        /// <summary>
        /// The users whose last login is before the start time.
        /// </summary>
        public LastLoginUser[] GetLastLoginTimes(string sessionStr, DateTime start)
        {
            CheckSession(sessionStr);
            List<LastLoginUser> list = new List<LastLoginUser>();
            foreach (MailStore.LastLoginUser item in mailman.LastLoginTimes.Report(start))
                list.Add(new LastLoginUser(item.user, item.time));
            return list.ToArray();
        }


        private static UserData SessionToUserData(User user, string domainName)
        {
            UserData userData = new UserData(new SecurityFlagsData(user.Security.isSystemAdmin, user.Security.isDomainAdmin),
                user.contactInformation.Name.DisplayAs, user.UserName, domainName, user.Password, user.maxMailboxSize, user.Settings.serviceLevelMap);
            userData.passwordLocked = user.LockPassword;
            userData.enablePopRetrieval = user.enablePopRetrieval;
            userData.enableImapRetrieval = user.enableImapRetrieval;
            userData.enableAnimations = user.Settings.enableAnimations;
            userData.Description = user.Description;
            userData.securityFlags.AuthType = user.Security.AuthType;
            userData.securityFlags.AuthenticatingWindowsDomain = user.Security.AuthenticatingWindowsDomain;
            userData.firstName = user.contactInformation.Name.FirstName;
            userData.lastName = user.contactInformation.Name.LastName;
            userData.TempPassword = user.Settings.tempPassword;
            userData.TempPasswordExpUtc = user.Settings.tempPasswordExpUtc;
            return userData;
        }

        private static string SessionBytesToString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }
    }
}
