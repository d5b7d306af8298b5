/*
 * Exposes SOAP web methods, for system administrators only, that read and change domain forwarding
 * blocks and per-domain message archive rules, along with the result structs they return. Each
 * method starts with a result marked as success and logs in with the supplied credentials. A null
 * user, an empty user or a non-admin user is mapped to a failure code before any work is done.
 * Forwarding blocks are the DomainForward entries in the global smart host list. Each method reads
 * that whole list through RemoteWrapper, edits it in memory and writes the whole list back. A
 * block's numeric ID is not stored but recomputed by hashing the entry's Guid, and archive rules
 * follow the same read-edit-write pattern, driven by 'key=value' parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Smarthost;
using ZallaLio.Config.MessageArchive;
using EvbeDex.Common.Attributes;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    public partial class svcDomainAdmin : System.Web.Services.WebService
    {
        /// <summary>
        /// Result type carrying a domain's physical path. Like every struct here whose name ends in
        /// Result, it reports outcome through Result, ResultCode and Message.
        /// </summary>
        public struct DomainInfoResult
        {
            /// <summary>
            /// The methods below set this to true first and clear it on every failure path.
            /// </summary>
            public bool Result;
            /// <summary>
            /// Zero on success. The forwarding and archive methods below use -1, -2, -3 and -20 for
            /// failures.
            /// </summary>
            public int ResultCode;
            public string Message;

            [WebServiceDescription("The physical path to the domain files.")]
            public string Path;
        }

        /// <summary>
        /// Extended form of DomainInfoResult that adds the domain's name, enabled state, item
        /// counts, sizes and status.
        /// </summary>
        public struct DomainInfoResult2
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("The physical path to the domain files.")]
            public string Path;
            public string Name;
            public bool IsEnabled;
            public int UserCount;
            public int AliasCount;
            public int DomainAliasCount;
            public int ListCount;
            public DateTime LastChanged;
            public long SizeMb;
            public long FileStorageSizeMb;
            public string Status;
        }

        public struct DomainListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("An array of domain names.")]
            public string[] DomainNames;
        }

        /// <summary>
        /// Per-domain counts and disk size, returned together with the usual outcome fields.
        /// </summary>
        public struct DomainCountInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("The number of users.")]
            public int Users;

            [WebServiceDescription("The number of mailing lists.")]
            public int MailingLists;

            [WebServiceDescription("The number of user aliases.")]
            public int Aliases;

            [WebServiceDescription("The disk size of the domain.")]
            public long Size;
        }

        /// <summary>
        /// One domain alias paired with the domain it points to; DomainAliasInfoResult returns an
        /// array of these.
        /// </summary>
        public struct DomainAliasInfo
        {
            [WebServiceDescription("The name of the alias.")]
            public string Name;

            [WebServiceDescription("The domain name to which the alias points.")]
            public string DomainName;
        }

        public struct DomainAliasInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("A list of domain alias info records, as defined in the DomainAliasInfo class.")]
            public DomainAliasInfo[] DomainAliases;
        }

        /// <summary>
        /// One forwarding block as handed to callers. blockID is not kept in storage; it is the
        /// hash of the smart host's Guid and is recomputed on every call.
        /// </summary>
        public struct DomainForwardBlockInfo
        {
            [WebServiceDescription("The numeric ID of the block.")]
            public int blockID;

            /// <summary>
            /// Filled from the smart host's Address, which the by-target methods compare against
            /// with EqualsInvariant.
            /// </summary>
            [WebServiceDescription("The IP Address of the server that will receive the forwarded email.")]
            public string targetAddress;

            /// <summary>
            /// Filled straight from the smart host's DomainsToForward array.
            /// </summary>
            [WebServiceDescription("A list of domain names that will forward to the address in targetAddress.")]
            public string[] domains;
        }

        /// <summary>
        /// Wraps a single block. On failure, domainForwardBlock keeps whatever was assigned before
        /// the exception, and its other fields stay at their defaults.
        /// </summary>
        public struct DomainForwardBlockInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("Details about the domain forward block, as defined in the DomainForwardBlockInfo class.")]
            public DomainForwardBlockInfo domainForwardBlock;
        }

        /// <summary>
        /// Outcome plus an array of blocks, each shaped as DomainForwardBlockInfo.
        /// </summary>
        public struct DomainForwardInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("A list of details about the domain forward blocks, as defined in the DomainForwardBlockInfo class.")]
            public DomainForwardBlockInfo[] blocks;
        }

        /// <summary>
        /// Carries a key pair and its selector alongside the usual outcome fields.
        /// </summary>
        public struct DomainKeyResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("The private key.")]
            public string privateKey;

            [WebServiceDescription("The public key.")]
            public string publicKey;

            [WebServiceDescription("The DomainKeys selector.")]
            public string selector;
        }

        public struct AllDomainStatResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;

            [WebServiceDescription("A list of statistic records for each domain, as defined in the the DomainStatInfo class.")]
            public DomainStatInfo[] Stats;
        }


        /// <summary>
        /// Filters the global smart hosts to DomainForward entries whose hashed Guid equals blockID
        /// and reports the first one. If none match, indexing the empty array throws, and the catch
        /// turns that into ResultCode -2.
        /// </summary>
        [WebMethod(Description = "Returns information about a specific domain forwarding block.")]
        [WebMethodInput("blockID", "The numeric ID of the forwarding block.")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID)
        {
            DomainForwardBlockInfoResult result = new DomainForwardBlockInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // The login outcome picks the failure code. Null means too many recent attempts (-20),
            // UserData.Empty means bad credentials (-1), and a user without the system admin flag
            // also gets -20. A caller must therefore read Message to tell a lockout from missing
            // rights. The other methods below repeat these checks.
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    // HashString reduces each Guid to an int, so every entry whose Guid hashes to
                    // blockID matches. Only the first match is reported.
                    SmartHost[] relevantHost = RemoteWrapper.GetSmarterhostServers(user).Where(d => d.Type == SmartHostType.DomainForward && EvbeDex.Common.TextHelper.HashString(d.Guid) == blockID).ToArray();
                    // This is assigned before relevantHost[0] is read. An unknown ID therefore
                    // still leaves blockID set in the -2 result, while the address and domains
                    // stay null.
                    result.domainForwardBlock.blockID = blockID;
                    result.domainForwardBlock.targetAddress = relevantHost[0].Address;
                    result.domainForwardBlock.domains = relevantHost[0].DomainsToForward;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the first DomainForward entry whose Address matches targetAddress and derives its
        /// blockID by hashing the Guid. This is the same way GetDomainForwardingBlock matches IDs,
        /// so the ID returned here can be passed to the blockID methods.
        /// </summary>
        [WebMethod(Description = "Returns information about a specific domain forwarding block given a target IP.")]
        [WebMethodInput("targetAddress", "The IP Address of the target of the block.")]
        public DomainForwardBlockInfoResult GetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress)
        {
            DomainForwardBlockInfoResult result = new DomainForwardBlockInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    SmartHost[] relevantHost = RemoteWrapper.GetSmarterhostServers(user).Where(d => d.Type == SmartHostType.DomainForward && d.Address.EqualsInvariant(targetAddress)).ToArray();
                    // With no match this throws before any field is filled, so the -2 result
                    // carries an all-default block.
                    result.domainForwardBlock.blockID = EvbeDex.Common.TextHelper.HashString(relevantHost[0].Guid);
                    result.domainForwardBlock.targetAddress = relevantHost[0].Address;
                    result.domainForwardBlock.domains = relevantHost[0].DomainsToForward;
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites Address and DomainsToForward on every DomainForward entry whose hashed Guid
        /// equals blockID, then saves the full list. An unknown blockID changes nothing, yet the
        /// list is still saved and success is reported.
        /// </summary>
        [WebMethod(Description = "Updates the target address and domains in a specific domain forwarding block.")]
        [WebMethodInput("blockID", "The numeric ID of the forwarding block.")]
        [WebMethodInput("targetAddress", "The new IP Address of the target of the block.")]
        [WebMethodInput("domains", "The new array of domain names that forward to the address in targetAddress.")]
        public GenericResult SetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<SmartHost> globalSmartHosts = RemoteWrapper.GetSmarterhostServers(user);
                    // The Guid is left alone, so the block keeps the same blockID after its
                    // address changes. The matched entries are edited where they are, and then the
                    // whole globalSmartHosts list, matched and unmatched entries alike, is saved.
                    globalSmartHosts.Where(d => d.Type == SmartHostType.DomainForward && EvbeDex.Common.TextHelper.HashString(d.Guid) == blockID).Each(d =>
                    {
                        d.Address = targetAddress;
                        d.DomainsToForward = domains;
                    });
                    RemoteWrapper.SetSmarthostServers(user, globalSmartHosts);
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the domain list of the first DomainForward entry whose Address matches
        /// targetAddress. Unlike the blockID setter, it returns -3 and saves nothing when no entry
        /// matches. Login failures return fresh result objects at once, while the permission
        /// failure falls through to the shared return.
        /// </summary>
        [WebMethod(Description = "Updates the domains in a domain forwarding block forwarding to a specific target IP.")]
        [WebMethodInput("targetAddress", "The IP Address of the target of the block.")]
        [WebMethodInput("domains", "The new array of domain names that forward to the address in targetAddress.")]
        public GenericResult SetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, string[] domains)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;
            string message = "";

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                return new GenericResult { ResultCode = -20, Result = false, Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator." };
            }
            else if (user == UserData.Empty)
            {
                return new GenericResult { ResultCode = -1, Message = "Failed to log in.", Result = false };
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    RemoteWrapper.GetGlobalMailSettings(user);
                    List<SmartHost> globalSmartHosts = RemoteWrapper.GetSmarterhostServers(user);
                    List<SmartHost> temp = globalSmartHosts.Where(d => d.Type == SmartHostType.DomainForward && d.Address.EqualsInvariant(targetAddress)).ToList();
                    if (temp.Count > 0)
                    {
                        // Only the first match changes. Later DomainForward entries with the same
                        // address keep their domains.
                        temp[0].DomainsToForward = domains;
                        RemoteWrapper.SetSmarthostServers(user, globalSmartHosts);
                    }
                    else
                    {
                        message = string.Format("A domain forward to {0} does not exist.", targetAddress);
                        return new GenericResult { Result = false, ResultCode = -3, Message = message };
                    }
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Appends a new DomainForward entry with a fresh Guid and saves the list. Existing entries
        /// with the same address are left in place. The new block's ID is not returned, but it can
        /// be read back through GetDomainForwardingBlockByTargetAddress as long as no earlier entry
        /// shares the address.
        /// </summary>
        [WebMethod(Description = "Adds a domain forwarding block.")]
        [WebMethodInput("targetAddress", "The IP Address that will receive mail for the specified domains.")]
        [WebMethodInput("domains", "An array that specifies the domain names to forward.")]
        public GenericResult AddDomainForwardingBlock(string AuthUserName, string AuthPassword, string targetAddress, string[] domains)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<SmartHost> globalSmartHosts = RemoteWrapper.GetSmarterhostServers(user);
                    // Guid format "n" gives 32 hex digits without hyphens. HashString later turns
                    // this string into the block's ID.
                    globalSmartHosts.Add(new SmartHost { Guid = Guid.NewGuid().ToString("n"), Type = SmartHostType.DomainForward, Address = targetAddress, DomainsToForward = domains, DomainVerifyType = DomainVerficationType.SpecifiedDomains });
                    RemoteWrapper.SetSmarthostServers(user, globalSmartHosts);
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to set the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps every smart host whose hashed Guid differs from blockID and saves the rest. The
        /// filter does not look at Type, so any smart host entry whose Guid hashes to blockID is
        /// removed. An unmatched ID saves the list unchanged and reports success.
        /// </summary>
        [WebMethod(Description = "Deletes a domain forwarding block.")]
        [WebMethodInput("blockID", "The numeric ID of the forwarding block to delete.")]
        public GenericResult DeleteDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<SmartHost> globalSmartHosts = RemoteWrapper.GetSmarterhostServers(user);
                    globalSmartHosts = globalSmartHosts.Where(d => EvbeDex.Common.TextHelper.HashString(d.Guid) != blockID).ToList();
                    RemoteWrapper.SetSmarthostServers(user, globalSmartHosts);
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to delete the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every DomainForward entry whose Address matches targetAddress. Entries of other
        /// types with that address stay, and when nothing matches the list is still saved and
        /// success is reported.
        /// </summary>
        [WebMethod(Description = "Deletes a domain forwarding block by the target IP Address.")]
        [WebMethodInput("targetAddress", "The IP Address of the target for the block you wish to delete.")]
        public GenericResult DeleteDomainForwardBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
            if (user == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            }
            else
            {
                try
                {
                    List<SmartHost> globalSmartHosts = RemoteWrapper.GetSmarterhostServers(user);
                    globalSmartHosts = globalSmartHosts.Where(d => !(d.Type == SmartHostType.DomainForward && d.Address.EqualsInvariant(targetAddress))).ToList();
                    RemoteWrapper.SetSmarthostServers(user, globalSmartHosts);
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to delete the domain forwarding block information.";
                    result.Result = false;
                }
            }

            return result;
        }


        /// <summary>
        /// Creates, updates or removes one domain's archive rule from DOMAIN, RULE and PATH
        /// parameters. Checks run in a fixed order: login, non-empty parameters, DOMAIN present,
        /// domain exists, RULE present, PATH present. Each fails with -20 and its own message. The
        /// outer catch also reports -20, which covers a malformed pair or a duplicate key from
        /// ParseStringParameters.
        /// </summary>
        [WebMethod(Description = "Adds a request item to be migrated to a specified mailbox.")]
        public SettingsRequestResult SetDomainArchiveRule(string AuthUserName, string AuthPassword, [WSD("A list of 'key=value' pairs defining the import parameters", "DOMAIN - Name of target domain", "RULE - ALL, INCOMING, OUTGOING, NONE", "PATH - Destination path of archive.")] string[] parameters)
        {
            SettingsRequestResult result = new SettingsRequestResult { Message = "", ResultCode = 0, Result = true };

            try
            {
                var user = RemoteWrapper.Login(AuthUserName, AuthPassword, this.Context);
                if (user == null)
                {
                    result.ResultCode = -20;
                    result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                    result.Result = false;
                }
                else if (user == UserData.Empty)
                {
                    result.ResultCode = -1;
                    result.Message = "Failed to log in.";
                    result.Result = false;
                }
                else if (!user.SecurityFlags.IsSystemAdmin)
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                }
                else if (parameters.Length == 0)
                {
                    result.ResultCode = -20;
                    result.Message = "No parameters recieved.";
                    result.Result = false;
                }
                else
                {
                    // Keys come back upper-cased and values lower-cased. That is why the lookups
                    // below use upper-case keys and the rule words are compared in lower case.
                    var paramTable = ParseStringParameters(parameters);
                    if (!paramTable.ContainsKey("DOMAIN"))
                    {
                        result.ResultCode = -20;
                        result.Message = "No domain specified.";
                        result.Result = false;
                        return result;
                    }
                    try
                    {
                        // A null or DomainData.Empty result is turned into an exception. This way
                        // a lookup that throws and one that finds nothing both get the "Domain
                        // doesn't exist." reply.
                        var d = RemoteWrapper.GetDomain(user, paramTable["DOMAIN"]);
                        if (d == null || d == DomainData.Empty)
                            throw new Exception();
                    }
                    catch
                    {
                        result.ResultCode = -20;
                        result.Message = "Domain doesn't exist.";
                        result.Result = false;
                        return result;
                    }

                    if (!paramTable.ContainsKey("RULE"))
                    {
                        result.ResultCode = -20;
                        result.Message = "No rule specified.";
                        result.Result = false;
                        return result;
                    }

                    // PATH is required even when RULE is none, although the none branch never
                    // reads it.
                    if (!paramTable.ContainsKey("PATH"))
                    {
                        result.ResultCode = -20;
                        result.Message = "No path specified.";
                        result.Result = false;
                        return result;
                    }

                    MessageArchiveRule[] rules = RemoteWrapper.GetDomainArchiveRules(user);
                    string selectedRule = paramTable["RULE"];
                    // Only the first rule whose domain matches is used. It is the same object held
                    // in rules, which is what both the removal below and the later copy rely on.
                    var matchingRule = rules.Where(r => r.domain.EqualsInvariant(paramTable["DOMAIN"])).FirstOrDefault();

                    // "none" removes the domain's rule by saving every other rule. If the domain
                    // has no rule, nothing is saved. Both cases report success.
                    if (selectedRule.EqualsInvariant("none"))
                    {
                        List<MessageArchiveRule> temp = new List<MessageArchiveRule>();
                        if (matchingRule != null)
                        {
                            foreach (var r in rules)
                                if (r != matchingRule)
                                    temp.Add(r);
                            RemoteWrapper.SetDomainArchiveRules(user, temp.ToArray());
                        }
                        return result;
                    }

                    // Copies the fetched rules so that the full set, including a new or edited
                    // rule, is written back together in one call.
                    List<MessageArchiveRule> archiveRules = new List<MessageArchiveRule>(rules);
                    if (matchingRule == null)
                    {
                        matchingRule = new MessageArchiveRule(paramTable["DOMAIN"]);
                        archiveRules.Add(matchingRule);
                    }

                    // The path arrives from the parser already trimmed and lower-cased.
                    matchingRule.archivePath = paramTable["PATH"];
                    // Example: RULE=all sets both flags, and RULE=incoming sets only incoming. Any
                    // other word, such as "both", leaves both flags false, but the rule is still
                    // saved with its path.
                    matchingRule.incoming = (selectedRule.EqualsInvariant("incoming") || selectedRule.EqualsInvariant("all"));
                    matchingRule.outgoing = (selectedRule.EqualsInvariant("outgoing") || selectedRule.EqualsInvariant("all"));

                    RemoteWrapper.SetDomainArchiveRules(user, archiveRules.ToArray());

                    return result;
                }
            }
            catch
            {
                result.ResultCode = -20;
                result.Message = "Invalid operation performed.";
                result.Result = false;
                return result;
            }

            // Reached by the three login and permission failures, which set result without
            // returning.
            return result;
        }

        /// <summary>
        /// Turns 'key=value' strings into a dictionary with trimmed upper-case keys and trimmed
        /// lower-case values. Splitting into at most two parts keeps later '=' signs in the value,
        /// so " Path = /Arc/A=B " gives key PATH and value "/arc/a=b". A string with no '=' makes
        /// parts[1] throw, and a repeated key makes Add throw, so callers must catch both.
        /// </summary>
        private Dictionary<string, string> ParseStringParameters(string[] parameters)
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            foreach (string s in parameters)
            {
                string[] parts = s.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                returnValue.Add(parts[0].Trim().ToUpper(), parts[1].Trim().ToLower());
            }
            return returnValue;
        }
    }
}
