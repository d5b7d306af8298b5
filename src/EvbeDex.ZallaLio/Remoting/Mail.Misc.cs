using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.SmtpClient;
using global::ZallaLio.Config.SmtpAccount;
using ZallaLio.RemoteInterface.DataClasses;
using RSSData = ZallaLio.RemoteInterface.DataClasses.RSSData;
using RSSFeedData = ZallaLio.RemoteInterface.DataClasses.RSSFeedData;
using ZallaLio.Config.Exceptions;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for RSS feeds, the getters of the global and domain settings whose
    /// setters are in Mail.Settings, mailbox information, the SMTP account test and the system
    /// administrator's credentials.
    /// </summary>
    public partial class Mail
    {
        #region RSS

        /// <summary>
        /// The user's feeds and feed folders, from RSSData.xml of the user's directory.
        /// </summary>
        public RSSData GetRSSFeeds(string sessionStr, string domainName, string userName)
        {
            CheckSession(sessionStr);
            return MiscLoadRss(GetUser(userName + "@" + domainName).MailboxPath);
        }

        public void UpdateRSSFeeds(string sessionStr, string domainName, string userName, RSSData data)
        {
            CheckSession(sessionStr);
            MiscSaveRss(GetUser(userName + "@" + domainName).MailboxPath, data);
        }

        /// <summary>
        /// The server's list of every subscribed feed (LastRefreshed counts its subscribers), kept
        /// in RSSData.xml of the data root; takes no session like its callers.
        /// </summary>
        public RSSData GetMainRSSFeeds()
        {
            return MiscLoadRss(DataManager.mailRootPath);
        }

        public void UpdateMainRSSFeeds(RSSData data)
        {
            MiscSaveRss(DataManager.mailRootPath, data);
        }

        private static RSSData MiscLoadRss(string path)
        {
            MailStore.RSSData stored = new MailStore.RSSData();
            stored.RSSPath = path;
            stored.Load();
            RSSData data = new RSSData();
            data.RSSPath = path;
            data.UpdateTime = stored.UpdateTime;
            data.Folders = new List<string>(stored.Folders);
            foreach (MailStore.RSSFeedData feed in stored.Feeds)
            {
                RSSFeedData f = new RSSFeedData();
                f.UID = feed.UID;
                f.Name = feed.Name;
                f.Folder = feed.Folder;
                f.LastRefreshed = feed.LastRefreshed;
                f.Data = feed.Data;
                data.Feeds.Add(f);
            }
            return data;
        }

        private static void MiscSaveRss(string path, RSSData data)
        {
            MailStore.RSSData stored = new MailStore.RSSData();
            stored.RSSPath = path;
            stored.UpdateTime = data.UpdateTime;
            stored.Folders = new List<string>(data.Folders);
            foreach (RSSFeedData feed in data.Feeds)
            {
                MailStore.RSSFeedData f = new MailStore.RSSFeedData();
                f.UID = feed.UID;
                f.Name = feed.Name;
                f.Folder = feed.Folder ?? "";
                f.LastRefreshed = feed.LastRefreshed;
                f.Data = feed.Data;
                stored.Feeds.Add(f);
            }
            stored.Save();
        }

        #endregion

        #region Settings

        /// <summary>
        /// A copy of every setting of the service's settings (the data part of GlobalSettings). It
        /// needs no session: the web asks before a login (UserData.Empty: the default skin, the
        /// mobile login's check that the service runs).
        /// </summary>
        public global::ZallaLio.Config.GlobalMailSettingsData GetGlobalMailSettings(string sessionStr)
        {
            global::ZallaLio.Config.GlobalMailSettingsData data = new global::ZallaLio.Config.GlobalMailSettingsData();
            foreach (FieldInfo field in typeof(global::ZallaLio.Config.GlobalMailSettingsData).GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(data, field.GetValue(mailman.settings));
            return data;
        }

        public global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] GetDomainContentFilters(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return GetDomain(domainName).settings.contentFilterGroups;
        }

        public List<global::ZallaLio.Config.Smarthost.SmartHost> GetSmarthostServers(string sessionStr)
        {
            CheckSession(sessionStr);
            return mailman.settings.smartHostManager.SmartHosts;
        }

        #endregion

        #region Mailbox Information

        public MailboxInformation GetMailboxInformation(string sessionStr, string username, string domain)
        {
            return GetMailboxInformation(sessionStr, username + "@" + domain);
        }

        /// <summary>
        /// The status of the mailbox import running for the address, or null when none runs.
        /// </summary>
        public global::ZallaLio.Config.MailboxImportStatus GetMailboxImportStatus(string sessionStr, string userEmailAddress)
        {
            CheckSession(sessionStr);
            return mailman.MailboxImportManager.GetCurrentStatus(userEmailAddress);
        }

        #endregion

        #region SMTP Accounts

        /// <summary>
        /// Connects to the account's server and goes through greeting, EHLO, the encryption and the
        /// login the account asks for; the result names the step that failed.
        /// </summary>
        public SmtpAccountTestResult TestSmtpAccount(string sessionStr, SmtpAccountConfig smtpAccount)
        {
            CheckSession(sessionStr);
            SmtpAccountTestResult result = new SmtpAccountTestResult();
            string ip = EvbeDex.DNS.ALookup.LookupSingle(smtpAccount.address);
            if (ip.Length == 0)
            {
                result.result = SmtpTestResults.FailedToResolveHostname;
                return result;
            }

            SmtpClientSession session = new SmtpClientSession();
            // The EHLO names this server as delivery does (the host name of the local address).
            session.lookupDelegate = mailman.settings.GetHostName;
            session.targetPort = smtpAccount.port;
            session.targetHostName = smtpAccount.address;
            session.useSsl = smtpAccount.encryptionType == SmtpConnectionEncryptionType.SSL;
            session.useTlsIfAvailable = smtpAccount.encryptionType == SmtpConnectionEncryptionType.TLS;
            session.shouldAuthenticate = smtpAccount.useAuthentication;
            session.authUserName = smtpAccount.userName;
            session.authPassword = smtpAccount.password;
            session.Test(ip, result);
            result.success = result.result == SmtpTestResults.Success;
            return result;
        }

        #endregion

        #region Credentials

        /// <summary>
        /// The system administrator's login for the web interface's settings page, encrypted with a
        /// new key: the web seeds its CryptographyHelper from the key's characters (see Login).
        /// </summary>
        public Credential GetCredentials()
        {
            SecurityKey key = RemoteSecurity.GetNewKey();
            CryptographyHelper helper = MiscCredentialHelper(key.Key);
            global::ZallaLio.Config.SystemAdminSettings admin = mailman.settings.SysAdminSettings;
            return new Credential(key.EncryptedKey,
                SessionBytesToString(helper.Encode(MiscStringToBytes(admin.sysAdminUserName))),
                SessionBytesToString(helper.Encode(MiscStringToBytes(admin.sysAdminPassword))));
        }

        /// <summary>
        /// Sets the new system administrator login when the current one matches; all four values
        /// come encrypted with the key of GetCredentials.
        /// </summary>
        public bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword)
        {
            if (!RemoteSecurity.IsValid(encryptedKey))
                throw new SessionTimeOutException();
            CryptographyHelper helper = MiscCredentialHelper(RemoteSecurity.GetKey(encryptedKey).Key);
            global::ZallaLio.Config.SystemAdminSettings admin = mailman.settings.SysAdminSettings;
            if (!string.Equals(SessionBytesToString(helper.Decode(currentName)), admin.sysAdminUserName, StringComparison.OrdinalIgnoreCase)
                || SessionBytesToString(helper.Decode(currentPassword)) != admin.sysAdminPassword)
                return false;
            admin.sysAdminUserName = SessionBytesToString(helper.Decode(newName)).Trim();
            admin.sysAdminPassword = SessionBytesToString(helper.Decode(newPassword));
            mailman.settings.Save();
            return true;
        }

        private static CryptographyHelper MiscCredentialHelper(string key)
        {
            Random rnd = new Random(key.GetHashCode());
            CryptographyHelper helper = new CryptographyHelper(CryptographyHelper.Method.ModifiedBlock);
            helper.SetKey(ref rnd);
            return helper;
        }

        private static byte[] MiscStringToBytes(string text)
        {
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = (byte)text[i];
            return bytes;
        }

        #endregion
    }
}
