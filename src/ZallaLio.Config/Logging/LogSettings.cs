/*
 * Serializable per-subsystem log levels plus log cleaning and compression settings. Every level
 * field defaults to 1000, which equals LogLevels.Exception. The interval fields default to zero
 * and the enable flags to false.
 */
using System;

namespace ZallaLio.Config.Logging
{
    [Serializable]
    public class LogSettings
    {
        public int logCleaningInterval;
        public bool logCleaningEnabled;
        /// <summary>
        /// Lower values log more: the LogLevels scale runs from DetailedDebug at -1000 up to
        /// Exception at 1000, with Forced above it.
        /// </summary>
        public int smtpLogLevel = 1000;
        public int popLogLevel = 1000;
        public int imapLogLevel = 1000;
        public int popRetrievalLogLevel = 1000;
        public int imapRetrievalLogLevel = 1000;
        public int LDAP_LogLevel = 1000;
        public int deliveryLogLevel = 1000;
        public int eventsLogLevel = 1000;
        public int syncMLLogLevel = 1000;
        public int activeSyncLogLevel = 1000;
        public int messageIDLogLevel = 1000;
        public int mailboxImportLogLevel = 1000;

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public int ewsLogLevel = 1000;
    	public int indexingLogLevel = 1000;
    	public int maintenanceLogLevel = 1000;
    	public int webDAVLogLevel = 1000;
    	public int webMailLogLevel = 1000;
    	public int autoCleanFoldersLogLevel = 1000;
    	public int calendarsLogLevel = 1000;
    	public int mailingListDebugLogLevel = 1000;
    	public int sharePointLogLevel = 1000;
    	public int logCompressionInterval;
    	public bool logCompressionEnabled;
    	public bool EnableMailboxWatchDebugLog;
    }
}
