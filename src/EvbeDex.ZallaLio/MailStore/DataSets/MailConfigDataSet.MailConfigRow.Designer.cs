namespace EvbeDex.ZallaLio.MailStore.DataSets {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.Diagnostics.DebuggerStepThrough()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class MailConfigDataSet : global::System.Data.DataSet {
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.Diagnostics.DebuggerStepThrough()]
        public partial class MailConfigRow : global::System.Data.DataRow {

            /// <summary>
            ///Gets or sets the imap command idle timeout.
            ///</summary>
            public int imapCommandIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapCommandIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapCommandIdleTimeOutColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the maximum number of bad commands in an imap session.
            ///</summary>
            public int imapMaxBadCommands {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapMaxBadCommandsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapMaxBadCommandsColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the imap hello message.
            ///</summary>
            public string imapHelloMessage {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.imapHelloMessageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapHelloMessageColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the maximum number of relay threads.
            ///</summary>
            public int maxRelayThreads {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.maxRelayThreadsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.maxRelayThreadsColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay activation setting.
            ///</summary>
            public bool relay {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.relayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay option.
            ///</summary>
            public string relayOption {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.relayOptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayOptionColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay interval.
            ///</summary>
            public int relayInterval {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayIntervalColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayIntervalColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the system admin user name.
            ///</summary>
            public string sysAdminUserName {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.sysAdminUserNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.sysAdminUserNameColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the system admin password.
            ///</summary>
            public string sysAdminPassword {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.sysAdminPasswordColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.sysAdminPasswordColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay gateway.
            ///</summary>
            public string relayGateway {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.relayGatewayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayGatewayColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay to gateway on retry.
            ///</summary>
            public int relayToGatewayOnRetry {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayToGatewayOnRetryColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayToGatewayOnRetryColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the smtp temporary block period.
            ///</summary>
            public int smtpTemporaryBlockPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpTemporaryBlockPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpTemporaryBlockPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the smtp temporary block connection threshold.
            ///</summary>
            public int smtpTemporaryBlockConnectionThreshold {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpTemporaryBlockConnectionThresholdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpTemporaryBlockConnectionThresholdColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the smtp temporary block watch period.
            ///</summary>
            public int smtpTemporaryBlockWatchPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpTemporaryBlockWatchPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpTemporaryBlockWatchPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the imap temporary block period.
            ///</summary>
            public int imapTemporaryBlockPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapTemporaryBlockPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapTemporaryBlockPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the imap temporary block connection threshold.
            ///</summary>
            public int imapTemporaryBlockConnectionThreshold {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapTemporaryBlockConnectionThresholdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapTemporaryBlockConnectionThresholdColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the imap temporary block watch period.
            ///</summary>
            public int imapTemporaryBlockWatchPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapTemporaryBlockWatchPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapTemporaryBlockWatchPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the pop temporary block period.
            ///</summary>
            public int popTemporaryBlockPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popTemporaryBlockPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popTemporaryBlockPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the pop temporary block connection threshold.
            ///</summary>
            public int popTemporaryBlockConnectionThreshold {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popTemporaryBlockConnectionThresholdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popTemporaryBlockConnectionThresholdColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the pop temporary block watch period.
            ///</summary>
            public int popTemporaryBlockWatchPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popTemporaryBlockWatchPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popTemporaryBlockWatchPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the spam check timeout.
            ///</summary>
            public int spamCheckTimeout {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.spamCheckTimeoutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.spamCheckTimeoutColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the double bounce option.
            ///</summary>
            public string doubleBounceOption {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.doubleBounceOptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.doubleBounceOptionColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the postmaster mailbox.
            ///</summary>
            public string postMasterMailbox {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.postMasterMailboxColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.postMasterMailboxColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay retry wait 1.
            ///</summary>
            public int relayRetryWait1 {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayRetryWait1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayRetryWait1Column] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay retry wait 2.
            ///</summary>
            public int relayRetryWait2 {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayRetryWait2Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayRetryWait2Column] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay retry wait 3.
            ///</summary>
            public int relayRetryWait3 {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayRetryWait3Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayRetryWait3Column] = value;
                }
            }

            /// <summary>
            ///Gets or sets the relay retry wait 4.
            ///</summary>
            public int relayRetryWait4 {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.relayRetryWait4Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.relayRetryWait4Column] = value;
                }
            }

            /// <summary>
            ///Gets or sets the mailbox cache timeout.
            ///</summary>
            public int mailboxCacheTimeout {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.mailboxCacheTimeoutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.mailboxCacheTimeoutColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the message cache timeout.
            ///</summary>
            public int messageCacheTimeout {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.messageCacheTimeoutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.messageCacheTimeoutColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the default skin.
            ///</summary>
            public string defaultSkin {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.defaultSkinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.defaultSkinColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the ability to change skins for domains.
            ///</summary>
            public bool allowSkinSettingForDomains {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.allowSkinSettingForDomainsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.allowSkinSettingForDomainsColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the virus scanner.
            ///</summary>
            public string virusScanner {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.virusScannerColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.virusScannerColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the virus action.
            ///</summary>
            public string virusAction {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.virusActionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.virusActionColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the virus quarentine directory.
            ///</summary>
            public string virusQuarentineDirectory {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.virusQuarentineDirectoryColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.virusQuarentineDirectoryColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the run executable on spool messages.
            ///</summary>
            public bool runExecutableOnSpoolMessages {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.runExecutableOnSpoolMessagesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.runExecutableOnSpoolMessagesColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the spool executable cmd line.
            ///</summary>
            public string spoolExecutableCmdLine {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.spoolExecutableCmdLineColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.spoolExecutableCmdLineColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the side bar help enabled.
            ///</summary>
            public bool sideBarHelpEnabled {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.sideBarHelpEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.sideBarHelpEnabledColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the auto spam notification enabled.
            ///</summary>
            public bool autoSpamNotificationEnabled {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.autoSpamNotificationEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.autoSpamNotificationEnabledColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the auto spam notification count threshold.
            ///</summary>
            public int autoSpamNotificationCountThreshold {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.autoSpamNotificationCountThresholdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.autoSpamNotificationCountThresholdColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the auto spam notification monitor time in minutes.
            ///</summary>
            public int autoSpamNotificationMonitorTimeInMinutes {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.autoSpamNotificationMonitorTimeInMinutesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.autoSpamNotificationMonitorTimeInMinutesColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the auto spam notification address.
            ///</summary>
            public string autoSpamNotificationAddress {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.autoSpamNotificationAddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.autoSpamNotificationAddressColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the bad sender temporary watch period.
            ///</summary>
            public int badSenderTempWatchPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.badSenderTempWatchPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.badSenderTempWatchPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the bad sender temporary block period.
            ///</summary>
            public int badSenderTempBlockPeriod {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.badSenderTempBlockPeriodColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.badSenderTempBlockPeriodColumn] = value;
                }
            }

            /// <summary>
            ///Gets or sets the maximum number of bad sessions for a sender.
            ///</summary>
            public int badSenderMaxBadSessions {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.badSenderMaxBadSessionsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.badSenderMaxBadSessionsColumn] = value;
                }
            }

            public bool IsfirstStartUpNull() {
                return this.IsNull(this.tableMailConfig.firstStartUpColumn);
            }

            /// <summary>
            ///Sets the date first started up to DBNull.
            ///</summary>
            public void SetfirstStartUpNull() {
                this[this.tableMailConfig.firstStartUpColumn] = global::System.Convert.DBNull;
            }

            public bool IslicenseKeyNull() {
                return this.IsNull(this.tableMailConfig.licenseKeyColumn);
            }

            /// <summary>
            ///Sets the licensing key to DBNull.
            ///</summary>
            public void SetlicenseKeyNull() {
                this[this.tableMailConfig.licenseKeyColumn] = global::System.Convert.DBNull;
            }

            public bool IsactivationNull() {
                return this.IsNull(this.tableMailConfig.activationColumn);
            }

            /// <summary>
            ///Sets the activation data to DBNull.
            ///</summary>
            public void SetactivationNull() {
                this[this.tableMailConfig.activationColumn] = global::System.Convert.DBNull;
            }

            public bool IsrunSmtpNull() {
                return this.IsNull(this.tableMailConfig.runSmtpColumn);
            }

            /// <summary>
            ///Sets the smtp activation setting to DBNull.
            ///</summary>
            public void SetrunSmtpNull() {
                this[this.tableMailConfig.runSmtpColumn] = global::System.Convert.DBNull;
            }

            public bool IsrunImapNull() {
                return this.IsNull(this.tableMailConfig.runImapColumn);
            }

            /// <summary>
            ///Sets the imap activation setting to DBNull.
            ///</summary>
            public void SetrunImapNull() {
                this[this.tableMailConfig.runImapColumn] = global::System.Convert.DBNull;
            }

            public bool IsrunPopNull() {
                return this.IsNull(this.tableMailConfig.runPopColumn);
            }

            /// <summary>
            ///Sets the pop activation setting to DBNull.
            ///</summary>
            public void SetrunPopNull() {
                this[this.tableMailConfig.runPopColumn] = global::System.Convert.DBNull;
            }

            public bool IsrootMailPathNull() {
                return this.IsNull(this.tableMailConfig.rootMailPathColumn);
            }

            /// <summary>
            ///Sets the root mail path to DBNull.
            ///</summary>
            public void SetrootMailPathNull() {
                this[this.tableMailConfig.rootMailPathColumn] = global::System.Convert.DBNull;
            }

            public bool IsspoolPathNull() {
                return this.IsNull(this.tableMailConfig.spoolPathColumn);
            }

            /// <summary>
            ///Sets the spool file path to DBNull.
            ///</summary>
            public void SetspoolPathNull() {
                this[this.tableMailConfig.spoolPathColumn] = global::System.Convert.DBNull;
            }

            public bool IslogPathNull() {
                return this.IsNull(this.tableMailConfig.logPathColumn);
            }

            /// <summary>
            ///Sets the log file path to DBNull.
            ///</summary>
            public void SetlogPathNull() {
                this[this.tableMailConfig.logPathColumn] = global::System.Convert.DBNull;
            }

            public bool IslogLevelNull() {
                return this.IsNull(this.tableMailConfig.logLevelColumn);
            }

            /// <summary>
            ///Sets the log level to DBNull.
            ///</summary>
            public void SetlogLevelNull() {
                this[this.tableMailConfig.logLevelColumn] = global::System.Convert.DBNull;
            }

            public bool IslogCleaningIntervalNull() {
                return this.IsNull(this.tableMailConfig.logCleaningIntervalColumn);
            }

            /// <summary>
            ///Sets the log cleaning interval to DBNull.
            ///</summary>
            public void SetlogCleaningIntervalNull() {
                this[this.tableMailConfig.logCleaningIntervalColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpLogLevelNull() {
                return this.IsNull(this.tableMailConfig.smtpLogLevelColumn);
            }

            /// <summary>
            ///Sets the smtp log level to DBNull.
            ///</summary>
            public void SetsmtpLogLevelNull() {
                this[this.tableMailConfig.smtpLogLevelColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapLogLevelNull() {
                return this.IsNull(this.tableMailConfig.imapLogLevelColumn);
            }

            /// <summary>
            ///Sets the imap log level to DBNull.
            ///</summary>
            public void SetimapLogLevelNull() {
                this[this.tableMailConfig.imapLogLevelColumn] = global::System.Convert.DBNull;
            }

            public bool IspopLogLevelNull() {
                return this.IsNull(this.tableMailConfig.popLogLevelColumn);
            }

            /// <summary>
            ///Sets the pop log level to DBNull.
            ///</summary>
            public void SetpopLogLevelNull() {
                this[this.tableMailConfig.popLogLevelColumn] = global::System.Convert.DBNull;
            }

            public bool IsdeliveryLogLevelNull() {
                return this.IsNull(this.tableMailConfig.deliveryLogLevelColumn);
            }

            /// <summary>
            ///Sets the delivery log level to DBNull.
            ///</summary>
            public void SetdeliveryLogLevelNull() {
                this[this.tableMailConfig.deliveryLogLevelColumn] = global::System.Convert.DBNull;
            }

            public bool IslogFlushEveryLineNull() {
                return this.IsNull(this.tableMailConfig.logFlushEveryLineColumn);
            }

            /// <summary>
            ///Sets the log flush to DBNull.
            ///</summary>
            public void SetlogFlushEveryLineNull() {
                this[this.tableMailConfig.logFlushEveryLineColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpThreadsNull() {
                return this.IsNull(this.tableMailConfig.smtpThreadsColumn);
            }

            /// <summary>
            ///Sets the maximum number of smtp threads to DBNull.
            ///</summary>
            public void SetsmtpThreadsNull() {
                this[this.tableMailConfig.smtpThreadsColumn] = global::System.Convert.DBNull;
            }

            public bool IspopThreadsNull() {
                return this.IsNull(this.tableMailConfig.popThreadsColumn);
            }

            /// <summary>
            ///Sets the maximum number of pop threads to DBNull.
            ///</summary>
            public void SetpopThreadsNull() {
                this[this.tableMailConfig.popThreadsColumn] = global::System.Convert.DBNull;
            }

            public bool IshostNameNull() {
                return this.IsNull(this.tableMailConfig.hostNameColumn);
            }

            /// <summary>
            ///Sets the local host name to DBNull.
            ///</summary>
            public void SethostNameNull() {
                this[this.tableMailConfig.hostNameColumn] = global::System.Convert.DBNull;
            }

            public bool Isdns1Null() {
                return this.IsNull(this.tableMailConfig.dns1Column);
            }

            /// <summary>
            ///Sets the primary dns to DBNull.
            ///</summary>
            public void Setdns1Null() {
                this[this.tableMailConfig.dns1Column] = global::System.Convert.DBNull;
            }

            public bool Isdns2Null() {
                return this.IsNull(this.tableMailConfig.dns2Column);
            }

            /// <summary>
            ///Sets the secondary dns to DBNull.
            ///</summary>
            public void Setdns2Null() {
                this[this.tableMailConfig.dns2Column] = global::System.Convert.DBNull;
            }

            public bool IssmtpSessionIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.smtpSessionIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the smtp session idle timeout to DBNull.
            ///</summary>
            public void SetsmtpSessionIdleTimeOutNull() {
                this[this.tableMailConfig.smtpSessionIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpCommandIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.smtpCommandIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the smtp command idle timeout to DBNull.
            ///</summary>
            public void SetsmtpCommandIdleTimeOutNull() {
                this[this.tableMailConfig.smtpCommandIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpMaxBadCommandsNull() {
                return this.IsNull(this.tableMailConfig.smtpMaxBadCommandsColumn);
            }

            /// <summary>
            ///Sets the maximum number of bad commands in a smtp session to DBNull.
            ///</summary>
            public void SetsmtpMaxBadCommandsNull() {
                this[this.tableMailConfig.smtpMaxBadCommandsColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpHelloMessageNull() {
                return this.IsNull(this.tableMailConfig.smtpHelloMessageColumn);
            }

            /// <summary>
            ///Sets the smtp hello message to DBNull.
            ///</summary>
            public void SetsmtpHelloMessageNull() {
                this[this.tableMailConfig.smtpHelloMessageColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpEnableVrfyNull() {
                return this.IsNull(this.tableMailConfig.smtpEnableVrfyColumn);
            }

            /// <summary>
            ///Sets the smtp verify activation setting to DBNull.
            ///</summary>
            public void SetsmtpEnableVrfyNull() {
                this[this.tableMailConfig.smtpEnableVrfyColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpEnableExpnNull() {
                return this.IsNull(this.tableMailConfig.smtpEnableExpnColumn);
            }

            /// <summary>
            ///Sets the smtp expn activation setting to DBNull.
            ///</summary>
            public void SetsmtpEnableExpnNull() {
                this[this.tableMailConfig.smtpEnableExpnColumn] = global::System.Convert.DBNull;
            }

            public bool IspopSessionIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.popSessionIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the pop session idle timeout to DBNull.
            ///</summary>
            public void SetpopSessionIdleTimeOutNull() {
                this[this.tableMailConfig.popSessionIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IspopCommandIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.popCommandIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the pop command idle timeout to DBNull.
            ///</summary>
            public void SetpopCommandIdleTimeOutNull() {
                this[this.tableMailConfig.popCommandIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IspopMaxBadCommandsNull() {
                return this.IsNull(this.tableMailConfig.popMaxBadCommandsColumn);
            }

            /// <summary>
            ///Sets the maximum number of bad commands in a pop session to DBNull.
            ///</summary>
            public void SetpopMaxBadCommandsNull() {
                this[this.tableMailConfig.popMaxBadCommandsColumn] = global::System.Convert.DBNull;
            }

            public bool IspopHelloMessageNull() {
                return this.IsNull(this.tableMailConfig.popHelloMessageColumn);
            }

            /// <summary>
            ///Sets the pop hello message to DBNull.
            ///</summary>
            public void SetpopHelloMessageNull() {
                this[this.tableMailConfig.popHelloMessageColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapSessionIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.imapSessionIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the imap session idle timeout to DBNull.
            ///</summary>
            public void SetimapSessionIdleTimeOutNull() {
                this[this.tableMailConfig.imapSessionIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapCommandIdleTimeOutNull() {
                return this.IsNull(this.tableMailConfig.imapCommandIdleTimeOutColumn);
            }

            /// <summary>
            ///Sets the imap command idle timeout to DBNull.
            ///</summary>
            public void SetimapCommandIdleTimeOutNull() {
                this[this.tableMailConfig.imapCommandIdleTimeOutColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapMaxBadCommandsNull() {
                return this.IsNull(this.tableMailConfig.imapMaxBadCommandsColumn);
            }

            /// <summary>
            ///Sets the maximum number of bad commands in an imap session to DBNull.
            ///</summary>
            public void SetimapMaxBadCommandsNull() {
                this[this.tableMailConfig.imapMaxBadCommandsColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapHelloMessageNull() {
                return this.IsNull(this.tableMailConfig.imapHelloMessageColumn);
            }

            /// <summary>
            ///Sets the imap hello message to DBNull.
            ///</summary>
            public void SetimapHelloMessageNull() {
                this[this.tableMailConfig.imapHelloMessageColumn] = global::System.Convert.DBNull;
            }

            public bool IsmaxRelayThreadsNull() {
                return this.IsNull(this.tableMailConfig.maxRelayThreadsColumn);
            }

            /// <summary>
            ///Sets the maximum number of relay threads to DBNull.
            ///</summary>
            public void SetmaxRelayThreadsNull() {
                this[this.tableMailConfig.maxRelayThreadsColumn] = global::System.Convert.DBNull;
            }

            public bool IsrelayNull() {
                return this.IsNull(this.tableMailConfig.relayColumn);
            }

            /// <summary>
            ///Sets the relay activation setting to DBNull.
            ///</summary>
            public void SetrelayNull() {
                this[this.tableMailConfig.relayColumn] = global::System.Convert.DBNull;
            }

            public bool IsrelayOptionNull() {
                return this.IsNull(this.tableMailConfig.relayOptionColumn);
            }

            /// <summary>
            ///Sets the relay option to DBNull.
            ///</summary>
            public void SetrelayOptionNull() {
                this[this.tableMailConfig.relayOptionColumn] = global::System.Convert.DBNull;
            }

            public bool IsrelayIntervalNull() {
                return this.IsNull(this.tableMailConfig.relayIntervalColumn);
            }

            /// <summary>
            ///Sets the relay interval to DBNull.
            ///</summary>
            public void SetrelayIntervalNull() {
                this[this.tableMailConfig.relayIntervalColumn] = global::System.Convert.DBNull;
            }

            public bool IssysAdminUserNameNull() {
                return this.IsNull(this.tableMailConfig.sysAdminUserNameColumn);
            }

            /// <summary>
            ///Sets the system admin user name to DBNull.
            ///</summary>
            public void SetsysAdminUserNameNull() {
                this[this.tableMailConfig.sysAdminUserNameColumn] = global::System.Convert.DBNull;
            }

            public bool IssysAdminPasswordNull() {
                return this.IsNull(this.tableMailConfig.sysAdminPasswordColumn);
            }

            /// <summary>
            ///Sets the system admin password to DBNull.
            ///</summary>
            public void SetsysAdminPasswordNull() {
                this[this.tableMailConfig.sysAdminPasswordColumn] = global::System.Convert.DBNull;
            }

            public bool IsrelayGatewayNull() {
                return this.IsNull(this.tableMailConfig.relayGatewayColumn);
            }

            /// <summary>
            ///Sets the relay gateway to DBNull.
            ///</summary>
            public void SetrelayGatewayNull() {
                this[this.tableMailConfig.relayGatewayColumn] = global::System.Convert.DBNull;
            }

            public bool IsrelayToGatewayOnRetryNull() {
                return this.IsNull(this.tableMailConfig.relayToGatewayOnRetryColumn);
            }

            /// <summary>
            ///Sets the relay to gateway on retry to DBNull.
            ///</summary>
            public void SetrelayToGatewayOnRetryNull() {
                this[this.tableMailConfig.relayToGatewayOnRetryColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpTemporaryBlockPeriodNull() {
                return this.IsNull(this.tableMailConfig.smtpTemporaryBlockPeriodColumn);
            }

            /// <summary>
            ///Sets the smtp temporary block period to DBNull.
            ///</summary>
            public void SetsmtpTemporaryBlockPeriodNull() {
                this[this.tableMailConfig.smtpTemporaryBlockPeriodColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpTemporaryBlockConnectionThresholdNull() {
                return this.IsNull(this.tableMailConfig.smtpTemporaryBlockConnectionThresholdColumn);
            }

            /// <summary>
            ///Sets the smtp temporary block connection threshold to DBNull.
            ///</summary>
            public void SetsmtpTemporaryBlockConnectionThresholdNull() {
                this[this.tableMailConfig.smtpTemporaryBlockConnectionThresholdColumn] = global::System.Convert.DBNull;
            }

            public bool IssmtpTemporaryBlockWatchPeriodNull() {
                return this.IsNull(this.tableMailConfig.smtpTemporaryBlockWatchPeriodColumn);
            }

            /// <summary>
            ///Sets the smtp temporary block watch period to DBNull.
            ///</summary>
            public void SetsmtpTemporaryBlockWatchPeriodNull() {
                this[this.tableMailConfig.smtpTemporaryBlockWatchPeriodColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapTemporaryBlockPeriodNull() {
                return this.IsNull(this.tableMailConfig.imapTemporaryBlockPeriodColumn);
            }

            /// <summary>
            ///Sets the imap temporary block period to DBNull.
            ///</summary>
            public void SetimapTemporaryBlockPeriodNull() {
                this[this.tableMailConfig.imapTemporaryBlockPeriodColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapTemporaryBlockConnectionThresholdNull() {
                return this.IsNull(this.tableMailConfig.imapTemporaryBlockConnectionThresholdColumn);
            }

            /// <summary>
            ///Sets the imap temporary block connection threshold to DBNull.
            ///</summary>
            public void SetimapTemporaryBlockConnectionThresholdNull() {
                this[this.tableMailConfig.imapTemporaryBlockConnectionThresholdColumn] = global::System.Convert.DBNull;
            }

            public bool IsimapTemporaryBlockWatchPeriodNull() {
                return this.IsNull(this.tableMailConfig.imapTemporaryBlockWatchPeriodColumn);
            }

            /// <summary>
            ///Sets the imap temporary block watch period to DBNull.
            ///</summary>
            public void SetimapTemporaryBlockWatchPeriodNull() {
                this[this.tableMailConfig.imapTemporaryBlockWatchPeriodColumn] = global::System.Convert.DBNull;
            }

            public bool IspopTemporaryBlockPeriodNull() {
                return this.IsNull(this.tableMailConfig.popTemporaryBlockPeriodColumn);
            }
        }
    }
}
#pragma warning restore 1591
