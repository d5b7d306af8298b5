using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using RenbeRix.HelperClasses;

namespace RenbeRix.WebServices
{
    /// <summary>
    /// Web Service to perform administration of aliases.
    /// </summary>
	public class svcAliasAdmin : System.Web.Services.WebService
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public svcAliasAdmin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">parameter</param>
        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		#region Web Service
        /// <summary>
        /// Creates a single alias
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the alias</param>
        /// <param name="AliasName">Name of the alias you wish to add</param>
        /// <param name="Addresses">Addresses of alias users</param>
        /// <returns>Result of the call including status</returns>
		[WebMethod(Description = "Creates a new alias and adds it to the specified domain")]
		public GenericResult AddAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName, string[] Addresses)
		{
            AliasName = AliasName.Split('@')[0];

            GenericResult result; result.Message = ""; result.ResultCode = 0; result.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);
            // Every method returns -1 for a failed login and -20 for insufficient permissions.
            // Result is true only when ResultCode is 0.
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
		        try
		        {
                    //make a 'cleansed' list of addresses passed in
                    ArrayList addList = new ArrayList(Addresses.Length);
                    // Empty or malformed addresses are dropped silently rather than failing the
                    // call, so the alias may be created with fewer addresses than were sent, or
                    // with none. A null Addresses array throws and returns -2.
                    foreach (string address in Addresses)
                    {
                        if (address.Length > 0 && EvbeDex.Common.Parser.VerifyEmail(address))
                            addList.Add(address);
                    }


                    ZallaLio.RemoteInterface.DataClasses.AliasData alias = new ZallaLio.RemoteInterface.DataClasses.AliasData(AliasName, (string[])addList.ToArray(typeof(string)), false);
                    RemoteWrapper.AddAlias(userData, DomainName, alias);
		        }
                catch (ZallaLio.Config.Exceptions.DomainLimitExceededException)
                {
                    result.ResultCode = -3;
                    result.Message = string.Format("Failed to add the alias {0}. The maximum number of aliases for the domain has been reached.", AliasName);
                    result.Result = false;
                }
                catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
                {
                    result.ResultCode = -4;
                    result.Message = string.Format("Failed to add the alias {0}. That name is already being used.", AliasName);
                    result.Result = false;
                }
		        catch(Exception)
		        {
                    result.ResultCode = -2;
                    result.Message = "Failed to add the alias '" + AliasName + "'";
			        result.Result = false;
		        }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

			return result;
		}
        /// <summary>
        /// Sets the specified alias to be the catch-all
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the alias</param>
        /// <param name="AliasName">Name of the alias you wish to set to the catch-all</param>
        /// <returns>Result of the call including status</returns>
        [WebMethod(Description = "Sets the specified alias to be the catch-all, or clears the catch-all if a blank alias name is provided.")]
        public GenericResult SetCatchAll(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            // Unlike the other methods, a null AliasName is accepted here. It becomes empty, which
            // clears the catch-all, as stated in the description.
            AliasName = AliasName ?? string.Empty;
            AliasName = AliasName.Split('@')[0];

            GenericResult result; result.Message = ""; result.ResultCode = 0; result.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
                try
                {
                    RemoteWrapper.SetCatchAll(userData, DomainName, AliasName);
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the alias '" + AliasName + "' as catch-all.";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Updates the alias specified
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the alias</param>
        /// <param name="AliasName">Name of the alias you wish to update</param>
        /// <param name="Addresses">Addresses of alias users</param>
        /// <returns>Result of the call including status</returns>
        [WebMethod(Description = "Updates the specified alias")]
        public GenericResult UpdateAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName, string[] Addresses)
        {
            AliasName = AliasName.Split('@')[0];

            GenericResult result; result.Message = ""; result.ResultCode = 0; result.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
                try
                {
                    //make a 'cleansed' list of addresses passed in
                    ArrayList addList = new ArrayList(Addresses.Length);
                    // Filtered the same way as in AddAlias, so an update replaces the alias's
                    // addresses with only the valid ones that were sent.
                    foreach (string address in Addresses)
                    {
                        if (address.Length > 0 && EvbeDex.Common.Parser.VerifyEmail(address))
                            addList.Add(address);
                    }

                    ZallaLio.RemoteInterface.DataClasses.AliasData alias = new ZallaLio.RemoteInterface.DataClasses.AliasData(AliasName, (string[])addList.ToArray(typeof(string)), false);
                    RemoteWrapper.UpdateAlias(userData, DomainName, alias);
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to update the alias '" + AliasName + "'";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

            return result;
        }
        
        /// <summary>
        /// Deletes the specified alias
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the alias</param>
        /// <param name="AliasName">Name of the alias you wish to delete</param>
        /// <returns>Result of the call including status</returns>
        [WebMethod(Description = "Deletes the specified alias")]
        public GenericResult DeleteAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            AliasName = AliasName.Split('@')[0];

            GenericResult result; result.Message = ""; result.ResultCode = 0; result.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
                try
                {
                    RemoteWrapper.DeleteAlias(userData, DomainName, AliasName);
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to delete the alias '" + AliasName + "'";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Retrieves the specified alias.
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the alias</param>
        /// <param name="AliasName">Name of the alias you wish to retrieve</param>
        /// <returns>Result of the call including status and alias information</returns>
        [WebMethod(Description = "Returns the specified alias")]
        public AliasInfoResult GetAlias(string AuthUserName, string AuthPassword, string DomainName, string AliasName)
        {
            AliasName = AliasName.Split('@')[0];

            // default() is needed so AliasInfo is assigned on failure paths; on failure it stays
            // empty, with null fields.
            AliasInfoResult result = default(AliasInfoResult); result.Message = ""; result.ResultCode = 0; result.Result = true;
            ZallaLio.RemoteInterface.DataClasses.UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
                try
                {
                    ZallaLio.RemoteInterface.DataClasses.AliasData aliasData = RemoteWrapper.GetAlias(userData, DomainName, AliasName);

                    AliasInfo aliasInfo = new AliasInfo(); 
                    // The alias's targets are returned as they are stored.
                    aliasInfo.Addresses = aliasData.aliasTargetList; 
                    aliasInfo.Name = aliasData.name;
                    result.AliasInfo = aliasInfo;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to retrieve the alias '" + AliasName + "'";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

            return result;
        }
        /// <summary>
        /// Retrieves all aliases for the specified domain.  It does not return aliases of aliases.
        /// </summary>
        /// <param name="AuthUserName">Username of the authenticating user</param>
        /// <param name="AuthPassword">Password of the authenticating user</param>
        /// <param name="DomainName">Domain containing the aliases</param>
        /// <returns>Result of the call including status and alias information</returns>
        [WebMethod(Description = "Returns all aliases that belong to the specified domain")]
        public AliasInfoListResult GetAliases(string AuthUserName, string AuthPassword, string DomainName)
        {
            AliasInfoListResult result = default(AliasInfoListResult); result.Message = ""; result.ResultCode = 0; result.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData userData =RemoteWrapper.Login(AuthUserName, AuthPassword);
            if (userData == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && (userData.domain.ToLower() == DomainName.ToLower())))
            {
                try
                {
                    // One GetAlias call per listed alias; if any of them throws, the whole call
                    // returns -2 with no partial list.
                    string[] aliases = RemoteWrapper.ListAliases(userData, DomainName);

                    //loop through aliases
                    if (aliases.Length > 0)
                    {
                        ArrayList aliasInfoList = new ArrayList();
                        foreach (string alias in aliases)
                        {
                            ZallaLio.RemoteInterface.DataClasses.AliasData aliasData = RemoteWrapper.GetAlias(userData, DomainName, alias);

                            // A struct local with both fields assigned before use, so no new() is
                            // needed.
                            AliasInfo aliasInfo;
                            aliasInfo.Addresses = aliasData.aliasTargetList;
                            aliasInfo.Name = aliasData.name;
                            aliasInfoList.Add(aliasInfo);
                        }
                        // ToArray needs a concrete element type; the first entry's type is
                        // AliasInfo.
                        result.AliasInfos = (AliasInfo[])aliasInfoList.ToArray(aliasInfoList[0].GetType());
                    }
                    else
                    {
                        // An empty domain returns an empty array, not null, when the call
                        // succeeds.
                        result.AliasInfos = new AliasInfo[0];
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to retrieve the aliases for '" + DomainName + "'";
                    result.Result = false;
                }
            }
            else
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Serialized in SOAP responses; renaming fields changes the service contract.
        /// </summary>
        public struct AliasInfo
        {
            public string Name;
            public string[] Addresses;
        }
        public struct AliasInfoListResult
        {
            /// <summary>Indicates if the webservice call was successful</summary>
            public bool Result;
            /// <summary>Resultcode of the webservice call, -1 is user error, -2 is an exception occurred</summary>
            public int ResultCode;
            /// <summary>Additional information if the call fails</summary>
            public string Message;
            /// <summary>Currently returned aliases (not recursive, so there will be no aliases in any aliaslist)</summary>
            public AliasInfo[] AliasInfos;
        }
        public struct AliasInfoResult
        {
            /// <summary>Indicates if the webservice call was successful</summary>
            public bool Result;
            /// <summary>Resultcode of the webservice call, -1 is user error, -2 is an exception occurred</summary>
            public int ResultCode;
            /// <summary>Additional information if the call fails</summary>
            public string Message;
            /// <summary>Currently returned alias (not recursive, so there will be no aliases in the aliaslist)</summary>
            public AliasInfo AliasInfo;
        }
        /// <summary>
        /// The codes returned are 0, -1, -2, -3 (AddAlias only), -4 (AddAlias only) and -20, the
        /// last meaning insufficient permissions.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>Indicates if the webservice call was successful</summary>
            public bool Result;
            /// <summary>Resultcode of the webservice call, -1 is user error, -2 is an exception occurred</summary>
            public int ResultCode;
            /// <summary>Additional information if the call fails</summary>
            public string Message;
        }
		#endregion
	}
}
