using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using DataClasses = ZallaLio.RemoteInterface.DataClasses;
using Sharing = ZallaLio.RemoteInterface.Sharing;
using LastLoginUser = ZallaLio.RemoteInterface.DataClasses.LastLoginUser;
using PriorityOverride = ZallaLio.RemoteInterface.DataClasses.PriorityOverride;
using RSSData = ZallaLio.RemoteInterface.DataClasses.RSSData;
using ServerType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using SyncMLDevice = ZallaLio.RemoteInterface.DataClasses.SyncMLDevice;
using UserGroup = ZallaLio.RemoteInterface.DataClasses.UserGroup;
using UserGroupCollection = ZallaLio.RemoteInterface.DataClasses.UserGroupCollection;
using UserSettings = ZallaLio.RemoteInterface.DataClasses.UserSettings;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class RemoteMail
    {
        /// <summary>
        /// Starts as the loopback address, and the static constructor replaces it with the host's
        /// first resolved address when name resolution succeeds.
        /// </summary>
        private static string localIP = "127.0.0.1";

        /// <summary>
        /// Connect without any arguments to determine the local machines current IP.  This is used during initial connection
        /// so that if clients are on 127.0.0.1 they get a proper connection as a system admin.
        /// </summary>
        static RemoteMail()
        {
            try
            {
                string strHostName = Dns.GetHostName();
                IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);
                IPAddress[] addr = ipEntry.AddressList;
                // An empty address list leaves the loopback default in place, and only the first
                // resolved address is used.
                if (addr.Length > 0)
                    localIP = addr[0].ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Remote mail server COM central
        /// </summary>
        internal static IMail mail = null;

        /// <summary>
        /// Returns true when a reference to the remote interface exists, connecting to the local server first if needed
        /// </summary>
        internal static bool IsConnected
        {
            get
            {
                // Connect(null) goes to the loopback TCP endpoint, so a caller that never called
                // Connect is bound to the local server.
                if (mail == null)
                {
                    Connect(null);
                    // This second check covers the case where Connect still leaves no proxy.
                    if (mail == null)
                        return false;
                }
                // Creating a remoting proxy does not contact the server, so true here only means a
                // reference exists. A dead server shows up as an exception on the forwarded call
                // itself.
                return true;
            }
        }

        /// <summary>
        /// Method to connect/reconnect to remote interface IService
        /// </summary>
        public static void Connect(string webServerAddress)
        {
            try
            {
                // The comparison is ordinal and case-sensitive, so only the exact string "IPC"
                // selects the IPC channel. For example, "ipc" is treated as a host name.
                if (webServerAddress == "IPC") 
                    mail = (IMail)Activator.GetObject(typeof(IMail), "ipc://ZallaLio/Mail");
                else if (webServerAddress == null || webServerAddress.Length == 0)
                    mail = (IMail)Activator.GetObject(typeof(IMail), "tcp://127.0.0.1:17001/Mail");
                else
                    mail = (IMail)Activator.GetObject(typeof(IMail), "tcp://" + webServerAddress + ":17001/Mail");      // Get reference to object
            }
            catch
            {
                // If building the requested proxy throws, this falls back to the loopback TCP
                // endpoint. An exception thrown here is not caught and goes to the caller.
                mail = (IMail)Activator.GetObject(typeof(IMail), "tcp://127.0.0.1:17001/Mail");      // Get reference to object
            }
        }

        /// <summary>
        /// Adds a new user to the system on given domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        /// <param name="userData">Struction with the data to build the user account with</param>
        /// <param name="domainName">The domain where the new user should go</param>
        public static void AddUser(string sessionStr,string domainName, UserData userData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUser(sessionStr, domainName, userData);
        }

        /// <summary>
        /// Returns a count of the number of sessions and number of users logged in
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static SystemAdminQuickStats GetSystemAdminQuickStats(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSystemAdminQuickStats(sessionStr);
        }

        /// <summary>
        /// Updates the passed in user authentication and permissions
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void UpdateUser(string sessionStr,string email, UserData userData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUser(sessionStr, email, userData);
        }

        /// <summary>
        /// Returns a struct with basic information about a particular message
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MessageInfo GetMessageInfo(string sessionStr, string emailAddress, string folder, uint uid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageInfo(sessionStr, emailAddress, folder, uid);
        }

        /// <summary>
        /// Searches a log file for log entries containing certain terms.
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        /// <param name="day">Date of the log file to search</param>
        /// <param name="type">Type of the log file to search</param>
        /// <param name="searchstring">The string to search for</param>
        /// <param name="related">Whether or not related log entries should also be present in the results.  This only works if the searchstring property is an IP address and the log being searched supports sessoin ID's</param>
        public static string SearchLogFile(string sessionStr, DateTime day, string type, string searchstring, bool related)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.SearchLogFile(sessionStr, day, type, searchstring, related);
        }

        /// <summary>
        /// Returns the text of a given log file
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        /// <param name="day">Date of the log file to search</param>
        /// <param name="type">Type of the log file to search</param>
        public static byte[] GetLogFile(string sessionStr, DateTime day, string type)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetLogFile(sessionStr, day, type);
        }


        /// <summary>
        /// Returns a struct with basic information about a particular folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static FolderInfo GetFolderInfo(string sessionStr, string emailAddress, string folder)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetFolderInfo(sessionStr, emailAddress, folder);
        }


        /// <summary>
        /// Retrieves a non-recursive folder object filled with first level messages.
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static Folder GetFolder(string sessionStr, string emailAddress, string folder)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetFolder(sessionStr, emailAddress, folder);
        }

        /// <summary>
        /// Removes a user from the system
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void DeleteUser(string sessionStr,string domainName, string userName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteUser(sessionStr, domainName, userName);
        }


        /// <summary>
        /// Returns structure that holds users account and permission information
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static UserData GetUser(string sessionStr,string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUser(sessionStr, email);
        }


        /// <summary>
        /// Returns information about which users have logged in recently
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static LastLoginUser[] GetLastLoginTimes(string sessionStr, DateTime start)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetLastLoginTimes(sessionStr,start);
        }


        /// <summary>
        /// Returns the usersdata representing the primary domain admin on the given domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static UserData GetPrimaryDomainAdmin(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetPrimaryDomainAdmin(sessionStr, domainName);
        }

        /// <summary>
        /// Returns a struct with the default user permissions for new users created on the passed in domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static UserSettings GetNewUserDefaultSettings(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetNewUserDefaultSettings(sessionStr, domainName);
        }


        /// <summary>
        /// Allows a client to set the primary domain administrator.  This requires the to be changed admin to currently be an admin
        /// and also that the current admin password is passed in as the last argument.
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SetPrimaryDomainAdmin(string sessionStr,string domainName, string adminUserName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetPrimaryDomainAdmin(sessionStr, domainName, adminUserName);
        }

        /// <summary>
        /// Allows user to change their login password
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SetPassword(string sessionStr,string email, string oldPassword, string newPassword)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetPassword(sessionStr, email, oldPassword, newPassword);
        }


        /// <summary>
        /// Allows a domain administrator to set the security level for a given user
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SetSecurityLevel(string sessionStr,string email,SecurityFlagsData securityFlagsData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSecurityLevel(sessionStr, email, securityFlagsData);
        }


        /// <summary>
        /// Returns the path that is used if none is specified when creating a new user
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static string GetDefaultDomainPath(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDefaultDomainPath(sessionStr, domainName);
        }

        /// <summary>
        /// Adds a new domain to the system and creates the necessary settings in the database and configures physical folders for it
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void AddDomain(string sessionStr,DomainData domainData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddDomain(sessionStr, domainData);
        }

        /// <summary>
        /// Removes the given domain from the system and removes all settings from the database
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void DeleteDomain(string sessionStr,string name, bool deleteFiles)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteDomain(sessionStr, name, deleteFiles);
        }

        /// <summary>
        /// Returns the top level domains configuration
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static DomainData GetDomain(string sessionStr,string name)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomain(sessionStr, name);
        }

        /// <summary>
        /// Renames the passed in domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void RenameDomain(string sessionStr, string oldName, string newName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.RenameDomain(sessionStr, oldName, newName);	
        }

        /// <summary>
        /// Updats the passed domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void UpdateDomain(string sessionStr, string domainName, DomainData data)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateDomain(sessionStr, domainName, data);
        }

        /// <summary>
        /// Updates default settings used for new users the passed domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateDomain(sessionStr, domainName, newUserDefaults);
        }

        ///<summary>
        ///This function reloads a given domain from the database.
        ///</summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void ReloadDomain(string sessionStr,string name)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ReloadDomain(sessionStr, name);
        }


        /// <summary>
        /// Adds a line to the Activation log (eg. Aftermarket, refresh)
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void AddToActivationLog(string sessionStr,string activationOperation)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddToActivationLog(sessionStr, activationOperation);
        }

        ///<summary>
        ///This function allows a client to test whether or not remoting is turned on
        ///</summary>
        public static bool TestRemoting()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestRemoting();
        }

        ///<summary>
        ///This function loads a given domain from the database
        ///</summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void LoadDomain(string sessionStr,string name)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.LoadDomain(sessionStr, name);
        }

        /// <summary>
        /// This function returns a list of all alias domains that have been assigned to the passed in domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static DomainAliasData[] GetDomainAliases(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainAliases(sessionStr, domainName);
        }

        ///<summary>
        ///This function returns a list of all alias domains
        ///</summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static DomainAliasData[] GetDomainAliases(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainAliases(sessionStr);
        }

        ///<summary>
        ///This allows the system to add an alias domain to an existing domain
        ///</summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMx)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddDomainAlias(sessionStr,aliasName, domainName, checkMx);
        }


        ///<summary>
        ///This allows the system to delete an alias domain from an existing domain
        ///</summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void DeleteDomainAlias(string sessionStr, string aliasName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteDomainAlias(sessionStr, aliasName);
        }


        /// <summary>
        /// Returns a list of general information about every virtual domain on the server
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static DomainData[] ListDomains(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListDomains(sessionStr);
        }

        /// <summary>
        /// Searches for domains based on the passed in string.
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static DomainData[] ListDomains(string sessionStr, string searchStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListDomains(sessionStr, searchStr);
        }


        /// <summary>
        /// Returns a list of general information about every user on the given domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static UserData[] ListUsers(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListUsers(sessionStr, domainName);
        }

        /// <summary>
        /// Returns a list of general information about every user on the given domain
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static UserData[] ListUsers(string sessionStr,string domainName, string searchStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListUsers(sessionStr, domainName, searchStr);
        }




        /// <summary>
        /// Returns permissions object with all the security level values for the passed in address
        /// </summary>
        public static UserData Login(string initializationStr, byte[] email, byte[] password, bool recordLogin, bool isImpersonationLogin)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.Login(initializationStr, email, password, recordLogin, isImpersonationLogin);
        }

        /// <summary>
        /// Convenience overload that always records the login and never marks it as an
        /// impersonation login.
        /// </summary>
        public static UserData Login(string initializationStr, byte[] email, byte[] password)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // recordLogin is true and isImpersonationLogin is false, matching a normal interactive
            // sign-in.
            return mail.Login(initializationStr, email, password, true, false);
        }

        /// <summary>
        /// Returns an array list of all the users folders
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static Folder[] ListFolders(string sessionStr, string email, bool recursive)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListFolders(sessionStr, email,recursive);
        }


        /// <summary>
        /// Adds a folder to the given user
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void AddFolder(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddFolder(sessionStr, email, folderName);
        }


        /// <summary>
        /// Deletes a folder to the given user
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void DeleteFolder(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteFolder(sessionStr, email, folderName);
        }


        /// <summary>
        /// Renames a users folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void RenameFolder(string sessionStr,string email,string folderName,string newFolderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RenameFolder(sessionStr, email, folderName,newFolderName);
        }



        /// <summary>
        /// Returns an array of encapsulating struct types that give key information about the 10 most
        /// recently received messages
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MessageInfo[] GetRecentMessageList(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetRecentMessageListing(sessionStr, email, folderName);
        }

        /// <summary>
        /// Get a list of all UID's in the passed folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MessageListing GetMessageList(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageListing(sessionStr, email, folderName);
        }

        /// <summary>
        /// Get a list of all UID's in the passed folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MessageListing GetMessageList(string sessionStr, string email, string folderName,MessageSortType sortBy,bool sortAscending)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Sorted overload. Sort order and direction are applied on the server.
            return mail.GetMessageListing(sessionStr, email, folderName,sortBy,sortAscending);
        }


        /// <summary>
        /// Returns uids of all messages in folder that aren't in the handled uids list
        /// </summary>
        public static List<uint> GetMessageUIDs(string sessionStr, string email, string ownerEmail, string folderName, uint startUID, uint endUID, bool all, MessageSortType sortBy, bool sortAscending)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Returns only uids between startUID and endUID unless all is set. The server sorts by
            // the given field and direction.
            return mail.GetMessageUIDs(sessionStr, email, ownerEmail, folderName, startUID, endUID, all, sortBy, sortAscending);
        }

        /// <summary>
        /// Get a list of all UID's in the passed folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MessageListing GetMessageList(string sessionStr, string email, string ownerEmail, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Paged overload. startIndex and count pick the slice after sorting.
            return mail.GetMessageListing(sessionStr, email, ownerEmail, folderName, startIndex, count, sortBy, sortAscending);
        }





        /// <summary>
        /// Get a list of all UID's in the passed folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static CenteredMessageListing GetMessageList(string sessionStr, string emailAddress, string folderName,uint startingUID, int back, int forward,MessageSortType sortBy,bool sortAscending)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Centered listing. back and forward count messages before and after startingUID in
            // the sorted order.
            return mail.GetMessageListing(sessionStr,emailAddress,folderName,startingUID,back,forward,sortBy,sortAscending);
        }




        /// <summary>
        /// Removes all items that are marked as deleted in the passed folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void ExpungeMessages(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ExpungeMessages(sessionStr, email, folderName);
        }


        /// <summary>
        /// Updates bayesian spam stats
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void UpdateBayesianStatistics(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateBayesianStatistics(sessionStr);
        }



        /// <summary>
        /// Reports passed message uid as ham 
        /// </summary>
        public static void ReportAsNotSpam(string sessionStr, string emailAddress, string folderName, uint uid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ReportHam(sessionStr, emailAddress, folderName, uid);
        }



        /// <summary>
        /// Reports passed message uid as spam
        /// </summary>
        public static void ReportSpam(string sessionStr, string emailAddress, string folderName, uint uid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ReportSpam(sessionStr, emailAddress, folderName, uid);
        }



        /// <summary>
        /// Reports passed message uid as ham 
        /// </summary>
        public static void ReportAsNotSpam(string sessionStr, string emailAddress, string folderName, uint[] uid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ReportHam(sessionStr, emailAddress, folderName, uid);
        }



        /// <summary>
        /// Reports passed message uid as spam
        /// </summary>
        public static void ReportSpam(string sessionStr, string emailAddress, string folderName, uint[] uid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ReportSpam(sessionStr, emailAddress, folderName, uid);
        }



        /// <summary>
        /// Moves all messages in the passed folder to deleted items
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void MoveMessagesToDeletedItems(string sessionStr, string email, string folder)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.MoveMessagesToDeletedItems(sessionStr,email,folder);
        }

        /// <summary>
        /// Updates the flags (read/junk) on a message located by passed string
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.StoreMessageFlags(sessionStr,email,folderName,uid,messageFlags);
        }

        public static void StoreMessageFlags(string sessionStr, string email, string folderName, uint[] uid, MessageFlagsUpdateData messageFlags)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.StoreMessageFlags(sessionStr, email, folderName, uid, messageFlags);
        }

        /// <summary>
        /// Gets a message from the server and returns it in a complex message struct
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static global::ZallaLio.Config.Messages.MessageData GetMessage(string sessionStr, string email, string folderName, uint uid)
        {
            // Delegates with markUnread set to true, so this overload behaves like the
            // five-argument call with that flag. The connection check is done there.
            return GetMessage(sessionStr, email, folderName, uid, true);
        }

        /// <summary>
        /// Gets the email messages of a folder for ActiveSync
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static List<ActiveSync.EmailMessageInfo> GetEmailMessagesForActiveSync(string sessionStr, string ownerEmail, ActiveSync.ActiveSyncFolder folder, ActiveSync.FilterType filterType, out uint lastFilteredUid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // lastFilteredUid is filled in by the server through the out parameter.
            return mail.GetEmailMessagesForActiveSync(sessionStr, ownerEmail, folder, filterType, out lastFilteredUid);
        }

        /// <summary>
        /// Gets a message from the server and returns it in a complex message struct
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static global::ZallaLio.Config.Messages.MessageData GetMessage(string sessionStr, string email, string folderName, uint uid, bool markUnread)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // markUnread is forwarded unchanged, so the server decides whether reading the message
            // changes its flags.
            return mail.GetMessage(sessionStr, email, folderName, uid, markUnread);
        }


        /// <summary>
        /// Gets the full original text of an email for a user
        /// </summary>
        public static string GetFullMessageText(string sessionStr, string emailAddress, string folderName, uint messageUid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetFullMessageText(sessionStr, emailAddress, folderName, messageUid);
        }


        /// <summary>
        /// Gets total mailbox size, folder count, and message count data for indicated email address
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static MailboxInformation GetMailboxInformation(string sessionStr,string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailboxInformation(sessionStr,email);
        }

        /// <summary>
        /// Copys a message to a given new folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.CopyMessage(sessionStr,sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder,messageID);
        }

        /// <summary>
        /// Copys a message to a given new folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        /// <param name="newUid">Returns th uid of the new message that resulted from this copy operation</param>
        public static void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID,out uint newUid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // newUid is set by the server to the uid of the copied message.
            mail.CopyMessage(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID,out newUid);
        }

        /// <summary>
        /// Copys a message to a given new folder
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint[] messageID)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.CopyMessage(sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID);
        }

        /// <summary>
        /// Gets a message part from the server on a given message 
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static global::ZallaLio.Config.Messages.MessagePartData GetMessagePart(string sessionStr, string email, string folderName, uint uid, int partID)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessagePart(sessionStr, email, folderName, uid, partID);
        }

        /// <summary>
        /// Sends a plain text e-mail with the passed in minimal properties.  This call actually queues really
        /// quickly as it puts the email in the queue as multiple parts as it waits on the database to complete
        /// the transaction to enqueue it.
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SendEmailToUsers(sessionStr, recipientType, from, recipient, toHeader, subject, messageText, html);
        }

        public static void SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SendReminder(sessionStr, recipientType, recipient, subject, messageText);
        }


        /// <summary>
        /// Sends a message as an administrator
        /// </summary>
        public static void SendMessage(string sessionStr,global::ZallaLio.Config.Messages.SendMessageArgs sendArgs, string messageText)
        {
            // The connection check comes before argument validation, so an unreachable server is
            // reported even when the arguments are also invalid.
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Rejects an empty recipient list or a whitespace-only sender on the client, so the
            // request never reaches the server. A null recipients array or null sender throws a
            // NullReferenceException here instead of this message.
            if (sendArgs.recipients.Length == 0 || sendArgs.senderAddress.Trim().Length == 0)
                throw new Exception("The from address and recipient list cannot be empty.");

            mail.SendMessage(sessionStr, sendArgs, messageText);
        }

        /// <summary>
        /// Sends a message as the passed user
        /// </summary>
        public static void SendMessage(string sessionStr, string email, string[] recipientsArr, string messageText)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // The same client-side check as the administrator overload, applied to the sending
            // user's address and the recipient array.
            if (recipientsArr.Length == 0 || email.Trim().Length == 0)
                throw new Exception("The from address and recipient list cannot be empty.");

            mail.SendMessage(sessionStr, email, recipientsArr,messageText);
        }


        /// <summary>
        /// Sends a message as an admnistrator user
        /// </summary>
        public static void SendMessageForSysAdmin(string sessionStr, string fromAddress, string[] recipientsArr, string messageText)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // The same client-side check, applied to the system administrator's from address.
            if (recipientsArr.Length == 0 || fromAddress.Trim().Length == 0)
                throw new Exception("The from address and recipient list cannot be empty.");

            mail.SendMessageForSysAdmin(sessionStr, fromAddress, recipientsArr, messageText);
        }


        /// <summary>
        /// Saves a draft message on the server for the passed in email
        /// </summary>
        public static uint SaveDraftMessage(string sessionStr, string emailAddress, string messageText)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.SaveDraftMessage(sessionStr, emailAddress, messageText);
        }

        /// <summary>
        /// Returns forward list from account
        /// </summary>
        public static MailboxForwardList GetForwardList(string sessionStr, string emailAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetForwardList(sessionStr, emailAddress);
        }

        /// <summary>
        /// Sets forward list for account
        /// </summary>
        public static void SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardList)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetForwardList(sessionStr, emailAddress, forwardList);
        }

        /// <summary>
        /// Returns categories associated with user account
        /// </summary>
        public static string[] GetUsersCategories(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersCategories(sessionStr, email);
        }

        /// <summary>
        /// Set categories associated with user account
        /// </summary>
        public static void SetUsersCategories(string sessionStr, string email, string[] categories)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUsersCategories(sessionStr, email, categories);
        }

        /// <summary>
        /// Returns PriorityOverride object array of all entries
        /// </summary>
        public static PriorityOverride[] GetPriorityOverrides(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetPriorityOverrides(sessionStr);
        }

        /// <summary>
        /// Returns info on a single user
        /// </summary>
        public static PriorityOverride GetPriorityOverride(string sessionStr, string address)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetPriorityOverride(sessionStr, address);
        }

        /// <summary>
        /// Adds a priority override to the server database
        /// </summary>
        public static void AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddPriorityOverride(sessionStr, priorityOverride);
        }

        /// <summary>
        /// Updates a priority override to the server database
        /// </summary>
        public static void UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdatePriorityOverride(sessionStr, priorityOverride);
        }

        /// <summary>
        /// Removes a priority override to the server database
        /// </summary>
        public static void RemovePriorityOverride(string sessionStr, string address)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemovePriorityOverride(sessionStr, address);
        }


        /// <summary>
        /// Returns an array of all notes for this account
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static NoteData[] GetNotes(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetNotes(sessionStr,email);
        }


        /// <summary>
        /// Returns a note for the account with the given guid
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static NoteData GetNote(string sessionStr, string email,string noteGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
           return mail.GetNote(sessionStr, email, noteGuid);
        }


        /// <summary>
        /// Adds a note to the user account
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void AddNote(string sessionStr, string email, NoteData note)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddNote(sessionStr, email, note);
        }


        /// <summary>
        /// Updates a note for the user account
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void UpdateNote(string sessionStr, string email, NoteData note)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateNote(sessionStr, email, note);
        }

        /// <summary>
        /// Removes a note from the user account
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void RemoveNote(string sessionStr, string email, string noteGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveNote(sessionStr, email, noteGuid);
        }

        public static void DeleteActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteActiveSyncDevice(sessionStr, domainName, userName, deviceName);
        }

        public static void DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteSyncMLDevice(sessionStr, domainName, userName, deviceName);
        }

        public static void SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSyncMLDevice(sessionStr, domainName, userName, deviceName, device);
        }

        /// <summary>
        /// Forwards directly to the current proxy.
        /// </summary>
        public static void AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel)
        {
            mail.AddSyncMLLog(sessionStr, emailAddress, device, text, logLevel);
        }

        /// <summary>
        /// Forwards directly to the current proxy.
        /// </summary>
        public static void AddActiveSyncLog(string sessionStr, string emailAddress, string device, string text, int logLevel)
        {
            mail.AddActiveSyncLog(sessionStr, emailAddress, device, text, logLevel);
        }

        public static ActiveSync.Storage.ActiveSyncDevice GetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetActiveSyncDevice(sessionStr, domainName, userName, deviceName);
        }

        public static void SetActiveSyncDevice(string sessionStr, string domainName, string userName, string deviceName, ActiveSync.Storage.ActiveSyncDevice device)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetActiveSyncDevice(sessionStr, domainName, userName, deviceName, device);
        }

        public static List<ActiveSync.PingResponse> GetActiveSyncPingResponses(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetActiveSyncPingResponses(sessionStr);
        }

        public static void RegisterActiveSyncPingRequest(string sessionStr, ActiveSync.PingRequest request)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RegisterActiveSyncPingRequest(sessionStr, request);
        }

        public static SyncMLDevice GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSyncMLDevice(sessionStr, domainName, userName, deviceName);
        }

        public static SyncMLDevice[] GetSyncMLDevices(string sessionStr, string domainName, string userName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSyncMLDevices(sessionStr, domainName, userName);
        }

        public static ActiveSync.Storage.ActiveSyncDevice[] GetActiveSyncDevices(string sessionStr, string domainName, string userName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetActiveSyncDevices(sessionStr, domainName, userName);
        }

        public static global::ZallaLio.Config.Calendaring.CalendarData GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCalendarEvents(sessionStr, domainName, userName, calendarName);
        }

        public static void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, global::ZallaLio.Config.Calendaring.CalendarData data)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateCalendarEvents(sessionStr, domainName, userName, calendarName, data);
        }

        public static TaskData GetTasks(string sessionStr, string domainName, string userName, string taskName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetTasks(sessionStr, domainName, userName, taskName);
        }

        public static void UpdateTasks(string sessionStr, string domainName, string userName, string taskName, TaskData data)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateTasks(sessionStr, domainName, userName, taskName, data);
        }

        public static RSSData GetRSSFeeds(string sessionStr, string domainName, string userName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetRSSFeeds(sessionStr, domainName, userName);
        }

        public static void UpdateRSSFeeds(string sessionStr, string domainName, string userName, RSSData data)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateRSSFeeds(sessionStr, domainName, userName, data);
        }

        public static void UpdateCalendarLookupData(global::ZallaLio.Config.Calendaring.CalendarLookupData cld)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateCalendarLookupData(cld);
        }

        public static void AddCalendarLookupData(string sessionStr, global::ZallaLio.Config.Calendaring.CalendarLookupData cld)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddCalendarLookupData(sessionStr, cld);
        }

        /// <summary>
        /// Takes no session string. The lookup guid alone identifies the calendar data.
        /// </summary>
        public static global::ZallaLio.Config.Calendaring.CalendarLookupData GetCalendarLookupData(string lookupGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCalendarLookupData(lookupGuid);
        }

        public static global::ZallaLio.Config.Calendaring.CalendarLookupData[] GetCalendarLookupDataByUser(string sessionStr, string emailAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCalendarLookupDataByUser(sessionStr, emailAddress);
        }

        public static RSSData GetMainRSSFeeds()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMainRSSFeeds();
        }

        public static void UpdateMainRSSFeeds(RSSData data)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateMainRSSFeeds(data);
        }

        public static AliasData GetAlias(string sessionStr, string domainName, string forwardName)
        {
            // Starts as AliasData.Empty, but the remote result always replaces it on success, and
            // the connection check throws before then on failure.
            AliasData ad = AliasData.Empty;
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            ad = mail.GetAlias(sessionStr, domainName, forwardName);

            return ad;
        }
        public static void AddAlias(string sessionStr, string domainName, AliasData aliasData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.AddAlias(sessionStr, domainName, aliasData);
        }
        public static void DeleteAlias(string sessionStr, string domainName, string forwardName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteAlias(sessionStr, domainName, forwardName);
        }
        public static void UpdateAlias(string sessionStr, string domainName, AliasData aliasData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.UpdateAlias(sessionStr, domainName, aliasData);
        }

        public static System.Collections.ArrayList ListAliass(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // The remote result is cast to ArrayList, so any other collection type from the server
            // throws an InvalidCastException here.
            return (System.Collections.ArrayList)mail.GetAliasList(sessionStr, domainName);
        }

        public static UserMailSettingsData GetUsersMailSettings(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersMailSettings(sessionStr, email);
        }

        public static void SetUsersMailSettings(string sessionStr, string email, UserMailSettingsData settings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUsersMailSettings(sessionStr, email, settings);
        }

        public static List<EvbeDex.Events.Event> GetEventsByCategory(string sessionStr, string domain, string category)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventsByCategory(sessionStr, domain, category);
        }

        public static Dictionary<int, EvbeDex.Events.Event> GetEventList(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventList(sessionStr);
        }

        public static EvbeDex.Events.Event GetEventByGuid(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventByGuid(sessionStr, guid);
        }

        public static void AddUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserAlertProfile(sessionStr, email, profile);
        }

        public static void UpdateUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserAlertProfile(sessionStr, email, profile);
        }

        public static void RemoveUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUserAlertProfile(sessionStr, email, profileGuid);
        }

        public static List<EvbeDex.Events.AlertProfile> GetUserAlertProfiles(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserAlertProfiles(sessionStr, email);
        }

        public static EvbeDex.Events.AlertProfile GetUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserAlertProfile(sessionStr, email, profileGuid);
        }

        public static void AddDomainAlertProfile(string sessionStr, string domain, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddDomainAlertProfile(sessionStr, domain, profile);
        }

        public static void UpdateDomainAlertProfile(string sessionStr, string domain, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateDomainAlertProfile(sessionStr, domain, profile);
        }

        public static void RemoveDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveDomainAlertProfile(sessionStr, domain, profileGuid);
        }

        public static List<EvbeDex.Events.AlertProfile> GetDomainAlertProfiles(string sessionStr, string domain)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainAlertProfiles(sessionStr, domain);
        }

        public static EvbeDex.Events.AlertProfile GetDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainAlertProfile(sessionStr, domain, profileGuid);
        }

        public static void AddSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddSystemAlertProfile(sessionStr, profile);
        }

        public static void UpdateSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateSystemAlertProfile(sessionStr, profile);
        }

        public static void RemoveSystemAlertProfile(string sessionStr, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveSystemAlertProfile(sessionStr, profileGuid);
        }

        public static List<EvbeDex.Events.AlertProfile> GetSystemAlertProfiles(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSystemAlertProfiles(sessionStr);
        }

        public static EvbeDex.Events.AlertProfile GetSystemAlertProfile(string sessionStr, string profileGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSystemAlertProfile(sessionStr, profileGuid);
        }

        public static void AddEventHook(string sessionStr, EvbeDex.Events.EventHook hook)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddEventHook(sessionStr, hook);
        }

        public static void RemoveEventHook(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveEventHook(sessionStr, guid);
        }

        public static List<EvbeDex.Events.EventHook> GetEventHooksByOwner(string sessionStr, string owner)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventHooksByOwner(sessionStr, owner);
        }

        public static EvbeDex.Events.EventHook GetEventHookByGuid(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventHookByGuid(sessionStr, guid);
        }

        public static List<string> GetEventCategories(string sessionStr,string domain, bool systemLevel, bool domainLevel, bool userLevel)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEventCategories(sessionStr, domain, systemLevel, domainLevel, userLevel);
        }

        public static List<string> GetDomainsEventGroups(string sessionStr, string domain)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainsEventGroups(sessionStr, domain);
        }

        public static void SetDomainsEventGroups(string sessionStr, string domain, List<string> eventGroups)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainsEventGroups(sessionStr, domain, eventGroups);
        }

        public static List<string> GetSystemEventGroups(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSystemEventGroups(sessionStr);
        }

        public static void SetSystemEventGroups(string sessionStr, List<string> eventGroups)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSystemEventGroups(sessionStr, eventGroups);
        }

        /// <summary>
        /// Returns a dictionary keyed by string for the addresses passed in. The values are
        /// computed on the server.
        /// </summary>
        public static Dictionary<string, int> CheckForActiveAlerts(string sessionStr, List<string> addresses)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.CheckForActiveAlerts(sessionStr, addresses);
        }

        public static List<string> GetUsersEventGroups(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersEventGroups(sessionStr, email);
        }

        public static void SetUsersEventGroups(string sessionStr, string email, List<string> eventGroups)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUsersEventGroups(sessionStr, email, eventGroups);
        }

        public static List<EvbeDex.Events.PopupAlertItem> GetUsersPopupAlerts(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersPopupAlerts(sessionStr, email);
        }

        public static void SetUsersPopupAlerts(string sessionStr, string email, List<EvbeDex.Events.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUsersPopupAlerts(sessionStr, email, popupAlerts);
        }

        public static List<EvbeDex.Events.PopupAlertItem> GetDomainsPopupAlerts(string sessionStr, string domain)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainsPopupAlerts(sessionStr, domain);
        }

        public static void SetDomainsPopupAlerts(string sessionStr, string domain, List<EvbeDex.Events.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainsPopupAlerts(sessionStr, domain, popupAlerts);
        }

        public static List<EvbeDex.Events.PopupAlertItem> GetSystemPopupAlerts(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSystemPopupAlerts(sessionStr);
        }

        public static void SetSystemPopupAlerts(string sessionStr, List<EvbeDex.Events.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSystemPopupAlerts(sessionStr, popupAlerts);
        }

        public static global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] GetUserContentFilters(string sessionStr, string emailAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserContentFilters(sessionStr, emailAddress);
        }

        public static void SetUserContentFilters(string sessionStr, string emailAddress, global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] filterGroups)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUserContentFilters(sessionStr, emailAddress, filterGroups);
        }

        public static global::ZallaLio.Config.UserSettings.AutoResponder GetUsersAutoResponseSettings(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersAutoResponseSettings(sessionStr, email);
        }

        public static void SetUsersAutoResponseSettings(string sessionStr, string email, global::ZallaLio.Config.UserSettings.AutoResponder responseData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUsersAutoResponseSettings(sessionStr, email, responseData);
        }

        public static global::ZallaLio.Config.MailRetrieval.ImapAccountConfig[] GetUsersImapAccounts(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersImapAccounts(sessionStr, email);
        }

        public static void RetrieveImapMessages(string sessionStr, string email, string imapAccountGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RetrieveImapMessages(sessionStr, email, imapAccountGuid);
        }

        public static bool TestImapConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestImapConnection(sessionStr, email, imapAccount);
        }

        public static global::ZallaLio.Config.MailRetrieval.ImapAccountConfig GetUsersImapAccount(string sessionStr, string email, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersImapAccount(sessionStr, email, guid);
        }

        public static void AddUserImapAccount(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserImapAccount(sessionStr, email, imapAccount);
        }

        public static void UpdateUserImapAccount(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserImapAccount(sessionStr, email, imapAccount);
        }

        public static void RemoveUsersImapAccount(string sessionStr, string email, string popAccountGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUsersImapAccount(sessionStr, email, popAccountGuid);
        }

        public static int GetImapRetrievalCountForDomain(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetImapRetrievalCountForDomain(sessionStr, domainName);
        }

        public static void DoOneTimeImapRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ImapAccountConfig imapAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DoOneTimeImapRetrieval(sessionStr, email, imapAccount);
        }

        public static void DoOneTimeExchangeRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DoOneTimeExchangeRetrieval(sessionStr, email, exchangeAccount);
        }

        public static void DoOneTimeGmailRetrieval(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DoOneTimeGmailRetrieval(sessionStr, email, gmailAccount);
        }

        public static void DoOneTimePopRetrieval(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DoOneTimePopRetrieval(sessionStr, email, popAccount);
        }

        public static void RetrievePopMessages(string sessionStr, string email, string popAccountGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RetrievePopMessages(sessionStr, email, popAccountGuid);
        }

        public static bool TestPopConnection(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestPopConnection(sessionStr, email, popAccount);
        }

        public static bool TestExchangeWebServiceConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestExchangeWebServiceConnection(sessionStr, email, exchangeAccount);
        }

        public static bool TestGmailWebServiceConnection(string sessionStr, string email, global::ZallaLio.Config.MailRetrieval.GmailAccountConfig exchangeAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestGmailWebServiceConnection(sessionStr, email, exchangeAccount);
        }

        public static global::ZallaLio.Config.PopRetrieval.PopAccountConfig[] GetUsersPopAccounts(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersPopAccounts(sessionStr, email);
        }

        public static global::ZallaLio.Config.PopRetrieval.PopAccountConfig GetUsersPopAccount(string sessionStr, string email, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersPopAccount(sessionStr, email, guid);
        }

        public static void AddUserPopAccount(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserPopAccount(sessionStr, email, popAccount);
        }

        public static void UpdateUserPopAccount(string sessionStr, string email, global::ZallaLio.Config.PopRetrieval.PopAccountConfig popAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserPopAccount(sessionStr, email, popAccount);
        }

        public static void RemoveUsersPopAccount(string sessionStr, string email, string popAccountGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUsersPopAccount(sessionStr, email, popAccountGuid);
        }

        public static int GetPopRetrievalCountForDomain(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetPopRetrievalCountForDomain(sessionStr, domainName);
        }

        public static global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig[] GetUsersSmtpAccounts(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersSmtpAccounts(sessionStr, email);
        }

        public static global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig GetUsersSmtpAccount(string sessionStr, string email, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersSmtpAccount(sessionStr, email, guid);
        }

        public static void AddUserSmtpAccount(string sessionStr, string email, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserSmtpAccount(sessionStr, email, smtpAccount);
        }

        public static void UpdateUserSmtpAccount(string sessionStr, string email, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserSmtpAccount(sessionStr, email, smtpAccount);
        }

        public static void RemoveUsersSmtpAccount(string sessionStr, string email, string smtpAccountGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUsersSmtpAccount(sessionStr, email, smtpAccountGuid);
        }

        public static global::ZallaLio.Config.SmtpAccount.SmtpAccountTestResult TestSmtpAccount(string sessionStr, global::ZallaLio.Config.SmtpAccount.SmtpAccountConfig smtpAccount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.TestSmtpAccount(sessionStr, smtpAccount);
        }

        public static global::ZallaLio.Config.Signatures.SignatureConfig[] GetDomainSignatures(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainSignatures(sessionStr, domainName);
        }

        public static global::ZallaLio.Config.Signatures.SignatureConfig GetDomainSignature(string sessionStr, string domainName, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainSignature(sessionStr, domainName, guid);
        }

        public static void AddDomainSignature(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureConfig signature)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddDomainSignature(sessionStr, domainName, signature);
        }

        public static void UpdateDomainSignature(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureConfig signature)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateDomainSignature(sessionStr, domainName, signature);
        }

        public static void RemoveDomainSignature(string sessionStr, string domainName, string signatureGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveDomainSignature(sessionStr, domainName, signatureGuid);
        }

        public static global::ZallaLio.Config.Signatures.SignatureConfig[] GetUsersSignatures(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersSignatures(sessionStr, email);
        }

        public static global::ZallaLio.Config.Signatures.SignatureConfig GetUsersSignature(string sessionStr, string email, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUsersSignature(sessionStr, email, guid);
        }

        public static void AddUserSignature(string sessionStr, string email, global::ZallaLio.Config.Signatures.SignatureConfig signature)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserSignature(sessionStr, email, signature);
        }

        public static void UpdateUserSignature(string sessionStr, string email, global::ZallaLio.Config.Signatures.SignatureConfig signature)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserSignature(sessionStr, email, signature);
        }

        public static void RemoveUsersSignature(string sessionStr, string email, string signatureGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUsersSignature(sessionStr, email, signatureGuid);
        }

        public static global::ZallaLio.Config.Signatures.SignatureMap[] GetDomainSignatureMappings(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainSignatureMappings(sessionStr, domainName);
        }

        public static void SetDomainSignatureMappings(string sessionStr, string domainName, global::ZallaLio.Config.Signatures.SignatureMap[] signatureMappings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainSignatureMappings(sessionStr, domainName, signatureMappings);
        }

        public static global::ZallaLio.Config.Signatures.SignatureMap[] GetUserSignatureMappings(string sessionStr, string emailAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserSignatureMappings(sessionStr, emailAddress);
        }

        public static void SetUserSignatureMappings(string sessionStr, string emailAddress, global::ZallaLio.Config.Signatures.SignatureMap[] signatureMappings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetUserSignatureMappings(sessionStr, emailAddress, signatureMappings);
        }

        /// <summary>
        /// Helper method used by some operations on the server where a connection to the server is needed but there is no response.  This allows it to resuse the connection language
        /// </summary>
        private static void ConnectionTest()
        {
            if(!IsConnected)
                throw new System.Exception("Not connected to remote server.");
        }

        #region AddressBook Functions
        /// <summary>
        /// Gets an addressbook and interval
        /// </summary>
        /// <param name="session">The Session String from initial Login call</param>
        /// <param name="email">The email addresss of the account we are getting the address book for</param>
        /// <param name="contacts">Returns an array of ContactData structures</param>
        /// <param name="groups">Returns an array of ContactGroupData structures</param>
        /// <param name="favorites">Returns a ContactGroupData structure that serves as a special type of group called favorites where contacts can be assigned to be favorites</param>
        /// <param name="startIndex">Index that we should start returning results from</param>
        /// <param name="endIndex">Index that we should whatever we want the search to do (or start gathering results at)</param>
        /// <param name="category">Search key - results are all filtered by this value</param>
        /// <param name="count">Returns the count of all items that match the search, including what we are not retrieving when using start and end indexes</param>
        public static void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites, int startIndex, int endIndex, string category, out int count)
        {
            ConnectionTest();
            // Paged overload. count is the total number of matches for the category, not just the
            // number returned between startIndex and endIndex.
            mail.GetAddressBook(session, email, out contacts, out groups, out favorites, startIndex, endIndex, category, out count);
        }

        /// <summary>
        /// Gets an addressbook and interval
        /// </summary>
        /// <param name="session">The Session String from initial Login call</param>
        /// <param name="email">The email addresss of the account we are getting the address book for</param>
        /// <param name="contacts">Returns an array of ContactData structures</param>
        /// <param name="groups">Returns an array of ContactGroupData structures</param>
        /// <param name="favorites">Returns a ContactGroupData structure that serves as a special type of group called favorites where contacts can be assigned to be favorites</param>
        public static void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
        {
            ConnectionTest();
            // Returns the full address book with no paging or category filter.
            mail.GetAddressBook(session, email, out contacts, out groups, out favorites);
        }

        /// <summary>
        /// Returns the contact information for the passed name
        /// </summary>
        public static ContactData GetContactFromAddressBook(string sessionStr, string email, string id)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetContactFromAddressBook(sessionStr, email, id);
        }

        /// <summary>
        /// Deletes a contact from the address book.
        /// </summary>
        public static void DeleteContactFromAddressBook(string sessionStr, string email, string id)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteContactFromAddressBook(sessionStr, email, id);
        }

        /// <summary>
        /// Adds or updates a contact in the address book.
        /// </summary>
        public static void AddContactToAddressBook(string sessionStr, string email, ContactData cd)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.AddContactToAddressBook(sessionStr, email, cd);
        }

        /// <summary>
        /// Sets the entire address book replacing all contacts, all groups, and the favorites group
        /// </summary>
        public static void SetAddressBook(string sessionStr, string email, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Replaces all contacts, groups and the favorites group at once, so anything left out
            // of the arrays is dropped from the book.
            mail.SetAddressBook(sessionStr, email, addressBook, groups, favorites);
        }

        /// <summary>
        /// Returns the user that belongs to the passed sync lookup guid
        /// </summary>
        public static UserData GetUserFromSyncLookupGuid(string lookupGuid)
        {
            // Takes no session string. The sync lookup guid alone identifies the user.
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetUserFromSyncLookupGuid(lookupGuid);
        }

        public static global::ZallaLio.Config.StsMapConfig GetStsLinks(string session, string email, string listGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetStsLinks(session, email, listGuid);
        }

        public static void UpdateStsMap(string session, string email, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.UpdateStsMap(session, email, listGuid, linksToUpdate, linksToDelete);
        }

        public static void DeleteStsMap(string session, string email, string listGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteStsMap(session, email, listGuid);
        }

        public static global::ZallaLio.Config.StsMapConfig GetDomainStsLinks(string session, string domainName, string listGuid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetDomainStsLinks(session, domainName, listGuid);
        }

        public static void UpdateDomainStsMap(string session, string domainName, string listGuid, global::ZallaLio.Config.StsLink[] linksToUpdate, global::ZallaLio.Config.StsLink[] linksToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.UpdateDomainStsMap(session, domainName, listGuid, linksToUpdate, linksToDelete);
        }

        /// <summary>
        /// Gets the global address list of the passed domain
        /// </summary>
        public static DataClasses.GALCache GetGAL(string session, string domain)
        {
            ConnectionTest();
            return mail.GetGAL(session, domain);
        }

        /// <summary>
        /// Sets the global address list of the passed domain
        /// </summary>
        public static void SetGAL(string session, string domain, DataClasses.GALCache dcgc)
        {
            ConnectionTest();
            mail.SetGAL(session, domain, dcgc);
        }

        /// <summary>
        /// Gets the contacts and groups of the passed domain
        /// </summary>
        public static void GetDomainAddressBook(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            ConnectionTest();
            mail.GetDomainAddressBook(session, domain, out contacts, out groups);
        }
        #endregion AddressBook Functions

        #region Mailing List Members

        /// <summary>
        /// Returns the list as the server created it.
        /// </summary>
        public static MailingList AddMailList(string sessionStr, string domainName, MailingList listToAdd)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.AddMailList(sessionStr, domainName, listToAdd);
        }

        public static void DeleteMailList(string sessionStr, string domainName, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Deletes by numeric id. DeleteMailListByName deletes by name.
            mail.DeleteMailListById(sessionStr, domainName, listId);
        }

        public static List<SubscriberFieldDefinition> GetMailListSubscriberFieldDefinitions(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListSubscriberFieldDefinitions(sessionStr, domainName);
        }

        public static List<ListSubscriber> GetMailListSubscribers(string sessionStr, string domainName,string listAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListSubscribers(sessionStr,domainName,listAddress);
        }

        public static List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, string orderBy, int filterByListId, string listType, int searchBy, string searchString, out long totalItems)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // totalItems is the count across all pages, so the grid can show page totals from a
            // single call.
            return mail.GetPagedMailListSubscribersForGrid(sessionStr, domainName, pageNumber, numberPerPage, orderBy, filterByListId, listType, searchBy, searchString, out totalItems);
        }

        public static List<ListSubscriberForGridDTO> GetPagedMailListSubscribersForGrid(string sessionStr, string domainName, int pageNumber, int numberPerPage, int filterByListId, string listType, string orderBy, out long totalItems)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // This overload's parameter order differs from the remote call: listType comes before
            // orderBy here, and the order is rearranged when forwarding.
            return mail.GetPagedMailListSubscribersForGrid(sessionStr, domainName, pageNumber, numberPerPage, orderBy, filterByListId, listType, out totalItems);
        }

        public static void DeleteMailListSubscribers(string sessionStr, string domainName, List<int> toDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteMailListSubscribers(sessionStr, domainName, toDelete);
        }

        public static SubscriberFieldDefinition GetMailListSubscriberFieldDefinition(string sessionStr, string domainName,int fieldDefinitionId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListSubscriberFieldDefinition(sessionStr, domainName, fieldDefinitionId);
        }

        public static List<MailingListWithSubscriberCountsDTO> GetMailListsWithSubscriberCounts(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListsWithSubscriberCounts(sessionStr, domainName);
        }

        public static ListSubscriber GetMailListSubscriber(string sessionStr, string domainName, int fieldDefinitionId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListSubscriber(sessionStr, domainName, fieldDefinitionId);
        }

        public static List<MailingList> GetMailLists(string sessionStr, string domainName, string username, bool isDomainAdmin)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailLists(sessionStr, domainName, username, isDomainAdmin);
        }

        public static void ImportMailListSubscribers(string sessionStr, string domainName, List<ListSubscriber> subscribers, string listType, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // listType and listId select the target list for the imported subscribers.
            mail.ImportMailListSubscribers(sessionStr, domainName, subscribers, listType, listId);
        }

        public static void SaveMailListSubscriberFieldDefinition(string sessionStr, string domainName,SubscriberFieldDefinition fieldDefinition)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SaveMailListSubscriberFieldDefinition(sessionStr, domainName,fieldDefinition);
        }

        public static void SaveMailListSubscriberWithDetails(string sessionStr, string domainName, ListSubscriber subscriber, ListSubscriberType subscriberType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SaveMailListSubscriberWithDetails(sessionStr, domainName, subscriber, subscriberType);
        }

        public static void ClearBounceCountsForSubscriber(string sessionStr, string domainName, int subscriberId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.ClearBounceCountsForSubscriber(sessionStr, domainName, subscriberId);
        }

        public static void DeleteMailListSubscriberFieldDefinition(string sessionStr, string domainName,List<int> idsToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteMailListSubscriberFieldDefinition(sessionStr, domainName,idsToDelete);
        }

        public static MailingList GetMailListMainSettings(string sessionStr, string domainName, string fullListName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListSettings(sessionStr, domainName, fullListName);
        }

        public static MailingList GetMailListById(string sessionStr, string domainName, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListById(sessionStr, domainName, listId);
        }

        public static void SetMailListMainSettings(string sessionStr, string domainName, string listAddress, MailingList settings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Forwards only the domain and the settings object.
            mail.SetMailList(sessionStr, domainName, settings);
        }

        public static MailListListingItem[] GetMailListNames(string sessionStr,string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListNames(sessionStr, domainName);
        }

        public static void SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListSubscribers(sessionStr,listAddress,subscribers,listSubscriberType);
        }

        public static void AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers, ListSubscriberType listSubscriberType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.AddMailListSubscribers(sessionStr, listAddress, subscribers,listSubscriberType);
        }

        public static void RemoveMailListSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.RemoveMailListSubscribers(sessionStr, listAddress, subscribers);
        }

        public static List<ListSubscriber> GetMailListDigestSubscribers(string sessionStr, string domainName, string listAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListDigestSubscribers(sessionStr, domainName, listAddress);
        }

        public static void SetMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListDigestSubscribers(sessionStr, listAddress, subscribers);
        }

        public static void AddMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.AddMailListDigestSubscribers(sessionStr, listAddress, subscribers);
        }

        public static void RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.RemoveMailListDigestSubscribers(sessionStr, listAddress, subscribers);
        }

        public static void SetMailListFile(string sessionStr, string domainName, int listId, SystemMessage toSave)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListFile(sessionStr, domainName, listId, toSave); 
        }

        public static SystemMessage GetMailListFile(string sessionStr, string domainName, int listId, SystemMessageType fileType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListFile(sessionStr,domainName,listId,fileType);
        }
        public static List<ListSubscriber> GetMailListSubscribersByListAndType(string sessionStr, string domain,string listType, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListSubscribersByListAndType(sessionStr, domain, listType, listId);
        }

        public static void UnsubscribeSubscribersFromList(string sessionStr, string domainName, List<int> subscriberIds, string listType, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UnsubscribeSubscribersFromList(sessionStr, domainName, subscriberIds, listType, listId);
        }

        public static List<PosterBlacklistEntry> GetMailListBlackListedUsers(string sessionStr, string domainName, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListBlackListedUsers(sessionStr, domainName, listId);
        }

        public static List<PosterWhitelistEntry> GetMailListWhiteListedUsers(string sessionStr, string domainName, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListWhiteListedUsers(sessionStr, domainName, listId);
        }

        public static void DeleteMailListBlackListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteMailListBlackListedUsers(sessionStr, domainName, listId, idsToDelete);
        }

        public static void DeleteMailListWhiteListedUsers(string sessionStr, string domainName, int listId, List<int> idsToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteMailListWhiteListedUsers(sessionStr, domainName, listId, idsToDelete);
        }
        public static PosterBlacklistEntry GetMailListBlacklistEntry(string sessionStr, string domainName, int entryId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListBlacklistEntry(sessionStr, domainName, entryId);
        }

        public static PosterWhitelistEntry GetMailListWhiteListEntry(string sessionStr, string domainName, int entryId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListWhiteListEntry(sessionStr, domainName, entryId);
        }

        public static void SaveMailListBlackListEntry(string sessionStr, string domainName, PosterBlacklistEntry entry)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SaveMailListBlackListEntry(sessionStr, domainName, entry);
        }

        public static void SaveMailListWhiteListEntry(string sessionStr, string domainName, PosterWhitelistEntry entry)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SaveMailListWhiteListEntry(sessionStr, domainName, entry);
        }

        public static void ImportMailListBlacklist(string sessionStr, string domainName, List<PosterBlacklistEntry> blacklist,  bool clear)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // When clear is true, the existing blacklist is replaced rather than added to.
            mail.ImportMailListBlacklist(sessionStr, domainName, blacklist, clear);
        }

        public static void ImportMailListWhitelist(string sessionStr, string domainName, List<PosterWhitelistEntry> whitelist, bool clear)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // When clear is true, the existing whitelist is replaced rather than added to.
            mail.ImportMailListWhitelist(sessionStr, domainName, whitelist, clear);
        }

        /// <summary>
        /// Takes no session string. The list member is identified by domain, a Guid user id and the
        /// list id.
        /// </summary>
        public static string OptInUser(string domainName, Guid userId, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.OptInMailingListUser(domainName, userId, listId);
        }


        /// <summary>
        /// Takes no session string. The subscriber is identified only by address and list name.
        /// </summary>
        public static void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddMailListSubscriberWithOptInCheck(emailAddress, listName);
        }

        /// <summary>
        /// Takes no session string. It works from the address and list name alone.
        /// </summary>
        public static void UnsubscribeSubscribersFromListViaPublicInterface(string emailAddress, string listName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UnsubscribeSubscribersFromListViaPublicInterface(emailAddress, listName);
        }

        public static void DeleteMailListByName(string sessionStr, string domainName,string listname)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.DeleteMailListByName(sessionStr, domainName, listname);
        }

        public static MailingList GetMailListWithSystemMessages(string sessionStr, string domainName, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListWithSystemMessages(sessionStr, domainName, listId);
        }

        public static void ResetMailingListSystemMessages(string sessionStr, string domainName, int listId, List<string> idsToReset)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ResetMailingListSystemMessages(sessionStr, domainName, listId, idsToReset);
        }
        public static SystemMessage GetMailListFileByName(string sessionStr, string domainName, int listId, string messageName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListFileByName(sessionStr, domainName, listId, messageName);
        }

        public static void SetMailListFileByName(string sessionStr, string domainName, int listId,string messageName, string messageSubject, string messageValue)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListFileByName(sessionStr, domainName, listId,messageName, messageSubject, messageValue);
        }

        public static void DeleteMailListMessageTemplates(string sessionStr, string domainName, string owner, List<int> idsToDelete)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.DeleteMailListMessageTemplates(sessionStr, domainName, owner, idsToDelete);
        }

        public static List<MessageTemplate> GetMessageTemplatesForUser(string sessionStr,string domainName, string ownerUsername)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMessageTemplatesForUser(sessionStr, domainName, ownerUsername);
        }

        public static MessageTemplate GetMessageTemplateForList(string sessionStr, string domainName, int templateId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMessageTemplateForList(sessionStr, domainName, templateId);
        }

        public static void SaveMailListTemplate(string sessionStr, string domainName, MessageTemplate toSave)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SaveMailListTemplate(sessionStr, domainName, toSave);
        }

        public static MailingList GetMailListByName(string sessionStr, string domainName,string listname)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetMailListByName(sessionStr, domainName, listname);
        }
        public static string GetMailListParsedMessage(string sessionStr, string domainName, string unparsedSubject, string unparsedMessage, int subscriberId,out string parsedSubject)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // parsedSubject is returned through the out parameter alongside the parsed body, for
            // the given subscriber.
            return mail.GetMailListParsedMessage(sessionStr, domainName, unparsedSubject, unparsedMessage, subscriberId,out parsedSubject);
        }

        public static IEnumerable<ListSubscriber> GetMailListSubscribersFilteredByEmailFragment(string sessionStr, string domainName, string emailFragment, int listId)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListSubscribersFilteredByEmailFragment(sessionStr, domainName, emailFragment,listId);
        }

        public static List<MessageTemplate> GetAllMessageTemplates(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetAllMessageTemplates(sessionStr, domainName);
        }

        public static List<PosterBlacklistEntry> GetMailListBlackListedUsersByListName(string sessionStr, string domainName, string listAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListBlackListedUsersByListName(sessionStr, domainName, listAddress);
        }

        public static List<PosterWhitelistEntry> GetMailListWhiteListedUsersByListName(string sessionStr, string domainName, string listAddress)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMailListWhiteListedUsersByListName(sessionStr, domainName, listAddress);
        }

        public static void OptInAllSubscribersToList(string sessionStr, string domainName, int listId)
        {
            // Uses the shared helper, which applies the same check as the inline form.
            ThrowErrorIfNotConnected();
            mail.OptInAllSubscribersToList(sessionStr, domainName, listId);
        }

        public static void SetMailListWhiteListPosters(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListWhiteListPosters(sessionStr, listAddress, subscribers);
        }

        public static void SetMailListKillListPosters(string sessionStr, string listAddress, string[] subscribers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.SetMailListKillListPosters(sessionStr, listAddress, subscribers);
        }
        #endregion

        #region ActiveSync Service Members

        public static List<string> GetActiveSyncMailboxes(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetActiveSyncMailboxes(sessionStr);
        }

        public static bool IsUserEnabledForActiveSync(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.IsUserEnabledForActiveSync(sessionStr, email);
        }
        public static bool EnableUserForActiveSync(string sessionStr, string email, bool active)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.EnableUserForActiveSync(sessionStr, email, active);
        }
        #endregion ActiveSync Service Members

        public static void SetUserHasAlerts(UserData usr,string domain, string name, bool hasAlerts)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Passes a UserData object rather than a session string.
            mail.SetUserHasAlerts(usr, domain, name, hasAlerts);
        }

        public static void FlushDNS(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            mail.FlushDNS(sessionStr);
        }

        #region Global Settings
        /// <summary>
        /// Returns a struct containing information about policy settings
        /// </summary>
        public static global::ZallaLio.Config.GlobalMailSettingsData GetGlobalMailSettings(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetGlobalMailSettings(sessionStr);
        }

        /// <summary>
        /// Sets the policy settings for the server
        /// </summary>
        public static void SetGlobalMailSettings(string sessionStr, global::ZallaLio.Config.GlobalMailSettingsData globalSettings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetGlobalMailSettings(sessionStr, globalSettings);
        }

        /// <summary>
        /// Gets a listing of all sender addresses currently being blocked
        /// </summary>
        public static SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCurrentlyBlockedSenders(sessionStr);
        }

        /// <summary>
        /// Unblocks a temporarily blocked Sender address
        /// </summary>
        public static void UnblockSender(string sessionStr, string sender)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UnblockSender(sessionStr, sender);
        }

        #endregion Global Settings

        #region Archive

        public static string GetMessageArchiveRawMessageText(string sessionStr, string searchGuid, int messageIndex)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageArchiveRawMessageText(sessionStr, searchGuid, messageIndex);
        }

        public static global::ZallaLio.Config.Messages.MessagePartData GetMessageArchiveMessagePart(string sessionStr, string searchGuid, int messageIndex, int partID)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageArchiveMessagePart(sessionStr, searchGuid, messageIndex, partID);
        }

        public static global::ZallaLio.Config.MessageArchive.MessageArchiveRule[] GetDomainArchiveRules(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainArchiveRules(sessionStr);
        }

        public static void SetDomainArchiveRules(string sessionStr, global::ZallaLio.Config.MessageArchive.MessageArchiveRule[] archiveRules)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainArchiveRules(sessionStr, archiveRules);
        }

        public static bool VerifyPath(string sessionStr, string path)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.VerifyPath(sessionStr, path);
        }

        public static string BeginMessageArchiveSearch(string sessionStr, string messageArchiveName, global::ZallaLio.Config.MessageArchive.MessageArchiveSearchArgs args)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Returns a search guid. The result, message-data and message-part calls that follow
            // take this guid to read from the same search.
            return mail.BeginMessageArchiveSearch(sessionStr, messageArchiveName, args);
        }

        public static global::ZallaLio.Config.MessageArchive.MessageArchiveSearchResults GetMessageArchiveSearchResults(string sessionStr, string searchGuid, int startIndex, int readCount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Reads readCount results from startIndex within the search started by
            // BeginMessageArchiveSearch.
            return mail.GetMessageArchiveSearchResults(sessionStr, searchGuid, startIndex, readCount);
        }
        public static global::ZallaLio.Config.Messages.MessageData GetMessageArchiveMessageData(string sessionStr, string searchGuid, int messageIndex)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageArchiveMessageData(sessionStr, searchGuid, messageIndex);
        }

        public static void CopyMessageArchiveMessagesToMailbox(string sessionStr, string searchGuid, int[] messageIndexes, string destEmailAddress, string destFolder)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // messageIndexes are positions within the search identified by searchGuid, not message
            // uids.
            mail.CopyMessageArchiveMessagesToMailbox(sessionStr, searchGuid, messageIndexes, destEmailAddress, destFolder);
        }

        public static byte[] GetMessageArchiveMessageCollection(string sessionStr, string searchGuid, int[] messageIndexes)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetMessageArchiveMessageCollection(sessionStr, searchGuid, messageIndexes);
        }
        #endregion Archive

        #region EmailReports

        /// <summary>
        /// Sends all email reports to the passed in recipient
        /// </summary>
        public static void SendEmailReport(string sessionStr, string id)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SendEmailReport(sessionStr, id);
        }

        /// <summary>
        /// Returns an array containing all email reports for the passed in recipient email address
        /// </summary>
        public static EmailReport[] GetEmailReports(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEmailReports(sessionStr);
        }

        /// <summary>
        /// Returns a single email report by idReport
        /// </summary>
        public static EmailReport GetEmailReport(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEmailReport(sessionStr, guid);
        }

        /// <summary>
        /// Adds a new email reports for the passed in recipient email address
        /// </summary>
        public static void AddEmailReport(string sessionStr, EmailReport report)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddEmailReport(sessionStr, report);
        }

        /// <summary>
        /// Updates an email report by idReport for the passed in recipient email address
        /// </summary>
        public static void UpdateEmailReport(string sessionStr, EmailReport report)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateEmailReport(sessionStr, report);
        }

        /// <summary>
        /// Deletes an email report by idReport for the passed in recipient email address
        /// </summary>
        public static void RemoveEmailReport(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveEmailReport(sessionStr, guid);
        }

        /// <summary>
        /// Sends all email reports to the passed in recipient
        /// </summary>
        public static void SendEmailReport(string sessionStr, string email, string id)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SendEmailReport(sessionStr, email, id);
        }

        /// <summary>
        /// Returns an array containing all email reports for the passed in recipient email address
        /// </summary>
        public static EmailReport[] GetEmailReports(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEmailReports(sessionStr, email);
        }

        /// <summary>
        /// Returns a single email report by idReport
        /// </summary>
        public static EmailReport GetEmailReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetEmailReport(sessionStr, email, idReport);
        }

        /// <summary>
        /// Adds a new email reports for the passed in recipient email address
        /// </summary>
        public static void AddEmailReport(string sessionStr, string email, EmailReport emailReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddEmailReport(sessionStr, email, emailReport);
        }

        /// <summary>
        /// Updates an email report by idReport for the passed in recipient email address
        /// </summary>
        public static void UpdateEmailReport(string sessionStr, string email, EmailReport emailReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateEmailReport(sessionStr, email, emailReport);
        }

        /// <summary>
        /// Deletes an email report by idReport for the passed in recipient email address
        /// </summary>
        public static void RemoveEmailReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveEmailReport(sessionStr, email, idReport);
        }

        #endregion

        #region Favorite Reports
        /// <summary>
        /// Returns an array of favorite reports by email address
        /// </summary>
        public static FavoriteReport[] GetFavoriteReports(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetFavoriteReports(sessionStr, email);
        }

        /// <summary>
        /// Returns a single favorite report by idReport
        /// </summary>
        public static FavoriteReport GetFavoriteReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetFavoriteReport(sessionStr, email, idReport);
        }

        /// <summary>
        /// Adds a new favorite report for the passed in email address
        /// </summary>
        public static void AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddFavoriteReport(sessionStr, email, favoriteReport);
        }

        /// <summary>
        /// Updates a favorite report by idReport for the passed in recipient email address
        /// </summary>
        public static void UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateFavoriteReport(sessionStr, email, favoriteReport);
        }

        /// <summary>
        /// Deletes a favorite report by idReport for the passed in recipient email address
        /// </summary>
        public static void RemoveFavoriteReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveFavoriteReport(sessionStr, email, idReport);
        }
        #endregion

        #region CustomReports
        /// <summary>
        /// Returns an array of a single customer report by email address
        /// </summary>
        public static CustomReport[] GetCustomReports(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCustomReports(sessionStr, email);
        }

        /// <summary>
        /// Returns a single favorite report by idReport
        /// </summary>
        public static CustomReport GetCustomReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCustomReport(sessionStr, email, idReport);
        }

        /// <summary>
        /// Adds a new customer report for the passed in email address
        /// </summary>
        public static void AddCustomReport(string sessionStr, string email, CustomReport customReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddCustomReport(sessionStr, email, customReport);
        }

        /// <summary>
        /// Updates a customer report by idReport for the passed in recipient email address
        /// </summary>
        public static void UpdateCustomReport(string sessionStr, string email, CustomReport customReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateCustomReport(sessionStr, email, customReport);
        }

        /// <summary>
        /// Deletes a favorite report by idReport for the passed in recipient email address
        /// </summary>
        public static void RemoveCustomReport(string sessionStr, string email, string idReport)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveCustomReport(sessionStr, email, idReport);
        }
        #endregion

        #region Statistics

        /// <summary>
        /// Retrieves a list of DomainStatResult from a request using the StatType parameter
        /// </summary>
        public static DomainStatDataResult GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetStatsForDomain(sessionStr, domainName, statRequest);
        }

        /// <summary>
        /// Retrieves a list of UserStatResult from a request using the StatType parameter
        /// </summary>
        public static UserStatDataResult GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetStatsForUser(sessionStr, emailAddress, statRequest);
        }

        /// <summary>
        /// Gets a list of usage statistics for all domains.  All statistical details controlled by the passed in args
        /// </summary>
        public static DomainStatResult[] GetStatsByDomain(string sessionStr, DomainStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetStatsByDomain(sessionStr, statRequest);
        }

        /// <summary>
        /// Gets a list of usage statistics for all users in the passed in domain.  All statistical details controlled by the passed in args
        /// </summary>
        public static UserStatResult[] GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetStatsByUser(sessionStr, domainName, statRequest);
        }


        /// <summary>
        /// Gets information about total usage, with any filter applied.  This is used for the dashboards
        /// </summary>
        public static DomainStatResult GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetTotalStatsForDomain(sessionStr, domainName, statRequest);
        }

        /// <summary>
        /// Gets a list of usage statistics for the passed in user.  All statistical details controlled by the passed in args
        /// </summary>
        public static UserStatResult GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetTotalStatsForUser(sessionStr, emailAddress, statRequest);
        }

        /// <summary>
        /// Returns a DiskSpaceUsage containing disk space usage data for all domains.
        /// </summary>
        public static DiskSpaceUsage[] DiskUsageByDomain(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.DiskUsageByDomain(sessionStr);
        }
        /// <summary>
        /// Returns requested diskspace usage data for domain name.
        /// </summary>
        public static DiskSpaceUsage DiskUsageForDomain(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.DiskUsageForDomain(sessionStr, domainName);
        }

        /// <summary>
        /// Returns all users disk space usage for the domain with curly bracket subdomain appended
        /// </summary>
        public static DiskSpaceUsage[] DiskUsageByUser(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.DiskUsageByUser(sessionStr, domainName);
        }
        /// <summary>
        /// returns disk usage data for the specified user
        /// </summary>
        public static DiskSpaceUsage DiskUsageForUser(string sessionStr, string email)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.DiskUsageForUser(sessionStr, email);
        }


        #endregion Statistics

        #region Gateway
        /// <summary>
        /// Gets a list of gateway rules
        /// </summary>
        public static global::ZallaLio.Config.Gateway.GatewayConfig[] GetGatewayList(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetGatewayList(sessionStr);
        }

        /// <summary>
        /// Retrieves a gateway
        /// </summary>
        public static global::ZallaLio.Config.Gateway.GatewayConfig GetGateway(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetGateway(sessionStr, guid);
        }

        /// <summary>
        /// Adds to the gateway list.
        /// </summary>
        public static void AddGateway(string sessionStr, global::ZallaLio.Config.Gateway.GatewayConfig gateway)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddGateway(sessionStr, gateway);
        }

        /// <summary>
        /// Updates a gateway.
        /// </summary>
        public static void UpdateGateway(string sessionStr, global::ZallaLio.Config.Gateway.GatewayConfig gateway)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateGateway(sessionStr, gateway);
        }

        /// <summary>
        /// Removes a gateway.
        /// </summary>
        public static void RemoveGateway(string sessionStr, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveGateway(sessionStr, guid);
        }
        #endregion Gateway

        #region UserGroup
        
        /// <summary>
        /// Removes a user group.
        /// </summary>
        public static void RemoveUserGroup(string sessionStr, string domainName, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.RemoveUserGroup(sessionStr,domainName,guid);
        }

        /// <summary>
        /// Adds a user group.
        /// </summary>
        public static void AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddUserGroup(sessionStr, domainName, userGroupToAdd);
        }

        /// <summary>
        /// Updates a user group.
        /// </summary>
        public static void UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserGroup(sessionStr, domainName, userGroup);
        }

        /// <summary>
        /// Retrieves a list of user group that a user belongs to.
        /// </summary>
        public static UserGroup[] GetUserGroupsByUser(string sessionStr,string domainName, string userName, bool includeUserNames)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserGroupsByUser(sessionStr,domainName,userName,includeUserNames);
        }

        /// <summary>
        /// Retrieves a user group.
        /// </summary>
        public static UserGroup GetUserGroup(string sessionStr, string domainName, string guid)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserGroup(sessionStr, domainName, guid);
        }

        /// <summary>
        /// Returns a collection of all user groups.
        /// </summary>
        public static UserGroupCollection GetUserGroupCollection(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetUserGroupCollection(sessionStr, domainName);
        }
        #endregion

        #region IP Access/Blocking

        /// <summary>
        /// Gets current list of allowed IP addresses to access the system
        /// </summary>
        public static IPAccessData[] GetIpAccess(string sessionStr, ServerType serverType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetIpAccess(sessionStr,serverType);
        }

        /// <summary>
        /// Replaces current global IP access list with passed in access list
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Replaces the whole access list for the given server type, so entries left out of the
            // array are removed.
            mail.SetIpAccess(sessionStr, ipAccessDataArr, serverType);
        }


        /// <summary>
        /// This function returns the current silly file transfer blocking list
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static TemporaryIPBlockingData[] GetTemporaryIPBlockingList(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetTemporaryIPBlockingList(sessionStr);
        }

        /// <summary>
        /// This function takes in the current silly file transfer blocking list
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static void SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Replaces the whole blocking list with the passed array.
            mail.SetTemporaryIPBlockingList(sessionStr, tbd);
        }

        /// <summary>
        /// This function removes the passed IP from the blocking list of a particular server
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>	
        public static void UnblockIP(string sessionStr, string IP, ServerType serverType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UnblockIP(sessionStr, IP, serverType);
        }

        /// <summary>
        /// This function returns a list of currently blocked IP's for a particular server
        /// </summary>
        /// <param name="sessionStr">Session string from Login call, so we can assertain admin permissions</param>
        public static IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCurrentlyBlockedIPs(sessionStr, serverType);
        }
        #endregion  IP Access/Blocking

        #region Spam Settings

        /// <summary>
        /// Gets the useconfigured spamchecks.  These spamchecks will need to be loaded onto each domain to take affect.
        /// </summary>
        public static SpamCheckData[] GetAvailableSpamChecks(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetAvailableSpamChecks(sessionStr);
        }

        /// <summary>
        /// Returns spam server global settings.
        /// </summary>
        public static SpamSettingsData GetGlobalSpamSettings(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetGlobalSpamSettings(sessionStr);
        }

        /// <summary>
        /// Sets global default spam checks and settings.
        /// </summary>
        public static void SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetGlobalSpamSettings(sessionStr, spamSettingsData);
        }


        /// <summary>
        /// Resets all overridden spam settings for all domains.
        /// </summary>
        public static void ResetOverriddenSpamSettings(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Affects every domain at once.
            mail.ResetOverriddenSpamSettings(sessionStr);
        }
        #endregion

        public static List<global::ZallaLio.Config.Smarthost.SmartHost> GetSmarthostServers(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSmarthostServers(sessionStr);
        }
        public static void SetSmarthostServers(string sessionStr, List<global::ZallaLio.Config.Smarthost.SmartHost> servers)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSmarthostServers(sessionStr, servers);
        }

        #region Skin Settings
        /// <summary>
        /// Allows a user to load skin settings from web part environment
        /// </summary>
        public static SkinSettingsData GetSkinSettings(string domainName)
        {
            // Takes no session string, so it can be called before any login.
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSkinSettings(domainName);
        }
        #endregion

        #region DomainSettings
        /// <summary>
        /// Returns a DomainSettingsData object to present domain settings to user.
        /// </summary>
        public static DomainSettingsData GetDomainSettings(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainSettings(sessionStr, domainName);
        }

        /// <summary>
        /// Sets DomainSettingsData object to change domain settings on server
        /// </summary>
        public static void SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainSettings(sessionStr, domainName, settings);
        }
        #endregion

        #region Content Filters
        /// <summary>
        /// Returns the content filters for the passed in domain
        /// </summary>
        public static global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] GetDomainContentFilters(string sessionStr, string domainName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetDomainContentFilters(sessionStr, domainName);
        }

        /// <summary>
        /// Sets the content filters for the passed in domain
        /// </summary>
        public static void SetDomainContentFilters(string sessionStr, string domainName, global::ZallaLio.Config.ContentFilters.ContentFilterGroup[] filterGroups)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetDomainContentFilters(sessionStr, domainName, filterGroups);
        }
        #endregion Content Filters

        #region Initialize Session

        /// <summary>
        /// Returns a session string that will be removed after a given lengthy duration
        /// For the system admin or web sessions.
        /// </summary>
        public static string InitializeSession()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Asks the server for a new session string. It needs no prior session, so it can be
            // the first call a client makes.
            return mail.InitializeSession();
        }
        #endregion

        /// <summary>
        /// Returns a struct with the server credentials
        /// </summary>
        public static Credential GetCredentials()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCredentials();
        }

        /// <summary>
        /// Enables an administrator to change the system usernames and password for web access and remote access
        /// </summary>
        public static bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Names and passwords are passed as byte arrays alongside the key string, and the
            // server's boolean result is returned unchanged.
            return mail.ChangeCredentials(encryptedKey, currentName, currentPassword, newName, newPassword);
        }

        /// <summary>
        /// The validity decision is made by the server. The client only forwards the string.
        /// </summary>
        public static bool IsSessionValid(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.IsSessionValid(sessionStr);
        }

        #region SMTP Rules and Settings
        /// <summary>
        /// Returns a struct describing any SMTPAccept rules in place.
        /// </summary>
        public static SmtpKillItem[] GetSmtpKillItems(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetSmtpKillItems(sessionStr);
        }

        public static string GetMIMEType(string sessionStr, string fileExt)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // Only the file extension is forwarded.
            return mail.GetMIMEType(fileExt);
        }

        /// <summary>
        /// Sets an array of kill items to use in SMTP accept
        /// </summary>
        public static void SetSmtpKillItems(string sessionStr, SmtpKillItem[] items)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetSmtpKillItems(sessionStr, items);
        }

        #endregion SMTP Rules and Settings


        public static IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr)
        {
            // Always returns an empty array and never contacts the server or checks the
            // connection. The overload that takes a ServerType is the one that queries the server.
            return new IpBlockInfo[0];
        }

        public static void ClearFolder(string sessionStr, string email, string folderName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ClearFolder(sessionStr, email, folderName);
        }

        public static void ForceGarbageCollection(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.ForceGarbageCollection(sessionStr);
        }

        public static void CleanCache(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.CleanCache(sessionStr);
        }

        public static void FreeMemory(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.FreeMemory(sessionStr);
        }

        #region LDAP Synchronization

        public static LDAP_Group[] LDAP_GetGroups(string domain)
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_GetGroups(domain);
        }

        public static bool LDAP_IsAnonymousAccessEnabled()
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_IsAnonymousAccessEnabled();
        }

        public static void LDAP_SetAnonymousAccess(bool enabled)
        {
            ThrowErrorIfNotConnected();
            mail.LDAP_SetAnonymousAccess(enabled);
        }

        public static string[] LDAP_GetDefaultGroupDomains()
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_GetDefaultGroupDomains();
        }

        public static ContactData[] GetActiveDirectoryUsers(string fqdn, bool handleErrors)
        {
            ThrowErrorIfNotConnected();
            return mail.GetActiveDirectoryUsers(fqdn, handleErrors);
        }

        public static LDAP_Group[] LDAP_GetOtherGroups(string domain)
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_GetOtherGroups(domain);
        }
        public static LDAP_Group LDAP_GetGroup(string groupID)
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_GetGroup(groupID);
        }
        public static void LDAP_AddGroup(LDAP_Group group)
        {
            ThrowErrorIfNotConnected();
            mail.LDAP_AddGroup(group);
        }
        public static void LDAP_DeleteGroup(string groupID)
        {
            ThrowErrorIfNotConnected();
            mail.LDAP_DeleteGroup(groupID);
        }
        public static bool LDAP_DoesGroupExist(string name)
        {
            ThrowErrorIfNotConnected();
            return mail.LDAP_DoesGroupExist(name);
        }

        public static void LDAP_UpdateDefaultGroupDomains(string[] domains)
        {
            ThrowErrorIfNotConnected();
            mail.LDAP_UpdateDefaultGroupDomains(domains);
        }

        /// <summary>
        /// Same guard as ConnectionTest and the inline checks, used by the LDAP, sharing and later
        /// methods. It may create the default local proxy as a side effect.
        /// </summary>
        internal static void ThrowErrorIfNotConnected()
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
        }

        #endregion

        #region Global Update Service

        public static GlobalUpdateField[] ListGlobalUpdateFields(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.ListGlobalUpdateFields(sessionStr);
        }


        /// <summary>
        /// Applies the given update items to every domain. GetGlobalUpdateStatus reports on the
        /// update.
        /// </summary>
        public static void UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateAllDomainSettings(sessionStr, updateItems);
        }

        /// <summary>
        /// updateType is forwarded as given. It controls which users in the domain the update items
        /// apply to.
        /// </summary>
        public static void UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // The domain and update type are forwarded together with the items.
            mail.UpdateAllUserSettings(sessionStr, domain, updateType, updateItems);
        }

        public static void UpdateUserSettings(string sessionStr, string email, GlobalUpdate[] updateItems)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.UpdateUserSettings(sessionStr, email, updateItems);
        }

        public static GlobalUpdateStatus GetGlobalUpdateStatus(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetGlobalUpdateStatus(sessionStr);
        }

        #endregion

        #region Forward Blacklist
        /// <summary>
        /// Gets the Forward Blacklist text
        /// </summary>
        public static string[] GetForwardBlackList(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetForwardBlackList(sessionStr);
        }

        /// <summary>
        /// Sets the Forward Blacklist text
        /// </summary>
        public static void SetForwardBlackList(string sessionStr, string[] forwardBlackList)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetForwardBlackList(sessionStr, forwardBlackList);
        }
        #endregion Forward Blacklist

        #region Greylist Bypass
        /// <summary>
        /// Gets the Greylist Bypass information
        /// </summary>
        public static global::ZallaLio.Config.GreylistBypassConfig GetGreylistBypass(string sessionStr)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            return mail.GetGreylistBypass(sessionStr);
        }

        /// <summary>
        /// Sets the Greylist Bypass information
        /// </summary>
        public static void SetGreylistBypass(string sessionStr, global::ZallaLio.Config.GreylistBypassConfig greylistBypass)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.SetGreylistBypass(sessionStr, greylistBypass);
        }
        #endregion Greylist Bypass

        #region Mailbox Mapping

        public static MessageInfo[] SearchMappedMailbox(string sessionStr, string requestingUser, string folderOwner, string folderName, MailboxSearchType type, string searchStr, string flags)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // The typed search request is turned into keyword arguments on the client, so the
            // server gets the same argument form that ActiveSyncSearch passes straight through.
            string[] searchArguments = GetMailboxSearchArgs(type, searchStr, flags);
            return mail.SearchMappedMailbox(sessionStr, requestingUser, folderOwner, folderName, searchArguments);
        }

        #endregion Mailbox Mapping


        public static MessageInfo[] ActiveSyncSearch(string sessionStr, string email, string folder, string[] arguments, int startIndex, int endIndex, ref int totalCount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            // The arguments go to the server as given, with no keyword mapping. totalCount is
            // passed by ref so the server can report the full number of matches while only the
            // startIndex to endIndex slice comes back.
            return mail.SearchMailbox(sessionStr, email, folder, arguments, startIndex, endIndex, ref totalCount);
        }

        #region Mailbox/Webmail Search

        /// <summary>
        /// totalCount is passed by ref and set by the server to the full match count, so paging
        /// controls can be built from one call.
        /// </summary>
        public static MessageInfo[] SearchMailbox(string sessionStr, string email, string folderName, MailboxSearchType type, string searchStr, int days, string flags, int startIndex, int endIndex, ref int totalCount)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");

            // Unlike the mapped-mailbox search, this one passes a day count, so a positive value
            // adds a date window ahead of the search keyword.
            string[] searchArguments = GetMailboxSearchArgs(type, searchStr, flags, days);
            return mail.SearchMailbox(sessionStr, email, folderName, searchArguments, startIndex, endIndex, ref totalCount);
        }

        /// <summary>
        /// Mapped mailbox searches take no day count, so this passes 0 and no date window is added.
        /// </summary>
        private static string[] GetMailboxSearchArgs(MailboxSearchType type, string searchStr, string flags)
        {
            return GetMailboxSearchArgs(type, searchStr, flags, 0);
        }
        /// <summary>
        /// Builds the argument list in the form keyword then value, with an optional date window
        /// first and an optional flag keyword last. For example, type From, searchStr "bob", days 7
        /// and flags "unread" give "SINCE", the UTC time seven days ago, "FROM", "bob", "UNSEEN".
        /// </summary>
        private static string[] GetMailboxSearchArgs(MailboxSearchType type, string searchStr, string flags, int days)
        {
            // Any search type not listed in the switch below keeps this default, so an unmapped
            // value searches by subject rather than failing.
            string searchKey = "SUBJECT";
            switch (type)
            {
                case MailboxSearchType.From:
                    searchKey = "FROM";
                    break;
                case MailboxSearchType.GreaterThanDate:
                    searchKey = "SENTSINCE";
                    break;
                case MailboxSearchType.GreaterThanSize:
                    searchKey = "LARGER";
                    break;
                case MailboxSearchType.LessThanDate:
                    searchKey = "SENTBEFORE";
                    break;
                case MailboxSearchType.LessThanSize:
                    searchKey = "SMALLER";
                    break;
                case MailboxSearchType.OnDate:
                    searchKey = "SENTON";
                    break;
                case MailboxSearchType.Subject:
                    searchKey = "SUBJECT";
                    break;
                case MailboxSearchType.Body:
                    searchKey = "BODY";
                    break;
                case MailboxSearchType.To:
                    searchKey = "TO";
                    break;
            }

            List<string> argList = new List<string>();
            // A zero or negative day count adds no date window, which is what the three-argument
            // overload relies on when it passes 0.
            if (days > 0)
            {
                argList.Add("SINCE");
                // The cutoff is in UTC and formatted with the invariant culture, so the string is
                // the same whatever the client machine's regional settings are.
                argList.Add(DateTime.UtcNow.AddDays(-days).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // The search keyword and its value are always added as a pair, after any date window,
            // so the value sits directly after its keyword.
            argList.Add(searchKey);
            argList.Add(searchStr);
            // Flags are matched without regard to case. Any other value, including an empty
            // string, adds no flag. A null flags string throws here, before anything is sent to
            // the server.
            switch (flags.ToLowerInvariant())
            {
                case "unread":
                    argList.Add("UNSEEN");
                    break;
                case "replied":
                    argList.Add("REPLIED");
                    break;
                case "forwarded":
                    argList.Add("FORWARDED");
                    break;
                default:
                    break;
            }
            return argList.ToArray();
        }
        #endregion Mailbox/Webmail Search

        #region Sharing
        /// <summary>
        /// Sharing calls identify the caller with a UserData object rather than a session string.
        /// </summary>
        public static bool IsItemShared(UserData owner, Sharing.SharingItem item, string shareID)
        {
            ThrowErrorIfNotConnected();
            return mail.IsItemShared(owner, item, shareID);
        }
        public static Sharing.ShareUser[] GetShareUsers(UserData owner, Sharing.SharingItem sharingItem, string shareID)
        {
            ThrowErrorIfNotConnected();
            return mail.GetShareUsers(owner, sharingItem, shareID);
        }
        public static void ShareItem(UserData itemOwner, Sharing.SharingItem sharingItem, string shareID, Sharing.ShareUser[] shareusers)
        {
            ThrowErrorIfNotConnected();
            mail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
        }
        public static void RemoveShareuserFromShare(UserData owner, Sharing.SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
        {
            ThrowErrorIfNotConnected();
            mail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
        }
        public static Sharing.ShareUser GetShareUser(UserData owner, Sharing.SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
        {
            ThrowErrorIfNotConnected();
            return mail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
        }

        public static Sharing.ShareConnectorData[] GetUsersShareConnectors(string sessionStr,string emailAddress)
        {
            ThrowErrorIfNotConnected();
            return mail.GetUsersShareConnectors(sessionStr, emailAddress);
        }

        public static Sharing.ShareConnectorData[] GetSharesAvailableToUser(UserData user)
        {
            ThrowErrorIfNotConnected();
            return mail.GetSharesAvailableToUser(user);
        }

        public static Sharing.ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, Sharing.SharingItem item, string itemID)
        {
            ThrowErrorIfNotConnected();
            return mail.GetAvailableShare(user, ownerUsername, item, itemID);
        }
        public static bool ConnectToShare(UserData user, Sharing.ShareConnectorData connector)
        {
            ThrowErrorIfNotConnected();
            return mail.ConnectToShare(user, connector);
        }
        public static void DisconnectFromShare(UserData user, string owner, Sharing.SharingItem type, string itemID)
        {
            ThrowErrorIfNotConnected();
            mail.DisconnectFromShare(user, owner, type, itemID);
        }
        #endregion Sharing


        /// <summary>
        /// Returns the server's result of checking the published key for the given selector against
        /// publicPemKey.
        /// </summary>
        public static bool TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey)
        {
            ThrowErrorIfNotConnected();
            return mail.TestDomainKeyDns(sessionStr, domainName, selector, publicPemKey);
        }


        #region Mailbox Import Monitoring

        public static global::ZallaLio.Config.MailboxImportStatus GetMailboxImportStatus(string sessionStr, string userEmailAddress)
        {
            ThrowErrorIfNotConnected();
            return mail.GetMailboxImportStatus(sessionStr, userEmailAddress);
        }

        /// <summary>
        /// Tells the server the import for this address is finished.
        /// </summary>
        public static void DeclareMailboxImportComplete(string sessionStr, string userEmailAddress)
        {
            ThrowErrorIfNotConnected();
            mail.DeclareMailboxImportComplete(sessionStr, userEmailAddress);
        }
        #endregion Mailbox Import Monitoring

        public static void RemoveCustomBodyRules(string sessionStr, List<string> toDelete)
        {
            ThrowErrorIfNotConnected();
            mail.RemoveCustomBodyRules(sessionStr, toDelete);
        }

        /// <summary>
        /// Overload that takes the user name and domain separately instead of a full email address.
        /// </summary>
        public static MailboxInformation GetMailboxInformation(string sessionStr, string username, string domain)
        {
            ThrowErrorIfNotConnected();
            return mail.GetMailboxInformation(sessionStr, username, domain);
        }
    }
}
