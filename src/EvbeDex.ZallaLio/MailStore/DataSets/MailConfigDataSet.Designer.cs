#pragma warning disable 1591

namespace EvbeDex.ZallaLio.MailStore.DataSets {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class MailConfigDataSet : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class MailConfigDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {

            internal global::System.Data.DataColumn autoSpamNotificationEnabledColumn {
                get {
                    return this.columnautoSpamNotificationEnabled;
                }
            }
            
            internal global::System.Data.DataColumn autoSpamNotificationCountThresholdColumn {
                get {
                    return this.columnautoSpamNotificationCountThreshold;
                }
            }
            
            internal global::System.Data.DataColumn autoSpamNotificationMonitorTimeInMinutesColumn {
                get {
                    return this.columnautoSpamNotificationMonitorTimeInMinutes;
                }
            }
            
            internal global::System.Data.DataColumn autoSpamNotificationAddressColumn {
                get {
                    return this.columnautoSpamNotificationAddress;
                }
            }

            internal global::System.Data.DataColumn badSenderTempWatchPeriodColumn {
                get {
                    return this.columnbadSenderTempWatchPeriod;
                }
            }
            
            internal global::System.Data.DataColumn badSenderTempBlockPeriodColumn {
                get {
                    return this.columnbadSenderTempBlockPeriod;
                }
            }
            
            internal global::System.Data.DataColumn badSenderMaxBadSessionsColumn {
                get {
                    return this.columnbadSenderMaxBadSessions;
                }
            }

            public MailConfigRow this[int index] {
                get {
                    return ((MailConfigRow)(this.Rows[index]));
                }
            }
            
            public event MailConfigRowChangeEventHandler MailConfigRowChanged {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.bm += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.bm -= value;
                }
            }

            public event MailConfigRowChangeEventHandler MailConfigRowChanging {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.bn += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.bn -= value;
                }
            }
            
            public event MailConfigRowChangeEventHandler MailConfigRowDeleted {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.bo += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.bo -= value;
                }
            }

            public event MailConfigRowChangeEventHandler MailConfigRowDeleting {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.bp += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.bp -= value;
                }
            }

            public void AddMailConfigRow(MailConfigRow row) {
                this.Rows.Add(row);
            }

            public MailConfigRow AddMailConfigRow(bool firstStartUp, string licenseKey, string activation, bool runSmtp, bool runImap, bool runPop, string rootMailPath, string spoolPath, string logPath, int logLevel, int logCleaningInterval, int smtpLogLevel, int imapLogLevel, int popLogLevel, int deliveryLogLevel, bool logFlushEveryLine, int smtpThreads, int popThreads, string hostName, string dns1, string dns2, int smtpSessionIdleTimeOut, int smtpCommandIdleTimeOut, int smtpMaxBadCommands, string smtpHelloMessage, bool smtpEnableVrfy, bool smtpEnableExpn, int popSessionIdleTimeOut, int popCommandIdleTimeOut, int popMaxBadCommands, string popHelloMessage, int imapSessionIdleTimeOut, int imapCommandIdleTimeOut, int imapMaxBadCommands, string imapHelloMessage, int maxRelayThreads, bool relay, string relayOption, int relayInterval, string sysAdminUserName, string sysAdminPassword, string relayGateway, int relayToGatewayOnRetry, int smtpTemporaryBlockPeriod, int smtpTemporaryBlockConnectionThreshold, int smtpTemporaryBlockWatchPeriod, int imapTemporaryBlockPeriod, int imapTemporaryBlockConnectionThreshold, int imapTemporaryBlockWatchPeriod, int popTemporaryBlockPeriod, int popTemporaryBlockConnectionThreshold, int popTemporaryBlockWatchPeriod, int spamCheckTimeout, string doubleBounceOption, string postMasterMailbox, int relayRetryWait1, int relayRetryWait2, int relayRetryWait3, int relayRetryWait4, int mailboxCacheTimeout, int messageCacheTimeout, string defaultSkin, bool allowSkinSettingForDomains, string virusScanner, string virusAction, string virusQuarentineDirectory, bool runExecutableOnSpoolMessages, string spoolExecutableCmdLine, bool sideBarHelpEnabled, bool autoSpamNotificationEnabled, int autoSpamNotificationCountThreshold, int autoSpamNotificationMonitorTimeInMinutes, string autoSpamNotificationAddress, int badSenderTempWatchPeriod, int badSenderTempBlockPeriod, int badSenderMaxBadSessions) {
                MailConfigRow rowMailConfigRow = ((MailConfigRow)(this.NewRow()));
                rowMailConfigRow.ItemArray = new object[] {
                        firstStartUp,
                        licenseKey,
                        activation,
                        runSmtp,
                        runImap,
                        runPop,
                        rootMailPath,
                        spoolPath,
                        logPath,
                        logLevel,
                        logCleaningInterval,
                        smtpLogLevel,
                        imapLogLevel,
                        popLogLevel,
                        deliveryLogLevel,
                        logFlushEveryLine,
                        smtpThreads,
                        popThreads,
                        hostName,
                        dns1,
                        dns2,
                        smtpSessionIdleTimeOut,
                        smtpCommandIdleTimeOut,
                        smtpMaxBadCommands,
                        smtpHelloMessage,
                        smtpEnableVrfy,
                        smtpEnableExpn,
                        popSessionIdleTimeOut,
                        popCommandIdleTimeOut,
                        popMaxBadCommands,
                        popHelloMessage,
                        imapSessionIdleTimeOut,
                        imapCommandIdleTimeOut,
                        imapMaxBadCommands,
                        imapHelloMessage,
                        maxRelayThreads,
                        relay,
                        relayOption,
                        relayInterval,
                        sysAdminUserName,
                        sysAdminPassword,
                        relayGateway,
                        relayToGatewayOnRetry,
                        smtpTemporaryBlockPeriod,
                        smtpTemporaryBlockConnectionThreshold,
                        smtpTemporaryBlockWatchPeriod,
                        imapTemporaryBlockPeriod,
                        imapTemporaryBlockConnectionThreshold,
                        imapTemporaryBlockWatchPeriod,
                        popTemporaryBlockPeriod,
                        popTemporaryBlockConnectionThreshold,
                        popTemporaryBlockWatchPeriod,
                        spamCheckTimeout,
                        doubleBounceOption,
                        postMasterMailbox,
                        relayRetryWait1,
                        relayRetryWait2,
                        relayRetryWait3,
                        relayRetryWait4,
                        mailboxCacheTimeout,
                        messageCacheTimeout,
                        defaultSkin,
                        allowSkinSettingForDomains,
                        virusScanner,
                        virusAction,
                        virusQuarentineDirectory,
                        runExecutableOnSpoolMessages,
                        spoolExecutableCmdLine,
                        sideBarHelpEnabled,
                        autoSpamNotificationEnabled,
                        autoSpamNotificationCountThreshold,
                        autoSpamNotificationMonitorTimeInMinutes,
                        autoSpamNotificationAddress,
                        badSenderTempWatchPeriod,
                        badSenderTempBlockPeriod,
                        badSenderMaxBadSessions};
                this.Rows.Add(rowMailConfigRow);
                return rowMailConfigRow;
            }
            
            public System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            public override global::System.Data.DataTable Clone() {
                MailConfigDataTable cln = ((MailConfigDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            protected override global::System.Data.DataTable CreateInstance() {
                return new MailConfigDataTable();
            }
            
            internal void InitVars() {
                this.columnfirstStartUp = base.Columns["firstStartUp"];
                this.columnlicenseKey = base.Columns["licenseKey"];
                this.columnactivation = base.Columns["activation"];
                this.columnrunSmtp = base.Columns["runSmtp"];
                this.columnrunImap = base.Columns["runImap"];
                this.columnrunPop = base.Columns["runPop"];
                this.columnrootMailPath = base.Columns["rootMailPath"];
                this.columnspoolPath = base.Columns["spoolPath"];
                this.columnlogPath = base.Columns["logPath"];
                this.columnlogLevel = base.Columns["logLevel"];
                this.columnlogCleaningInterval = base.Columns["logCleaningInterval"];
                this.columnsmtpLogLevel = base.Columns["smtpLogLevel"];
                this.columnimapLogLevel = base.Columns["imapLogLevel"];
                this.columnpopLogLevel = base.Columns["popLogLevel"];
                this.columndeliveryLogLevel = base.Columns["deliveryLogLevel"];
                this.columnlogFlushEveryLine = base.Columns["logFlushEveryLine"];
                this.columnsmtpThreads = base.Columns["smtpThreads"];
                this.columnpopThreads = base.Columns["popThreads"];
                this.columnhostName = base.Columns["hostName"];
                this.columndns1 = base.Columns["dns1"];
                this.columndns2 = base.Columns["dns2"];
                this.columnsmtpSessionIdleTimeOut = base.Columns["smtpSessionIdleTimeOut"];
                this.columnsmtpCommandIdleTimeOut = base.Columns["smtpCommandIdleTimeOut"];
                this.columnsmtpMaxBadCommands = base.Columns["smtpMaxBadCommands"];
                this.columnsmtpHelloMessage = base.Columns["smtpHelloMessage"];
                this.columnsmtpEnableVrfy = base.Columns["smtpEnableVrfy"];
                this.columnsmtpEnableExpn = base.Columns["smtpEnableExpn"];
                this.columnpopSessionIdleTimeOut = base.Columns["popSessionIdleTimeOut"];
                this.columnpopCommandIdleTimeOut = base.Columns["popCommandIdleTimeOut"];
                this.columnpopMaxBadCommands = base.Columns["popMaxBadCommands"];
                this.columnpopHelloMessage = base.Columns["popHelloMessage"];
                this.columnimapSessionIdleTimeOut = base.Columns["imapSessionIdleTimeOut"];
                this.columnimapCommandIdleTimeOut = base.Columns["imapCommandIdleTimeOut"];
                this.columnimapMaxBadCommands = base.Columns["imapMaxBadCommands"];
                this.columnimapHelloMessage = base.Columns["imapHelloMessage"];
                this.columnmaxRelayThreads = base.Columns["maxRelayThreads"];
                this.columnrelay = base.Columns["relay"];
                this.columnrelayOption = base.Columns["relayOption"];
                this.columnrelayInterval = base.Columns["relayInterval"];
                this.columnsysAdminUserName = base.Columns["sysAdminUserName"];
                this.columnsysAdminPassword = base.Columns["sysAdminPassword"];
                this.columnrelayGateway = base.Columns["relayGateway"];
                this.columnrelayToGatewayOnRetry = base.Columns["relayToGatewayOnRetry"];
                this.columnsmtpTemporaryBlockPeriod = base.Columns["smtpTemporaryBlockPeriod"];
                this.columnsmtpTemporaryBlockConnectionThreshold = base.Columns["smtpTemporaryBlockConnectionThreshold"];
                this.columnsmtpTemporaryBlockWatchPeriod = base.Columns["smtpTemporaryBlockWatchPeriod"];
                this.columnimapTemporaryBlockPeriod = base.Columns["imapTemporaryBlockPeriod"];
                this.columnimapTemporaryBlockConnectionThreshold = base.Columns["imapTemporaryBlockConnectionThreshold"];
                this.columnimapTemporaryBlockWatchPeriod = base.Columns["imapTemporaryBlockWatchPeriod"];
                this.columnpopTemporaryBlockPeriod = base.Columns["popTemporaryBlockPeriod"];
                this.columnpopTemporaryBlockConnectionThreshold = base.Columns["popTemporaryBlockConnectionThreshold"];
                this.columnpopTemporaryBlockWatchPeriod = base.Columns["popTemporaryBlockWatchPeriod"];
                this.columnspamCheckTimeout = base.Columns["spamCheckTimeout"];
                this.columndoubleBounceOption = base.Columns["doubleBounceOption"];
                this.columnpostMasterMailbox = base.Columns["postMasterMailbox"];
                this.columnrelayRetryWait1 = base.Columns["relayRetryWait1"];
                this.columnrelayRetryWait2 = base.Columns["relayRetryWait2"];
                this.columnrelayRetryWait3 = base.Columns["relayRetryWait3"];
                this.columnrelayRetryWait4 = base.Columns["relayRetryWait4"];
                this.columnmailboxCacheTimeout = base.Columns["mailboxCacheTimeout"];
                this.columnmessageCacheTimeout = base.Columns["messageCacheTimeout"];
                this.columndefaultSkin = base.Columns["defaultSkin"];
                this.columnallowSkinSettingForDomains = base.Columns["allowSkinSettingForDomains"];
                this.columnvirusScanner = base.Columns["virusScanner"];
                this.columnvirusAction = base.Columns["virusAction"];
                this.columnvirusQuarentineDirectory = base.Columns["virusQuarentineDirectory"];
                this.columnrunExecutableOnSpoolMessages = base.Columns["runExecutableOnSpoolMessages"];
                this.columnspoolExecutableCmdLine = base.Columns["spoolExecutableCmdLine"];
                this.columnsideBarHelpEnabled = base.Columns["sideBarHelpEnabled"];
                this.columnautoSpamNotificationEnabled = base.Columns["autoSpamNotificationEnabled"];
                this.columnautoSpamNotificationCountThreshold = base.Columns["autoSpamNotificationCountThreshold"];
                this.columnautoSpamNotificationMonitorTimeInMinutes = base.Columns["autoSpamNotificationMonitorTimeInMinutes"];
                this.columnautoSpamNotificationAddress = base.Columns["autoSpamNotificationAddress"];
                this.columnbadSenderTempWatchPeriod = base.Columns["badSenderTempWatchPeriod"];
                this.columnbadSenderTempBlockPeriod = base.Columns["badSenderTempBlockPeriod"];
                this.columnbadSenderMaxBadSessions = base.Columns["badSenderMaxBadSessions"];
            }
        }
    }
}

#pragma warning restore 1591
