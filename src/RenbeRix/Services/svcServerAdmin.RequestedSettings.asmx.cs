/*
 * Returns the values of named global mail server settings to a system administrator, each as one
 * "name=value" string. The caller's credentials go through RemoteWrapper.Login first. Three early
 * returns stop anyone who is rate-limited, fails to log in, or lacks the system-admin flag. The
 * settings object is then fetched once for that user and shared by every branch of the switch.
 * Requested names are matched without regard to case, and names that match no case add nothing.
 * The collected strings are copied into the result only after every name has been processed. Any
 * exception while building the list replaces the whole answer with a single failure code.
 */
using ZallaLio.Config.GlobalSettings;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using GreyListFilterOption = ZallaLio.Config.GreyListFilterOption;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using System;
using System.Collections.Generic;
using System.Web.Services;

namespace RenbeRix.Services
{
    public partial class svcServerAdmin : System.Web.Services.WebService
    {        
        /// <summary>
        /// Exposed as a SOAP web method. The two Auth arguments carry the caller's credentials on
        /// every call. reqSettings holds the setting names, and the WSD attribute only documents
        /// them. Matching is done solely by the case labels in the switch, so the documented list
        /// and the accepted names are maintained separately.
        /// </summary>
        [WebMethod(Description = @"Retrieves the value of the requested system settings")]
        public RequestSettingsResult GetRequestedSystemSettings(string AuthUserName, string AuthPassword, [WSD(@"A list of settings to return.", new string[] { 
            @"AdminUsername - System admin username",
            @"AllowRelay - Can be one of: noone, localusers, localhosts, anyone",
            @"Archive - Archive path for messages",
            @"ArchiveAllIncomingMessages - True to enable",
            @"ArchiveAllOutgoingMessages - True to enable",
            @"AttemptsBeforeBouncingDueToDnsErrors - After X failed attempts, bounce message",
            @"DeleteDomainStatsAfter - Delete after X months",
            @"DeleteDomainStatsAfterEnabled - True to enable",
            @"DeleteLogFilesAfter - Delete after X days",
            @"DeleteLogFilesAfterEnabled - True to enable",
            @"DeleteServerStatsAfter - Delete after X months",
            @"DeleteServerStatsAfterEnabled - True to enable",
            @"DeleteUserStatsAfter - Delete after X months",
            @"DeleteUserStatsAfterEnabled - True to enable",
            @"DeliveryDelay - Milliseconds to wait before message delivery",
            @"DeliveryThreads - Number of outbound threads",
            @"DisableAppendingOfReceivedLineForAuthenticatedMessages - True to not append 'received' header on authenticated SMTP sessions",
            @"DisableAuthLogin - Disables the SMTP AUTH LOGIN command",
            @"DisableReceivedAppend - True to not append 'received' header on authenticated SMTP sessions",
            @"DnsCachingEnabled - True to enable in-process DNS caching",
            @"DomainsCanOverrideAutoCleanSettings - True to allow domains to override auto-clean rules",
            @"EnforceSmtpAuthLocalDelivery - Require SMTP authentication for local deliveries",
            @"ExecuteCommandLine - Command line to execute on every spool message",
            @"ExecuteCommandLineEnabled - True to enable",
            @"ExecuteCommandLineTimeout - Abort command line after X seconds",
            @"FileStorageMaxFileSize - The maximum file size allowed to be stored in file storage",
            @"FileStorageMaxFileSizeEnabled - True to enable size limit",
            @"FooterAllowDomainOverride - Allows the domain to override footers",
            @"FooterEnabledForAllOutgoingMessages - enables a footer for all outgoing messages",
            @"FooterText - Text appended to outgoing messages",
            @"FooterAppliesToMailingLists - enables the footer to be applied to mailing list messages",
            @"GreylistIfTheCountryForTheIpAddressIsUnknown - Enables greylisting if the origin country of sender is unknown",
            @"GreylistingBlockPeriod - period of the initial blocking when greylisted in minutes",
            @"GreylistingEnabled - Enables greylisting on the server",
            @"GreylistingEnableUsersToOverride - Allows users to ovveride default greylist settings",
            @"GreylistingFilterOption - Select who greylisting applies to",
            @"GreylistingPassPeriod - period in which the sender's mail server has to retry sending the message",
            @"GreylistingRecordExpiration -The period of time(in days) that the sender will remain immune from greylisting once it has passed",
            @"Hostname - The hostname of the server",
            @"ImapBanner - the banner sent to connecting IMAP clients",
            @"ImapCommandTimeout - If the server receives a command that sends large amounts of data and the data stops coming in for this number of seconds, the command will be aborted",
            @"ImapIdleEnabled - Enable IMAP Idle",
            @"ImapMaxBadCommands - After this many unrecognized or improper commands, a connection will be automatically terminated",
            @"ImapMaxConnections - Maximum concurrent connections",
            @"imapRetrievalDownloadPath - Directory for imap retrieval downloads",
            @"imapRetrievalInterval - The frequency by which ZallaLio checks for new IMAP messages. By default, the IMAP retrieval interval is 10 minutes",
            @"imapRetrievalThreads - Maximum number of IMAP retrieval threads",
            @"IndexingItemsBeforeGarbageCollection - number of indexed items before a forced garbage collection occurs",
            @"IndexingItemsDeletedBeforeOptimizing - number of indexed items deleted before optimizing the index",
            @"IndexingItemsPerPass - number of items to index for a user before lowering their queue priority",
            @"IndexingMaxThreads - maximum number of threads the indexing engine is allowed to use",
            @"IndexingSecondsInQueueBeforeIndex - number of seconds a user must wait in queue before they are indexed",
            @"IndexingSegmentsBeforeOptimizing - number of index segment files that are allowed to be created before the index is optimized",
            @"LdapCommandTimeout - Time in seconds before a LDAP command times out due to inactivity",
            @"LdapSessionTimeout - Time in seconds until session is closed due to inactivty",
            @"LogoutUrl - URL to redirect to on logout",
            @"LogoutUrlEnabled - Enables URL redirection on logout",
            @"LogoutUrlOverrideEnabled - allow domains to override logout URL",
            @"LogPath - the path to which ZallaLio stores log files",
            @"ActiveSyncLogLevel - (Exceptions Only|Normal|Detailed)",
            @"DeliveryLogLevel - (Exceptions Only|Normal|Detailed)",
            @"IMAPLogLevel - (Exceptions Only|Normal|Detailed)",
            @"IMAPRetrievalLogLevel - (Exceptions Only|Normal|Detailed)",
            @"LDAPLogLevel - (Exceptions Only|Normal|Detailed)",
            @"IndexingLogLevel - (Exceptions Only|Normal|Detailed)",
            @"MessageIDLogLevel - (None|Detailed)",
            @"EventLogLevel - (Exceptions Only|Normal|Detailed)",
            @"PopLogLevel - (Exceptions Only|Normal|Detailed)",
            @"PopRetrievalLogLevel - (Exceptions Only|Normal|Detailed)",
            @"SMTPLogLevel - (Exceptions Only|Normal|Detailed)",
            @"SyncMLLogLevel - (Exceptions Only|Normal|Detailed)",
            @"MailboxImportLogLevel - (Exceptions Only|Normal|Detailed)",
            @"WebDAVLogLevel - (Exceptions Only|Normal|Detailed)",
            @"MaintenanceLogLevel - (None|Normal|Detailed)",
            @"AdministrativeLogLevel (None|Normal|Detailed)",
            @"EWSLogLevel - (None|Normal|Detailed)",
            @"MinimumPasswordLength - Minimum number of charactes a password must require",
            @"MinimumPasswordLengthEnabled - Enforce mimimum password length setting",
            @"NotifyOfDelayAfterXAttempts - number of failed message delivery attempts before a delay notification message is sent to the message sender",
            @"OutboundIp - specified ipv4 for outbound connections",
            @"OutboundIpv6 - specified ipv6 for outbound connections",
            @"OutboundIpOption -  domains ipv4, primary ipv4, specified ipv4",
            @"OutboundIpv6Option -  domains ipv6, primary ipv6, disable, specified ipv6",
            @"PasswordMustNotMatchUsername - Password must differ from username",
            @"PasswordRequiresCapitalLetter - password requires at least one capital letter",
            @"PasswordRequiresLowercaseLetter - password requires at least one lowercase letter",
            @"PasswordRequiresNumber - Password requires at least one number",
            @"PasswordRequiresSymbol - password requires at least one symbol such as !, @, #, etc.",
            @"PasswordRetrievalEnabled - Password retrieval enabled on server",
            @"PasswordStrengthDisabledForExistingPasswords - disables password strength requirements for users who have passwords already setup",
            @"PreventCommonPasswords - prevent commonly used passwords",
            @"PopBanner - the banner sent to connecting POP clients",
            @"PopCommandTimeout - Command timeout after x seconds",
            @"PopMaxBadCommands - Disconnect if client issues x bad commands",
            @"PopMaxConnections - Maximum concurrent connections",
            @"PopRetrievalDownloadPath - Location of temporary POP retrieval files",
            @"PopRetrievalInterval - Retrieve POP every x minutes",
            @"PopRetrievalThreads - Maximum POP retrieval sessions",
            @"PostmasterMailbox - Postmaster mailbox",
            @"DeliverPostmasterToDomainOnly - Send to global postmaster address only if not delivered to a domain postmaster account",
            @"PrimaryDns - Primary dns server, leave blank for automatic",
            @"SecondaryDns - Secondary dns server, leave blank for automatic",
            @"SmtpAuthBypassRelay - Bypass relay settings when authenticated",
            @"SmtpBanner - the banner sent to connecting SMTP clients",
            @"SmtpCommandTimeout - enable EXPN command",
            @"SmtpExpn - Enable EXPN command",
            @"SmtpMaxBadCommands - disconnect if client issues x bad commands",
            @"SmtpMaxBadRecipients - Disconnect if client issues x bad recipients",
            @"SmtpMaxConnections - Maximum concurrent connections",
            @"SmtpMaxHopCount - Maximum hop count",
            @"SmtpMaxMessageSize - Maximum message size in MB",
            @"SmtpSessionTimeout - Disconnect if session exceeds x minutes",
            @"SmtpSessionTimeoutEnabled - Enable SMTP session timeouts",
            @"SmtpVrfy - Enable VRFY command",
            @"SpamBlockingEnable - Enforce spam block threshold",
            @"SpamBlockingThreshold - Threshold of spam weight before message is blocked",
            @"SpamCheckClamEnable - Enable clam on spam checks",
            @"SpamCheckThreads - Number of maximum spam check threads",
            @"SpamGreylistEnable - Spam threshold for greylisting enabled",
            @"SpamGreylistThreshold - Spam threshold for greylisting messages",
            @"SpamGreylistThresholdEnable - Greylisting spam threshold enabled",
            @"SpamOutgoingBlockingEnable - Check outgoing messages for spam enabled",
            @"SpamOutgoingBlockingThreshold - Spam threshold for outgoing messages",
            @"SpoolPath - Path of the spool",
            @"SubmissionPort - Port used for submission port",
            @"SubmissionPortEnabled - Enable submission port",
            @"SubmissionPortIp - IP used for submission port",
            @"SubSpools - number of subspools",
            @"TimeBetweenAttempts - comma separated list of retry times",
            @"UserDefaultAuthType - Default user auth type",
            @"UserDefaultAutoTrustRecipients - Default mark recipients as trusted senders",
            @"UserDefaultBlockImages - Enable/disable automatic image loading in preview pane",
            @"UserDefaultComposeMethod - Default user compose method",
            @"UserDefaultComposeFont - Default user font for email messages",
            @"UserDefaultComposeFontSize - Default user font size (ex '12px') for email messages",
            @"UserDefaultDeleteMailOnForward - Delete messages after autoforwarding",
            @"UserDefaultDeleteOption - Message delete actions",
            @"UserDefaultDisableGreylisting - Default greylisting enabled setting for a user",
            @"UserDefaultEmbedReplies - Default setting for embedding replies for a user",
            @"UserDefaultEnableDomainkeySigning - Default setting for enabling a user domain key signing",
            @"UserDefaultEnableImapRetrieval - Default setting for enabling a user for IMAP retrieval",
            @"UserDefaultEnablePopRetrieval - Default setting for enabling a user for POP retrieval",
            @"UserDefaultEnableSmtpAccounts - Default setting for enabling a user for SMTP accounts",
            @"UserDefaultEnableSounds - Enable/disable chat sounds",
            @"UserDefaultForwardAs - Default forward as setting",
            @"UserDefaultForwardingAddress - Address to forward to",
            @"UserDefaultHeaderDisplay - Default header display for a user",
            @"UserDefaultHideFromLdap - Default setting for hiding user from LDAP",
            @"UserDefaultLockPassword - Enable/disable password changes",
            @"UserDefaultMailboxSize - Default mailbox size limit for a user",
            @"UserDefaultMarkPOP3DownloadsAsRead - Enable/disable marking POP3 downloads as read",
            @"UserDefaultPlusAddressingEnable - Default user setting for enabling plus addressing",
            @"UserDefaultPlusAddressingFolder - Default action for plus addressing",
            @"UserDefaultReplyMessageIndicator - Default text indicator for a reply portion of a message",
            @"UserDefaultRequestReceipts - Default user setting for read receipt requests",
            @"UserDefaultSaveCopyAssent - Default setting for handling a user's sent messages",
            @"UserDefaultSortBy - Default sort by view for a user",
            @"UserDefaultSortDescending - Enable/disable descending sort order",
            @"UserDefaultStartupPage - Set the default start page of a user",
            @"UserDefaultTimeZoneIndex - Time zone index",
            @"UserDefaultViewMessagesAs - View messages as Html or Text",
            @"UsersCanAutoCleanInbox - allows users to auto clean their inbox",
            @"UseTlsIfSupportedByRemoteServer - enables ZallaLio attempt to use TLS for outgoing messages if the remote server supports it",
            @"WelcomeWizardDisabled Enable or disable the welcome wizard"
}             )]string[] reqSettings)
        {
            // The result starts in its success state: empty message, code 0, Result true. Each
            // failure branch below overwrites all three fields. A successful run returns them
            // untouched, with only KeyValuePairs added.
            RequestSettingsResult returnResult = new RequestSettingsResult();
            returnResult.Message = @"";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Login receives the current HTTP Context along with the two credentials. Its return
            // value is tested in three ways below, and null must be handled first. Reading
            // SecurityFlags on a null reference would throw outside any try block.
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // A null user is reported as a lockout for too many recent login attempts. This is
            // kept apart from the UserData.Empty case, which means the credentials themselves were
            // rejected.
            if (user == null)
            {
                // Code -20 is also used for the permissions failure further down. A client
                // therefore cannot tell the two cases apart by ResultCode alone and has to compare
                // Message as well.
                returnResult.ResultCode = -20;
                returnResult.Message = @"You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
                return returnResult;
            }
            else if (user == UserData.Empty)
            {
                // -1 marks ordinary failed authentication: Login returned the UserData.Empty value
                // rather than null or a real user.
                returnResult.ResultCode = -1;
                returnResult.Message = @"Failed to log in.";
                returnResult.Result = false;
                return returnResult;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                // A valid login without the system-admin flag stops here. No setting is read for
                // callers who are not system admins, because the settings fetch comes only after
                // this check.
                returnResult.ResultCode = -20;
                returnResult.Message = @"Invalid Permissions.";
                returnResult.Result = false;
                return returnResult;
            }


            // This list collects one "name=value" string per matched request, in the order the
            // names appear in reqSettings. Nothing removes duplicate input, so a name listed twice
            // produces two identical entries.
            List<string> results = new List<string>();

            // All cases except adminusername read from this one object, so their values in a
            // single response come from the same fetch. The call sits before the try, so an
            // exception thrown here is not turned into the -5 result below. It leaves the method
            // instead.
            GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(user);
            // The try covers the loop and the final array copy. Any exception raised while reading
            // a member, calling ToString or formatting a value switches the whole response to the
            // failure state.
            try
            {
                // If reqSettings is null, the foreach throws NullReferenceException, which the
                // catch turns into code -5. An empty array skips the loop and returns success with
                // an empty KeyValuePairs array.
                foreach (String setting in reqSettings)
                {
                    // ToLowerInvariant makes matching case-insensitive and independent of the
                    // server's culture, so "SmtpBanner" and "SMTPBANNER" hit the same case. No
                    // trimming is done, so a name with surrounding spaces matches nothing. A null
                    // element throws here and fails the request. Example: { "Hostname",
                    // "SMTPLOGLEVEL", "bogus" } yields "hostname=..." and "SMTPLOGLEVEL=..." and
                    // nothing for "bogus".
                    switch (setting.ToLowerInvariant())
                    {
                        // Unlike every other case, this one makes its own RemoteWrapper call
                        // instead of reading the shared settings. Each occurrence of the name
                        // costs a separate lookup. If that lookup returns null, reading Username
                        // throws and the request ends with -5.
                        case "adminusername":
                            results.Add(@"adminusername=" + RemoteWrapper.GetPrimarySystemAdminLogin(user).Username);
                            break;

                        // The relay option is written through ToString. The caller receives
                        // whatever text that value's type produces, not a vocabulary defined in
                        // this method.
                        case "allowrelay":
                            results.Add(@"allowrelay=" + globalMailSettings.SMTPSettings.relayOption.ToString());
                            break;

                        // The stat-cleaner settings come in pairs: a number of months, and a
                        // separate flag that turns the deletion on. Each half is returned only
                        // under its own name, so a caller who needs both must request both.
                        case "deletedomainstatsafter":
                            results.Add(@"deletedomainstatsafter=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStatsMonths.ToString());
                            break;

                        case "deletedomainstatsafterenabled":
                            results.Add(@"deletedomainstatsafterenabled=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteDomainStats.ToString());
                            break;

                        case "deleteserverstatsafter":
                            results.Add(@"deleteserverstatsafter=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteServerStatsMonths.ToString());
                            break;

                        case "deleteserverstatsafterenabled":
                            results.Add(@"deleteserverstatsafterenabled=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteServerStats.ToString());
                            break;

                        case "deleteuserstatsafter":
                            results.Add(@"deleteuserstatsafter=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteUserStatsMonths.ToString());
                            break;

                        case "deleteuserstatsafterenabled":
                            results.Add(@"deleteuserstatsafterenabled=" + globalMailSettings.StatCleanerSettings.statCleanerAutoDeleteUserStats.ToString());
                            break;

                        // deliverydelay reads RelayInterval from the delivery settings and returns
                        // it as stored. This method does no unit conversion.
                        case "deliverydelay":
                            results.Add(@"deliverydelay=" + globalMailSettings.DeliverySettings.RelayInterval.ToString());
                            break;

                        // The outbound thread count returned is the MaxRelayThreads field of the
                        // delivery settings.
                        case "deliverythreads":
                            results.Add(@"deliverythreads=" + globalMailSettings.DeliverySettings.MaxRelayThreads.ToString());
                            break;

                        // The value comes from the EnforceSMTPAuth flag in the SMTP settings
                        // group.
                        case "enforcesmtpauthlocaldelivery":
                            results.Add(@"enforcesmtpauthlocaldelivery=" + globalMailSettings.SMTPSettings.EnforceSMTPAuth.ToString());
                            break;

                        // The command-line text is appended with plain concatenation rather than
                        // ToString, so a null value yields "executecommandline=" instead of
                        // throwing. The enabled flag and the timeout are separate names that read
                        // the same VirusSettings group.
                        case "executecommandline":
                            results.Add(@"executecommandline=" + globalMailSettings.VirusSettings.spoolExecutableCmdLine);
                            break;

                        case "executecommandlineenabled":
                            results.Add(@"executecommandlineenabled=" + globalMailSettings.VirusSettings.runExecutableOnSpoolMessages.ToString());
                            break;

                        case "executecommandlinetimeout":
                            results.Add(@"executecommandlinetimeout=" + globalMailSettings.VirusSettings.spoolExecutableTimeOut.ToString());
                            break;

                        // The hostname is a plain field joined by concatenation, so a null host
                        // name becomes an empty value after "=" rather than an exception.
                        case "hostname":
                            results.Add(@"hostname=" + globalMailSettings.ServerSettings.hostName);
                            break;

                        // The value is read from imapCommandIdleTimeoutInMinutes and returned
                        // exactly as stored, without any unit conversion in this method.
                        case "imapcommandtimeout":
                            results.Add(@"imapcommandtimeout=" + globalMailSettings.IMAPSettings.imapCommandIdleTimeoutInMinutes.ToString());
                            break;

                        case "imapidleenabled":
                            results.Add(@"imapidleenabled=" + globalMailSettings.IMAPSettings.imapIdle.ToString());
                            break;

                        // The IMAP limits come from IMAPSettings. The connection limit is taken
                        // from the imapConnections field.
                        case "imapmaxbadcommands":
                            results.Add(@"imapmaxbadcommands=" + globalMailSettings.IMAPSettings.imapMaxBadCommands.ToString());
                            break;

                        case "imapmaxconnections":
                            results.Add(@"imapmaxconnections=" + globalMailSettings.IMAPSettings.imapConnections.ToString());
                            break;

                        // The two LDAP timeouts are the idle timeouts in LDAPSettings, returned
                        // unchanged as numbers.
                        case "ldapcommandtimeout":
                            results.Add(@"ldapcommandtimeout=" + globalMailSettings.LDAPSettings.LDAP_CommandIdleTimeout.ToString());
                            break;

                        case "ldapsessiontimeout":
                            results.Add(@"ldapsessiontimeout=" + globalMailSettings.LDAPSettings.LDAP_SessionIdleTimeout.ToString());
                            break;

                        // The logout URL is the serverUrl field of SysAdminSettings. Its enable
                        // flag and its domain-override flag are separate names that read the same
                        // group.
                        case "logouturl":
                            results.Add(@"logouturl=" + globalMailSettings.SysAdminSettings.serverUrl);
                            break;

                        case "logouturlenabled":
                            results.Add(@"logouturlenabled=" + globalMailSettings.SysAdminSettings.redirectOnLogout.ToString());
                            break;

                        case "logouturloverrideenabled":
                            results.Add(@"logouturloverrideenabled=" + globalMailSettings.SysAdminSettings.allowDomainsToOverrideUrl.ToString());
                            break;

                        // The specified addresses are the default outbound bindings, returned as
                        // stored. When the field is null, concatenation leaves nothing after "=".
                        case "outboundip":
                            results.Add(@"outboundip=" + globalMailSettings.DeliverySettings.DefaultOutboundDeliveryBinding);
                            break;

                        case "outboundipv6":
                            results.Add(@"outboundipv6=" + globalMailSettings.DeliverySettings.DefaultOutboundDeliveryBindingIPv6);
                            break;

                        // The option names return how the outbound binding is chosen, through
                        // ToString of the stored binding option. The outboundip names above return
                        // the address. These are separate names, so reading one does not return
                        // the other.
                        case "outboundipoption":
                            results.Add(@"outboundipoption=" + globalMailSettings.DeliverySettings.OutboundDeliveryBinding.ToString());
                            break;

                        case "outboundipv6option":
                            results.Add(@"outboundipv6option=" + globalMailSettings.DeliverySettings.OutboundDeliveryBindingIPv6.ToString());
                            break;

                        case "popcommandtimeout":
                            results.Add(@"popcommandtimeout=" + globalMailSettings.POPSettings.popCommandIdleTimeoutInMinutes.ToString());
                            break;

                        case "popmaxbadcommands":
                            results.Add(@"popmaxbadcommands=" + globalMailSettings.POPSettings.popMaxBadCommands.ToString());
                            break;

                        // The POP connection limit is read from the maxPopThreads field of
                        // POPSettings.
                        case "popmaxconnections":
                            results.Add(@"popmaxconnections=" + globalMailSettings.POPSettings.maxPopThreads.ToString());
                            break;

                        // Download paths come from PathSettings. The interval and thread count for
                        // the same retrieval type come from MessageRetrievalSettings, so each of
                        // POP and IMAP retrieval spans two settings groups.
                        case "popretrievaldownloadpath":
                            results.Add(@"popretrievaldownloadpath=" + globalMailSettings.PathSettings.popRetrievalDownloadPath);
                            break;

                        case "popretrievalinterval":
                            results.Add(@"popretrievalinterval=" + globalMailSettings.MessageRetrievalSettings.popRetrievalInterval.ToString());
                            break;

                        case "popretrievalthreads":
                            results.Add(@"popretrievalthreads=" + globalMailSettings.MessageRetrievalSettings.maxPopRetrievalThreads.ToString());
                            break;

                        case "imapretrievaldownloadpath":
                            results.Add(@"imapretrievaldownloadpath=" + globalMailSettings.PathSettings.imapRetrievalDownloadPath);
                            break;

                        case "imapretrievalinterval":
                            results.Add(@"imapretrievalinterval=" + globalMailSettings.MessageRetrievalSettings.imapRetrievalInterval.ToString());
                            break;

                        case "imapretrievalthreads":
                            results.Add(@"imapretrievalthreads=" + globalMailSettings.MessageRetrievalSettings.maxImapRetrievalThreads.ToString());
                            break;

                        // The postmaster mailbox is concatenated directly. The domain-only
                        // delivery flag is a separate name in the same SysAdminSettings group.
                        case "postmastermailbox":
                            results.Add(@"postmastermailbox=" + globalMailSettings.SysAdminSettings.postMasterMailbox);
                            break;

                        case "deliverpostmastertodomainonly":
                            results.Add(@"deliverpostmastertodomainonly=" + globalMailSettings.SysAdminSettings.deliverPostmasterToDomainOnly.ToString());
                            break;

                        // primarydns and secondarydns return dns1 and dns2 as stored. An empty or
                        // null field comes back as the name followed by "=" and nothing else.
                        case "primarydns":
                            results.Add(@"primarydns=" + globalMailSettings.ServerSettings.dns1);
                            break;

                        case "secondarydns":
                            results.Add(@"secondarydns=" + globalMailSettings.ServerSettings.dns2);
                            break;

                        // The relay-bypass flag for authenticated sessions is read from
                        // SMTPSettings and written through ToString.
                        case "smtpauthbypassrelay":
                            results.Add(@"smtpauthbypassrelay=" + globalMailSettings.SMTPSettings.smtpAuthBypassRelay.ToString());
                            break;

                        case "smtpcommandtimeout":
                            results.Add(@"smtpcommandtimeout=" + globalMailSettings.SMTPSettings.smtpCommandIdleTimeout.ToString());
                            break;

                        case "smtpexpn":
                            results.Add(@"smtpexpn=" + globalMailSettings.SMTPSettings.smtpEnableExpn.ToString());
                            break;

                        case "smtpmaxbadcommands":
                            results.Add(@"smtpmaxbadcommands=" + globalMailSettings.SMTPSettings.smtpMaxBadCommands.ToString());
                            break;

                        // The bad-recipient limit is read from MaxBadConsecutiveRecipients, so the
                        // count returned is the consecutive-recipient limit stored there.
                        case "smtpmaxbadrecipients":
                            results.Add(@"smtpmaxbadrecipients=" + globalMailSettings.SMTPSettings.MaxBadConsecutiveRecipients.ToString());
                            break;

                        case "smtpmaxconnections":
                            results.Add(@"smtpmaxconnections=" + globalMailSettings.SMTPSettings.maxSmtpThreads.ToString());
                            break;

                        // The attribute list above is documentation only. Names accepted by a case
                        // label need not appear in it, and this one is matched by its label alone.
                        case "smtpmaxmessagespersession":
                            results.Add(@"smtpmaxmessagespersession=" + globalMailSettings.SMTPSettings.MaxMessagesPerSession.ToString());
                            break;

                        // This name and disableappendingofreceivedlineforauthenticatedmessages
                        // both return recievedAppendOption, so the two always carry the same
                        // value.
                        case "disablereceivedappend":
                            results.Add(@"disablereceivedappend=" + globalMailSettings.SMTPSettings.recievedAppendOption.ToString());
                            break;

                        case "smtpmaxhopcount":
                            results.Add(@"smtpmaxhopcount=" + globalMailSettings.SMTPSettings.smtpMaxHopCount.ToString());
                            break;

                        // The maximum message size is read from DeliverySettings rather than
                        // SMTPSettings, and returned as the megabyte figure held by that field.
                        case "smtpmaxmessagesize":
                            results.Add(@"smtpmaxmessagesize=" + globalMailSettings.DeliverySettings.MaxMessageSizeInMb.ToString());
                            break;

                        // The session timeout value and its enable flag are separate names, both
                        // read from SMTPSettings.
                        case "smtpsessiontimeout":
                            results.Add(@"smtpsessiontimeout=" + globalMailSettings.SMTPSettings.smtpSessionTimeout.ToString());
                            break;

                        case "smtpsessiontimeoutenabled":
                            results.Add(@"smtpsessiontimeoutenabled=" + globalMailSettings.SMTPSettings.smtpSessionTimeoutEnabled.ToString());
                            break;

                        // smtpauthheader returns the AuthHeaderOnOut field of SMTPSettings through
                        // ToString.
                        case "smtpauthheader":
                            results.Add(@"smtpauthheader=" + globalMailSettings.SMTPSettings.AuthHeaderOnOut.ToString());
                            break;
                        case "smtpvrfy":
                            results.Add(@"smtpvrfy=" + globalMailSettings.SMTPSettings.smtpEnableVrfy.ToString());
                            break;

                        // The spam check thread limit is maxSpamThreads in SpamCheckSettings.
                        case "spamcheckthreads":
                            results.Add(@"spamcheckthreads=" + globalMailSettings.SpamCheckSettings.maxSpamThreads.ToString());
                            break;

                        case "spoolpath":
                            results.Add(@"spoolpath=" + globalMailSettings.PathSettings.spoolPath);
                            break;

                        // The sub-spool count is read from SpoolSubSpools in DeliverySettings.
                        case "subspools":
                            results.Add(@"subspools=" + globalMailSettings.DeliverySettings.SpoolSubSpools.ToString());
                            break;

                        // Retry times are returned as the stored RelayRetryTimes value, with no
                        // parsing. Whatever separators the field holds reach the caller unchanged.
                        case "timebetweenattempts":
                            results.Add(@"timebetweenattempts=" + globalMailSettings.DeliverySettings.RelayRetryTimes);
                            break;

                        // From here many cases use string.Format instead of concatenation. Both
                        // produce the value's string form, and both write an empty value for null,
                        // so the entry format stays the same.
                        case "greylistingblockperiod":
                            results.Add(string.Format(@"greylistingblockperiod={0}", globalMailSettings.GreyList.BlockPeriodInMinutes));
                            break;

                        // The pass period is PassedMessageExpirationInMinutes and the block period
                        // above is BlockPeriodInMinutes. Both are returned as stored minute
                        // counts.
                        case "greylistingpassperiod":
                            results.Add(string.Format(@"greylistingpassperiod={0}", globalMailSettings.GreyList.PassedMessageExpirationInMinutes));
                            break;

                        // Record expiration is counted in days, unlike the two minute-based
                        // greylisting periods above.
                        case "greylistingrecordexpiration":
                            results.Add(string.Format(@"greylistingrecordexpiration={0}", globalMailSettings.GreyList.RecordExpirationInDays));
                            break;

                        // Enum.GetName returns the GreyListFilterOption member name for the stored
                        // value. If no defined member has that value, it returns null and the
                        // entry becomes "greylistingfilteroption=" with nothing after it.
                        case "greylistingfilteroption":
                            results.Add(string.Format(@"greylistingfilteroption={0}", Enum.GetName(typeof(GreyListFilterOption), globalMailSettings.GreyList.FilterOption)));
                            break;

                        // greylistingenabled and spamgreylistenable, further down, both read
                        // GreyList.Enabled, so they always report the same value.
                        case "greylistingenabled":
                            results.Add(string.Format(@"greylistingenabled={0}", globalMailSettings.GreyList.Enabled));
                            break;

                        case "greylistingenableuserstooverride":
                            results.Add(string.Format(@"greylistingenableuserstooverride={0}", globalMailSettings.GreyList.UserOverrideEnabled));
                            break;

                        case "greylistifthecountryfortheipaddressisunknown":
                            results.Add(string.Format(@"greylistifthecountryfortheipaddressisunknown={0}", globalMailSettings.GreyList.EnableForIpWithUnknownCountry));
                            break;

                        // Password rules come from PasswordSettings. The minimum length and its
                        // enable flag are separate names, so a length is returned even when the
                        // flag is off.
                        case "minimumpasswordlength":
                            results.Add(string.Format(@"minimumpasswordlength={0}", globalMailSettings.PasswordSettings.passLength));
                            break;

                        case "minimumpasswordlengthenabled":
                            results.Add(string.Format(@"minimumpasswordlengthenabled={0}", globalMailSettings.PasswordSettings.passLengthEnabled));
                            break;

                        case "passwordrequiresnumber":
                            results.Add(string.Format(@"passwordrequiresnumber={0}", globalMailSettings.PasswordSettings.passNumber));
                            break;

                        case "passwordrequirescapitalletter":
                            results.Add(string.Format(@"passwordrequirescapitalletter={0}", globalMailSettings.PasswordSettings.passCapital));
                            break;

                        case "passwordrequireslowercaseletter":
                            results.Add(string.Format(@"passwordrequireslowercaseletter={0}", globalMailSettings.PasswordSettings.passLower));
                            break;

                        case "passwordrequiressymbol":
                            results.Add(string.Format(@"passwordrequiressymbol={0}", globalMailSettings.PasswordSettings.passSymbol));
                            break;

                        case "passwordmustnotmatchusername":
                            results.Add(string.Format(@"passwordmustnotmatchusername={0}", globalMailSettings.PasswordSettings.passNotUsername));
                            break;

                        case "passwordstrengthdisabledforexistingpasswords":
                            results.Add(string.Format(@"passwordstrengthdisabledforexistingpasswords={0}", globalMailSettings.PasswordSettings.disablePassStrength));
                            break;

                        // Both spellings are accepted, but the entry is always written as
                        // "passwordretievalenabled". A caller asking for
                        // "passwordretrievalenabled" must look for the other spelling in
                        // KeyValuePairs.
                        case "passwordretievalenabled":
                        case "passwordretrievalenabled":
                            results.Add(string.Format(@"passwordretievalenabled={0}", globalMailSettings.PasswordSettings.EnablePasswordRetrieval));
                            break;

                        case "preventcommonpasswords":
                            results.Add(string.Format(@"preventcommonpasswords={0}", globalMailSettings.PasswordSettings.PreventCommonPasswords));
                            break;

                        // preventpreviouspasswords reads the preventPreviousPasswords field of
                        // PasswordSettings, alongside the other password rules.
                        case "preventpreviouspasswords":
                            results.Add(string.Format(@"preventpreviouspasswords={0}", globalMailSettings.PasswordSettings.preventPreviousPasswords));
                            break;

                        // Both attempt counts come from DeliverySettings and are returned as
                        // stored numbers.
                        case "attemptsbeforebouncingduetodnserrors":
                            results.Add(string.Format(@"attemptsbeforebouncingduetodnserrors={0}", globalMailSettings.DeliverySettings.BounceDnsErrorsAfterXAttempts));
                            break;

                        case "notifyofdelayafterxattempts":
                            results.Add(string.Format(@"notifyofdelayafterxattempts={0}", globalMailSettings.DeliverySettings.NotifyOfDelayAfterXAttempts));
                            break;

                        // Each indexing case maps one name to one IndexSettings field. For
                        // example, indexingsegmentsbeforeoptimizing returns
                        // IndexSegmentFileCountBeforeOptimization.
                        case "indexingmaxthreads":
                            results.Add(string.Format(@"indexingmaxthreads={0}", globalMailSettings.IndexSettings.MaxThreads));
                            break;

                        case "indexingsegmentsbeforeoptimizing":
                            results.Add(string.Format(@"indexingsegmentsbeforeoptimizing={0}", globalMailSettings.IndexSettings.IndexSegmentFileCountBeforeOptimization));
                            break;

                        case "indexingitemsbeforegarbagecollection":
                            results.Add(string.Format(@"indexingitemsbeforegarbagecollection={0}", globalMailSettings.IndexSettings.ItemsToIndexBeforeForcingGarbageCollection));
                            break;

                        case "indexingitemsperpass":
                            results.Add(string.Format(@"indexingitemsperpass={0}", globalMailSettings.IndexSettings.ItemsToIndexPerPass));
                            break;

                        case "indexingsecondsinqueuebeforeindex":
                            results.Add(string.Format(@"indexingsecondsinqueuebeforeindex={0}", globalMailSettings.IndexSettings.SecondsInQueueBeforeIndex));
                            break;

                        case "indexingitemsdeletedbeforeoptimizing":
                            results.Add(string.Format(@"indexingitemsdeletedbeforeoptimizing={0}", globalMailSettings.IndexSettings.NumberOfDeletedDocumentsBeforeOptimize));
                            break;

                        // Banners are free text placed after "=". If a banner itself contains "=",
                        // a client parsing the entry has to split at the first "=" only.
                        case "popbanner":
                            results.Add(string.Format(@"popbanner={0}", globalMailSettings.POPSettings.popBanner));
                            break;

                        case "imapbanner":
                            results.Add(string.Format(@"imapbanner={0}", globalMailSettings.IMAPSettings.imapBanner));
                            break;

                        case "smtpbanner":
                            results.Add(string.Format(@"smtpbanner={0}", globalMailSettings.SMTPSettings.smtpBanner));
                            break;

                        // disableauthlogin returns the smtpNoAuthLogin flag of SMTPSettings.
                        case "disableauthlogin":
                            results.Add(string.Format(@"disableauthlogin={0}", globalMailSettings.SMTPSettings.smtpNoAuthLogin));
                            break;

                        // This reads the same recievedAppendOption field as disablereceivedappend.
                        // Wrapping ToString inside string.Format gives the same text as that case.
                        case "disableappendingofreceivedlineforauthenticatedmessages":
                            results.Add(string.Format(@"disableappendingofreceivedlineforauthenticatedmessages={0}", globalMailSettings.SMTPSettings.recievedAppendOption.ToString()));
                            break;

                        // The DNS caching and opportunistic TLS flags come from ServerSettings,
                        // the group that also holds the hostname and the DNS server entries.
                        case "dnscachingenabled":
                            results.Add(string.Format(@"dnscachingenabled={0}", globalMailSettings.ServerSettings.enableDnsCache));
                            break;

                        case "usetlsifsupportedbyremoteserver":
                            results.Add(string.Format(@"usetlsifsupportedbyremoteserver={0}", globalMailSettings.ServerSettings.enableTlsIfAvailable));
                            break;

                        // The file storage values sit two levels deep, under FileRestriction. The
                        // size case returns the field named in kilobytes, as stored.
                        case "filestoragemaxfilesizeenabled":
                            results.Add(string.Format(@"filestoragemaxfilesizeenabled={0}", globalMailSettings.FileStorageSettings.FileRestriction.MaxSizeEnabled));
                            break;

                        case "filestoragemaxfilesize":
                            results.Add(string.Format(@"filestoragemaxfilesize={0}", globalMailSettings.FileStorageSettings.FileRestriction.MaxSizeInKb));
                            break;

                        // logpath comes from PathSettings. The log cleaning flag and interval
                        // below come from LogSettings instead.
                        case "logpath":
                            results.Add(string.Format(@"logpath={0}", globalMailSettings.PathSettings.logPath));
                             break;

                        case "deletelogfilesafterenabled":
                            results.Add(string.Format(@"deletelogfilesafterenabled={0}", globalMailSettings.LogSettings.logCleaningEnabled));
                             break;

                        case "deletelogfilesafter":
                            results.Add(string.Format(@"deletelogfilesafter={0}", globalMailSettings.LogSettings.logCleaningInterval));
                             break;

                        // Both auto-clean permissions are read from AutoCleanSettings.
                        case "domainscanoverrideautocleansettings":
                            results.Add(string.Format(@"domainscanoverrideautocleansettings={0}", globalMailSettings.AutoCleanSettings.AutoCleanAllowDomainOverride));
                             break;

                        case "userscanautocleaninbox":
                            results.Add(string.Format(@"userscanautocleaninbox={0}", globalMailSettings.AutoCleanSettings.AutoCleanAllowInbox));
                            break;

                        // Footer settings all come from FooterSettings. footertext returns the raw
                        // text, including any line breaks it holds, inside a single entry.
                        case "footerenabledforalloutgoingmessages":
                            results.Add(string.Format(@"footerenabledforalloutgoingmessages={0}", globalMailSettings.FooterSettings.Enabled));
                            break;

                        case "footerappliestomailinglists":
                            results.Add(string.Format(@"footerappliestomailinglists={0}", globalMailSettings.FooterSettings.ApplyToMailingLists));
                            break;

                        case "footerallowdomainoverride":
                            results.Add(string.Format(@"footerallowdomainoverride={0}", globalMailSettings.FooterSettings.AllowOverride));
                            break;

                        case "footertext":
                            results.Add(string.Format(@"footertext={0}", globalMailSettings.FooterSettings.FooterText));
                            break;

                        // The welcome wizard flag in SysAdminSettings is written through
                        // concatenation and ToString.
                        case "welcomewizarddisabled":
                            results.Add(@"welcomewizarddisabled=" + globalMailSettings.SysAdminSettings.welcomeWizardDisabled.ToString());
                            break;

                        // rootmailpath is read from PathSettings, like the spool, log and
                        // retrieval paths.
                        case "rootmailpath":
                            results.Add(string.Format(@"rootmailpath={0}", globalMailSettings.PathSettings.rootMailPath));
                            break;

                        // From here to userdefaultauthtype, each name maps to one field of
                        // UserDefaultSettings. Some values get an explicit ToString and others are
                        // concatenated directly.
                        case "userdefaulttimezoneindex":
                            results.Add(@"userdefaulttimezoneindex=" + globalMailSettings.UserDefaultSettings.TimeZoneIndex.ToString());
                            break;

                        case "userdefaultmailboxsize":
                            results.Add(@"userdefaultmailboxsize=" + globalMailSettings.UserDefaultSettings.MailboxSize.ToString());
                            break;

                        case "userdefaultlockpassword":
                            results.Add(@"userdefaultlockpassword=" + globalMailSettings.UserDefaultSettings.LockPassword.ToString());
                            break;

                        case "userdefaulthidefromldap":
                            results.Add(@"userdefaulthidefromldap=" + globalMailSettings.UserDefaultSettings.HideFromLdap.ToString());
                            break;

                        case "userdefaultforwardingaddress":
                            results.Add(@"userdefaultforwardingaddress=" + globalMailSettings.UserDefaultSettings.ForwardingAddress);
                            break;

                        case "userdefaultdeletemailonforward":
                            results.Add(@"userdefaultdeletemailonforward=" + globalMailSettings.UserDefaultSettings.DeleteMailOnForward.ToString());
                            break;

                        case "userdefaultblockimages":
                            results.Add(@"userdefaultblockimages=" + globalMailSettings.UserDefaultSettings.BlockImages.ToString());
                            break;

                        case "userdefaultenablesounds":
                            results.Add(@"userdefaultenablesounds=" + globalMailSettings.UserDefaultSettings.EnableSounds.ToString());
                            break;

                        case "userdefaultmarkpop3downloadsasread":
                            results.Add(@"userdefaultmarkpop3downloadsasread=" + globalMailSettings.UserDefaultSettings.MarkPOP3DownloadsAsRead.ToString());
                            break;

                        case "userdefaultplusaddressingenable":
                            results.Add(@"userdefaultplusaddressingenable=" + globalMailSettings.UserDefaultSettings.PlusAddressingEnable.ToString());
                            break;

                        // This value is concatenated without an explicit ToString, as are sort
                        // order, view mode, startup page, compose and forwarding fields below. A
                        // null field therefore gives an empty entry rather than an exception.
                        case "userdefaultplusaddressingfolder":
                            results.Add(@"userdefaultplusaddressingfolder=" + globalMailSettings.UserDefaultSettings.PlusAddressingFolder);
                            break;

                        case "userdefaultsortby":
                            results.Add(@"userdefaultsortby=" + globalMailSettings.UserDefaultSettings.SortBy);
                            break;

                        case "userdefaultsortdescending":
                            results.Add(@"userdefaultsortdescending=" + globalMailSettings.UserDefaultSettings.SortDescending.ToString());
                            break;

                        case "userdefaultviewmessagesas":
                            results.Add(@"userdefaultviewmessagesas=" + globalMailSettings.UserDefaultSettings.ViewMessagesAs);
                            break;

                        // DeleteOption is written through an explicit ToString, which would throw
                        // if the field held a null reference.
                        case "userdefaultdeleteoption":
                            results.Add(@"userdefaultdeleteoption=" + globalMailSettings.UserDefaultSettings.DeleteOption.ToString());
                            break;

                        case "userdefaultstartuppage":
                            results.Add(@"userdefaultstartuppage=" + globalMailSettings.UserDefaultSettings.StartupPage);
                            break;

                        case "userdefaultcomposemethod":
                            results.Add(@"userdefaultcomposemethod=" + globalMailSettings.UserDefaultSettings.ComposeMethod);
                            break;

                        case "userdefaultcomposefont":
                            results.Add(@"userdefaultcomposefont=" + globalMailSettings.UserDefaultSettings.ComposeFont);
                            break;

                        case "userdefaultcomposefontsize":
                            results.Add(@"userdefaultcomposefontsize=" + globalMailSettings.UserDefaultSettings.ComposeFontSize);
                            break;

                        case "userdefaultforwardas":
                            results.Add(@"userdefaultforwardas=" + globalMailSettings.UserDefaultSettings.ForwardAs);
                            break;

                        case "userdefaultheaderdisplay":
                            results.Add(@"userdefaultheaderdisplay=" + globalMailSettings.UserDefaultSettings.HeaderDisplay);
                            break;

                        case "userdefaultreplymessageindicator":
                            results.Add(@"userdefaultreplymessageindicator=" + globalMailSettings.UserDefaultSettings.ReplyMessageIndicator);
                            break;

                        case "userdefaultembedreplies":
                            results.Add(@"userdefaultembedreplies=" + globalMailSettings.UserDefaultSettings.EmbedReplies.ToString());
                            break;

                        case "userdefaultsavecopyassent":
                            results.Add(@"userdefaultsavecopyassent=" + globalMailSettings.UserDefaultSettings.SaveCopyAsSent.ToString());
                            break;

                        case "userdefaultrequestreceipts":
                            results.Add(@"userdefaultrequestreceipts=" + globalMailSettings.UserDefaultSettings.RequestReceipts.ToString());
                            break;

                        case "userdefaultautotrustrecipients":
                            results.Add(@"userdefaultautotrustrecipients=" + globalMailSettings.UserDefaultSettings.AutoTrustRecipients.ToString());
                            break;

                        case "userdefaultenabledomainkeysigning":
                            results.Add(@"userdefaultenabledomainkeysigning=" + globalMailSettings.UserDefaultSettings.EnableDomainKeySigning.ToString());
                            break;

                        case "userdefaultdisablegreylisting":
                            results.Add(@"userdefaultdisablegreylisting=" + globalMailSettings.UserDefaultSettings.DisableGreylisting.ToString());
                            break;

                        // The three retrieval and SMTP account defaults read the
                        // UserEnable-prefixed fields of UserDefaultSettings.
                        case "userdefaultenablepopretrieval":
                            results.Add(@"userdefaultenablepopretrieval=" + globalMailSettings.UserDefaultSettings.UserEnablePopRetrieval.ToString());
                            break;

                        case "userdefaultenableimapretrieval":
                            results.Add(@"userdefaultenableimapretrieval=" + globalMailSettings.UserDefaultSettings.UserEnableImapRetrieval.ToString());
                            break;

                        case "userdefaultenablesmtpaccounts":
                            results.Add(@"userdefaultenablesmtpaccounts=" + globalMailSettings.UserDefaultSettings.UserEnableSmtpAccounts.ToString());
                            break;

                        // AuthType is the last user-default case and is written through ToString.
                        case "userdefaultauthtype":
                            results.Add(@"userdefaultauthtype=" + globalMailSettings.UserDefaultSettings.AuthType.ToString());
                            break;

                        // The ClamAV flag is read from SpamCheckClamD, a separate group from the
                        // SpamCheckSettings used by the neighbouring spam cases.
                        case "spamcheckclamenable":
                            results.Add(@"spamcheckclamenable=" + globalMailSettings.SpamCheckClamD.Enabled.ToString());
                            break;

                        // Outgoing and SMTP spam blocking each come as an enable flag and a
                        // threshold, all read from SpamCheckSettings.
                        case "spamoutgoingblockingenable":
                            results.Add(@"spamoutgoingblockingenable=" + globalMailSettings.SpamCheckSettings.spamOutgoingSpamBlockingEnabled.ToString());
                            break;

                        case "spamoutgoingblockingthreshold":
                            results.Add(@"spamoutgoingblockingthreshold=" + globalMailSettings.SpamCheckSettings.spamOutgoingBlockThreshold.ToString());
                            break;

                        case "spamblockingenable":
                            results.Add(@"spamblockingenable=" + globalMailSettings.SpamCheckSettings.spamSmtpBlockingEnabled.ToString());
                            break;

                        case "spamblockingthreshold":
                            results.Add(@"spamblockingthreshold=" + globalMailSettings.SpamCheckSettings.spamSmtpBlockThreshold.ToString());
                            break;

                        // This returns the same GreyList.Enabled flag as greylistingenabled. The
                        // spam threshold and its enable flag below also come from the GreyList
                        // group, not from SpamCheckSettings.
                        case "spamgreylistenable":
                            results.Add(@"spamgreylistenable=" + globalMailSettings.GreyList.Enabled.ToString());
                            break;

                        case "spamgreylistthresholdenable":
                            results.Add(@"spamgreylistthresholdenable=" + globalMailSettings.GreyList.SpamThresholdEnabled.ToString());
                            break;

                        case "spamgreylistthreshold":
                            results.Add(@"spamgreylistthreshold=" + globalMailSettings.GreyList.SpamThreshold.ToString());
                            break;

                        // The requested name is "archive", but the entry is written as
                        // "archivepath=...". A client matching responses by the requested name
                        // will not find it under "archive".
                        case "archive":
                            results.Add(@"archivepath=" + globalMailSettings.PathSettings.archivePath);
                            break;

                        // Both archive flags come from ArchiveSettings, separate from the archive
                        // path in PathSettings.
                        case "archiveallincomingmessages":
                            results.Add(@"archiveallincomingmessages=" + globalMailSettings.ArchiveSettings.archiveAllIncomingMessages.ToString());
                            break;

                        case "archivealloutgoingmessages":
                            results.Add(@"archivealloutgoingmessages=" + globalMailSettings.ArchiveSettings.archiveAllOutgoingMessages.ToString());
                            break;
                        #region Log Levels
                        // Log-level entries are keyed with the setting string exactly as the
                        // caller sent it, not the lowercase label. "ActiveSyncLogLevel" comes back
                        // as "ActiveSyncLogLevel=...", while the other cases answer in lowercase.
                        // The stored number is cast to LogLevels, whose ToString gives the member
                        // name, or the number as text if no member has that value.
                        case "activesyncloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.activeSyncLogLevel).ToString()}");
                            break;
                        case "deliveryloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.deliveryLogLevel).ToString()}");
                            break;
                        case "imaploglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.imapLogLevel).ToString()}");
                            break;
                        case "imapretrievalloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.imapRetrievalLogLevel).ToString()}");
                            break;
                        case "ldaploglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.LDAP_LogLevel).ToString()}");
                            break;
                        case "indexingloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.indexingLogLevel).ToString()}");
                            break;
                        case "messageidloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.messageIDLogLevel).ToString()}");
                            break;
                        case "eventloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.eventsLogLevel).ToString()}");
                            break;
                        case "poploglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.popLogLevel).ToString()}");
                            break;
                        case "popretrievalloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.popRetrievalLogLevel).ToString()}");
                            break;
                        case "smtploglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.smtpLogLevel).ToString()}");
                            break;
                        case "syncmlloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.syncMLLogLevel).ToString()}");
                            break;
                        case "mailboximportloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.mailboxImportLogLevel).ToString()}");
                            break;
                        case "webdavloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.webDAVLogLevel).ToString()}");
                            break;
                        // administrativeloglevel returns the webMailLogLevel field of LogSettings.
                        case "administrativeloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.webMailLogLevel).ToString()}");
                            break;
                        case "ewsloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.ewsLogLevel).ToString()}");
                            break;
                        case "maintenanceloglevel":
                            results.Add($"{setting}={((LogLevels)globalMailSettings.LogSettings.maintenanceLogLevel).ToString()}");
                            break;
                        // Unrecognised names land here and add nothing, without changing Result or
                        // Message. The response simply has fewer entries than were requested.
                        default:
                            break;
                            #endregion
                    }
                }
                // The array is built only after the loop completes. If an exception occurs midway,
                // entries already collected are discarded and not returned.
                returnResult.KeyValuePairs = results.ToArray();
            }
            catch (Exception)
            {
                // -5 is reported for any exception in the loop, whatever its cause. The message
                // names the requested settings even when the failure came from reading a value.
                // KeyValuePairs keeps whatever it held before the try.
                returnResult.ResultCode = -5;
                returnResult.Message = @"One or more of the settings you have specified is invalid.";
                returnResult.Result = false;
                return returnResult;
            }
            // Reached only on success, with the defaults set at the start and the collected pairs
            // attached.
            return returnResult;

        }
    }
}
