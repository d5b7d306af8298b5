/*
 * Administrative web methods that manage three server lists: the per-protocol IP blacklists for
 * SMTP, POP, IMAP and XMPP, the forwarding blacklist of domain names, and the SMTP authentication
 * bypass list. Every method first logs in with the passed credentials and goes on only for a
 * system administrator. It then reads a whole list through RemoteWrapper, changes it in memory and
 * writes the whole list back. Outcomes come back in Result, ResultCode and Message rather than as
 * exceptions. IP rules hold either one address or a range joined as "start-end", and every method
 * builds and parses that string the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using ZallaLio.Common;
using ZallaLio.Config;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// This web service modifies global settings and control for the server
    /// </summary>
    public partial class svcServerAdmin : WebService
    {
        #region Blacklisting

        /// <summary>
        /// Returns the currently configured blacklist entries
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <returns>Object indicating result of the operation, including a list of blacklist entries</returns>
        [WebMethod(Description = "Returns the currently configured blacklist entries")]
        public BlacklistListResult GetBlacklistEntries(string authUsername, string authPassword)
        {
            // The result starts out as a success. Each failure path below sets all three fields
            // before returning, so a result that is left untouched means the merge finished.
            BlacklistListResult result = new BlacklistListResult { Message = "", ResultCode = 0, Result = true };

            // Login has three outcomes, told apart below. Null is reported as a lockout after too
            // many attempts, UserData.Empty is a failed login, and any other value is the user
            // that every later RemoteWrapper call is made as.
            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                // Code -20 is also used for the permission failure below, so a caller can tell a
                // lockout from a non-administrator only by Message.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                // Valid credentials are not enough. Only accounts whose security flags mark them
                // as system administrators get past this point.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }


            // Entries is filled in a single step at the end. An exception in any read or in the
            // merge therefore returns code -5 with no partial list.
            try
            {
                // GetIpAccess runs right away for each service, but the Where filter that keeps
                // only BlackList rules is applied lazily when the foreach below enumerates it.
                IEnumerable<IPAccessData> smtpBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Smtp).Where(ipa => ipa.DataType == IPAccessDataType.BlackList);
                IEnumerable<IPAccessData> popBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Pop).Where(ipa => ipa.DataType == IPAccessDataType.BlackList);
                IEnumerable<IPAccessData> imapBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Imap).Where(ipa => ipa.DataType == IPAccessDataType.BlackList);
                IEnumerable<IPAccessData> xmppBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.XMPP).Where(ipa => ipa.DataType == IPAccessDataType.BlackList);

                Dictionary<string, BlacklistResult> entries = new Dictionary<string, BlacklistResult>();

                // SMTP is merged first, then POP, IMAP and XMPP. For an address that appears in
                // several lists, the kept Description is the one from the first list in that
                // order; later loops only set their own flag.
                foreach (IPAccessData entry in smtpBlacklistIps)
                {
                    if (entries.ContainsKey(entry.Address))
                    {
                        entries[entry.Address].SMTPBlacklisted = true;
                    }
                    else
                    {
                        BlacklistResult newEntry = new BlacklistResult { Description = entry.Description, SMTPBlacklisted = true };
                        if (entry.Address.IndexOf('-') > -1)
                        {
                            string[] addrParts = entry.Address.Split('-');
                            newEntry.IPRangeEnd = addrParts[1];
                            newEntry.IPRangeStart = addrParts[0];
                        }
                        else
                        {
                            // An address without a hyphen is a single IP, and the range fields
                            // stay unset.
                            newEntry.IPAddress = entry.Address;
                        }
                        entries[entry.Address] = newEntry;
                    }
                }

                // The POP, IMAP and XMPP loops repeat the SMTP merge and differ only in the flag
                // they set. An address first seen in one of these lists keeps the flags of the
                // earlier protocols at their defaults.
                foreach (IPAccessData entry in popBlacklistIps)
                {
                    if (entries.ContainsKey(entry.Address))
                    {
                        entries[entry.Address].POPBlacklisted = true;
                    }
                    else
                    {
                        BlacklistResult newEntry = new BlacklistResult { Description = entry.Description, POPBlacklisted = true };
                        if (entry.Address.IndexOf('-') > -1)
                        {
                            string[] addrParts = entry.Address.Split('-');
                            newEntry.IPRangeEnd = addrParts[1];
                            newEntry.IPRangeStart = addrParts[0];
                        }
                        else
                        {
                            newEntry.IPAddress = entry.Address;
                        }
                        entries[entry.Address] = newEntry;
                    }
                }

                foreach (IPAccessData entry in imapBlacklistIps)
                {
                    if (entries.ContainsKey(entry.Address))
                    {
                        entries[entry.Address].IMAPBlacklisted = true;
                    }
                    else
                    {
                        BlacklistResult newEntry = new BlacklistResult { Description = entry.Description, IMAPBlacklisted = true };
                        if (entry.Address.IndexOf('-') > -1)
                        {
                            string[] addrParts = entry.Address.Split('-');
                            newEntry.IPRangeEnd = addrParts[1];
                            newEntry.IPRangeStart = addrParts[0];
                        }
                        else
                        {
                            newEntry.IPAddress = entry.Address;
                        }
                        entries[entry.Address] = newEntry;
                    }
                }

                foreach (IPAccessData entry in xmppBlacklistIps)
                {
                    if (entries.ContainsKey(entry.Address))
                    {
                        entries[entry.Address].XMPPBlacklisted = true;
                    }
                    else
                    {
                        BlacklistResult newEntry = new BlacklistResult { Description = entry.Description, XMPPBlacklisted = true };
                        if (entry.Address.IndexOf('-') > -1)
                        {
                            string[] addrParts = entry.Address.Split('-');
                            newEntry.IPRangeEnd = addrParts[1];
                            newEntry.IPRangeStart = addrParts[0];
                        }
                        else
                        {
                            newEntry.IPAddress = entry.Address;
                        }
                        entries[entry.Address] = newEntry;
                    }
                }

                // One entry per distinct address string, each carrying a flag for every protocol
                // whose list held it.
                result.Entries.AddRange(entries.Values);
            }
            catch(Exception ex)
            {
                result.Result = false;
                result.ResultCode = -5;
                // The exception text is appended to the message so the caller sees why the remote
                // read failed.
                result.Message = string.Format("Unable to get blacklist entries due to exception: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Adds a new blacklist entry or edits an existing blacklist entry.  Pass either an IP address or a range, not both. To remove an entry set all protocols to false.  
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <param name="ipAddress">IP address to be blacklisted</param>
        /// <param name="ipRangeStart">Start of the IP range to be blacklisted</param>
        /// <param name="ipRangeEnd">End of the IP range to be blacklisted</param>
        /// <param name="blacklistSMTP">True to blacklist SMTP</param>
        /// <param name="blacklistPOP">True to blacklist POP</param>
        /// <param name="blacklistIMAP">True to blacklist IMAP</param>
        /// <param name="blacklistXMPP">True to blacklist XMPP</param>
        /// <param name="description">A brief description for display purposes</param>
        /// <returns>Object indicating result of the operation</returns>
        [WebMethod(Description = "Adds a new blacklist entry or edits an existing blacklist entry.  Pass either an IP address or a range, not both. To remove an entry set all protocols to false.")]
        public GenericResult SetBlacklistEntry(string authUsername, string authPassword,
            [WSD("IP address to be blacklisted")]string ipAddress,
            [WSD("Start of the IP range to be blacklisted")]string ipRangeStart,
            [WSD("End of the IP range to be blacklisted")]string ipRangeEnd,
            [WSD("True to blacklist SMTP")]bool blacklistSMTP,
            [WSD("True to blacklist POP")]bool blacklistPOP,
            [WSD("True to blacklist IMAP")]bool blacklistIMAP,
            [WSD("True to blacklist XMPP")] bool blacklistXMPP,
            [WSD("A brief description for display purposes")]string description)
        {
            // The result starts as a success. It is overwritten only by the login checks, the
            // address check or a caught exception.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // A single address and a range are mutually exclusive. The check applies only when
            // ipAddress is filled; when it is empty, the range fields are used as given.
            if (ipAddress.HasValue())
            {
                if (ipRangeStart.HasValue() || ipRangeEnd.HasValue())
                {
                    result.ResultCode = -2;
                    result.Message = "Unable to set both ipAddress and ipRangeStart or ipRangeEnd";
                    result.Result = false;
                    return result;
                }
            }

            try
            {
                string address = ipAddress.HasValue() ? ipAddress : string.Format("{0}-{1}", ipRangeStart, ipRangeEnd);

                // One entry object is shared by every list it is added to. Its description reaches
                // only the lists where the address is newly added.
                IPAccessData entry = new IPAccessData { Address = address, Description = description, DataType = IPAccessDataType.BlackList };

                // The lists are kept unfiltered so that the arrays later passed to SetIpAccess
                // still hold every non-blacklist rule that was read, not only the blacklist ones.
                List<IPAccessData> smtpBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Smtp).ToList();
                List<IPAccessData> popBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Pop).ToList();
                List<IPAccessData> imapBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.Imap).ToList();
                List<IPAccessData> xmppBlacklistIps =
                    RemoteWrapper.GetIpAccess(user, ServiceType.XMPP).ToList();

                // These flags record which services were modified, so only those lists are written
                // back.
                bool smtpChanged = false;
                bool popChanged = false;
                bool imapChanged = false;
                bool xmppChanged = false;

                // A match needs both the BlackList type and the same address under
                // EqualsInvariant. A rule of another type with the same address is never found
                // here and is never removed.
                IPAccessData smtpExisting = smtpBlacklistIps.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.BlackList && ipad.Address.EqualsInvariant(address));
                IPAccessData popExisting = popBlacklistIps.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.BlackList && ipad.Address.EqualsInvariant(address));
                IPAccessData imapExisting = imapBlacklistIps.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.BlackList && ipad.Address.EqualsInvariant(address));
                IPAccessData xmppExisting = xmppBlacklistIps.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.BlackList && ipad.Address.EqualsInvariant(address));

                // Every protocol follows the same four cases. Wanted and missing means add;
                // unwanted and present means remove; in the other two cases nothing happens.
                // Passing all four flags false removes the address everywhere. Repeating a call
                // with the same flags writes nothing, and the description of an entry that already
                // exists stays as it was.
                if (blacklistSMTP && smtpExisting == null)
                {
                    smtpBlacklistIps.Add(entry);
                    smtpChanged = true;
                }
                else if (!blacklistSMTP && smtpExisting != null)
                {
                    smtpBlacklistIps.Remove(smtpExisting);
                    smtpChanged = true;
                }

                if (blacklistPOP && popExisting == null)
                {
                    popBlacklistIps.Add(entry);
                    popChanged = true;
                }
                else if (!blacklistPOP && popExisting != null)
                {
                    popBlacklistIps.Remove(popExisting);
                    popChanged = true;
                }

                if (blacklistIMAP && imapExisting == null)
                {
                    imapBlacklistIps.Add(entry);
                    imapChanged = true;
                }
                else if (!blacklistIMAP && imapExisting != null)
                {
                    imapBlacklistIps.Remove(imapExisting);
                    imapChanged = true;
                }

                if (blacklistXMPP && xmppExisting == null)
                {
                    xmppBlacklistIps.Add(entry);
                    xmppChanged = true;
                }
                else if (!blacklistXMPP && xmppExisting != null)
                {
                    xmppBlacklistIps.Remove(xmppExisting);
                    xmppChanged = true;
                }

                // Each changed service is written in its own call, in the order IMAP, POP, SMTP,
                // XMPP. If one call throws, the writes before it remain, the ones after it are
                // skipped, and the caller gets code -5.
                if (imapChanged)
                    RemoteWrapper.SetIpAccess(user, imapBlacklistIps.ToArray(), ServiceType.Imap);
                
                if(popChanged)
                    RemoteWrapper.SetIpAccess(user, popBlacklistIps.ToArray(), ServiceType.Pop);

                if(smtpChanged)
                    RemoteWrapper.SetIpAccess(user, smtpBlacklistIps.ToArray(), ServiceType.Smtp);

                if (xmppChanged)
                    RemoteWrapper.SetIpAccess(user, xmppBlacklistIps.ToArray(), ServiceType.XMPP);
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -5;
                // The message carries the exception text, and no rollback of earlier service
                // writes is attempted.
                result.Message = string.Format("Unable to set blacklist entry due to exception: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Adds a forwarding blacklist entry to the server
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <param name="domainName">Domain name to blacklist</param>
        /// <returns>Object indicating result of the operation</returns>
        [WebMethod(Description = "Adds a forwarding blacklist entry to the server")]
        public GenericResult AddForwardingBlacklistEntry(string authUsername, string authPassword, [WSD("Domain name to blacklist")]string domainName)
        {
            // The result reports success unless login, the duplicate check or an exception
            // overwrites it.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // The forwarding blacklist is a flat list of domain strings. It is read whole,
                // changed in memory and written back whole by SetForwardBlackList.
                List<string> blacklist = RemoteWrapper.GetForwardBlackList(user).ToList();

                // A domain already present under EqualsInvariant is reported with code -2, and
                // nothing is written.
                if (blacklist.Any(s => s.EqualsInvariant(domainName)))
                {
                    result.Message = string.Format("Forwarding blacklist entry already exists for domain \"{0}\".", domainName);
                    result.Result = false;
                    result.ResultCode = -2;
                    return result;
                }

                // The new domain goes at the end of the list, after all existing entries.
                blacklist.Add(domainName);

                // The full array replaces what was read, so the list sent back holds every earlier
                // domain plus the new one.
                RemoteWrapper.SetForwardBlackList(user, blacklist.ToArray());
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to add forwarding blacklist entry due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Remove a forwarding blacklist entry from the server
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <param name="domainName">Domain name to remove from blacklist</param>
        /// <returns>Object indicating result of the operation</returns>
        [WebMethod(Description = "Remove a forwarding blacklist entry from the server")]
        public GenericResult DeleteForwardingBlacklistEntry(string authUsername, string authPassword, [WSD("Domain name to remove from blacklist")]string domainName)
        {
            // The result starts as a success. A missing domain or an exception overwrites it.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                List<string> blacklist = RemoteWrapper.GetForwardBlackList(user).ToList();

                // A domain not found under EqualsInvariant returns code -2 without writing
                // anything.
                if (blacklist.FirstOrDefault(s => s.EqualsInvariant(domainName)) == null)
                {
                    result.Result = false;
                    result.ResultCode = -2;
                    result.Message = string.Format("Unable to find forward blacklist entry with domain name \"{0}\"", domainName);
                    return result;
                }

                // List.Remove takes out only the first element equal to domainName under the
                // default string comparison.
                blacklist.Remove(domainName);

                // The remaining domains are written back as one array.
                RemoteWrapper.SetForwardBlackList(user, blacklist.ToArray());
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to delete forward blacklist entry due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns all current forwarding blacklist entries
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <returns>Object indicating result of the operation, including a list of blacklist entries</returns>
        [WebMethod(Description = "Returns all current forwarding blacklist entries")]
        public ForwardingBlacklistRuleResult ListForwardingBlacklistEntries(string authUsername, string authPassword)
        {
            // BlacklistedDomains is filled only after the read succeeds.
            ForwardingBlacklistRuleResult result = new ForwardingBlacklistRuleResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // The domains are copied in the order GetForwardBlackList returns them. An
                // exception leaves the list unfilled and sets code -5.
                string[] blacklist = RemoteWrapper.GetForwardBlackList(user);
                result.BlacklistedDomains.AddRange(blacklist);
            }
            catch (Exception ex)
            {
                result.ResultCode = -5;
                result.Message = "Unable to list forward blacklist rules due to exception: " + ex.Message;
                result.Result = false;
            }

            return result;
        }

        #endregion

        #region Authentication whitelisting

        /// <summary>
        /// Adds a new SMTP authentication bypass rule.  Pass either an IP Address or a range, not both.  
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <param name="ipAddress">IP address</param>
        /// <param name="ipRangeStart">Start of the IP range</param>
        /// <param name="ipRangeEnd">End of the IP range</param>
        /// <param name="description">A brief description for display purposes</param>
        /// <returns>Object indicating result of the operation</returns>
        [WebMethod(Description = "Adds a new SMTP authentication bypass rule.  Pass either an IP Address or a range, not both.")]
        public GenericResult AddSmtpAuthenticationBypass(string authUsername, string authPassword,
            [WSD("IP address")]string ipAddress,
            [WSD("Start of the IP range")]string ipRangeStart,
            [WSD("End of the IP range")]string ipRangeEnd,
            [WSD("A brief description for display purposes")]string description)
        {
            // The result starts as a success. It also stays a success when the address is already
            // present, as shown below.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Same exclusivity rule as for blacklist entries: a filled ipAddress together with any
            // range field is rejected with code -2 before anything is read.
            if (ipAddress.HasValue())
            {
                if (ipRangeStart.HasValue() || ipRangeEnd.HasValue())
                {
                    result.ResultCode = -2;
                    result.Message = "Unable to set both ipAddress and ipRangeStart or ipRangeEnd";
                    result.Result = false;
                    return result;
                }
            }

            try
            {
                GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(user);

                // The address uses the same "start-end" form as the IP blacklists. A range
                // therefore must be deleted later with the same start and end strings.
                string address = ipAddress.HasValue() ? ipAddress : string.Format("{0}-{1}", ipRangeStart, ipRangeEnd);

                // The description is stored only if this address is new to the list.
                SMTPAuthBypassItem bypassItem = new SMTPAuthBypassItem { address = address, description = description };

                // Bypass entries are matched by address alone, using EqualsInvariant.
                List<SMTPAuthBypassItem> authWhitelist = RemoteWrapper.GetSMTPAuthWhiteList(user);
                // An address that is already listed is not added again and its description is not
                // updated. The list is still written back and success is returned, unlike the
                // forwarding blacklist, which reports a duplicate as -2.
                if (!authWhitelist.Any(bypass => bypass.address.EqualsInvariant(address)))
                    authWhitelist.Add(bypassItem);

                // The whole list, changed or not, is passed back to SetSMTPAuthWhiteList.
                RemoteWrapper.SetSMTPAuthWhiteList(user, authWhitelist);
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -5;
                result.Message = string.Format("Unable to set SMTP authentication entry due to exception: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Deletes an SMTP authentication bypass rule.  Pass either an IP Address or a range, not both.  
        /// </summary>
        /// <param name="authUsername">Administrative Username</param>
        /// <param name="authPassword">Administrative Password</param>
        /// <param name="ipAddress">IP address</param>
        /// <param name="ipRangeStart">Start of the IP range</param>
        /// <param name="ipRangeEnd">End of the IP range</param>
        /// <returns>Object indicating result of the operation</returns>
        [WebMethod(Description = "Deletes an SMTP authentication bypass rule.  Pass either an IP Address or a range, not both.")]
        public GenericResult DeleteSmtpAuthenticationBypass(string authUsername, string authPassword,
            [WSD("IP address")]string ipAddress,
            [WSD("Start of the IP range")]string ipRangeStart,
            [WSD("End of the IP range")]string ipRangeEnd)
        {
            // The result starts as a success. The login checks, the address check, a missing entry
            // or an exception overwrite it.
            GenericResult result = new GenericResult { Message = "", ResultCode = 0, Result = true };

            UserData user = RemoteWrapper.Login(authUsername, authPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // A filled ipAddress together with a range field is rejected with code -2 before any
            // read.
            if (ipAddress.HasValue())
            {
                if (ipRangeStart.HasValue() || ipRangeEnd.HasValue())
                {
                    result.ResultCode = -2;
                    result.Message = "Unable to set both ipAddress and ipRangeStart or ipRangeEnd";
                    result.Result = false;
                    return result;
                }
            }

            try
            {
                GlobalMailSettingsData gms = RemoteWrapper.GetGlobalMailSettings(user);

                // The address is rebuilt exactly as in AddSmtpAuthenticationBypass. A single IP
                // therefore never matches a range entry, and a range matches only when both ends
                // are given as they were when it was added.
                string address = ipAddress.HasValue() ? ipAddress : string.Format("{0}-{1}", ipRangeStart, ipRangeEnd);

                List<SMTPAuthBypassItem> authWhitelist = RemoteWrapper.GetSMTPAuthWhiteList(user);
                SMTPAuthBypassItem bypassItem = authWhitelist.FirstOrDefault(bypass => bypass.address.EqualsInvariant(address));
                // A missing entry returns code -3, unlike the -2 used when a forwarding blacklist
                // entry is not found, and nothing is written.
                if (bypassItem == null)
                {
                    result.Message = string.Format("Unknown SMTP authentication bypass entry {0}", address);
                    result.Result = false;
                    result.ResultCode = -3;
                    return result;
                }
                // The exact object found is removed, so only the first entry whose address matches
                // is dropped.
                authWhitelist.Remove(bypassItem);

                // The shortened list replaces the whole bypass list on the server.
                RemoteWrapper.SetSMTPAuthWhiteList(user, authWhitelist);
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -5;
                // The exception text is appended to the message, and code -5 matches the other
                // methods' failure code.
                result.Message = string.Format("Unable to set whitelist entry due to exception: " + ex.Message);
            }

            return result;
        }


        #endregion
    }
}
