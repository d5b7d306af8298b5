/*
 * Exposes SOAP web methods that let a system administrator manage greylisting bypass filters by
 * country, single IPv4 address or IPv4 range, remove a globally trusted sender from the global
 * email whitelist, and list the IP whitelist entries for SMTP, POP and IMAP. Every method first
 * calls RemoteWrapper.Login and turns its three failure outcomes into result codes before touching
 * any configuration. The editing methods then read a whole configuration object, change it in
 * memory and write the whole object back with the matching Set call. Failures are reported through
 * ResultCode, Message and Result. Every method except AddGreylistingFilter also catches exceptions
 * and reports them as code -5.
 */
using System;
using System.Web.Services;
using System.ComponentModel;
using RenbeRix.HelperClasses;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using EmailWhitelist = EvbeDex.ZallaLio.MailStore.EmailWhitelist;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Utilities;

namespace RenbeRix.Services
{
    public partial class svcServerAdmin : WebService
    {
        /// <summary>
        /// Deletes a globally trusted sender
        /// </summary>
        /// <param name="authUsername">Login username</param>
        /// <param name="authPassword">Login password</param>
        /// <param name="addressOrDomain">Email address or domain name to remove</param>
        /// <returns>GenericResult</returns>
        [WebMethod(Description = "Deletes a globally trusted sender")]
        public GenericResult DeleteGlobalTrustedSender(string authUsername, string authPassword, [WSD("Email address or domain name to remove")] string addressOrDomain)
        {
            // The result starts as success (code 0, Result true). Each failure branch overwrites
            // all three fields before returning, so a result that reaches the end unchanged means
            // the removal was saved.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            // Login has three failure shapes that are checked in this order: null means the caller
            // is throttled, UserData.Empty means the credentials were rejected, and any other
            // value is a logged-in user. The null check comes first so the SecurityFlags read
            // further down never runs on a null reference.
            UserData loginUserData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (loginUserData == null)
            {
                // Code -20 is also used for the permission failure below, so a caller needs
                // Message to tell a lockout from a missing admin right.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (loginUserData == UserData.Empty)
            {
                // Code -1 is kept for rejected credentials only, which keeps it separate from the
                // lockout and permission cases that both use -20.
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!loginUserData.SecurityFlags.IsSystemAdmin)
            {
                // Any logged-in user who is not a system admin stops here, before any settings are
                // read.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                GlobalMailSettingsData globalSettings = RemoteWrapper.GetGlobalMailSettings(loginUserData);

                EmailWhitelist currentWhitelist = globalSettings.EmailWhitelist;
                // Checking membership first means an entry that is not on the list returns -7 and
                // no save call is made.
                if (!currentWhitelist.IsWhitelisted(addressOrDomain))
                {
                    result.Message = "The provided address or domain is not whitelisted";
                    result.ResultCode = -7;
                    result.Result = false;
                    return result;
                }

                // Removal is keyed by the same addressOrDomain string that IsWhitelisted just
                // accepted.
                currentWhitelist.RemoveAddress(addressOrDomain);

                // The save is reached only after a successful membership check and removal, so a
                // request that fails never writes settings.
                RemoteWrapper.SetGlobalMailSettings(loginUserData, globalSettings);

            }
            catch (Exception e)
            {
                // Any exception from the fetch, the lookup, the removal or the save ends here as
                // code -5 with the exception text. Result is set to false, and the code falls
                // through to the shared return.
                result.Message = String.Format("Failed to delete global trusted sender due to exception: {0}", e.Message);
                result.Result = false;
                result.ResultCode = -5;
            }

            return result;
        }

        /// <summary>
        /// Adds a new greylisting filter
        /// </summary>
        /// <param name="authUsername">Login username</param>
        /// <param name="authPassword">Login password</param>
        /// <param name="filterType">The type of filter to add</param>
        /// <param name="ipRangeStart">Start of the IP range.  Required only when filterType is IPRange.</param>
        /// <param name="ipRangeEnd">End of the IP range.  Required only when filterType is IPRange.</param>
        /// <param name="ipAddress">IP address to be filtered.  Required only when filterType is IPAddress.</param>
        /// <param name="description">A brief description for display purposes</param>
        /// <param name="countryCode">Country code to be filtered.  Required only when filterType is Country.</param>
        /// <returns>GenericResult</returns>
        [WebMethod(Description = "Adds a new greylisting filter")]
        public GenericResult AddGreylistingFilter(string authUsername, string authPassword,
            [WSD("The type of filter to add", "Country,IPAddress,IPRange")]
            string filterType,
            [WSD("Start of the IP range.  Required only when filterType is IPRange.")]
            string ipRangeStart,
            [WSD("End of the IP range.  Required only when filterType is IPRange.")]
            string ipRangeEnd,
            [WSD("IP address to be filtered.  Required only when filterType is IPAddress.")]
            string ipAddress,
            [WSD("A brief description for display purposes")]
            string description,
            [WSD("Country code to be filtered.  Required only when filterType is Country.")]
            string countryCode)
        {
            // Same success-by-default result as the other methods. Each validation failure below
            // returns its own code before anything is saved.
            var result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            // This is the same three-stage login gate as in DeleteGlobalTrustedSender, with the
            // same codes (-20 for throttled, -1 for bad credentials, -20 for not admin).
            UserData loginUserData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (loginUserData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (loginUserData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!loginUserData.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            GreylistBypassConfig greylistBypassConfig = RemoteWrapper.GetGreylistBypass(loginUserData);

            // One validator serves both the single-address branch and both ends of the range
            // branch, so all three inputs follow the same IPv4 rule.
            Func<string, bool> isValidIPFunc = s =>
            {
                const string ipv4AddressRegexPattern = @"^([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5])\z";
                if (!Regex.Match(s, ipv4AddressRegexPattern).Success)
                    return false;
                return true;
            };

            // Each recognised type appends exactly one entry to one list of the fetched config.
            // The error codes show which input failed: -2 for the type, -3 for the country code,
            // -4 for the address, and -5 and -6 for the range start and end.
            if (filterType.EqualsInvariant("country"))
            {
                //Validate country code
                if (!ZallaLio.Config.Geo.CountryCode.countryCodes.Any(cc => cc.EqualsInvariant(countryCode)))
                {
                    result.ResultCode = -3;
                    result.Message = String.Format("Unknown countryCode: {0}", countryCode);
                    result.Result = false;
                    return result;
                }

                // No existing entry is checked first. Adding the same country twice stores two
                // entries, and DeleteGreylistingFilter removes only the first one it finds.
                greylistBypassConfig.countryCodeList.Add(new CountryCodeConfig { countryCode = countryCode, description = description });
            }
            else if (filterType.EqualsInvariant("ipaddress"))
            {
                // Only the ipAddress argument is checked in this branch. The range and country
                // arguments are ignored for this filter type.
                if (!isValidIPFunc(ipAddress))
                {
                    result.ResultCode = -4;
                    result.Message = String.Format("Invalid ipAddress: {0}", ipAddress);
                    result.Result = false;
                    return result;
                }

                // As with countries, a repeated address is appended again instead of being
                // rejected or merged.
                greylistBypassConfig.ipList.Add(new IpConfig { description = description, ipStr = ipAddress });
            }
            else if (filterType.EqualsInvariant("iprange"))
            {
                // The start is checked before the end, so a request with two bad ends reports only
                // -5.
                if (!isValidIPFunc(ipRangeStart))
                {
                    result.ResultCode = -5;
                    result.Message = String.Format("Invalid ipRangeStart: {0}", ipRangeStart);
                    result.Result = false;
                    return result;
                }

                if (!isValidIPFunc(ipRangeEnd))
                {
                    result.ResultCode = -6;
                    result.Message = String.Format("Invalid ipRangeEnd: {0}", ipRangeEnd);
                    result.Result = false;
                    return result;
                }

                // The two ends are only checked as separate addresses. Their order is not
                // compared, so the stored range keeps the start and end exactly as the caller sent
                // them.
                greylistBypassConfig.ipRangeList.Add(new IpRangeConfig(ipRangeStart, ipRangeEnd, description));
            }
            else
            {
                // An unrecognised filterType returns before the save, so the fetched config is
                // discarded unchanged.
                result.ResultCode = -2;
                result.Message = String.Format("Unknown filterType {0}. Expected Country, IPAddress, or IPRange", filterType);
                result.Result = false;
                return result;
            }

            // This is the single save point. Every failure branch above returns first, so an
            // invalid request never writes the bypass configuration.
            RemoteWrapper.SetGreylistBypass(loginUserData, greylistBypassConfig);

            return result;
        }

        /// <summary>
        /// Returns a list of all currently configured greylisting filters
        /// </summary>
        /// <param name="authUsername">Login username</param>
        /// <param name="authPassword">Login password</param>
        /// <returns>GreylistingFilterListResult</returns>
        [WebMethod(Description = "Returns a list of all currently configured greylisting filters")]
        public GreylistingFilterListResult ListGreylistingFilters(string authUsername, string authPassword)
        {
            // The result starts as success. An empty configuration simply returns an empty Filters
            // list with code 0.
            var result = new GreylistingFilterListResult { Message = "", ResultCode = 0, Result = true };

            UserData loginUserData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (loginUserData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (loginUserData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!loginUserData.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // This method only reads. No Set call follows, so listing never changes stored
                // filters.
                GreylistBypassConfig greylistBypassConfig = RemoteWrapper.GetGreylistBypass(loginUserData);
                // All three lists are flattened into one list in a fixed order: countries, then
                // single addresses, then ranges. The FilterType strings match the values
                // AddGreylistingFilter and DeleteGreylistingFilter accept, and each entry fills
                // only the fields of its own type.
                result.Filters.AddRange(greylistBypassConfig.countryCodeList.Select(cc => new GreylistingFilterResult { CountryCode = cc.countryCode, Description = cc.description, FilterType = "Country" }));
                result.Filters.AddRange(greylistBypassConfig.ipList.Select(ipconfig => new GreylistingFilterResult { IPAddress = ipconfig.ipStr, Description = ipconfig.description, FilterType = "IPAddress" }));
                result.Filters.AddRange(greylistBypassConfig.ipRangeList.Select(iprange => new GreylistingFilterResult { IPRangeStart = iprange.startIp, IPRangeEnd = iprange.endIp, Description = iprange.description, FilterType = "IPRange" }));
            }
            catch (Exception e)
            {
                // Because the three AddRange calls run in sequence, a failure part-way leaves the
                // entries already added in Filters, even though Result is false.
                result.ResultCode = -5;
                result.Message = "Failed to retrieve list due to the following exception: " + e.Message;
                result.Result = false;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Removes a greylisting filter
        /// </summary>
        /// <param name="authUsername">Login username</param>
        /// <param name="authPassword">Login password</param>
        /// <param name="filterType">The filter type of the greylisting filter to remove</param>
        /// <param name="ipRangeStart">Start of the IP range used by the filter</param>
        /// <param name="ipRangeEnd">End of the IP range used by the filter</param>
        /// <param name="ipAddress">IP address of the filter</param>
        /// <param name="countryCode">Country code of the filter</param>
        /// <returns>GenericResult</returns>
        [WebMethod(Description = "Removes a greylisting filter")]
        public GenericResult DeleteGreylistingFilter(string authUsername, string authPassword,
            [WSD("The filter type of the greylisting filter to remove")]
            string filterType,
            [WSDOptional("Start of the IP range used by the filter")]
            string ipRangeStart,
            [WSDOptional("End of the IP range used by the filter")]
            string ipRangeEnd,
            [WSDOptional("IP address of the filter")]
            string ipAddress,
            [WSDOptional("Country code of the filter")]
            string countryCode
            )
        {
            // Same success-by-default result. Not-found and unknown-type cases both use code -2,
            // so Message tells them apart.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData loginUserData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (loginUserData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (loginUserData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!loginUserData.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // The config is fetched before filterType is examined. Only the argument that
                // belongs to the chosen type is used for matching.
                GreylistBypassConfig greylistBypassConfig = RemoteWrapper.GetGreylistBypass(loginUserData);

                if (filterType.EqualsInvariant("country"))
                {
                    // Only the first stored entry whose code matches is removed. A duplicate added
                    // by AddGreylistingFilter needs a second call to remove.
                    CountryCodeConfig countryCodeConfig = greylistBypassConfig.countryCodeList.FirstOrDefault(cc => cc.countryCode.EqualsInvariant(countryCode));
                    if (countryCodeConfig == null)
                    {
                        result.Result = false;
                        result.ResultCode = -2;
                        result.Message = String.Format("Country filter \"{0}\" not found", countryCode);
                        return result;
                    }
                    greylistBypassConfig.countryCodeList.Remove(countryCodeConfig);
                }
                else if (filterType.EqualsInvariant("ipaddress"))
                {
                    // Addresses are matched as strings through EqualsInvariant, not as parsed
                    // addresses. A value must be sent in the form it was stored, for example as
                    // returned by ListGreylistingFilters.
                    IpConfig ipconfig = greylistBypassConfig.ipList.FirstOrDefault(ip => ip.ipStr.EqualsInvariant(ipAddress));
                    if (ipconfig == null)
                    {
                        result.Result = false;
                        result.ResultCode = -2;
                        result.Message = String.Format("IPAddress filter \"{0}\" not found", ipAddress);
                        return result;
                    }
                    greylistBypassConfig.ipList.Remove(ipconfig);
                }
                else if (filterType.EqualsInvariant("iprange"))
                {
                    // A range matches only when both its start and its end strings match. A
                    // request with the right start but a different end returns -2.
                    IpRangeConfig iprangeconfig = greylistBypassConfig.ipRangeList.FirstOrDefault(ip => ip.startIp.EqualsInvariant(ipRangeStart) && ip.endIp.EqualsInvariant(ipRangeEnd));
                    if (iprangeconfig == null)
                    {
                        result.Result = false;
                        result.ResultCode = -2;
                        result.Message = String.Format("IPRange filter \"{0}-{1}\" not found", ipRangeStart, ipRangeEnd);
                        return result;
                    }
                    greylistBypassConfig.ipRangeList.Remove(iprangeconfig);
                }
                else
                {
                    // An unknown type returns -2 from inside the try, so no save happens. Any
                    // exception from the fetch or the save still reaches the catch below.
                    result.ResultCode = -2;
                    result.Message = String.Format("Unknown filterType {0}. Expected Country, IPAddress, or IPRange", filterType);
                    result.Result = false;
                    return result;
                }

                // This line is reached only after one entry has been found and removed, so a
                // not-found request never writes the configuration.
                RemoteWrapper.SetGreylistBypass(loginUserData, greylistBypassConfig);
            }
            catch (Exception e)
            {
                // The failure becomes code -5 with the exception text, and the method falls
                // through to the shared return.
                result.Message = String.Format("Failed to delete greylisting filter due to exception: {0}", e.Message);
                result.ResultCode = -5;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the currently configured whitelist entries
        /// </summary>
        /// <param name="authUsername">Login username</param>
        /// <param name="authPassword">Login password</param>
        /// <returns>WhitelistListResult</returns>
        [WebMethod(Description = "Returns the currently configured whitelist entries")]
        [Obsolete("GetWhitelistEntries2 should be used instead.")]
        public WhitelistListResult GetWhitelistEntries(string authUsername, string authPassword)
        {
            // Entries are built from the per-service IP access lists, not from the greylisting
            // configuration.
            var result = new WhitelistListResult { Message = "", ResultCode = 0, Result = true };

            UserData loginUserData = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (loginUserData == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (loginUserData == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!loginUserData.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // Each service's access list is fetched separately and filtered to WhiteList
                // entries, so every other DataType is dropped. The Where filters run only when the
                // loops below enumerate them, which still happens inside the try.
                IEnumerable<IPAccessData> smtpWhitelist = RemoteWrapper.GetIpAccess(loginUserData, ServiceType.Smtp).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                IEnumerable<IPAccessData> popWhitelist = RemoteWrapper.GetIpAccess(loginUserData, ServiceType.Pop).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                IEnumerable<IPAccessData> imapWhitelist = RemoteWrapper.GetIpAccess(loginUserData, ServiceType.Imap).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                var all = new Dictionary<string, WhitelistResult>();
                foreach (IPAccessData ip in smtpWhitelist)
                {
                    // For an address that is already present, only this service's flag is set.
                    // Description keeps the text from the first service that listed it, because
                    // SMTP is processed before POP and POP before IMAP.
                    if (all.ContainsKey(ip.Address))
                    {
                        all[ip.Address].SMTPWhitelisted = true;
                        continue;
                    }
                    var wr = new WhitelistResult
                        {
                            Description = ip.Description,
                            SMTPWhitelisted = true
                        };
                    if (ip.Address.IndexOf('-') > -1)
                    {
                        String[] parts = ip.Address.Split('-');
                        wr.IPRangeEnd = parts[1];
                        wr.IPRangeStart = parts[0];
                    }
                    else
                    {
                        wr.IPAddress = ip.Address;
                    }
                    // The key is the whole unsplit string, so a range merges across services only
                    // when its text is identical in each list.
                    all[ip.Address] = wr;
                }
                foreach (IPAccessData ip in popWhitelist)
                {
                    // The POP pass follows the same merge rule as the SMTP pass. An address first
                    // seen here gets its Description from the POP entry.
                    if (all.ContainsKey(ip.Address))
                    {
                        all[ip.Address].POPWhitelisted = true;
                        continue;
                    }
                    var wr = new WhitelistResult
                        {
                            Description = ip.Description,
                            POPWhitelisted = true
                        };
                    if (ip.Address.IndexOf('-') > -1)
                    {
                        String[] parts = ip.Address.Split('-');
                        wr.IPRangeEnd = parts[1];
                        wr.IPRangeStart = parts[0];
                    }
                    else
                    {
                        wr.IPAddress = ip.Address;
                    }
                    all[ip.Address] = wr;
                }
                foreach (IPAccessData ip in imapWhitelist)
                {
                    // The IMAP pass runs last, so it only adds new entries or sets IMAPWhitelisted
                    // on entries that already exist.
                    if (all.ContainsKey(ip.Address))
                    {
                        all[ip.Address].IMAPWhitelisted = true;
                        continue;
                    }
                    var wr = new WhitelistResult
                        {
                            Description = ip.Description,
                            IMAPWhitelisted = true
                        };
                    if (ip.Address.IndexOf('-') > -1)
                    {
                        String[] parts = ip.Address.Split('-');
                        wr.IPRangeEnd = parts[1];
                        wr.IPRangeStart = parts[0];
                    }
                    else
                    {
                        wr.IPAddress = ip.Address;
                    }
                    all[ip.Address] = wr;
                }
                // The entries come out in the order of Dictionary.Values, which the dictionary
                // type does not guarantee.
                result.Entries.AddRange(all.Values);
            }
            catch (Exception e)
            {
                // Any failure while fetching or merging leaves Entries empty, because the AddRange
                // above is the only place entries are added.
                result.Result = false;
                result.ResultCode = -5;
                result.Message = String.Format("Unable to get whitelist entries due to exception: " + e.Message);
            }

            return result;
        }
    }
}
