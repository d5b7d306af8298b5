using EvbeDex.Common;

namespace RenbeRix.HelperClasses
{
    public static partial class Strings
    {
        public static partial class Reports
        {
            /// <summary>
            /// Each nested class groups the texts of one page, and its name is the middle part of
            /// every resource key inside it. Renaming the class does not change the keys. The
            /// literal strings in the getters must be edited by hand to stay in step.
            /// </summary>
            public static class frmEditEmailReport
            {
                public static string RptNoCustom
                {
                    // The key follows the pattern "<section>.<class>_<property>". Here that gives
                    // "Reports.frmEditEmailReport_RptNoCustom". The resource file entry must carry
                    // exactly this name.
                    get { return ResourceManager.GetGlobalResourceString("Reports.frmEditEmailReport_RptNoCustom"); }
                }
            }
            /// <summary>
            /// This is a different class from frmEditEmailReport above, which differs only by the
            /// trailing "s". Its keys use "frmEditEmailReports_" and the two must not be swapped.
            /// </summary>
            public static class frmEditEmailReports
            {
                /// <summary>
                /// Item {0} of {1}
                /// </summary>
                public static string ReportItem
                {
                    // The text takes two placeholders, {0} and {1}. The caller has to pass both to
                    // string.Format, or formatting throws. For example, 3 and 10 give "Item 3 of
                    // 10".
                    get { return ResourceManager.GetGlobalResourceString("Reports.frmEditEmailReports_ReportItem"); }
                }
            }
            public static class frmReport
            {
                /// <summary>
                /// There was an error viewing the selected report, check the logs for more details.&lt;br&gt;&lt;br&gt;Error:&lt;br&gt;
                /// </summary>
                public static string ErrorOnPageLoad
                {
                    // The text ends with a line break tag and an "Error:" label, so the caller
                    // appends the error detail after it. Because it holds markup, it has to reach
                    // the page unencoded, or the tags show as literal text.
                    get { return ResourceManager.GetGlobalResourceString("Reports.frmReport_ErrorOnPageLoad"); }
                }
            }
        }
        public static partial class SystemAdmin
        {
            /// <summary>
            /// ActiveSync mailbox page texts. Each getter looks the text up again on every access,
            /// so a change of UI culture between requests takes effect without restarting.
            /// </summary>
            public static class frmAddActiveSyncMailbox
            {
                public static string OverLimit
                {
                    // This has the same property shape as UserNotFound below but a separate key,
                    // so each text is translated on its own.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmAddActiveSyncMailbox_OverLimit"); }
                }
                /// <summary>
                /// Specified user not found.
                /// </summary>
                public static string UserNotFound
                {
                    // This text matches frmImpersonateUser.UserNotFound, but it reads its own key
                    // under "frmAddActiveSyncMailbox_". Changing one translation leaves the other
                    // as it was.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmAddActiveSyncMailbox_UserNotFound"); }
                }
            }
            /// <summary>
            /// Texts for the IP and port binding page.
            /// </summary>
            public static class frmBinding
            {
                /// <summary>
                /// Error deleting ip address.
                /// </summary>
                public static string ErrorDeletingServerIp
                {
                    // The key says "ServerIp" while the property says "ErrorDeletingServerIp". The
                    // key, not the property name, is what the resource file must match.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmBinding_ErrorDeletingServerIp"); }
                }
                /// <summary>
                /// Specified IP Address is empty or invalid.
                /// </summary>
                public static string InvalidIP
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmBinding_InvalidIP"); }
                }
                /// <summary>
                /// You have configured SSL to use the same port ({0}) number as one of the non SSL connections.&lt;br&gt;&lt;br&gt;Each connection should use a unique port number.
                /// </summary>
                public static string SamePortUsedTwice
                {
                    // {0} is the port number that collides. The text holds line break markup, so
                    // it has to be written unencoded.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmBinding_SamePortUsedTwice"); }
                }
            }
            /// <summary>
            /// Texts for adding blacklist entries.
            /// </summary>
            public static class frmBlackListAdd
            {
                public static string MustSelectOneOption
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmBlackListAdd_MustSelectOneOption"); }
                }
            }
            /// <summary>
            /// Labels for the custom header page. The key for Value is
            /// "SystemAdmin.frmCustomHeader_Value".
            /// </summary>
            public static class frmCustomHeader
            {
                public static string Value
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmCustomHeader_Value"); }
                }
                public static string Weight
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmCustomHeader_Weight"); }
                }
            }
            /// <summary>
            /// Dashboard labels. Several of them, such as CPU, Memory and Server, end in a trailing
            /// space so a value can be appended directly after the label.
            /// </summary>
            public static class frmDashboardSystem
            {
                /// <summary>
                /// CPU: 
                /// </summary>
                public static string CPU
                {
                    // The trailing space in the text belongs to the resource value. Trimming it in
                    // the resource file would run the label into the appended number.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_CPU"); }
                }
                /// <summary>
                /// DNS Cache Hits&lt;br&gt;
                /// Misses
                /// </summary>
                public static string DNSCacheHitsMisses
                {
                    // The text spans a line break tag, so it renders as a two-line header and must
                    // not be HTML encoded.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_DNSCacheHitsMisses"); }
                }
                /// <summary>
                /// Items In DNS Cache
                /// </summary>
                public static string ItemsInDNSCache
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_ItemsInDNSCache"); }
                }
                /// <summary>
                /// Memory: 
                /// </summary>
                public static string Memory
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_Memory"); }
                }
                /// <summary>
                /// Server: 
                /// </summary>
                public static string Server
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_Server"); }
                }
                /// <summary>
                /// Started At
                /// </summary>
                public static string StartedAt
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_StartedAt"); }
                }
                /// <summary>
                /// Uptime
                /// </summary>
                public static string UptimeHeader
                {
                    // The property is called UptimeHeader, and the key keeps the "Header" suffix
                    // as well: "SystemAdmin.frmDashboardSystem_UptimeHeader".
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDashboardSystem_UptimeHeader"); }
                }
            }
            /// <summary>
            /// Texts for the default domain settings page.
            /// </summary>
            public static class frmDefaultDomainSettings
            {
                /// <summary>
                /// Domain Path
                /// </summary>
                public static string DomainPath
                {
                    // This has the same wording as frmDomain.DomainPath, but it is a separate key,
                    // "SystemAdmin.frmDefaultDomainSettings_DomainPath".
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDefaultDomainSettings_DomainPath"); }
                }
                /// <summary>
                /// 0 (zero) is Unlimited
                /// </summary>
                public static string ZeroIsUnlimited
                {
                    // This is a hint shown beside limit fields. It describes the rule that a zero
                    // limit means no limit, and the page logic that reads those fields must keep
                    // that meaning for the hint to stay true.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDefaultDomainSettings_ZeroIsUnlimited"); }
                }
            }
            /// <summary>
            /// Texts for adding and editing a single domain. Several entries are format strings
            /// whose placeholders the caller must fill.
            /// </summary>
            public static class frmDomain
            {
                /// <summary>
                /// Disable Domain
                /// </summary>
                public static string DisableDomain
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_DisableDomain"); }
                }
                /// <summary>
                /// Domain Path
                /// </summary>
                public static string DomainPath
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_DomainPath"); }
                }
                /// <summary>
                /// Domain was reloaded.
                /// </summary>
                public static string DomainWasReloaded
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_DomainWasReloaded"); }
                }
                /// <summary>
                /// Cannot bind this domain to IP {0} because it is already bound to domain {1}.
                /// </summary>
                public static string ErrorCannotBindToIP
                {
                    // This takes two arguments: {0} is the IP address and {1} is the domain
                    // already bound to it. Passing them in the other order swaps them in the
                    // message.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorCannotBindToIP"); }
                }
                public static string ErrorCannotCreateAdminUser
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorCannotCreateAdminUser"); }
                }
                /// <summary>
                /// Cannot rename a domain from this interface, use the ZallaLio Control Panel.
                /// </summary>
                public static string ErrorCannotRename
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorCannotRename"); }
                }
                public static string ErrorCannotSetUserAsAdmin
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorCannotSetUserAsAdmin"); }
                }
                /// <summary>
                /// The domain '{0}' already exists on the system.
                /// </summary>
                public static string ErrorDomainAlreadyExists
                {
                    // {0} is the domain name, shown inside single quotes in the text.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorDomainAlreadyExists"); }
                }
                /// <summary>
                /// Failed to add domain '{0}'.
                /// </summary>
                public static string ErrorFailedToAddDomainX
                {
                    // {0} is the domain name. The "X" suffix in the property name marks that it
                    // takes an argument.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorFailedToAddDomainX"); }
                }
                /// <summary>
                /// Failed to save domain.
                /// </summary>
                public static string ErrorFailedToSaveDomain
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorFailedToSaveDomain"); }
                }
                /// <summary>
                /// Failed to save some settings.
                /// </summary>
                public static string ErrorFailedToSaveSomeSettings
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorFailedToSaveSomeSettings"); }
                }
                /// <summary>
                /// Failed to update path.
                /// </summary>
                public static string ErrorFailedToUpdatePath
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorFailedToUpdatePath"); }
                }
                public static string ErrorGettingADUsers
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorGettingADUsers"); }
                }
                /// <summary>
                /// Domain name is invalid.
                /// </summary>
                public static string ErrorInvalidDomain
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorInvalidDomain"); }
                }
                public static string ErrorInvalidInput
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorInvalidInput"); }
                }
                /// <summary>
                /// Added domain would exceed license limits.
                /// </summary>
                public static string ErrorLicenseLimit
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorLicenseLimit"); }
                }
                /// <summary>
                /// Username already exists.
                /// </summary>
                public static string ErrorUsernameExists
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_ErrorUsernameExists"); }
                }
                /// <summary>
                /// Mail List Command Address
                /// </summary>
                public static string MailListCommandAddress
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_MailListCommandAddress"); }
                }
                /// <summary>
                /// Max Message Size
                /// </summary>
                public static string MaxMessageSize
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_MaxMessageSize"); }
                }
                /// <summary>
                /// Password
                /// </summary>
                public static string Password
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_Password"); }
                }
                /// <summary>
                /// Unassigned
                /// </summary>
                public static string Unassigned
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_Unassigned"); }
                }
                /// <summary>
                /// Use existing user as domain administrator
                /// </summary>
                public static string UseExistingUser
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_UseExistingUser"); }
                }
                /// <summary>
                /// Domain Administrator Username
                /// </summary>
                public static string Username
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomain_Username"); }
                }
            }
            /// <summary>
            /// Texts for the domain list page.
            /// </summary>
            public static class frmDomains
            {
                /// <summary>
                /// Failed to delete the domain. Is this the last domain on your system? You must have at least one domain.
                /// </summary>
                public static string ErrorDeleteFailed
                {
                    // The text suggests one likely cause, the last domain on the system, but it is
                    // shown for any failed delete.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomains_ErrorDeleteFailed"); }
                }
                public static string ErrorDisabled
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomains_ErrorDisabled"); }
                }
                /// <summary>
                /// Failed to create or assign an administrator account for this domain. 
                /// </summary>
                public static string ErrorNoDomainAdmin
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomains_ErrorNoDomainAdmin"); }
                }
                public static string ErrorReloadFailed
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomains_ErrorReloadFailed"); }
                }
                /// <summary>
                /// There are no more domains available
                /// </summary>
                public static string NoMoreDomains
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmDomains_NoMoreDomains"); }
                }
            }
            /// <summary>
            /// One description per service on the enable and disable services page. The IMAP and
            /// POP3 retrieval texts describe polling of remote mailboxes, separate from the
            /// IMAPDesc and POPDesc service texts.
            /// </summary>
            public static class frmEnableDisableServices
            {
                public static string IMAPDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_IMAPDesc"); }
                }
                /// <summary>
                /// Enable IMAP retrieval when polling.  When disabled, no mail retrieval will be done using IMAP mailboxes.
                /// </summary>
                public static string IMAPRetrievalDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_IMAPRetrievalDesc"); }
                }
                /// <summary>
                /// If a search indexing process is running for one or more accounts. This allows you to pause that process during high utilization.
                /// </summary>
                public static string IndexingDescription
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_IndexingDescription"); }
                }
                public static string LDAPDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_LDAPDesc"); }
                }
                public static string POPDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_POPDesc"); }
                }
                /// <summary>
                /// Enable POP3 retrieval when polling.  When disabled, no mail retrieval will be done using POP3 mailboxes.
                /// </summary>
                public static string PopRetrievalDesc
                {
                    // The casing differs from IMAPRetrievalDesc ("Pop" against "IMAP"). The key
                    // keeps the same casing as the property,
                    // "SystemAdmin.frmEnableDisableServices_PopRetrievalDesc".
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_PopRetrievalDesc"); }
                }
                /// <summary>
                /// For sending and receiving email, including list processing
                /// </summary>
                public static string SMTPDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_SMTPDesc"); }
                }
                /// <summary>
                /// For Ingoing and Outgoing spooling of mail.
                /// </summary>
                public static string SpoolDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_SpoolDesc"); }
                }
                /// <summary>
                /// For SyncML.
                /// </summary>
                public static string SyncMLDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_SyncMLDesc"); }
                }
                /// <summary>
                /// For text messaging and roster management through XMPP.
                /// </summary>
                public static string XMPPDesc
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmEnableDisableServices_XMPPDesc"); }
                }
            }
            /// <summary>
            /// Texts for the failover settings page.
            /// </summary>
            public static class frmFailoverSettings
            {
                /// <summary>
                /// URL of your failover server. It should be in the format of http://servername:port or https://servername:port. (e.g. http://192.168.1.100:9998)
                /// </summary>
                public static string FailoverAddServer
                {
                    // The example address in the text is part of the help shown to the user and is
                    // not read by this code.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFailoverSettings_FailoverAddServer"); }
                }
                /// <summary>
                /// The failover servers configured here will not be used unless the Failover feature is enabled at &lt;a href=&quot;../common/ctrl/ctrl006.aspx#failover&quot;&gt;System &amp;gt; Control Panel &amp;gt; Settings &amp;gt; Failover&lt;/a&gt;.  Dedicated mail servers and directory servers within a cluster will use these settings to determine which servers to back up their data to.
                /// </summary>
                public static string FailoverNotEnabled
                {
                    // The text holds an anchor tag with a relative link, so it must be written
                    // unencoded. The link is relative to the page that shows it, so moving that
                    // page changes where the link points.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFailoverSettings_FailoverNotEnabled"); }
                }
            }
            /// <summary>
            /// Labels for the file storage settings.
            /// </summary>
            public static class frmFileStorage
            {
                /// <summary>
                /// Max file size in megabytes
                /// </summary>
                public static string MaxFileSize
                {
                    // The unit named in this label, megabytes, must match the unit the page saves.
                    // Otherwise the label misleads the user.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFileStorage_MaxFileSize"); }
                }
                /// <summary>
                /// Override URL
                /// </summary>
                public static string OverrideUrl
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFileStorage_OverrideUrl"); }
                }
            }
            /// <summary>
            /// Texts for the folder auto-clean settings.
            /// </summary>
            public static class frmFolderAutoClean
            {
                /// <summary>
                /// Allow domain administrators to override autoclean settings
                /// </summary>
                public static string AllowDomainOverride
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFolderAutoClean_AllowDomainOverride"); }
                }
            }
            /// <summary>
            /// Texts for the server footer settings.
            /// </summary>
            public static class frmFooter
            {
                /// <summary>
                /// Allow domain administrators to override footer settings
                /// </summary>
                public static string AllowDomainOverride
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFooter_AllowDomainOverride"); }
                }
                public static string ApplyMailingLists
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFooter_ApplyMailingLists"); }
                }
                /// <summary>
                /// Enables server footer for all email.
                /// </summary>
                public static string EnableFooter
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmFooter_EnableFooter"); }
                }
            }
            /// <summary>
            /// Texts for the gateway settings.
            /// </summary>
            public static class frmGateway
            {
                /// <summary>
                /// These are the SMTP Authentication username and password credentials.
                /// </summary>
                public static string AuthPassword
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGateway_AuthPassword"); }
                }
                /// <summary>
                /// These are the SMTP Authentication username and password credentials.
                /// </summary>
                public static string AuthUsername
                {
                    // This has the same help text as AuthPassword but its own key, so each field's
                    // hint can be translated separately.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGateway_AuthUsername"); }
                }
                /// <summary>
                /// The range for setting a priority higher than all other routes is 0 (zero) to 99.  The range for setting a priority lower than all other routes is 101 to 999. &lt;br&gt;
                /// </summary>
                public static string PriorityRange
                {
                    // The text states two ranges: 0 to 99 places a route before all others, and
                    // 101 to 999 places it after them. Any validation on the page has to agree
                    // with these bounds for the hint to be correct. The text ends in a line break
                    // tag.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGateway_PriorityRange"); }
                }
            }
            /// <summary>
            /// Labels and warnings for the general settings page.
            /// </summary>
            public static class frmGeneralSettings
            {
                /// <summary>
                /// Allow domains and users to override the URL
                /// </summary>
                public static string AllowDomainsToOverrideURL
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AllowDomainsToOverrideURL"); }
                }
                /// <summary>
                /// Attempts before DNS Bounce
                /// </summary>
                public static string AttemptsBeforeDNSBounce
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AttemptsBeforeDNSBounce"); }
                }
                /// <summary>
                /// Attempts before notification
                /// </summary>
                public static string AttemptsBeforeNotification
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AttemptsBeforeNotification"); }
                }
                public static string AutoCleanDomainStatFiles
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AutoCleanDomainStatFiles"); }
                }
                public static string AutoCleanServerStatFiles
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AutoCleanServerStatFiles"); }
                }
                public static string AutoCleanUserStatFiles
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_AutoCleanUserStatFiles"); }
                }
                /// <summary>
                /// Command Line Executable
                /// </summary>
                public static string CommandLineExe
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_CommandLineExe"); }
                }
                /// <summary>
                /// Command Line Timeout (seconds)
                /// </summary>
                public static string CommandLineTimeout
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_CommandLineTimeout"); }
                }
                /// <summary>
                /// Deliver postmaster mail only to their own domain.
                /// </summary>
                public static string DeliverPostmasterToDomainOnly
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_DeliverPostmasterToDomainOnly"); }
                }
                /// <summary>
                /// DNS 1
                /// </summary>
                public static string DNS1
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_DNS1"); }
                }
                /// <summary>
                /// DNS 2
                /// </summary>
                public static string DNS2
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_DNS2"); }
                }
                /// <summary>
                /// ERROR: You have an invalid retry interval.
                /// </summary>
                public static string InvalidRetryTimes
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_InvalidRetryTimes"); }
                }
                /// <summary>
                /// Items to index before freeing memory
                /// </summary>
                public static string ItemsToIndexBeforeFreeingMemory
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_ItemsToIndexBeforeFreeingMemory"); }
                }
                /// <summary>
                /// 50 if you have 4-8GB RAM&lt;br&gt;
                /// 100 if you have at least 12GB RAM
                /// </summary>
                public static string ItemsToIndexPerPass
                {
                    // The text gives two recommendations on separate lines joined by a break tag.
                    // It is help text only, and the value is not enforced here.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_ItemsToIndexPerPass"); }
                }
                /// <summary>
                /// Max Threads
                /// </summary>
                public static string MaxThreads
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_MaxThreads"); }
                }
                /// <summary>
                /// Optimize will happen when there are {0} deleted documents in a folder - Optimization reduces the search index size.
                /// </summary>
                public static string NumberOfDeletedDocumentsBeforeOptimize
                {
                    // {0} is the count of deleted documents in a folder. Optimization starts once
                    // that count is reached. For example, 500 reads "Optimize will happen when
                    // there are 500 deleted documents in a folder".
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_NumberOfDeletedDocumentsBeforeOptimize"); }
                }
                public static string PostmasterMailbox
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_PostmasterMailbox"); }
                }
                /// <summary>
                /// This will reset the Getting Started Guide window for all administrators and domains when an administrator logs in again.
                /// </summary>
                public static string ResetGettingStarted
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_ResetGettingStarted"); }
                }
                /// <summary>
                /// When messages are added to the indexer queue, how many seconds do we wait before running it?
                /// </summary>
                public static string SecondsInQueueBeforeIndex
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_SecondsInQueueBeforeIndex"); }
                }
                /// <summary>
                /// Segment Count Before Optimization
                /// </summary>
                public static string SegmentCountBeforeOptimization
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_SegmentCountBeforeOptimization"); }
                }
                /// <summary>
                /// Specified Domains
                /// </summary>
                public static string SpecifiedDomains
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_SpecifiedDomains"); }
                }
                /// <summary>
                /// SubSpools
                /// </summary>
                public static string SubSpools
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_SubSpools"); }
                }
                /// <summary>
                /// Time Between Retries (Hrs)
                /// </summary>
                public static string TimeBetweenRetries
                {
                    // The label states the unit as hours, so the field it labels is entered in
                    // hours.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_TimeBetweenRetries"); }
                }
                /// <summary>
                /// Don’t use localhost as a hostname for the server. In many cases, this will flag your mail with a “Too many hops” message to other servers.
                /// </summary>
                public static string WarningBadHostName
                {
                    // The resource value uses typographic apostrophe and quote characters. The
                    // resource file encoding has to keep them intact.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_WarningBadHostName"); }
                }
                /// <summary>
                /// Your Passwords do not match, please re-enter them and try again.
                /// </summary>
                public static string WarningConfirmNotMatch
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGeneralSettings_WarningConfirmNotMatch"); }
                }
            }
            /// <summary>
            /// Labels for the greylisting settings. The three ApplyTo texts are the choices of one
            /// selector: everyone, everyone except the listed conditions, or only the listed
            /// conditions.
            /// </summary>
            public static class frmGreyListing
            {
                /// <summary>
                /// Allow users to disable the Greylisting filter for their domain.
                /// </summary>
                public static string AllowUserDisable
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_AllowUserDisable"); }
                }
                /// <summary>
                /// Apply To
                /// </summary>
                public static string ApplyTo
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_ApplyTo"); }
                }
                /// <summary>
                /// Everyone
                /// </summary>
                public static string ApplyToEveryone
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_ApplyToEveryone"); }
                }
                /// <summary>
                /// Everyone except these filter conditions
                /// </summary>
                public static string ApplyToEveryoneExceptSpecified
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_ApplyToEveryoneExceptSpecified"); }
                }
                /// <summary>
                /// Apply to these filter conditions
                /// </summary>
                public static string ApplyToSpecified
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_ApplyToSpecified"); }
                }
                /// <summary>
                /// Block Period (hours)
                /// </summary>
                public static string BlockPeriod
                {
                    // Block Period and Pass Period are entered in hours, while Record Expiration
                    // is entered in days, as each label states.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_BlockPeriod"); }
                }
                /// <summary>
                /// Filter Type
                /// </summary>
                public static string FilterType
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_FilterType"); }
                }
                /// <summary>
                /// Filter Value
                /// </summary>
                public static string FilterValue
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_FilterValue"); }
                }
                /// <summary>
                /// Greylist IP addresses when their country cannot be determined.
                /// </summary>
                public static string GreylistIpWithUnknownCountry
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_GreylistIpWithUnknownCountry"); }
                }
                /// <summary>
                /// Pass Period (hours)
                /// </summary>
                public static string PassPeriod
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_PassPeriod"); }
                }
                /// <summary>
                /// Record Expiration (days)
                /// </summary>
                public static string RecordExpiration
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_RecordExpiration"); }
                }
                /// <summary>
                /// Smarthost
                /// </summary>
                public static string Smarthost
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListing_Smarthost"); }
                }
            }
            /// <summary>
            /// This is a separate page from frmGreyListing. Its FilterType has its own key even
            /// though the wording is the same.
            /// </summary>
            public static class frmGreyListingFilter
            {
                /// <summary>
                /// Filter Type
                /// </summary>
                public static string FilterType
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmGreyListingFilter_FilterType"); }
                }
            }
            /// <summary>
            /// Texts for the impersonate user page.
            /// </summary>
            public static class frmImpersonateUser
            {
                /// <summary>
                /// with AD Schema
                /// </summary>
                public static string ADUser
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmImpersonateUser_ADUser"); }
                }
                /// <summary>
                /// use the primary domain with AD Schema
                /// </summary>
                public static string PrimaryDomainADUser
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmImpersonateUser_PrimaryDomainADUser"); }
                }
                /// <summary>
                /// There was a system error while trying to impersonate this user.
                /// </summary>
                public static string SystemError
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmImpersonateUser_SystemError"); }
                }
                /// <summary>
                /// Specified user not found.
                /// </summary>
                public static string UserNotFound
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmImpersonateUser_UserNotFound"); }
                }
            }
            public static class frmIndexingStatus
            {
                /// <summary>
                /// Date Added to List
                /// </summary>
                public static string DateAddedToList
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIndexingStatus_DateAddedToList"); }
                }
                /// <summary>
                /// Items Indexed
                /// </summary>
                public static string ItemsIndexed
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIndexingStatus_ItemsIndexed"); }
                }
                /// <summary>
                /// Items To Index
                /// </summary>
                public static string ItemsToIndex
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIndexingStatus_ItemsToIndex"); }
                }
                /// <summary>
                /// Reindex All Folders
                /// </summary>
                public static string Reindex
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIndexingStatus_Reindex"); }
                }
            }
            /// <summary>
            /// Intrusion detection list texts.
            /// </summary>
            public static class frmIntrusionDetection
            {
                public static string InternalSpammer
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetection_InternalSpammer"); }
                }
            }
            /// <summary>
            /// Texts for adding an intrusion detection rule.
            /// </summary>
            public static class frmIntrusionDetectionAdd
            {
                public static string AbuseDetectionType
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_AbuseDetectionType"); }
                }
                /// <summary>
                /// Authentication Failures Before Block
                /// </summary>
                public static string AuthFailureBeforeBlock
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_AuthFailureBeforeBlock"); }
                }
                /// <summary>
                /// Time to block automatically in minutes.
                /// </summary>
                public static string BlockTime
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_BlockTime"); }
                }
                /// <summary>
                /// Bounce Threshold
                /// </summary>
                public static string BounceThreshold
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_BounceThreshold"); }
                }
                /// <summary>
                /// Connections Before Block
                /// </summary>
                public static string ConnectionsBeforeBlock_DoS
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_ConnectionsBeforeBlock_DoS"); }
                }
                /// <summary>
                /// Messages Before Block
                /// </summary>
                public static string ConnectionsBeforeBlock_EmailHarvesting
                {
                    // The property name says "Connections", but the text shown is "Messages Before
                    // Block". The resource value decides what the user sees.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_ConnectionsBeforeBlock_EmailHarvesting"); }
                }
                /// <summary>
                /// Internal Email Before Block
                /// </summary>
                public static string ConnectionsBeforeBlock_InternalSpam
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_ConnectionsBeforeBlock_InternalSpam"); }
                }
                /// <summary>
                /// Attempted Recipients Before Block
                /// </summary>
                public static string EmailHarvesting
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_EmailHarvesting"); }
                }
                public static string InternalSpammer
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_InternalSpammer"); }
                }
                /// <summary>
                /// Connection Attempts Time Frame (Seconds)
                /// </summary>
                public static string TimeFrame
                {
                    // TimeFrame and TimeFrame2 are both in seconds. One is for connection attempts
                    // and the other for messages, so pick the one that matches the rule type.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_TimeFrame"); }
                }
                /// <summary>
                /// Messages Time Frame (Seconds)
                /// </summary>
                public static string TimeFrame2
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_TimeFrame2"); }
                }
                /// <summary>
                /// Time To Block
                /// </summary>
                public static string TimeToBlock
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmIntrusionDetectionAdd_TimeToBlock"); }
                }
            }
            /// <summary>
            /// License details page texts. Both error texts end in break tags so that error detail
            /// can be appended below them.
            /// </summary>
            public static class frmLicenseDetails
            {
                /// <summary>
                /// There was an error starting the trial.&lt;br&gt;&lt;br&gt;
                /// </summary>
                public static string ErrorStartingTrial
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseDetails_ErrorStartingTrial"); }
                }
                /// <summary>
                /// Your trial has been started.  Please allow a few minutes while the license is cached to server disk, then click &lt;span class=&quot;bold&quot;&gt;Refresh&lt;/span&gt;.
                /// </summary>
                public static string TrialStarted
                {
                    // The text holds a span tag, so it must be written unencoded.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseDetails_TrialStarted"); }
                }
                /// <summary>
                /// Your trial has been started.  Please allow a few minutes while the license is cached to server disk, then refresh this page.  There was an error refreshing the license.&lt;br&gt;&lt;br&gt;
                /// </summary>
                public static string TrialStartedErrorRefreshing
                {
                    // This combines the success and refresh-error wording in one text and ends in
                    // break tags, so the error detail is appended after it.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseDetails_TrialStartedErrorRefreshing"); }
                }
            }
            /// <summary>
            /// License manager page texts.
            /// </summary>
            public static class frmLicenseManager
            {
                /// <summary>
                /// Shows an ActiveSync link in the left nav menu allowing domain administrators to setup new ActiveSync users.
                /// </summary>
                public static string ActiveSyncDescription
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_ActiveSyncDescription"); }
                }
                /// <summary>
                /// Enables EWS (Exchange Web Services) to communicate with Outlook 2007 and 2010 (2nd edition) clients to provide calendaring syncing, free/busy and out of office lookups.  This license enables the web service on the backend, however, EWS client extension software is required on the client side to use EWS.  Please see the User Guide for more information.
                /// </summary>
                public static string EWSDescription
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_EWSDescription"); }
                }
                /// <summary>
                /// License has been refreshed.
                /// </summary>
                public static string LicenseRefreshed
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_LicenseRefreshed"); }
                }
                public static string Limits
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_Limits"); }
                }
                public static string Mailboxes
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_Mailboxes"); }
                }
                public static string TrialAvailable
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_TrialAvailable"); }
                }
                public static string UnableToRefresh
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLicenseManager_UnableToRefresh"); }
                }
            }
            /// <summary>
            /// Texts for the logging settings.
            /// </summary>
            public static class frmLogging
            {
                /// <summary>
                /// Compress logs into a trimmed-down format after {0} days.&lt;br&gt;
                /// </summary>
                public static string AutoCompressLogs
                {
                    // {0} is the number of days before compression. The text ends in a break tag,
                    // so AutoDeleteLogs can follow on the next line.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_AutoCompressLogs"); }
                }
                /// <summary>
                /// Delete logs after {0} days.
                /// </summary>
                public static string AutoDeleteLogs
                {
                    // {0} is the number of days before deletion. For example, 30 reads "Delete
                    // logs after 30 days."
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_AutoDeleteLogs"); }
                }
                /// <summary>
                /// Log Entire Exception when Added
                /// </summary>
                public static string LogLevel_Detailed
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_LogLevel_Detailed"); }
                }
                /// <summary>
                /// Log Exceptions Only
                /// </summary>
                public static string LogLevel_Exceptions
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_LogLevel_Exceptions"); }
                }
                /// <summary>
                /// Logging Path
                /// </summary>
                public static string LogPath
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_LogPath"); }
                }
                public static string LogPathSavedNote
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_LogPathSavedNote"); }
                }
                /// <summary>
                /// Enable Message ID Log
                /// </summary>
                public static string MessageIDLog
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmLogging_MessageIDLog"); }
                }
            }
            public static partial class frmMessageArchiveRule
            {
                /// <summary>
                /// This class is partial, so other texts for the archive rule page may be declared
                /// in another file. The key prefix "SystemAdmin.frmMessageArchiveRule_" must stay
                /// the same in every part.
                /// </summary>
                public static string ERROR_AllDomainsAssigned
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_ERROR_AllDomainsAssigned"); }
                }
                /// <summary>
                /// The specified domain does not exist.
                /// </summary>
                public static string ERROR_DomainDoesNotExist
                {
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_ERROR_DomainDoesNotExist"); }
                }
                /// <summary>
                /// The file path does not exist.
                /// </summary>
                public static string Error_InvalidPath
                {
                    // The casing "Error_" differs from the "ERROR_" entries above, and the key
                    // keeps that same casing.
                    get { return ResourceManager.GetGlobalResourceString("SystemAdmin.frmMessageArchiveRule_Error_InvalidPath"); }
                }
            }
        }
    }
}
