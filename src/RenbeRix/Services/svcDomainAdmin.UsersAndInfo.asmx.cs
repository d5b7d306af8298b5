/*
 * Web service methods let an administrator read domain aliases, valid user names, the primary
 * domain admin, default and per-domain settings, domain details and domain-forwarding entries, and
 * switch a domain on or off. Each method that does work follows the same path: it builds a result
 * preset to success and calls RemoteWrapper.Login with the credentials and the HTTP context. A
 * null user becomes -20 with a lockout message, UserData.Empty becomes -1, and missing rights
 * become -20. Otherwise RemoteWrapper (and for two methods UserCache) is called inside a try
 * block, and any exception there becomes -2. DisableDomain and EnableDomain both delegate to
 * EnableDisableDomain, which reads the domain settings, changes one flag and writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.ComponentModel.DataAnnotations;

using EvbeDex.Common.Attributes;
using EvbeDex.Common.Text;

using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses;
using ZallaLio.Config.Smarthost;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.Delivery;
using System.IO;
using ZallaLio.Config.Security;

namespace RenbeRix.Services
{
    public partial class svcDomainAdmin : System.Web.Services.WebService
    {
        /// <summary>
        /// Lists every domain alias the logged-in system admin can see, with no domain filter, as
        /// pairs of alias name and owning domain name.
        /// </summary>
        [WebMethod(Description = "Returns all domain aliases")]
        public DomainAliasInfoResult GetAllDomainAliases(string AuthUserName, string AuthPassword)
        {
            // The result starts as a success, and each failure branch overwrites code, message and
            // flag together. A caller that gets Result true with code 0 therefore knows every step
            // ran.
            DomainAliasInfoResult r = new DomainAliasInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            // Login is outside the try block, so an exception thrown by Login itself is not turned
            // into a result code but leaves the web method unhandled.
            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            // Null has to be tested first, because the later branches read user.SecurityFlags and
            // would throw on a null user.
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                // Bad credentials get their own code, -1, so a caller can tell them from the -20
                // cases without parsing the message.
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                // Lockout and missing rights share -20, so only Message tells these two cases
                // apart.
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                // Only the remote calls sit inside the try, so a failure there is reported as -2
                // and never escapes the method.
                try
                {
                    var domainAliases = RemoteWrapper.GetDomainAliases(user);
                    // DomainAliases is assigned only when the remote call and the projection both
                    // succeed. On failure the method does not set it.
                    r.DomainAliases = domainAliases.Select(d => new DomainAliasInfo { Name = d.Name, DomainName = d.DomainName }).ToArray();
                }
                catch
                {
                    // The bare catch drops the exception details and returns a fixed message.
                    // GetAllDomainUsersWithProperties and GetDomainUsers instead return the
                    // exception text.
                    r.ResultCode = -2;
                    r.Message = "Failed to retrieve domain aliases.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Gathers the domain's aliases, a catch-all flag and a Users array of smart host accounts
        /// followed by one entry for the list command address, each entry carrying "key=value"
        /// property strings. Only system admins pass the rights check.
        /// </summary>
        [WebMethod(Description = "Returns all domain aliases with specific properties")]
        [WebMethodInput("DomainName", "", Description = "The name of the target domain to retrieve information from.")]
        [WebMethodInput("PropertyKeys", "", Description = "List of 'keys' for property return set.")]
        public DomainUserInfoWithPropertiesResult GetAllDomainUsersWithProperties(string AuthUserName, string AuthPassword, string DomainName, string[] PropertyKeys)
        {
            // Aliases and Users are set to null here, so every failure branch returns without
            // either array, and CatchAll reads false unless the settings step ran.
            DomainUserInfoWithPropertiesResult r = new DomainUserInfoWithPropertiesResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            r.CatchAll = false;
            r.DomainAliases = null;
            r.Users = null;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // The DomainData is read only for IsEnabled, which feeds the list command
                    // entry. If this lookup throws, the whole call fails with -2.
                    DomainData domain = RemoteWrapper.GetDomain(user, DomainName);
                    // Settings come from UserCache rather than RemoteWrapper. They supply
                    // DomainLocation, CatchAll, CaRestrictionLevel and ListCommandAddress below.
                    var domainSettings = UserCache.GetDomainSettings(user, DomainName);

                    var domainAliases = RemoteWrapper.GetDomainAliases(user, DomainName);
                    // Every alias gets the fixed property "acceptmail=true", whatever PropertyKeys
                    // holds.
                    r.DomainAliases = domainAliases.Select(da => new PropertyResultData
                    {
                        Name = da.Name,
                        Properties = new string[]
                        { 
                            "acceptmail=true",
                        }
                    }).ToArray();

                    // Reported as a catch-all when the domain location is anything other than
                    // DomainLocationType.Local, or when a catch-all address is set and its restriction level
                    // is not Enabled. Either condition alone is enough.
                    r.CatchAll = (domainSettings.DomainLocation != ZallaLio.Common.Config.Delivery.DomainLocationType.Local || (domainSettings.CatchAll.HasValue() && domainSettings.CaRestrictionLevel != CatchAllRestrictionLevel.Enabled));

                    // Users is filled in a fixed order: smart host accounts first, then the single
                    // list command entry last.
                    List<PropertyResultData> users = new List<PropertyResultData>();

                    // Smart host accounts are fetched for the named domain only and take part in
                    // Users here, unlike GetDomainUsers, which uses mailbox users, aliases and
                    // lists instead.
                    var smartHosts = RemoteWrapper.GetSmarthostAccountsForDomain(user, DomainName);
                    // Each account's acceptmail value is appended through its string form, so its
                    // text follows that value's ToString rather than the lowercase literal used
                    // for aliases. PropertyKeys does not affect these entries.
                    var smartHostPropertyResults = smartHosts.Select(a => new PropertyResultData
                    {
                        Name = a.name,
                        Properties = new string[]
                        {
                            "acceptmail=" + a.canReceiveMail,
                        }
                    });
                    // AddRange enumerates the deferred Select at this point, so an exception from
                    // the projection is raised inside the try and becomes -2.
                    users.AddRange(smartHostPropertyResults);

                    // Collects property strings for the list command entry only. It is the one
                    // entry in the result whose properties depend on PropertyKeys.
                    List<string> listProperties = new List<string>();

                    PropertyResultData listResult = new PropertyResultData();
                    // The entry's name is whatever the domain settings hold for the list command
                    // address, taken as is.
                    listResult.Name = domainSettings.ListCommandAddress;

                    // A null PropertyKeys array, or a null element inside it, throws here. The
                    // exception is caught below and reported as -2 with its full text.
                    foreach (var prop in PropertyKeys)
                    {

                        // Matching is done on the lowercased key, but the output keeps the
                        // caller's spelling. For example, "AcceptMail" yields "AcceptMail="
                        // followed by the domain's IsEnabled value.
                        string key = prop.ToLowerInvariant();

                        // Unknown keys fall through the switch and add nothing. Duplicates add one
                        // string each, so ["acceptmail", "ACCEPTMAIL"] produces two entries.
                        switch (key)
                        {
                            case "acceptmail":
                                listProperties.Add(prop + "=" + domain.IsEnabled);
                                break;
                        }
                    }

                    // With an empty PropertyKeys the list entry is still built, just with an empty
                    // Properties array.
                    listResult.Properties = listProperties.ToArray();
                    // Appended after the smart host accounts, so it is always the final element of
                    // Users when the method succeeds.
                    users.Add(listResult);

                    r.Users = users.ToArray();
                }
                catch(Exception ex)
                {
                    r.ResultCode = -2;
                    // The full exception text, stack trace included, is returned to the caller as
                    // the message.
                    r.Message = ex.ToString();
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Builds one flat list of name strings from mailbox users, aliases, mailing lists and the
        /// list command address, and also returns the domain's alias names and a catch-all flag.
        /// Only system admins pass the rights check.
        /// </summary>
        [WebMethod(Description = "Returns all valid usernames for the domain, including users, aliases, and mailing lists.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public DomainUserInfoResult GetDomainUsers(string AuthUserName, string AuthPassword, string DomainName)
        {
            DomainUserInfoResult r = new DomainUserInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // Settings come from UserCache and supply both the catch-all test below and
                    // the list command address added last.
                    var domainSettings = UserCache.GetDomainSettings(user, DomainName);

                    var domainAliases = RemoteWrapper.GetDomainAliases(user, DomainName);
                    // Domain aliases are returned as bare names here, unlike GetAllDomainAliases,
                    // which pairs each with its domain.
                    r.DomainAliases = domainAliases.Select(da => da.Name).ToArray();

                    // A catch-all counts only when an address is set and its restriction level is
                    // not Enabled. Domain location plays no part here.
                    r.CatchAll = (domainSettings.CatchAll.HasValue() && domainSettings.CaRestrictionLevel != CatchAllRestrictionLevel.Enabled);

                    // Order in Users is mailbox users, then aliases, then mailing list names, then
                    // the list command address. Nothing removes duplicates, so a name found in two
                    // sources appears twice.
                    List<string> users = new List<string>();

                    var domainUsers = RemoteWrapper.ListUsers(user, DomainName);
                    users.AddRange(domainUsers.Select(u => u.UserName));

                    var aliases = RemoteWrapper.ListAliases(user, DomainName);
                    // Alias results are added directly, without projection, unlike the other two
                    // sources.
                    users.AddRange(aliases);

                    var lists = RemoteWrapper.GetMailListNames(user, DomainName);
                    users.AddRange(lists.Select(l => l.Name));

                    // The list command address is appended as stored, whatever its value, after
                    // all other names.
                    users.Add(domainSettings.ListCommandAddress);

                    r.Users = users.ToArray();
                }
                catch(Exception ex)
                {
                    // As in GetAllDomainUsersWithProperties, the exception text goes back to the
                    // caller in full.
                    r.ResultCode = -2;
                    r.Message = ex.ToString();
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Unlike the system-admin-only methods, this one also lets a user whose own domain matches
        /// DomainName read that domain's primary admin.
        /// </summary>
        [WebMethod(Description = "Retrieves information about the primary domain administrator for the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public PrimaryDomainAdminResult GetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName)
        {
            PrimaryDomainAdminResult r = new PrimaryDomainAdminResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;
            // PrimaryAdmin starts as an empty string, so a failed call returns "" instead of null.
            r.PrimaryAdmin = "";

            UserData adminUser;
            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if ((!user.SecurityFlags.IsSystemAdmin) && (!user.Domain.Trim().EqualsInvariant(DomainName.Trim())))
            {
                // A user who is not a system admin passes only when user.Domain and DomainName
                // match after both are trimmed, so " alpha " matches "alpha". Because of the
                // short-circuit &&, DomainName is trimmed only for such users, and a null value
                // from them throws outside the try block.
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    adminUser = RemoteWrapper.GetPrimaryDomainAdmin(user, DomainName);
                    // A lookup that throws, or returns null so that reading UserName throws, ends
                    // in the catch with -2.
                    r.PrimaryAdmin = adminUser.UserName;
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the primary admin.";
                    r.Result = false;
                }
            }

            return r;
        }


        /// <summary>
        /// Uses the same rights rule as GetPrimaryDomainAdmin: system admins, or users of the named
        /// domain. On success the result carries no data beyond the success fields.
        /// </summary>
        [WebMethod(Description = "Sets the specified user to be the primary domain admin of the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("AdminUserName", "The name of the user that will be the new primary domain administrator.  This user must already exist.")]
        public GenericResult SetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if ((!user.SecurityFlags.IsSystemAdmin) && (!user.Domain.Trim().EqualsInvariant(DomainName.Trim())))
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // DomainName and AdminUserName are passed on untrimmed, even though the rights
                    // check compared trimmed names. Any rejection that RemoteWrapper signals by
                    // throwing becomes -2.
                    RemoteWrapper.SetPrimaryDomainAdmin(user, DomainName, AdminUserName);
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to set the primary admin.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Reports server-wide defaults from the global mail settings rather than any one domain's
        /// values, and is limited to system admins.
        /// </summary>
        [WebMethod(Description = "Returns the default domain settings in a DomainSettingsResult object")]
        public DomainSettingsResult GetDomainDefaults(string AuthUserName, string AuthPassword)
        {
            DomainSettingsResult r = new DomainSettingsResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    ZallaLio.Config.GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(user);

                    // Path here is the server's root mail path, not a domain's own path as in
                    // GetDomainSettings.
                    r.Path = data.PathSettings.rootMailPath;
                    r.MaxAliases = data.DomainDefaultSettings.MaxAliases;
                    // Dividing by 1024 turns the stored size into the MB the field name carries.
                    // For example, 2048 becomes 2. MaxMessageSize below is copied without this
                    // conversion.
                    r.MaxDomainSizeInMB = data.DomainDefaultSettings.MaxDomainSize / 1024;
                    r.MaxDomainUsers = data.DomainDefaultSettings.MaxUsers;
                    r.MaxMailboxSizeInMB = data.DomainDefaultSettings.MaxMailboxSize / 1024;
                    r.MaxMessageSize = data.DomainDefaultSettings.MaxMessageSize;
                    r.MaxRecipients = data.DomainDefaultSettings.MaxRecipients;
                    r.ShowContentFilteringMenu = data.DomainDefaultSettings.ShowContentFilteringMenu;
                    r.ShowSpamMenu = data.DomainDefaultSettings.ShowSpamMenu;
                    r.RequireSmtpAuthentication = data.DomainDefaultSettings.SmtpAuthenticationRequired;
                    r.ShowDomainAliasMenu = data.DomainDefaultSettings.ShowDomainAliasMenu;
                    r.MaxDomainAliases = data.DomainDefaultSettings.MaxDomainAliases;
                    r.MaxLists = data.DomainDefaultSettings.MaxLists;
                    r.ShowListMenu = data.DomainDefaultSettings.ShowListMenu;
                    // The list command address is a fixed literal here, while GetDomainSettings
                    // reads it from the domain's own settings.
                    r.ListCommandAddress = "stList";
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the default domain settings.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Thin entry point that passes false to the shared helper, so it inherits that helper's
        /// system-admin-only check.
        /// </summary>
        [WebMethod(Description = "Disables a specific domain in ZallaLio.")]
        [WebMethodInput("domainName", "The domain name to modify.")]
        public GenericResult DisableDomain(string AuthUserName, string AuthPassword, string domainName)
        {
            return EnableDisableDomain(AuthUserName, AuthPassword, domainName, false);
        }

        /// <summary>
        /// Same as DisableDomain but passes true, giving the same checks, codes and messages apart
        /// from the verb.
        /// </summary>
        [WebMethod(Description = "Re-enables a specific domain in ZallaLio.")]
        [WebMethodInput("domainName", "The domain name to modify.")]
        public GenericResult EnableDomain(string AuthUserName, string AuthPassword, string domainName)
        {
            return EnableDisableDomain(AuthUserName, AuthPassword, domainName, true);
        }

        /// <summary>
        /// Read-modify-write on the domain settings. Reading first means every setting other than
        /// IsEnabled is written back exactly as read. Setting the flag to its current value still
        /// performs the write.
        /// </summary>
        private GenericResult EnableDisableDomain(string AuthUserName, string AuthPassword, string domainName, bool enable)
        {
            GenericResult r = new GenericResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainSettingsData settings = RemoteWrapper.GetDomainSettings(user, domainName);
                    settings.IsEnabled = enable;
                    // If either the read or the write throws, the catch reports failure. A write
                    // that fails leaves the domain as it was only if RemoteWrapper applies nothing
                    // when it throws.
                    RemoteWrapper.SetDomainSettings(user, domainName, settings);
                }
                catch
                {
                    r.ResultCode = -2;
                    // The verb comes from the enable flag. For example, enable false with
                    // domainName "alpha" gives "Failed to disable the domain 'alpha'."
                    r.Message = String.Format("Failed to {0} the domain '{1}'.", enable ? "enable" : "disable", domainName);
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Of the DomainInfoResult fields, only Path is filled here, from the domain record. The
        /// rights rule lets a domain's own users query it as well as system admins.
        /// </summary>
        [WebMethod(Description = "Retrieves the name and path of a domain.")]
        [WebMethodInput("domainName", "The name of the domain.")]
        public DomainInfoResult GetDomainInfo(string AuthUserName, string AuthPassword, string domainName)
        {
            DomainInfoResult r = new DomainInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if ((!user.SecurityFlags.IsSystemAdmin) && (!user.Domain.Trim().EqualsInvariant(domainName.Trim())))
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // A missing domain or a lookup that throws ends in the catch with -2 and
                    // leaves Path unset.
                    DomainData data = RemoteWrapper.GetDomain(user, domainName);
                    r.Path = data.Path;
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Fills the wider DomainInfoResult2 from a single domain record, with counts, sizes,
        /// status, enabled flag and last-change value, under the same rights rule as GetDomainInfo.
        /// </summary>
        [WebMethod(Description = "Retrieves the name and path of a domain.")]
        [WebMethodInput("domainName", "The name of the domain.")]
        public DomainInfoResult2 GetDomainInfo2(string AuthUserName, string AuthPassword, string domainName)
        {
            DomainInfoResult2 r = new DomainInfoResult2();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if ((!user.SecurityFlags.IsSystemAdmin) && (!user.Domain.Trim().EqualsInvariant(domainName.Trim())))
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    // One remote call supplies every field below, so either all are copied or, on
                    // an exception, the method returns -2.
                    DomainData data = RemoteWrapper.GetDomain(user, domainName);
                    r.AliasCount = data.AliasCount;
                    r.DomainAliasCount = data.AliasCount;
                    r.FileStorageSizeMb = data.FileStorageSizeMb;
                    r.IsEnabled = data.IsEnabled;
                    r.LastChanged = data.LastChanged;
                    r.ListCount = data.ListCount;
                    r.Name = data.Name;
                    r.Path = data.Path;
                    r.SizeMb = data.SizeMb;
                    r.Status = data.Status;
                    r.UserCount = data.UserCount;
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain information.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Combines two remote reads: Path from the domain record and everything else from the
        /// domain's settings. Either read throwing yields -2, and a domain's own users may call it
        /// as well as system admins.
        /// </summary>
        [WebMethod(Description = "Returns the settings for a specific domain.")]
        [WebMethodInput("domainName", "The name of the domain.")]
        public DomainSettingsResult GetDomainSettings(string AuthUserName, string AuthPassword, string domainName)
        {
            DomainSettingsResult r = new DomainSettingsResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if ((!user.SecurityFlags.IsSystemAdmin) && (!user.Domain.Trim().EqualsInvariant(domainName.Trim())))
            {
                r.ResultCode = -20;
                r.Message = "Invalid Permissions.";
                r.Result = false;
            }
            else
            {
                try
                {
                    DomainSettingsData data = RemoteWrapper.GetDomainSettings(user, domainName);
                    // GetDomain is a second round trip made only to obtain Path.
                    r.Path = RemoteWrapper.GetDomain(user, domainName).Path;
                    // ServerIP reports the domain's outgoing IP setting.
                    r.ServerIP = data.OutgoingIP;
                    r.MaxAliases = data.MaxAliases;
                    // Same 1024 divisor as GetDomainDefaults, so for example 5120 becomes 5.
                    // MaxMessageSize is copied unconverted.
                    r.MaxDomainSizeInMB = data.MaxSize / 1024;
                    r.MaxDomainUsers = data.MaxUsers;
                    r.MaxMailboxSizeInMB = data.MaxMailboxSize / 1024;
                    r.MaxMessageSize = data.MaxMessageSize;
                    r.MaxRecipients = data.MaxRecipients;
                    r.ShowContentFilteringMenu = data.ShowContentFilteringMenu;
                    r.ShowSpamMenu = data.ShowSpamMenu;
                    r.RequireSmtpAuthentication = data.RequireSmtpAuthentication;
                    r.ShowDomainAliasMenu = data.ShowDomainAliasMenu;
                    r.MaxDomainAliases = data.MaxDomainAliases;
                    r.ShowListMenu = data.ShowListMenu;
                    r.MaxLists = data.MaxLists;
                    // The list command address is read from the domain settings here, unlike the
                    // fixed literal in GetDomainDefaults.
                    r.ListCommandAddress = data.ListCommandAddress;
                }
                catch
                {
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain settings.";
                    r.Result = false;
                }
            }

            return r;
        }

        /// <summary>
        /// Builds forwarding blocks from the server's smart host entries of type DomainForward.
        /// Only system admins pass the rights check.
        /// </summary>
        [WebMethod(Description = "Returns the domain forwarding configuration.")]
        [WebMethodInput("includeDomains", "True to include domains in the results.  False to only include target addresses.")]
        public DomainForwardInfoResult GetDomainForwarding(string AuthUserName, string AuthPassword, bool includeDomains)
        {
            DomainForwardInfoResult r = new DomainForwardInfoResult();
            r.Message = "";
            r.ResultCode = 0;
            r.Result = true;

            ZallaLio.RemoteInterface.DataClasses.UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            
            if (user == null)
            {
                //too many attempts to log in - IP is blocked
                r.ResultCode = -20;
                r.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                r.Result = false;
            }
            else if (user == UserData.Empty)
            {
                r.ResultCode = -1;
                r.Message = "Failed to log in.";
                r.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
               r.ResultCode = -20;
               r.Message = "Invalid Permissions.";
               r.Result = false;
            }
            else
            {
                try
                {
                    // All smart host servers are fetched, then filtered in memory below. Each
                    // block's ID is TextHelper.HashString applied to the entry's Guid, and the
                    // domains and target address are copied as stored.
                    var smartHosts = RemoteWrapper.GetSmarterhostServers(user);

                    // Only DomainForward entries are returned. Any other smart host type is
                    // filtered out.
                    r.blocks = smartHosts
                        .Where(d => d.Type == SmartHostType.DomainForward)
                        .Select(d => new DomainForwardBlockInfo
                            {
                                blockID = TextHelper.HashString(d.Guid),
                                domains = d.DomainsToForward,
                                targetAddress = d.Address
                            }).ToArray();
                }
                catch
                {
                    // Any failure while fetching or projecting the entries gives -2 with a fixed
                    // message. The exception details are dropped.
                    r.ResultCode = -2;
                    r.Message = "Failed to get the domain forwarding information.";
                    r.Result = false;
                }
            }

            return r;
        }
    }
}
