/*
 * Exposes administrator-only SOAP web methods that read and change the global spam-filter settings
 * held by a remote mail service. Every web method follows the same pattern. It builds a result
 * that starts as success, then calls Login, which rejects the call by filling that result. It
 * fetches the full spam settings object through RemoteWrapper and copies fields between it and one
 * of the flat settings classes declared here. Setters then save the whole object back. Fields a
 * setter does not assign are saved with the values just read. Exceptions are caught and reported
 * as code -2. Failed logins give -1 or -20, and a missing RBL gives -3.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using ZallaLio.Config.Delivery;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Common.Attributes;
using ZallaLio.Config.GlobalSettings;
using smr = ZallaLio.RemoteInterface.DataClasses;
using gs = ZallaLio.Config.Spam;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;


namespace RenbeRix.Services
{
    ///<summary>
    ///This web service contains functions that modify spam settings.
    ///</summary>
    [WebService(Namespace = "http://tempuri.org/", Description="This web service contains functions that modify spam settings.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class svcSpamAdmin : System.Web.Services.WebService
    {
        #region Constants
        /// <summary>
        /// Fixed identifiers that ListSpamChecks returns as the UID of each built-in check. RBL
        /// entries do not use these; their UID is their own name.
        /// </summary>
        private const string CustomGuid = "f04bac30e3e5ffacb3405bcaa14ca440";
        private const string DecludeGuid = "aba7efea049046c7a11edf3ab67ca017";
        private const string SpamAssassinGuid = "ba9883267d0bcdfaa087f008a020398a";
        private const string InternalSpamAssassinGuid = "cb0994378e1bcdfaa087f008a020398a";
        private const string ReverseDNSGuid = "d4e28c6ac6e44bdd9b95362f7a206eaf";
        private const string SpfGuid = "a2caa1ea4fca4f318445f76ea6ab9a73";
        private const string DKGuid = "e5971a4af4f64a4cab5fb7f342c9291a";
        private const string DkimGuid = "e5971a4af4f64a4cab5fb7f342c9291b";
        private const string CommtouchGuid = "bcb7faaba7efea049046c7a11edf3ab6";
        private const string MessageSnifferGuid = "aba7faaba7efea049046c7a11edf3bc7";
        #endregion
    
        #region Private Methods
        /// <summary>
        /// Builds a one-line description of a call from the service class name, the method name and
        /// its arguments. For method AddRBL with arguments ["a","b"] it gives "svcSpamAdmin -
        /// AddRBL: (a, b, )".
        /// </summary>
        private string CreateLogString(System.Reflection.MethodBase method, List<string> arguments)
        {
            // The list is copied into an array because ListToString takes a string array.
            string argStr = this.ListToString(arguments.ToArray());

            // A null method yields an empty string, even though the argument text has already been
            // built.
            if (method != null)
                return this.GetType().Name + " - " + method.Name + ": " + argStr;

            return "";
        }

        /// <summary>
        /// Joins items inside parentheses, with ", " after every item, including the last. ["x"]
        /// becomes "(x, )" and an empty array becomes "()".
        /// </summary>
        private string ListToString(string[] items)
        {
            // A null array gives an empty string rather than "()", so callers can tell the two
            // apart.
            if (items != null)
            {
                StringBuilder sb = new StringBuilder("(");

                // string.Format turns a null item into an empty string, so [null, "y"] becomes "(,
                // y, )".
                foreach(string item in items)
                    sb.Append(string.Format("{0}, ", item));

                sb.Append(")");

                return sb.ToString();

            }
            return "";
        }

        /// <summary>
        /// Logs in to the provided remote session
        /// </summary>
        /// <param name="AuthUserName">User name of administrator user</param>
        /// <param name="AuthPassword">Password of administrator user</param>
        /// <returns></returns>
        private bool Login(String AuthUserName, String AuthPassword, GenericResult result, out smr.UserData USER)
        {
            // RemoteWrapper.Login has three outcomes that the branches below tell apart: null, the
            // shared UserData.Empty value, or a real user. The request's HttpContext is passed
            // along with the credentials.
            USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // The null test must come before the other branches, because the last branch reads
            // USER.SecurityFlags and would throw on null.
            if (USER == null)
            {
                // Code -20 is shared with the permission failure below, so callers must read
                // Message to tell a throttled login from a non-administrator.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return false;
            }
            else if (USER == smr.UserData.Empty)
            {
                // Compared by reference or equality against UserData.Empty, which is the value
                // RemoteWrapper uses for wrong credentials.
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return false;
            }
            else if (USER.SecurityFlags.IsSystemAdmin == false)
            {
                // Valid credentials are still rejected unless the account carries the system
                // administrator flag, so domain-level administrators cannot use any method here.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return false;
            }
            else
            {
                // On success the caller's result is left untouched, so it keeps the success
                // defaults it was created with.
                return true;
            }
        }
        #endregion
        #region Generic Types

        /// <summary>
        /// Generic Result type, containing the result and a message
        /// </summary>
        public class GenericResult
        {
            /// <summary>
            /// Whether the request was succesfull or not
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result Code
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Message string that contains generic information on the result of the attempted operation
            /// </summary>
            public string Message;
        }

        /// <summary>
        /// Base settings shared by all spam checks
        /// </summary>
        public class BaseSettings
        {
            /// <summary>
            /// True to enable filtering
            /// </summary>
            [WSD("True to enable filtering")]
            public bool EnabledFiltering;
            /// <summary>
            /// True to enable incoming SMTP blocking
            /// </summary>
            [WSD("True to enable incoming SMTP blocking")]
            public bool EnabledIncomingBlocking;
            /// <summary>
            /// True to enable outgoing SMTP blocking
            /// </summary>
            [WSD("True to enable outgoing SMTP blocking")]
            public bool EnabledOutgoingBlocking;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the spam checks and weights to predefined wizard levels
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <param name="level">New spam wizard preset to apply</param>
        /// <returns></returns>
        [WebMethod(Description = "Sets the spam checks and weights to predefined wizard levels")]
        public GenericResult SetSpamWizardLevel(string AuthUserName, string AuthPassword, [WSD("New spam wizard preset to apply")] SpamWizardLevel level)
        {
            // The result starts as success (code 0, empty message). Only Login or the catch block
            // change it, so any path that reaches the return unchanged reports success.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                // Login writes the failure code and message into result itself, so the method
                // simply returns that same object when Login reports false.
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The helper receives the fetched settings object, and that object is saved next.
                // The preset therefore takes effect only through the changes the helper makes to
                // it for the chosen level.
                SpamWizardHelper.RegisterSpamSettings(settings, level);
                // The save happens after the helper runs. If the helper throws, nothing is written
                // and the catch block reports -2.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while saving, is turned into code -2 instead
                // of being raised to the SOAP caller. The message does not carry the exception text.
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #region Spam Checks

        #region RBLs

        /// <summary>
        /// RBL settings detail
        /// </summary>
        public class RBLSetting : BaseSettings
        {
            /// <summary>
            /// The name of the RBL list
            /// </summary>
            [WSD("The name of the RBL list")]
            public string Name;
            /// <summary>
            /// A short description for display purposes
            /// </summary>
            [WSD("A short description for display purposes")]
            public string Description;
            /// <summary>
            /// The hostname of the RBL
            /// </summary>
            [WSD("The hostname of the RBL")]
            public string Hostname;
            /// <summary>
            /// True if the RBL supports URIBL
            /// </summary>
            [WSD("True if the RBL supports URIBL")]
            public bool IsURIBL;
            /// <summary>
            /// Required IP
            /// </summary>
            [WSD("Required IP")]
            public string RequiredIP;
            /// <summary>
            /// True if RequiredIP is enabled
            /// </summary>
            [WSD("True if RequiredIP is enabled")]
            public bool RequiredIPEnabled;
            /// <summary>
            /// True to use bitmap checking
            /// </summary>
            [WSD("True to use bitmap checking")]
            public bool UseBitmapChecking;
            /// <summary>
            /// Weight when item is in RBL list
            /// </summary>
            [WSD("Weight when item is in RBL list")]
            public int Weight;
        }

        #region Reading

        /// <summary>
        /// Result type containing information about all RBLs.
        /// </summary>
        public class ListRBLsResult : GenericResult
        {
            /// <summary>
            /// A list of item details, as defined in the RBLSetting class
            /// </summary>
            [WSD("A list of item details, as defined in the RBLSetting class")]
            public List<RBLSetting> rbls;
        }
        /// <summary>
        /// Lists information about all RBL checks
        /// </summary>
        /// <param name="AuthUserName"></param>
        /// <param name="AuthPassword"></param>
        /// <returns></returns>
        [WebMethod(Description = "Lists information about all RBL checks")]
        public ListRBLsResult ListRBLs(string AuthUserName, string AuthPassword)
        {
            // rbls is created up front, so a failed login or an exception still returns a non-null
            // list. It is empty after a failed login, and holds any entries added before an
            // exception.
            ListRBLsResult result = new ListRBLsResult { ResultCode = 0, Message = "", Result = true, rbls = new List<RBLSetting>() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                // Authentication happens before anything is fetched, so unauthenticated callers
                // never reach the remote settings.
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                foreach(var item in RemoteWrapper.GetGlobalSpamSettings(USER).SpamCheckSettings.spamIp4rLookups)
                {
                    // Maps each stored lookup onto the service's RBL shape: enabled becomes
                    // filtering, smtpEnabled becomes incoming and smtpEnabledOut becomes outgoing
                    // blocking, lookupDomain becomes Hostname, requireLookupMatch becomes
                    // RequiredIPEnabled, and useBitmap becomes UseBitmapChecking. GetRBL uses the
                    // same mapping and AddRBL/EditRBL use its reverse, so the three places must
                    // change together.
                    result.rbls.Add(new RBLSetting {
                        Name = item.name,
                        Description = item.description,
                        Weight = item.weight,
                        EnabledFiltering = item.enabled,
                        EnabledIncomingBlocking = item.smtpEnabled,
                        EnabledOutgoingBlocking = item.smtpEnabledOut,
                        Hostname = item.lookupDomain,
                        IsURIBL = item.isURIBL,
                        RequiredIP = item.RequiredIP,
                        RequiredIPEnabled = item.requireLookupMatch,
                        UseBitmapChecking = item.useBitmap
                    });
                }

                // Entries come back in the stored order of spamIp4rLookups. An RBL added through
                // AddRBL or edited through EditRBL therefore appears last.
                return result;
            }
            catch (Exception ex)
            {
                // If an exception occurs partway through the loop, the list already filled is
                // still returned alongside code -2.
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// Result type containing infromation about an RBL
        /// </summary>
        public class GetRBLResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the RBLSetting class
            /// </summary>
            [WSD("Item details, as defined in the RBLSetting class")]
            public RBLSetting settings;
        }

        /// <summary>
        /// Returns details about an RBL check
        /// </summary>
        [WebMethod(Description = "Returns details about an RBL check")]
        public GetRBLResult GetRBL(string AuthUserName, string AuthPassword,
            [WSDAttribute("Name of the RBL check")]string name)
        {
            // settings stays null unless a match is found, so both a failed login and a -3 result
            // carry no settings object.
            GetRBLResult result = new GetRBLResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settingsData = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Only the first entry whose name matches under EqualsInvariant is used. When
                // AddRBL has created duplicates, the later ones are never returned here.
                var rbl = settingsData.SpamCheckSettings.spamIp4rLookups.FirstOrDefault(rbl1 => rbl1.name.EqualsInvariant(name));
                // A missing name is reported as code -3, with the name echoed in the message.
                // Looking up "myrbl" with no such entry gives "myrbl not found".
                if (rbl == null)
                {
                    result.Result = false;
                    result.ResultCode = -3;
                    result.Message = name + " not found";
                    return result;
                }
                // Uses the same field mapping as ListRBLs, so a single entry from here matches the
                // corresponding entry from the list.
                result.settings = new RBLSetting
                {
                    Name = rbl.name,
                    Description = rbl.description,
                    Weight = rbl.weight,
                    EnabledFiltering = rbl.enabled,
                    EnabledIncomingBlocking = rbl.smtpEnabled,
                    EnabledOutgoingBlocking = rbl.smtpEnabledOut,
                    Hostname = rbl.lookupDomain,
                    IsURIBL = rbl.isURIBL,
                    RequiredIP = rbl.RequiredIP,
                    RequiredIPEnabled = rbl.requireLookupMatch,
                    UseBitmapChecking = rbl.useBitmap
                };

                //Save it back
                RemoteWrapper.SetGlobalSpamSettings(USER, settingsData);

                // Reaching here means the lookup succeeded, and result still holds the success
                // defaults.
                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #endregion
        #region Adding

        /// <summary>
        /// Adds an RBL check
        /// </summary>
        [WebMethod(Description = "Adds an RBL check")]
        public GenericResult AddRBL(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the RBLSetting class")] RBLSetting rblSetting)
        {
            // Appends without checking for an existing name. Adding a name that already exists
            // leaves two entries: GetRBL then sees only the first, while EditRBL and RemoveRBL act
            // on both.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The new entry goes into the list taken from the fetched settings, and that same
                // settings object is what gets saved below.
                var rblList = settings.SpamCheckSettings.spamIp4rLookups;
                // Reverse of the ListRBLs mapping. Every field is taken from rblSetting, so a
                // field the caller leaves unset is stored as its default, such as false, 0 or
                // null.
                rblList.Add(new gs.Ip4rLookup
                {
                    description = rblSetting.Description,
                    enabled = rblSetting.EnabledFiltering,
                    isURIBL = rblSetting.IsURIBL,
                    lookupDomain = rblSetting.Hostname,
                    name = rblSetting.Name,
                    RequiredIP = rblSetting.RequiredIP,
                    requireLookupMatch = rblSetting.RequiredIPEnabled,
                    smtpEnabled = rblSetting.EnabledIncomingBlocking,
                    smtpEnabledOut = rblSetting.EnabledOutgoingBlocking,
                    useBitmap = rblSetting.UseBitmapChecking,
                    weight = rblSetting.Weight
                });
                // The whole settings object is written back, including every other check's values
                // as they were read at the start of this call.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                // Success is reported once the save returns without throwing.
                return result;
            }
            catch (Exception ex)
            {
                // An exception before the save leaves the remote settings unchanged. The caller
                // sees only the generic message, not the exception text.
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        #endregion

        #region Editing
        /// <summary>
        /// Edits properties of an RBL check
        /// </summary>
        [WebMethod(Description = "Edits properties of an RBL check")]
        public GenericResult EditRBL(string AuthUserName, string AuthPassword, 
            [WSDAttribute("Name of the RBL check")]string NameOfRblToEdit,
            [WSDAttribute("New settings to apply, as defined in the RBLSetting class")] RBLSetting rblSetting)
        {
            // An edit is carried out as "remove every entry with the old name, then append the new
            // one". The edited RBL moves to the end of the list. If rblSetting.Name differs from
            // NameOfRblToEdit the entry is renamed. If the old name matches nothing, the call
            // behaves like AddRBL and still reports success rather than -3.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Where/ToList builds a new list without the matching entries and stores it back.
                // With two entries named "x", editing "x" drops both and leaves one new entry.
                settings.SpamCheckSettings.spamIp4rLookups = settings.SpamCheckSettings.spamIp4rLookups.Where(rbl => 
                    !rbl.name.EqualsInvariant(NameOfRblToEdit)).ToList();

                // The list is read again after the reassignment above. A reference taken before
                // the filter would point at the discarded list, and the new entry would never be
                // saved.
                var rblList = settings.SpamCheckSettings.spamIp4rLookups;
                // Every field is replaced from rblSetting. Values of the old entry are not carried
                // over, so a partially filled rblSetting resets the missing fields to defaults.
                rblList.Add(new gs.Ip4rLookup
                {
                    description = rblSetting.Description,
                    enabled = rblSetting.EnabledFiltering,
                    isURIBL = rblSetting.IsURIBL,
                    lookupDomain = rblSetting.Hostname,
                    name = rblSetting.Name,
                    RequiredIP = rblSetting.RequiredIP,
                    requireLookupMatch = rblSetting.RequiredIPEnabled,
                    smtpEnabled = rblSetting.EnabledIncomingBlocking,
                    smtpEnabledOut = rblSetting.EnabledOutgoingBlocking,
                    useBitmap = rblSetting.UseBitmapChecking,
                    weight = rblSetting.Weight
                });
                // Both the removal and the append reach the server in this single save. If
                // anything throws before it, neither change is applied.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #endregion
        #region Removing

        /// <summary>
        /// Removes an RBL check
        /// </summary>
        [WebMethod(Description = "Removes an RBL check")]
        public GenericResult RemoveRBL(string AuthUserName, string AuthPassword,
            [WSDAttribute("Name of the RBL check")] string NameOfRblToRemove)
        {
            // Removing a name that is not present still succeeds with code 0; the unchanged list
            // is simply saved again.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Drops every entry whose name matches under EqualsInvariant, not only the first,
                // so duplicates left by AddRBL all disappear at once.
                settings.SpamCheckSettings.spamIp4rLookups = settings.SpamCheckSettings.spamIp4rLookups.Where(rbl =>
                    !rbl.name.EqualsInvariant(NameOfRblToRemove)).ToList();

                // Only this save makes the removal take effect. Until then the change exists only
                // in the fetched copy.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #endregion

        #endregion

        #region General

        #region Reading

        /// <summary>
        /// Spam Check information detail.
        /// </summary>
        public struct SpamCheckInfo
        {
            /// <summary>
            /// Unique identifier of the spam check
            /// </summary>
            [WSD("Unique identifier of the spam check")]
            public string UID;
            /// <summary>
            /// The display name of the spam check
            /// </summary>
            [WSD("The display name of the spam check")]
            public string Name;
            /// <summary>
            /// True to enable filtering
            /// </summary>
            [WSD("True to enable filtering")]
            public bool EnabledFiltering;
            /// <summary>
            /// True to enable incoming SMTP blocking
            /// </summary>
            [WSD("True to enable incoming SMTP blocking")]
            public bool EnabledIncomingBlocking;
            /// <summary>
            /// True to enable outgoing SMTP blocking
            /// </summary>
            [WSD("True to enable outgoing SMTP blocking")]
            public bool EnabledOutgoingBlocking;
            /// <summary>
            /// Minimum weight value
            /// </summary>
            [WSD("Minimum weight value")]
            public int MinWeight;
            /// <summary>
            /// Maximum weight value
            /// </summary>
            [WSD("Maximum weight value")]
            public int MaxWeight;
        }
        /// <summary>
        /// Result type containing information about all spam checks.
        /// </summary>
        public class ListSpamChecksResult : GenericResult
        {
            /// <summary>
            /// A list of item details, as defined in the SpamCheckInfo class
            /// </summary>
            [WSD("A list of item details, as defined in the SpamCheckInfo class")]
            public List<SpamCheckInfo> spamChecks;
        }

        /// <summary>
        /// Lists information about all known spam checks, similar to the Antispam Administration page
        /// </summary>
        [WebMethod(Description = "Lists information about all known spam checks, similar to the Antispam Administration page")]
        public ListSpamChecksResult ListSpamChecks(string AuthUserName, string AuthPassword)
        {
            // Unlike ListRBLs, spamChecks is not created here. It stays null after a failed login
            // and is only assigned once settings have been fetched.
            ListSpamChecksResult result = new ListSpamChecksResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Custom body rules have no single weight, so the list reports the range of their
                // SpamWeight values.
                var cbrRules = settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection;
                // Min and Max throw on an empty sequence, hence the Count guard. Weights 5, 20 and
                // 10 give min 5 and max 20, and no rules give 0 and 0.
                var cbrMinWeight = cbrRules.Count > 0 ? cbrRules.Min(cbr => cbr.SpamWeight) : 0;
                var cbrMaxWeight = cbrRules.Count > 0 ? cbrRules.Max(cbr => cbr.SpamWeight) : 0;

                // Ten fixed entries follow in this order: Declude, internal SpamAssassin pattern
                // matching, remote SpamAssassin, Commtouch, MessageSniffer, custom rules,
                // DomainKeys, DKIM, SPF and reverse DNS. After them comes one entry per RBL.
                result.spamChecks = new List<SpamCheckInfo>();

                //Add Declude
                result.spamChecks.Add(new SpamCheckInfo { 
                    Name = "Declude",
                    UID = svcSpamAdmin.DecludeGuid,
                    MinWeight = 0,
                    MaxWeight = settings.SpamCheckDeclude.RecommendedWeight_High,
                    EnabledFiltering = settings.SpamCheckDeclude.Enabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckDeclude.EnabledOut
                });

                //Add Internally based SpamAssassin Pattern Matching
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "SpamAssassin based Pattern Matching",
                    UID = svcSpamAdmin.InternalSpamAssassinGuid,
                    MinWeight = 0,
                    MaxWeight = settings.SpamCheckInternalSpamAssassin.RecommendedWeight_High,
                    EnabledFiltering = settings.SpamCheckInternalSpamAssassin.Enabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckInternalSpamAssassin.EnabledOut
                });

                //Add Remote SpamAssassin
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "Remote SpamAssassin",
                    UID = svcSpamAdmin.SpamAssassinGuid,
                    MinWeight = 0,
                    MaxWeight = settings.SpamCheckSpamAssassin.RecommendedWeight_High,
                    EnabledFiltering = settings.SpamCheckSpamAssassin.Enabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckSpamAssassin.EnabledOut
                });

                //Add Commtouch
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "Commtouch Premium Antispam",
                    UID = svcSpamAdmin.CommtouchGuid,
                    MinWeight = 0,
                    MaxWeight = settings.SpamCheckCommtouchSettings.HighestWeight,
                    EnabledFiltering = settings.SpamCheckCommtouchSettings.AntiSpamEnabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckCommtouchSettings.AntiSpamEnabledOut
                });
                
                //Add MessageSniffer
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "Message Sniffer Antispam",
                    UID = svcSpamAdmin.MessageSnifferGuid,
                    MinWeight = 0,
                    MaxWeight = settings.SpamCheckCommtouchSettings.HighestWeight,
                    EnabledFiltering = settings.SpamCheckMessageSnifferSettings.AntiSpamEnabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckMessageSnifferSettings.AntiSpamEnabledOut
                });

                //Add Custom Rules
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "Custom Rules",
                    UID = svcSpamAdmin.CustomGuid,
                    MinWeight = cbrMinWeight,
                    MaxWeight = cbrMaxWeight,
                    EnabledFiltering = settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForFiltering,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.EnabledForOut
                });

                //Add Domain Keys
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "DomainKeys",
                    UID = svcSpamAdmin.DKGuid,
                    MinWeight = settings.DkSettings.wtPass,
                    MaxWeight = settings.DkSettings.wtFail,
                    EnabledFiltering = settings.DkSettings.enabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = false
                });

                //Add DKIM
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "DKIM",
                    UID = svcSpamAdmin.DkimGuid,
                    MinWeight = settings.DkimSettings.wtPass,
                    MaxWeight = settings.DkimSettings.wtFail,
                    EnabledFiltering = settings.DkimSettings.enabled,
                    EnabledIncomingBlocking = false,
                    EnabledOutgoingBlocking = false
                });

                //Add SPF
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "SPF",
                    UID = svcSpamAdmin.SpfGuid,
                    MinWeight = settings.SPFSettings.wtPass,
                    MaxWeight = settings.SPFSettings.wtFail,
                    EnabledFiltering = settings.SPFSettings.enabled,
                    EnabledIncomingBlocking = settings.SPFSettings.smtpEnabled,
                    EnabledOutgoingBlocking = settings.SPFSettings.smtpOutEnabled
                });

                //Add Reverse DNS
                result.spamChecks.Add(new SpamCheckInfo
                {
                    Name = "Reverse DNS",
                    UID = svcSpamAdmin.ReverseDNSGuid,
                    MinWeight = settings.SpamCheckReverseDns.Weight,
                    MaxWeight = settings.SpamCheckReverseDns.Weight,
                    EnabledFiltering = settings.SpamCheckReverseDns.Enabled,
                    EnabledIncomingBlocking = settings.SpamCheckReverseDns.SmtpEnabled,
                    EnabledOutgoingBlocking = settings.SpamCheckReverseDns.OutgoingSmtpEnabled
                });

                //Add RBLs
                settings.SpamCheckSettings.spamIp4rLookups.Each(item =>
                {
                    // Each RBL is listed with its name as both Name and UID, and with its single
                    // weight as both MinWeight and MaxWeight. A UID from this list can therefore
                    // be passed straight to GetRBL, EditRBL or RemoveRBL.
                    result.spamChecks.Add(new SpamCheckInfo
                    {
                        Name = item.name,
                        UID = item.name,
                        MinWeight = item.weight,
                        MaxWeight = item.weight,
                        EnabledFiltering = item.enabled,
                        EnabledIncomingBlocking = item.smtpEnabled,
                        EnabledOutgoingBlocking = item.smtpEnabledOut
                    });
                });

                // Reaching here means every entry was added; the list has ten entries plus the
                // number of RBLs.
                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #endregion

        #region Reading and Writing
        /// <summary>
        /// Declude settings detail.
        /// </summary>
        public class DecludeSettings : BaseSettings
        {
            /// <summary>
            /// Weight for Low
            /// </summary>
            [WSD("Weight for Low")]
            public int LowSpamWeight;
            /// <summary>
            /// Weight for Medium
            /// </summary>
            [WSD("Weight for Medium")]
            public int MedSpamWeight;
            /// <summary>
            /// Weight for High
            /// </summary>
            [WSD("Weight for High")]
            public int HighSpamWeight;
        }
        /// <summary>
        /// Result containing settings for Declude
        /// </summary>
        public class GetDecludeSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the DecludeSettings class
            /// </summary>
            [WSD("Item details, as defined in the DecludeSettings class")]
            public DecludeSettings settings;
        }
        /// <summary>
        /// Returns settings for Declude integration
        /// </summary>
        [WebMethod(Description = "Returns settings for Declude integration")]
        public GetDecludeSettingsResult GetDecludeSettings(string AuthUserName, string AuthPassword)
        {
            // settings is created before login so the field assignments below have a target. A
            // failed login therefore returns a DecludeSettings with all fields at their defaults
            // rather than null.
            GetDecludeSettingsResult result = new GetDecludeSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new DecludeSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // The three weights map directly onto RecommendedWeight_Low, _Medium and _High.
                // SetDecludeSettings writes them back the same way.
                result.settings.LowSpamWeight = settings.SpamCheckDeclude.RecommendedWeight_Low;
                result.settings.MedSpamWeight = settings.SpamCheckDeclude.RecommendedWeight_Medium;
                result.settings.HighSpamWeight = settings.SpamCheckDeclude.RecommendedWeight_High;
                result.settings.EnabledFiltering = settings.SpamCheckDeclude.Enabled;
                // The stored Declude settings have no incoming-blocking flag here, so false is
                // always reported.
                result.settings.EnabledIncomingBlocking = false;
                // Outgoing blocking comes from EnabledOut.
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckDeclude.EnabledOut;

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for Declude integration
        /// </summary>
        [WebMethod(Description = "Configures settings for Declude integration")]
        public GenericResult SetDecludeSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the DecludeSettings class")] DecludeSettings decludeSettings
            )
        {
            // Only five fields are copied. EnabledIncomingBlocking from the caller has no stored
            // counterpart and is ignored.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Weights are stored exactly as given. Nothing here checks that Low, Medium and
                // High rise in order or stay non-negative.
                settings.SpamCheckDeclude.RecommendedWeight_Low = decludeSettings.LowSpamWeight;
                settings.SpamCheckDeclude.RecommendedWeight_Medium = decludeSettings.MedSpamWeight;
                settings.SpamCheckDeclude.RecommendedWeight_High = decludeSettings.HighSpamWeight;
                // EnabledFiltering maps to Enabled, which is also the value ListSpamChecks reports
                // for this check.
                settings.SpamCheckDeclude.Enabled = decludeSettings.EnabledFiltering;
                settings.SpamCheckDeclude.EnabledOut = decludeSettings.EnabledOutgoingBlocking;

                // One save writes the weights and both flags together.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// SpamAssassin header logging level
        /// </summary>
        public enum SAHeaderLogLevel
        {
            /// <summary>
            /// ScoreOnly, ScoreAndTestNames and ScoreTestNamesAndDescription map one-to-one onto
            /// Score, ScoreAndTestName and ScoreAndTestNameAndDescription of
            /// InternalSpamAssassinHeaderLogOption. The mapping is used in both directions by the
            /// SABPM and remote SpamAssassin methods.
            /// </summary>
            ScoreOnly,
            ScoreAndTestNames,
            ScoreTestNamesAndDescription
        }

        /// <summary>
        /// SpamAssassin-based Pattern Matching settings detail.
        /// </summary>
        public class SABPMSettings : BaseSettings
        {
            /// <summary>
            /// Weight for Low
            /// </summary>
            [WSD("Weight for Low")]
            public int LowSpamWeight;
            /// <summary>
            /// Weight for Medium
            /// </summary>
            [WSD("Weight for Medium")]
            public int MedSpamWeight;
            /// <summary>
            /// Weight for High
            /// </summary>
            [WSD("Weight for High")]
            public int HighSpamWeight;
            /// <summary>
            /// The logging level
            /// </summary>
            [WSD("The logging level")]
            public SAHeaderLogLevel LogLevel;
            
        }
        /// <summary>
        /// Result containing settings for SpamAssassin-based Pattern Matching
        /// </summary>
        public class GetSABPMSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the SABPMSettings class
            /// </summary>
            [WSD("Item details, as defined in the SABPMSettings class")]
            public SABPMSettings settings;
        }
        /// <summary>
        /// Returns settings for SpamAssassin-based Pattern Matching
        /// </summary>
        [WebMethod(Description = "Returns settings for SpamAssassin-based Pattern Matching")]
        public GetSABPMSettingsResult GetSABPMSettings(string AuthUserName, string AuthPassword)
        {
            // settings is pre-created, so LogLevel starts at its default of ScoreOnly, the first
            // member of the enum.
            GetSABPMSettingsResult result = new GetSABPMSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new SABPMSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                smr.SpamSettingsData settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // Reads from SpamCheckInternalSpamAssassin, which is separate from the
                // SpamCheckSpamAssassin object behind GetRemoteSASettings.
                result.settings.LowSpamWeight = settings.SpamCheckInternalSpamAssassin.RecommendedWeight_Low;
                result.settings.MedSpamWeight = settings.SpamCheckInternalSpamAssassin.RecommendedWeight_Medium;
                result.settings.HighSpamWeight = settings.SpamCheckInternalSpamAssassin.RecommendedWeight_High;
                result.settings.EnabledFiltering = settings.SpamCheckInternalSpamAssassin.Enabled;
                // This check is also reported without incoming blocking, matching its entry in
                // ListSpamChecks.
                result.settings.EnabledIncomingBlocking = false;
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckInternalSpamAssassin.EnabledOut;
                // A stored option outside the three handled cases matches nothing, so LogLevel
                // keeps its default, ScoreOnly.
                switch (settings.SpamCheckInternalSpamAssassin.HeaderLogOption)
                {
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.Score: result.settings.LogLevel = SAHeaderLogLevel.ScoreOnly; break;
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestName: result.settings.LogLevel = SAHeaderLogLevel.ScoreAndTestNames; break;
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription: result.settings.LogLevel = SAHeaderLogLevel.ScoreTestNamesAndDescription; break;
                }

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for SpamAssassin-based Pattern Matching
        /// </summary>
        [WebMethod(Description = "Configures settings for SpamAssassin-based Pattern Matching")]
        public GenericResult SetSABPMSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the SABPMSettings class")] SABPMSettings sabpmSettings
            )
        {
            // SetSABPMSettings copies five fields and the log level. EnabledIncomingBlocking from
            // the caller is ignored.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The three weights are copied without any range or order check.
                settings.SpamCheckInternalSpamAssassin.RecommendedWeight_Low = sabpmSettings.LowSpamWeight;
                settings.SpamCheckInternalSpamAssassin.RecommendedWeight_Medium = sabpmSettings.MedSpamWeight;
                settings.SpamCheckInternalSpamAssassin.RecommendedWeight_High = sabpmSettings.HighSpamWeight;
                settings.SpamCheckInternalSpamAssassin.Enabled = sabpmSettings.EnabledFiltering;
                settings.SpamCheckInternalSpamAssassin.EnabledOut = sabpmSettings.EnabledOutgoingBlocking;
                // A LogLevel that is not one of the three named values, such as a raw number sent
                // by a client, matches no case, and HeaderLogOption keeps the value that was
                // fetched.
                switch (sabpmSettings.LogLevel)
                {
                    case SAHeaderLogLevel.ScoreOnly: settings.SpamCheckInternalSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.Score; break;
                    case SAHeaderLogLevel.ScoreAndTestNames: settings.SpamCheckInternalSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestName; break;
                    case SAHeaderLogLevel.ScoreTestNamesAndDescription: settings.SpamCheckInternalSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription; break;
                }

                // The weights, flags and log level all go back in one save.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// Remote SpamAssassin settings detail
        /// </summary>
        public class RemoteSASettings : BaseSettings
        {
            /// <summary>
            /// Weight for Low
            /// </summary>
            [WSD("Weight for Low")]
            public int LowSpamWeight;
            /// <summary>
            /// Weight for Medium
            /// </summary>
            [WSD("Weight for Medium")]
            public int MedSpamWeight;
            /// <summary>
            /// Weight for High
            /// </summary>
            [WSD("Weight for High")]
            public int HighSpamWeight;
            /// <summary>
            /// Number of seconds to wait before check is considered timeout
            /// </summary>
            [WSD("Number of seconds to wait before check is considered timeout")]
            public int ClientTimeoutSeconds;
            /// <summary>
            /// Maximum number of checks to make before skipping this check for a message
            /// </summary>
            [WSD("Maximum number of checks to make before skipping this check for a message")]
            public int MaxAttemptsPerMessage;
            /// <summary>
            /// Number of failures before a remote SpamAssassin server is disabled automatically
            /// </summary>
            [WSD("Number of failures before a remote SpamAssassin server is disabled automatically")]
            public int FailuresBeforeDisable;
            /// <summary>
            /// The number of minutes to disable a remote SpamAssassin server if it is disabled automatically
            /// </summary>
            [WSD("The number of minutes to disable a remote SpamAssassin server if it is disabled automatically")]
            public int DisableTimeMinutes;
            /// <summary>
            /// The logging level
            /// </summary>
            [WSD("The logging level")]
            public SAHeaderLogLevel LogLevel;
        }
        /// <summary>
        /// Result containing settings for Remote SpamAssassin
        /// </summary>
        public class GetRemoteSASettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the RemoteSASettings class
            /// </summary>
            [WSD("Item details, as defined in the RemoteSASettings class")]
            public RemoteSASettings settings;
        }
        /// <summary>
        /// Returns settings for Remote SpamAssassin
        /// </summary>
        [WebMethod(Description = "Returns settings for Remote SpamAssassin")]
        public GetRemoteSASettingsResult GetRemoteSASettings(string AuthUserName, string AuthPassword)
        {
            // Remote SpamAssassin has the most fields of the per-check settings. Two of them are
            // converted or renamed, so compare this mapping with SetRemoteSASettings when changing
            // either.
            GetRemoteSASettingsResult result = new GetRemoteSASettingsResult { ResultCode = 0, Message = "", Result = true, settings = new RemoteSASettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                result.settings.LowSpamWeight = settings.SpamCheckSpamAssassin.RecommendedWeight_Low;
                result.settings.MedSpamWeight = settings.SpamCheckSpamAssassin.RecommendedWeight_Medium;
                result.settings.HighSpamWeight = settings.SpamCheckSpamAssassin.RecommendedWeight_High;
                // CheckTimeout is divided by 1000 using integer division, so 2500 becomes 2.
                // Because SetRemoteSASettings multiplies by 1000, a read followed by an unchanged
                // write turns 2500 into 2000.
                result.settings.ClientTimeoutSeconds = settings.SpamCheckSpamAssassin.CheckTimeout / 1000;
                // Attempts is passed through unchanged as MaxAttemptsPerMessage.
                result.settings.MaxAttemptsPerMessage = settings.SpamCheckSpamAssassin.Attempts;
                // FailuresBeforeRestart is what this service calls FailuresBeforeDisable.
                result.settings.FailuresBeforeDisable = settings.SpamCheckSpamAssassin.FailuresBeforeRestart;
                // Timeout is passed through unchanged as DisableTimeMinutes. Unlike CheckTimeout,
                // it gets no unit conversion here.
                result.settings.DisableTimeMinutes = settings.SpamCheckSpamAssassin.Timeout;
                result.settings.EnabledFiltering = settings.SpamCheckSpamAssassin.Enabled;
                result.settings.EnabledIncomingBlocking = false;
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckSpamAssassin.EnabledOut;
                // The remote check stores its header option in the same
                // InternalSpamAssassinHeaderLogOption enum as the internal check, so the same
                // mapping is used. An unhandled value leaves LogLevel at ScoreOnly.
                switch (settings.SpamCheckSpamAssassin.HeaderLogOption)
                {
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.Score: result.settings.LogLevel = SAHeaderLogLevel.ScoreOnly; break;
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestName: result.settings.LogLevel = SAHeaderLogLevel.ScoreAndTestNames; break;
                    case ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription: result.settings.LogLevel = SAHeaderLogLevel.ScoreTestNamesAndDescription; break;
                }

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for Remote SpamAssassin
        /// </summary>
        [WebMethod(Description = "Configures settings for Remote SpamAssassin")]
        public GenericResult SetRemoteSASettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the RemoteSASettings class")] RemoteSASettings remoteSASettings
            )
        {
            // SetRemoteSASettings applies every field except EnabledIncomingBlocking, reversing
            // the conversions made by GetRemoteSASettings.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                settings.SpamCheckSpamAssassin.RecommendedWeight_Low = remoteSASettings.LowSpamWeight;
                settings.SpamCheckSpamAssassin.RecommendedWeight_Medium = remoteSASettings.MedSpamWeight;
                settings.SpamCheckSpamAssassin.RecommendedWeight_High = remoteSASettings.HighSpamWeight;
                // Seconds are multiplied by 1000, so 5 is stored as 5000. Inputs above 2,147,483
                // seconds no longer fit in an int after the multiplication.
                settings.SpamCheckSpamAssassin.CheckTimeout = remoteSASettings.ClientTimeoutSeconds * 1000;
                settings.SpamCheckSpamAssassin.Attempts = remoteSASettings.MaxAttemptsPerMessage;
                // Reverses the renaming in GetRemoteSASettings: FailuresBeforeDisable is stored as
                // FailuresBeforeRestart.
                settings.SpamCheckSpamAssassin.FailuresBeforeRestart = remoteSASettings.FailuresBeforeDisable;
                // DisableTimeMinutes is stored as Timeout without conversion.
                settings.SpamCheckSpamAssassin.Timeout = remoteSASettings.DisableTimeMinutes;
                settings.SpamCheckSpamAssassin.Enabled = remoteSASettings.EnabledFiltering;
                settings.SpamCheckSpamAssassin.EnabledOut = remoteSASettings.EnabledOutgoingBlocking;
                // As with the internal check, an undefined LogLevel value leaves the stored
                // HeaderLogOption as it was.
                switch (remoteSASettings.LogLevel)
                {
                    case SAHeaderLogLevel.ScoreOnly: settings.SpamCheckSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.Score; break;
                    case SAHeaderLogLevel.ScoreAndTestNames: settings.SpamCheckSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestName; break;
                    case SAHeaderLogLevel.ScoreTestNamesAndDescription: settings.SpamCheckSpamAssassin.HeaderLogOption = ZallaLio.Config.Spam.InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription; break;
                }

                // A single save applies all of the remote SpamAssassin changes.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// Commtouch settings detail
        /// </summary>
        public class CommtouchSettings : BaseSettings
        {
            /// <summary>
            /// Weight for confirmed spam
            /// </summary>
            [WSD("Weight for confirmed spam")]
            public int ConfirmedWeight;
            /// <summary>
            /// Weight for bulk mail
            /// </summary>
            [WSD("Weight for bulk mail")]
            public int BulkWeight;
            /// <summary>
            /// Weight for suspected spam
            /// </summary>
            [WSD("Weight for suspected spam")]
            public int SuspectWeight;
            /// <summary>
            /// Weight for unknown
            /// </summary>
            [WSD("Weight for unknown")]
            public int UnknownWeight;
            /// <summary>
            /// Weight for none
            /// </summary>
            [WSD("Weight for none")]
            public int NoneWeight;
        }
        /// <summary>
        /// Result containing settings for Commtouch
        /// </summary>
        public class GetCommtouchSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the CommtouchSettings class
            /// </summary>
            [WSD("Item details, as defined in the CommtouchSettings class")]
            public CommtouchSettings settings;
        }
        /// <summary>
        /// Returns settings for Commtouch
        /// </summary>
        [WebMethod(Description = "Returns settings for Commtouch")]
        public GetCommtouchSettingsResult GetCommtouchSettings(string AuthUserName, string AuthPassword)
        {
            // The five category weights are copied one-to-one. The enable flags come from
            // AntiSpamEnabled and AntiSpamEnabledOut.
            GetCommtouchSettingsResult result = new GetCommtouchSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new CommtouchSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // The field names match on both sides, so this block and its mirror in
                // SetCommtouchSettings simply copy values.
                result.settings.BulkWeight = settings.SpamCheckCommtouchSettings.BulkWeight;
                result.settings.ConfirmedWeight = settings.SpamCheckCommtouchSettings.ConfirmedWeight;
                result.settings.NoneWeight = settings.SpamCheckCommtouchSettings.NoneWeight;
                result.settings.SuspectWeight = settings.SpamCheckCommtouchSettings.SuspectWeight;
                result.settings.UnknownWeight = settings.SpamCheckCommtouchSettings.UnknownWeight;
                result.settings.EnabledFiltering = settings.SpamCheckCommtouchSettings.AntiSpamEnabled;
                result.settings.EnabledIncomingBlocking = false;
                // Incoming blocking is always reported false for this check; only the outgoing
                // flag is stored.
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckCommtouchSettings.AntiSpamEnabledOut;

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for Commtouch
        /// </summary>
        [WebMethod(Description = "Configures settings for Commtouch")]
        public GenericResult SetCommtouchSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the CommtouchSettings class")] CommtouchSettings commtouchSettings
            )
        {
            // SetCommtouchSettings writes five weights and two flags; EnabledIncomingBlocking is
            // ignored.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // Weights are copied as given, with no range checks.
                settings.SpamCheckCommtouchSettings.BulkWeight = commtouchSettings.BulkWeight;
                settings.SpamCheckCommtouchSettings.ConfirmedWeight = commtouchSettings.ConfirmedWeight;
                settings.SpamCheckCommtouchSettings.NoneWeight = commtouchSettings.NoneWeight;
                settings.SpamCheckCommtouchSettings.SuspectWeight = commtouchSettings.SuspectWeight;
                settings.SpamCheckCommtouchSettings.UnknownWeight = commtouchSettings.UnknownWeight;
                settings.SpamCheckCommtouchSettings.AntiSpamEnabled = commtouchSettings.EnabledFiltering;
                // EnabledOutgoingBlocking maps to AntiSpamEnabledOut, the same flag
                // GetCommtouchSettings reads back.
                settings.SpamCheckCommtouchSettings.AntiSpamEnabledOut = commtouchSettings.EnabledOutgoingBlocking;

                // One save applies every Commtouch change.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// MessageSniffer settings detail
        /// </summary>
        public class MessageSnifferSettings : BaseSettings
        {
            /// <summary>
            /// Weight for confirmed spam
            /// </summary>
            [WSD("Weight for confirmed spam")]
            public int ConfirmedWeight;
            /// <summary>
            /// Weight for none
            /// </summary>
            [WSD("Weight for none")]
            public int NoneWeight;
        }
        /// <summary>
        /// Result containing settings for MessageSniffer
        /// </summary>
        public class GetMessageSnifferSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the MessageSnifferSettings class
            /// </summary>
            [WSD("Item details, as defined in the MessageSnifferSettings class")]
            public MessageSnifferSettings settings;
        }
        /// <summary>
        /// Returns settings for MessageSniffer
        /// </summary>
        [WebMethod(Description = "Returns settings for MessageSniffer")]
        public GetMessageSnifferSettingsResult GetMessageSnifferSettings(string AuthUserName, string AuthPassword)
        {
            // Only two weights exist for this check, confirmed and none, plus the same pair of
            // AntiSpam enable flags used by Commtouch.
            GetMessageSnifferSettingsResult result = new GetMessageSnifferSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new MessageSnifferSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // The values come from SpamCheckMessageSnifferSettings, a separate object from the
                // Commtouch settings even though the field names match.
                result.settings.ConfirmedWeight = settings.SpamCheckMessageSnifferSettings.ConfirmedWeight;
                result.settings.NoneWeight = settings.SpamCheckMessageSnifferSettings.NoneWeight;
                result.settings.EnabledFiltering = settings.SpamCheckMessageSnifferSettings.AntiSpamEnabled;
                result.settings.EnabledIncomingBlocking = false;
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckMessageSnifferSettings.AntiSpamEnabledOut;

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for MessageSniffer
        /// </summary>
        [WebMethod(Description = "Configures settings for MessageSniffer")]
        public GenericResult SetMessageSnifferSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the MessageSnifferSettings class")] MessageSnifferSettings MessageSnifferSettings
            )
        {
            // SetMessageSnifferSettings copies two weights and two flags; EnabledIncomingBlocking
            // is ignored.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The parameter has the same name as its type. Because ConfirmedWeight and the
                // other members are instance fields, MessageSnifferSettings here resolves to the
                // parameter, so the caller's values are what get copied.
                settings.SpamCheckMessageSnifferSettings.ConfirmedWeight = MessageSnifferSettings.ConfirmedWeight;
                settings.SpamCheckMessageSnifferSettings.NoneWeight = MessageSnifferSettings.NoneWeight;
                settings.SpamCheckMessageSnifferSettings.AntiSpamEnabled = MessageSnifferSettings.EnabledFiltering;
                settings.SpamCheckMessageSnifferSettings.AntiSpamEnabledOut = MessageSnifferSettings.EnabledOutgoingBlocking;

                // The save applies both weights and both flags.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// DomainKeys settings detail
        /// </summary>
        public class DomainKeysSettings : BaseSettings
        {
            /// <summary>
            /// Weight for Pass
            /// </summary>
            [WSD("Weight for Pass")]
            public int PassWeight;
            /// <summary>
            /// Weight for Fail
            /// </summary>
            [WSD("Weight for Fail")]
            public int FailWeight;
            /// <summary>
            /// Weight for None
            /// </summary>
            [WSD("Weight for None")]
            public int NoneWeight;
            /// <summary>
            /// Maximum message size (in MB) that will be signed
            /// </summary>
            [WSD("Maximum message size (in MB) that will be signed")]
            public int MaxMessageSizeToSignMB;
            /// <summary>
            /// Maximum message size (in MB) that will be verified
            /// </summary>
            [WSD("Maximum message size (in MB) that will be verified")]
            public int MaxMessageSizeToVerifyMB;
            /// <summary>
            /// The maximum key size
            /// </summary>
            [WSD("The maximum key size")]
            public DKKeySize MaxKeySize;
        }
        /// <summary>
        /// Members carry a leading underscore because C# identifiers cannot start with a digit. The
        /// get methods build a member name as "_" plus the stored MaxKeySize, and the set methods
        /// strip the first character and parse the rest. The digits after the underscore must
        /// therefore equal the stored integer.
        /// </summary>
        public enum DKKeySize
        {
            _512,
            _768,
            _1024,
            _1536,
            _2048
        }
        /// <summary>
        /// Result containing settings for DomainKeys
        /// </summary>
        public class GetDomainKeysSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the DomainKeysSettings class
            /// </summary>
            [WSD("Item details, as defined in the DomainKeysSettings class")]
            public DomainKeysSettings settings;
        }
        /// <summary>
        /// Returns settings for DomainKeys
        /// </summary>
        [WebMethod(Description = "Returns settings for DomainKeys")]
        public GetDomainKeysSettingsResult GetDomainKeysSettings(string AuthUserName, string AuthPassword)
        {
            // settings is pre-created, so MaxKeySize starts at its default, _512. That default
            // survives whenever the stored size does not parse below.
            GetDomainKeysSettingsResult result = new GetDomainKeysSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new DomainKeysSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // wtPass, wtFail and wtNone map onto PassWeight, FailWeight and NoneWeight.
                // ListSpamChecks reports wtPass and wtFail as the minimum and maximum weights.
                result.settings.PassWeight = settings.DkSettings.wtPass;
                result.settings.FailWeight = settings.DkSettings.wtFail;
                result.settings.NoneWeight = settings.DkSettings.wtNone;
                // MaxMessageSign and MaxMessageVerify are copied without any unit conversion.
                result.settings.MaxMessageSizeToSignMB = settings.DkSettings.MaxMessageSign;
                result.settings.MaxMessageSizeToVerifyMB = settings.DkSettings.MaxMessageVerify;
                result.settings.EnabledFiltering = settings.DkSettings.enabled;
                // Both blocking flags are always reported false for DomainKeys, since only the
                // filtering flag is stored.
                result.settings.EnabledIncomingBlocking = false;
                result.settings.EnabledOutgoingBlocking = false;
                // A stored 1024 becomes "_1024", which parses to DKKeySize._1024 (case is
                // ignored). A size with no matching member, such as 4096, fails to parse;
                // Enum.TryParse then writes the default, _512, and the ignored return value means
                // no error is reported.
                Enum.TryParse(String.Format("_{0}", settings.DkSettings.MaxKeySize), true, out result.settings.MaxKeySize);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for DomainKeys
        /// </summary>
        [WebMethod(Description = "Configures settings for DomainKeys")]
        public GenericResult SetDomainKeysSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the DomainKeysSettings class")] DomainKeysSettings dkSettings
            )
        {
            // SetDomainKeysSettings writes the weights, the two size limits, the filtering flag
            // and the key size. Both blocking flags from the caller are ignored.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The three weights are copied without checks.
                settings.DkSettings.wtPass = dkSettings.PassWeight;
                settings.DkSettings.wtFail = dkSettings.FailWeight;
                settings.DkSettings.wtNone = dkSettings.NoneWeight;
                settings.DkSettings.MaxMessageSign = dkSettings.MaxMessageSizeToSignMB;
                settings.DkSettings.MaxMessageVerify = dkSettings.MaxMessageSizeToVerifyMB;
                // Only EnabledFiltering is stored; it maps to enabled.
                settings.DkSettings.enabled = dkSettings.EnabledFiltering;
                // DKKeySize._2048.ToString() is "_2048", Substring(1) gives "2048", and that
                // parses to 2048. A numeric value with no named member, such as 7, prints as "7",
                // which leaves "" after Substring(1); int.TryParse then fails and stores 0. A
                // value of 12 would store 2. An out argument requires a field, so MaxKeySize must
                // be a field.
                int.TryParse(dkSettings.MaxKeySize.ToString().Substring(1), out settings.DkSettings.MaxKeySize);

                // The key size and the other fields are saved together in one call.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// Returns settings for DKIM
        /// </summary>
        [WebMethod(Description = "Returns settings for DKIM")]
        public GetDomainKeysSettingsResult GetDKIMSettings(string AuthUserName, string AuthPassword)
        {
            // GetDKIMSettings reuses the DomainKeys result and settings classes, reading the same
            // field names from DkimSettings instead of DkSettings.
            GetDomainKeysSettingsResult result = new GetDomainKeysSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new DomainKeysSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // The weights map exactly as in GetDomainKeysSettings but come from the separate
                // DKIM object.
                result.settings.PassWeight = settings.DkimSettings.wtPass;
                result.settings.FailWeight = settings.DkimSettings.wtFail;
                result.settings.NoneWeight = settings.DkimSettings.wtNone;
                result.settings.MaxMessageSizeToSignMB = settings.DkimSettings.MaxMessageSign;
                result.settings.MaxMessageSizeToVerifyMB = settings.DkimSettings.MaxMessageVerify;
                result.settings.EnabledFiltering = settings.DkimSettings.enabled;
                result.settings.EnabledIncomingBlocking = false;
                // As with DomainKeys, both blocking flags are always false.
                result.settings.EnabledOutgoingBlocking = false;
                // Same "_" prefix parse as for DomainKeys. A stored size with no DKKeySize member
                // yields _512.
                Enum.TryParse(String.Format("_{0}", settings.DkimSettings.MaxKeySize), true, out result.settings.MaxKeySize);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for DKIM
        /// </summary>
        [WebMethod(Description = "Configures settings for DKIM")]
        public GenericResult SetDKIMSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the DomainKeysSettings class")] DomainKeysSettings dkSettings
            )
        {
            // SetDKIMSettings mirrors SetDomainKeysSettings against DkimSettings and ignores both
            // blocking flags from the caller.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The DKIM weights are stored as given.
                settings.DkimSettings.wtPass = dkSettings.PassWeight;
                settings.DkimSettings.wtFail = dkSettings.FailWeight;
                settings.DkimSettings.wtNone = dkSettings.NoneWeight;
                settings.DkimSettings.MaxMessageSign = dkSettings.MaxMessageSizeToSignMB;
                settings.DkimSettings.MaxMessageVerify = dkSettings.MaxMessageSizeToVerifyMB;
                settings.DkimSettings.enabled = dkSettings.EnabledFiltering;
                // Same underscore-stripping parse as for DomainKeys. An undefined enum value can
                // store 0 or a truncated number.
                int.TryParse(dkSettings.MaxKeySize.ToString().Substring(1), out settings.DkimSettings.MaxKeySize);

                // The DKIM changes are applied in one save.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// Reverse DNS settings detail
        /// </summary>
        public class ReverseDNSSettings : BaseSettings
        {
            /// <summary>
            /// Weight for reverse DNS failure
            /// </summary>
            [WSD("Weight for reverse DNS failure")]
            public int Weight;
        }
        /// <summary>
        /// Result containing settings for Reverse DNS
        /// </summary>
        public class GetReverseDNSSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the ReverseDNSSettings class
            /// </summary>
            [WSD("Item details, as defined in the ReverseDNSSettings class")]
            public ReverseDNSSettings settings;
        }
        /// <summary>
        /// Returns settings for Reverse DNS
        /// </summary>
        [WebMethod(Description = "Returns settings for Reverse DNS")]
        public GetReverseDNSSettingsResult GetReverseDNSSettings(string AuthUserName, string AuthPassword)
        {
            // Reverse DNS is one of the few checks that stores all three flags, so none of them is
            // hard-coded here.
            GetReverseDNSSettingsResult result = new GetReverseDNSSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new ReverseDNSSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // A single weight is used. ListSpamChecks reports it as both the minimum and the
                // maximum.
                result.settings.Weight = settings.SpamCheckReverseDns.Weight;
                result.settings.EnabledFiltering = settings.SpamCheckReverseDns.Enabled;
                // Incoming blocking comes from SmtpEnabled and outgoing blocking from
                // OutgoingSmtpEnabled.
                result.settings.EnabledIncomingBlocking = settings.SpamCheckReverseDns.SmtpEnabled;
                result.settings.EnabledOutgoingBlocking = settings.SpamCheckReverseDns.OutgoingSmtpEnabled;
                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for Reverse DNS
        /// </summary>
        [WebMethod(Description = "Configures settings for Reverse DNS")]
        public GenericResult SetReverseDNSSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the ReverseDNSSettings class")] ReverseDNSSettings rdnsSettings
            )
        {
            // SetReverseDNSSettings writes every field of ReverseDNSSettings, including incoming
            // blocking, unlike most other setters here.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);
                // The weight is stored unchecked.
                settings.SpamCheckReverseDns.Weight = rdnsSettings.Weight;
                settings.SpamCheckReverseDns.Enabled = rdnsSettings.EnabledFiltering;
                // Both SMTP flags are written, so a caller that leaves them unset switches
                // blocking off.
                settings.SpamCheckReverseDns.SmtpEnabled = rdnsSettings.EnabledIncomingBlocking;
                settings.SpamCheckReverseDns.OutgoingSmtpEnabled = rdnsSettings.EnabledOutgoingBlocking;

                // One save applies the weight and all three flags.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        /// <summary>
        /// SPF settings detail
        /// </summary>
        public class SPFSettings : BaseSettings
        {
            /// <summary>
            /// Weight for SPF Pass
            /// </summary>
            [WSD("Weight for SPF Pass")]
            public int PassWeight;
            /// <summary>
            /// Weight for SPF Fail
            /// </summary>
            [WSD("Weight for SPF Fail")]
            public int FailWeight;
            /// <summary>
            /// Weight for SPF Soft Fail
            /// </summary>
            [WSD("Weight for SPF Soft Fail")]
            public int SoftFailWeight;
            /// <summary>
            /// Weight for SPF Neutral
            /// </summary>
            [WSD("Weight for SPF Neutral")]
            public int NeutralWeight;
            /// <summary>
            /// Weight for SPF Perm Error
            /// </summary>
            [WSD("Weight for SPF Perm Error")]
            public int PermErrorWeight;
            /// <summary>
            /// Weight for SPF None
            /// </summary>
            [WSD("Weight for SPF None")]
            public int NoneWeight;
        }
        /// <summary>
        /// Result containing settings for SPF
        /// </summary>
        public class GetSPFSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the SPFSettings class
            /// </summary>
            [WSD("Item details, as defined in the SPFSettings class")]
            public SPFSettings settings;
        }
        /// <summary>
        /// Returns settings for SPF
        /// </summary>
        [WebMethod(Description = "Returns settings for SPF")]
        public GetSPFSettingsResult GetSPFSettings(string AuthUserName, string AuthPassword)
        {
            // Six result weights map to the stored wt fields. The three flags come from enabled,
            // smtpEnabled and smtpOutEnabled.
            GetSPFSettingsResult result = new GetSPFSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new SPFSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // Assignment order does not matter; each stored weight goes to the field of the
                // same result name: wtPass to PassWeight, wtNone to NoneWeight, and so on.
                result.settings.PassWeight = settings.SPFSettings.wtPass;
                result.settings.NoneWeight = settings.SPFSettings.wtNone;
                result.settings.PermErrorWeight = settings.SPFSettings.wtPermError;
                result.settings.SoftFailWeight = settings.SPFSettings.wtSoftFail;
                result.settings.FailWeight = settings.SPFSettings.wtFail;
                result.settings.NeutralWeight = settings.SPFSettings.wtNeutral;
                result.settings.EnabledFiltering = settings.SPFSettings.enabled;
                // SPF stores both SMTP blocking flags, so both are reported rather than fixed to
                // false.
                result.settings.EnabledIncomingBlocking = settings.SPFSettings.smtpEnabled;
                result.settings.EnabledOutgoingBlocking = settings.SPFSettings.smtpOutEnabled;

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Configures settings for SPF
        /// </summary>
        [WebMethod(Description = "Configures settings for SPF")]
        public GenericResult SetSPFSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the SPFSettings class")] SPFSettings spfSettings
            )
        {
            // SetSPFSettings writes all six weights and all three flags from spfSettings.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // Weights are stored as given; nothing checks that Pass is lower than Fail.
                settings.SPFSettings.wtPass = spfSettings.PassWeight;
                settings.SPFSettings.wtNone = spfSettings.NoneWeight;
                settings.SPFSettings.wtPermError = spfSettings.PermErrorWeight;
                settings.SPFSettings.wtSoftFail = spfSettings.SoftFailWeight;
                settings.SPFSettings.wtFail = spfSettings.FailWeight;
                settings.SPFSettings.wtNeutral = spfSettings.NeutralWeight;
                settings.SPFSettings.enabled = spfSettings.EnabledFiltering;
                // Unset flags in the request arrive as false and switch the corresponding blocking
                // off.
                settings.SPFSettings.smtpEnabled = spfSettings.EnabledIncomingBlocking;
                settings.SPFSettings.smtpOutEnabled = spfSettings.EnabledOutgoingBlocking;

                // Every SPF change is saved in one call.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }

        #endregion

        #endregion

        #endregion

        #region Antispam Administration

        #region Write-only

        #region Antispam Options
        /// <summary>
        /// Settings for Antispam Administration options
        /// </summary>
        public class AntispamOptionsSettings
        {
            /// <summary>
            /// Auto-reponders level
            /// </summary>
            [WSD("Auto-reponders level")]
            public AutoResponseRestrictionLevel AutoRespondersLevel;
            /// <summary>
            /// Content Filter Bouncing level
            /// </summary>
            [WSD("Content Filter Bouncing level")]
            public ContentFilterBounceRestrictionLevel ContentFilterBounceLevel;
            /// <summary>
            /// Max message size in KB to content scan
            /// </summary>
            [WSD("Max message size in KB to content scan")]
            public int MaxMessageScanSize;
            /// <summary>
            /// True to enable domains to override filter weights and actions
            /// </summary>
            [WSD("True to enable domains to override filter weights and actions")]
            public bool OverrideFilterActions;
            /// <summary>
            /// True to enable bounces for SMTP blocking
            /// </summary>
            [WSD("True to enable bounces for SMTP blocking")]
            public bool EnableBouncesForOutgoingSmtpBlocking;
            /// <summary>
            /// True to enable spool proc folder
            /// </summary>
            [WSD("True to enable spool proc folder")]
            public bool EnableSpoolProcFolder;
            /// <summary>
            /// True to disable spam filtering on SMTP whitlisted IP addresses
            /// </summary>
            [WSD("True to disable spam filtering on SMTP whitlisted IP addresses")]
            public bool DisableFitleringOnWhitelistedIp;
            /// <summary>
            /// True to enable catch-all accounts to send auto-responders and bounce messages
            /// </summary>
            [WSD("True to enable catch-all accounts to send auto-responders and bounce messages")]
            public bool CatchallToSendBounces;
            /// <summary>
            /// True to enable SRS when forwarding messages
            /// </summary>
            [WSD("True to enable SRS when forwarding messages")]
            public bool EnableSrs;
            /// <summary>
            /// True to enable DMARC policy compliance check
            /// </summary>
            [WSD("True to enable DMARC policy compliance check")]
            public bool EnableDmarc;
        }
        /// <summary>
        /// Configure options for Antispam Administration
        /// </summary>
        [WebMethod(Description = "Configure options for Antispam Administration")]
        public GenericResult SetAntispamOptions(string AuthUserName, string AuthPassword,
            [WSDAttribute("New settings to apply, as defined in the AntispamOptionsSettings class")] AntispamOptionsSettings optionsSettings
            )
        {
            // There is no matching getter for these options. The work is split across two saved
            // objects: the DMARC flag lives in the spam settings, and everything else lives in the
            // global mail settings.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var spamSettings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // EnableDmarc is the only option stored in the spam settings object.
                spamSettings.EnableDmarcPolicy = optionsSettings.EnableDmarc;

                // The spam settings are saved before the mail settings are fetched. If anything
                // later throws, the DMARC change is already stored while the caller receives -2.
                RemoteWrapper.SetGlobalSpamSettings(USER, spamSettings);

                // GlobalMailSettingsData is the alias declared at the top for
                // ZallaLio.Config.GlobalMailSettingsData.
                GlobalMailSettingsData globalMailSettings = RemoteWrapper.GetGlobalMailSettings(USER);

                // The size is copied as given, with no range check.
                globalMailSettings.SpamCheckSettings.maxMessageSizeToContentScan = optionsSettings.MaxMessageScanSize;
                globalMailSettings.SpamCheckSettings.spamCheckAllowDomainOverride = optionsSettings.OverrideFilterActions;
                // This option and CatchallToSendBounces are stored in DeliverySettings, while
                // EnableSrs goes to SPFSettings. The target of each option differs, so check the
                // target object when adding one.
                globalMailSettings.DeliverySettings.BounceOutgoingBlocks = optionsSettings.EnableBouncesForOutgoingSmtpBlocking;
                globalMailSettings.SpamCheckSettings.useProcFolder = optionsSettings.EnableSpoolProcFolder;
                globalMailSettings.SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck = optionsSettings.DisableFitleringOnWhitelistedIp;
                globalMailSettings.DeliverySettings.AllowSystemResponsesToCatchallMessages = optionsSettings.CatchallToSendBounces;
                globalMailSettings.SPFSettings.enableSRS = optionsSettings.EnableSrs;
                // Each case copies the same enum value across. A value outside the four named
                // members matches no case, so the stored level keeps the value that was fetched.
                switch (optionsSettings.AutoRespondersLevel)
                {
                    case AutoResponseRestrictionLevel.RespondToHamOnly:
                        globalMailSettings.DeliverySettings.AutoResponseRestrictionLevel = AutoResponseRestrictionLevel.RespondToHamOnly;
                        break;
                    case AutoResponseRestrictionLevel.RespondToNeitherHamNorSpam:
                        globalMailSettings.DeliverySettings.AutoResponseRestrictionLevel = AutoResponseRestrictionLevel.RespondToNeitherHamNorSpam;
                        break;
                    case AutoResponseRestrictionLevel.RespondToSuspectedSpam:
                        globalMailSettings.DeliverySettings.AutoResponseRestrictionLevel = AutoResponseRestrictionLevel.RespondToSuspectedSpam;
                        break;
                    case AutoResponseRestrictionLevel.RespondToAny:
                        globalMailSettings.DeliverySettings.AutoResponseRestrictionLevel = AutoResponseRestrictionLevel.RespondToAny;
                        break;
                }
                // Same pass-through as above. An undefined bounce level leaves the stored
                // ContentFilterBounceRestrictionLevel unchanged.
                switch (optionsSettings.ContentFilterBounceLevel)
                {
                    case ContentFilterBounceRestrictionLevel.BounceHamOnly:
                        globalMailSettings.DeliverySettings.ContentFilterBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.BounceHamOnly;
                        break;
                    case ContentFilterBounceRestrictionLevel.BounceNeitherHamNorSpam:
                        globalMailSettings.DeliverySettings.ContentFilterBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.BounceNeitherHamNorSpam;
                        break;
                    case ContentFilterBounceRestrictionLevel.BounceSuspectedSpam:
                        globalMailSettings.DeliverySettings.ContentFilterBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.BounceSuspectedSpam;
                        break;
                    case ContentFilterBounceRestrictionLevel.BounceAny:
                        globalMailSettings.DeliverySettings.ContentFilterBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.BounceAny;
                        break;
                }

                // This second save applies the remaining options. It is separate from the spam
                // settings save above.
                RemoteWrapper.SetGlobalMailSettings(USER, globalMailSettings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        #endregion
        #region Spam Filtering
        /// <summary>
        /// Spam filtering action
        /// </summary>
        public enum SpamAction
        {
            /// <summary>
            /// SetSpamFilteringSettings turns each member into a ContentFilterAction2 built from an
            /// action type string and an argument. GetSpamFilteringSettings maps ActionType back
            /// onto these members.
            /// </summary>
            None,
            Delete,
            /// <summary>
            /// Writes always use the folder "Junk E-Mail". On reading, any MoveToFolder action maps
            /// back to this member whatever folder its argument names.
            /// </summary>
            MoveToJunkFolder,
            /// <summary>
            /// Only this action carries the caller's prefix text as its argument. The other actions
            /// are given an empty argument.
            /// </summary>
            PrefixSubject
        }
        /// <summary>
        /// Settings for Spam filtering
        /// </summary>
        public class AntispamFilteringSettings
        {
            /// <summary>
            /// Low spam weight threshold
            /// </summary>
            [WSD("Low spam weight threshold")]
            public int LowWeightThreshold;
            /// <summary>
            /// Low spam action
            /// </summary>
            [WSD("Low spam action")]
            public SpamAction LowSpamAction;
            /// <summary>
            /// OPTIONAL: low spam prefix text
            /// </summary>
            [WSD("OPTIONAL: low spam prefix text")]
            public string LowSpamPrefix;
            /// <summary>
            /// Medium spam weight threshold
            /// </summary>
            [WSD("Medium spam weight threshold")]
            public int MediumWeightThreshold;
            /// <summary>
            /// Medium spam action
            /// </summary>
            [WSD("Medium spam action")]
            public SpamAction MediumSpamAction;
            /// <summary>
            /// OPTIONAL: Medium spam prefix text
            /// </summary>
            [WSD("OPTIONAL: Medium spam prefix text")]
            public string MediumSpamPrefix;
            /// <summary>
            /// High spam weight threshold
            /// </summary>
            [WSD("High spam weight threshold")]
            public int HighWeightThreshold;
            /// <summary>
            /// High spam action
            /// </summary>
            [WSD("High spam action")]
            public SpamAction HighSpamAction;
            /// <summary>
            /// OPTIONAL: High spam prefix text
            /// </summary>
            [WSD("OPTIONAL: High spam prefix text")]
            public string HighSpamPrefix;
        }
        /// <summary>
        /// Set spam filtering options within Antispam administration
        /// </summary>
        [WebMethod(Description = "Set spam filtering options within Antispam administration")]
        public GenericResult SetSpamFilteringSettings(string AuthUserName, string AuthPassword,
            [WSDAttribute("new settings to apply, as defined in the AntispamFilteringSettings class ")] AntispamFilteringSettings filterSettings
            )
        {
            // The three levels are handled identically: store the threshold, then build that
            // level's action. Each level reads only its own prefix field.
            GenericResult result = new GenericResult { ResultCode = 0, Message = "", Result = true };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login

                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                // Thresholds are stored as given. Nothing here compares the low, medium and high
                // values against each other.
                settings.SpamCheckSettings.spamLevelLowWeight = filterSettings.LowWeightThreshold;
                // The action type is passed to ContentFilterAction2 as a string. A SpamAction
                // value outside the four members matches no case and leaves the stored low action
                // as fetched.
                switch (filterSettings.LowSpamAction)
                {
                    case SpamAction.None:
                        settings.SpamCheckSettings.spamLevelLowAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("None", "");
                        break;
                    case SpamAction.Delete:
                        settings.SpamCheckSettings.spamLevelLowAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("Delete", "");
                        break;
                    case SpamAction.MoveToJunkFolder:
                        // The folder argument is fixed, so callers cannot choose a different
                        // folder through this service.
                        settings.SpamCheckSettings.spamLevelLowAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case SpamAction.PrefixSubject:
                        // LowSpamPrefix is passed as given. If the caller sends no prefix, the
                        // value is null.
                        settings.SpamCheckSettings.spamLevelLowAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("PrefixSubject", filterSettings.LowSpamPrefix);
                        break;
                }

                // The medium level follows the same steps as the low level, using the medium
                // threshold, action and prefix.
                settings.SpamCheckSettings.spamLevelMedWeight = filterSettings.MediumWeightThreshold;
                switch (filterSettings.MediumSpamAction)
                {
                    case SpamAction.None:
                        settings.SpamCheckSettings.spamLevelMedAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("None", "");
                        break;
                    case SpamAction.Delete:
                        settings.SpamCheckSettings.spamLevelMedAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("Delete", "");
                        break;
                    case SpamAction.MoveToJunkFolder:
                        settings.SpamCheckSettings.spamLevelMedAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case SpamAction.PrefixSubject:
                        // Uses MediumSpamPrefix; the low and high prefixes have no effect on this
                        // level.
                        settings.SpamCheckSettings.spamLevelMedAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("PrefixSubject", filterSettings.MediumSpamPrefix);
                        break;
                }

                // The high level follows the same pattern. An undefined HighSpamAction keeps the
                // existing stored high action.
                settings.SpamCheckSettings.spamLevelHighWeight = filterSettings.HighWeightThreshold;
                switch (filterSettings.HighSpamAction)
                {
                    case SpamAction.None:
                        settings.SpamCheckSettings.spamLevelHighAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("None", "");
                        break;
                    case SpamAction.Delete:
                        settings.SpamCheckSettings.spamLevelHighAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("Delete", "");
                        break;
                    case SpamAction.MoveToJunkFolder:
                        settings.SpamCheckSettings.spamLevelHighAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("MoveToFolder", "Junk E-Mail");
                        break;
                    case SpamAction.PrefixSubject:
                        settings.SpamCheckSettings.spamLevelHighAction = new ZallaLio.Config.ContentFilters.ContentFilterAction2("PrefixSubject", filterSettings.HighSpamPrefix);
                        break;
                }

                // Thresholds and actions for all three levels are written in one save.
                RemoteWrapper.SetGlobalSpamSettings(USER, settings);

                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        /// <summary>
        /// Result containing settings for Spam filtering
        /// </summary>
        public class AntispamFilteringSettingsResult : GenericResult
        {
            /// <summary>
            /// Item details, as defined in the AntispamFilterSettings class
            /// </summary>
            [WSD("Item details, as defined in the AntispamFilterSettings class")]
            public AntispamFilteringSettings settings;
        }
        /// <summary>
        /// Get spam filtering options within Antispam administration
        /// </summary>
        [WebMethod(Description = "Get spam filtering options within Antispam administration")]
        public AntispamFilteringSettingsResult GetSpamFilteringSettings(string AuthUserName, string AuthPassword)
        {
            // settings is pre-created, so each action defaults to SpamAction.None and each prefix
            // to null. Those defaults remain when a stored action type is not one of the four
            // handled cases.
            AntispamFilteringSettingsResult result = new AntispamFilteringSettingsResult { ResultCode = 0, Message = "", Result = true, settings = new AntispamFilteringSettings() };
            try
            {
                //Login to the remote session
                smr.UserData USER;
                if (!Login(AuthUserName, AuthPassword, result, out USER))
                    return result;//Return because we failed to login
                
                //Perform the action
                var settings = RemoteWrapper.GetGlobalSpamSettings(USER);

                result.settings.LowWeightThreshold = settings.SpamCheckSettings.spamLevelLowWeight;
                // Maps the stored action type for the low level back onto SpamAction. Any type
                // other than these four leaves LowSpamAction as None.
                switch (settings.SpamCheckSettings.spamLevelLowAction.ActionType)
                {
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.None:
                        result.settings.LowSpamAction = SpamAction.None;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.Delete:
                        result.settings.LowSpamAction = SpamAction.Delete;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.MoveToFolder:
                        // The folder name in the stored argument is not checked, so a move to any
                        // folder reports MoveToJunkFolder.
                        result.settings.LowSpamAction = SpamAction.MoveToJunkFolder;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.PrefixSubject:
                        result.settings.LowSpamAction = SpamAction.PrefixSubject;
                        // The prefix is filled in only for PrefixSubject. For other actions
                        // LowSpamPrefix stays null.
                        result.settings.LowSpamPrefix = settings.SpamCheckSettings.spamLevelLowAction.Argument;
                        break;
                }

                // Same mapping for the medium level, reading spamLevelMedWeight and
                // spamLevelMedAction.
                result.settings.MediumWeightThreshold = settings.SpamCheckSettings.spamLevelMedWeight;
                switch (settings.SpamCheckSettings.spamLevelMedAction.ActionType)
                {
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.None:
                        result.settings.MediumSpamAction = SpamAction.None;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.Delete:
                        result.settings.MediumSpamAction = SpamAction.Delete;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.MoveToFolder:
                        result.settings.MediumSpamAction = SpamAction.MoveToJunkFolder;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.PrefixSubject:
                        result.settings.MediumSpamAction = SpamAction.PrefixSubject;
                        // Only a PrefixSubject action returns a medium prefix.
                        result.settings.MediumSpamPrefix = settings.SpamCheckSettings.spamLevelMedAction.Argument;
                        break;
                }

                // Same mapping for the high level, reading spamLevelHighWeight and
                // spamLevelHighAction.
                result.settings.HighWeightThreshold = settings.SpamCheckSettings.spamLevelHighWeight;
                switch (settings.SpamCheckSettings.spamLevelHighAction.ActionType)
                {
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.None:
                        result.settings.HighSpamAction = SpamAction.None;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.Delete:
                        result.settings.HighSpamAction = SpamAction.Delete;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.MoveToFolder:
                        result.settings.HighSpamAction = SpamAction.MoveToJunkFolder;
                        break;
                    case ZallaLio.Config.ContentFilters.ContentFilterActionType2.PrefixSubject:
                        result.settings.HighSpamAction = SpamAction.PrefixSubject;
                        // Only a PrefixSubject action returns a high prefix.
                        result.settings.HighSpamPrefix = settings.SpamCheckSettings.spamLevelHighAction.Argument;
                        break;
                }

                // Returns the thresholds and actions for all three levels, read from a single
                // fetch of the settings.
                return result;
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.ResultCode = -2;
                result.Message = "An internal error occurred.";

                return result;
            }
        }
        #endregion

        #endregion

        #endregion
        #endregion
    }
}
