using System;
using System.Collections.Generic;
using System.Reflection;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Signatures;
using ZallaLio.RemoteInterface.DataClasses;
using PriorityOverride = ZallaLio.RemoteInterface.DataClasses.PriorityOverride;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The IMail members for sending messages and for a user's own settings: forwarding,
    /// auto-response, content filters, categories, priority overrides and signatures.
    /// </summary>
    public partial class Mail
    {
        /// <summary>
        /// Sends a message to an address, a domain's users, all users or all domain admins
        /// (recipientType "email", "domain", "allusers", "alldomainadmins") on a background thread.
        /// </summary>
        public void SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html)
        {
            CheckSession(sessionStr);
            new EmailSender(html, recipientType, from, recipient, toHeader, subject, messageText);
        }

        /// <summary>
        /// Gives the recipients (same types as SendEmailToUsers) a reminder, on a background thread.
        /// </summary>
        public void SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText)
        {
            CheckSession(sessionStr);
            new ReminderSender(recipientType, recipient, subject, messageText);
        }

        /// <summary>
        /// Spools a message from the sender the user picked; with an SMTP account guid the message
        /// leaves through that account of the requesting user. When the user keeps copies of sent
        /// messages, one goes to Sent Items, flagged when marked for follow-up.
        /// </summary>
        public void SendMessage(string sessionStr, SendMessageArgs sendArgs, string messageText)
        {
            CheckSession(sessionStr);
            string extra = "";
            if (!string.IsNullOrEmpty(sendArgs.smtpAccountGuid))
                extra = string.Format("smtpAccountUserAddress: {0}\r\nsmtpAccountGuid: {1}\r\n", sendArgs.requestingUsersAddress, sendArgs.smtpAccountGuid);
            UserSettingsSpool(sendArgs.senderAddress, sendArgs.recipients, messageText, sendArgs.requestingUsersAddress, extra);
            if (sendArgs.recipients.Length == 0 || !GetUser(sendArgs.requestingUsersAddress).Settings.saveCopyAsSent)
                return;
            uint uid = SaveInSentItems(sendArgs.requestingUsersAddress, messageText);
            if (sendArgs.markForFollowUp)
                StoreMessageFlags(sessionStr, sendArgs.requestingUsersAddress, SentItemsFolder, new[] { uid }, new MessageFlagsUpdateData { IsFlagged = MessageFlagUpdateType.True });
        }

        /// <summary>
        /// Spools a message sent by the user as its own address.
        /// </summary>
        public void SendMessage(string sessionStr, string email, string[] recipientsArr, string messageText)
        {
            CheckSession(sessionStr);
            UserSettingsSpool(email, recipientsArr, messageText, email, "");
        }

        /// <summary>
        /// Spools a message of the system administrator, who has no mailbox: the message is let
        /// through as the service's own ("bypass").
        /// </summary>
        public void SendMessageForSysAdmin(string sessionStr, string fromAddress, string[] recipientsArr, string messageText)
        {
            CheckSession(sessionStr);
            UserSettingsSpool(fromAddress, recipientsArr, messageText, "bypass", "");
        }

        /// <summary>
        /// Stores the message in the user's Drafts folder (made if missing) and returns its uid.
        /// </summary>
        public uint SaveDraftMessage(string sessionStr, string emailAddress, string messageText)
        {
            CheckSession(sessionStr);
            MailboxManager mm;
            if (!mailman.GetMailboxManager(emailAddress, out mm))
                throw new ArgumentException("User not found: " + emailAddress);
            Mailbox drafts = mm.GetMailbox("Drafts");
            if (drafts == null)
            {
                mm.CreateMailbox("Drafts");
                drafts = mm.GetMailbox("Drafts");
            }
            MailStore.MessageFlags flags = MailStore.MessageFlags.Empty;
            flags.isDraft = true;
            flags.isSeen = true;
            return drafts.AddMessage(ref messageText, flags, true);
        }

        public MailboxForwardList GetForwardList(string sessionStr, string emailAddress)
        {
            CheckSession(sessionStr);
            User user = GetUser(emailAddress);
            return new MailboxForwardList(user.ForwardList, user.Settings.deleteMailOnForward, user.Settings.spamForwardOption);
        }

        public void SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardList)
        {
            CheckSession(sessionStr);
            User user = GetUser(emailAddress);
            user.ForwardList = forwardList.ForwardList ?? new string[0];
            user.Settings.deleteMailOnForward = forwardList.DeleteOnForward;
            user.Settings.spamForwardOption = forwardList.spamForwardOption;
            user.Save();
        }

        /// <summary>
        /// The categories the user files contacts, notes and tasks under.
        /// </summary>
        public string[] GetUsersCategories(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).contactCategories;
        }

        public void SetUsersCategories(string sessionStr, string email, string[] categories)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.contactCategories = categories ?? new string[0];
            user.Save();
        }

        /// <summary>
        /// The user's settings: the fields both classes hold alike are copied; sort order and
        /// header display go as their names in capitals, the mailbox limit and locked password
        /// come from the user, the whitelist splits into addresses and domains.
        /// </summary>
        public UserMailSettingsData GetUsersMailSettings(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            // The system administrator ("name@") has no mailbox: he reads (spooled messages) with the defaults.
            if (email.EndsWith("@"))
                return new UserMailSettingsData();
            User user = GetUser(email);
            MailSettings settings = user.Settings;
            UserMailSettingsData data = new UserMailSettingsData();
            foreach (FieldInfo field in typeof(UserMailSettingsData).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo storeField = typeof(MailSettings).GetField(field.Name, BindingFlags.Public | BindingFlags.Instance);
                if (storeField != null && storeField.FieldType == field.FieldType)
                    field.SetValue(data, storeField.GetValue(settings));
            }
            data.deleteOption = (global::ZallaLio.Config.DeleteOptionType)(int)settings.deleteOption;
            data.sortBy = settings.sortBy.ToString().ToUpperInvariant();
            data.headerDisplay = settings.headerDisplay.ToString().ToUpperInvariant();
            data.maxSize = user.maxMailboxSize;
            data.lockPassword = user.LockPassword;
            data.whitelistAddresses = settings.emailWhitelist.EmailAddresses;
            data.whitelistDomains = settings.emailWhitelist.Domains;
            data.UserContactInfo = ContactsConvert(user.contactInformation);
            UserThrottleToData(settings, data);
            return data;
        }

        /// <summary>
        /// Stores what GetUsersMailSettings gives; a delete option of None, or a sort order or
        /// header display the store has no value for, leaves the stored one.
        /// </summary>
        public void SetUsersMailSettings(string sessionStr, string email, UserMailSettingsData settings)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            MailSettings stored = user.Settings;
            global::ZallaLio.Config.Throttling.ThrottleSettings changedThrottle = ChangedUserThrottle(settings, stored);
            foreach (FieldInfo field in typeof(UserMailSettingsData).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo storeField = typeof(MailSettings).GetField(field.Name, BindingFlags.Public | BindingFlags.Instance);
                if (storeField != null && storeField.FieldType == field.FieldType)
                    storeField.SetValue(stored, field.GetValue(settings));
            }
            if (settings.deleteOption != global::ZallaLio.Config.DeleteOptionType.None)
                stored.deleteOption = (global::ZallaLio.Config.UserSettings.MailDeleteOptions)(int)settings.deleteOption;
            global::ZallaLio.Config.UserSettings.MessageSortingOptions sortBy;
            if (Enum.TryParse(settings.sortBy, true, out sortBy))
                stored.sortBy = sortBy;
            global::ZallaLio.Config.UserSettings.HeaderDisplayOptions headerDisplay;
            if (Enum.TryParse(settings.headerDisplay, true, out headerDisplay))
                stored.headerDisplay = headerDisplay;
            user.maxMailboxSize = settings.maxSize;
            user.LockPassword = settings.lockPassword;
            ApplyUserThrottle(changedThrottle, stored);
            List<string> whitelist = new List<string>(global::ZallaLio.Config.EmailWhiteListEntry.ToValues(settings.WhitelistAddresses));
            whitelist.AddRange(global::ZallaLio.Config.EmailWhiteListEntry.ToValues(settings.WhitelistDomains));
            stored.emailWhitelist.SetList(whitelist.ToArray());
            if (settings.UserContactInfo != null)
                user.contactInformation = ContactsConvert(settings.UserContactInfo);
            user.Save();
        }

        public PriorityOverride[] GetPriorityOverrides(string sessionStr)
        {
            CheckSession(sessionStr);
            List<PriorityOverride> list = new List<PriorityOverride>();
            foreach (MailStore.PriorityOverride po in mailman.PriorityOverrides.PriorityOverrides)
                list.Add(new PriorityOverride(po.address, po.priority, po.description));
            return list.ToArray();
        }

        /// <summary>
        /// The override of the address, or null.
        /// </summary>
        public PriorityOverride GetPriorityOverride(string sessionStr, string address)
        {
            CheckSession(sessionStr);
            MailStore.PriorityOverride po = mailman.PriorityOverrides.GetPriorityOverride(address);
            return po == null ? null : new PriorityOverride(po.address, po.priority, po.description);
        }

        public void AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride)
        {
            CheckSession(sessionStr);
            mailman.PriorityOverrides.AddPriorityOverride(new MailStore.PriorityOverride(priorityOverride.address, priorityOverride.priority, priorityOverride.description));
            mailman.SavePriorityOverrides();
        }

        public void UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride)
        {
            CheckSession(sessionStr);
            mailman.PriorityOverrides.UpdatePriorityOverride(new MailStore.PriorityOverride(priorityOverride.address, priorityOverride.priority, priorityOverride.description));
            mailman.SavePriorityOverrides();
        }

        public void RemovePriorityOverride(string sessionStr, string address)
        {
            CheckSession(sessionStr);
            mailman.PriorityOverrides.RemovePriorityOverride(address);
            mailman.SavePriorityOverrides();
        }

        public ContentFilterGroup[] GetUserContentFilters(string sessionStr, string emailAddress)
        {
            CheckSession(sessionStr);
            return GetUser(emailAddress).Settings.contentFilterGroups;
        }

        public void SetUserContentFilters(string sessionStr, string emailAddress, ContentFilterGroup[] filterGroups)
        {
            CheckSession(sessionStr);
            User user = GetUser(emailAddress);
            user.Settings.contentFilterGroups = filterGroups ?? new ContentFilterGroup[0];
            user.Save();
        }

        /// <summary>
        /// The user's auto-response; the store keeps no active date range, so that stays off.
        /// </summary>
        public global::ZallaLio.Config.UserSettings.AutoResponder GetUsersAutoResponseSettings(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            AutoResponder ar = user.Settings.autoResponder;
            return new global::ZallaLio.Config.UserSettings.AutoResponder(user.Settings.useAutoResponse, ar.subject, ar.body, ar.ishtml, ar.restriction) { autoRespondOnDirectMailOnly = user.Settings.autoRespondOnDirectMailOnly };
        }

        public void SetUsersAutoResponseSettings(string sessionStr, string email, global::ZallaLio.Config.UserSettings.AutoResponder responseData)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            AutoResponder ar = new AutoResponder();
            ar.name = user.Settings.autoResponder.name;
            ar.subject = responseData.Subject;
            ar.body = responseData.Body;
            ar.ishtml = responseData.IsHTML;
            ar.restriction = responseData.Restriction;
            user.Settings.autoResponder = ar;
            user.Settings.useAutoResponse = responseData.Enabled;
            user.Settings.autoRespondOnDirectMailOnly = responseData.autoRespondOnDirectMailOnly;
            user.Save();
        }

        public SignatureConfig[] GetDomainSignatures(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return GetDomain(domainName).settings.signatureCollection.Signatures;
        }

        /// <summary>
        /// The domain's signature of that guid, or null.
        /// </summary>
        public SignatureConfig GetDomainSignature(string sessionStr, string domainName, string guid)
        {
            CheckSession(sessionStr);
            return GetDomain(domainName).settings.signatureCollection.GetSignature(guid);
        }

        public void AddDomainSignature(string sessionStr, string domainName, SignatureConfig signature)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.settings.signatureCollection.AddSignature(signature);
            domain.SaveSettings();
        }

        public void UpdateDomainSignature(string sessionStr, string domainName, SignatureConfig signature)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.settings.signatureCollection.UpdateSignature(signature);
            domain.SaveSettings();
        }

        public void RemoveDomainSignature(string sessionStr, string domainName, string signatureGuid)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.settings.signatureCollection.RemoveSignature(signatureGuid);
            domain.SaveSettings();
        }

        public SignatureMap[] GetDomainSignatureMappings(string sessionStr, string domainName)
        {
            CheckSession(sessionStr);
            return GetDomain(domainName).settings.signatureMappings;
        }

        public void SetDomainSignatureMappings(string sessionStr, string domainName, SignatureMap[] signatureMappings)
        {
            CheckSession(sessionStr);
            Domain domain = GetDomain(domainName);
            domain.settings.signatureMappings = signatureMappings ?? new SignatureMap[0];
            domain.SaveSettings();
        }

        public SignatureConfig[] GetUsersSignatures(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).signatureCollection.Signatures;
        }

        /// <summary>
        /// The user's signature of that guid, or null.
        /// </summary>
        public SignatureConfig GetUsersSignature(string sessionStr, string email, string guid)
        {
            CheckSession(sessionStr);
            return GetUser(email).signatureCollection.GetSignature(guid);
        }

        public void AddUserSignature(string sessionStr, string email, SignatureConfig signature)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.signatureCollection.AddSignature(signature);
            user.Save();
        }

        public void UpdateUserSignature(string sessionStr, string email, SignatureConfig signature)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.signatureCollection.UpdateSignature(signature);
            user.Save();
        }

        public void RemoveUsersSignature(string sessionStr, string email, string signatureGuid)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.signatureCollection.RemoveSignature(signatureGuid);
            user.Save();
        }

        public SignatureMap[] GetUserSignatureMappings(string sessionStr, string emailAddress)
        {
            CheckSession(sessionStr);
            return GetUser(emailAddress).signatureMappings;
        }

        public void SetUserSignatureMappings(string sessionStr, string emailAddress, SignatureMap[] signatureMappings)
        {
            CheckSession(sessionStr);
            User user = GetUser(emailAddress);
            user.signatureMappings = signatureMappings ?? new SignatureMap[0];
            user.Save();
        }


        /// <summary>
        /// Writes the message and then its header file into the spool, the way EventHelper does;
        /// extraHeader holds further "key: value" header lines. No recipients: nothing is spooled.
        /// </summary>
        private static void UserSettingsSpool(string returnPath, string[] recipients, string messageText, string authUser, string extraHeader)
        {
            if (recipients == null || recipients.Length == 0)
                return;
            string spoolPath = new SpoolManager().NextPath;
            string baseName = System.IO.Path.Combine(spoolPath, mailman.GetUniqueSpoolFileName());
            string header = string.Format("Written\r\n{0}\r\n{1}\r\nauth: {2}\r\n{3}", returnPath, string.Join(",", recipients), authUser, extraHeader);
            EventHelper.WriteToSpool(baseName + ".eml", ref messageText);
            EventHelper.WriteToSpool(baseName + ".hdr", ref header);
        }
    }
}
