/*
 * Describes one settings record as a typed DataSet: MailConfigDataTable defines one column per
 * setting, and MailConfigRow wraps each DataRow with typed properties that read and write those
 * columns. InitClass creates the columns in a fixed order, maps all of them as XML attributes, and
 * assigns defaults to a subset. NewRowFromBuilder and GetRowType make the table's own NewRow
 * produce MailConfigRow objects, which NewMailConfigRow then casts. Row change and delete
 * notifications go through the base DataTable handlers first and are then raised again as typed
 * events that carry the MailConfigRow. Reading a property whose column still holds DBNull throws
 * StrongTypingException, so any column without a default must be assigned before it is read.
 */
namespace EvbeDex.ZallaLio.MailStore.DataSets {
    
    
    #pragma warning disable 1591
    
    [global::System.Serializable()]
    [global::System.Diagnostics.DebuggerStepThrough()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    public partial class MailConfigDataSet : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Diagnostics.DebuggerStepThrough()]
        public partial class MailConfigDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            /// <summary>
            /// Creates each column, adds it to Columns, and then sets defaults. The typed fields
            /// such as columnfirstStartUp must be filled here before any MailConfigRow property is
            /// used, because each property reaches its column through the table. Columns are added
            /// in the order written, which fixes their ordinal positions, so reordering these lines
            /// changes the index seen by any code that reads by position. Defaults are set only
            /// after every column exists, and they apply to rows the table creates afterwards.
            /// </summary>
            private void InitClass() {
                // The name string is the attribute name used when the DataSet is written to or
                // read from XML, because MappingType.Attribute stores the value as an attribute of
                // the row element rather than as a child element. Renaming a string here means
                // existing stored configuration no longer maps to this column. The null third
                // argument means the column has no expression and holds ordinary stored values.
                this.columnfirstStartUp = new global::System.Data.DataColumn("firstStartUp", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnfirstStartUp);
                // licenseKey and activation are strings with no default, so a freshly created row
                // holds DBNull for both, and the matching row properties throw until a value is
                // assigned.
                this.columnlicenseKey = new global::System.Data.DataColumn("licenseKey", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnlicenseKey);
                this.columnactivation = new global::System.Data.DataColumn("activation", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnactivation);
                // The three service switches are booleans, and each gets false as its default
                // further down, so a new row starts with all three off.
                this.columnrunSmtp = new global::System.Data.DataColumn("runSmtp", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrunSmtp);
                this.columnrunImap = new global::System.Data.DataColumn("runImap", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrunImap);
                this.columnrunPop = new global::System.Data.DataColumn("runPop", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrunPop);
                // The three path columns are plain strings with no default. Nothing here checks
                // that they are non-empty or name an existing directory.
                this.columnrootMailPath = new global::System.Data.DataColumn("rootMailPath", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrootMailPath);
                this.columnspoolPath = new global::System.Data.DataColumn("spoolPath", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnspoolPath);
                this.columnlogPath = new global::System.Data.DataColumn("logPath", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnlogPath);
                // logLevel, logCleaningInterval and the four per-area log level columns below are
                // ints with no default and no range constraint, so the column accepts any int.
                this.columnlogLevel = new global::System.Data.DataColumn("logLevel", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnlogLevel);
                this.columnlogCleaningInterval = new global::System.Data.DataColumn("logCleaningInterval", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnlogCleaningInterval);
                this.columnsmtpLogLevel = new global::System.Data.DataColumn("smtpLogLevel", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpLogLevel);
                this.columnimapLogLevel = new global::System.Data.DataColumn("imapLogLevel", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapLogLevel);
                this.columnpopLogLevel = new global::System.Data.DataColumn("popLogLevel", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopLogLevel);
                this.columndeliveryLogLevel = new global::System.Data.DataColumn("deliveryLogLevel", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columndeliveryLogLevel);
                this.columnlogFlushEveryLine = new global::System.Data.DataColumn("logFlushEveryLine", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnlogFlushEveryLine);
                // The smtp and pop thread counts are ints without defaults. A new row holds DBNull
                // in both until the counts are set.
                this.columnsmtpThreads = new global::System.Data.DataColumn("smtpThreads", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpThreads);
                this.columnpopThreads = new global::System.Data.DataColumn("popThreads", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopThreads);
                this.columnhostName = new global::System.Data.DataColumn("hostName", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnhostName);
                // hostName, dns1 and dns2 are free strings with no default and no format check on
                // what is stored.
                this.columndns1 = new global::System.Data.DataColumn("dns1", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columndns1);
                this.columndns2 = new global::System.Data.DataColumn("dns2", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columndns2);
                // smtp, pop and imap each get the same group of columns: session idle timeout,
                // command idle timeout, maximum bad commands and a hello message string. The ints
                // carry no default, and this table does not fix their units.
                this.columnsmtpSessionIdleTimeOut = new global::System.Data.DataColumn("smtpSessionIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpSessionIdleTimeOut);
                this.columnsmtpCommandIdleTimeOut = new global::System.Data.DataColumn("smtpCommandIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpCommandIdleTimeOut);
                this.columnsmtpMaxBadCommands = new global::System.Data.DataColumn("smtpMaxBadCommands", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpMaxBadCommands);
                this.columnsmtpHelloMessage = new global::System.Data.DataColumn("smtpHelloMessage", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpHelloMessage);
                // The two SMTP verb switches are booleans that default to false further down, so
                // both start off in a new row.
                this.columnsmtpEnableVrfy = new global::System.Data.DataColumn("smtpEnableVrfy", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpEnableVrfy);
                this.columnsmtpEnableExpn = new global::System.Data.DataColumn("smtpEnableExpn", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpEnableExpn);
                this.columnpopSessionIdleTimeOut = new global::System.Data.DataColumn("popSessionIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopSessionIdleTimeOut);
                this.columnpopCommandIdleTimeOut = new global::System.Data.DataColumn("popCommandIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopCommandIdleTimeOut);
                this.columnpopMaxBadCommands = new global::System.Data.DataColumn("popMaxBadCommands", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopMaxBadCommands);
                this.columnpopHelloMessage = new global::System.Data.DataColumn("popHelloMessage", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopHelloMessage);
                this.columnimapSessionIdleTimeOut = new global::System.Data.DataColumn("imapSessionIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapSessionIdleTimeOut);
                this.columnimapCommandIdleTimeOut = new global::System.Data.DataColumn("imapCommandIdleTimeOut", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapCommandIdleTimeOut);
                this.columnimapMaxBadCommands = new global::System.Data.DataColumn("imapMaxBadCommands", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapMaxBadCommands);
                this.columnimapHelloMessage = new global::System.Data.DataColumn("imapHelloMessage", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapHelloMessage);
                // maxRelayThreads and relayInterval are ints without defaults, relay is a boolean
                // defaulting to false, and relayOption is a free string whose accepted values are
                // not constrained here.
                this.columnmaxRelayThreads = new global::System.Data.DataColumn("maxRelayThreads", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnmaxRelayThreads);
                this.columnrelay = new global::System.Data.DataColumn("relay", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelay);
                this.columnrelayOption = new global::System.Data.DataColumn("relayOption", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayOption);
                this.columnrelayInterval = new global::System.Data.DataColumn("relayInterval", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayInterval);
                // Both administrator columns are ordinary string attributes with no default. They
                // are written to XML together with every other column.
                this.columnsysAdminUserName = new global::System.Data.DataColumn("sysAdminUserName", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsysAdminUserName);
                this.columnsysAdminPassword = new global::System.Data.DataColumn("sysAdminPassword", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsysAdminPassword);
                this.columnrelayGateway = new global::System.Data.DataColumn("relayGateway", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayGateway);
                // This is the only int column given a default, -1 (see the defaults block), so
                // unlike the other ints it can be read on a new row without throwing.
                this.columnrelayToGatewayOnRetry = new global::System.Data.DataColumn("relayToGatewayOnRetry", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayToGatewayOnRetry);
                // Each protocol gets a matching trio of block period, connection threshold and
                // watch period. All nine are ints without defaults, so each must be set before it
                // is read.
                this.columnsmtpTemporaryBlockPeriod = new global::System.Data.DataColumn("smtpTemporaryBlockPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpTemporaryBlockPeriod);
                this.columnsmtpTemporaryBlockConnectionThreshold = new global::System.Data.DataColumn("smtpTemporaryBlockConnectionThreshold", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpTemporaryBlockConnectionThreshold);
                this.columnsmtpTemporaryBlockWatchPeriod = new global::System.Data.DataColumn("smtpTemporaryBlockWatchPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsmtpTemporaryBlockWatchPeriod);
                this.columnimapTemporaryBlockPeriod = new global::System.Data.DataColumn("imapTemporaryBlockPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapTemporaryBlockPeriod);
                this.columnimapTemporaryBlockConnectionThreshold = new global::System.Data.DataColumn("imapTemporaryBlockConnectionThreshold", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapTemporaryBlockConnectionThreshold);
                this.columnimapTemporaryBlockWatchPeriod = new global::System.Data.DataColumn("imapTemporaryBlockWatchPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnimapTemporaryBlockWatchPeriod);
                this.columnpopTemporaryBlockPeriod = new global::System.Data.DataColumn("popTemporaryBlockPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopTemporaryBlockPeriod);
                this.columnpopTemporaryBlockConnectionThreshold = new global::System.Data.DataColumn("popTemporaryBlockConnectionThreshold", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopTemporaryBlockConnectionThreshold);
                this.columnpopTemporaryBlockWatchPeriod = new global::System.Data.DataColumn("popTemporaryBlockWatchPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpopTemporaryBlockWatchPeriod);
                // spamCheckTimeout is an int, and doubleBounceOption and postMasterMailbox are
                // strings. None of the three has a default.
                this.columnspamCheckTimeout = new global::System.Data.DataColumn("spamCheckTimeout", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnspamCheckTimeout);
                this.columndoubleBounceOption = new global::System.Data.DataColumn("doubleBounceOption", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columndoubleBounceOption);
                this.columnpostMasterMailbox = new global::System.Data.DataColumn("postMasterMailbox", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnpostMasterMailbox);
                // The four retry waits are separate numbered int columns rather than one list, so
                // adding a fifth wait means adding another column, field and property. None of
                // them has a default.
                this.columnrelayRetryWait1 = new global::System.Data.DataColumn("relayRetryWait1", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayRetryWait1);
                this.columnrelayRetryWait2 = new global::System.Data.DataColumn("relayRetryWait2", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayRetryWait2);
                this.columnrelayRetryWait3 = new global::System.Data.DataColumn("relayRetryWait3", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayRetryWait3);
                this.columnrelayRetryWait4 = new global::System.Data.DataColumn("relayRetryWait4", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrelayRetryWait4);
                // Both cache timeouts are ints with no default.
                this.columnmailboxCacheTimeout = new global::System.Data.DataColumn("mailboxCacheTimeout", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnmailboxCacheTimeout);
                this.columnmessageCacheTimeout = new global::System.Data.DataColumn("messageCacheTimeout", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnmessageCacheTimeout);
                // defaultSkin defaults to the string "Default" and allowSkinSettingForDomains to
                // false, so both can be read on a new row.
                this.columndefaultSkin = new global::System.Data.DataColumn("defaultSkin", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columndefaultSkin);
                this.columnallowSkinSettingForDomains = new global::System.Data.DataColumn("allowSkinSettingForDomains", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnallowSkinSettingForDomains);
                // virusScanner defaults to "None", and virusAction and virusQuarentineDirectory
                // default to empty strings, so all three read as strings on a new row instead of
                // throwing.
                this.columnvirusScanner = new global::System.Data.DataColumn("virusScanner", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnvirusScanner);
                this.columnvirusAction = new global::System.Data.DataColumn("virusAction", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnvirusAction);
                this.columnvirusQuarentineDirectory = new global::System.Data.DataColumn("virusQuarentineDirectory", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnvirusQuarentineDirectory);
                // The switch defaults to false, but spoolExecutableCmdLine has no default and
                // stays DBNull until assigned.
                this.columnrunExecutableOnSpoolMessages = new global::System.Data.DataColumn("runExecutableOnSpoolMessages", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnrunExecutableOnSpoolMessages);
                this.columnspoolExecutableCmdLine = new global::System.Data.DataColumn("spoolExecutableCmdLine", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnspoolExecutableCmdLine);
                // sideBarHelpEnabled is one of only two columns that default to true (the other is
                // firstStartUp).
                this.columnsideBarHelpEnabled = new global::System.Data.DataColumn("sideBarHelpEnabled", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnsideBarHelpEnabled);
                // autoSpamNotificationEnabled has no default, unlike most other boolean switches
                // here, so reading it on a new row throws. Its threshold, monitor time and address
                // also start as DBNull.
                this.columnautoSpamNotificationEnabled = new global::System.Data.DataColumn("autoSpamNotificationEnabled", typeof(bool), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnautoSpamNotificationEnabled);
                this.columnautoSpamNotificationCountThreshold = new global::System.Data.DataColumn("autoSpamNotificationCountThreshold", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnautoSpamNotificationCountThreshold);
                this.columnautoSpamNotificationMonitorTimeInMinutes = new global::System.Data.DataColumn("autoSpamNotificationMonitorTimeInMinutes", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnautoSpamNotificationMonitorTimeInMinutes);
                this.columnautoSpamNotificationAddress = new global::System.Data.DataColumn("autoSpamNotificationAddress", typeof(string), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnautoSpamNotificationAddress);
                // The three bad-sender ints have no default.
                this.columnbadSenderTempWatchPeriod = new global::System.Data.DataColumn("badSenderTempWatchPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnbadSenderTempWatchPeriod);
                this.columnbadSenderTempBlockPeriod = new global::System.Data.DataColumn("badSenderTempBlockPeriod", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnbadSenderTempBlockPeriod);
                this.columnbadSenderMaxBadSessions = new global::System.Data.DataColumn("badSenderMaxBadSessions", typeof(int), null, global::System.Data.MappingType.Attribute);
                base.Columns.Add(this.columnbadSenderMaxBadSessions);
                // Sixteen columns get a default here, and every other column starts as DBNull in a
                // new row. Convert.ChangeType given a value that already has the target type
                // returns that value, so each line stores its literal as the default.
                this.columnfirstStartUp.DefaultValue = ((bool)(System.Convert.ChangeType(true, typeof(bool))));
                this.columnrunSmtp.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnrunImap.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnrunPop.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnlogFlushEveryLine.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnsmtpEnableVrfy.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnsmtpEnableExpn.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnrelay.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                // The -1 is stored as given. This line is what lets the relayToGatewayOnRetry int
                // be read on a fresh row.
                this.columnrelayToGatewayOnRetry.DefaultValue = ((int)(System.Convert.ChangeType(-1, typeof(int))));
                this.columndefaultSkin.DefaultValue = ((string)(System.Convert.ChangeType("Default", typeof(string))));
                this.columnallowSkinSettingForDomains.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnvirusScanner.DefaultValue = ((string)(System.Convert.ChangeType("None", typeof(string))));
                // Empty-string defaults keep these two columns non-null, so their string reads
                // succeed on a new row.
                this.columnvirusAction.DefaultValue = ((string)(System.Convert.ChangeType("", typeof(string))));
                this.columnvirusQuarentineDirectory.DefaultValue = ((string)(System.Convert.ChangeType("", typeof(string))));
                this.columnrunExecutableOnSpoolMessages.DefaultValue = ((bool)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnsideBarHelpEnabled.DefaultValue = ((bool)(System.Convert.ChangeType(true, typeof(bool))));
            }
            
            /// <summary>
            /// Returns a row that is not yet in Rows, with the defaulted columns already filled. It
            /// must be added to the table's Rows before it counts as part of the table. The cast
            /// succeeds because NewRowFromBuilder returns a MailConfigRow.
            /// </summary>
            public MailConfigRow NewMailConfigRow() {
                return ((MailConfigRow)(this.NewRow()));
            }
            
            /// <summary>
            /// The base DataTable calls this whenever it needs a row object, including from NewRow.
            /// Returning MailConfigRow here is what makes the table's rows MailConfigRow instances,
            /// and the casts in NewMailConfigRow and the event handlers rely on that.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new MailConfigRow(builder);
            }
            
            /// <summary>
            /// Tells the base DataTable which row type to use when it builds arrays of rows, for
            /// example for Select results. It has to match the type NewRowFromBuilder returns.
            /// </summary>
            protected override global::System.Type GetRowType() {
                return typeof(MailConfigRow);
            }
            
            /// <summary>
            /// The base call runs first, so the untyped RowChanged event fires before the typed
            /// MailConfigRowChanged. The null check skips building the typed event args when
            /// nothing has subscribed.
            /// </summary>
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.MailConfigRowChanged != null)) {
                    this.MailConfigRowChanged(this, new MailConfigRowChangeEvent(((MailConfigRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Runs before a change is committed. An exception thrown by a subscriber to either the
            /// untyped or the typed event propagates back to the code that made the change.
            /// </summary>
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.MailConfigRowChanging != null)) {
                    this.MailConfigRowChanging(this, new MailConfigRowChangeEvent(((MailConfigRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// By this point the row is in the Deleted state, so a subscriber that reads its typed
            /// properties gets DeletedRowInaccessibleException. The getters' catch handles only
            /// InvalidCastException, so that exception passes through them.
            /// </summary>
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.MailConfigRowDeleted != null)) {
                    this.MailConfigRowDeleted(this, new MailConfigRowChangeEvent(((MailConfigRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Fires before the deletion takes effect, while the row's current values can still be
            /// read through the typed properties.
            /// </summary>
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.MailConfigRowDeleting != null)) {
                    this.MailConfigRowDeleting(this, new MailConfigRowChangeEvent(((MailConfigRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Rows.Remove takes the row out of the collection immediately rather than leaving it
            /// marked Deleted, so no pending deletion remains for later change tracking. Use the
            /// row's own Delete instead when the deletion must stay visible until AcceptChanges.
            /// </summary>
            public void RemoveMailConfigRow(MailConfigRow row) {
                this.Rows.Remove(row);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [global::System.Diagnostics.DebuggerStepThrough()]
        public partial class MailConfigRow : global::System.Data.DataRow {
            /// <summary>
            /// Typed reference to the owning table, cached once so that each property can look up
            /// its column without casting Table again.
            /// </summary>
            private MailConfigDataTable tableMailConfig;
            
            /// <summary>
            /// Called from NewRowFromBuilder with the builder the base DataTable supplies. The base
            /// constructor ties the row to that table.
            /// </summary>
            internal MailConfigRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // Table is already set by the base constructor here. The cast succeeds when the
                // builder comes from a MailConfigDataTable, as it does through NewRowFromBuilder.
                this.tableMailConfig = ((MailConfigDataTable)(this.Table));
            }
            
            /// <summary>
            /// Defaults to true in a new row, so this reads without error until the value is
            /// changed.
            /// </summary>
            public bool firstStartUp {
                get {
                    // The getters in this class share this pattern: they unbox the stored object,
                    // and when the column holds DBNull.Value the cast throws InvalidCastException,
                    // which is wrapped below.
                    try {
                        return ((bool)(this[this.tableMailConfig.firstStartUpColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // Callers see StrongTypingException rather than InvalidCastException for
                        // an unset column, and the original exception is kept as its inner
                        // exception.
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    // Writing through the indexer goes through DataRow's change handling. For a
                    // row already in the table this raises OnRowChanging and OnRowChanged above,
                    // and it moves RowState from Unchanged to Modified.
                    this[this.tableMailConfig.firstStartUpColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws StrongTypingException on a new row until a key is
            /// assigned. The stored string has no length or format check.
            /// </summary>
            public string licenseKey {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.licenseKeyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.licenseKeyColumn] = value;
                }
            }
            
            /// <summary>
            /// Like licenseKey, this has no default and throws on read until assigned.
            /// </summary>
            public string activation {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.activationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.activationColumn] = value;
                }
            }
            
            /// <summary>
            /// Starts as false in a new row because of the default set in InitClass.
            /// </summary>
            public bool runSmtp {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.runSmtpColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.runSmtpColumn] = value;
                }
            }
            
            /// <summary>
            /// Starts as false in a new row, like runSmtp.
            /// </summary>
            public bool runImap {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.runImapColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.runImapColumn] = value;
                }
            }
            
            /// <summary>
            /// Starts as false in a new row, like the other two service switches.
            /// </summary>
            public bool runPop {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.runPopColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.runPopColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until a path has been stored. An empty string is accepted
            /// as a valid value.
            /// </summary>
            public string rootMailPath {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.rootMailPathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.rootMailPathColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so reading this on an unset row throws StrongTypingException.
            /// </summary>
            public string spoolPath {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.spoolPathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.spoolPathColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so reading this on an unset row throws StrongTypingException.
            /// </summary>
            public string logPath {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.logPathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.logPathColumn] = value;
                }
            }
            
            /// <summary>
            /// Any int is stored as given. No range is enforced here, so a negative or very large
            /// level reaches whoever reads it.
            /// </summary>
            public int logLevel {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.logLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.logLevelColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. The interval's unit is not fixed by this row.
            /// </summary>
            public int logCleaningInterval {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.logCleaningIntervalColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.logCleaningIntervalColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. It is stored independently of logLevel, and
            /// nothing here keeps the two consistent.
            /// </summary>
            public int smtpLogLevel {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpLogLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpLogLevelColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like the other per-area log levels.
            /// </summary>
            public int imapLogLevel {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapLogLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapLogLevelColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like the other per-area log levels.
            /// </summary>
            public int popLogLevel {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popLogLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popLogLevelColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like the other per-area log levels.
            /// </summary>
            public int deliveryLogLevel {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.deliveryLogLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.deliveryLogLevelColumn] = value;
                }
            }
            
            /// <summary>
            /// Defaults to false, so a new row reads false here.
            /// </summary>
            public bool logFlushEveryLine {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.logFlushEveryLineColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.logFlushEveryLineColumn] = value;
                }
            }
            
            /// <summary>
            /// No default and no lower bound, so zero or a negative count is stored as given.
            /// </summary>
            public int smtpThreads {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpThreadsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpThreadsColumn] = value;
                }
            }
            
            /// <summary>
            /// No default and no lower bound, so zero or a negative count is stored as given, like
            /// smtpThreads.
            /// </summary>
            public int popThreads {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popThreadsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popThreadsColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until a host name is stored.
            /// </summary>
            public string hostName {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.hostNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.hostNameColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. No address format is checked.
            /// </summary>
            public string dns1 {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.dns1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.dns1Column] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. It is independent of dns1, so either one can
            /// be set without the other.
            /// </summary>
            public string dns2 {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.dns2Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.dns2Column] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. The value is stored without conversion.
            /// </summary>
            public int smtpSessionIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpSessionIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpSessionIdleTimeOutColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. Nothing here ties it to the session timeout
            /// above.
            /// </summary>
            public int smtpCommandIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpCommandIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpCommandIdleTimeOutColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. Zero or a negative value is stored as given.
            /// </summary>
            public int smtpMaxBadCommands {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.smtpMaxBadCommandsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpMaxBadCommandsColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until a message is stored. The text is kept verbatim.
            /// </summary>
            public string smtpHelloMessage {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.smtpHelloMessageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpHelloMessageColumn] = value;
                }
            }
            
            /// <summary>
            /// Defaults to false, so a new row reads false here.
            /// </summary>
            public bool smtpEnableVrfy {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.smtpEnableVrfyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpEnableVrfyColumn] = value;
                }
            }
            
            /// <summary>
            /// Defaults to false, like smtpEnableVrfy.
            /// </summary>
            public bool smtpEnableExpn {
                get {
                    try {
                        return ((bool)(this[this.tableMailConfig.smtpEnableExpnColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.smtpEnableExpnColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like its smtp counterpart.
            /// </summary>
            public int popSessionIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popSessionIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popSessionIdleTimeOutColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like its smtp counterpart.
            /// </summary>
            public int popCommandIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popCommandIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popCommandIdleTimeOutColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like its smtp counterpart.
            /// </summary>
            public int popMaxBadCommands {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.popMaxBadCommandsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popMaxBadCommandsColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set. The text is kept verbatim.
            /// </summary>
            public string popHelloMessage {
                get {
                    try {
                        return ((string)(this[this.tableMailConfig.popHelloMessageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.popHelloMessageColumn] = value;
                }
            }
            
            /// <summary>
            /// No default, so this throws until set, like the matching smtp and pop timeouts.
            /// </summary>
            public int imapSessionIdleTimeOut {
                get {
                    try {
                        return ((int)(this[this.tableMailConfig.imapSessionIdleTimeOutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMailConfig.imapSessionIdleTimeOutColumn] = value;
                }
            }
        }
    }
}

#pragma warning restore 1591
