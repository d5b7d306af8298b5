using System.IO;
using System.Xml;
using EvbeDex.Compression.Zip;
using EvbeDex.ZallaLio.MailStore.DataSets;
using System.Data;
using System.Reflection;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// load/save and copy data files
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// Every path field starts empty and is filled on first read of its property; an empty
        /// string means "not yet computed", so a field set to "" is rebuilt from mailRootPath next
        /// time.
        /// </summary>
        private static string globalStatisticsDirectory = "";
        private static string bayesianStatFilePath = "";
        private static string bayesianStatFilePathCopy1 = "";
        private static string bayesianStatFilePathCopy2 = "";
        private static string bayesianStatFilePathDefault = "";
        private static string bayesianStatFileTempPath = "";

        private static string bayesianType1SpamPath = "";
        private static string bayesianType2SpamPath = "";
        private static string bayesianType1HamPath = "";
        private static string bayesianType2HamPath = "";
        private static string bayesianType3HamPath = "";

        private static string greyListFilePath = "";
        private static string smVersionsPath = "";
        private static string greyListBypassFilePath = "";

        /// <summary>
        /// Public and writable, so it can be replaced after the static constructor runs. Paths
        /// already cached by the properties keep the old root.
        /// </summary>
        public static string mailRootPath = "";

        private static string _reportsFilePath = "";
        private static string _reportDefinitionsFolderPath = "";
        private static string _scheduledReportsFilePath = "";
        private static string _reportsCssFilePath = "";

        private static string _clamConfigFilePath = "";

        static DataManager()
        {
            // The data root is the folder holding this assembly, not the process working
            // directory.
            mailRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Instance field; every member shown here is static and does not read it.
        /// </summary>
        public GlobalSettings mailConfigSettings;

        public static string GlobalStatisticsDirectory
        {
            get
            {
                // The lazy set is not locked. Two threads may both compute the value, but both get
                // the same string, so the race is harmless.
                if (globalStatisticsDirectory.Length == 0)
                    globalStatisticsDirectory = Path.Combine(mailRootPath, "Stats");

                return globalStatisticsDirectory;
            }
        }

        public static string BayesianStatFilePath
        {
            get
            {
                if (bayesianStatFilePath.Length == 0)
                    bayesianStatFilePath = Path.Combine(mailRootPath, "bayes.dat");

                return bayesianStatFilePath;
            }
        }

        public static string BayesianStatFilePathCopy1
        {
            get
            {
                if (bayesianStatFilePathCopy1.Length == 0)
                    bayesianStatFilePathCopy1 = Path.Combine(mailRootPath, "bayes1.dat");

                return bayesianStatFilePathCopy1;
            }
        }

        public static string BayesianStatFilePathCopy2
        {
            get
            {
                if (bayesianStatFilePathCopy2.Length == 0)
                    bayesianStatFilePathCopy2 = Path.Combine(mailRootPath, "bayes2.dat");

                return bayesianStatFilePathCopy2;
            }
        }

        public static string BayesianStatFilePathDefault
        {
            get
            {
                if (bayesianStatFilePathDefault.Length == 0)
                    bayesianStatFilePathDefault = Path.Combine(mailRootPath, "bayes_default.dat");

                return bayesianStatFilePathDefault;
            }
        }

        public static string BayesianStatFileTempPath
        {
            get
            {
                if (bayesianStatFileTempPath.Length == 0)
                    bayesianStatFileTempPath = Path.Combine(mailRootPath, "bayesTemp.dat");

                return bayesianStatFileTempPath;
            }
        }

        public static string BayesianType1SpamPath
        {
            get
            {
                if (bayesianType1SpamPath.Length == 0)
                    bayesianType1SpamPath = Path.Combine(mailRootPath, "Spam", "Type1");

                return bayesianType1SpamPath;
            }
        }

        public static string BayesianType2SpamPath
        {
            get
            {
                if (bayesianType2SpamPath.Length == 0)
                    bayesianType2SpamPath = Path.Combine(mailRootPath, "Spam", "Type2");

                return bayesianType2SpamPath;
            }
        }

        public static string BayesianType1HamPath
        {
            get
            {
                if (bayesianType1HamPath.Length == 0)
                    bayesianType1HamPath = Path.Combine(mailRootPath, "Ham", "Type1");

                return bayesianType1HamPath;
            }
        }

        public static string BayesianType2HamPath
        {
            get
            {
                if (bayesianType2HamPath.Length == 0)
                    bayesianType2HamPath = Path.Combine(mailRootPath, "Ham", "Type2");

                return bayesianType2HamPath;
            }
        }

        public static string BayesianType3HamPath
        {
            get
            {
                if (bayesianType3HamPath.Length == 0)
                    bayesianType3HamPath = Path.Combine(mailRootPath, "Ham", "Type3");

                return bayesianType3HamPath;
            }
        }

        public static string GreyListFilePath
        {
            get
            {
                if (greyListFilePath.Length == 0)
                    greyListFilePath = Path.Combine(mailRootPath, "greyList.dat");

                return greyListFilePath;
            }
        }

        public static string SMVersionsPath
        {
            get
            {
                if (smVersionsPath.Length == 0)
                    smVersionsPath = Path.Combine(mailRootPath, "SMVersions.xml");

                return smVersionsPath;
            }
        }

        public static string GreyListBypassFilePath
        {
            get
            {
                if (greyListBypassFilePath.Length == 0)
                    greyListBypassFilePath = Path.Combine(mailRootPath, "greyListBypass.xml");

                return greyListBypassFilePath;
            }
        }

        /// <summary>
        /// Gets the path to the reports.xml file
        /// </summary>
        public static string ReportsFilePath
        {
            get
            {
                if (_reportsFilePath.Length == 0)
                    _reportsFilePath = Path.Combine(mailRootPath, "reports.xml");

                return _reportsFilePath;
            }
        }

        /// <summary>
        /// Gets the path to the folder containing the report definitions
        /// </summary>
        public static string ReportDefinitionsFolderPath
        {
            get
            {
                if (_reportDefinitionsFolderPath.Length == 0)
                    _reportDefinitionsFolderPath = Path.Combine(mailRootPath, "ReportDefinitions");

                return _reportDefinitionsFolderPath;
            }
        }

        /// <summary>
        /// Gets the path to the scheduledReports.xml file
        /// </summary>
        public static string ScheduledReportsFilePath
        {
            get
            {
                if (_scheduledReportsFilePath.Length == 0)
                    _scheduledReportsFilePath = Path.Combine(mailRootPath, "scheduledReports.xml");

                return _scheduledReportsFilePath;
            }
        }

        /// <summary>
        /// Gets the path to the SV5_Reports.css file
        /// </summary>
        public static string ReportsCssFilePath
        {
            get
            {
                if (_reportsCssFilePath.Length == 0)
                    _reportsCssFilePath = Path.Combine(mailRootPath, @"SV5_Reports.css");

                return _reportsCssFilePath;
            }
        }

        /// <summary>
        /// Gets the path to the clamd.conf file for the embeded version of clam
        /// </summary>
        public static string ClamConfigFilePath
        {
            get
            {
                if (_clamConfigFilePath.Length == 0)
                    _clamConfigFilePath = Path.Combine(mailRootPath, "clam\\etc\\clamd.conf");

                return _clamConfigFilePath;
            }
        }
        /// <summary>
        /// loads the domain list from settings
        /// </summary>
        /// <returns></returns>
        public static DomainList GetDomainList()
        {
            // The domain list always lives at the data root, unlike account and group lists, which
            // take a directory.
            string filePath = Path.Combine(mailRootPath, "domainList.xml");

            DomainList domainList = new DomainList();

            domainList.Load(filePath);

            return domainList;
        }

        /// <summary>
        /// Saves the given domain list
        /// </summary>
        /// <param name="domainList"></param>
        public static void Save(DomainList domainList)
        {
            string filePath = Path.Combine(mailRootPath, "domainList.xml");

            domainList.Save(filePath);
        }

        /// <summary>
        /// Gets the user cache for pop
        /// </summary>
        /// <returns></returns>
        public static UserCache GetPopRetrievalUserCache()
        {
            string filePath = Path.Combine(mailRootPath, "popRetrievalCache.dat");

            // No backup fallback here. Whatever LoadFromFile does with a missing or bad file is
            // passed straight to the caller.
            return UserCache.LoadFromFile(filePath);
        }

        /// <summary>
        /// Gets the user cache for imap
        /// </summary>
        /// <returns></returns>
        public static UserCache GetImapRetrievalUserCache()
        {
            string filePath = Path.Combine(mailRootPath, "imapRetrievalCache.dat");

            return UserCache.LoadFromFile(filePath);
        }

        /// <summary>
        /// Gets the user cache for Exchange
        /// </summary>
        /// <returns></returns>
        public static UserCache GetExchangeRetrievalUserCache()
        {
            string filePath = Path.Combine(mailRootPath, "exchangeRetrievalCache.dat");

            return UserCache.LoadFromFile(filePath);
        }

        /// <summary>
        /// Gets the user cache for Gmail
        /// </summary>
        /// <returns></returns>
        public static UserCache GetGmailRetrievalUserCache()
        {
            string filePath = Path.Combine(mailRootPath, "gmailRetrievalCache.dat");

            return UserCache.LoadFromFile(filePath);
        }

        /// <summary>
        /// saves the pop user cache
        /// </summary>
        /// <param name="popCache"></param>
        public static void SavePopRetreivalUserCache(UserCache popCache)
        {
            string filePath = Path.Combine(mailRootPath, "popRetrievalCache.dat");

            popCache.WriteToFile(filePath);
        }

        /// <summary>
        /// saves the imap user cache
        /// </summary>
        /// <param name="imapCache"></param>
        public static void SaveImapRetreivalUserCache(UserCache imapCache)
        {
            string filePath = Path.Combine(mailRootPath, "imapRetrievalCache.dat");

            imapCache.WriteToFile(filePath);
        }

        /// <summary>
        /// saves the Exchange user cache
        /// </summary>
        /// <param name="exchangeCache"></param>
        public static void SaveExchangeRetreivalUserCache(UserCache exchangeCache)
        {
            string filePath = Path.Combine(mailRootPath, "exchangeRetrievalCache.dat");

            exchangeCache.WriteToFile(filePath);
        }

        /// <summary>
        /// saves the Gmail user cache
        /// </summary>
        /// <param name="gmailCache"></param>
        public static void SaveGmailRetreivalUserCache(UserCache gmailCache)
        {
            string filePath = Path.Combine(mailRootPath, "gmailRetrievalCache.dat");

            gmailCache.WriteToFile(filePath);
        }

        /// <summary>
        /// Gets the user groups from the settings
        /// group list is located at .\userGroups.xml
        /// </summary>
        public static UserGroupCollection GetUserGroupCollection(string directory)
        {
            // The backup name follows the same "_bak" pattern that SaveDataSet uses for data sets.
            string backupFilePath = Path.Combine(directory, "userGroups_bak.xml");
            string filePath = Path.Combine(directory, "userGroups.xml");

            UserGroupCollection userGroupCollection = new UserGroupCollection();

            // If the user groups file fails to load we'll try the backup
            bool mainFileLoaded = false;
            // A load failure in the main file is swallowed so the backup can be tried. A failure
            // while loading the backup is not caught and reaches the caller.
            if (File.Exists(filePath))
            {
                try
                {
                    userGroupCollection.Load(filePath);
                    mainFileLoaded = true;
                }
                catch { }
            }

            // If the main file partly loaded before throwing, the backup is loaded into the same
            // collection object.
            if (!mainFileLoaded && File.Exists(backupFilePath))
                userGroupCollection.Load(backupFilePath);

            return userGroupCollection;
        }

        /// <summary>
        /// Saves the given userGroupCollection
        /// </summary>
        /// <param name="userGroupCollection"></param>
        public static void Save(UserGroupCollection userGroupCollection, string directory)
        {
            // The collection itself picks the file names inside the directory.
            userGroupCollection.Save(directory);
        }

        /// <summary>
        /// Gets the accounts from the settings
        /// Account list is located at .\accountList.xml
        /// </summary>
        public static AccountList GetAccountList(string directory)
        {
            string backupFilePath = Path.Combine(directory, "accountList_bak.xml");
            string filePath = Path.Combine(directory, "accountList.xml");

            AccountList accountList = new AccountList();

            // If the account list fails to load we'll try the backup
            bool mainFileLoaded = false;
            if (File.Exists(filePath))
            {
                try
                {
                    accountList.Load(filePath);
                    mainFileLoaded = true;
                }
                catch { }
            }
            
            // Same fallback as user groups: the main file first, then the backup only if the main
            // file is missing or throws. Errors from the backup propagate.
            if(!mainFileLoaded && File.Exists(backupFilePath))
                accountList.Load(backupFilePath);

            return accountList;
        }

        /// <summary>
        /// Gets the addressbook dataset from the settings
        /// Dataset is located at .\addressBook.xml
        /// </summary>
        public static AddressBookDataSet GetAddressBookDataSet(string directory)
        {
            AddressBookDataSet dataSet = new AddressBookDataSet();
            ReadDataSet(dataSet, directory, "addressBook");
            return dataSet;
        }

        /// <summary>
        /// Saves the given addressbook DataSet
        /// </summary>
        /// <param name="addressBookDS"></param>
        public static bool Save(AddressBookDataSet addressBookDS, string directory)
        {
            return SaveDataSet(addressBookDS, directory, "addressBook");
        }

        /// <summary>
        /// Reads a DataSet from the configured file name in the passed in directory, restoring it from the backup if missing
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="directory"></param>
        private static void ReadDataSet(DataSet dataSet, string directory, string fileName)
        {
            // For example, "addressBook" gives addressBook.xml, addressBook_bak.xml and
            // addressBook_temp.xml, the names SaveDataSet writes.
            string dataSetFilePath = Path.Combine(directory, string.Format("{0}.xml", fileName));
            string dataSetBakFilePath = Path.Combine(directory, string.Format("{0}_bak.xml", fileName));

            // The backup is used when the main file is missing or fails to parse. A main file
            // that fails to parse is read from the backup instead, without replacing it.
            if (File.Exists(dataSetFilePath))
            {
                try
                {
                    dataSet.ReadXml(dataSetFilePath);
                }
                catch
                {
                    dataSet.Clear();
                    if (File.Exists(dataSetBakFilePath))
                        dataSet.ReadXml(dataSetBakFilePath);
                }
            }
            else if (File.Exists(dataSetBakFilePath))
            {
                // This restores the backup as the main file before reading, so later saves rotate
                // it normally. File.Copy throws if the main file appears in the meantime.
                File.Copy(dataSetBakFilePath, dataSetFilePath);
                dataSet.ReadXml(dataSetFilePath);
            }
        }

        /// <summary>
        /// Overwrites an actual file with a temp file and makes backup of current file
        /// </summary>
        /// <param name="TempFilename">Filename of temp file to become the actual file</param>
        /// <param name="BackupFilename">Filename of file to make backup of</param>
        /// <param name="ActualFilename">Filename of file to become the new file with contents of the temp file</param>
        public static bool CommitTempFile(string TempFilename, string BackupFilename, string ActualFilename) { return global::ZallaLio.Config.FileHelper.CommitTempFile(TempFilename, BackupFilename, ActualFilename); }

        /// <summary>
        /// Reads a file, falling back to the backup file if the main file can't be read, returns null if both files fail
        /// </summary>
        /// <param name="path"></param>
        /// <param name="backupPath"></param>
        /// <returns></returns>
        public static XmlTextReader ReadConfigFile(string path, string backupPath)
        {
            string activepath;
            // Only existence picks the file. A main file that exists but is unreadable does not
            // fall back to the backup.
            if (File.Exists(path))
                activepath = path;
            else if (File.Exists(backupPath))
                activepath = backupPath;
            else
                return null;

            // The reader is not read here, so parse errors appear only when the caller reads. The
            // caller must close the returned reader.
            try { return new XmlTextReader(activepath); }
            catch { }
            
            return null;
        }

        /// <summary>
        /// Saves a passed in DataSet to the configured file name in the passed in directory
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="directory"></param>
        private static bool SaveDataSet(DataSet dataSet, string directory, string fileName)
        {
            string dataSetFilePath = Path.Combine(directory, string.Format("{0}.xml", fileName));
            string tempDataSetFilePath = Path.Combine(directory, string.Format("{0}_temp.xml", fileName));
            string dataSetBakFilePath = Path.Combine(directory, string.Format("{0}_bak.xml", fileName));

            // Write out temp first to try and prevent corruption.
            // Write schema the first time so when we read later it will retain names
            try
            {
                // The schema is written each time so column names and types survive a later
                // ReadXml.
                dataSet.WriteXml(tempDataSetFilePath, XmlWriteMode.WriteSchema);

                if (File.Exists(tempDataSetFilePath))
                {
                    // Rotation order matters. The old backup is removed, then the current file
                    // becomes the backup, then the temp file becomes current. A failure between
                    // the moves leaves the data in the backup, where ReadDataSet finds it if the
                    // main file is missing or unreadable.
                    if (File.Exists(dataSetBakFilePath))
                        File.Delete(dataSetBakFilePath);

                    if (File.Exists(dataSetFilePath))
                        File.Move(dataSetFilePath, dataSetBakFilePath);

                    File.Move(tempDataSetFilePath, dataSetFilePath);
                }
            }
            catch
            {
                // Any IO or serialization failure is reported as false rather than thrown, so
                // callers must check the result.
                return false;
            }

            return true;
        }
    }
}
