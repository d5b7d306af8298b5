/*
 * Exposes SOAP web methods that let a system administrator read and change per-service IP
 * whitelists for SMTP, POP, IMAP, XMPP and the greylist bypass list. Every method first logs in
 * through RemoteWrapper.Login and stops with a result code unless the user is a system
 * administrator. It then reads the per-service IP access lists through RemoteWrapper.GetIpAccess.
 * GetWhitelistEntries2 merges the whitelist-typed entries of all five lists into one record per
 * address string. SetWhitelistEntry and SetWhitelistEntry2 add or remove one address per service
 * and write back only the lists that changed through RemoteWrapper.SetIpAccess, using one address
 * form: a single IP, or a range written as start-end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Services;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using ServiceType = ZallaLio.RemoteInterface.DataClasses.ServerType;
using EvbeDex.Common.Attributes;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    public partial class svcServerAdmin : WebService
    {
        /// <summary>
        /// Returns the currently configured whitelist entries
        /// </summary>
        /// <param name="authUsername">Authenticated email address of an administrator</param>
        /// <param name="authPassword">Password of the authenticated email address</param>
        /// <returns>The whitelist entries</returns>
        [WebMethod(Description = "Returns the currently configured whitelist entries")]
        public WhitelistListResult2 GetWhitelistEntries2(string authUsername, string authPassword)
        {
            // The result starts as success with code 0 and an empty message. Each failure path
            // below overwrites all three fields and returns early, so reaching the end without an
            // exception means success.
            var result = new WhitelistListResult2
                             {
                                 Message = "",
                                 ResultCode = 0,
                                 Result = true
                             };

            // Login has three outcomes that the code tells apart: null is reported as the
            // too-many-attempts lockout, UserData.Empty as bad credentials, and any other user
            // goes on to the permission check. Null must be tested before SecurityFlags is read.
            var user = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (user == null)
            {
                // Code -20 is shared by the lockout case and the permission failure below, so
                // callers can only tell them apart by Message.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }

            if (user == UserData.Empty)
            {
                // Code -1 marks wrong credentials and is distinct from the lockout code.
                result.ResultCode = -1;
                result.Message = string.Format("Failed to log in.");
                result.Result = false;
                return result;
            }

            // Only system administrators may read the whitelists. A valid login without that flag
            // ends here before any list is fetched.
            if (user.SecurityFlags.IsSystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // A service list can hold other kinds of IP access data, so only entries typed
                // WhiteList are kept. The GetIpAccess calls run here, but the Where filters are
                // lazy and run inside the foreach loops below, still within this try block.
                var smtpWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Smtp).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                var popWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Pop).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                var imapWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Imap).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                var xmppWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.XMPP).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);
                // For the greylist service, a whitelist entry means greylisting is skipped for
                // that address. That is why it maps to GreylistingDisabled rather than to a
                // whitelist flag.
                var greylistDisabled = RemoteWrapper.GetIpAccess(user, ServiceType.GreyList).Where(ipa => ipa.DataType == IPAccessDataType.WhiteList);

                // Keyed by the exact address string, so one record collects the flags of every
                // service that lists the same address. The loops run in the order SMTP, POP, IMAP,
                // XMPP, greylist, and whichever list first holds an address supplies its
                // Description; later lists only set their flag. Two strings naming the same range
                // with different text stay separate records.
                var results = new Dictionary<string, WhitelistResult2>();
                foreach (var entry in smtpWhitelist)
                {
                    // A repeated address within the SMTP list only sets the flag again and is not
                    // added a second time.
                    if (results.ContainsKey(entry.Address))
                    {
                        results[entry.Address].SMTPWhitelisted = true;
                        continue;
                    }

                    var whitelist = new WhitelistResult2
                                        {
                                            Description = entry.Description,
                                            SMTPWhitelisted = true
                                        };
                    if (entry.Address.IndexOf('-') > -1)
                    {
                        // Only the first two pieces of the split are used, so any text after a
                        // second dash is dropped. A lone dash yields an empty start and an empty
                        // end.
                        var rangeParts = entry.Address.Split(new[] { '-' });
                        whitelist.IPRangeEnd = rangeParts[1];
                        whitelist.IPRangeStart = rangeParts[0];
                    }
                    else
                        whitelist.IPAddress = entry.Address;

                    // Stored under the raw address rather than the split parts, so the later loops
                    // match on the same key.
                    results[entry.Address] = whitelist;
                }

                foreach (var entry in popWhitelist)
                {
                    // From here on the key may already exist from the SMTP pass. In that case only
                    // POPWhitelisted is added, and the description and address fields taken from
                    // SMTP are kept.
                    if (results.ContainsKey(entry.Address))
                    {
                        results[entry.Address].POPWhitelisted = true;
                        continue;
                    }

                    // Reached only for addresses that no earlier list held, so POP becomes the
                    // source of the description.
                    var whitelist = new WhitelistResult2
                                        {
                                            Description = entry.Description,
                                            POPWhitelisted = true
                                        };
                    // Same range parsing as the SMTP pass. Any change to the address format has to
                    // be made in all five loops.
                    if (entry.Address.IndexOf('-') > -1)
                    {
                        var rangeParts = entry.Address.Split(new[] { '-' });
                        whitelist.IPRangeEnd = rangeParts[1];
                        whitelist.IPRangeStart = rangeParts[0];
                    }
                    else
                        whitelist.IPAddress = entry.Address;

                    results[entry.Address] = whitelist;
                }

                foreach (var entry in imapWhitelist)
                {
                    // IMAP flags merge into records created by SMTP or POP in the same way.
                    if (results.ContainsKey(entry.Address))
                    {
                        results[entry.Address].IMAPWhitelisted = true;
                        continue;
                    }

                    var whitelist = new WhitelistResult2
                                        {
                                            Description = entry.Description,
                                            IMAPWhitelisted = true
                                        };
                    if (entry.Address.IndexOf('-') > -1)
                    {
                        var rangeParts = entry.Address.Split(new[] { '-' });
                        whitelist.IPRangeEnd = rangeParts[1];
                        whitelist.IPRangeStart = rangeParts[0];
                    }
                    else
                        whitelist.IPAddress = entry.Address;

                    results[entry.Address] = whitelist;
                }

                foreach (var entry in xmppWhitelist)
                {
                    // XMPP entries merge in the same way, adding to any record already built from
                    // the mail services.
                    if (results.ContainsKey(entry.Address))
                    {
                        results[entry.Address].XMPPWhitelisted = true;
                        continue;
                    }

                    var whitelist = new WhitelistResult2
                    {
                        Description = entry.Description,
                        XMPPWhitelisted = true
                    };
                    if (entry.Address.IndexOf('-') > -1)
                    {
                        var rangeParts = entry.Address.Split(new[] { '-' });
                        whitelist.IPRangeEnd = rangeParts[1];
                        whitelist.IPRangeStart = rangeParts[0];
                    }
                    else
                        whitelist.IPAddress = entry.Address;

                    results[entry.Address] = whitelist;
                }

                foreach (var entry in greylistDisabled)
                {
                    // A greylist entry whose address matches one from any service list only turns
                    // on GreylistingDisabled for that record.
                    if (results.ContainsKey(entry.Address))
                    {
                        results[entry.Address].GreylistingDisabled = true;
                        continue;
                    }

                    // An address that appears only on the greylist list yields a record with every
                    // whitelist flag false and only GreylistingDisabled set.
                    var whitelist = new WhitelistResult2
                    {
                        Description = entry.Description,
                        GreylistingDisabled = true
                    };
                    if (entry.Address.IndexOf('-') > -1)
                    {
                        var rangeParts = entry.Address.Split(new[] { '-' });
                        whitelist.IPRangeEnd = rangeParts[1];
                        whitelist.IPRangeStart = rangeParts[0];
                    }
                    else
                        whitelist.IPAddress = entry.Address;

                    results[entry.Address] = whitelist;
                }
                // The merge happens in a local dictionary and Entries is filled only here, one
                // record per distinct address string. With no whitelist entries at all, nothing is
                // added and the result still reports success.
                result.Entries.AddRange(results.Values);
            }
            catch (Exception ex)
            {
                // An exception while fetching or merging becomes code -5 with the exception text.
                // Because Entries is filled only at the end, a failed call returns no partial
                // list.
                result.Result = false;
                result.ResultCode = -5;
                result.Message = string.Format("Unable to get whitelist entries due to exception: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Checks authentication and permissions,
        /// Adds a whitelist entry to SMTP, POP, and/or IMAP
        /// </summary>
        /// <param name="authUsername">Authenticated email address of an administrator</param>
        /// <param name="authPassword">Password of the authenticated email address</param>
        /// <param name="ipAddress">An IP Address to whitelist</param>
        /// <param name="ipRangeStart">The start of an IP range being whitelisted</param>
        /// <param name="ipRangeEnd">The end of an IP range being whitelisted</param>
        /// <param name="whitelistSMTP">True if the address should be whitelisted in SMTP</param>
        /// <param name="whitelistPOP">True if the address should be whitelisted in POP</param>
        /// <param name="whitelistIMAP">True if the address should be whitelisted in IMAP</param>
        /// <param name="description">A human-readable description for the entry</param>
        /// <returns>Success or failure</returns>
        [WebMethod(Description = "Adds a new whitelist entry or edits an existing whitelist entry.  Pass either an IP address or a range, not both. To remove an entry set all protocols to false.")]
        [Obsolete("SetWhitelistEntry2 should be used instead.", false)]
        public GenericResult SetWhitelistEntry(string authUsername, string authPassword, [WSD("IP address to be whitelisted")] string ipAddress, [WSD("Start of the IP range to be whitelisted")] string ipRangeStart, [WSD("End of the IP range to be whitelisted")] string ipRangeEnd, [WSD("True to whitelist SMTP")] bool whitelistSMTP, [WSD("True to whitelist POP")] bool whitelistPOP, [WSD("True to whitelist IMAP")] bool whitelistIMAP, [WSD("A brief description for display purposes")] string description)
        {
            var result = new GenericResult
            {
                Message = "",
                ResultCode = 0,
                Result = true
            };

            // The same login and permission checks as GetWhitelistEntries2 follow, returning the
            // same codes -20, -1 and -20.
            var user = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }

            if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = string.Format("Failed to log in.");
                result.Result = false;
                return result;
            }

            if (user.SecurityFlags.IsSystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Only a single IP combined with any range part is rejected, as code -2. No other
            // check is made: a start without an end is accepted, and with all three empty the
            // address built below becomes a lone dash.
            if (ipAddress.HasValue())
                if (ipRangeStart.HasValue() || ipRangeEnd.HasValue())
                {
                    result.ResultCode = -2;
                    result.Message = "Unable to set both ipAddress and ipRangeStart or ipRangeEnd";
                    result.Result = false;
                    return result;
                }

            try
            {
                var address = ipAddress.HasValue() ? ipAddress : string.Format("{0}-{1}", ipRangeStart, ipRangeEnd);
                // One instance is built up front and added to every service list that needs it, so
                // the same object may sit in several lists before they are written back.
                var newWhitelist = new IPAccessData()
                                       {
                                           Address = address,
                                           Description = description,
                                           DataType = IPAccessDataType.WhiteList
                                       };

                // The full lists are loaded, not just the whitelist entries. Each list is written
                // back in full through SetIpAccess, so entries of other types have to stay in the
                // local copy.
                var smtpWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Smtp).ToList();
                var imapWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Imap).ToList();
                var popWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Pop).ToList();
                // These flags keep any service whose stored state already matches the request from
                // being written at all.
                var changedSmtp = false;
                var changedImap = false;
                var changedPop = false;

                //Find any by the same IP
                var foundSmtp = smtpWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                // Addresses match through EqualsInvariant on the whole string, so a range is found
                // only when its start and end text match what was saved. Only the first whitelist
                // match in each service is taken.
                var foundPop = popWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                var foundImap = imapWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));

                // Each service follows the same four cases. Requested and absent adds the new
                // entry; not requested and present removes the found entry; requested and present,
                // or not requested and absent, changes nothing. So an existing entry keeps its old
                // description, and a new description applies only where the address is newly
                // added.
                if (whitelistSMTP && foundSmtp == null)
                {
                    smtpWhitelist.Add(newWhitelist);
                    changedSmtp = true;
                }
                else if (whitelistSMTP == false && foundSmtp != null)
                {
                    // Passing false for a service is how an address is removed from it. False for
                    // all three removes it from SMTP, POP and IMAP; this method never touches the
                    // XMPP or greylist lists.
                    smtpWhitelist.Remove(foundSmtp);
                    changedSmtp = true;
                }

                if (whitelistPOP && foundPop == null)
                {
                    popWhitelist.Add(newWhitelist);
                    changedPop = true;
                }
                else if (whitelistPOP == false && foundPop != null)
                {
                    popWhitelist.Remove(foundPop);
                    changedPop = true;
                }

                if (whitelistIMAP && foundImap == null)
                {
                    imapWhitelist.Add(newWhitelist);
                    changedImap = true;
                }
                else if (whitelistIMAP == false && foundImap != null)
                {
                    imapWhitelist.Remove(foundImap);
                    changedImap = true;
                }

                // Writes happen one service at a time, in IMAP, POP, SMTP order, with no undo. An
                // exception from a later write leaves earlier services already saved while the
                // call reports code -5.
                if (changedImap)
                    RemoteWrapper.SetIpAccess(user, imapWhitelist.ToArray(), ServiceType.Imap);

                if (changedPop)
                    RemoteWrapper.SetIpAccess(user, popWhitelist.ToArray(), ServiceType.Pop);

                if (changedSmtp)
                    RemoteWrapper.SetIpAccess(user, smtpWhitelist.ToArray(), ServiceType.Smtp);
            }
            catch (Exception ex)
            {
                // Exceptions from reading, editing or writing the lists all end here as code -5
                // with the exception text appended.
                result.Result = false;
                result.ResultCode = -5;
                result.Message = string.Format("Unable to set whitelist entry due to exception: " + ex.Message);
            }


            return result;
        }

        /// <summary>
        /// Checks authentication and permissions,
        /// Adds a whitelist entry to SMTP, POP, and/or IMAP
        /// </summary>
        /// <param name="authUsername">Authenticated email address of an administrator</param>
        /// <param name="authPassword">Password of the authenticated email address</param>
        /// <param name="ipAddress">An IP Address to whitelist</param>
        /// <param name="ipRangeStart">The start of an IP range being whitelisted</param>
        /// <param name="ipRangeEnd">The end of an IP range being whitelisted</param>
        /// <param name="whitelistSMTP">True if the address should be whitelisted in SMTP</param>
        /// <param name="whitelistPOP">True if the address should be whitelisted in POP</param>
        /// <param name="whitelistIMAP">True if the address should be whitelisted in IMAP</param>
        /// <param name="whitelistXMPP">True if the address should be whitelisted in XMPP</param>
        /// <param name="disableGreylisting">True if the address should be whitelisted for greylisting</param>
        /// <param name="description">A human-readable description for the entry</param>
        /// <returns>Success or failure</returns>
        [WebMethod(Description = "Adds a new whitelist entry or edits an existing whitelist entry.  Pass either an IP address or a range, not both. To remove an entry set all protocols to false.")]
        public GenericResult SetWhitelistEntry2(string authUsername, string authPassword, [WSD("IP address to be whitelisted")] string ipAddress, [WSD("Start of the IP range to be whitelisted")] string ipRangeStart, [WSD("End of the IP range to be whitelisted")] string ipRangeEnd, [WSD("True to whitelist SMTP")] bool whitelistSMTP, [WSD("True to whitelist POP")] bool whitelistPOP, [WSD("True to whitelist IMAP")] bool whitelistIMAP, [WSD("True to whitelist XMPP")] bool whitelistXMPP, [WSD("True to disable greylisting")] bool disableGreylisting, [WSD("A brief description for display purposes")] string description)
        {
            // Behaves like SetWhitelistEntry extended to XMPP and the greylist list. The result
            // setup and the login and permission checks return the same codes.
            var result = new GenericResult
            {
                Message = "",
                ResultCode = 0,
                Result = true
            };

            var user = RemoteWrapper.Login(authUsername, authPassword, Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }

            if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = string.Format("Failed to log in.");
                result.Result = false;
                return result;
            }

            if (user.SecurityFlags.IsSystemAdmin == false)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Same rule as SetWhitelistEntry: an IP together with any range part returns -2, and
            // everything else goes on, with empty input becoming an address of just a dash.
            if (ipAddress.HasValue())
                if (ipRangeStart.HasValue() || ipRangeEnd.HasValue())
                {
                    result.ResultCode = -2;
                    result.Message = "Unable to set both ipAddress and ipRangeStart or ipRangeEnd";
                    result.Result = false;
                    return result;
                }

            try
            {
                // Built in the same start-end form as SetWhitelistEntry, so entries written by
                // either setter match each other and parse the same way in GetWhitelistEntries2.
                var address = ipAddress.HasValue() ? ipAddress : string.Format("{0}-{1}", ipRangeStart, ipRangeEnd);
                var newWhitelist = new IPAccessData()
                {
                    Address = address,
                    Description = description,
                    DataType = IPAccessDataType.WhiteList
                };

                var smtpWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Smtp).ToList();
                var imapWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Imap).ToList();
                var popWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.Pop).ToList();
                var xmppWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.XMPP).ToList();
                // The greylist list is edited like the others, but a whitelist entry there turns
                // greylisting off for the address, hence the disableGreylisting flag.
                var greylistWhitelist = RemoteWrapper.GetIpAccess(user, ServiceType.GreyList).ToList();
                var changedSmtp = false;
                var changedImap = false;
                var changedPop = false;
                var changedXmpp = false;
                var changedGreylist = false;

                //Find any by the same IP
                var foundSmtp = smtpWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                // Matching is per service and by exact address text, as in SetWhitelistEntry. One
                // service can hold the address while another does not, and each is decided on its
                // own.
                var foundPop = popWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                var foundImap = imapWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                var foundXmpp = xmppWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));
                var foundGreylist = greylistWhitelist.FirstOrDefault(ipad => ipad.DataType == IPAccessDataType.WhiteList && ipad.Address.EqualsInvariant(address));

                if (whitelistSMTP && foundSmtp == null)
                {
                    smtpWhitelist.Add(newWhitelist);
                    changedSmtp = true;
                }
                else if (whitelistSMTP == false && foundSmtp != null)
                {
                    smtpWhitelist.Remove(foundSmtp);
                    changedSmtp = true;
                }

                if (whitelistPOP && foundPop == null)
                {
                    popWhitelist.Add(newWhitelist);
                    changedPop = true;
                }
                else if (whitelistPOP == false && foundPop != null)
                {
                    popWhitelist.Remove(foundPop);
                    changedPop = true;
                }

                if (whitelistIMAP && foundImap == null)
                {
                    imapWhitelist.Add(newWhitelist);
                    changedImap = true;
                }
                else if (whitelistIMAP == false && foundImap != null)
                {
                    imapWhitelist.Remove(foundImap);
                    changedImap = true;
                }

                // XMPP follows the same add, remove or leave rule as the three mail services.
                if (whitelistXMPP && foundXmpp == null)
                {
                    xmppWhitelist.Add(newWhitelist);
                    changedXmpp = true;
                }
                else if (whitelistXMPP == false && foundXmpp != null)
                {
                    xmppWhitelist.Remove(foundXmpp);
                    changedXmpp = true;
                }

                // True adds the address to the greylist list, turning greylisting off for it;
                // false removes a matching entry. With all five flags false the address leaves
                // every list and no longer appears in GetWhitelistEntries2.
                if (disableGreylisting && foundGreylist == null)
                {
                    greylistWhitelist.Add(newWhitelist);
                    changedGreylist = true;
                }
                else if (disableGreylisting == false && foundGreylist != null)
                {
                    greylistWhitelist.Remove(foundGreylist);
                    changedGreylist = true;
                }

                // Written in IMAP, POP, SMTP, XMPP, greylist order, each only if changed. As in
                // SetWhitelistEntry, there is no rollback if a later write fails.
                if (changedImap)
                    RemoteWrapper.SetIpAccess(user, imapWhitelist.ToArray(), ServiceType.Imap);

                if (changedPop)
                    RemoteWrapper.SetIpAccess(user, popWhitelist.ToArray(), ServiceType.Pop);

                if (changedSmtp)
                    RemoteWrapper.SetIpAccess(user, smtpWhitelist.ToArray(), ServiceType.Smtp);

                if (changedXmpp)
                    RemoteWrapper.SetIpAccess(user, xmppWhitelist.ToArray(), ServiceType.XMPP);

                if (changedGreylist)
                    RemoteWrapper.SetIpAccess(user, greylistWhitelist.ToArray(), ServiceType.GreyList);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a write after earlier writes succeeded, yields
                // code -5 with the exception text.
                result.Result = false;
                result.ResultCode = -5;
                result.Message = string.Format("Unable to set whitelist entry due to exception: " + ex.Message);
            }


            // Success is reported even when nothing changed, for example when every flag already
            // matched the stored lists.
            return result;
        }
    }
}
