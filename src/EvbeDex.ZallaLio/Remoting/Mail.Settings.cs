using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        #region Global Settings

        /// <summary>
        /// Takes every setting of the passed data into the service's settings and saves them.
        /// </summary>
        public void SetGlobalMailSettings(string sessionStr, global::ZallaLio.Config.GlobalMailSettingsData globalSettings)
        {
            CheckSession(sessionStr);
            foreach (FieldInfo field in typeof(global::ZallaLio.Config.GlobalMailSettingsData).GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(mailman.settings, field.GetValue(globalSettings));
            mailman.settings.domainDefaultSettings.ApplyThrottleSettings();
            mailman.settings.ServerSettings.ApplyHostNameMap();
            mailman.settings.Save();
            mailman.settings.Load();
        }

        #endregion

        #region Spam Settings

        /// <summary>
        /// The enabled spam checks with their weights.
        /// </summary>
        public SpamCheckData[] GetAvailableSpamChecks(string sessionStr)
        {
            CheckSession(sessionStr);
            List<SpamCheckData> list = new List<SpamCheckData>();
            foreach (global::ZallaLio.Config.Spam.SpamCheck check in mailman.settings.SpamChecks)
                list.Add(new SpamCheckData(check.name, check.weight) { Description = check.description });
            return list.ToArray();
        }

        public SpamSettingsData GetGlobalSpamSettings(string sessionStr)
        {
            CheckSession(sessionStr);
            GlobalSettings settings = mailman.settings;
            SpamSettingsData data = new SpamSettingsData();
            data.bounceOutgoingBlocks = settings.DeliverySettings.bounceOutgoingBlocks;
            data.timeOut = settings.DeliverySettings.spamCheckTimeout;
            data.greylistSpamThresholdEnabled = settings.greyList.SpamThresholdEnabled;
            data.greylistSpamThreshold = settings.greyList.SpamThreshold;
            data.dkimSettings = settings.dkimSettings;
            data.dkSettings = settings.dkSettings;
            data.spfSettings = settings.spfSettings;
            data.spamCheckSpamAssassin = settings.spamCheckSpamAssassin;
            data.spamCheckInternalSpamAssassin = settings.spamCheckInternalSpamAssassin;
            data.spamCheckCommtouchSettings = settings.spamCheckCommtouch;
            data.spamCheckReverseDns = settings.spamCheckReverseDns;
            data.spamCheckDeclude = settings.spamCheckDeclude;
            data.spamCheckBayesian = settings.spamCheckBayesian;
            data.spamCheckClamD = settings.spamCheckClamD;
            data.SpamCheckSettings = settings.SpamCheckSettings;
            return data;
        }

        /// <summary>
        /// Saves the global spam settings; reloading rebuilds the cached list of spam checks.
        /// </summary>
        public void SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData)
        {
            CheckSession(sessionStr);
            GlobalSettings settings = mailman.settings;
            settings.DeliverySettings.bounceOutgoingBlocks = spamSettingsData.bounceOutgoingBlocks;
            settings.DeliverySettings.spamCheckTimeout = spamSettingsData.timeOut;
            settings.greyList.SpamThresholdEnabled = spamSettingsData.greylistSpamThresholdEnabled;
            settings.greyList.SpamThreshold = spamSettingsData.greylistSpamThreshold;
            settings.dkimSettings = spamSettingsData.dkimSettings;
            settings.dkSettings = spamSettingsData.dkSettings;
            settings.spfSettings = spamSettingsData.spfSettings;
            settings.spamCheckSpamAssassin = spamSettingsData.spamCheckSpamAssassin;
            settings.spamCheckInternalSpamAssassin = spamSettingsData.spamCheckInternalSpamAssassin;
            settings.spamCheckCommtouch = spamSettingsData.spamCheckCommtouchSettings;
            settings.spamCheckReverseDns = spamSettingsData.spamCheckReverseDns;
            settings.spamCheckDeclude = spamSettingsData.spamCheckDeclude;
            settings.spamCheckBayesian = spamSettingsData.spamCheckBayesian;
            settings.spamCheckClamD = spamSettingsData.spamCheckClamD;
            settings.SpamCheckSettings = spamSettingsData.SpamCheckSettings;
            settings.Save();
            settings.Load();
        }

        /// <summary>
        /// Every domain goes back to the global spam settings.
        /// </summary>
        public void ResetOverriddenSpamSettings(string sessionStr)
        {
            CheckSession(sessionStr);
            foreach (Domain domain in mailman.ListDomains(""))
            {
                if (!domain.settings.spamCheckOverrideActive)
                    continue;
                domain.settings.spamCheckOverrideActive = false;
                domain.SaveSettings();
            }
        }

        public void SetSmarthostServers(string sessionStr, List<global::ZallaLio.Config.Smarthost.SmartHost> servers)
        {
            CheckSession(sessionStr);
            mailman.settings.smartHostManager.SmartHosts = servers;
            mailman.settings.smartHostManager.UpdateCaches();
            mailman.settings.Save();
        }

        #endregion

        #region Skin Settings

        /// <summary>
        /// The skin settings for the domain's web pages; takes no session so the login page can use it.
        /// The domain's own skin counts only when the server lets domains choose.
        /// </summary>
        public SkinSettingsData GetSkinSettings(string domainName)
        {
            global::ZallaLio.Config.SystemAdminSettings admin = mailman.settings.SysAdminSettings;
            SkinSettingsData data = new SkinSettingsData();
            data.allowSkinSettingForDomains = admin.allowSkinSettingForDomains;
            data.defaultSkin = admin.defaultSkin;
            Domain domain;
            if (!string.IsNullOrEmpty(domainName) && mailman.GetDomain(domainName, out domain))
            {
                data.allowSkinSettingForUsers = domain.settings.allowSkinSettingForUsers;
                if (admin.allowSkinSettingForDomains && !string.IsNullOrEmpty(domain.settings.defaultSkin))
                    data.defaultSkin = domain.settings.defaultSkin;
            }
            return data;
        }

        #endregion

        #region Content Filters

        public void SetDomainContentFilters(string sessionStr, string domainName, global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] filterGroups)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.settings.contentFilterGroups = filterGroups;
            domain.SaveSettings();
        }

        #endregion

        #region Global Update Service

        public GlobalUpdateStatus GetGlobalUpdateStatus(string sessionStr)
        {
            CheckSession(sessionStr);
            return GlobalUpdater.GetGlobalUpdateStatus();
        }

        public GlobalUpdateField[] ListGlobalUpdateFields(string sessionStr)
        {
            CheckSession(sessionStr);
            return GlobalUpdater.ListGlobalUpdateFields();
        }

        public void UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems)
        {
            CheckSession(sessionStr);
            GlobalUpdater.UpdateAllDomainSettings(updateItems);
        }

        public void UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems)
        {
            CheckSession(sessionStr);
            GlobalUpdater.UpdateAllUserSettings(updateItems, domain, updateType);
        }

        public void UpdateUserSettings(string sessionStr, string email, GlobalUpdate[] updateItems)
        {
            CheckSession(sessionStr);
            GlobalUpdater.UpdateUserSettings(updateItems, email);
        }

        #endregion

        #region Domain Keys

        /// <summary>
        /// Whether the selector's DNS record of the domain holds the public key.
        /// </summary>
        public bool TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey)
        {
            CheckSession(sessionStr);
            return mailman.TestDomainKeyDns(domainName, selector, publicPemKey);
        }

        #endregion

        #region Initialize Session

        public bool IsSessionValid(string sessionStr)
        {
            return RemoteSecurity.IsSessionValid(sessionStr);
        }

        #endregion

        #region Bayesian Filtering

        /// <summary>
        /// Makes the mail store rebuild the Bayesian statistics on its next check.
        /// </summary>
        public void UpdateBayesianStatistics(string sessionStr)
        {
            CheckSession(sessionStr);
            mailman.UpdateStats();
        }

        public void ReportHam(string sessionStr, string emailAddress, string folderName, uint uid)
        {
            ReportHam(sessionStr, emailAddress, folderName, new uint[] { uid });
        }

        public void ReportSpam(string sessionStr, string emailAddress, string folderName, uint uid)
        {
            ReportSpam(sessionStr, emailAddress, folderName, new uint[] { uid });
        }

        /// <summary>
        /// Copies the messages into the folder of user-reported ham that the Bayesian statistics learn from.
        /// </summary>
        public void ReportHam(string sessionStr, string emailAddress, string folderName, uint[] uid)
        {
            CheckSession(sessionStr);
            SettingsCopyForBayesian(emailAddress, folderName, uid, DataManager.BayesianType1HamPath);
        }

        /// <summary>
        /// Copies the messages into the folder of user-reported spam that the Bayesian statistics learn from.
        /// </summary>
        public void ReportSpam(string sessionStr, string emailAddress, string folderName, uint[] uid)
        {
            CheckSession(sessionStr);
            SettingsCopyForBayesian(emailAddress, folderName, uid, DataManager.BayesianType1SpamPath);
        }

        private static void SettingsCopyForBayesian(string emailAddress, string folderName, uint[] uids, string path)
        {
            MailboxManager mm;
            if (!mailman.GetMailboxManager(emailAddress, out mm))
                throw new ArgumentException("User not found: " + emailAddress);
            Mailbox mailbox = mm.GetMailbox(folderName);
            if (mailbox == null)
                throw new ArgumentException("Folder not found: " + folderName);
            Directory.CreateDirectory(path);
            foreach (uint uid in uids)
            {
                MailMessage message = mailbox.GetMessage(uint.MaxValue, uid);
                if (message == null)
                    continue;
                StringBuilder sb = new StringBuilder(message.Size);
                message.FeedMessage(delegate(ref string line) { sb.Append(line).Append("\r\n"); });
                File.WriteAllText(Path.Combine(path, Guid.NewGuid().ToString("N") + ".eml"), sb.ToString());
            }
        }

        #endregion
    }
}
