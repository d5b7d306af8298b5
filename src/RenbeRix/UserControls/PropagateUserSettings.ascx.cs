/*
 * Pushes stored default user settings out to users, either system-wide by domain or to the users
 * of the administrator's own domain. A setup method fills drpPropagateSelect with targets and
 * labels each setting checkbox with the default value it would send. SetupSystemForm pairs with
 * PropagateToDomain, and SetupDomainForm pairs with PropagateToUser. On submit, the matching
 * propagate method reads the defaults again, adds one update for each checked setting box, and
 * sends them all in a single remote call; it returns false if anything throws. The checkboxes are
 * the shared state: Visible, set during setup and in Page_Load, decides what can be picked, and
 * Checked decides what is sent.
 */
using System;
using EvbeDex.HyperControls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;

using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Throttling;
using ZallaLio.Config.Security;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.Common.TimeZone;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenbeRix.UserControls
{
    using Strings = RenbeRix.HelperClasses.Strings;
    using UserControls = RenbeRix.HelperClasses.Strings.UserControls;

    /// <summary>
    /// The protected fields below are page controls bound from the markup by ID. This code-behind
    /// only sets their Text, Visible and Items, and reads Checked and SelectedValue, so the same
    /// fields serve both setup modes.
    /// </summary>
    public class PropagateUserSettings : System.Web.UI.UserControl
    {
        protected HyperMultiPage MP1;
        /// <summary>
        /// Page views and settings containers group the checkboxes for display only. No method here
        /// reads them, so moving a checkbox between pages does not change what is propagated.
        /// </summary>
        protected HyperPageView pvUserSelection;
        /// <summary>
        /// Its selected value is passed to the remote update call as the target. SetupSystemForm
        /// fills it with "*" or a domain name, and SetupDomainForm fills it with "*@" plus the
        /// domain or a single user address.
        /// </summary>
        protected DropDownSetting drpPropagateSelect;
        /// <summary>
        /// This box and chkChangeDomUserDefaults set the update scope on the system form through
        /// DetermineType and ValidateSystemForm. SetupDomainForm hides both, and PropagateToUser
        /// never reads them.
        /// </summary>
        protected CheckBoxSetting chkChangeUserSettings;
        protected CheckBoxSetting chkChangeDomUserDefaults;
        protected HyperPageView pvUserInformation;
        /// <summary>
        /// The authentication type and Windows domain boxes are shown only on the domain form.
        /// SetupSystemForm hides them, and SetupDomainForm shows them again before its switch may
        /// hide chkAuthDomain.
        /// </summary>
        protected CheckBoxSetting chkAuthType;
        protected CheckBoxSetting chkAuthDomain;
        /// <summary>
        /// Each setting box works the same way: its Text shows the current default, built by a
        /// CreateSetting helper, and its Checked state decides whether that field's default is
        /// added to the update list.
        /// </summary>
        protected CheckBoxSetting chkTimeZone;
        protected CheckBoxSetting chkMailboxSizeLimit;
        protected CheckBoxSetting chkDisablePasswordChanges;
        protected CheckBoxSetting chkEnablePOPRetrieval;
        protected CheckBoxSetting chkEnableIMAPRetrieval;
        protected CheckBoxSetting chkEnableSmtpAccounts;
        protected CheckBoxSetting chkDisableGreylisting;
        protected CheckBoxSetting chkEnableDomainKeys;
        protected CheckBoxSetting chkCalendarAutoClean;
        protected HyperPageView pvDisplaySettings;
        protected SettingsContainer SettingsContainer1;
        protected CheckBoxSetting chkInitialPageLogin;
        protected CheckBoxSetting chkDisplayFormat;
        protected CheckBoxSetting chkSortMessagesBy;
        protected CheckBoxSetting chkSortMessageOrder;
        protected CheckBoxSetting chkDeleteAction;
        protected CheckBoxSetting chkPreviewPane;
        protected CheckBoxSetting chkPreviewRight;
        protected CheckBoxSetting chkAutoMarkAsRead;
        protected CheckBoxSetting chkBlockImages;
        protected CheckBoxSetting chkEnableAutoPopupReminder;
        protected CheckBoxSetting chkDisableRemindersAppts;
        protected CheckBoxSetting chkEnableSounds;
        protected CheckBoxSetting chkEnableToasts;
        protected CheckBoxSetting chkMarkPOP3DownloadsAsRead;
        protected CheckBoxSetting chkMarkSpamAsRead;
        protected CheckBoxSetting chkShowLinksWhenPrinting;
        protected HyperPageView pvComposeSettings;
        protected SettingsContainer SettingsContainer2;
        protected CheckBoxSetting chkComposeFormat;
        protected CheckBoxSetting chkComposeFont;
        protected CheckBoxSetting chkComposeFontSize;
        protected CheckBoxSetting chkTextEncoding;
        protected CheckBoxSetting chkSpellCheckDictionary;
        protected CheckBoxSetting chkForwardingMethod;
        protected CheckBoxSetting chkAutoSaveFreq;
        protected CheckBoxSetting chkReplyHeader;
        protected CheckBoxSetting chkReplyTextIndicator;
        protected CheckBoxSetting chkIncludePreviousReply;
        protected CheckBoxSetting chkEnableSentItems;
        protected CheckBoxSetting chkEnableReadReceiptsDflt;
        protected CheckBoxSetting chkAutoTrust;
        protected CheckBoxSetting chkDisableXOrig;
        protected CheckBoxSetting chkWarnCommon;
        protected CheckBoxSetting chkSpellcheck;
        protected HyperPageView pvForwarding;
        protected SettingsContainer SettingsContainer3;
        protected CheckBoxSetting chkForwardingAddress;
        protected CheckBoxSetting chkEnableDeletionForward;
        protected HyperPageView pvThrottling;
        protected SettingsContainer SettingsContainer4;
        /// <summary>
        /// The throttling limits are shown as raw numbers, while the two action boxes are labelled
        /// through GetThrottlingText and sent as the enum's integer value.
        /// </summary>
        protected CheckBoxSetting chkMaxMessagesPerHour;
        protected CheckBoxSetting chkThrottlingActionMessage;
        protected CheckBoxSetting chkMaxSmtpOutBandwidthPerHour;
        protected CheckBoxSetting chkThrottlingActionBandwidth;
        protected HyperPageView pvPlusAddressing;
        protected SettingsContainer SettingsContainer5;
        protected CheckBoxSetting chkPlusAddressAction;
        protected CheckBoxSetting chkEnablePlusAddress;
        protected HyperPageView pvServiceControl;
        protected SettingsContainer SettingsContainer7;
        /// <summary>
        /// Each service box reflects one bit of the ServiceAccessMap flags value. On submit it is
        /// sent as a separate boolean field, not as the combined map.
        /// </summary>
        protected CheckBoxSetting chkEnablePop;
        protected CheckBoxSetting chkEnableImap;
        protected CheckBoxSetting chkEnableIncomingSmtp;
        protected CheckBoxSetting chkEnableOutgoingSmtp;
        protected CheckBoxSetting chkEnableWebmail;
        protected CheckBoxSetting chkEnableXmpp;

        /// <summary>
        /// Looks up a global resource by the exact key given, with no type-name prefix.
        /// CreateSettingInitialLogin uses it for the inbox label, and CreateSettingTextEncoding
        /// uses it for code-page names.
        /// </summary>
        public string GlobalString(string ID)
        {
            return ResourceManager.GetGlobalResourceString(ID);
        }

        /// <summary>
        /// Same as GetResourceString: the key is prefixed with this control's type name, unlike
        /// GlobalString.
        /// </summary>
        protected string PageString(string ID)
        {
            return GetResourceString(ID);
        }

        /// <summary>
        /// Builds the resource key from the base type name without the "RenbeRix." prefix. For
        /// example, base type RenbeRix.UserControls.PropagateUserSettings with ID "X" gives the key
        /// "UserControls.PropagateUserSettings_X". BaseType is used because ASP.NET runs a
        /// generated subclass of this code-behind.
        /// </summary>
        protected string GetResourceString(string ID)
        {
            // Only this exact prefix is removed. A type outside the RenbeRix namespace keeps its
            // full name in the key.
            string BaseNS = "RenbeRix.";
            string TypeName = this.GetType().BaseType.ToString();

            if (TypeName.StartsWith(BaseNS))
                TypeName = TypeName.Substring(BaseNS.Length);

            // The key and the prefix are joined with "_". For example, ID "Title" becomes
            // "UserControls.PropagateUserSettings_Title", and the prefix up to and including the
            // underscore is passed as the second argument.
            return ResourceManager.GetGlobalResourceString(TypeName + "_" + ID, TypeName + "_");
        }

        #region Public Properties

        /// <summary>Controls the tab strip for this control</summary>
        public HyperTabStrip TabStrip { get; set; }

        #endregion

        /// <summary>
        /// Read from the licensing details on every access and not cached, so a licence change is
        /// picked up on the next page load.
        /// </summary>
        private static bool HasEnterpriseFunctionality
        {
            get
            {
                return LicensingHelper.Details.HasEnterpriseFunctionality;
            }
        }

        /// <summary>
        /// Runs on every load, postbacks included, so the XMPP box's visibility is set again before
        /// a propagate method reads its Checked state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The XMPP option is hidden without enterprise licensing. A hidden checkbox stays
            // unchecked, so the propagate methods then send no XMPP update.
            chkEnableXmpp.Visible = PropagateUserSettings.HasEnterpriseFunctionality;
        }

        /// <summary>Setups up the system form with items needed for it</summary> 
        public void SetupSystemForm()
        {
            // Compose the list of domains that we can propagate to
            DomainData[] domData = RemoteWrapper.ListDomains(Global.CurrentUser);

            // "*" is the value for all domains and is passed straight through as the propagation
            // target. Domain names are sorted so the list order does not depend on the server.
            drpPropagateSelect.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.AllDomains, "*"));
            // Only the domain names are kept, so the list shows names and not any other domain
            // data. An empty domain array leaves just the all-domains entry.
            List<string> domains = domData.Select(domain => domain.Name).ToList();
            // List.Sort with no comparer uses the default string comparer. The order therefore
            // follows culture-aware string comparison.
            domains.Sort();

            foreach (string dom in domains)
            {
                // Adding a plain string makes it both the item text and the item value, so the
                // selected domain name itself becomes the propagation target.
                drpPropagateSelect.Items.Add(dom);
            }

            // Authentication type and Windows domain cannot be set system-wide. Hiding them keeps
            // them unchecked, so PropagateToDomain adds no AuthType or WindowsDomainName updates
            // from this form.
            chkAuthType.Visible = false;
            chkAuthDomain.Visible = false;      // not supported for System Wide          

            // Both scope boxes stay visible on this form. Their text is set here, and at submit
            // DetermineType turns their Checked states into the update scope.
            chkChangeDomUserDefaults.Text = Strings.UserControls.PropagateUserSettings.ChangeDomUserDefaults;        // changes defaults of each domain

            chkChangeUserSettings.Text = Strings.UserControls.PropagateUserSettings.ChangeUserSettings;        // changes client settings of each user

            // get the default user settings for the new user
            GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            // CalendarAutoClean uses -2 for "use domain setting" and -1 for "never". Any other
            // value is a month count; for example 6 shows "6 Months".
            switch (globalMailSettings.UserDefaultSettings.CalendarAutoClean)
            {
                // The same three-way mapping appears again in SetupDomainForm for the new-user
                // defaults, so a change to the sentinel values has to be made in both places.
                case -2:
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, GlobalStrings.UseDomainSetting);
                    break;
                case -1:
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, GlobalStrings.Never);
                    break;
                default:
                    // Any value other than the two sentinels is printed as a plain number before
                    // the months label, so 0 shows as "0 Months".
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, globalMailSettings.UserDefaultSettings.CalendarAutoClean + " " + GlobalStrings.Months);
                    break;
            }

            // The index is resolved against the imported time-zone list by CreateSettingTimeZone.
            // The raw index itself is what PropagateToDomain sends.
            chkTimeZone.Text = CreateSettingTimeZone(UserControls.UserSettings.TimeZone, globalMailSettings.UserDefaultSettings.TimeZoneIndex);

            // The size is shown as the raw number, and the zero-means-unlimited note is appended
            // to the label text rather than to the value.
            chkMailboxSizeLimit.Text = CreateSettingString2(UserControls.UserSettings.MailboxSize + " " + GlobalStrings.ZeroIsUnlimited, globalMailSettings.UserDefaultSettings.MailboxSize);

            // A bool argument selects the bool overload of CreateSettingString2, so this label
            // reads Yes or No instead of True or False.
            chkDisablePasswordChanges.Text = CreateSettingString2(UserControls.UserSettings.LockPassword, globalMailSettings.UserDefaultSettings.LockPassword);

            // These three retrieval flags come from the global user defaults and are always shown
            // here. SetupDomainForm, by contrast, hides each one that the domain does not allow.
            chkEnablePOPRetrieval.Text = CreateSettingString2(GlobalStrings.POPRetrieval, globalMailSettings.UserDefaultSettings.UserEnablePopRetrieval);
            chkEnableIMAPRetrieval.Text = CreateSettingString2(GlobalStrings.IMAPRetrieval, globalMailSettings.UserDefaultSettings.UserEnableImapRetrieval);
            chkEnableSmtpAccounts.Text = CreateSettingString2(GlobalStrings.SmtpAccounts, globalMailSettings.UserDefaultSettings.UserEnableSmtpAccounts);

            // The greylisting override is offered only while greylisting is enabled globally.
            // Otherwise the checkbox is hidden and can never add an update.
            if (globalMailSettings.GreyList.Enabled)
                chkDisableGreylisting.Text = CreateSettingString2(GlobalStrings.DisableGreylisting, globalMailSettings.UserDefaultSettings.DisableGreylisting);
            else
                chkDisableGreylisting.Visible = false;

            // Domain key signing is shown unconditionally on both forms, with no gate on any
            // global or domain setting.
            chkEnableDomainKeys.Text = CreateSettingString2(UserControls.UserSettings.UseDomainKeys, globalMailSettings.UserDefaultSettings.EnableDomainKeySigning);

            // client settings
            // --> General settings
            chkInitialPageLogin.Text = CreateSettingInitialLogin(UserControls.UserSettings.StartupPage, globalMailSettings.UserDefaultSettings.StartupPage);
            // The same display-format helper labels both reading format and compose format, so
            // both accept only "plain" or "html" and show NA for anything else.
            chkDisplayFormat.Text = CreateSettingDisplayFormat(UserControls.UserSettings.DisplayMessagesAs, globalMailSettings.UserDefaultSettings.ViewMessagesAs);
            // The sort field is a string matched against a fixed set of names in
            // CreateSettingSortBy. An unknown field name shows NA but is still sent unchanged when
            // checked.
            chkSortMessagesBy.Text = CreateSettingSortBy(UserControls.UserSettings.SortMessagesBy, globalMailSettings.UserDefaultSettings.SortBy);

            // Sort order is a separate boolean from the sort field, so the two can be propagated
            // independently.
            chkSortMessageOrder.Text = CreateSettingString2(Strings.UserControls.PropagateUserSettings.PropSortMessagesDesc, globalMailSettings.UserDefaultSettings.SortDescending);

            // Delete option is an enum. It is labelled here by name through
            // CreateSettingDeleteAction, and sent as its ToString text on submit.
            chkDeleteAction.Text = CreateSettingDeleteAction(UserControls.UserSettings.DeletedMessages, globalMailSettings.UserDefaultSettings.DeleteOption);

            // The three preview settings are independent flags. Showing the pane on the right is
            // propagated even when the preview pane itself is not.
            chkPreviewPane.Text = CreateSettingString2(UserControls.UserSettings.PreviewPane, globalMailSettings.UserDefaultSettings.PreviewUsePreview);
            chkPreviewRight.Text = CreateSettingString2(UserControls.UserSettings.PreviewPaneRight, globalMailSettings.UserDefaultSettings.PreviewOnRight);
            chkAutoMarkAsRead.Text = CreateSettingString2(UserControls.UserSettings.PreviewAutoMarkAsRead, globalMailSettings.UserDefaultSettings.PreviewAutoMarkAsRead);

            // Plain flags from here to the compose section each go through the bool overload and
            // show Yes or No.
            chkBlockImages.Text = CreateSettingString2(UserControls.UserSettings.BlockImages, globalMailSettings.UserDefaultSettings.BlockImages);

            chkEnableAutoPopupReminder.Text = CreateSettingString2(UserControls.UserSettings.AutoPopupReminders, globalMailSettings.UserDefaultSettings.AutoPopupReminders);

            chkDisableRemindersAppts.Text = CreateSettingString2(UserControls.UserSettings.DisableReminders, globalMailSettings.UserDefaultSettings.DisableReminders);

            chkEnableSounds.Text = CreateSettingString2(UserControls.UserSettings.EnableSounds, globalMailSettings.UserDefaultSettings.EnableSounds);
            chkEnableToasts.Text = CreateSettingString2(UserControls.UserSettings.EnableToasts, globalMailSettings.UserDefaultSettings.EnableToasts);
            chkMarkPOP3DownloadsAsRead.Text = CreateSettingString2(UserControls.UserSettings.AutoMarkPOP3DownloadsAsRead, globalMailSettings.UserDefaultSettings.MarkPOP3DownloadsAsRead);
            chkMarkSpamAsRead.Text = CreateSettingString2(UserControls.UserSettings.AutoMarkSpamAsRead, globalMailSettings.UserDefaultSettings.MarkSpamAsRead);
            chkShowLinksWhenPrinting.Text = CreateSettingString2(UserControls.UserSettings.ShowLinksWhenPrinting, globalMailSettings.UserDefaultSettings.ShowLinksWhenPrinting);

            // --> Compose settings
            chkComposeFormat.Text = CreateSettingDisplayFormat(UserControls.UserSettings.ComposeAs, globalMailSettings.UserDefaultSettings.ComposeMethod);
            // Font and font size are shown as the raw stored values through the object overload,
            // with no mapping to display names.
            chkComposeFont.Text = CreateSettingString2(UserControls.UserSettings.ComposeFont, globalMailSettings.UserDefaultSettings.ComposeFont);
            chkComposeFontSize.Text = CreateSettingString2(UserControls.UserSettings.ComposeFontSize, globalMailSettings.UserDefaultSettings.ComposeFontSize);
            // The encoding is an integer code page. CreateSettingTextEncoding turns it into a
            // localized name, or NA if the code page is not available.
            chkTextEncoding.Text = CreateSettingTextEncoding(UserControls.UserSettings.TextEncoding, globalMailSettings.UserDefaultSettings.TextEncoding);
            // The dictionary is a culture name. An empty name is shown as following the user's
            // language setting.
            chkSpellCheckDictionary.Text = CreateSettingSettingSpellCheck(UserControls.UserSettings.SpellCheckDictionary, globalMailSettings.UserDefaultSettings.DictionaryLanguage);
            chkForwardingMethod.Text = CreateSettingForwardMethod(UserControls.UserSettings.ForwardingMethod, globalMailSettings.UserDefaultSettings.ForwardAs);
            // The autosave interval is in milliseconds and only a few intervals get a label. Other
            // values show None even when they are non-zero.
            chkAutoSaveFreq.Text = CreateSettingAutoFreq(UserControls.UserSettings.AutoSaveDraft, globalMailSettings.UserDefaultSettings.AutoSaveDraftTime);
            chkReplyHeader.Text = CreateSettingReplyHeader(UserControls.UserSettings.ReplyHeaderType, globalMailSettings.UserDefaultSettings.HeaderDisplay);
            // Reply indicator, embed replies and the remaining compose flags are shown directly,
            // with no translation beyond Yes or No for booleans.
            chkReplyTextIndicator.Text = CreateSettingString2(UserControls.UserSettings.ReplyIndicator, globalMailSettings.UserDefaultSettings.ReplyMessageIndicator);
            chkIncludePreviousReply.Text = CreateSettingString2(UserControls.UserSettings.EmbedReplies, globalMailSettings.UserDefaultSettings.EmbedReplies);
            chkEnableSentItems.Text = CreateSettingString2(UserControls.UserSettings.SaveSentItems, globalMailSettings.UserDefaultSettings.SaveCopyAsSent);
            chkEnableReadReceiptsDflt.Text = CreateSettingString2(UserControls.UserSettings.RequestReceipt, globalMailSettings.UserDefaultSettings.RequestReceipts);
            chkAutoTrust.Text = CreateSettingString2(UserControls.UserSettings.AutoTrust, globalMailSettings.UserDefaultSettings.AutoTrustRecipients);
            chkDisableXOrig.Text = CreateSettingString2(UserControls.UserSettings.ExcludeXOrig, globalMailSettings.UserDefaultSettings.disableXOrig);
            chkWarnCommon.Text = CreateSettingString2(UserControls.UserSettings.WarnCommonMistakes, globalMailSettings.UserDefaultSettings.WarnIfCommonMistakes);
            chkSpellcheck.Text = CreateSettingString2(UserControls.UserSettings.Spellcheck, globalMailSettings.UserDefaultSettings.SpellcheckOnSend);

            //--> Forwards
            chkForwardingAddress.Text = CreateSettingForwardingAddress(UserControls.UserSettings.ForwardingAddress, globalMailSettings.UserDefaultSettings.ForwardingAddress);
            chkEnableDeletionForward.Text = CreateSettingString2(UserControls.UserSettings.DeleteMessageOnForward, globalMailSettings.UserDefaultSettings.DeleteMailOnForward);

            //--> Throttling
            chkMaxMessagesPerHour.Text = CreateSettingString2(GlobalStrings.MaxMessagesSentPerHour, globalMailSettings.UserDefaultSettings.ThrottleSettings.messagesPerHour);
            chkMaxSmtpOutBandwidthPerHour.Text = CreateSettingString2(GlobalStrings.BandwidthPerHour, globalMailSettings.UserDefaultSettings.ThrottleSettings.bandwidthPerHour);
            // Each throttling action enum goes through GetThrottlingText first, so the object
            // overload receives an already-localized string.
            chkThrottlingActionBandwidth.Text = CreateSettingString2(GlobalStrings.BandwidthThrottlingAction, GetThrottlingText(globalMailSettings.UserDefaultSettings.ThrottleSettings.bandwidthAction));
            chkThrottlingActionMessage.Text = CreateSettingString2(GlobalStrings.MessageThrottlingAction, GetThrottlingText(globalMailSettings.UserDefaultSettings.ThrottleSettings.messagesAction));

            //--> Plus Addressing
            chkPlusAddressAction.Text = CreateSettingPlusAction(Strings.UserControls.PropagateUserSettings.PropPlusAddressAction, globalMailSettings.UserDefaultSettings.PlusAddressingFolder);
            chkEnablePlusAddress.Text = CreateSettingString2(UserControls.UserSettings.PlusEnabled, globalMailSettings.UserDefaultSettings.PlusAddressingEnable);

            //--> Service Access
            chkEnablePop.Text = CreateSettingString2(Strings.ServiceAccess.Pop_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.POPAccess));
            chkEnableImap.Text = CreateSettingString2(Strings.ServiceAccess.Imap_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.IMAPAccess));
            chkEnableOutgoingSmtp.Text = CreateSettingString2(Strings.ServiceAccess.OutgoingSmtp_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.OutgoingSMTPAccess));
            chkEnableIncomingSmtp.Text = CreateSettingString2(Strings.ServiceAccess.IncomingSmtp_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.IncomingSMTPAccess));
            chkEnableWebmail.Text = CreateSettingString2(Strings.ServiceAccess.WebMail_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.WebmailAccess));
            // The XMPP label is set even when Page_Load has hidden the box for lack of enterprise
            // licensing, so the text is ready if the box is shown.
            chkEnableXmpp.Text = CreateSettingString2(Strings.ServiceAccess.Xmpp_Permission, ContainsMappedService(globalMailSettings.UserDefaultSettings.ServiceAccessMap, UserServicePermissions.XmppAccess));
        }

        /// <summary>
        /// Only Reject and Delay have their own labels. Every other value, including one outside
        /// the declared enum members, shows the None label.
        /// </summary>
        private string GetThrottlingText(ThrottlingActions throttlingActions)
        {
            switch (throttlingActions)
            {
                case ThrottlingActions.Reject:
                    return GlobalStrings.ThrottlingActionReject;
                case ThrottlingActions.Delay:
                    return GlobalStrings.ThrottlingActionDelay;
                default:
                    return GlobalStrings.ThrottlingActionNone;
            }
        }

        /// <summary>
        /// All bits of toCheck must be set. For a single-flag value this is the same as testing
        /// that one bit.
        /// </summary>
        private bool ContainsMappedService(UserServicePermissions permissions, UserServicePermissions toCheck)
        {
            // For example, a map with POP and IMAP set, checked against IMAP, masks down to IMAP
            // and returns true. A toCheck of zero masks to zero and returns true for any map.
            return (permissions & toCheck) == toCheck;
        }

        /// <summary>Setups up the domain form with items needed for it</summary>
        public void SetupDomainForm()
        {
            // Used to determine domain-specific settings
            string selectedDomain = Global.CurrentUser.Domain;
            // The domain settings decide which retrieval options and which greylisting override
            // are offered to this domain's users.
            DomainSettingsData domSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, selectedDomain);

            // Compose the list of users in the selected domain
            UserData[] users = RemoteWrapper.ListUsers(Global.CurrentUser, selectedDomain);

            // "*@domain" selects every user in the current domain. The individual addresses follow
            // in sorted order.
            drpPropagateSelect.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalStrings.AllUsers, "*@" + selectedDomain));

            // Only email addresses are kept and then sorted with the default string comparer. An
            // empty user list leaves just the all-users entry.
            List<string> emails = users.Select(user => user.EmailAddress).ToList();
            emails.Sort();

            foreach (string email in emails)
            {
                // Each address is both the text and the value of its item, so picking one user
                // sends that address as the target to UpdateUserSettings.
                drpPropagateSelect.Items.Add(email);
            }

            // determines what admin levels to enable
            chkChangeDomUserDefaults.Visible = false;       // Only propgating to user(s), so these options are not available
            // With the scope boxes hidden, PropagateToUser does not use DetermineType, and
            // ValidateSystemForm is not part of this flow.
            chkChangeUserSettings.Visible = false;          // Only propgating to user(s); so these options are not available

            // get the default user settings for the new user
            ZallaLio.RemoteInterface.DataClasses.UserSettings defaults = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, selectedDomain);

            // Shown explicitly here because SetupSystemForm hides them. The switch below may hide
            // chkAuthDomain again.
            chkAuthType.Visible = true;
            chkAuthDomain.Visible = true;
            // Only Windows-domain authentication shows the domain-name option. Every other type is
            // shown as the product's own authentication and hides it, which keeps
            // WindowsDomainName from being sent.
            switch (defaults.AuthType)
            {
                // The product's own authentication has no Windows domain to show, so only the auth
                // type label is kept.
                case AuthenticationType.SM:
                    chkAuthType.Text = CreateSettingString2(GlobalStrings.AuthMode, GlobalStrings.ProductName_Short);
                    chkAuthDomain.Visible = false;
                    break;
                // Only this case fills in the domain label, using the stored Windows domain name
                // from the defaults.
                case AuthenticationType.WindowsDomain:
                    chkAuthType.Text = CreateSettingString2(GlobalStrings.AuthMode, GlobalStrings.ActiveDirectory);
                    chkAuthDomain.Text = CreateSettingString2(GlobalStrings.Domain, defaults.WindowsDomainName);
                    break;
                // Any authentication type not listed above is labelled as the product's own
                // authentication and treated like the SM case.
                default:
                    chkAuthType.Text = CreateSettingString2(GlobalStrings.AuthMode, GlobalStrings.ProductName_Short);
                    chkAuthDomain.Visible = false;
                    break;
            }

            // Uses the same sentinel values as the system form, but reads the
            // defaultCalendarAutoClean field of the per-domain defaults.
            switch (defaults.defaultCalendarAutoClean)
            {
                case -2:
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, GlobalStrings.UseDomainSetting);
                    break;
                case -1:
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, GlobalStrings.Never);
                    break;
                default:
                    chkCalendarAutoClean.Text = CreateSettingString2(GlobalStrings.CalendarAutoClean, defaults.defaultCalendarAutoClean + " " + GlobalStrings.Months);
                    break;
            }

            // The time zone, mailbox size and password lock are labelled exactly as on the system
            // form, but from the domain's new-user defaults.
            chkTimeZone.Text = CreateSettingTimeZone(UserControls.UserSettings.TimeZone, defaults.TimeZoneIndex);
            chkMailboxSizeLimit.Text = CreateSettingString2(UserControls.UserSettings.MailboxSize + " " + GlobalStrings.ZeroIsUnlimited, defaults.MailboxSize);
            chkDisablePasswordChanges.Text = CreateSettingString2(UserControls.UserSettings.LockPassword, defaults.LockPassword);

            // Each retrieval option is shown only when the domain allows it. Hidden options stay
            // unchecked, so the matching update is never sent.
            if (domSettings.EnablePopRetrieval)
                chkEnablePOPRetrieval.Text = CreateSettingString2(GlobalStrings.POPRetrieval, defaults.EnablePopRetrieval);
            else
                chkEnablePOPRetrieval.Visible = false;

            // IMAP retrieval follows the same gate as POP above, checked against the domain's own
            // flag.
            if (domSettings.EnableImapRetrieval)
                chkEnableIMAPRetrieval.Text = CreateSettingString2(GlobalStrings.IMAPRetrieval, defaults.EnableImapRetrieval);
            else
                chkEnableIMAPRetrieval.Visible = false;

            // SMTP accounts follow the same gate, using the domain's EnableSmtpAccounts flag.
            if (domSettings.EnableSmtpAccounts)
                chkEnableSmtpAccounts.Text = CreateSettingString2(GlobalStrings.SmtpAccounts, defaults.EnableSmtpAccounts);
            else
                chkEnableSmtpAccounts.Visible = false;

            // The greylisting override appears only when users may override greylisting globally
            // and the domain does not already bypass it. This makes one more remote call for
            // global settings.
            if (RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).GreyList.UserOverrideEnabled && !domSettings.BypassGreyListing)
                chkDisableGreylisting.Text = CreateSettingString2(GlobalStrings.DisableGreylisting, defaults.DisableGreylisting);
            else
                chkDisableGreylisting.Visible = false;

            // From here on, the labels mirror the system form field by field, but are read from
            // the domain defaults object instead.
            chkEnableDomainKeys.Text = CreateSettingString2(UserControls.UserSettings.UseDomainKeys, defaults.EnableDomainKeySigning);

            // client settings
            // --> General settings
            chkInitialPageLogin.Text = CreateSettingInitialLogin(UserControls.UserSettings.StartupPage, defaults.StartupPage);
            // Display, sort and delete labels use the same helpers as the system form, so the
            // accepted values and the NA fallbacks are identical.
            chkDisplayFormat.Text = CreateSettingDisplayFormat(UserControls.UserSettings.DisplayMessagesAs, defaults.ViewMessagesAs);
            chkSortMessagesBy.Text = CreateSettingSortBy(UserControls.UserSettings.SortMessagesBy, defaults.SortBy);
            chkSortMessageOrder.Text = CreateSettingString2(Strings.UserControls.PropagateUserSettings.PropSortMessagesDesc, defaults.SortDescending);
            chkDeleteAction.Text = CreateSettingDeleteAction(UserControls.UserSettings.DeletedMessages, defaults.DeleteOption);

            chkPreviewPane.Text = CreateSettingString2(UserControls.UserSettings.PreviewPane, defaults.PreviewUsePreview);
            chkPreviewRight.Text = CreateSettingString2(UserControls.UserSettings.PreviewPaneRight, defaults.PreviewOnRight);
            chkAutoMarkAsRead.Text = CreateSettingString2(UserControls.UserSettings.PreviewAutoMarkAsRead, defaults.PreviewAutoMarkAsRead);

            chkBlockImages.Text = CreateSettingString2(UserControls.UserSettings.BlockImages, defaults.BlockImages);

            chkEnableAutoPopupReminder.Text = CreateSettingString2(UserControls.UserSettings.AutoPopupReminders, defaults.AutoPopupReminders);

            chkDisableRemindersAppts.Text = CreateSettingString2(UserControls.UserSettings.DisableReminders, defaults.DisableReminders);

            chkEnableSounds.Text = CreateSettingString2(UserControls.UserSettings.EnableSounds, defaults.EnableSounds);
            chkEnableToasts.Text = CreateSettingString2(UserControls.UserSettings.EnableToasts, defaults.EnableToasts);

            chkMarkPOP3DownloadsAsRead.Text = CreateSettingString2(UserControls.UserSettings.AutoMarkPOP3DownloadsAsRead, defaults.MarkPOP3DownloadsAsRead);
            chkMarkSpamAsRead.Text = CreateSettingString2(UserControls.UserSettings.AutoMarkSpamAsRead, defaults.MarkSpamAsRead);
            chkShowLinksWhenPrinting.Text = CreateSettingString2(UserControls.UserSettings.ShowLinksWhenPrinting, defaults.ShowLinksWhenPrinting);

            // --> Compose settings
            chkComposeFormat.Text = CreateSettingDisplayFormat(UserControls.UserSettings.ComposeAs, defaults.ComposeMethod);
            chkComposeFont.Text = CreateSettingString2(UserControls.UserSettings.ComposeFont, defaults.ComposeFont);
            chkComposeFontSize.Text = CreateSettingString2(UserControls.UserSettings.ComposeFontSize, defaults.ComposeFontSize);
            chkTextEncoding.Text = CreateSettingTextEncoding(UserControls.UserSettings.TextEncoding, defaults.TextEncoding);
            chkSpellCheckDictionary.Text = CreateSettingSettingSpellCheck(UserControls.UserSettings.SpellCheckDictionary, defaults.DictionaryLanguage);
            chkForwardingMethod.Text = CreateSettingForwardMethod(UserControls.UserSettings.ForwardingMethod, defaults.ForwardAs);
            chkAutoSaveFreq.Text = CreateSettingAutoFreq(UserControls.UserSettings.AutoSaveDraft, defaults.AutoSaveDraftTime);
            chkReplyHeader.Text = CreateSettingReplyHeader(UserControls.UserSettings.ReplyHeaderType, defaults.HeaderDisplay);
            chkReplyTextIndicator.Text = CreateSettingString2(UserControls.UserSettings.ReplyIndicator, defaults.ReplyMessageIndicator);
            chkIncludePreviousReply.Text = CreateSettingString2(UserControls.UserSettings.EmbedReplies, defaults.EmbedReplies);
            chkEnableSentItems.Text = CreateSettingString2(UserControls.UserSettings.SaveSentItems, defaults.SaveCopyAsSent);
            chkEnableReadReceiptsDflt.Text = CreateSettingString2(UserControls.UserSettings.RequestReceipt, defaults.RequestReceipts);
            chkAutoTrust.Text = CreateSettingString2(UserControls.UserSettings.AutoTrust, defaults.AutoTrustRecipients);
            // This object spells the field DisableXOrig, while the global defaults spell it
            // disableXOrig; each form reads its own type's member.
            chkDisableXOrig.Text = CreateSettingString2(UserControls.UserSettings.ExcludeXOrig, defaults.DisableXOrig);
            chkWarnCommon.Text = CreateSettingString2(UserControls.UserSettings.WarnCommonMistakes, defaults.WarnIfCommonMistakes);
            chkSpellcheck.Text = CreateSettingString2(UserControls.UserSettings.Spellcheck, defaults.SpellcheckOnSend);

            //--> Forwards
            chkForwardingAddress.Text = CreateSettingForwardingAddress(UserControls.UserSettings.ForwardingAddress, defaults.ForwardingAddress);
            chkEnableDeletionForward.Text = CreateSettingString2(UserControls.UserSettings.DeleteMessageOnForward, defaults.DeleteMailOnForward);

            //--> Throttling
            chkMaxMessagesPerHour.Text = CreateSettingString2(GlobalStrings.MaxMessagesSentPerHour, defaults.ThrottleSettings.messagesPerHour);
            chkMaxSmtpOutBandwidthPerHour.Text = CreateSettingString2(GlobalStrings.BandwidthPerHour, defaults.ThrottleSettings.bandwidthPerHour);
            chkThrottlingActionBandwidth.Text = CreateSettingString2(GlobalStrings.BandwidthThrottlingAction, GetThrottlingText(defaults.ThrottleSettings.bandwidthAction));
            chkThrottlingActionMessage.Text = CreateSettingString2(GlobalStrings.MessageThrottlingAction, GetThrottlingText(defaults.ThrottleSettings.messagesAction));

            //--> Plus Addressing
            chkPlusAddressAction.Text = CreateSettingPlusAction(Strings.UserControls.PropagateUserSettings.PropPlusAddressAction, defaults.PlusAddressingFolder);
            // The domain defaults name this field PlusAddressingEnabled, where the global defaults
            // use PlusAddressingEnable; PropagateToUser reads the same member.
            chkEnablePlusAddress.Text = CreateSettingString2(UserControls.UserSettings.PlusEnabled, defaults.PlusAddressingEnabled);

            //--> Service Access
            chkEnablePop.Text = CreateSettingString2(Strings.ServiceAccess.Pop_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.POPAccess));
            chkEnableImap.Text = CreateSettingString2(Strings.ServiceAccess.Imap_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.IMAPAccess));
            chkEnableOutgoingSmtp.Text = CreateSettingString2(Strings.ServiceAccess.OutgoingSmtp_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.OutgoingSMTPAccess));
            chkEnableIncomingSmtp.Text = CreateSettingString2(Strings.ServiceAccess.IncomingSmtp_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.IncomingSMTPAccess));
            chkEnableWebmail.Text = CreateSettingString2(Strings.ServiceAccess.WebMail_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.WebmailAccess));
            chkEnableXmpp.Text = CreateSettingString2(Strings.ServiceAccess.Xmpp_Permission, ContainsMappedService(defaults.ServiceAccessMap, UserServicePermissions.XmppAccess));
        }

        /// <summary>Propagates the selected settings to the selected items</summary>
        public bool PropagateToDomain()
        {
            // Any exception, from reading the defaults or from the update call, is swallowed and
            // reported only as false, so the caller cannot tell which step failed.
            try
            {
                // The global defaults are read fresh on submit, so the values sent come from this
                // read, not from the labels built during setup.
                GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                // Every value below is read from this one snapshot of the global defaults. The
                // labels were built earlier in SetupSystemForm, so if the defaults change in
                // between, the values pushed can differ from what was shown.
                var propUsSettings = globalMailSettings.UserDefaultSettings;

                // make a list of the changes that were selected
                List<GlobalUpdate> updateList = new List<GlobalUpdate>();

                // The order of these checks only sets the order of entries in the list. Each box
                // is tested on its own, so adding a new setting means adding one more guarded Add.
                if (chkAutoMarkAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewAutoMarkAsRead, propUsSettings.PreviewAutoMarkAsRead));

                // The raw calendar value, including the -2 and -1 sentinels, is sent as-is. The
                // month text exists only in the label.
                if (chkCalendarAutoClean.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultCalendarAutoClean, propUsSettings.CalendarAutoClean));

                if (chkBlockImages.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultBlockImages, propUsSettings.BlockImages));

                if (chkAutoSaveFreq.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoSaveDraftTime, propUsSettings.AutoSaveDraftTime));

                if (chkComposeFormat.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeMethod, propUsSettings.ComposeMethod));

				// This line and the next spell out the full namespace of the field type enum. It
				// is the same enum used by the shorter name elsewhere.
				if (chkComposeFont.Checked)
					updateList.Add(new GlobalUpdate(ZallaLio.RemoteInterface.DataClasses.GlobalUserUpdateFieldType.ComposeFont, propUsSettings.ComposeFont));

				if (chkComposeFontSize.Checked)
					updateList.Add(new GlobalUpdate(ZallaLio.RemoteInterface.DataClasses.GlobalUserUpdateFieldType.ComposeFontSize, propUsSettings.ComposeFontSize));

                // Delete option is sent as its enum name text, whereas the throttling actions
                // further down are sent as integers.
                if (chkDeleteAction.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteOption, propUsSettings.DeleteOption.ToString()));

                // This box is hidden when greylisting is globally disabled, so in that case this
                // update cannot be added from this form.
                if (chkDisableGreylisting.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultDisableGreylisting, propUsSettings.DisableGreylisting));

                if (chkDisablePasswordChanges.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.LockPassword, propUsSettings.LockPassword));

                if (chkDisableRemindersAppts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableReminders, propUsSettings.DisableReminders));

                if (chkDisplayFormat.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ViewMessagesAs, propUsSettings.ViewMessagesAs));

                if (chkEnableAutoPopupReminder.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoPopupReminders, propUsSettings.AutoPopupReminders));

                if (chkEnableDeletionForward.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteMailOnForward, propUsSettings.DeleteMailOnForward));

                if (chkEnableDomainKeys.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableDomainKeySigning, propUsSettings.EnableDomainKeySigning));

                // The plus-addressing enable flag of the global defaults goes into the
                // EnablePlusAddressing field type.
                if (chkEnablePlusAddress.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePlusAddressing, propUsSettings.PlusAddressingEnable));

                // The global defaults name these fields UserEnable..., while the update field
                // types drop the User prefix.
                if (chkEnablePOPRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePopRetrieval, propUsSettings.UserEnablePopRetrieval));

                if (chkEnableIMAPRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableImapRetrieval, propUsSettings.UserEnableImapRetrieval));

                if (chkEnableSmtpAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableSmtpAccounts, propUsSettings.UserEnableSmtpAccounts));

                if (chkEnableReadReceiptsDflt.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.RequestReceipts, propUsSettings.RequestReceipts));

                if (chkAutoTrust.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoTrustRecipients, propUsSettings.AutoTrustRecipients));

                if (chkDisableXOrig.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableXOrig, propUsSettings.disableXOrig));

                if (chkWarnCommon.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.WarnIfCommonMistakes, propUsSettings.WarnIfCommonMistakes));

                if (chkSpellcheck.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SpellcheckOnSend, propUsSettings.SpellcheckOnSend));

                if (chkEnableSentItems.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SaveCopyAsSent, propUsSettings.SaveCopyAsSent));

                if (chkEnableSounds.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultEnableSounds, propUsSettings.EnableSounds));

                if (chkEnableToasts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultEnableToasts, propUsSettings.EnableToasts));

                if (chkMarkPOP3DownloadsAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MarkPOP3DownloadsAsRead, propUsSettings.MarkPOP3DownloadsAsRead));

                if (chkMarkSpamAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MarkSpamAsRead, propUsSettings.MarkSpamAsRead));

                if (chkShowLinksWhenPrinting.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ShowLinksWhenPrinting, propUsSettings.ShowLinksWhenPrinting));

                // A blank forwarding address is sent as stored; only its label shows NA.
                if (chkForwardingAddress.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardingAddress, propUsSettings.ForwardingAddress));

                if (chkForwardingMethod.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardAs, propUsSettings.ForwardAs));

                if (chkIncludePreviousReply.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EmbedReplies, propUsSettings.EmbedReplies));

                // The startup page string is sent as stored, even if CreateSettingInitialLogin
                // showed NA for it.
                if (chkInitialPageLogin.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.StartupPage, propUsSettings.StartupPage));

                if (chkMailboxSizeLimit.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MailboxSize, propUsSettings.MailboxSize));

                if (chkPlusAddressAction.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingFolder, propUsSettings.PlusAddressingFolder));

                if (chkPreviewPane.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewUsePreview, propUsSettings.PreviewUsePreview));

                if (chkPreviewRight.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewOnRight, propUsSettings.PreviewOnRight));

                if (chkReplyHeader.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.HeaderDisplay, propUsSettings.HeaderDisplay));

                if (chkReplyTextIndicator.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ReplyMessageIndicator, propUsSettings.ReplyMessageIndicator));

                if (chkSortMessageOrder.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortDescending, propUsSettings.SortDescending));

                if (chkSortMessagesBy.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortBy, propUsSettings.SortBy));

                if (chkSpellCheckDictionary.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DictionaryLanguage, propUsSettings.DictionaryLanguage));

                if (chkTextEncoding.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TextEncoding, propUsSettings.TextEncoding));

                // The raw time-zone index is sent, not the display name shown in the label.
                if (chkTimeZone.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TimeZoneIndex, propUsSettings.TimeZoneIndex));

                // Normally unchecked on this form because SetupSystemForm hides it, but the guard
                // is kept so the method still works with any visibility.
                if (chkAuthType.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AuthType, propUsSettings.AuthType));

                if (chkAuthDomain.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.WindowsDomainName, propUsSettings.WindowsDomainName));

                // The two hourly limits are sent as their raw numbers from the throttle settings.
                if (chkMaxMessagesPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesPerHour, propUsSettings.ThrottleSettings.messagesPerHour));

                if (chkMaxSmtpOutBandwidthPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BandwidthPerHour, propUsSettings.ThrottleSettings.bandwidthPerHour));

                // The action enums are cast to int for the update value, so the receiving side
                // gets the numeric member value.
                if (chkThrottlingActionBandwidth.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BandwidthThrottlingAction, (int)propUsSettings.ThrottleSettings.bandwidthAction));

                if (chkThrottlingActionMessage.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessagesThrottlingAction, (int)propUsSettings.ThrottleSettings.messagesAction));

                // Service access is a flags map. Each service is sent as a bool that is true only
                // when its bit is set in the default map.
                Func<UserServicePermissions, bool> serviceCheck = usp => (propUsSettings.ServiceAccessMap & usp) == usp;

                if (chkEnablePop.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePopAccess, serviceCheck(UserServicePermissions.POPAccess)));

                if (chkEnableImap.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableImapAccess, serviceCheck(UserServicePermissions.IMAPAccess)));

                // XMPP is hidden without enterprise functionality by Page_Load, so this branch
                // only runs when that licensing is present.
                if (chkEnableXmpp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableXmppAccess, serviceCheck(UserServicePermissions.XmppAccess)));

                if (chkEnableOutgoingSmtp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableOutgoingSmtpAccess, serviceCheck(UserServicePermissions.OutgoingSMTPAccess)));

                if (chkEnableIncomingSmtp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableIncomingSmtpAccess, serviceCheck(UserServicePermissions.IncomingSMTPAccess)));

                if (chkEnableWebmail.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableWebmailAccess, serviceCheck(UserServicePermissions.WebmailAccess)));

                // make the call to propagate the selected changes
				RemoteWrapper.UpdateAllUserSettings(Global.CurrentUser, drpPropagateSelect.SelectedValue, DetermineType(), updateList.ToArray());

                // Returned once the remote call comes back without throwing. Nothing in the
                // response is inspected.
                return true;
            }
            catch
            {
                // Every exception type ends here, including argument and remote errors, with no
                // logging in this method.
                return false;
            }
        }

        /// <summary>Propagates the selected settings to the selected items</summary>
        public bool PropagateToUser()
        {
            // Same catch-all pattern as PropagateToDomain: any exception becomes a false result.
            try
            {
                // The target domain is always the current user's domain, matching the one listed
                // by SetupDomainForm.
                string selectedDomain = Global.CurrentUser.Domain;
                // The defaults are fetched again here instead of reusing the ones shown on the
                // form, so the values pushed are the current ones at submit time.
                ZallaLio.RemoteInterface.DataClasses.UserSettings defaults = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, selectedDomain);

                // make a list of the changes that were selected
                List<GlobalUpdate> updateList = new List<GlobalUpdate>();

                if (chkAutoMarkAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewAutoMarkAsRead, defaults.PreviewAutoMarkAsRead));

                if (chkBlockImages.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultBlockImages, defaults.BlockImages));

                if (chkAutoSaveFreq.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoSaveDraftTime, defaults.AutoSaveDraftTime));

                if (chkComposeFormat.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ComposeMethod, defaults.ComposeMethod));
				if (chkComposeFont.Checked)
					updateList.Add(new GlobalUpdate(ZallaLio.RemoteInterface.DataClasses.GlobalUserUpdateFieldType.ComposeFont, defaults.ComposeFont));
				if (chkComposeFontSize.Checked)
					updateList.Add(new GlobalUpdate(ZallaLio.RemoteInterface.DataClasses.GlobalUserUpdateFieldType.ComposeFontSize, defaults.ComposeFontSize));

                // Delete option is sent as enum name text here too, so both propagate paths send
                // the same format for this field.
                if (chkDeleteAction.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteOption, defaults.DeleteOption.ToString()));

                // This box is hidden unless the global user override is on and the domain does not
                // bypass greylisting.
                if (chkDisableGreylisting.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultDisableGreylisting, defaults.DisableGreylisting));

                if (chkDisablePasswordChanges.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.LockPassword, defaults.LockPassword));

                if (chkDisableRemindersAppts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableReminders, defaults.DisableReminders));

                if (chkDisplayFormat.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ViewMessagesAs, defaults.ViewMessagesAs));

                if (chkEnableAutoPopupReminder.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoPopupReminders, defaults.AutoPopupReminders));

                if (chkEnableDeletionForward.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DeleteMailOnForward, defaults.DeleteMailOnForward));

                if (chkEnableDomainKeys.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableDomainKeySigning, defaults.EnableDomainKeySigning));

                // Reads PlusAddressingEnabled, the member name on the domain defaults type.
                if (chkEnablePlusAddress.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePlusAddressing, defaults.PlusAddressingEnabled));

                // The retrieval boxes hidden by SetupDomainForm for a domain that disallows them
                // cannot add these updates.
                if (chkEnablePOPRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePopRetrieval, defaults.EnablePopRetrieval));

                if (chkEnableIMAPRetrieval.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableImapRetrieval, defaults.EnableImapRetrieval));

                if (chkEnableSmtpAccounts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableSmtpAccounts, defaults.EnableSmtpAccounts));

                if (chkEnableReadReceiptsDflt.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.RequestReceipts, defaults.RequestReceipts));

                if (chkAutoTrust.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AutoTrustRecipients, defaults.AutoTrustRecipients));

                if (chkEnableSentItems.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SaveCopyAsSent, defaults.SaveCopyAsSent));

                if (chkEnableSounds.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultEnableSounds, defaults.EnableSounds));

                if (chkEnableToasts.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultEnableToasts, defaults.EnableToasts));

                if (chkMarkPOP3DownloadsAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MarkPOP3DownloadsAsRead, defaults.MarkPOP3DownloadsAsRead));

                if (chkMarkSpamAsRead.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MarkSpamAsRead, defaults.MarkSpamAsRead));

                if (chkShowLinksWhenPrinting.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ShowLinksWhenPrinting, defaults.ShowLinksWhenPrinting));

                if (chkForwardingAddress.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardingAddress, defaults.ForwardingAddress));

                if (chkForwardingMethod.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ForwardAs, defaults.ForwardAs));

                if (chkIncludePreviousReply.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EmbedReplies, defaults.EmbedReplies));

                if (chkInitialPageLogin.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.StartupPage, defaults.StartupPage));

                // Mailbox size is sent as the raw number, with zero carrying whatever meaning the
                // receiving side gives it.
                if (chkMailboxSizeLimit.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MailboxSize, defaults.MailboxSize));

                if (chkPlusAddressAction.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PlusAddressingFolder, defaults.PlusAddressingFolder));

                if (chkPreviewPane.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewUsePreview, defaults.PreviewUsePreview));

                if (chkPreviewRight.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.PreviewOnRight, defaults.PreviewOnRight));

                if (chkReplyHeader.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.HeaderDisplay, defaults.HeaderDisplay));

                if (chkReplyTextIndicator.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.ReplyMessageIndicator, defaults.ReplyMessageIndicator));

                if (chkSortMessageOrder.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortDescending, defaults.SortDescending));

                if (chkSortMessagesBy.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SortBy, defaults.SortBy));

                if (chkSpellCheckDictionary.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DictionaryLanguage, defaults.DictionaryLanguage));

                if (chkTextEncoding.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TextEncoding, defaults.TextEncoding));

                if (chkTimeZone.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.TimeZoneIndex, defaults.TimeZoneIndex));

                // Throttling values are taken from the domain defaults' ThrottleSettings, with the
                // actions cast to int as on the system form.
                if (chkMaxMessagesPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MaxMessagesPerHour, defaults.ThrottleSettings.messagesPerHour));

                if (chkMaxSmtpOutBandwidthPerHour.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BandwidthPerHour, defaults.ThrottleSettings.bandwidthPerHour));

                if (chkThrottlingActionBandwidth.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.BandwidthThrottlingAction, (int)defaults.ThrottleSettings.bandwidthAction));

                if (chkThrottlingActionMessage.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.MessagesThrottlingAction, (int)defaults.ThrottleSettings.messagesAction));

                if (chkWarnCommon.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.WarnIfCommonMistakes, defaults.WarnIfCommonMistakes));

                if (chkSpellcheck.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.SpellcheckOnSend, defaults.SpellcheckOnSend));

                if (chkDisableXOrig.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DisableXOrig, defaults.DisableXOrig));

                // The lambda reads defaults when called, and defaults is not reassigned, so every
                // service check sees the same map.
                Func<UserServicePermissions, bool> serviceCheck = usp => (defaults.ServiceAccessMap & usp) == usp;

                // Calendar auto-clean is sent from defaultCalendarAutoClean, keeping the -2 and -1
                // sentinels unchanged.
                if (chkCalendarAutoClean.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.DefaultCalendarAutoClean, defaults.defaultCalendarAutoClean));

                if (chkEnablePop.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnablePopAccess, serviceCheck(UserServicePermissions.POPAccess)));

                if (chkEnableImap.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableImapAccess, serviceCheck(UserServicePermissions.IMAPAccess)));

                if (chkEnableOutgoingSmtp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableOutgoingSmtpAccess, serviceCheck(UserServicePermissions.OutgoingSMTPAccess)));

                if (chkEnableIncomingSmtp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableIncomingSmtpAccess, serviceCheck(UserServicePermissions.IncomingSMTPAccess)));

                if (chkEnableWebmail.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableWebmailAccess, serviceCheck(UserServicePermissions.WebmailAccess)));

                if (chkEnableXmpp.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.EnableXmppAccess, serviceCheck(UserServicePermissions.XmppAccess)));

                // Auth type is sent from the domain defaults. The Windows domain box below is only
                // visible when that type is WindowsDomain.
                if (chkAuthType.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.AuthType, defaults.AuthType));

                if (chkAuthDomain.Checked)
                    updateList.Add(new GlobalUpdate(GlobalUserUpdateFieldType.WindowsDomainName, defaults.WindowsDomainName));

                // make the call to propagate the selected changes
                RemoteWrapper.UpdateUserSettings(Global.CurrentUser, drpPropagateSelect.SelectedValue, updateList.ToArray());

                // Success means only that the call returned without an exception.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The sort field is lower-cased with the invariant culture before matching, so "Subject"
        /// and "SUBJECT" both show the Subject label.
        /// </summary>
        private string CreateSettingSortBy(string name, string sortBy)
        {
            string sortVal = GlobalStrings.NA;

            // Values are matched case-insensitively. Unknown values, including an empty one, show
            // NA rather than failing.
            switch (sortBy.ToLowerInvariant())
            {
                case "to":
                    sortVal = GlobalStrings.To;
                    break;
                case "from":
                    sortVal = GlobalStrings.From;
                    break;
                case "subject":
                    sortVal = GlobalStrings.Subject;
                    break;
                case "size":
                    sortVal = GlobalStrings.Size;
                    break;
                // The stored name for date sorting is "internaldate", and it is shown with the
                // general Date label.
                case "internaldate":
                    sortVal = GlobalStrings.Date;
                    break;
            }

            return CreateSettingString2(name, sortVal);
        }

        /// <summary>
        /// A non-blank address is shown exactly as stored, untrimmed; only the blank test uses the
        /// trimmed copy.
        /// </summary>
        private string CreateSettingForwardingAddress(string name, string forwardingAddress)
        {
            // Trim throws on null, so forwardingAddress must be non-null. A blank or
            // whitespace-only address shows NA.
            return CreateSettingString2(name, (forwardingAddress.Trim() != "" ? forwardingAddress : GlobalStrings.NA));
        }

        /// <summary>
        /// Matching is case-insensitive through ToLowerInvariant. For example "HTML" shows the HTML
        /// label, and "rich" shows NA.
        /// </summary>
        private string CreateSettingDisplayFormat(string name, string displayFormat)
        {
            string formatVal = GlobalStrings.NA;

            switch (displayFormat.ToLowerInvariant())
            {
                case "plain":
                    formatVal = GlobalStrings.PlainText;
                    break;
                case "html":
                    formatVal = GlobalStrings.HTML;
                    break;
            }

            return CreateSettingString2(name, formatVal);
        }

        /// <summary>
        /// Only "today" and "inbox" have labels. Any other stored startup page shows NA.
        /// </summary>
        private string CreateSettingInitialLogin(string name, string initialLogin)
        {
            string initialLoginVal = GlobalStrings.NA;

            switch (initialLogin.ToLowerInvariant())
            {
                case "today":
                    initialLoginVal = GlobalStrings.MyTodayPage;
                    break;
                case "inbox":
                    // The inbox label is looked up by a literal resource key instead of a typed
                    // string, so renaming that resource breaks this label without a compile error.
                    initialLoginVal = GlobalString("UserControls.UserSettings_StartupOptionInbox");
                    break;
            }

            return CreateSettingString2(name, initialLoginVal);
        }

        /// <summary>
        /// Builds the full list of available email code pages on every call, then looks for the one
        /// matching textEncoding.
        /// </summary>
        private string CreateSettingTextEncoding(string name, int textEncoding)
        {
            string encodingVal = GlobalStrings.NA;

            // SortedList keys are the localized display names, so entries that share a name
            // overwrite each other. The value is the code page as invariant text, and it is parsed
            // back when matching below.
            SortedList encodingsFound = new SortedList();
            // Code pages that Encoder does not report as available are skipped, so a stored
            // encoding that is not available shows NA.
            foreach (int cpg in Encoder.EmailCodePages)
            {
                if (Encoder.Available(cpg))
                {
                    // The resource key is built from the invariant code-page number, so the key
                    // does not depend on the server culture.
                    string cpgName = "~Encoding_" + cpg.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    string displayName = "";
                    // Code page 28591 gets a "(Default)" suffix in its display name.
                    if (cpg == 28591)   // iso-8859-1
                        displayName = " (" + GlobalStrings.Default + ")";

                    // The value is stored as invariant text and parsed back below, so the lookup
                    // compares integers rather than strings.
                    encodingsFound[GlobalString(cpgName) + displayName] = cpg.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // There is no break, so if several names map to the same code page the last key in
            // sorted order wins. A code page that is unavailable or not listed stays NA.
            foreach (string key in encodingsFound.Keys)
            {
                // For example, with textEncoding 28591 the entry whose value parses to 28591
                // matches, and its key, including the default suffix, becomes the label.
                if (textEncoding == int.Parse(encodingsFound[key].ToString()))
                    encodingVal = key;
            }

            return CreateSettingString2(name, encodingVal);
        }

        /// <summary>
        /// Takes a time-zone index as stored in the user settings and compares it to each imported
        /// entry's Index.
        /// </summary>
        private string CreateSettingTimeZone(string name, int timeZone)
        {
            string tmZone = GlobalStrings.NA;

            // The time-zone list is loaded again on every call, and the first entry whose Index
            // matches is used. An index that is not in the list shows NA.
            List<EvbeDex.Common.TimeZone.TimeZoneInfo> timeZoneInfos = TimeZoneImporter.ImportDefaults();
            foreach (EvbeDex.Common.TimeZone.TimeZoneInfo tzInfo in timeZoneInfos)
            {
                if (timeZone == tzInfo.Index)
                {
                    // The DisplayName of the matching entry is shown as-is, without further
                    // localization in this method.
                    tmZone = tzInfo.DisplayName;
                    break;
                }
            }

            return CreateSettingString2(name, tmZone);
        }

        /// <summary>
        /// Starts from the None label, so any interval that matches no case, negative values
        /// included, shows None.
        /// </summary>
        private string CreateSettingAutoFreq(string name, int autoSaveDraft)
        {
            string autoFreqVal = GlobalStrings.None;

            // The draft interval is compared as its decimal text in milliseconds; for example
            // 120000 ms is 2 minutes. Only 1, 2, 3 and 5 minutes get a label, and any other value,
            // including 0, shows None.
            switch (autoSaveDraft.ToString())
            {
                // Each case passes the minute count with the singular and plural format strings to
                // FormatItemCounter to build the label.
                case "60000":
                    autoFreqVal = ResourceStringHelper.FormatItemCounter(1, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString);
                    break;
                case "120000":
                    autoFreqVal = ResourceStringHelper.FormatItemCounter(2, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString);
                    break;
                case "180000":
                    autoFreqVal = ResourceStringHelper.FormatItemCounter(3, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString);
                    break;
                case "300000":
                    autoFreqVal = ResourceStringHelper.FormatItemCounter(5, GlobalStrings.MinuteFormatString, GlobalStrings.MinutesFormatString);
                    break;
            }

            return CreateSettingString2(name, autoFreqVal);
        }

        /// <summary>
        /// Case-insensitive match on the stored forward method. Only normal, plain and attachment
        /// have labels; anything else shows NA.
        /// </summary>
        private string CreateSettingForwardMethod(string name, string forwardMethod)
        {
            string forwardMethodVal = GlobalStrings.NA;

            switch (forwardMethod.ToLowerInvariant())
            {
                case "normal":
                    forwardMethodVal = GlobalStrings.Normal;
                    break;
                case "plain":
                    forwardMethodVal = GlobalStrings.PlainText;
                    break;
                case "attachment":
                    forwardMethodVal = GlobalStrings.ForwardAs_Attachment;
                    break;
            }

            return CreateSettingString2(name, forwardMethodVal);
        }

        private string CreateSettingSettingSpellCheck(string name, string spellCheckDictionary)
        {
            // The CultureInfo is built before the empty check. This only works if the empty string
            // is accepted as a culture name, and an unknown non-empty name throws from this
            // constructor.
            string spellCheckDictionaryVal = new System.Globalization.CultureInfo(spellCheckDictionary).EnglishName;

            // An empty or whitespace dictionary means "follow the user's language". This replaces
            // whatever name the CultureInfo produced.
            if (spellCheckDictionary.Trim() == "")
                spellCheckDictionaryVal = GlobalStrings.UseLanguageSetting;

            return CreateSettingString2(name, spellCheckDictionaryVal);
        }

        /// <summary>
        /// Returns the label for the plus-addressing folder setting, with NA for any value not
        /// matched below.
        /// </summary>
        private string CreateSettingPlusAction(string name, string action)
        {
            string plusActionVal = GlobalStrings.NA;

            // ToLowerInvariant throws on null, so action must not be null. The same rule holds for
            // the other string-based CreateSetting helpers.
            switch (action.ToLowerInvariant())
            {
                // The stored value "autocreate" is labelled as moving the message to a folder.
                case "autocreate":
                    plusActionVal = GlobalStrings.MoveToFolder;
                    break;
                // Here an empty folder value is a real option, not a missing one. Only values that
                // match none of these cases fall back to NA.
                case "":
                    plusActionVal = GlobalStrings.MoveIfFolder;
                    break;
                // The stored value "inbox" is labelled as leaving the message in the inbox.
                case "inbox":
                    plusActionVal = GlobalStrings.LeaveInbox;
                    break;
            }

            return CreateSettingString2(name, plusActionVal);
        }

        /// <summary>
        /// Only "basic" and "full" header types are labelled, matched case-insensitively. Any other
        /// value shows NA.
        /// </summary>
        private string CreateSettingReplyHeader(string name, string headerType)
        {
            string replyHeaderType = GlobalStrings.NA;

            switch (headerType.ToLowerInvariant())
            {
                case "basic":
                    replyHeaderType = GlobalStrings.Basic;
                    break;
                case "full":
                    replyHeaderType = GlobalStrings.Full;
                    break;
            }

            return CreateSettingString2(name, replyHeaderType);
        }

        /// <summary>
        /// Matches the enum directly, so no case folding applies. A member not listed here shows
        /// NA.
        /// </summary>
        private string CreateSettingDeleteAction(string name, DeleteOptionType deleteOptionType)
        {
            string deleteAction = GlobalStrings.NA;

            switch (deleteOptionType)
            {
                case DeleteOptionType.AutoPurge:
                    deleteAction = GlobalStrings.DeleteOption_AutoPurge;
                    break;
                case DeleteOptionType.MarkRead:
                    deleteAction = GlobalStrings.DeleteOption_Mark;
                    break;
                case DeleteOptionType.MarkReadAndHide:
                    deleteAction = GlobalStrings.DeleteOption_MarkAndHide;
                    break;
                case DeleteOptionType.MoveToDeletedItems:
                    deleteAction = GlobalStrings.DeleteOption_ToDeletedItems;
                    break;
            }

            return CreateSettingString2(name, deleteAction);
        }

        /// <summary>
        /// Renders "name: &lt;b&gt;value&lt;/b&gt;" as raw HTML, so val is not encoded; every label
        /// on the form goes through one of these two overloads. A null val prints an empty bold
        /// tag, because string.Format writes null as empty.
        /// </summary>
        private string CreateSettingString2(string name, object val)
        {
            // string.Format calls ToString on val, so enums print their member name and numbers
            // use the current culture's formatting.
            string value = string.Format("<b>{0}</b>", val);

            // The name is not encoded either, so resource strings containing markup are rendered
            // as HTML in the label.
            return string.Format("{0}: {1}", name, value);
        }

        /// <summary>
        /// The bool overload is picked over the object one for bool arguments, so flags show the
        /// localized Yes or No instead of True or False.
        /// </summary>
        private string CreateSettingString2(string name, bool val)
        {
            // Yes and No come from the global resources, so they follow the current UI culture.
            string value = string.Format("<b>{0}</b>", val ? GlobalStrings.Yes : GlobalStrings.No);
            
            return string.Format("{0}: {1}", name, value);
        }

        /// <summary>
        /// Maps the two system-form checkboxes to an update scope. Both checked gives Both, only
        /// domain defaults gives NewDefaultsOnly, and anything else gives ExistingUsersOnly.
        /// ValidateSystemForm rejects the case where neither is checked, so that fallback should
        /// only be reached with chkChangeUserSettings alone.
        /// </summary>
        private GlobalUserUpdateType DetermineType()
        {
            // Both boxes checked is tested first, so the single-box checks below never see that
            // case.
            if (chkChangeUserSettings.Checked && chkChangeDomUserDefaults.Checked)
                return GlobalUserUpdateType.Both;
            
            if (chkChangeDomUserDefaults.Checked)
                return GlobalUserUpdateType.NewDefaultsOnly;
            
            return GlobalUserUpdateType.ExistingUsersOnly;
        }

        /// <summary>
        /// Result of ValidateSystemForm. Only the scope selection is validated, not which settings
        /// are checked.
        /// </summary>
        public enum ValidationType
        {
            Success,
            InvalidSelection
        }

        /// <summary>
        /// Returns InvalidSelection when neither propagation target is checked. Run this before
        /// PropagateToDomain, because DetermineType would otherwise treat "none" as existing users
        /// only.
        /// </summary>
        public ValidationType ValidateSystemForm()
        {
            // Only the two scope boxes are checked. A form with no settings checked still
            // validates as Success.
            if (!chkChangeDomUserDefaults.Checked && !chkChangeUserSettings.Checked)
                return ValidationType.InvalidSelection;

            return ValidationType.Success;
        }
    }
}
