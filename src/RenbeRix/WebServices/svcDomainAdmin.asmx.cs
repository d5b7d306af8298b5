using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.Services;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.WebServices
{
    /// <summary>
    /// Web service for remoting the ZallaLio domain administration
    /// </summary>
    public class svcDomainAdmin : WebService
    {
        #region Result Structures

        /// <summary>
        /// Result class for GetAllDomainStatistics
        /// </summary>
        public struct AllDomainStatResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// The list of domain statistics
            /// </summary>
            public DomainStatInfo[] Stats;
        }

        /// <summary>
        /// Result class for DomainForwardBlockInfo
        /// </summary>
        public struct DomainForwardBlockInfo
        {
            /// <summary>
            /// The ID of the block
            /// </summary>
            public int blockID;
            /// <summary>
            /// The target address of the block
            /// </summary>
            public string targetAddress;
            /// <summary>
            /// The domains within the block
            /// </summary>
            public string[] domains;
        }

        /// <summary>
        /// Result class for GetDomainForwardingBlock
        /// </summary>
        public struct DomainForwardBlockInfoResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// The settings of the domain forward block
            /// </summary>
            public DomainForwardBlockInfo domainForwardBlock;
        }

        /// <summary>
        /// Result class for GetDomainForwarding
        /// </summary>
        public struct DomainForwardInfoResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// The list of domain forward blocks
            /// </summary>
            public DomainForwardBlockInfo[] blocks;
        }

        /// <summary>
        /// Result class for GetDomainInfo
        /// </summary>
        public struct DomainInfoResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// Path where the domain is stored
            /// </summary>
            public string Path;
        }

        /// <summary>
        /// Result class for GetAllDomains
        /// </summary>
        public struct DomainListResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// The list of all domains
            /// </summary>
            public string[] DomainNames;
        }

        /// <summary>
        /// Result class for GetDomainSettings
        /// </summary>
        public struct DomainSettingsResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// IP address of the server to listen for domain connections on
            /// </summary>
            public string ServerIP;
            /// <summary>
            /// Path where the domain will be stored
            /// </summary>
            public string Path;
            /// <summary>
            /// IMAP port for the domain. 0 uses the default port.
            /// </summary>
            public int ImapPort;
            /// <summary>
            /// POP port for the domain. 0 uses the default port.
            /// </summary>
            public int PopPort;
            /// <summary>
            /// SMTP port for the domain. 0 uses the default port.
            /// </summary>
            public int SmtpPort;
            /// <summary>
            /// Max number of aliases per domain. 0 disables aliases.
            /// </summary>
            public int MaxAliases;
            /// <summary>
            /// Max number of domain aliaases per domain. 0 disables domain aliases.
            /// </summary>
            public int MaxDomainAliases;
            /// <summary>
            /// Max number of lists per domain. 0 disables lists.
            /// </summary>
            public int MaxLists;
            /// <summary>
            /// Max size for the domain in MB. 0 makes the domain read only.
            /// </summary>
            public int MaxDomainSizeInMB;
            /// <summary>
            /// Max number of users for the domain. 0 disables adding new users to the domain.
            /// </summary>
            public int MaxDomainUsers;
            /// <summary>
            /// Max maibox size in MB. 0 disallows adding new messages.
            /// </summary>
            public int MaxMailboxSizeInMB;
            /// <summary>
            /// Max size of an email message. 0 disables sending/receiving mail.
            /// </summary>
            public int MaxMessageSize;
            /// <summary>
            /// Max number of recipients within an email message.
            /// </summary>
            public int MaxRecipients;
            /// <summary>
            /// Whether to show the domain aliases menu.
            /// </summary>
            public bool ShowDomainAliasMenu;
            /// <summary>
            /// Whether to shoe the content filtering menu.
            /// </summary>
            public bool ShowContentFilteringMenu;
            /// <summary>
            /// Whether to show the spam filtering menu.
            /// </summary>
            public bool ShowSpamMenu;
            /// <summary>
            /// Whether to show the statistics menu.
            /// </summary>
            public bool ShowStatsMenu;
            /// <summary>
            /// Whether to show the lists menu.
            /// </summary>
            public bool ShowListMenu;
            /// <summary>
            /// Whether to require user authentication to use SMTP.
            /// </summary>
            public bool RequireSmtpAuthentication;
            /// <summary>
            /// List command address.
            /// </summary>
            public string ListCommandAddress;
        }

        /// <summary>
        /// Result class for GetAllDomainStatistics entries
        /// </summary>
        public struct DomainStatInfo
        {
            /// <summary>
            /// Name of the domain.
            /// </summary>
            public string DomainName;
            /// <summary>
            /// Number of messages received for the domain in the time period.
            /// </summary>
            public long MessagesReceived;
            /// <summary>
            /// Number of messages sent for the domain in the time period.
            /// </summary>
            public long MessagesSent;
            /// <summary>
            /// Number of bytes received for the domain in the time period.
            /// </summary>
            public long BytesReceived;
            /// <summary>
            /// Number of bytes sent for the domain in the time period.
            /// </summary>
            public long BytesSent;
            /// <summary>
            /// Domain size in bytes.
            /// </summary>
            public long BytesSize;
        }
        
        /// <summary>
        /// Result class for simple operations that dont have a return value.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;
        }

        /// <summary>
        /// Result class for GetPrimaryDomainAdmin
        /// </summary>
        public struct PrimaryDomainAdminResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// User name of the primary admin
            /// </summary>
            public string PrimaryAdmin;
        }

        /// <summary>
        /// Result class for GetRequestedDomainSettings
        /// </summary>
        public struct SettingsRequestResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// The settings for the requested settings' Name/Value pairs. 
            /// e.g. settingValues[0] = "imapport=143"
            /// </summary>
            public string[] settingValues;
        }

        /// <summary>
        /// Result class for GetDomainStatistics
        /// </summary>
        public struct StatInfoResult
        {
            /// <summary>
            /// Whether the operation was successful
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code for the operation
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// A message regarding the operation
            /// </summary>
            public string Message;

            /// <summary>
            /// Number of messages received for the domain in the time period.
            /// </summary>
            public long MessagesReceived;
            /// <summary>
            /// Number of messages sent for the domain in the time period.
            /// </summary>
            public long MessagesSent;
            /// <summary>
            /// Number of bytes received for the domain in the time period.
            /// </summary>
            public long BytesReceived;
            /// <summary>
            /// Number of bytes sent for the domain in the time period.
            /// </summary>
            public long BytesSent;
            /// <summary>
            /// Domain size in bytes.
            /// </summary>
            public long BytesSize;
        }

        #endregion

        /// <summary>
        /// Container for designer components; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public svcDomainAdmin()
        {
            // Kept so the Web Services designer pattern holds; the method body is empty.
            InitializeComponent();
        }

        #region Component Designer generated code

        //Required by the Web Services Designer 
        /// <summary>
        /// Empty function
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Disposes the components
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose. The null check covers
            // the usual case where the designer never created a container.
            if(disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }
		
        #endregion

        #region Domain Creation Functions

        /// <summary>
        /// Adds a domain with the specified name and path with the given settings and creates the primary domain admin
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to create</param>
        /// <param name="Path">Full path where the domain will be stored</param>
        /// <param name="PrimaryDomainAdminUserName">The username of the primary domain admin</param>
        /// <param name="PrimaryDomainAdminPassword">The password of the primary domain admin</param>
        /// <param name="PrimaryDomainAdminFirstName">The first name of the primary domain admin</param>
        /// <param name="PrimaryDomainAdminLastName">The last name of the primary domain admin</param>
        /// <param name="IP">IP address of the server to listen for domain connections on</param>
        /// <param name="ImapPort">IMAP port for the domain. 0 uses the default port.</param>
        /// <param name="PopPort">POP port for the domain. 0 uses the default port.</param>
        /// <param name="SmtpPort">SMTP port for the domain. 0 uses the default port.</param>
        /// <param name="MaxAliases">Max number of aliases per domain. 0 disables aliases.</param>
        /// <param name="MaxDomainSizeInMB">Max size for the domain in MB. 0 makes the domain read only.</param>
        /// <param name="MaxDomainUsers">Max number of users for the domain. 0 disables adding new users to the domain.</param>
        /// <param name="MaxMailboxSizeInMB">Max maibox size in MB. 0 disallows adding new messages.</param>
        /// <param name="MaxMessageSize">Max size of an email message. 0 disables sending/receiving mail.</param>
        /// <param name="MaxRecipients">Max number of recipients within an email message.</param>
        /// <param name="MaxDomainAliases">Max number of domain aliases per domain. 0 disables domain aliases. </param>
        /// <param name="MaxLists">Max number of lists per domain. 0 disables lists.</param>
        /// <param name="ShowDomainAliasMenu">Whether to show the domain aliases menu.</param>
        /// <param name="ShowContentFilteringMenu">Whether to shoe the content filtering menu.</param>
        /// <param name="ShowSpamMenu">Whether to show the spam filtering menu.</param>
        /// <param name="ShowStatsMenu">Whether to show the statistics menu.</param>
        /// <param name="RequireSmtpAuthentication">Whether to require user authentication to use SMTP.</param>
        /// <param name="ShowListMenu">Whether to show the mailing lists menu.</param>
        /// <param name="ListCommandAddress">The list command address, ex. 'stList'</param>
        /// <returns></returns>
        [WebMethod(Description="Creates a new domain in the specified folder")]
        public GenericResult AddDomain(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress)
        {
            // Every web method starts from a success result and downgrades it. Callers must check
            // Result and ResultCode, because SOAP faults are not used to report failures.
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                // Result codes are shared by all methods: -1 means the login failed and -20 means
                // the caller is not a system administrator. The other negative codes are specific
                // to each method.
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }

            // Both login failures return here, before any input is validated. An unauthenticated
            // caller learns nothing about the validity of the other parameters.
            if (!Result.Result)
                return Result;

            // All settings are built and validated before the domain is created. Invalid input
            // then returns -5 without leaving a half-created domain behind.
            DomainSettingsData Settings;
            try
            {
                // Verify that input values aren't negative anywhere
                if ((MaxAliases < 0) || (MaxDomainSizeInMB < 0) || (MaxMailboxSizeInMB < 0) || (MaxMessageSize < 0) || (MaxRecipients < 0) || (MaxDomainUsers < 0) || (MaxDomainAliases < 0) || (MaxLists < 0))
                {
                    Result.ResultCode = -7;
                    Result.Message = "A negative number was given for a maximum value setting.";
                    Result.Result = false;
                    return Result;
                }

                // verify that the new path does not conflict with a protected folder
                if (Utility.IsProtectedFolder(Path))
                {
                    Result.ResultCode = -8;
                    Result.Message = string.Format("The path \"{0}\" is a protected path.  Please choose another path to store the domain.", Path);
                    Result.Result = false;
                    return Result;
                }

                // verify that the new folder path is not currently in use by any other domain
                string conflictingDomain = "";
                string conflictingPath = "";
                if (Utility.IsFolderInUse(User, Path, DomainName, out conflictingDomain, out conflictingPath))
                {
                    Result.ResultCode = -9;
                    Result.Message = string.Format("The path \"{0}\" conflicts with the path \"{1}\" which is currently in use by the domain \"{2}\".  Please choose another path to store the domain.", Path, conflictingPath, conflictingDomain); 
                    Result.Result = false;
                    return Result;
                }

                // Gather settings data for the request
                Settings = new DomainSettingsData();

                // Apply global settings first
                try
                {
                    GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(User);
                    Settings.altSmtpPort = globalSettings.domainDefaultSettings.AltSmtpPort;
                    Settings.bypassForwardBlackList = globalSettings.domainDefaultSettings.BypassForwardBlackList;
                    Settings.LDAP_Port = globalSettings.LDAPSettings.LDAP_Port;
                    Settings.LDAP_DisallowOptOut = globalSettings.LDAPSettings.LDAP_DisallowOptOut;
                    Settings.sharedCalendars = globalSettings.domainDefaultSettings.SharedCal;
                    Settings.sharedContacts = globalSettings.domainDefaultSettings.SharedContact;
                    Settings.sharedFolders = globalSettings.domainDefaultSettings.SharedFolder;
                    Settings.sharedTasks = globalSettings.domainDefaultSettings.SharedTasks;
                    Settings.sharedGlobalAddressList = globalSettings.domainDefaultSettings.SharedGAL;
                }
                catch {}

                // Apply given parameters
                Settings.serverIP = IP;
                Settings.imapPort = ImapPort;
                Settings.popPort = PopPort;
                Settings.smtpPort = SmtpPort;

                Settings.maxAliases = MaxAliases;
                // Stored in KB: 100 MB becomes 102400. The multiplication is unchecked, so a large
                // MB value can wrap. For example, 2,097,152 * 1024 = 2^31 wraps to int.MinValue.
                Settings.maxSize = MaxDomainSizeInMB * 1024;
                // A product that wrapped to a negative number is stored as int.MaxValue KB.
                if (Settings.maxSize < 0) Settings.maxSize = int.MaxValue;
                Settings.maxMailboxSize = MaxMailboxSizeInMB * 1024;
                if (Settings.maxMailboxSize < 0) Settings.maxMailboxSize = int.MaxValue;
                Settings.maxUsers = MaxDomainUsers;
                Settings.maxMessageSize = MaxMessageSize;
                Settings.maxRecipients = MaxRecipients;

                Settings.showContentFilteringMenu = ShowContentFilteringMenu;
                Settings.showSpamMenu = ShowSpamMenu;
                Settings.showStatsMenu = ShowStatsMenu;

                Settings.maxDomainAliases = MaxDomainAliases;
                Settings.showDomainAliasMenu = ShowDomainAliasMenu;

                Settings.requireSmtpAuthentication = RequireSmtpAuthentication;

                Settings.showListMenu = ShowListMenu;
                Settings.maxLists = MaxLists;

                // Parse out the external part of the address in case the full address is given (e.g. stlist@domain.com)
                Settings.listCommandAddress = ListCommandAddress.Split('@')[0];
            }
            catch(Exception)
            {
                Result.ResultCode = -5;
                Result.Message = "One or more of the settings you have specified is invalid.";
                Result.Result = false;
                return Result;
            }

            // This flag gates the later steps. The admin and the settings are applied only after
            // the domain exists, and the settings only after the admin exists.
            bool newDomainSucceeded = false;
            // Create the domain
            try
            {
                DomainData newDomain = new DomainData(DomainName, Path);
                RemoteWrapper.AddDomain(User, newDomain);
                newDomainSucceeded = true;
            }
            catch (ZallaLio.Config.Exceptions.SystemLimitExceededException)
            {
                Result.ResultCode = -6;
                Result.Message = "Failed to create '" + DomainName + "'. The maximum number of domains allowed has been reached.";
                Result.Result = false;
            }
            catch (Exception)
            {
                Result.ResultCode = -2;
                Result.Message = "Failed to create '" + DomainName + "'";
                Result.Result = false;
            }

            // Create the primary domain admin
            if (newDomainSucceeded)
            {
                // The admin must exist as a user before it can be made primary, so AddUser comes
                // before SetPrimaryDomainAdmin.
                try
                {
                    UserData primDomainAdmin = new UserData();
                    primDomainAdmin.userName = PrimaryDomainAdminUserName;
                    primDomainAdmin.password = PrimaryDomainAdminPassword;
                    // Trim removes the joining space when one or both names are empty. For
                    // example, "" and "Smith" give "Smith".
                    primDomainAdmin.fullName = (PrimaryDomainAdminFirstName + " " + PrimaryDomainAdminLastName).Trim();
                    RemoteWrapper.AddUser(User, DomainName, primDomainAdmin);
                    RemoteWrapper.SetPrimaryDomainAdmin(User, DomainName, primDomainAdmin.userName);
                }
                catch
                {
                    Result.ResultCode = -4;
                    Result.Message = "Failed to create the primary domain admin";
                    Result.Result = false;
                    // Clearing the flag stops the settings step from running against a domain that
                    // is being removed.
                    newDomainSucceeded = false;

                    // Cleanup
                    try
                    {
                        // A failed admin setup rolls back the whole domain. Passing true deletes
                        // its files as well, so a retry with the same path does not hit the
                        // folder-in-use check.
                        RemoteWrapper.DeleteDomain(User, DomainName, true);
                    }
                    catch
                    {
                        // Unable to delete domain, no where to go from here
                    }
                }
            }

            // Apply the settings
            if (newDomainSucceeded)
            {
                // Settings are applied last. If this step fails, the domain and its primary admin
                // remain in place, and the call reports -3 with the exception text appended.
                try
                {
                    RemoteWrapper.SetDomainSettings(User, DomainName, Settings);
                }
                catch (Exception e)
                {
                    Result.ResultCode = -3;
                    Result.Message = "Failed to apply the settings for '" + DomainName + "'" + e.ToString();
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Updates the name and path of the specified domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="OldDomainName">The old name of the domain</param>
        /// <param name="NewDomainName">The new name of the domain</param>
        /// <param name="NewDomainPath">The new path of the domain</param>
        /// <returns></returns>
        [WebMethod(Description="Changes the specified domain's name and/or path")]
        public GenericResult UpdateDomainNameAndPath(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Gather settings data for the request
            DomainData Settings;
            // The DomainData is built before login. Invalid name or path input therefore returns
            // -4 even for callers whose credentials would fail.
            try
            {
                Settings = new DomainData(NewDomainName, NewDomainPath);
            }
            catch
            {
                Result.ResultCode = -4;
                Result.Message = "One or more of the settings you have specified is invalid.";
                Result.Result = false;
                return Result;
            }
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Apply the settings
                try
                {
                    // OldDomainName identifies the domain. The new name and path both come from
                    // Settings.
                    RemoteWrapper.UpdateDomain(User, OldDomainName, Settings);
                }
                catch
                {
                    Result.ResultCode = -3;
                    Result.Message = "Failed apply the new settings for '" + OldDomainName + "'";
                    Result.Result = false;
                }
            }

            return Result;
        }

        #endregion

        #region Domain Properties

        /// <summary>
        /// Renames the specified domain to the given name
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="OldDomainName">The name of the domain to change</param>
        /// <param name="NewDomainName">The new name for the domain</param>
        /// <returns></returns>
        [WebMethod(Description="Renames the specified domain")]
        public GenericResult RenameDomain(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else if (EvbeDex.Common.Parser.VerifyEmail("bob@" + NewDomainName) == false)
            {
                Result.ResultCode = -2;
                Result.Message = "The new domain name is invalid.";
                Result.Result = false;
            }
            else
            {
                // Rename the domain
                try
                {
                    RemoteWrapper.RenameDomain(User, OldDomainName, NewDomainName);
                }
                catch 
                {
                    Result.ResultCode = -3;
                    Result.Message = "Failed to rename domain '" + OldDomainName + "' to '" + NewDomainName + "'";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Reloads the specified domain settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">The name of the domain to reload</param>
        /// <returns></returns>
        [WebMethod(Description="Reloads the specified domain's settings")]
        public GenericResult ReloadDomain(string AuthUserName, string AuthPassword, string DomainName)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    RemoteWrapper.ReloadDomain(User, DomainName);
                }
                catch 
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to reload domain '" + DomainName + "'";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Updates the specified domain with the given settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to modify</param>
        /// <param name="ServerIP">IP address of the server to listen for domain connections on</param>
        /// <param name="ImapPort">IMAP port for the domain. 0 uses the default port.</param>
        /// <param name="PopPort">POP port for the domain. 0 uses the default port.</param>
        /// <param name="SmtpPort">SMTP port for the domain. 0 uses the default port.</param>
        /// <param name="MaxAliases">Max number of aliases per domain. 0 disables aliases.</param>
        /// <param name="MaxDomainAliases">Max number of domain aliases per domain. 0 disables domain aliases.</param>
        /// <param name="MaxLists">Max number of lists per domain. 0 disables lists.</param>
        /// <param name="MaxDomainSizeInMB">Max size for the domain in MB. 0 makes the domain read only.</param>
        /// <param name="MaxDomainUsers">Max number of users for the domain. 0 disables adding new users to the domain.</param>
        /// <param name="MaxMailboxSizeInMB">Max maibox size in MB. 0 disallows adding new messages.</param>
        /// <param name="MaxMessageSize">Max size of an email message. 0 disables sending/receiving mail.</param>
        /// <param name="MaxRecipients">Max number of recipients within an email message.</param>
        /// <param name="ShowDomainAliasMenu">Whether to show the domain aliases menu.</param>
        /// <param name="ShowContentFilteringMenu">Whether to show the content filtering menu.</param>
        /// <param name="ShowSpamMenu">Whether to show the spam filtering menu.</param>
        /// <param name="ShowStatsMenu">Whether to show the statistics menu.</param>
        /// <param name="RequireSmtpAuthentication">Whether to require user authentication to use SMTP.</param>
        /// <param name="ShowListMenu">Whether to show the mailing lists menu.</param>
        /// <param name="ListCommandAddress">The list command address, ex. 'stList'</param>
        /// <returns></returns>
        [WebMethod(Description="Updates the settings for the specified domain.")]
        public GenericResult UpdateDomain(string AuthUserName, string AuthPassword, string DomainName, string ServerIP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
                // This method returns early instead of using else-if. The outcome matches the
                // other methods: nothing after the login check runs on failure.
                return Result;
            }
            if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
                return Result;
            }

            // Grab the settings data
            DomainSettingsData Settings;
            try
            {
                // Verify that input values aren't negative anywhere
                if ((MaxAliases < 0) || (MaxDomainSizeInMB < 0) || (MaxMailboxSizeInMB < 0) || (MaxMessageSize < 0) || (MaxRecipients < 0) || (MaxDomainUsers < 0) || (MaxDomainAliases < 0) || (MaxLists < 0))
                {
                    Result.ResultCode = -7;
                    Result.Message = "A negative number was given for a maximum value setting.";
                    Result.Result = false;
                    return Result;
                }

                // Load the current settings
                Settings = RemoteWrapper.GetDomainSettings(User, DomainName);

                // Apply the settings
                Settings.serverIP = ServerIP;
                Settings.imapPort = ImapPort;
                Settings.popPort = PopPort;
                Settings.smtpPort = SmtpPort;

                Settings.maxAliases = MaxAliases;
                // Stored in KB, like AddDomain: 50 MB becomes 51200. The multiplication can wrap,
                // and a wrapped negative result is stored as int.MaxValue.
                Settings.maxSize = MaxDomainSizeInMB * 1024;
                if (Settings.maxSize < 0) Settings.maxSize = int.MaxValue;
                Settings.maxMailboxSize = MaxMailboxSizeInMB * 1024;
                if (Settings.maxMailboxSize < 0) Settings.maxMailboxSize = int.MaxValue;
                Settings.maxUsers = MaxDomainUsers;
                Settings.maxMessageSize = MaxMessageSize;
                Settings.maxRecipients = MaxRecipients;

                Settings.showContentFilteringMenu = ShowContentFilteringMenu;
                Settings.showSpamMenu = ShowSpamMenu;
                Settings.showStatsMenu = ShowStatsMenu;

                Settings.maxDomainAliases = MaxDomainAliases;
                Settings.showDomainAliasMenu = ShowDomainAliasMenu;

                Settings.requireSmtpAuthentication = RequireSmtpAuthentication;

                Settings.maxLists = MaxLists;
                Settings.showListMenu = ShowListMenu;

                // Parse out the external part of the address in case the full address is given (e.g. stlist@domain.com)
                Settings.listCommandAddress = ListCommandAddress.Split('@')[0];
            }
            catch
            {
                Result.ResultCode = -4;
                Result.Message = "One or more of the settings you have specified is invalid.";
                Result.Result = false;
                return Result;
            }

            // Apply the settings
            try
            {
                RemoteWrapper.SetDomainSettings(User, DomainName, Settings);
            }
            catch
            {
                Result.ResultCode = -3;
                Result.Message = "Failed apply the settings for '" + DomainName + "'";
                Result.Result = false;
            }

            return Result;
        }

        /// <summary>
        /// Gets the default domain settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="requestedSettings">A string array of domain settings requested.  (e.g. "defaultimapport")</param>
        /// <returns>Returns an array of Name=Value pairs where the Name is the name 
        /// of the filter setting and Value is its value</returns>
        [WebMethod(Description="Returns the default domain settings in a DomainSettingsResult object")]
        public SettingsRequestResult GetRequestedDomainDefaults(string AuthUserName, string AuthPassword, string[] requestedSettings)
        {
            SettingsRequestResult Result = new SettingsRequestResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Collected setting values
            ArrayList settingValues = new ArrayList();

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings
                try
                {
                    // Load the current settings
                    GlobalMailSettingsData GlobalSettings = RemoteWrapper.GetGlobalMailSettings(User);

                    // Parse out the requested settings
                    foreach (string settingName in requestedSettings)
                    {
                        try
                        {
                            // Names are matched after trimming and lower-casing, so "
                            // DefaultImapPort " matches "defaultimapport".
                            switch (settingName.Trim().ToLower())
                            {
                                case "defaultaltsmtpport":
                                    settingValues.Add(String.Format("defaultaltsmtpport={0}", GlobalSettings.domainDefaultSettings.AltSmtpPort.ToString()));
                                    break;
                                case "defaultimapport":
                                    settingValues.Add(String.Format("defaultimapport={0}", GlobalSettings.domainDefaultSettings.ImapPort.ToString()));
                                    break;
                                case "defaultmaxaliases":
                                    settingValues.Add(String.Format("defaultmaxaliases={0}", GlobalSettings.domainDefaultSettings.MaxAliases.ToString()));
                                    break;
                                case "defaultmaxdomainaliases":
                                    settingValues.Add(String.Format("defaultmaxdomainaliases={0}", GlobalSettings.domainDefaultSettings.MaxDomainAliases.ToString()));
                                    break;
                                case "defaultmaxdomainsize":
                                    // Unlike GetDomainDefaults, this value is not divided by 1024.
                                    // For example, a stored 1048576 KB is reported as 1048576, not
                                    // 1024.
                                    settingValues.Add(String.Format("defaultmaxdomainsize={0}", GlobalSettings.domainDefaultSettings.MaxDomainSize)); // Stays in KB
                                    break;
                                case "defaultmaxdomainusers":
                                    settingValues.Add(String.Format("defaultmaxdomainusers={0}", GlobalSettings.domainDefaultSettings.MaxUsers.ToString()));
                                    break;
                                case "defaultmaxlists":
                                    settingValues.Add(String.Format("defaultmaxlists={0}", GlobalSettings.domainDefaultSettings.MaxLists.ToString()));
                                    break;
                                case "defaultmaxmailboxsize":
                                    settingValues.Add(String.Format("defaultmaxmailboxsize={0}", GlobalSettings.domainDefaultSettings.MaxMailboxSize.ToString()));
                                    break;
                                case "defaultmaxmessagesize":
                                    settingValues.Add(String.Format("defaultmaxmessagesize={0}", GlobalSettings.domainDefaultSettings.MaxMessageSize.ToString()));
                                    break;
                                case "defaultmaxrecipients":
                                    settingValues.Add(String.Format("defaultmaxrecipients={0}", GlobalSettings.domainDefaultSettings.MaxRecipients.ToString()));
                                    break;
                                case "defaultpopport":
                                    settingValues.Add(String.Format("defaultpopport={0}", GlobalSettings.domainDefaultSettings.PopPort.ToString()));
                                    break;
                                case "defaultshowcontentfilteringmenu":
                                    settingValues.Add(String.Format("defaultshowcontentfilteringmenu={0}", GlobalSettings.domainDefaultSettings.ShowContentFilteringMenu.ToString()));
                                    break;
                                case "defaultshowdomainaliasmenu":
                                    settingValues.Add(String.Format("defaultshowdomainaliasmenu={0}", GlobalSettings.domainDefaultSettings.ShowDomainAliasMenu.ToString()));
                                    break;
                                case "defaultshowlistmenu":
                                    settingValues.Add(String.Format("defaultshowlistmenu={0}", GlobalSettings.domainDefaultSettings.ShowListMenu.ToString()));
                                    break;
                                case "defaultshowspammenu":
                                    settingValues.Add(String.Format("defaultshowspammenu={0}", GlobalSettings.domainDefaultSettings.ShowSpamMenu.ToString()));
                                    break;
                                case "defaultshowstatmenu":
                                    settingValues.Add(String.Format("defaultshowstatmenu={0}", GlobalSettings.domainDefaultSettings.ShowDomainReports.ToString()));
                                    break;
                                case "defaultsmtpauthenticationrequired":
                                    settingValues.Add(String.Format("defaultsmtpauthenticationrequired={0}", GlobalSettings.domainDefaultSettings.SmtpAuthenticationRequired.ToString()));
                                    break;
                                case "defaultsmtpport":
                                    settingValues.Add(String.Format("defaultsmtpport={0}", GlobalSettings.domainDefaultSettings.SmtpPort.ToString()));
                                    break;
                                case "defaultbypassforwardblacklist":
                                    settingValues.Add(String.Format("defaultbypassforwardblacklist={0}", GlobalSettings.domainDefaultSettings.BypassForwardBlackList.ToString()));
                                    break;
                                case "defaultldapport":
                                    settingValues.Add(String.Format("defaultldapport={0}", GlobalSettings.LDAPSettings.LDAP_Port.ToString()));
                                    break;
                                case "defaultldapdisallowoptout":
                                    settingValues.Add(String.Format("defaultldapdisallowoptout={0}", GlobalSettings.LDAPSettings.LDAP_DisallowOptOut.ToString()));
                                    break;
                                case "defaultsharedcalendar":
                                    settingValues.Add(String.Format("defaultsharedcalendar={0}", GlobalSettings.domainDefaultSettings.SharedCal.ToString()));
                                    break;
                                case "defaultsharedcontact":
                                    settingValues.Add(String.Format("defaultsharedcontact={0}", GlobalSettings.domainDefaultSettings.SharedContact.ToString()));
                                    break;
                                case "defaultsharedfolder":
                                    settingValues.Add(String.Format("defaultsharedfolder={0}", GlobalSettings.domainDefaultSettings.SharedFolder.ToString()));
                                    break;
                                case "defaultsharedtasks":
                                    settingValues.Add(String.Format("defaultsharedtasks={0}", GlobalSettings.domainDefaultSettings.SharedTasks.ToString()));
                                    break;
                                case "defaultsharedgal":
                                    settingValues.Add(String.Format("defaultsharedgal={0}", GlobalSettings.domainDefaultSettings.SharedGAL.ToString()));
                                    break;
                            }
                        }
                        catch 
                        {
                            // skip entries that cannot be read
                        }
                    }
                }
                catch 
                {
                    Result.ResultCode = -4;
                    Result.Message = "One or more of the settings you have specified is invalid.";
                    Result.Result = false;
                }
            }

            // Copies the collected pairs into a string[] for the SOAP response. The array is set
            // on every path, including login failure.
            Result.settingValues = (string[])settingValues.ToArray(typeof(string));
            return Result;
        }

        /// <summary>
        /// Gets the specified domain settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to retrieve settings for</param>
        /// <param name="requestedSettings">A string array of domain settings requested.  (e.g. "imapport")</param>
        /// <returns>Returns an array of Name=Value pairs where the Name is the name 
        /// of the filter setting and Value is its value</returns>
        [WebMethod(Description="Gets the settings for the specified domain.")]
        public SettingsRequestResult GetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] requestedSettings)
        {
            SettingsRequestResult Result = new SettingsRequestResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Collected setting values
            ArrayList settingValues = new ArrayList();

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    DomainSettingsData Settings = RemoteWrapper.GetDomainSettings(User, DomainName);

                    // Parse out the requested settings
                    foreach (string settingName in requestedSettings)
                    {
                        try
                        {
                            switch (settingName.Trim().ToLower())
                            {
                                case "altsmtpport":
                                    settingValues.Add(String.Format("altsmtpport={0}", Settings.altSmtpPort.ToString()));
                                    break;
                                case "catchall":
                                    // catchAll and the other string settings are formatted
                                    // directly, so a null value comes out as "catchall=".
                                    settingValues.Add(String.Format("catchall={0}", Settings.catchAll));
                                    break;
                                case "imapport":
                                    settingValues.Add(String.Format("imapport={0}", Settings.imapPort.ToString()));
                                    break;
                                case "isenabled":
                                    settingValues.Add(String.Format("isenabled={0}", Settings.isEnabled.ToString()));
                                    break;
                                case "listcommandaddress":
                                    settingValues.Add(String.Format("listcommandaddress={0}", Settings.listCommandAddress));
                                    break;
                                case "maxaliases":
                                    settingValues.Add(String.Format("maxaliases={0}", Settings.maxAliases.ToString()));
                                    break;
                                case "maxdomainaliases":
                                    settingValues.Add(String.Format("maxdomainaliases={0}", Settings.maxDomainAliases.ToString()));
                                    break;
                                case "maximusers":
                                    settingValues.Add(String.Format("maximusers={0}", Settings.maxIMUsers.ToString()));
                                    break;
                                case "maxlists":
                                    settingValues.Add(String.Format("maxlists={0}", Settings.maxLists.ToString()));
                                    break;
                                case "maxmessages":
                                    settingValues.Add(String.Format("maxmessages={0}", Settings.maxMessages.ToString()));
                                    break;
                                case "maxmessagesize":
                                    settingValues.Add(String.Format("maxmessagesize={0}", Settings.maxMessageSize.ToString()));
                                    break;
                                case "maxrecipients":
                                    settingValues.Add(String.Format("maxrecipients={0}", Settings.maxRecipients.ToString()));
                                    break;
                                case "maxsize":
                                    // maxsize is returned raw in KB, not converted to MB as
                                    // GetDomainSettings does. For example, 51200 stays 51200.
                                    settingValues.Add(String.Format("maxsize={0}", Settings.maxSize.ToString()));
                                    break;
                                case "maxusers":
                                    settingValues.Add(String.Format("maxusers={0}", Settings.maxUsers.ToString()));
                                    break;
                                case "popport":
                                    settingValues.Add(String.Format("popport={0}", Settings.popPort.ToString()));
                                    break;
                                case "requiresmtpauthentication":
                                    settingValues.Add(String.Format("requiresmtpauthentication={0}", Settings.requireSmtpAuthentication.ToString()));
                                    break;
                                case "serverip":
                                    settingValues.Add(String.Format("serverip={0}", Settings.serverIP));
                                    break;
                                case "showcontentfilteringmenu":
                                    settingValues.Add(String.Format("showcontentfilteringmenu={0}", Settings.showContentFilteringMenu.ToString()));
                                    break;
                                case "showdomainaliasmenu":
                                    settingValues.Add(String.Format("showdomainaliasmenu={0}", Settings.showDomainAliasMenu.ToString()));
                                    break;
                                case "showimmenu":
                                    settingValues.Add(String.Format("showimmenu={0}", Settings.showIMMenu.ToString()));
                                    break;
                                case "showlistmenu":
                                    settingValues.Add(String.Format("showlistmenu={0}", Settings.showListMenu.ToString()));
                                    break;
                                case "showspammenu":
                                    settingValues.Add(String.Format("showspammenu={0}", Settings.showSpamMenu.ToString()));
                                    break;
                                case "showstatsmenu":
                                    settingValues.Add(String.Format("showstatsmenu={0}", Settings.showStatsMenu.ToString()));
                                    break;
                                case "smtpport":
                                    settingValues.Add(String.Format("smtpport={0}", Settings.smtpPort.ToString()));
                                    break;
                                case "bypassforwardblacklist":
                                    settingValues.Add(String.Format("bypassforwardblacklist={0}", Settings.bypassForwardBlackList.ToString()));
                                    break;
                                case "ldapport":
                                    settingValues.Add(String.Format("ldapport={0}", Settings.LDAP_Port.ToString()));
                                    break;
                                case "ldapdisallowoptout":
                                    settingValues.Add(String.Format("ldapdisallowoptout={0}", Settings.LDAP_DisallowOptOut.ToString()));
                                    break;
                                case "sharedcalendar":
                                    settingValues.Add(String.Format("sharedcalendar={0}", Settings.sharedCalendars.ToString()));
                                    break;
                                case "sharedcontact":
                                    settingValues.Add(String.Format("sharedcontact={0}", Settings.sharedContacts.ToString()));
                                    break;
                                case "sharedfolder":
                                    settingValues.Add(String.Format("sharedfolder={0}", Settings.sharedFolders.ToString()));
                                    break;
                                case "sharedtasks":
                                    settingValues.Add(String.Format("sharedtasks={0}", Settings.sharedTasks.ToString()));
                                    break;
                                case "sharedgal":
                                    settingValues.Add(String.Format("sharedgal={0}", Settings.sharedGlobalAddressList.ToString()));
                                    break;
                            }
                        }
                        catch 
                        {
                            // skip entries that cannot be read
                        }
                    }
                }
                catch 
                {
                    Result.ResultCode = -4;
                    Result.Message = "One or more of the settings you have specified is invalid.";
                    Result.Result = false;
                }
            }

            // As in GetRequestedDomainDefaults, this is set on every path and is empty when
            // nothing could be read.
            Result.settingValues = (string[])settingValues.ToArray(typeof(string));
            return Result;
        }

        /// <summary>
        /// Updates the specified domain settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to retrieve settings for</param>
        /// <param name="newSettings">A string array of Name=Value domain settings requested.  (e.g. "imapport=143")</param>
        /// <returns></returns>
        [WebMethod(Description="Updates the settings for the specified domain.")]
        public GenericResult SetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
                return Result;
            }
            if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
                return Result;
            }

            // Grab the settings data
            DomainSettingsData Settings;
            try
            {
                // Load the current settings
                Settings = RemoteWrapper.GetDomainSettings(User, DomainName);

                // The split is limited to two parts so values may contain '='. For example,
                // "catchall=a=b" sets catchAll to "a=b".
                char[] splitter = new char[] {'='};
                foreach (string newSetting in newSettings)
                {
                    string[] splitSetting = newSetting.Split(splitter, 2);
                    // Entries without '=' are ignored. An empty value ("maxsize=") passes this
                    // check and reaches the conversion.
                    if (splitSetting.Length == 2)
                    {
                        // Each entry has its own try, so one bad value is skipped while the rest
                        // are still applied and saved. The call still reports success.
                        try
                        {
                            switch (splitSetting[0].Trim().ToLower())
                            {
                                case "altsmtpport":
                                    // Convert.ToInt32 on a non-numeric or empty string throws, so
                                    // that entry is skipped.
                                    Settings.altSmtpPort = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "catchall":
                                    Settings.catchAll = splitSetting[1].Trim();
                                    break;
                                case "imapport":
                                    Settings.imapPort = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "isenabled":
                                    // Convert.ToBoolean accepts only "true" or "false" in any
                                    // case. "1" or "yes" throws, and that entry is skipped.
                                    Settings.isEnabled = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "listcommandaddress":
                                    Settings.listCommandAddress = splitSetting[1].Trim();
                                    break;
                                case "maxaliases":
                                    Settings.maxAliases = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxdomainaliases":
                                    Settings.maxDomainAliases = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maximusers":
                                    Settings.maxIMUsers = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxlists":
                                    Settings.maxLists = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxmessages":
                                    Settings.maxMessages = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxmessagesize":
                                    Settings.maxMessageSize = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxrecipients":
                                    Settings.maxRecipients = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxsize":
                                    // maxsize is taken as KB with no conversion and no negative
                                    // check, unlike UpdateDomain's MB parameter.
                                    Settings.maxSize = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "maxusers":
                                    Settings.maxUsers = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "popport":
                                    Settings.popPort = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "requiresmtpauthentication":
                                    Settings.requireSmtpAuthentication = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "serverip":
                                    Settings.serverIP = splitSetting[1].Trim();
                                    break;
                                case "showcontentfilteringmenu":
                                    Settings.showContentFilteringMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "showdomainaliasmenu":
                                    Settings.showDomainAliasMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "showimmenu":
                                    Settings.showIMMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "showlistmenu":
                                    Settings.showListMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "showspammenu":
                                    Settings.showSpamMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "showstatsmenu":
                                    Settings.showStatsMenu = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "smtpport":
                                    Settings.smtpPort = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "bypassforwardblacklist":
                                    Settings.bypassForwardBlackList = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "ldapport":
                                    Settings.LDAP_Port = Convert.ToInt32(splitSetting[1].Trim());
                                    break;
                                case "ldapdisallowoptout":
                                    Settings.LDAP_DisallowOptOut = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "sharedcalendar":
                                    Settings.sharedCalendars = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "sharedcontact":
                                    Settings.sharedContacts = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "sharedfolder":
                                    Settings.sharedFolders = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "sharedtasks":
                                    Settings.sharedTasks = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                                case "sharedgal":
                                    Settings.sharedGlobalAddressList = Convert.ToBoolean(splitSetting[1].Trim());
                                    break;
                            }
                        }
                        catch 
                        {
                            // skip values that cannot be converted
                        }
                    }
                }
            }
            catch
            {
                Result.ResultCode = -4;
                Result.Message = "One or more of the settings you have specified is invalid.";
                Result.Result = false;
                return Result;
            }

            // Apply the settings
            try
            {
                RemoteWrapper.SetDomainSettings(User, DomainName, Settings);
            }
            catch
            {
                Result.ResultCode = -3;
                Result.Message = "Failed apply the settings for '" + DomainName + "'";
                Result.Result = false;
            }

            return Result;
        }

        #endregion

        #region Domain Delete

        /// <summary>
        /// Deletes the specified domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to delete</param>
        /// <param name="DeleteFiles">Whether to delete the domain files from disk</param>
        /// <returns></returns>
        [WebMethod(Description="Deletes the specified domain")]
        public GenericResult DeleteDomain(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Delete the domain
                try
                {
                    RemoteWrapper.DeleteDomain(User, DomainName, DeleteFiles);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to delete the domain '" + DomainName + "'";
                    Result.Result = false;
                }
            }

            // Alias cleanup runs only after the domain itself was deleted successfully.
            if (!Result.Result)
                return Result;

            // Aliases are looked up after the domain is deleted. Any failure here, including the
            // lookup itself, is ignored and the call still reports success.
            try
            {
                // Delete the domain aliases too
                DomainAliasData[] DomainAliases = RemoteWrapper.GetDomainAliases(User, DomainName);
                for (int i = 0; i < DomainAliases.Length; i++)
                {
                    RemoteWrapper.DeleteDomainAlias(User, DomainAliases[i].Name);
                }
            }
            catch
            {
                // Alias cleanup failures are ignored
            }

            return Result;
        }

        #endregion

        #region Domain Request Methods

        /// <summary>
        /// Gets a list of all domain names
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <returns></returns>
        [WebMethod(Description="Returns a list of all domain names")]
        public DomainListResult GetAllDomains(string AuthUserName, string AuthPassword)
        {
            DomainListResult Result = new DomainListResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            // Starts as an empty array so callers get an empty list rather than null, both on
            // failure and when there are no domains.
            Result.DomainNames = new string[0];

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the list of domains
                try
                {
                    DomainData [] DomainList = RemoteWrapper.ListDomains(User);

                    try
                    {
                        ArrayList DomainNames = new ArrayList();
                        foreach (DomainData Domain in DomainList)
                        {
                            DomainNames.Add(Domain.name);
                        }

                        // With no domains, the empty array set at the start is kept.
                        if (DomainNames.Count > 0)
                        {
                            Result.DomainNames = (string[])DomainNames.ToArray(typeof(string));
                        }
                    }
                    catch
                    {
                        Result.ResultCode = -3;
                        Result.Message = "Failed to intrepret the domain list.";
                        Result.Result = false;
                    }
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to retrieve the domain list.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the statistics for the given domain over the date range
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">Name of the domain to retrieve stats for</param>
        /// <param name="StartDate">Start date for the range</param>
        /// <param name="EndDate">End date for the range</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the statistics for the specified domain over the specified period of time")]
        public StatInfoResult GetDomainStatistics(string AuthUserName, string AuthPassword, string DomainName, DateTime StartDate, DateTime EndDate)
        {
            StatInfoResult Result = new StatInfoResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false && User.domain.Trim().ToLower() != DomainName.Trim().ToLower())
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the stats
                try
                {
                    StatisticData Stats = RemoteWrapper.DomainStatSearch(User, DomainName, StartDate, EndDate);
                    
                    // An inner failure (-3) means the statistics were fetched but could not be
                    // copied. An outer failure (-2) means the fetch itself failed.
                    try
                    {
                        Result.BytesReceived = Stats.BytesReceived;
                        Result.BytesSent = Stats.BytesSent;
                        Result.MessagesReceived = Stats.MessagesReceived;
                        Result.MessagesSent = Stats.MessagesSent;
                        Result.BytesSize = Stats.Size;
                    }
                    catch
                    {
                        Result.ResultCode = -3;
                        Result.Message = "Failed to intrepret the statistics.";
                        Result.Result = false;
                    }
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to retrieve the statistics for " + DomainName + ".";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the statistics of all domains during the date range
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="StartDate">Start date of the range</param>
        /// <param name="EndDate">End date of the range</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the statistics for all domains over the specified period of time")]
        public AllDomainStatResult GetAllDomainStatistics(string AuthUserName, string AuthPassword, DateTime StartDate, DateTime EndDate)
        {
            AllDomainStatResult Result = new AllDomainStatResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Ensure dates are properly ordered
                if (StartDate >= EndDate)
                {
                    DateTime tempDate = StartDate;
                    StartDate = EndDate;
                    EndDate = tempDate;
                }

                // Grab the stats
                try
                {
                    StringBuilder failedDomains = new System.Text.StringBuilder();
                    DomainData[] domains = RemoteWrapper.ListDomains(User);

                    // The array has one slot per domain. A domain whose statistics fail keeps a
                    // default entry, with a null DomainName and zero counts, at its index. Its
                    // name is listed in Message instead.
                    DomainStatInfo[] AllStats = new DomainStatInfo[domains.Length];
                    for(int i = 0; i < domains.Length; i++)
                    {
                        try
                        {
                            DomainStatInfo domainInfo = new DomainStatInfo();
                            domainInfo.DomainName = domains[i].name;

                            StatisticData Stats = RemoteWrapper.DomainStatSearch(User, domains[i].name, StartDate, EndDate);
                            domainInfo.BytesReceived = Stats.BytesReceived;
                            domainInfo.BytesSent = Stats.BytesSent;
                            domainInfo.BytesSize = Stats.Size;
                            domainInfo.MessagesReceived = Stats.MessagesReceived;
                            domainInfo.MessagesSent = Stats.MessagesSent;
                            AllStats[i] = domainInfo;
                        }
                        catch
                        {
                            // Builds a comma-separated list, e.g. "a.com, b.com", with no leading
                            // separator.
                            if (failedDomains.Length > 0)
                                failedDomains.Append(", ");
                            failedDomains.Append(domains[i].name);
                        }
                    }

                    // Partial failure still returns Stats for every domain, but Result is false
                    // and ResultCode is -3.
                    if (failedDomains.Length > 0)
                    {
                        Result.ResultCode = -3;
                        Result.Message = "Some domains failed:\r\n" + failedDomains.ToString();
                        Result.Result = false;
                    }
                    
                    Result.Stats = AllStats;
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to retreive the domain list";
                    Result.Result = false;
                }
            }

            return Result;
        }

        #endregion

        #region Primary Domain Admin Methods

        /// <summary>
        /// Gets the primary domain admin of the specified domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">The name of the domain to retrieve the primary admin for.</param>
        /// <returns></returns>
        [WebMethod(Description="Gets the primary domain admin of the specified domain")]
        public PrimaryDomainAdminResult GetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName)
        {
            PrimaryDomainAdminResult Result = new PrimaryDomainAdminResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            // An empty string is returned instead of null when no admin is found or the call
            // fails.
            Result.PrimaryAdmin = "";

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false && User.domain.Trim().ToLower() != DomainName.Trim().ToLower())
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the primary admin
                try
                {
                    UserData primAdmin = RemoteWrapper.GetPrimaryDomainAdmin(User, DomainName);
                    Result.PrimaryAdmin = primAdmin.userName;
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the primary admin.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Sets the specified user to be the primary domain admin of the specified domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="DomainName">The name of the domain to assign the primary admin to</param>
        /// <param name="AdminUserName">The user name of the user to set as the primary admin</param>
        /// <returns></returns>
        [WebMethod(Description="Sets the specified user to be the primary domain admin of the specified domain")]
        public GenericResult SetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;

            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false && User.domain.Trim().ToLower() != DomainName.Trim().ToLower())
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Set the primary admin
                try
                {
                    RemoteWrapper.SetPrimaryDomainAdmin(User, DomainName, AdminUserName);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to set the primary admin.";
                    Result.Result = false;
                }
            }

            return Result;
        }
        #endregion
        #region Domain Get Settings

        /// <summary>
        /// Gets the defaults settings for a domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the default domain settings in a DomainSettingsResult object")]
        public DomainSettingsResult GetDomainDefaults(string AuthUserName, string AuthPassword)
        {
            DomainSettingsResult Result = new DomainSettingsResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    GlobalMailSettingsData Settings = RemoteWrapper.GetGlobalMailSettings(User);

                    // Apply the settings
                    Result.Path = Settings.PathSettings.rootMailPath;
                    Result.ImapPort = Settings.domainDefaultSettings.ImapPort;
                    Result.PopPort = Settings.domainDefaultSettings.PopPort;
                    Result.SmtpPort = Settings.domainDefaultSettings.SmtpPort;
                    Result.MaxAliases = Settings.domainDefaultSettings.MaxAliases;
                    // Integer division truncates: 1536 KB gives 1 MB, and anything under 1024 KB
                    // gives 0.
                    Result.MaxDomainSizeInMB = Settings.domainDefaultSettings.MaxDomainSize / 1024; // Converts domain size from KB to MB
                    Result.MaxDomainUsers = Settings.domainDefaultSettings.MaxUsers;
                    Result.MaxMailboxSizeInMB = Settings.domainDefaultSettings.MaxMailboxSize / 1024; // Converts mailbox size from KB to MB
                    Result.MaxMessageSize = Settings.domainDefaultSettings.MaxMessageSize;
                    Result.MaxRecipients = Settings.domainDefaultSettings.MaxRecipients;
                    Result.ShowContentFilteringMenu = Settings.domainDefaultSettings.ShowContentFilteringMenu;
                    Result.ShowSpamMenu = Settings.domainDefaultSettings.ShowSpamMenu;
                    Result.ShowStatsMenu = Settings.domainDefaultSettings.ShowDomainReports;
                    Result.RequireSmtpAuthentication = Settings.domainDefaultSettings.SmtpAuthenticationRequired;
                    Result.ShowDomainAliasMenu = Settings.domainDefaultSettings.ShowDomainAliasMenu;
                    Result.MaxDomainAliases = Settings.domainDefaultSettings.MaxDomainAliases;
                    Result.MaxLists = Settings.domainDefaultSettings.MaxLists;
                    Result.ShowListMenu = Settings.domainDefaultSettings.ShowListMenu;
                    // This value is fixed and is not read from the global settings.
                    Result.ListCommandAddress = "stList";
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the default domain settings.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Disables the given domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="domainName">The domain name</param>
        /// <returns></returns>
        [WebMethod(Description="Disable the given domain")]
        public GenericResult DisableDomain(string AuthUserName, string AuthPassword, string domainName)
        {
            // Disable and Enable share one implementation that differs only in the flag written.
            return EnableDisableDomain(AuthUserName, AuthPassword, domainName, false);
        }

        /// <summary>
        /// Enabled the given domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="domainName">The domain name</param>
        /// <returns></returns>
        [WebMethod(Description="Enable the given domain")]
        public GenericResult EnableDomain(string AuthUserName, string AuthPassword, string domainName)
        {
            return EnableDisableDomain(AuthUserName, AuthPassword, domainName, true);
        }

        /// <summary>
        /// Changes the domain state
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="domainName">The domain to change the state for</param>
        /// <param name="enable">Whether to enabled/disnable the domain</param>
        /// <returns></returns>
        private GenericResult EnableDisableDomain(string AuthUserName, string AuthPassword, string domainName, bool enable)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Read-modify-write of the full settings. Only isEnabled changes; all other
                    // stored fields are written back as read.
                    DomainSettingsData dSettings = RemoteWrapper.GetDomainSettings(User, domainName);
                    dSettings.isEnabled = enable;
                    RemoteWrapper.SetDomainSettings(User, domainName, dSettings);
                }
                catch(Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = string.Format("Failed to {0} the domain '{1}'.", (enable ? "enable":"disable"), domainName);
                    Result.Result = false;
                }
            }
            return Result;
        }

        /// <summary>
        /// Gets the settings for a domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="domainName">The domain name</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the default domain settings in a DomainSettingsResult object")]
        public DomainInfoResult GetDomainInfo(string AuthUserName, string AuthPassword, string domainName)
        {
            DomainInfoResult Result = new DomainInfoResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false && User.domain.Trim().ToLower() != domainName.Trim().ToLower())
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    DomainData Settings = RemoteWrapper.GetDomain(User, domainName);
                    Result.Path = Settings.path;
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the domain information.";
                    Result.Result = false;
                }
            }
            return Result;
        }

        /// <summary>
        /// Gets the settings for a domain
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="domainName">The domain name</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the default domain settings in a DomainSettingsResult object")]
        public DomainSettingsResult GetDomainSettings(string AuthUserName, string AuthPassword, string domainName)
        {
            DomainSettingsResult Result = new DomainSettingsResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false && User.domain.Trim().ToLower() != domainName.Trim().ToLower())
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    DomainSettingsData Settings = RemoteWrapper.GetDomainSettings(User, domainName);

                    // Apply the settings
                    Result.Path = RemoteWrapper.GetDomain(User, domainName).path;
                    Result.ServerIP = Settings.serverIP;
                    Result.ImapPort = Settings.imapPort;
                    Result.PopPort = Settings.popPort;
                    Result.SmtpPort = Settings.smtpPort;
                    Result.MaxAliases = Settings.maxAliases;
                    // Truncating KB to MB conversion: 51200 KB gives 50 MB, and 1500 KB gives 1
                    // MB.
                    Result.MaxDomainSizeInMB = Settings.maxSize / 1024; // Converts domain size from KB to MB
                    Result.MaxDomainUsers = Settings.maxUsers;
                    Result.MaxMailboxSizeInMB = Settings.maxMailboxSize / 1024; // Converts mailbox size from KB to MB
                    Result.MaxMessageSize = Settings.maxMessageSize;
                    Result.MaxRecipients = Settings.maxRecipients;
                    Result.ShowContentFilteringMenu = Settings.showContentFilteringMenu;
                    Result.ShowSpamMenu = Settings.showSpamMenu;
                    Result.ShowStatsMenu = Settings.showStatsMenu;
                    Result.RequireSmtpAuthentication = Settings.requireSmtpAuthentication;
                    Result.ShowDomainAliasMenu = Settings.showDomainAliasMenu;
                    Result.MaxDomainAliases = Settings.maxDomainAliases;
                    Result.ShowListMenu = Settings.showListMenu;
                    Result.MaxLists = Settings.maxLists;
                    Result.ListCommandAddress = Settings.listCommandAddress;
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the domain settings.";
                    Result.Result = false;
                }
            }

            return Result;
        }
        #endregion

        #region Domain Forward Functions

        /// <summary>
        /// Gets the domain forwarding settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="includeDomains">Whether to include the domain lists in result</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the domain forwarding info in a DomainForwardInfoResult object")]
        public DomainForwardInfoResult GetDomainForwarding(string AuthUserName, string AuthPassword, bool includeDomains)
        {
            DomainForwardInfoResult Result = new DomainForwardInfoResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    DomainForwardingData Settings = RemoteWrapper.GetDomainForwarding(User, includeDomains);

                    // Apply the settings
                    Result.blocks = new DomainForwardBlockInfo[Settings.blocks.Length];
                    for (int i = 0; i < Settings.blocks.Length; i++)
                    {
                        Result.blocks[i] = new DomainForwardBlockInfo();
                        Result.blocks[i].blockID = Settings.blocks[i].blockID;
                        Result.blocks[i].targetAddress = Settings.blocks[i].targetAddress;
                        Result.blocks[i].domains = Settings.blocks[i].domains;
                    }
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the domain forwarding information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the domain forwarding block settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="blockID">The id of the domain forwarding block to query</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the domain forwarding block settings in a DomainForwardBlockInfoResult object")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID)
        {
            DomainForwardBlockInfoResult Result = new DomainForwardBlockInfoResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    DomainForwardingBlockData Settings = RemoteWrapper.GetDomainForwardingBlock(User, blockID);

                    // Apply the settings
                    Result.domainForwardBlock.blockID = Settings.blockID;
                    Result.domainForwardBlock.targetAddress = Settings.targetAddress;
                    Result.domainForwardBlock.domains = Settings.domains;
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the domain forwarding block based on the target address
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="targetAddress">The target address of the the block</param>
        /// <returns></returns>
        [WebMethod(Description="Returns the domain forwarding block settings in a DomainForwardBlockInfoResult object")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress)
        {
            DomainForwardBlockInfoResult Result = new DomainForwardBlockInfoResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                // Grab the settings data
                try
                {
                    // Load the current settings
                    DomainForwardingData forwardInfo = RemoteWrapper.GetDomainForwarding(User, false);
                    int blockID = -1;
                    // Matching ignores case and surrounding whitespace. The first block that
                    // matches wins.
                    targetAddress = targetAddress.Trim().ToLower();

                    // Grab the block id
                    foreach (DomainForwardingBlockData forwardBlock in forwardInfo.blocks)
                    {
                        if (forwardBlock.targetAddress.Trim().ToLower() == targetAddress)
                        {
                            blockID = forwardBlock.blockID;
                            break;
                        }
                    }

                    // Get the block information
                    if (blockID != -1)
                    {
                        DomainForwardingBlockData Settings = RemoteWrapper.GetDomainForwardingBlock(User, blockID);

                        // Apply the settings
                        Result.domainForwardBlock.blockID = Settings.blockID;
                        Result.domainForwardBlock.targetAddress = Settings.targetAddress;
                        Result.domainForwardBlock.domains = Settings.domains;
                    }
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to get the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }


        /// <summary>
        /// Updates the domain forwarding block settings
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="blockID">The id of the domain forwarding block to change</param>
        /// <param name="targetAddress">The new target address for the block</param>
        /// <param name="domains">The new domains for the block</param>
        /// <returns></returns>
        [WebMethod(Description="Updates the target address and domains in a domain forwarding block")]
        public GenericResult SetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    // Update the block information
                    RemoteWrapper.SetDomainForwardingBlock(User, blockID, targetAddress, domains);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to set the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Updates the domain forwarding block by target address lookup
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="targetAddress">The target address to search by and change</param>
        /// <param name="domains">The new domains for the block</param>
        /// <returns></returns>
        [WebMethod(Description="Updates the target address and domains in a domain forwarding block")]
        public GenericResult SetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, string[] domains)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    // Grab the block ID
                    DomainForwardingData forwardInfo = RemoteWrapper.GetDomainForwarding(User, false);
                    int blockID = -1;
                    // The parameter is normalised here, so the trimmed, lower-cased address is
                    // what SetDomainForwardingBlock stores as the block's target.
                    targetAddress = targetAddress.Trim().ToLower();


                    // Grab the block ID
                    foreach (DomainForwardingBlockData forwardBlock in forwardInfo.blocks)
                    {
                        if (forwardBlock.targetAddress.Trim().ToLower() == targetAddress)
                        {
                            blockID = forwardBlock.blockID;
                            break;
                        }
                    }

                    // Update the block information if possible
                    if (blockID != -1)
                        RemoteWrapper.SetDomainForwardingBlock(User, blockID, targetAddress, domains);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to set the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Adds a new domain forwarding block
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="targetAddress">The target address for the block</param>
        /// <param name="domains">The domains to be included in the block</param>
        /// <returns></returns>
        [WebMethod(Description="Adds a domain forwarding block")]
        public GenericResult AddDomainForwardingBlock(string AuthUserName, string AuthPassword, string targetAddress, string[] domains)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    RemoteWrapper.AddDomainForwardingBlock(User, targetAddress, domains);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to set the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Deletes the given domain forward block
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="blockID">The domain forwarding block ID</param>
        /// <returns></returns>
        [WebMethod(Description="Deletes a domain forwarding block")]
        public GenericResult DeleteDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    // Delete the block information
                    RemoteWrapper.DeleteDomainForwardingBlock(User, blockID);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to delete the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Deletes the given domain forward block by target address
        /// </summary>
        /// <param name="AuthUserName">Login email address for the system administrator</param>
        /// <param name="AuthPassword">Password for the system administrator</param>
        /// <param name="targetAddress">The domain target address</param>
        /// <returns></returns>
        [WebMethod(Description="Deletes a domain forwarding block")]
        public GenericResult DeleteDomainForwardBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress)
        {
            GenericResult Result = new GenericResult();
            Result.Message = "";
            Result.ResultCode = 0;
            Result.Result = true;
            
            // Log into ZallaLio server
            UserData User = RemoteWrapper.Login(AuthUserName, AuthPassword);

            // Verify login
            if (User == UserData.Empty)
            {
                Result.ResultCode = -1;
                Result.Message = "Failed to log in.";
                Result.Result = false;
            }
            else if (User.securityFlags.IsSystemAdmin == false)
            {
                Result.ResultCode = -20;
                Result.Message = "Invalid Permissions.";
                Result.Result = false;
            }
            else
            {
                try
                {
                    // Grab the block ID
                    DomainForwardingData forwardInfo = RemoteWrapper.GetDomainForwarding(User, false);
                    int blockID = -1;
                    // Same matching as the other lookups: case-insensitive and trimmed, first
                    // match wins.
                    targetAddress = targetAddress.Trim().ToLower();

                    // Grab the block ID
                    foreach (DomainForwardingBlockData forwardBlock in forwardInfo.blocks)
                    {
                        if (forwardBlock.targetAddress.Trim().ToLower() == targetAddress)
                        {
                            blockID = forwardBlock.blockID;
                            break;
                        }
                    }

                    // Delete the block information if possible
                    if (blockID != -1)
                        RemoteWrapper.DeleteDomainForwardingBlock(User, blockID);
                }
                catch (Exception)
                {
                    Result.ResultCode = -2;
                    Result.Message = "Failed to delete the domain forwarding block information.";
                    Result.Result = false;
                }
            }

            return Result;
        }

        #endregion
    }
}
