/*
 * Exposes SOAP web methods that let a signed-in system administrator read and change server-wide
 * settings: SMTP authentication bypass entries, system admin logins and their IP restrictions,
 * hostname-to-IP mappings, and folder auto-clean rules. Every method takes the same path. It
 * builds a result that starts as success, passes the supplied credentials to RemoteWrapper.Login,
 * and returns early on a throttled, failed or under-privileged login. It then reads, edits and
 * writes back data through RemoteWrapper inside a try block whose catch turns any exception into
 * code -5. Methods that change something fetch the current object, edit it in memory and save the
 * whole object back, so a lookup or validation step that returns early saves nothing. Admin-login
 * methods demand a primary system admin, while the bypass, hostname and auto-clean methods only
 * need IsSystemAdmin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;
using EvbeDex.Common.Attributes;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    public partial class svcServerAdmin : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a list of the currently configured SMTP authentication bypass rules
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        [WebMethod(Description = "Returns a list of the currently configured SMTP authentication bypass rules")]
        public SMTPAuthBypassListResult GetSmtpAuthenticationBypasses(string authUsername, string authPassword)
        {
            // The result starts as success (Result true, ResultCode 0) and is changed only on
            // failure. The codes used across this class are -20 for a throttled login or missing
            // permission, -1 for bad credentials, -2 for a missing or duplicate item or an unknown
            // rule type, -3 for a missing IP restriction, and -5 for any exception thrown after
            // login.
            SMTPAuthBypassListResult result = new SMTPAuthBypassListResult() { Message = "", ResultCode = 0, Result = true };
            // The code tells three Login outcomes apart. Null is handled as too many recent
            // attempts, UserData.Empty as wrong credentials, and any other value as a signed-in
            // user whose SecurityFlags are checked next. The null check must come first, because
            // the later branches read members of userData.
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                // The throttle case shares code -20 with the permission check below, so a caller
                // can tell the two apart only by Message.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false)
            {
                // Only IsSystemAdmin is required here, so reading the bypass rules does not need
                // primary admin rights.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // Each stored entry becomes one SMTPAuthBypassResult carrying its description and
                // either a single address or a start/end pair, never both.
                var smtpAuthList = RemoteWrapper.GetSMTPAuthWhiteList(userData);
                foreach (var smtpAuth in smtpAuthList)
                {
                    SMTPAuthBypassResult r = new SMTPAuthBypassResult()
                    {
                        Description = smtpAuth.description,
                    };

                    // An address holding a dash is treated as a range and split on it. For
                    // example, "x.x.x.x-y.y.y.y" gives IPRangeStart "x.x.x.x" and IPRangeEnd
                    // "y.y.y.y" and leaves IPAddress unset. Only the first two pieces of the split
                    // are read. Without a dash, the whole string goes to IPAddress and the range
                    // fields stay unset.
                    if (smtpAuth.address.IndexOf('-') > -1)
                    {
                        var parts = smtpAuth.address.Split('-');
                        r.IPRangeStart = parts[0];
                        r.IPRangeEnd = parts[1];
                    }
                    else
                        r.IPAddress = smtpAuth.address;

                    // Entries are appended one at a time. If an exception is thrown partway
                    // through, the entries already built stay in Entries while the catch sets
                    // Result to false.
                    result.Entries.Add(r);
                }
            }
            catch (Exception ex)
            {
                // Any failure while fetching or converting the list lands here, and the
                // exception's own message is appended to the text returned to the caller.
                result.ResultCode = -5;
                result.Message = "Failed to get SMTP authentication bypasses due to the following exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the current system administrators on the server
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        [WebMethod(Description = "Returns the current system administrators on the server")]
        public SystemAdminListResult ListSystemAdmins(string authUsername, string authPassword)
        {
            SystemAdminListResult result = new SystemAdminListResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                // The call fails with -20 unless the caller is both a system admin and the primary
                // system admin. Either flag being false is enough to refuse.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // Each login is projected to a SystemAdminResult, with EnableIpAccessRestriction
                // exposed as RestrictedByIp. No password hash is copied into the projection.
                var admins = RemoteWrapper.GetSystemAdminLogins(userData, "", "");
                result.Admins.AddRange(admins.Select(sa => new SystemAdminResult()
                {
                    DateCreated = sa.DateCreated,
                    Description = sa.Description,
                    ID = sa.ID,
                    IsPrimaryAdmin = sa.IsPrimaryAdmin,
                    RestrictedByIp = sa.EnableIpAccessRestriction,
                    Username = sa.Username
                }));
            }
            catch (Exception ex)
            {
                // An exception from the fetch or the projection leaves Admins holding whatever
                // AddRange had not yet added, and Result is set false.
                result.ResultCode = -5;
                result.Message = "Unable to retrieve system admins due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Sets the password of a system administrator
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="systemAdminUsername">Username of the system administrator to update</param>
        /// <param name="newPassword">New password to use</param>
        [WebMethod(Description = "Sets the password of a system administrator")]
        public GenericResult SetSystemAdminPassword(string authUsername, string authPassword,
            [WSD("Username of the system administrator to update")]string systemAdminUsername, 
            [WSD("New password to use")]string newPassword)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // The target is found by scanning the admin list for the first login whose
                // Username EqualsInvariant reports equal to systemAdminUsername. If two logins
                // matched, only the first would be changed.
                SystemAdminLogin sal = RemoteWrapper.GetSystemAdminLogins(userData, "", "").FirstOrDefault(s => s.Username.EqualsInvariant(systemAdminUsername));
                if (sal == null)
                {
                    // With no matching username the method returns -2 before hashing or saving
                    // anything.
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Unable to find admin with username \"{0}\"", systemAdminUsername);
                    return result;
                }

                // The new password is stored only as the output of PasswordHash.CreateHash. The
                // whole login, with its other fields as fetched, is then written back by
                // SaveSystemAdmin, so the hash must be set before the save.
                sal.UserPasswordHash = EvbeDex.Common.Utilities.PasswordHash.CreateHash(newPassword);
                RemoteWrapper.SaveSystemAdmin(userData, sal);
            }
            catch (Exception ex)
            {
                // This catch covers failures in the lookup, the hashing and the save alike.
                result.ResultCode = -5;
                result.Message = "Unable to retrieve system admins due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Removes a system administrator
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="systemAdminUsername">Username of the system administrator to delete</param>
        [WebMethod(Description = "Removes a system administrator")]
        public GenericResult DeleteSystemAdmin(string authUsername, string authPassword,
            [WSD("Username of the system administrator to delete")]string systemAdminUsername)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // Deletion goes by ID, so the username is first resolved to a login to obtain its
                // ID. The delete call takes a list, which here holds that single ID.
                SystemAdminLogin sal = RemoteWrapper.GetSystemAdminLogins(userData, "", "").FirstOrDefault(s => s.Username.EqualsInvariant(systemAdminUsername));
                if (sal == null)
                {
                    // An unknown username returns -2 before DeleteSystemAdminLogins is reached.
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Unable to find admin with username \"{0}\"", systemAdminUsername);
                    return result;
                }

                RemoteWrapper.DeleteSystemAdminLogins(userData, new List<string>() { sal.ID });
            }
            catch (Exception ex)
            {
                // An exception from either the lookup or the delete is reported here with code -5.
                result.ResultCode = -5;
                result.Message = "Unable to delete system admin due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds a new system administrator
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="newAdminUsername">Username of the system administrator</param>
        /// <param name="newAdminPassword">Password to use</param>
        /// <param name="newAdminDescription">A brief description for display purposes</param>
        [WebMethod(Description = "Adds a new system administrator")]
        public GenericResult AddSystemAdmin(string authUsername, string authPassword,
            [WSD("Username of the system administrator")]string newAdminUsername,
            [WSD("Password to use")]string newAdminPassword,
            [WSD("A brief description for display purposes")]string newAdminDescription)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // Usernames must be unique. If EqualsInvariant finds an existing login matching
                // newAdminUsername, the call returns -2 without saving.
                SystemAdminLogin existing = RemoteWrapper.GetSystemAdminLogins(userData, "", "").FirstOrDefault(s => s.Username.EqualsInvariant(newAdminUsername));
                if (existing != null)
                {
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Admin with username \"{0}\" already exists.", newAdminUsername);
                    return result;
                }

                // A new admin is never primary and starts with EnableIpAccessRestriction false, so
                // IP entries have to be added afterwards with AddIPRestrictionToSystemAdmin.
                // DateCreated is stamped in UTC, and the password is kept only as its CreateHash
                // output.
                SystemAdminLogin newAdmin = new SystemAdminLogin()
                {
                    DateCreated = DateTime.UtcNow,
                    Description = newAdminDescription,
                    EnableIpAccessRestriction = false,
                    IsPrimaryAdmin = false,
                    UserPasswordHash = EvbeDex.Common.Utilities.PasswordHash.CreateHash(newAdminPassword),
                    Username = newAdminUsername                    
                };
                // SaveSystemAdmin is used both to create this new login and to update the existing
                // ones in the other methods.
                RemoteWrapper.SaveSystemAdmin(userData, newAdmin);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add system admin due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds one IpAccess entry to a named admin login and turns on EnableIpAccessRestriction
        /// for that login. Both changes reach storage in the single SaveSystemAdmin call at the
        /// end. As with the other admin-login methods, only a primary system admin passes the
        /// permission check.
        /// </summary>
        [WebMethod(Description = "Adds an IP address or IP range restriction to a system administrator login")]
        public GenericResult AddIPRestrictionToSystemAdmin(string authUsername, string authPassword,
            [WSD("Username of the system administrator")]string adminUsername,
            [WSD("The IP address or IP range (format: x.x.x.x-y.y.y.y)")]string ipAddressOrRange,
            [WSD("A brief description for display purposes")]string restrictionDescription)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // Here -2 means the admin does not exist, the reverse of AddSystemAdmin, where -2
                // means the admin already exists.
                SystemAdminLogin existing = RemoteWrapper.GetSystemAdminLogins(userData, "", "").FirstOrDefault(s => s.Username.EqualsInvariant(adminUsername));
                if (existing == null)
                {
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Admin with username \"{0}\" doesn't exist.", adminUsername);
                    return result;
                }

                // The flag is set on the fetched login object and is persisted only through the
                // SaveSystemAdmin call below.
                existing.EnableIpAccessRestriction = true;

                ZallaLio.Config.IpAccess ipa = new ZallaLio.Config.IpAccess()
                {
                    Description = restrictionDescription
                };

                // The same dash rule applies as in the bypass list. "x.x.x.x-y.y.y.y" becomes a
                // Range with StartIP "x.x.x.x" and EndIP "y.y.y.y". A string without a dash
                // becomes a Single with only StartIP set. No other check is made here that the
                // text is an IP address.
                if (ipAddressOrRange.IndexOf('-') > -1)
                {
                    ipa.Type = ZallaLio.Config.IPType.Range;
                    var parts = ipAddressOrRange.Split('-');
                    ipa.StartIP = parts[0];
                    ipa.EndIP = parts[1];
                }
                else
                {
                    ipa.Type = ZallaLio.Config.IPType.Single;
                    ipa.StartIP = ipAddressOrRange;
                }

                // Entries are appended without looking for an identical one already present, so
                // repeating the call with the same input adds a second entry.
                existing.IpAccessRestrictions.Add(ipa);

                RemoteWrapper.SaveSystemAdmin(userData, existing);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add IP restriction to system admin due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Removes the IpAccess entry whose IPStr text matches ipAddressOrRange from a named admin
        /// login, then saves the login. EnableIpAccessRestriction is left as it was, even when the
        /// last entry is removed, and only a primary system admin passes the permission check.
        /// </summary>
        [WebMethod(Description = "Removes an IP address or IP range restriction from a system administrator login")]
        public GenericResult RemoveIPRestrictionFromSystemAdmin(string authUsername, string authPassword,
            [WSD("Username of the system administrator")]string adminUsername,
            [WSD("The IP address or IP range (format: x.x.x.x-y.y.y.y)")]string ipAddressOrRange)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false || userData.SecurityFlags.IsPrimarySystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // The admin is looked up the same way as when adding, and -2 again means no such
                // username.
                SystemAdminLogin existing = RemoteWrapper.GetSystemAdminLogins(userData, "", "").FirstOrDefault(s => s.Username.EqualsInvariant(adminUsername));
                if (existing == null)
                {
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Admin with username \"{0}\" doesn't exist.", adminUsername);
                    return result;
                }

                // Matching uses the entry's IPStr as compared by EqualsInvariant, not StartIP and
                // EndIP, so the caller must pass text equal to IPStr. Only the first match is
                // taken, so one call removes at most one entry.
                ZallaLio.Config.IpAccess ipa = existing.IpAccessRestrictions.FirstOrDefault(ip => ip.IPStr.EqualsInvariant(ipAddressOrRange));
                if (ipa == null)
                {
                    // Code -3 is used only here, to tell a missing restriction apart from a
                    // missing admin (-2). Nothing is saved on this path.
                    result.ResultCode = -3;
                    result.Result = false;
                    result.Message = string.Format("Restriction with range \"{0}\" does not exist.", ipAddressOrRange);
                    return result;
                }

                // The entry is removed from the in-memory list first, so the saved login no longer
                // contains it.
                existing.IpAccessRestrictions.Remove(ipa);
                RemoteWrapper.SaveSystemAdmin(userData, existing);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add IP restriction to system admin due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds a hostname to the server
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="hostname">Hostname to add</param>
        /// <param name="ipAddress">IP Address to which the hostname applies</param>
        [WebMethod(Description = "Adds a hostname to the server")]
        public GenericResult AddHostname(string authUsername, string authPassword,
            [WSD("Hostname to add")]string hostname,
            [WSD("IP Address to which the hostname applies")]string ipAddress)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false)
            {
                // Hostname changes need only IsSystemAdmin, not primary admin rights.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                // The hostname map lives inside the global mail settings. It is read from the
                // fetched settings object, edited in place, and saved by writing the whole
                // settings object back with SetGlobalMailSettings.
                var settings = RemoteWrapper.GetGlobalMailSettings(userData);
                var hostnamemap = settings.ServerSettings.hostNameMap;
                // The map is keyed by IP address, so each IP can carry at most one hostname. A
                // second hostname for the same IP returns -2 instead of replacing the first one.
                // The same hostname can still be mapped under several IPs.
                if (hostnamemap.ContainsKey(ipAddress))
                {
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("Hostname already added for IP \"{0}\"", ipAddress);
                    return result;
                }

                // Because ContainsKey has just returned false, the indexer adds a new key here
                // rather than overwriting one.
                hostnamemap[ipAddress] = hostname;
                // Every global mail setting is written back, not only the hostname map, so the
                // whole settings object fetched above must stay intact.
                RemoteWrapper.SetGlobalMailSettings(userData, settings);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add hostname due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Removes a hostname from the server
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="ipAddress">IP Address to remove hostname for</param>
        [WebMethod(Description = "Removes a hostname from the server")]
        public GenericResult DeleteHostname(string authUsername, string authPassword,
            [WSD("IP Address to remove hostname for")]string ipAddress)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                var settings = RemoteWrapper.GetGlobalMailSettings(userData);
                var hostnamemap = settings.ServerSettings.hostNameMap;
                // Removal goes by the IP key alone, so the hostname value is not needed. An IP
                // with no mapping returns -2 and the settings are not saved.
                if (!hostnamemap.ContainsKey(ipAddress))
                {
                    result.ResultCode = -2;
                    result.Result = false;
                    result.Message = string.Format("No Hostname defined for IP \"{0}\"", ipAddress);
                    return result;
                }
                hostnamemap.Remove(ipAddress);
                // The edited map reaches storage only through this write-back of the full settings
                // object.
                RemoteWrapper.SetGlobalMailSettings(userData, settings);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to delete hostname due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns a list of all hostnames configured on the server
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        [WebMethod(Description = "Returns a list of all hostnames configured on the server")]
        public HostnameListResult ListHostnames(string authUsername, string authPassword)
        {
            HostnameListResult result = new HostnameListResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                var settings = RemoteWrapper.GetGlobalMailSettings(userData);
                var hostnamemap = settings.ServerSettings.hostNameMap;
                // Each map entry becomes one HostnameResult, with the key going to IPAddress and
                // the value to Hostname. An empty map yields an empty list with Result still true.
                result.Hostnames.AddRange(hostnamemap.Select(kvp => new HostnameResult()
                {
                    Hostname = kvp.Value,
                    IPAddress = kvp.Key
                }));
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to list hostnames due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds a server level auto-clean rule to the server
        /// </summary>
        /// <param name="authUsername">SA username</param>
        /// <param name="authPassword">SA password</param>
        /// <param name="folder">Folder name to auto-clean</param>
        /// <param name="enableRule">True to enable the rule immediately</param>
        /// <param name="type">Type of rule</param>
        /// <param name="sizeBeforeAutoClean">If type is Size, the size which a folder must reach before being auto-cleaned</param>
        /// <param name="sizeAfterClean">If type is Size, the size which a folder will be trimmed to after it's cleaned</param>
        /// <param name="mailAgeInDays">If type is Date, the age in days at which email gets deleted</param>
        [WebMethod(Description = "Adds a server level auto-clean rule to the server")]
        public GenericResult AddFolderAutocleanRule(string authUsername, string authPassword,
            [WSD("Folder name to auto-clean")]string folder,
            [WSD("True to enable the rule immediately")]bool enableRule,
            [WSD("Type of rule", "Size,Date")]string type,
            [WSD("If type is Size, the size which a folder must reach before being auto-cleaned")]int sizeBeforeAutoClean, 
            [WSD("If type is Size, the size which a folder will be trimmed to after it's cleaned")]int sizeAfterClean,
            [WSD("If type is Date, the age in days at which email gets deleted")]int mailAgeInDays)
        {
            GenericResult result = new GenericResult() { Message = "", ResultCode = 0, Result = true };
            UserData userData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (userData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;

                return result;
            }
            else if (userData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;

                return result;
            }
            else if (userData.SecurityFlags.IsSystemAdmin == false)
            {
                // Adding auto-clean rules needs only IsSystemAdmin, like the hostname methods.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;

                return result;
            }

            try
            {
                var settings = RemoteWrapper.GetGlobalMailSettings(userData);
                // The existing global rules are copied into a list so one can be appended. The
                // list is then turned back into an array and assigned to AutoCleanGlobalSettings,
                // so the earlier rules keep their order and the new one goes last.
                var oldSettings = settings.AutoCleanSettings.AutoCleanGlobalSettings.ToList();
                ZallaLio.Config.AutoClean.AutoCleanSetting newSetting = null;
                // Each new rule gets a fresh id: a GUID in the "n" format, which is 32 hex digits
                // with no hyphens. No check is made for an existing rule on the same folder.
                string id = Guid.NewGuid().ToString("n");
                // The type string picks the constructor. "date" uses mailAgeInDays, and "size"
                // uses sizeBeforeAutoClean and sizeAfterClean. The numbers meant for the other
                // type are ignored, so type "size" with 100, 80 and 30 builds a size rule from 100
                // and 80 and drops the 30.
                if (type.EqualsInvariant("date"))
                    newSetting = new ZallaLio.Config.AutoClean.AutoCleanSetting(id, folder, enableRule, mailAgeInDays);
                else if (type.EqualsInvariant("size"))
                    newSetting = new ZallaLio.Config.AutoClean.AutoCleanSetting(id, folder, enableRule, sizeBeforeAutoClean, sizeAfterClean);
                else
                {
                    // Any other type returns -2 before the rule list is changed or the settings
                    // are saved.
                    result.Result = false;
                    result.ResultCode = -2;
                    result.Message = string.Format("Unknown rule type \"{0}\". Expected date or size.", type);
                    return result;
                }

                oldSettings.Add(newSetting);
                settings.AutoCleanSettings.AutoCleanGlobalSettings = oldSettings.ToArray();
                // This writes all global settings back, including the new rule. If the write
                // throws, the catch reports -5.
                RemoteWrapper.SetGlobalMailSettings(userData, settings);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add folder auto clean rule due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }
    }
}
