/*
 * Exposes SOAP web methods that add, delete and list the domain aliases of a mail domain. Each
 * method logs in through RemoteWrapper.Login and tells a throttled login (null, code -20) apart
 * from bad credentials (UserData.Empty, code -1). It then requires a system administrator, or for
 * most methods a domain administrator of the named domain, before calling RemoteWrapper. Each
 * result starts as success (Result true, code 0) and is overwritten only on failure. Exceptions
 * from the add, delete and list calls are turned into a negative code and message. Two private
 * helpers format a logging line from a method and its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Services;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    /// <summary>
    /// This web service handles all functions dealing with domain aliases.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/", Description = "This web service handles all functions dealing with domain aliases.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcDomainAliasAdmin : WebService
    {
        /// <summary>
        /// Produces "TypeName - MethodName: (args)". For example, the method AddDomainAlias with
        /// arguments ["a","b"] gives "svcDomainAliasAdmin - AddDomainAlias: (a, b, )". GetType() is
        /// the runtime type, so a derived class would show its own name. When method is null the
        /// arguments are still formatted but the result is an empty string.
        /// </summary>
        private string CreateLogString(MethodBase method, List<string> arguments)
        {
            string argString = ListToString(arguments.ToArray());

            if (method != null)
            {
                return GetType().Name + " - " + method.Name + ": " + argString;
            }
            return "";
        }

        /// <summary>
        /// Every item, the last one included, is followed by ", ". An empty array gives "()" and a
        /// null array gives "".
        /// </summary>
        private string ListToString(string[] items)
        {
            if (items != null)
            {
                StringBuilder sb = new StringBuilder("(");
                foreach (string item in items)
                {
                    sb.Append(item + ", ");
                }
                sb.Append(")");
                return sb.ToString();
            }
            return "";
        }

        #region Structures
        /// <summary>
        /// This is a separate type from the identically shaped GenericResult nested in
        /// svcDomainAdmin, so the two cannot be assigned to each other.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// DomainAliasNames stays null on every failure path and is set only after a successful
        /// lookup.
        /// </summary>
        public struct DomainAliasInfoListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WebServiceDescription("A list of domain names.")]
            public string[] DomainAliasNames;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Creates a new domain alias and adds it to the specified domain.  This
        /// function bypasses the MX check that ensures that the proper DNS entries have
        /// been setup.  This function can not be called by domain administrators to avoid a domain such
        /// as gmail.com being added as an alias.
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <param name="DomainAliasName">The name of the domain alias to create.</param>
        [WebMethod(Description = "Creates a new domain alias and adds it to the specified domain.  This function bypasses the MX check that ensures that the proper DNS entries have been setup.  This function can not be called by domain administrators to avoid a domain such as gmail.com being added as an alias.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("DomainAliasName", "The name of the domain alias to create.")]
        public GenericResult AddDomainAliasWithoutMxCheck(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
        {
            // The struct local is declared without an initializer, so C# definite assignment
            // requires all three fields to be assigned before it is returned. The three lines
            // below do that and set the success defaults that later branches overwrite.
            GenericResult result;
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Attempt to log in
            UserData UserInfo = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Login returns null when attempts are throttled and UserData.Empty for bad
            // credentials. These map to -20 and -1, so -20 is shared with the permission failure
            // below.
            if (UserInfo == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (UserInfo == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
            {
                // The alias is checked by putting a fixed local part in front of it and validating
                // the result as an email address, so it must be a valid domain part. This runs
                // before the permission test, so a non-administrator who sends an invalid alias
                // gets -6 rather than -20.
                result.ResultCode = -6;
                result.Message = "Invalid domain alias name.";
                result.Result = false;
            }
            else
            {
                // Only system administrators pass here. A domain administrator is rejected even
                // for their own domain, with a message that differs from AddDomainAlias.
                if (UserInfo.SecurityFlags.IsSystemAdmin)
                {
                    try
                    {
                        // The only difference from the call in AddDomainAlias is the extra false
                        // argument.
                        RemoteWrapper.AddDomainAlias(UserInfo, DomainAliasName, DomainName, false);
                    }
                    catch (DomainLimitExceededException)
                    {
                        result.ResultCode = -2;
                        result.Message = "Domain limit exceeded.";
                        result.Result = false;
                    }
                    catch (Exception ex)
                    {
                        // Failures are classified by substrings of the exception text, and the
                        // original message is then discarded. " already " is tested first, so a
                        // message containing both phrases yields -3. Any other text, and any
                        // exception other than DomainLimitExceededException, yields -5.
                        if (ex.Message.IndexOfInvariant(" already ") > -1)
                        {
                            result.ResultCode = -3;
                            result.Message = "That domain name is already taken.";
                            result.Result = false;
                        }
                        else if (ex.Message.IndexOfInvariant("mx record") > -1)
                        {
                            result.ResultCode = -4;
                            result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
                            result.Result = false;
                        }
                        else
                        {
                            result.ResultCode = -5;
                            result.Message = "Failed to add the domain alias.";
                            result.Result = false;
                        }
                    }
                }
                else
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions. Must have system administrator functions to test this function.";
                    result.Result = false;
                }
            }
            // On success the caller receives Result true, code 0 and an empty message.
            return result;
        }

        /// <summary>
        /// Creates a new domain alias and adds it to the specified domain.
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <param name="DomainAliasName">The name of the domain alias to create.</param>
        [WebMethod(Description = "Creates a new domain alias and adds it to the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("DomainAliasName", "The name of the domain alias to create.")]
        public GenericResult AddDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
        {
            // Starts from the same success defaults as AddDomainAliasWithoutMxCheck, which is
            // needed for definite assignment of the struct.
            GenericResult result;
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Attempt to log in
            UserData UserInfo = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (UserInfo == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (UserInfo == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!Parser.VerifyEmail("bob@" + DomainAliasName))
            {
                result.ResultCode = -6;
                result.Message = "Invalid domain alias name.";
                result.Result = false;
            }
            else
            {
                // A domain administrator passes only when their own Domain matches DomainName. For
                // example, the administrator of example.com asking to add an alias to other.com
                // gets -20 "Invalid Permissions.".
                if (UserInfo.SecurityFlags.IsSystemAdmin || (UserInfo.SecurityFlags.IsDomainAdmin == true && UserInfo.Domain.EqualsInvariant(DomainName)))
                {
                    try
                    {
                        // This is the three-argument overload, so whatever the remote side does by
                        // default applies here.
                        RemoteWrapper.AddDomainAlias(UserInfo, DomainAliasName, DomainName);
                    }
                    catch (DomainLimitExceededException)
                    {
                        result.ResultCode = -2;
                        result.Message = "Domain limit exceeded.";
                        result.Result = false;
                    }
                    catch (Exception ex)
                    {
                        // Uses the same substring mapping and precedence as
                        // AddDomainAliasWithoutMxCheck: " already " gives -3, "mx record" gives -4
                        // and anything else gives -5.
                        if (ex.Message.IndexOfInvariant(" already ") > -1)
                        {
                            result.ResultCode = -3;
                            result.Message = "That domain name is already taken.";
                            result.Result = false;
                        }
                        else if (ex.Message.IndexOfInvariant("mx record") > -1)
                        {
                            result.ResultCode = -4;
                            result.Message = "The MX record for the domain alias you attempted to create does not point to this machine.  You will need to update the MX record in DNS before you can create this domain alias.";
                            result.Result = false;
                        }
                        else
                        {
                            result.ResultCode = -5;
                            result.Message = "Failed to add the domain alias.";
                            result.Result = false;
                        }
                    }
                }
                else
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                }
            }

            // Codes -1, -2, -3, -4, -5, -6 and -20 can all come back from this method, each with
            // Result false.
            return result;
        }

        /// <summary>
        /// Deletes the specified domain alias from ZallaLio.
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <param name="DomainAliasName">The name of the domain alias to remove.</param>
        [WebMethod(Description = "Deletes the specified domain alias from ZallaLio.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("DomainAliasName", "The name of the domain alias to remove.")]
        public GenericResult DeleteDomainAlias(string AuthUserName, string AuthPassword, string DomainName, string DomainAliasName)
        {
            // The name is normalized before login so the membership check and the delete call both
            // use it. For example, " Alias.COM " becomes "alias.com".
            DomainAliasName = DomainAliasName.Trim().ToLowerInvariant();

            GenericResult result;
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Attempt to log in
            UserData UserInfo = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (UserInfo == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (UserInfo == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                // This is the same permission rule as AddDomainAlias, applied to the DomainName
                // the caller supplied.
                if (UserInfo.SecurityFlags.IsSystemAdmin || (UserInfo.SecurityFlags.IsDomainAdmin == true && UserInfo.Domain.EqualsInvariant(DomainName)))
                {
                    // The delete call takes only the alias name, so this scan is what ties the
                    // alias to DomainName. Without it, the permission check on DomainName would
                    // not limit which domain's alias gets removed. This lookup sits outside the
                    // try block below.
                    DomainAliasData[] domainAliases = RemoteWrapper.GetDomainAliases(UserInfo, DomainName);
                    var found = false;
                    foreach (var alias in domainAliases)
                    {
                        if (alias.Name.EqualsInvariant(DomainAliasName))
                        {
                            found = true;
                            break;
                        }
                    }

                    // Here -3 means the alias was not found, whereas in the add methods -3 means
                    // the name is already taken.
                    if (!found)
                    {
                        result.ResultCode = -3;
                        result.Message = "The specified domain alias was not found in the specified domain.";
                        result.Result = false;
                    }
                    else
                    {
                        try
                        {
                            RemoteWrapper.DeleteDomainAlias(UserInfo, DomainAliasName);
                        }
                        catch (Exception ex)
                        {
                            result.ResultCode = -2;
                            // Unlike the add methods, the exception text is passed back to the
                            // caller inside the message.
                            result.Message = "Failed to delete the domain alias '" + DomainAliasName + "' (" + ex.Message + ")";
                            result.Result = false;
                        }
                    }
                }
                else
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                }
            }

            // Result stays true only if the alias was found and the delete call did not throw.
            return result;
        }

        /// <summary>
        /// Returns all domain aliases that point to the specified domain.
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <param name="DomainName">The name of the domain.</param>
        [WebMethod(Description = "Returns all domain aliases that point to the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public DomainAliasInfoListResult GetAliases(string AuthUserName, string AuthPassword, string DomainName)
        {
            // default() is used because DomainAliasNames is not assigned on the failure paths, and
            // a struct local with an unassigned field cannot be returned.
            DomainAliasInfoListResult result = default(DomainAliasInfoListResult);
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Attempt to log in
            UserData UserInfo = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (UserInfo == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (UserInfo == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else
            {
                // This is the same administrator check as in the other methods, so a domain
                // administrator can list only their own domain's aliases.
                if (UserInfo.SecurityFlags.IsSystemAdmin || (UserInfo.SecurityFlags.IsDomainAdmin == true && UserInfo.Domain.EqualsInvariant(DomainName)))
                {
                    try
                    {
                        DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(UserInfo, DomainName);
                        // The array is sized to the number of aliases returned, so a domain with
                        // no aliases gets an empty array rather than null. The names are copied in
                        // the order the remote call returned them.
                        result.DomainAliasNames = new string[aliases.Length];
                        for (int i = 0; i < aliases.Length; i++)
                        {
                            result.DomainAliasNames[i] = aliases[i].Name;
                        }
                    }
                    catch
                    {
                        result.ResultCode = -2;
                        result.Message = "Failed to retrieve the domain aliases for '" + DomainName + "'";
                        result.Result = false;
                    }
                }
                else
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                }
            }

            return result;
        }
        #endregion
    }
}
