/*
 * Exposes user administration for the mail server as ASMX web methods: creating, updating and
 * deleting users, reading and writing their settings, forwarding and auto-responders, the mailbox
 * migration queue, ActiveSync, RSS feeds and user groups. Almost every method follows one flow. It
 * seeds a result struct with success values and logs the caller in through RemoteWrapper.Login
 * with the AuthUserName and AuthPassword sent on that call. A null user maps to the throttling
 * message and UserData.Empty to a failed login. The caller's SecurityFlags are then checked
 * against the target domain, RemoteWrapper is called, and exceptions become a negative ResultCode
 * with a Message. The class keeps no fields, so nothing carries over between requests and each
 * call authenticates on its own. Private helpers parse 'key=value' parameter lists and keep a
 * user's RSS list and the server-wide RSS list in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using EvbeDex.Web;
using System.Web.Services;
using System.Web.SessionState;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Security;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Marks the class as an ASMX endpoint: each public method tagged [WebMethod] becomes a SOAP
    /// operation, and the public structs below become the XML shapes the service returns. An
    /// exception a web method does not catch reaches the caller as a SOAP fault. This matters for
    /// the few methods below that call RemoteWrapper outside a try block.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/", Description="This web service contains functions that add, modify, and delete users.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class svcUserAdmin : System.Web.Services.WebService
    {
        /// <summary>
        /// Common reply shape. ResultCode stays 0 on success. The failure codes used in this class
        /// are -1 failed login, -2 operation failed, -3 invalid address or name, -4 domain user
        /// limit, -5 server user limit, -6 name in use or reserved, -7 RSS failure, -20 throttled
        /// login or missing rights, and -21 weak password. Message carries the matching text.
        /// </summary>
        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// Same three fields as GenericResult, kept as a separate type for QueueMailBoxMigration.
        /// That method returns -20 with the exception's message for every failure it catches.
        /// </summary>
        public struct RequestStatusResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        public struct StatInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("Number of messages received")]
            public long MessagesReceived;
            [WSDAttribute("Number of messages sent")]
            public long MessagesSent;
            [WSDAttribute("The number of bytes received")]
            public long BytesReceived;
            [WSDAttribute("The number of bytes sent")]
            public long BytesSent;
            [WSDAttribute("The size on disk")]
            public long BytesSize;
        }

        private string CreateLogString(System.Reflection.MethodBase method, List<string> arguments)
        {
            string paramList = ListToString(arguments.ToArray());

            if (method != null)
            {
                string finalMessage = this.GetType().Name + " - " + method.Name + ": " + paramList;
                return finalMessage;
            }
            else
                return "";
        }
        private string ListToString(string[] items)
        {
            if (items != null)
            {
                StringBuilder sb = new StringBuilder("(");
                foreach (string str in items)
                    sb.Append(str + ", ");

                sb.Append(")");

                return sb.ToString();
            }
            else
                return "";
        }
        /// <summary>
        /// Turns 'key=value' strings into a dictionary for QueueMailBoxMigration. Entries without
        /// '=' are dropped silently. A null array throws at the foreach, which the caller's catch
        /// turns into -20.
        /// </summary>
        private Dictionary<string, string> ParseStringParameters(string[] parameters)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            foreach(string parameter in parameters)
            {
                // A count of 2 splits at the first '=' only, so a value may itself contain '=':
                // 'password=a=b' yields the value 'a=b'.
                string[] s = parameter.Split(new char[] { '=' }, 2);
                if (s.Length == 2)
                {
                    // Keys are trimmed and upper-cased, so ' importType = gmail ' is stored as
                    // 'IMPORTTYPE' with the value 'gmail', and the callers look keys up in upper
                    // case. A key sent twice makes Dictionary.Add throw ArgumentException, and the
                    // request ends in the caller's catch.
                    retVal.Add(s[0].Trim().ToUpper(), s[1].Trim());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Validates a migration request and queues it. Login and permission failures return early
        /// with explicit codes. Every later validation problem is raised as an Exception, and the
        /// catch at the end returns its message, so the thrown texts are what callers see. Every
        /// type needs IMPORTTYPE, DESTINATION, USERNAME and PASSWORD. The listed server types also
        /// need PORT and SERVERADDRESS, plus ACCOUNTTYPE except for hotmail and yahoo. 'gmail'
        /// needs IMPORTITEMS. 'exchange2007orlater' needs IMPORTITEMS, DOMAIN and SERVERADDRESS.
        /// </summary>
        [WebMethod(Description = "Adds a request item to be migrated to a specified mailbox.  Note: Migrating gmail calendar and contacts can not be queued due to the type of authentication Google requires for accessing them.")]
        public RequestStatusResult QueueMailBoxMigration(string AuthUserName, string AuthPassword, [WSDAttribute("A list of 'key=value' pairs defining the import parameters", new string[] { "IMPORTTYPE - Type of import, Possible values... hotmail, yahoo, other, mailenable, imail, mdaemon, icewarp, communigate, kerio, openxchange, zimbra, exchangeother, gmail, exchange2007orlater",
                                                                                                                                    "ACCOUNTTYPE - POP,IMAP, EXCHANGE",
                                                                                                                                    "DESTINATION - Email address of destination mailbox on the server.",
                                                                                                                                    "USERNAME - Username of source mailbox",
                                                                                                                                    "PASSWORD - Password of source mailbox",
                                                                                                                                    "DOMAIN - Exchange 2007 or later target domain",
                                                                                                                                    "USESSL -use ssl during the migration, true/false",
                                                                                                                                    "IMPORTITEMS - Type of items to import, Possible values... email, contacts, calendar, tasks, notes",
                                                                                                                                    "PORT - Connection port to target server",
                                                                                                                                    "DELETECURRENTMAILBOX - true/false, clear current mailbox before migration process",
                                                                                                                                    "SERVERADDRESS - address of target server"})]string[] parameters)
        {
            // Starts as a success; each failure path below overwrites these three fields before
            // returning.
            RequestStatusResult RSR = new RequestStatusResult();

            try
            {
                RSR.Message = "";
                RSR.ResultCode = 0;
                RSR.Result = true;

                //check authentication
                ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
                // Login signals two kinds of failure: null when the caller is blocked for too many
                // recent attempts, and UserData.Empty when the credentials are wrong. Both are
                // checked before any parameter is looked at.
                if (USER == null)
                {
                    RSR.ResultCode = -20;
                    RSR.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                    RSR.Result = false;
                    return RSR;
                }
                else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                {
                    RSR.ResultCode = -1;
                    RSR.Message = "Failed to log in.";
                    RSR.Result = false;
                    return RSR;
                }

                //make sure you at least have domain admin
                if (!USER.SecurityFlags.IsSystemAdmin && !USER.SecurityFlags.IsDomainAdmin)
                {
                    // Only system admins and domain admins get past this point. Whether a domain
                    // admin may touch the destination is decided later, once the destination
                    // mailbox has been resolved and its domain is known.
                    RSR.ResultCode = -20;
                    RSR.Message = "Invalid Permissions.";
                    RSR.Result = false;
                    return RSR;
                }

                //make sure there is at least 1 parameter
                if (parameters.Length == 0)
                {
                    // An empty array stops here with -20. A null array throws on Length instead
                    // and lands in the catch, which also reports -20 but with the runtime's
                    // message.
                    RSR.ResultCode = -20;
                    RSR.Message = "No parameters recieved.";
                    RSR.Result = false;
                    return RSR;
                }

                //parse the string parameters
                Dictionary<string, string> args = ParseStringParameters(parameters);

                //check import type
                if (!args.ContainsKey("IMPORTTYPE"))
                    throw new Exception("Import type not specified.");

                //check/get destination mailbox
                if (!args.ContainsKey("DESTINATION"))
                    throw new Exception("Destination mailbox not specified.");

                // The destination is looked up with the caller's own login. A null or
                // UserData.Empty result aborts with 'Destination mailbox not found.'
                ZallaLio.RemoteInterface.DataClasses.UserData destinationUser = RemoteWrapper.GetUser(USER, args["DESTINATION"]);
                if (destinationUser == null || destinationUser.Equals(ZallaLio.RemoteInterface.DataClasses.UserData.Empty))
                    throw new Exception("Destination mailbox not found.");

                //check credentials
                if (!args.ContainsKey("USERNAME") || !args.ContainsKey("PASSWORD"))
                    throw new Exception("Missing source credentials.");

                //check on other options
                if (!args.ContainsKey("USESSL"))
                    args["USESSL"] = "false";
                // Like USESSL just above, DELETECURRENTMAILBOX gets the text 'false' when absent,
                // so every later bool.Parse on these keys has a value. A value that is present but
                // is not 'true' or 'false' makes bool.Parse throw, and the catch returns its
                // message.
                if (!args.ContainsKey("DELETECURRENTMAILBOX"))
                    args["DELETECURRENTMAILBOX"] = "false";


                //make sure domain admins are only users destinatiions from their own domain
                if (!destinationUser.Domain.EqualsInvariant(USER.Domain) && !USER.SecurityFlags.IsSystemAdmin)
                {
                    // Domain scope: a system admin may target any mailbox, while a domain admin
                    // may target only mailboxes whose Domain matches their own under
                    // EqualsInvariant. Example: a domain admin of d1 naming user@d2 gets -20
                    // 'Invalid Permissions.', but only after the lookup of user@d2 has succeeded.
                    RSR.ResultCode = -20;
                    RSR.Message = "Invalid Permissions.";
                    RSR.Result = false;
                    return RSR;
                }

                // Lower-casing lets callers send 'Gmail' or 'POP', because the switch cases and
                // the 'pop'/'imap' comparisons below are lower-case literals. The normalised
                // values stay in args, which is the dictionary QueueMigrationRequest receives.
                args["IMPORTTYPE"] = (args["IMPORTTYPE"]).ToLowerInvariant();
                if (args.ContainsKey("ACCOUNTTYPE"))
                    args["ACCOUNTTYPE"] = (args["ACCOUNTTYPE"]).ToLowerInvariant();

                // There are three groups of import types: the server list handled as POP or IMAP,
                // 'gmail', and 'exchange2007orlater'. Any other value, including an empty one,
                // falls to default and is rejected.
                switch (args["IMPORTTYPE"])
                {
                    case "hotmail":
                    case "yahoo":
                    case "other":
                    case "mailenable":
                    case "imail":
                    case "mdaemon":
                    case "icewarp":
                    case "communigate":
                    case "kerio":
                    case "openxchange":
                    case "zimbra":
                    case "exchangeother":

                        #region check pop/imap migration

                        // For these two types the account type is forced to 'pop', overriding any
                        // ACCOUNTTYPE the caller sent, so the ACCOUNTTYPE check below always
                        // passes for them.
                        if (args["IMPORTTYPE"] == "hotmail" || args["IMPORTTYPE"] == "yahoo")
                            args["ACCOUNTTYPE"] = "pop";
                        // The three checks run in this order, so a request missing both PORT and
                        // SERVERADDRESS is told only about the port.
                        if (!args.ContainsKey("PORT"))
                            throw new Exception("Missing retrieval port.");
                        if (!args.ContainsKey("SERVERADDRESS"))
                            throw new Exception("Missing server address.");
                        if (!args.ContainsKey("ACCOUNTTYPE"))
                            throw new Exception("Unspecified pop/imap type.");

                        //populate pop mailbox import config and queue migration request
                        if (args["ACCOUNTTYPE"] == "pop")
                        {
                            ZallaLio.Config.PopRetrieval.PopAccountConfig migration = new ZallaLio.Config.PopRetrieval.PopAccountConfig();
                            migration.ServerAddress = args["SERVERADDRESS"];
                            // Convert.ToInt32 throws FormatException on a non-numeric PORT such as
                            // '995x', and OverflowException on a number outside the int range. The
                            // catch at the end returns either message with -20.
                            migration.ServerPort = Convert.ToInt32(args["PORT"]);
                            migration.Password = args["PASSWORD"];
                            migration.Username = args["USERNAME"];
                            // bool.Parse accepts 'true' or 'false' in any letter case; anything
                            // else throws and ends the request through the catch.
                            migration.UseSsl = bool.Parse(args["USESSL"]);
                            migration.EnableSpamFilter = false;
                            migration.Guid = Guid.NewGuid().ToString("N");
                            migration.IsManualRetrieval = true;
                            migration.LeaveMailOnServer = true;
                            migration.UserDisplayed = false;
                            migration.UseOnlyOnce = true;
                            migration.DeleteEverythingBeforeImport = bool.Parse(args["DELETECURRENTMAILBOX"]);
                            migration.AccountTypeDescription = args["IMPORTTYPE"];
                        }
                        //populate imap mailbox import config and queue migration request
                        else if (args["ACCOUNTTYPE"] == "imap")
                        {
                            ZallaLio.Config.MailRetrieval.ImapAccountConfig migration = new ZallaLio.Config.MailRetrieval.ImapAccountConfig();
                            migration.ServerAddress = args["SERVERADDRESS"];
                            migration.ServerPort = Convert.ToInt32(args["PORT"]);
                            migration.Password = args["PASSWORD"];
                            migration.Username = args["USERNAME"];
                            migration.UseSsl = bool.Parse(args["USESSL"]);
                            migration.EnableSpamFilter = false;
                            migration.Guid = Guid.NewGuid().ToString("N");
                            migration.IsManualRetrieval = true;
                            migration.UserDisplayed = false;
                            migration.UseOnlyOnce = true;
                            migration.DeleteEverythingBeforeImport = bool.Parse(args["DELETECURRENTMAILBOX"]);
                            migration.AccountTypeDescription = args["IMPORTTYPE"];
                        }
                        else
                            throw new Exception("Invalid account type specified.");

                        // Queues the request from the args dictionary itself, after the
                        // normalising and defaulting above. ACCOUNTTYPE reaches the queue
                        // lower-cased, and set to 'pop' for hotmail and yahoo.
                        RemoteWrapper.QueueMigrationRequest(args);
                        break;
                        #endregion
                    // This branch checks no PORT, SERVERADDRESS or ACCOUNTTYPE; it needs
                    // IMPORTITEMS in addition to the keys checked before the switch.
                    case "gmail":

                        #region gmail migration

                        // Indexing args throws KeyNotFoundException when IMPORTITEMS was not sent,
                        // and the catch returns that exception's message. Items are comma
                        // separated, for example 'email, contacts'.
                        string[] gmailItems = args["IMPORTITEMS"].Split(',');
                        if (gmailItems.Length == 0)
                            throw new Exception("No import items selected.");

                        // Starts with no flags and ORs in one flag per recognised item. Items are
                        // trimmed but matched case-sensitively, so 'email,calendar' gives
                        // Email|Calendar, while 'Email', 'tasks' or 'notes' add nothing for this
                        // import type. A repeated item ORs in the same flag again with no effect.
                        ZallaLio.Config.MailRetrieval.MailboxImportItem gItem = 0;
                        foreach (string item in gmailItems)
                        {
                            switch (item.Trim())
                            {
                                case "email":
                                    gItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Email;
                                    break;
                                case "contacts":
                                    gItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Contacts;
                                    break;
                                case "calendar":
                                    gItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Calendar;
                                    break;
                            }
                        }

                        // Raised when no item matched one of the three names, for example
                        // IMPORTITEMS=',' or 'notes'.
                        if (gItem == 0)
                            throw new Exception("No valid import items specified");

                        ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailMigration = new ZallaLio.Config.MailRetrieval.GmailAccountConfig();
                        gmailMigration.EnableSpamFilter = false;
                        gmailMigration.Guid = Guid.NewGuid().ToString("N");
                        gmailMigration.IsManualRetrieval = true;
                        gmailMigration.ItemsToImport = gItem;
                        gmailMigration.Password = args["PASSWORD"];
                        gmailMigration.UseOnlyOnce = true;
                        gmailMigration.UserDisplayed = false;
                        gmailMigration.Username = args["USERNAME"];
                        gmailMigration.DownloadToFolder = string.Empty;
                        gmailMigration.DeleteEverythingBeforeImport = bool.Parse(args["DELETECURRENTMAILBOX"]);
                        gmailMigration.AccountTypeDescription = "Gmail";

                        // Hands the normalised args to the queue, as in the other branches.
                        RemoteWrapper.QueueMigrationRequest(args);
                        break;
                        #endregion
                    // Exchange imports accept all five item names and also require DOMAIN and
                    // SERVERADDRESS. A missing IMPORTITEMS is reported first, through the
                    // KeyNotFoundException from the indexer on the next line, before the DOMAIN
                    // and SERVERADDRESS checks run.
                    case "exchange2007orlater":

                        #region exchange migration

                        string[] exchangeItems = args["IMPORTITEMS"].Split(',');
                        if (exchangeItems.Length == 0)
                            throw new Exception("No import items selected.");

                        if (!args.ContainsKey("DOMAIN"))
                            throw new Exception("No domain specified.");
                        if(!args.ContainsKey("SERVERADDRESS"))
                            throw new Exception("No server address specified.");

                        // Same accumulation as in the gmail branch, with tasks and notes added:
                        // 'email,notes' gives Email|Notes, and an unknown name such as 'journal'
                        // is skipped.
                        ZallaLio.Config.MailRetrieval.MailboxImportItem exItem = 0;
                        foreach (string item in exchangeItems)
                        {
                            switch (item.Trim())
                            {
                                case "email":
                                    exItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Email;
                                    break;
                                case "contacts":
                                    exItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Contacts;
                                    break;
                                case "calendar":
                                    exItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Calendar;
                                    break;
                                case "tasks":
                                    exItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Tasks;
                                    break;
                                case "notes":
                                    exItem |= ZallaLio.Config.MailRetrieval.MailboxImportItem.Notes;
                                    break;
                            }
                        }

                        // Raised when none of the items matched one of the five names.
                        if (exItem == 0)
                            throw new Exception("No valid import items specified");

                        ZallaLio.Config.MailRetrieval.ExchangeAccountConfig exchangeMigration = new ZallaLio.Config.MailRetrieval.ExchangeAccountConfig();
                        exchangeMigration.Domain = args["DOMAIN"];
                        exchangeMigration.EnableSpamFilter = false;
                        exchangeMigration.Guid = Guid.NewGuid().ToString("N");
                        exchangeMigration.IsManualRetrieval = true;
                        exchangeMigration.ItemsToImport = exItem;
                        exchangeMigration.Password = args["PASSWORD"];
                        exchangeMigration.ServerAddress = args["SERVERADDRESS"];
                        exchangeMigration.UseOnlyOnce = true;
                        exchangeMigration.UserDisplayed = false;
                        exchangeMigration.Username = args["USERNAME"];
                        exchangeMigration.UseSsl = bool.Parse(args["USESSL"]);
                        exchangeMigration.DownloadToFolder = string.Empty;
                        exchangeMigration.ServerPort = 80;
                        exchangeMigration.DeleteEverythingBeforeImport = bool.Parse(args["DELETECURRENTMAILBOX"]);
                        exchangeMigration.AccountTypeDescription = "Exchange 2007 Sp1 or Later";

                        // Queues the normalised args for the exchange import.
                        RemoteWrapper.QueueMigrationRequest(args);
                        break;
                        #endregion
                    default:
                        // Reached for any IMPORTTYPE outside the listed cases after lower-casing.
                        // For example, 'imap' sent as an import type is rejected here, because it
                        // is only valid as an ACCOUNTTYPE.
                        throw new Exception("Invalid import type specified.");
                }

            }
            catch (Exception ex)
            {
                // Replaces the whole struct. Every exception raised after login, including the
                // validation throws above and the parse failures, reaches the caller as Result
                // false, ResultCode -20 and the exception's Message.
                RSR = new RequestStatusResult() { ResultCode = -20, Result = false, Message = ex.Message };
            }

            return RSR;
        }

        /// <summary>
        /// Returns nothing, so the caller gets no signal for a throttled or failed login, a caller
        /// who is not a system admin, or a missing item; each of those paths simply returns. Unlike
        /// queuing, domain admins cannot remove items. Exceptions from the remote call are not
        /// caught and reach the caller as a SOAP fault.
        /// </summary>
        [WebMethod(Description = "Removes an item by ID from the pending migration queue.")]
        public void RemoveFromMigrationQueue(string AuthUserName, string AuthPassword, [WSDAttribute("Unique identifier of item to remove")]Guid itemID)
        {
            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
                return;
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                return;

            //make sure you are sys admin
            if (!USER.SecurityFlags.IsSystemAdmin)
                return;

            RemoteWrapper.RemoveFromMigrationQueue(itemID);
        }

        /// <summary>
        /// One row of the migration queue as reported by GetMigrationStatus, built by splitting one
        /// status string from RemoteWrapper.GetMigrationQueueStatus.
        /// </summary>
        public struct StatusResults
        {
            [WSDAttribute("Unique identifier of the migration")]
            public Guid ID;
            [WSDAttribute("Email address that is being migrated")]
            public string emailAddress;
            [WSDAttribute("Status of the migration")]
            public string status;
        }

        /// <summary>
        /// Limited to system admins. Every failed check returns null instead of a result struct, so
        /// callers cannot tell a bad login from missing rights. No try block surrounds the parsing,
        /// so one malformed entry makes the whole call fail with a SOAP fault.
        /// </summary>
        [WebMethod(Description = "Returns the status of all migration requests.")]
        public StatusResults[] GetMigrationStatus(string AuthUserName, string AuthPassword)
        {
            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
                return null;
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                return null;

            //make sure you are sys admin
            if (!USER.SecurityFlags.IsSystemAdmin)
                return null;


            // Each entry is expected as 'id,emailAddress,status' text.
            string[] migrationItems = RemoteWrapper.GetMigrationQueueStatus();

            List<StatusResults> finalResults = new List<StatusResults>();

            foreach (string item in migrationItems)
            {
                // The split happens at every comma. With more than three fields only the first
                // three are used; with fewer, reading split[1] or split[2] throws
                // IndexOutOfRangeException.
                string[] split = item.Split(',');

                // Guid.Parse throws FormatException when the first field is not a GUID. Example:
                // 'G,a@b,Queued', where G is a valid GUID, gives ID G, emailAddress 'a@b' and
                // status 'Queued'.
                finalResults.Add(new StatusResults() { ID = Guid.Parse(split[0]), emailAddress = split[1], status = split[2] });
            }

            return finalResults.ToArray();
        }

        /// <summary>
        /// Creates a new user whith a limit of 100MB and sets user privledges to all privleges.
        /// </summary>
        /// <param name="AuthUserName">Provide a user name that can be authenticated by this system.</param>
        /// <param name="AuthPassword">Password for the AutUserName</param>
        /// <param name="NewUsername">The new user name the created account.</param>
        /// <param name="NewPassword">The password for the created account.</param>
        /// <param name="DomainName">The name of the domain the user will reside on.</param>
        /// <param name="FirstName">The new user's first name.</param>
        /// <param name="LastName">The new user's last name.</param>
        [WebMethod]
        [Obsolete("AddUser2 should be used instead.")]
        public GenericResult AddUser(string AuthUserName, string AuthPassword, string NewUsername, string NewPassword, string DomainName, string FirstName, string LastName, bool IsDomainAdmin)
        {
            // Keeps the text before the first '@', so NewUsername 'sales@d2' with DomainName 'd1'
            // creates 'sales' on d1. A name without '@' passes through unchanged. A null
            // NewUsername throws here, before any result is built.
            NewUsername = NewUsername.Split('@')[0];

            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Runs before login, so a malformed name or domain gets -3 without the credentials
            // being checked. The whole address NewUsername@DomainName is validated.
            if (!EvbeDex.Common.Parser.VerifyEmail(NewUsername + "@" + DomainName))
            {
                result.ResultCode = -3;
                result.Message = "Invalid username and/or domain name";
                result.Result = false;
                return result;
            }

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // Throttled logins (null) and failed logins (UserData.Empty) are told apart by
            // ResultCode: -20 and -1.
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            // A system admin passes outright. Anyone else must be a domain admin whose Domain
            // matches DomainName under EqualsInvariant. Example: a domain admin of d1 adding a
            // user to d1 passes; the same caller adding to d2 gets -20.
            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            string reason;
            // Strength is judged with the bare user name and the caller's login. The out reason is
            // appended to the reply after 'Password does not meet password requirements: '.
            if (!PasswordStrength.MeetsPasswordRequirementsWebService(NewUsername, NewPassword, USER, out reason))
            {
                result.ResultCode = -21;
                result.Message = "Password does not meet password requirements: " + reason;
                result.Result = false;
                return result;
            }

            try
            {
                // The full name joins first and last name with a space and trims, so FirstName
                // 'Sales' with an empty LastName gives 'Sales', and two empty names give ''. The
                // mailbox size is fixed at 100, UserServicePermissions.All is granted, and
                // IsDomainAdmin comes from the caller.
                ZallaLio.RemoteInterface.DataClasses.UserData newUser = new ZallaLio.RemoteInterface.DataClasses.UserData(new ZallaLio.RemoteInterface.DataClasses.SecurityFlagsData(false, IsDomainAdmin), (FirstName + " " + LastName).Trim(),
                    NewUsername, DomainName, NewPassword, 100, ZallaLio.Config.Security.UserServicePermissions.All);

                // The user has to exist before its mail settings can be read back below. An
                // exception after this point, for example while reading or saving settings, is
                // reported through the catch clauses even though the account was already added.
                RemoteWrapper.AddUser(USER, newUser.Domain, newUser);

                //get the users email settings, and set the default settings
                ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData tempSettings = RemoteWrapper.GetUsersMailSettings(USER, newUser.EmailAddress);

                //get default settings
                ZallaLio.RemoteInterface.DataClasses.UserSettings defaultUserSettings = RemoteWrapper.GetNewUserDefaultSettings(USER, newUser.Domain);

                //copy bandwidth settings
                tempSettings.ThrottleSettings = defaultUserSettings.ThrottleSettings.Copy();

                //save user mail settings
                RemoteWrapper.SetUsersMailSettings(USER, newUser.EmailAddress, tempSettings);

            }
            catch (ZallaLio.Config.Exceptions.DomainLimitExceededException)
            {
                // C# requires these specific catch clauses ahead of the general Exception catch. A
                // domain limit gives -4, the server limit -5.
                result.ResultCode = -4;
                result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the domain has been reached.", NewUsername, DomainName);
                result.Result = false;
            }
            catch (ZallaLio.Config.Exceptions.SystemLimitExceededException)
            {
                result.ResultCode = -5;
                result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the server has been reached.", NewUsername, DomainName);
                result.Result = false;
            }
            catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
            {
                // -6 is shared by a name in use and a reserved name; only Message tells them
                // apart.
                result.ResultCode = -6;
                result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is already being used.", NewUsername, DomainName);
                result.Result = false;
            }
            catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
            {
                result.ResultCode = -6;
                result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is reserved for ZallaLio use.", NewUsername, DomainName);
                result.Result = false;
            }
            catch (Exception)
            {
                // Any other failure, including errors in the settings steps, returns -2 with the
                // address in the message.
                result.ResultCode = -2;
                result.Message = "Failed to add the user '" + NewUsername + "@" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Newer form of AddUser. The mailbox size comes from the caller, and the whole body runs
        /// inside an outer try that logs unexpected errors through Utility.LogError. After the
        /// account is created, all of the domain's new-user defaults are applied, not only the
        /// throttle settings.
        /// </summary>
        [WebMethod(Description = "Creates a new user and adds them to the specified domain")]
        public GenericResult AddUser2(string AuthUserName, string AuthPassword, [WSDAttribute("Username for the user.  Should not be a full email address.")]string NewUsername, [WSDAttribute("Password for the user")]string NewPassword, 
            [WSDAttribute("Domain to add the user")]string DomainName, [WSDAttribute("First name of the user")]string FirstName, 
            [WSDAttribute("Last name of the user")]string LastName, [WSDAttribute("True to make the user an administrator over the domain")]bool IsDomainAdmin, [WSDAttribute("Maximum size for the user mailbox (in MB).  0 should be passed for unlimited.")]int maxMailboxSize)
        {
            // Same '@' stripping as in AddUser. This line sits outside the outer try, so a null
            // NewUsername throws here without being logged.
            NewUsername = NewUsername.Split('@')[0];

            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            try
            {
                // Only the local part is validated here: it is joined to a fixed domain literal,
                // so DomainName itself is not checked. A bad name returns -3 before login.
                if (!EvbeDex.Common.Parser.VerifyEmail(NewUsername + "@test.com"))
                {
                    result.ResultCode = -3;
                    result.Message = "Invalid username and/or domain name";
                    result.Result = false;
                    return result;
                }

                //check authentication
                ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
                if (USER == null)
                {
                    result.ResultCode = -20;
                    result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                    result.Result = false;
                    return result;
                }
                else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                {
                    result.ResultCode = -1;
                    result.Message = "Failed to log in";
                    result.Result = false;
                    return result;
                }

                // Same domain rule as AddUser: system admins anywhere, domain admins only on their
                // own domain.
                if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                    return result;
                }

                string reason;
                // Unlike AddUser, there is no early return. The failure sets -21, the else branch
                // that creates the user is skipped, and control reaches the final return with that
                // result.
                if (!PasswordStrength.MeetsPasswordRequirementsWebService(NewUsername, NewPassword, USER, out reason))
                {
                    result.ResultCode = -21;
                    result.Message = "Password does not meet password requirements: " + reason;
                    result.Result = false;
                }
                else
                {
                    try
                    {
                        // Uses the caller's maxMailboxSize in place of AddUser's fixed 100.
                        ZallaLio.RemoteInterface.DataClasses.UserData newUser = new ZallaLio.RemoteInterface.DataClasses.UserData(new ZallaLio.RemoteInterface.DataClasses.SecurityFlagsData(false, IsDomainAdmin), (FirstName + " " + LastName).Trim(),
                            NewUsername, DomainName, NewPassword, maxMailboxSize, ZallaLio.Config.Security.UserServicePermissions.All);

                        //get default settings
                        ZallaLio.RemoteInterface.DataClasses.UserSettings defaultUserSettings = RemoteWrapper.GetNewUserDefaultSettings(USER, newUser.Domain);
                        // These three retrieval switches belong to UserData, not to the mail
                        // settings, so they are copied from the domain defaults before AddUser.
                        // SetUserDefaultSettings below only touches mail settings.
                        newUser.EnableImapRetrieval = defaultUserSettings.EnableImapRetrieval;
                        newUser.EnablePopRetrieval = defaultUserSettings.EnablePopRetrieval;
                        newUser.EnableSmtpAccounts = defaultUserSettings.EnableSmtpAccounts;

                        // The user is created first; then its settings are read back, overwritten
                        // from the defaults and saved. Reversing the order would try to read the
                        // settings of an account that does not exist yet.
                        RemoteWrapper.AddUser(USER, newUser.Domain, newUser);

                        //get the users email settings, and set the default settings
                        ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData tempSettings = RemoteWrapper.GetUsersMailSettings(USER, newUser.EmailAddress);

                        // Fills tempSettings from the defaults in place. The helper swallows its
                        // own exceptions, so a partial copy still gets saved on the next step.
                        SetUserDefaultSettings(tempSettings, defaultUserSettings);

                        //save user mail settings
                        RemoteWrapper.SetUsersMailSettings(USER, newUser.EmailAddress, tempSettings);
                    }
                    catch (ZallaLio.Config.Exceptions.DomainLimitExceededException)
                    {
                        // Same catch ladder and result codes as AddUser.
                        result.ResultCode = -4;
                        result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the domain has been reached.", NewUsername, DomainName);
                        result.Result = false;
                    }
                    catch (ZallaLio.Config.Exceptions.SystemLimitExceededException)
                    {
                        result.ResultCode = -5;
                        result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the server has been reached.", NewUsername, DomainName);
                        result.Result = false;
                    }
                    catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
                    {
                        result.ResultCode = -6;
                        result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is already being used.", NewUsername, DomainName);
                        result.Result = false;
                    }
                    catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
                    {
                        result.ResultCode = -6;
                        result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is reserved for ZallaLio use.", NewUsername, DomainName);
                        result.Result = false;
                    }
                    catch (Exception)
                    {
                        result.ResultCode = -2;
                        result.Message = "Failed to add the user '" + NewUsername + "@" + DomainName + "'";
                        result.Result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything outside the inner try, such as a failure in Login or in the
                // password check, logs it under 'AddUser2 Error' and returns -2.
                RenbeRix.HelperClasses.Misc.Utility.LogError(ex, "AddUser2 Error");
                result.ResultCode = -2;
                result.Message = "Failed to add the user '" + NewUsername + "@" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Copies the domain's new-user defaults onto a user's mail settings, field by field.
        /// Collection fields go through ToList(), so the user's settings get new list objects
        /// rather than the defaults' lists. The empty catch means a failure on any field stops the
        /// copy there: fields above it are already set, fields below keep their earlier values, and
        /// the caller is not told.
        /// </summary>
        private void SetUserDefaultSettings(ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData settings, ZallaLio.RemoteInterface.DataClasses.UserSettings defaultSettings)
        {
            try
            {
                // ToList() throws ArgumentNullException if AlertProfiles is null, which ends the
                // copy at its first field.
                settings.AlertProfiles = defaultSettings.AlertProfiles.ToList();
                settings.AutoPopupReminders = defaultSettings.AutoPopupReminders;
                settings.AutoRespondOnDirectMailOnly = defaultSettings.AutoRespondOnDirectMailOnly;
                settings.AutoSaveDraftTime = defaultSettings.AutoSaveDraftTime;
                settings.AutoTrustRecipients = defaultSettings.AutoTrustRecipients;
                settings.BlockImages = defaultSettings.BlockImages;
                settings.ComposeMethod = defaultSettings.ComposeMethod;
                settings.ComposeFont = defaultSettings.ComposeFont;
                settings.ComposeFontSize = defaultSettings.ComposeFontSize;
                settings.DeleteOption = defaultSettings.DeleteOption;
                settings.DictionaryLanguage = defaultSettings.DictionaryLanguage;
                settings.DisableGreylisting = defaultSettings.DisableGreylisting;
                settings.DisableReminders = defaultSettings.DisableReminders;
                settings.DisableXOrig = defaultSettings.DisableXOrig;
                settings.EmbedReplies = defaultSettings.EmbedReplies;
                settings.EnableDomainKeySigning = defaultSettings.EnableDomainKeySigning;
                settings.EnableSounds = defaultSettings.EnableSounds;
                settings.EnableToasts = defaultSettings.EnableToasts;
                settings.EventGroups = defaultSettings.EventGroups.ToList();
                settings.ForwardAs = defaultSettings.ForwardAs;
                settings.HeaderDisplay = defaultSettings.HeaderDisplay;
                settings.LockPassword = defaultSettings.LockPassword;
                settings.PlusAddressingEnabled = defaultSettings.PlusAddressingEnabled;
                settings.PlusAddressingFolder = defaultSettings.PlusAddressingFolder;
                settings.PreviewAutoMarkAsRead = defaultSettings.PreviewAutoMarkAsRead;
                settings.PreviewAutoPreview = defaultSettings.PreviewAutoPreview;
                settings.PreviewOnRight = defaultSettings.PreviewOnRight;
                settings.PreviewUsePreview = defaultSettings.PreviewUsePreview;
                settings.ReplyMessageIndicator = defaultSettings.ReplyMessageIndicator;
                settings.RequestReceipts = defaultSettings.RequestReceipts;
                settings.SaveCopyAsSent = defaultSettings.SaveCopyAsSent;
                // The names differ here: the user's ServiceLevelMap is taken from the defaults'
                // ServiceAccessMap.
                settings.ServiceLevelMap = defaultSettings.ServiceAccessMap;
                settings.ShowSusc = defaultSettings.ShowSusc;
                settings.SortBy = defaultSettings.SortBy;
                settings.SortDescending = defaultSettings.SortDescending;
                settings.StartupPage = defaultSettings.StartupPage;
                settings.SyncPanels = defaultSettings.SyncPanels;
                settings.TextEncoding = defaultSettings.TextEncoding;
                settings.ThrottleSettings = defaultSettings.ThrottleSettings.Copy();
                settings.TimeZoneIndex = defaultSettings.TimeZoneIndex;
                settings.ViewMessagesAs = defaultSettings.ViewMessagesAs;
                settings.XMPPStatus = defaultSettings.XMPPStatus;
                // Another name mismatch: WarnIfComposeMistakes receives WarnIfCommonMistakes.
                settings.WarnIfComposeMistakes = defaultSettings.WarnIfCommonMistakes;
                settings.SpellcheckOnSend = defaultSettings.SpellcheckOnSend;
                // Writes into the nested CalendarSettings object. If that object is null the
                // assignment throws, and the catch drops the MarkPOP3DownloadsAsRead copy below.
                settings.CalendarSettings.AutoCleanMonths = defaultSettings.defaultCalendarAutoClean;
                settings.MarkPOP3DownloadsAsRead = defaultSettings.MarkPOP3DownloadsAsRead;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Checks a user's own credentials without needing any admin rights; the call only tells
        /// whether login works. A wrong password returns Result false with ResultCode 0 and an
        /// empty Message. A throttled login returns -20, and an exception from the login call
        /// returns -2.
        /// </summary>
        [WebMethod(Description = "Returns a true ResultCode if the user name, domain name, and password match")]
        public GenericResult AuthenticateUser([WSDAttribute("Username to authenticate")]string UserName, [WSDAttribute("Domain that the user belongs to")]string DomainName, [WSDAttribute("The password to authenticate")]string Password)
        {
            // Rebuilds the login name from the part before the first '@' and DomainName, so
            // UserName 'sales@d2' with DomainName 'd1' logs in as 'sales@d1'. A null UserName
            // throws here, outside the try.
            UserName = UserName.Split('@')[0] + "@" + DomainName;

            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(UserName, Password, Context);
                if (USER == null)
                {
                    result.ResultCode = -20;
                    result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                    result.Result = false;
                }
                else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                    result.Result = false;
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to contact the ZallaLio service.";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Obsolete update that sets the full name, an optional password and the domain admin flag
        /// of the user at EmailAddress.
        /// </summary>
        [WebMethod]
        [Obsolete("UpdateUser2 should be used instead.")]
        public GenericResult UpdateUser(string AuthUserName, string AuthPassword, string EmailAddress, string NewPassword, string NewFirstName, string NewLastName, bool IsDomainAdmin)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            // An address without '@' stops here with -3, after login has already been attempted.
            // This check has to stay before the permission test, which indexes the second part of
            // a split on '@'.
            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            // A split with a count of 2 keeps everything after the first '@' as the domain: 'a@d1'
            // gives 'd1'. A system admin may update anyone; a domain admin only users of their own
            // domain.
            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // The current record is fetched so that fields not changed below are written back
                // as they are by UpdateUser.
                ZallaLio.RemoteInterface.DataClasses.UserData well = RemoteWrapper.GetUser(USER, EmailAddress);

                //only check password requirements if the password is not blank, and different from the current password
                if (NewPassword.Length > 0 && NewPassword != well.Password)
                {
                    // Reached only when a non-empty password differs from the stored one. An empty
                    // NewPassword keeps the current password, and resending the current password
                    // skips the strength check.
                    string reason;
                    if (!PasswordStrength.MeetsPasswordRequirementsWebService(EmailAddress.Split('@')[0], NewPassword, USER, out reason))
                    {
                        // A fresh struct with -21 and the reason is returned here, instead of the
                        // one built above.
                        GenericResult genRes = new GenericResult();
                        genRes.Result = false;
                        genRes.ResultCode = -21;
                        genRes.Message = "Password does not meet password requirements: " + reason;
                        return genRes;
                    }
                }

                // FullName is always replaced; two empty names set it to ''.
                well.FullName = (NewFirstName + " " + NewLastName).Trim();
                if (NewPassword.Length > 0)
                    well.Password = NewPassword;
                // Rebuilds the flags, keeping the user's own IsSystemAdmin value and taking
                // IsDomainAdmin from the argument.
                well.SecurityFlags = new ZallaLio.RemoteInterface.DataClasses.SecurityFlagsData(well.SecurityFlags.IsSystemAdmin, IsDomainAdmin); ;

                RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
            }
            catch (Exception)
            {
                // Covers failures of GetUser, of the strength check and of UpdateUser, and also a
                // null NewPassword, which throws on Length.
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Newer update that also sets first and last names separately and the mailbox size. Unlike
        /// UpdateUser, the target is fetched outside any try, so a failure of that lookup reaches
        /// the caller as a SOAP fault rather than -2.
        /// </summary>
        [WebMethod(Description = "Updates the specified user's settings")]
        public GenericResult UpdateUser2(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user to update")]string EmailAddress, [WSDAttribute("New password for the user")]
            string NewPassword, [WSDAttribute("New first name of the user")]string NewFirstName, [WSDAttribute("New last name of the user")]string NewLastName, [WSDAttribute("True to make the user an administrator over the domain")]bool IsDomainAdmin, [WSDAttribute("Maximum size for the user mailbox (in MB)")]int maxMailboxSize)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            string reason;
            // Fetched before the password test, because the test compares NewPassword with the
            // stored password.
            ZallaLio.RemoteInterface.DataClasses.UserData well = RemoteWrapper.GetUser(USER, EmailAddress);

            // Short-circuit order matters here. Strength is judged only for a non-empty password
            // that differs from the current one, so resending the current password or sending ''
            // never triggers -21.
            if (NewPassword.Length > 0 && NewPassword != well.Password && !PasswordStrength.MeetsPasswordRequirementsWebService(EmailAddress.Split('@')[0], NewPassword, USER, out reason))
            {
                result.ResultCode = -21;
                result.Message = "Password does not meet password requirements: " + reason;
                result.Result = false;
                return result;
            }

            try
            {
                // First and last names are stored trimmed, while FullName is built from the
                // untrimmed inputs and then trimmed as a whole. Inner spaces therefore remain: 'X
                // ' and ' Y' give FullName 'X   Y' with three spaces.
                well.FirstName = NewFirstName.Trim();
                well.LastName = NewLastName.Trim();
                well.FullName = (NewFirstName + " " + NewLastName).Trim();
                // maxMailboxSize is written as given, with no range check here.
                well.MaxMailboxSize = maxMailboxSize;
                // The flags are changed in place on the fetched record. Both system-admin flags
                // are set to false and IsDomainAdmin is taken from the argument, whatever the user
                // had before.
                well.SecurityFlags.IsPrimarySystemAdmin = false;
                well.SecurityFlags.IsSystemAdmin = false;
                well.SecurityFlags.IsDomainAdmin = IsDomainAdmin;

                //only set the password if it is not blank, and different from the current password
                if (NewPassword.Length > 0 && NewPassword != well.Password)
                    well.Password = NewPassword;

                RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);

            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Obsolete form that sets a single forwarding address. The forward list is built new
        /// rather than read from the server, so any field of the stored list not set here takes
        /// whatever the MailboxForwardList constructor gives.
        /// </summary>
        [WebMethod]
        [Obsolete("UpdateUserForwardingInfo2 should be used instead.")]
        public GenericResult UpdateUserForwardingInfo(string AuthUserName, string AuthPassword, string EmailAddress, bool DeleteOnForward, string ForwardingAddress)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList forwardingList = new ZallaLio.RemoteInterface.DataClasses.MailboxForwardList(new string[0]);

                // A blank or whitespace-only address leaves the list empty, which clears
                // forwarding. A non-blank address is stored as sent, untrimmed.
                if (ForwardingAddress.Trim().Length > 0)
                    forwardingList.ForwardList = new string[] { ForwardingAddress };

                forwardingList.DeleteOnForward = DeleteOnForward;

                RemoteWrapper.SetMailboxForwardList(USER, EmailAddress, forwardingList);

            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Multi-address form: the caller's array becomes the whole forward list, replacing earlier
        /// entries.
        /// </summary>
        [WebMethod(Description = "Updates the specified user's forwarding settings (Multiple addresses)")]
        public GenericResult UpdateUserForwardingInfo2(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user to update")]string EmailAddress, [WSDAttribute("True to delete emails that are forwarded")]bool DeleteOnForward, [WSDAttribute("A list of email addresses to forward to")]string[] ForwardingAddresses)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList forwardingList = new ZallaLio.RemoteInterface.DataClasses.MailboxForwardList(new string[0]);
                // Assigned as sent: an empty array clears forwarding, and entries are neither
                // trimmed nor validated here.
                forwardingList.ForwardList = ForwardingAddresses;
                forwardingList.DeleteOnForward = DeleteOnForward;

                RemoteWrapper.SetMailboxForwardList(USER, EmailAddress, forwardingList);
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Replaces the user's auto-responder with the given enabled flag, subject and body; the
        /// result is -2 if building or storing it throws. No date range is set on this path.
        /// </summary>
        [WebMethod(Description = "Updates the specified user's auto response settings")]
        public GenericResult UpdateUserAutoResponseInfo(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user to update")]string EmailAddress, [WSDAttribute("True to enable the auto-responder")]bool Enabled, 
            [WSDAttribute("Subject of the auto-response email")]string Subject, [WSDAttribute("Body of the auto-response email")]string Body)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.Config.UserSettings.AutoResponder responder = new ZallaLio.Config.UserSettings.AutoResponder(Enabled, Subject, Body, false);
                RemoteWrapper.SetUsersAutoResponseSettings(USER, EmailAddress, responder);
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Same as UpdateUserAutoResponseInfo but with a date range. UseActiveDateRange is always
        /// set to true, so every call through this method stores the dates with the range switched
        /// on. The dates are passed through unchecked, so an end before the start is accepted here.
        /// </summary>
        [WebMethod(Description = "Updates the specified user's auto response settings")]
        public GenericResult UpdateUserAutoResponseInfo2(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user to update")]string EmailAddress, [WSDAttribute("True to enable the auto-responder")]bool Enabled,
            [WSDAttribute("Subject of the auto-response email")]string Subject, [WSDAttribute("Body of the auto-response email")]string Body, DateTime StartDateUTC, DateTime EndDateUTC)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.Config.UserSettings.AutoResponder responder = new ZallaLio.Config.UserSettings.AutoResponder(Enabled, Subject, Body, false) { StartDateUtc=StartDateUTC, EndDateUtc= EndDateUTC, UseActiveDateRange=true};
                RemoteWrapper.SetUsersAutoResponseSettings(USER, EmailAddress, responder);
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Deletes the account, then removes the first cached spell file whose path contains
        /// 'user@domain'. Username is cut at '@' first, so 'sales@d2' with DomainName 'd1' deletes
        /// 'sales' on d1.
        /// </summary>
        [WebMethod(Description="Deletes the specified user from the specified domain")]
        public GenericResult DeleteUser(string AuthUserName, string AuthPassword, [WSDAttribute("Username of the user to delete")]string Username, [WSDAttribute("Domain on which the user exists")]string DomainName)
        {
            Username = Username.Split('@')[0];
            
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // The account is deleted before the spell cache is touched. If deleting the file
                // then fails, -2 is returned although the user is already gone.
                RemoteWrapper.DeleteUser(USER, DomainName, Username);

                //clear spell cache
                string physicalSpellPath = WebPath.PhysicalSpellPath;
                // Without the directory there is nothing to clean, and the scan is skipped.
                if (System.IO.Directory.Exists(physicalSpellPath))
                {
                    foreach (string file in System.IO.Directory.GetFiles(physicalSpellPath))
                    {
                        // Contains is case-sensitive and matches anywhere in the full file path;
                        // the break stops after the first matching file.
                        if (file.Contains(Username + "@" + DomainName))
                        {
                            System.IO.File.Delete(file);
                            break;
                        }
                    }
                }

            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to delete the user '" + Username + "@" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Wraps one UserInfo for GetUser; UserInfo stays at its default when the request fails.
        /// </summary>
        public struct UserInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("Information about a user, as defined in the UserInfo class")]
            public UserInfo UserInfo;
        }

        /// <summary>
        /// Returns the name, admin flags and address of one user, plus the password for
        /// sufficiently privileged callers.
        /// </summary>
        [WebMethod(Description="Returns attributes of the specified user")]
        public UserInfoResult GetUser(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress)
        {
            UserInfoResult result = new UserInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserData well = RemoteWrapper.GetUser(USER, EmailAddress);

                UserInfo info = new UserInfo();

                // Splits the trimmed FullName at its last space: 'Ab Cd Ef' gives FirstName 'Ab
                // Cd' and LastName 'Ef'.
                int split = well.FullName.Trim().LastIndexOf(" ");
                if (split == -1)
                {
                    // With no space, the untrimmed FullName becomes FirstName and LastName is
                    // empty.
                    info.FirstName = well.FullName;
                    info.LastName = "";
                }
                else
                {
                    info.FirstName = well.FullName.Trim().Substring(0, split);
                    info.LastName = well.FullName.Trim().Substring(split + 1);
                }

                info.IsDomainAdmin = well.SecurityFlags.IsDomainAdmin;
                info.IsSystemAdmin = well.SecurityFlags.IsSystemAdmin;

                // Looked up for every caller, not only for system admins. If this lookup throws,
                // the catch returns -2 even for a request that would not have shown the password.
                ZallaLio.Config.SystemAdminLogin authAdmin = RemoteWrapper.GetSystemAdminLoginByID(USER, USER.AdminId);

                // The password is copied only when the caller is a system admin whose admin login
                // has AllowPasswordsInAPI, or is the primary system admin; everyone else gets an
                // empty string.
                if ((USER.SecurityFlags.IsSystemAdmin && authAdmin.AllowPasswordsInAPI) || USER.SecurityFlags.IsPrimarySystemAdmin)
                    info.Password = well.Password;
                else
                    info.Password = "";

                // UserName carries the full email address, not only the local part.
                info.UserName = well.EmailAddress;

                result.UserInfo = info;
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the user '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Reply of GetLastLoginTimes; lastUserLogins holds the rows found.
        /// </summary>
        public struct LastLoginInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of the last login names")]
            public string[] lastLogins;
            [WSDAttribute("A list of details about the last logins, as defined in the UserLoginInfo class")]
            public UserLoginInfo[] lastUserLogins;
        }

        /// <summary>
        /// One user and time pair from the server's last-login list.
        /// </summary>
        public struct UserLoginInfo
        {
            [WSDAttribute("Username for the user")]
            public string UserName;
            [WSDAttribute("Last login time for the user")]
            public DateTime LoginTime;
        }

        /// <summary>
        /// Reports last login times, optionally narrowed by address and date range. Only callers
        /// flagged as both system admin and domain admin get data; everyone else falls through to
        /// -20 at the end. Every branch fetches the whole list and filters it here in memory.
        /// </summary>
        [WebMethod(Description = "Gets last login time")]
        public LastLoginInfoResult GetLastLoginTimes(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress,[WSDAttribute("If set, limits the results so that nothing will be returned before this date")]DateTime? DateStart, [WSDAttribute("If set, limits the results so that nothing will be returned after this date")]DateTime? DateEnd)
        {
            LastLoginInfoResult result = new LastLoginInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            //get the global admins last login times
            if (USER.SecurityFlags.IsSystemAdmin && USER.SecurityFlags.IsDomainAdmin)
            {
                // Inside the admin branch every exception becomes -2, and the method returns from
                // this branch whether or not any row matched.
                try
                {
                    List<UserLoginInfo> loginInfoList = new List<UserLoginInfo>();
                    // A missing bound becomes DateTime.MinValue or MaxValue, so the range test
                    // below accepts everything on that side. A caller who explicitly sends
                    // MinValue or MaxValue is treated the same as one who sends nothing.
                    DateTime dateStart = DateStart.HasValue? DateStart.Value : DateTime.MinValue;
                    DateTime dateEnd = DateEnd.HasValue ? DateEnd.Value : DateTime.MaxValue;
                    
                    // The branch is chosen by input. No filters returns every row; a date bound
                    // with a blank address filters by range; an address with no bounds filters by
                    // user; an address with any bound filters by both. Example: DateStart set,
                    // DateEnd null and EmailAddress '' take the second branch and keep rows with
                    // Time >= DateStart.
                    if(dateStart==DateTime.MinValue && dateEnd==DateTime.MaxValue && string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        // MaxValue is passed as the cut-off in every branch, and filtering happens
                        // afterwards. If the service returns null, lastUserLogins stays null
                        // rather than becoming an empty array.
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            temp.Each(p => loginInfoList.Add(new UserLoginInfo { UserName = p.User, LoginTime = p.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        }
                    }
                    else if((dateStart!=DateTime.MinValue || dateEnd!=DateTime.MaxValue) && string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            temp.Where(p => p.Time >= dateStart && p.Time <= dateEnd).Each(q => loginInfoList.Add(new UserLoginInfo { UserName = q.User, LoginTime = q.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        }
                    }
                    else if (dateStart == DateTime.MinValue && dateEnd == DateTime.MaxValue && !string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            // EmailAddress is compared whole against each row's User with
                            // EqualsInvariant.
                            temp.Where(p => p.User.EqualsInvariant(EmailAddress)).Each(q => loginInfoList.Add(new UserLoginInfo { UserName = q.User, LoginTime = q.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        } 
                    }
                    else if (dateStart != DateTime.MinValue && dateEnd == DateTime.MaxValue && !string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        // This branch and the two below run the same filter. Because a missing
                        // bound is MinValue or MaxValue, one expression covers start-only,
                        // end-only and both-bounds requests.
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            temp.Where(p => p.Time >= dateStart && p.Time <= dateEnd && p.User.EqualsInvariant(EmailAddress)).Each(q => loginInfoList.Add(new UserLoginInfo { UserName = q.User, LoginTime = q.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        }
                    }
                    else if (dateStart == DateTime.MinValue && dateEnd != DateTime.MaxValue && !string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            temp.Where(p => p.Time >= dateStart && p.Time <= dateEnd && p.User.EqualsInvariant(EmailAddress)).Each(q => loginInfoList.Add(new UserLoginInfo { UserName = q.User, LoginTime = q.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        }
                    }
                    else
                    {
                        ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] temp = RemoteWrapper.GetLastLoginTimes(USER, DateTime.MaxValue);
                        if (temp != null)
                        {
                            temp.Where(p => p.Time >= dateStart && p.Time <= dateEnd && p.User.EqualsInvariant(EmailAddress)).Each(q => loginInfoList.Add(new UserLoginInfo { UserName = q.User, LoginTime = q.Time }));
                            result.lastUserLogins = loginInfoList.ToArray();
                        }
                    }
                    
                }
                catch (Exception)
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to get last login for '" + EmailAddress + "'";
                    result.Result = false;
                }
                return result;
            }

            // Reached by any caller who is not both a system admin and a domain admin, including a
            // domain admin asking about their own domain.
            result.ResultCode = -20;
            result.Message = "Invalid Permissions.";
            result.Result = false;

            return result;
        }

        /// <summary>
        /// Reply of GetRequestedUserSettings: settingValues holds one 'key=value' text per
        /// recognised key, in the order requested.
        /// </summary>
        public struct SettingsRequestResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of setting values, in the form of 'key=value' pairs.  Names of all possible settings can be found in the GetRequestedUserSettings function.")]
            public string[] settingValues;
        }

        /// <summary>
        /// Looks each requested key up on two records, the user's UserData and the user's mail
        /// settings, and writes 'key=value' text. Unknown keys are skipped, and a key whose lookup
        /// throws is dropped silently by the per-key catch, so the reply may hold fewer entries
        /// than were asked for. A key requested twice is returned twice.
        /// </summary>
        [WebMethod(Description = "Gets the specified user's settings")]
        public SettingsRequestResult GetRequestedUserSettings(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, 
            [WSDAttribute("A list of keys to return settings for", new string[] { "activedirectorydomain",
                                                                   "activedirectoryusername (This only needs to be set if the ActiveDirectory username is different than ZallaLio account username)",
                                                                   "authtype (zallalio, microsoftactivedirectory)",
                                                                   "autocleanoverrideactive (Should user override domain settings)",
                                                                   "autopopupreminders (Automatically popup reminders window)",
                                                                   "autorespondondirectmailonly (Ignore emails sent through aliases)",
                                                                   "autosavedrafttime (Save every x milliseconds)",
                                                                   "backupemailaddress (The email address to which password resets will be sent)",
                                                                   "calendarautocleanmonths (The number of months after a calendar entry is inactive such that it will be automatically removed.  -2 = Use domain settings, -1 = Never)",
                                                                   "composemethod (html)",
                                                                   "composerows (Delete messages after auto forwarding)",                                                                   
                                                                   "deleteoption (MoveToDeleteFolder, AutoPurge, MarkDeleted, MarkDeletedAndHide)",
                                                                   "dictionarylanguag(en-US, etc)",
                                                                   "disablegreylisting",
                                                                   "disablereminders",
                                                                   "displayname (Display name of the user)",                                                                   
                                                                   "embedreplies (Attach forwards)",
                                                                   "enableoutboundmessagesigning (Sign outgoing messages via DomainKeys for this account)",
                                                                   "enablepopretrieval (Is POP retrieval allowed for this account)",
                                                                   "enableimapretrieval (Is IMAP retrieval allowed for this account)",
                                                                   "enablesmtpaccounts (Are SMTP Accounts allowed for this account)",
                                                                   "enabledstatus (Enabled, Disabled, DisabledWMail)",
                                                                   "enablesounds (Play sounds in the webmail interface)",
                                                                   "forwardaddress (Address to forward to)",
                                                                   "forwardas (attachment, normal, plain)",
                                                                   "fullname (basic, full)",
                                                                   "hidefromgal",
                                                                   "isdomainadmin",
                                                                   "isenabled",
                                                                   "lockpassword",
                                                                   "maxbouncesreceivedperhour",
                                                                   "maxbouncesreceivedperhourenabled: (Enable/disable max bounces received per hour)",
                                                                   "maxmessagesperhour",
                                                                   "maxmessagesperhourenabled: (Enable/disable max messages per hour)",
                                                                   "maxsize (Max mailbox size in MB)",
                                                                   "maxsmtpoutbandwidthperhour",
                                                                   "maxsmtpoutbandwidthperhourenabled: (Enable/disable max smtp bandwidth per hour)",
                                                                   "password",                                                                   
                                                                   "passwordlocked",
                                                                   "plusaddressingenabled",
                                                                   "plusaddressingfolder",
                                                                   "previewautomarkasread (Automatically mark messages as read after 5 seconds)",
                                                                   "previewautopreview (Automatically preview messages)",
                                                                   "previewusepreview (Use preview pane)",
                                                                   "replymessageindicator (Plain text indicator, &gt; by default)",
                                                                   "replytoaddress",
                                                                   "requestreceipts (Automatically request read receipts on new messages)",
                                                                   "savecopyassent (Use Sent Items folder)",
                                                                   "seenwelcome (Has the user seen the welcome page)",
                                                                   "servicelevelmap (The enabled services for a user. This field is a bitmap composed of 1=POP, 2=IMAP, 4=INCOMING SMTP, 8=OUTGOING SMTP, 16=WEBMAIL.  For example, to set POP and IMAP, the value of 3 would be passed.)",
                                                                   "showlinkswhenprinting (Show HTML links when printing a page)",
                                                                   "showsusc (Show the synchronization center popup on login)",
                                                                   "signature",
                                                                   "skin",
                                                                   "sortby (sorting of messages page)",
                                                                   "sortdescending (sort in reverse order)",
                                                                   "spamcheckoverrideactive (Should user override spam check settings from domain)",
                                                                   "spamforwardoption (obsolete)",
                                                                   "spellcheckonsend (Automatically check spelling prior to sending)",
                                                                   "startuppage (today, messages)",
                                                                   "syncpanels (not used)",
                                                                   "textencoding",
                                                                   "throttlingactionbandwidth: (Sets Bandwidth Throttling Action)",
                                                                   "throttlingactionbounces: (Sets Bounces Throttling Action)",
                                                                   "throttlingactionmessage: (Sets Message Throttling Action)",
                                                                   "timezoneindex (time zone index)",
                                                                   "viewmessagesas (html, plain)",
                                                                   "warnifcomposemistakes (Warn about common email mistakes prior to sending)",
                                                                   "welcomewizardprogress (progress of welcome page)"})]string[] requestedSettings)
        {
            SettingsRequestResult result = new SettingsRequestResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Collected outside the try and assigned after the catch, so even a failed request
            // returns whatever values were gathered before the failure, possibly none.
            List<string> settingValues = new List<string>();

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // Both records are fetched once up front; each forwarding key below makes an extra
                // remote call of its own.
                ZallaLio.RemoteInterface.DataClasses.UserData well = RemoteWrapper.GetUser(USER, EmailAddress);
                ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData UMSD = RemoteWrapper.GetUsersMailSettings(USER, well.EmailAddress);
                foreach (string key in requestedSettings)
                {
                    try
                    {
                        // Keys are trimmed and lower-cased, so ' MaxSize ' is read as 'maxsize'.
                        switch (key.Trim().ToLowerInvariant())
                        {
                            case "autocleanoverrideactive":
                                // Booleans are formatted with ToString(), giving 'True' or
                                // 'False'.
                                settingValues.Add(string.Format("autocleanoverrideactive={0}", UMSD.AutoCleanOverrideActive.ToString()));
                                break;
                            case "autopopupreminders":
                                settingValues.Add(string.Format("autopopupreminders={0}", UMSD.AutoPopupReminders.ToString()));
                                break;
                            case "autorespondondirectmailonly":
                                settingValues.Add(string.Format("autorespondondirectmailonly={0}", UMSD.AutoRespondOnDirectMailOnly.ToString()));
                                break;
                            case "autosavedrafttime":
                                settingValues.Add(string.Format("autosavedrafttime={0}", UMSD.AutoSaveDraftTime));
                                break;
                            case "blockimages":
                                settingValues.Add(string.Format("blockimages={0}", UMSD.BlockImages));
                                break;
                            case "backupemailaddress":
                                settingValues.Add(string.Format("backupemailaddress={0}", UMSD.BackupEmailAddress));
                                break;
                            case "calendarautocleanmonths":
                                settingValues.Add(string.Format("calendarautocleanmonths={0}", UMSD.CalendarSettings.AutoCleanMonths));
                                break;
                            case "composerows":
                                // Fixed value: 'composerows=10' is returned for every user, and
                                // nothing is read.
                                settingValues.Add("composerows=10");
                                break;
                            case "deleteoption":
                                settingValues.Add(string.Format("deleteoption={0}", UMSD.DeleteOption.ToString()));
                                break;
                            case "dictionarylanguage":
                                settingValues.Add(string.Format("dictionarylanguage={0}", UMSD.DictionaryLanguage));
                                break;
                            case "disablegreylisting":
                                settingValues.Add(string.Format("disablegreylisting={0}", UMSD.DisableGreylisting));
                                break;
                            case "disablereminders":
                                settingValues.Add(string.Format("disablereminders={0}", UMSD.DisableReminders.ToString()));
                                break;
                            case "displayname":
                                settingValues.Add(string.Format("displayname={0}", UMSD.UserContactInfo.DisplayAs));
                                break;
                            case "embedreplies":
                                settingValues.Add(string.Format("embedreplies={0}", UMSD.EmbedReplies.ToString()));
                                break;
                            case "enableoutboundmessagesigning":
                                settingValues.Add(string.Format("enableoutboundmessagesigning={0}", UMSD.EnableDomainKeySigning.ToString()));
                                break;
                            case "enablepopretrieval":
                                // These three flags come from UserData, not from the mail
                                // settings, matching where AddUser2 and SetRequestedUserSettings
                                // store them.
                                settingValues.Add(string.Format("enablepopretrieval={0}", well.EnablePopRetrieval.ToString()));
                                break;
                            case "enableimapretrieval":
                                settingValues.Add(string.Format("enableimapretrieval={0}", well.EnableImapRetrieval.ToString()));
                                break;
                            case "enablesmtpaccounts":
                                settingValues.Add(string.Format("enablesmtpaccounts={0}", well.EnableSmtpAccounts.ToString()));
                                break;
                            case "enabletoasts":
                                settingValues.Add(string.Format("enabletoasts={0}", UMSD.EnableToasts.ToString()));
                                break;
                            case "enabledstatus":
                                // Derived from two flags. IsEnabled true gives 'Enabled';
                                // IsEnabled false with CanReceiveMail true gives 'DisabledWMail';
                                // both false gives 'Disabled'. SetRequestedUserSettings maps the
                                // same three words back.
                                string mode = "Enabled";
                                if (!UMSD.IsEnabled) mode = UMSD.CanReceiveMail ? "DisabledWMail" : "Disabled";
                                settingValues.Add(string.Format("enabledstatus={0}", mode));
                                break;
                            case "enablesounds":
                                settingValues.Add(string.Format("enablesounds={0}", UMSD.EnableSounds.ToString()));
                                break;
                            case "forwardas":
                                settingValues.Add(string.Format("forwardas={0}", UMSD.ForwardAs));
                                break;
                            case "fullname":
                                settingValues.Add(string.Format("fullname={0}", well.FullName));
                                break;
                            case "headerdisplay":
                                settingValues.Add(string.Format("headerdisplay={0}", UMSD.HeaderDisplay));
                                break;
                            case "hidefromgal":
                                settingValues.Add(string.Format("hidefromgal={0}", UMSD.UserContactInfo.HideFromLdap.ToString()));
                                break;
                            case "isdomainadmin":
                                settingValues.Add(string.Format("isdomainadmin={0}", well.SecurityFlags.IsDomainAdmin.ToString()));
                                break;
                            case "isenabled":
                                settingValues.Add(string.Format("isenabled={0}", UMSD.IsEnabled.ToString()));
                                break;
                            case "maxsize":
                                settingValues.Add(string.Format("maxsize={0}", UMSD.MaxSize.ToString()));
                                break;
                            case "password":
                                // Same rule as GetUser: only a system admin whose admin login
                                // allows passwords in the API, or the primary system admin, sees
                                // the password; others receive 'password='. Because of
                                // short-circuiting, the admin login is fetched only when the
                                // caller is a system admin.
                                settingValues.Add(string.Format("password={0}", ((USER.SecurityFlags.IsSystemAdmin && RemoteWrapper.GetSystemAdminLoginByID(USER, USER.AdminId).AllowPasswordsInAPI) || USER.SecurityFlags.IsPrimarySystemAdmin) ? well.Password : ""));
                                break;
                            case "passwordlocked":
                                settingValues.Add(string.Format("passwordlocked={0}", well.PasswordLocked.ToString()));
                                break;
                            case "plusaddressingenabled":
                                settingValues.Add(string.Format("plusaddressingenabled={0}", UMSD.PlusAddressingEnabled));
                                break;
                            case "plusaddressingfolder":
                                settingValues.Add(string.Format("plusaddressingfolder={0}", UMSD.PlusAddressingFolder));
                                break;
                            case "previewautopreview":
                                settingValues.Add(string.Format("previewautopreview={0}", UMSD.PreviewAutoPreview.ToString()));
                                break;
                            case "previewautomarkasread":
                                settingValues.Add(string.Format("previewautomarkasread={0}", UMSD.PreviewAutoMarkAsRead.ToString()));
                                break;
                            case "previewusepreview":
                                settingValues.Add(string.Format("previewusepreview={0}", UMSD.PreviewUsePreview.ToString()));
                                break;
                            case "previewonright":
                                settingValues.Add(string.Format("previewonright={0}", UMSD.PreviewOnRight.ToString()));
                                break;
                            case "replymessageindicator":
                                settingValues.Add(string.Format("replymessageindicator={0}", UMSD.ReplyMessageIndicator));
                                break;
                            case "replytoaddress":
                                settingValues.Add(string.Format("replytoaddress={0}", UMSD.ReplyToAddress));
                                break;
                            case "requestreceipts":
                                settingValues.Add(string.Format("requestreceipts={0}", UMSD.RequestReceipts.ToString()));
                                break;
                            case "autotrustrecipients":
                                settingValues.Add(string.Format("autotrustrecipients={0}", UMSD.AutoTrustRecipients.ToString()));
                                break;
                            case "savecopyassent":
                                settingValues.Add(string.Format("savecopyassent={0}", UMSD.SaveCopyAsSent.ToString()));
                                break;
                            case "seenwelcome":
                                settingValues.Add(string.Format("seenwelcome={0}", UMSD.SeenWelcome));
                                break;
                            case "signature":
                                settingValues.Add(string.Format("signature={0}", UMSD.Signature));
                                break;
                            case "skin":
                                settingValues.Add(string.Format("skin={0}", UMSD.DefaultSkin));
                                break;
                            case "sortby":
                                settingValues.Add(string.Format("sortby={0}", UMSD.SortBy));
                                break;
                            case "showlinkswhenprinting":
                                settingValues.Add(string.Format("showlinkswhenprinting={0}", UMSD.ShowLinksWhenPrinting));
                                break;
                            case "showsusc":
                                settingValues.Add(string.Format("showsusc={0}", UMSD.ShowSusc));
                                break;
                            case "sortdescending":
                                settingValues.Add(string.Format("sortdescending={0}", UMSD.SortDescending.ToString()));
                                break;
                            case "spamcheckoverrideactive":
                                settingValues.Add(string.Format("spamcheckoverrideactive={0}", UMSD.SpamCheckOverrideActive.ToString()));
                                break;
                            case "spellcheckonsend":
                                settingValues.Add(string.Format("spellcheckonsend={0}", UMSD.SpellcheckOnSend.ToString()));
                                break;
                            case "startuppage":
                                settingValues.Add(string.Format("startuppage={0}", UMSD.StartupPage));
                                break;
                            case "servicelevelmap":
                                settingValues.Add(string.Format("servicelevelmap={0}", UMSD.ServiceLevelMap));
                                break;
                            case "syncpanels":
                                settingValues.Add(string.Format("syncpanels={0}", UMSD.SyncPanels.ToString()));
                                break;
                            case "textencoding":
                                settingValues.Add(string.Format("textencoding={0}", UMSD.TextEncoding.ToString()));
                                break;
                            case "timezoneindex":
                                settingValues.Add(string.Format("timezoneindex={0}", UMSD.TimeZoneIndex));
                                break;
                            case "viewmessagesas":
                                settingValues.Add(string.Format("viewmessagesas={0}", UMSD.ViewMessagesAs));
                                break;
                            case "welcomewizardprogress":
                                settingValues.Add(string.Format("welcomewizardprogress={0}", UMSD.WelcomeWizardProgress));
                                break;
                            case "authtype":
                                settingValues.Add(string.Format("authtype={0}", well.SecurityFlags.AuthType.ToString()));
                                break;
                            case "activedirectorydomain":
                                settingValues.Add(string.Format("activedirectorydomain={0}", well.SecurityFlags.AuthenticatingWindowsDomain));
                                break;
                            case "activedirectoryusername":
                                settingValues.Add(string.Format("activedirectoryusername={0}", well.AdUsername));
                                break;
                            case "spamforwardoption":
                                // Each forwarding key reads the forward list separately; nothing
                                // is shared between them.
                                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                settingValues.Add(string.Format("spamforwardoption={0}", MFL.SpamForwardOption));
                                break;
                            case "forwardaddress":
                                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL2 = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                string fAddress = "";
                                // Only the first forward address is reported; an empty list gives
                                // 'forwardaddress='.
                                if (MFL2.ForwardList.Length > 0)
                                    fAddress = MFL2.ForwardList[0];
                                settingValues.Add(string.Format("forwardaddress={0}", fAddress));
                                break;
                            case "deleteonforward":
                                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL3 = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                settingValues.Add(string.Format("deleteonforward={0}", MFL3.DeleteOnForward.ToString()));
                                break;
                            case "maxmessagesperhour":
                                settingValues.Add(string.Format("maxmessagesperhour={0}", UMSD.ThrottleSettings.messagesPerHour.ToString()));
                                break;
                            case "maxmessagesperhourenabled":
                                // 'Enabled' here means the action is anything other than
                                // Notification: messagesAction NoAction reads as True, and
                                // Notification reads as False. SetRequestedUserSettings writes
                                // true as NoAction and false as Notification, so a value set
                                // through that method reads back the same.
                                settingValues.Add(string.Format("maxmessagesperhourenabled={0}", (UMSD.ThrottleSettings.messagesAction != ZallaLio.Config.Throttling.ThrottlingActions.Notification).ToString()));
                                break;
                            case "maxsmtpoutbandwidthperhour":
                                settingValues.Add(string.Format("maxsmtpoutbandwidthperhour={0}", UMSD.ThrottleSettings.bandwidthPerHour.ToString()));
                                break;
                            case "maxsmtpoutbandwidthperhourenabled":
                                settingValues.Add(string.Format("maxsmtpoutbandwidthperhourenabled={0}", (UMSD.ThrottleSettings.bandwidthAction != ZallaLio.Config.Throttling.ThrottlingActions.Notification).ToString()));
                                break;
                            case "maxbouncesreceivedperhour":
                                settingValues.Add(string.Format("maxbouncesreceivedperhour={0}", UMSD.ThrottleSettings.bouncesPerHour.ToString()));
                                break;
                            case "maxbouncesreceivedperhourenabled":
                                settingValues.Add(string.Format("maxbouncesreceivedperhourenabled={0}", (UMSD.ThrottleSettings.bouncesAction != ZallaLio.Config.Throttling.ThrottlingActions.Notification).ToString()));
                                break;
                            case "throttlingactionbandwidth":
                                settingValues.Add(string.Format("throttlingactionbandwidth={0}", UMSD.ThrottleSettings.bandwidthAction.ToString()));
                                break;
                            case "throttlingactionbounces":
                                settingValues.Add(string.Format("throttlingactionbounces={0}", UMSD.ThrottleSettings.bouncesAction.ToString()));
                                break;
                            case "throttlingactionmessage":
                                settingValues.Add(string.Format("throttlingactionmessage={0}", UMSD.ThrottleSettings.messagesAction.ToString()));
                                break;
                            case "warnifcomposemistakes":
                                settingValues.Add(string.Format("warnifcomposemistakes={0}", UMSD.WarnIfComposeMistakes.ToString()));
                                break;
                        }
                    }
                    catch
                    {
                    }
                }

            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to get settings for '" + EmailAddress + "'";
                result.Result = false;
            }

            result.settingValues = settingValues.ToArray();
            return result;
        }

        /// <summary>
        /// Applies a list of 'key=value' settings in array order. Settings held in the mail
        /// settings are gathered in UMSD and saved once after the loop. Settings held on UserData,
        /// the security level or the forward list are pushed to the server immediately inside the
        /// loop. A bad value for one key is swallowed by the per-key catch and the other keys still
        /// apply; unknown keys and entries without '=' are ignored.
        /// </summary>
        [WebMethod(Description = "Updates the specified user's settings")]
        public GenericResult SetRequestedUserSettings(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, [WSDAttribute("A list of 'key=value' pairs of settings to modify.  A full list of the keys can be found in the GetRequestedUserSettings function")]string[] newSettings)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserData well = RemoteWrapper.GetUser(USER, EmailAddress);
                ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData UMSD = RemoteWrapper.GetUsersMailSettings(USER, well.EmailAddress);
                char[] splitter = new char[] { '=' };
                foreach (string setting in newSettings)
                {
                    // Split at the first '=' only, so 'signature=a=b' stores 'a=b'.
                    string[] settingValue = setting.Split(splitter, 2);
                    if (settingValue.Length == 2)
                    {
                        try
                        {
                            // Key matching ignores letter case and surrounding spaces. Most values
                            // are trimmed, but not all of them; see enabledstatus and fullname.
                            switch (settingValue[0].Trim().ToLowerInvariant())
                            {
                                case "autocleanoverrideactive":
                                    UMSD.AutoCleanOverrideActive = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "autopopupreminders":
                                    UMSD.AutoPopupReminders = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                // Both spellings are accepted for the same flag.
                                case "autorespondeondirectmailonly":
                                case "autorespondondirectmailonly":
                                    UMSD.AutoRespondOnDirectMailOnly = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "autosavedrafttime":
                                    UMSD.AutoSaveDraftTime = int.Parse(settingValue[1].Trim());
                                    break;
                                case "calendarautocleanmonths":
                                    UMSD.CalendarSettings.AutoCleanMonths = int.Parse(settingValue[1].Trim());
                                    break;
                                case "backupemailaddress":
                                    UMSD.BackupEmailAddress = settingValue[1].Trim();
                                    break;
                                case "blockimages":
                                    UMSD.BlockImages = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "deleteoption":
                                    // Enum.Parse with ignoreCase true matches names in any letter
                                    // case; an unknown name throws ArgumentException, which the
                                    // per-key catch swallows.
                                    UMSD.DeleteOption = (ZallaLio.Config.DeleteOptionType)Enum.Parse(typeof(ZallaLio.Config.DeleteOptionType), settingValue[1].Trim(), true);
                                    break;
                                case "dictionarylanguage":
                                    UMSD.DictionaryLanguage = settingValue[1].Trim();
                                    break;
                                case "disablereminders":
                                    UMSD.DisableReminders = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "disablegreylisting":
                                    UMSD.DisableGreylisting = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "displayname":
                                    UMSD.UserContactInfo.DisplayAs = settingValue[1].Trim();
                                    break;
                                case "embedreplies":
                                    UMSD.EmbedReplies = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "enableoutboundmessagesigning":
                                    UMSD.EnableDomainKeySigning = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "enablepopretrieval":
                                    well.EnablePopRetrieval = Convert.ToBoolean(settingValue[1].Trim());
                                    // UserData changes are sent right away with UpdateUser, one
                                    // call per such key, because they are not part of UMSD, which
                                    // is saved only after the loop.
                                    RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
                                    break;
                                case "enableimapretrieval":
                                    well.EnableImapRetrieval = Convert.ToBoolean(settingValue[1].Trim());
                                    RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
                                    break;
                                case "enablesmtpaccounts":
                                    well.EnableSmtpAccounts = Convert.ToBoolean(settingValue[1].Trim());
                                    RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
                                    break;
                                case "enabletoasts":
                                    UMSD.EnableToasts = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "enabledstatus":
                                    // The value is lower-cased but not trimmed, so 'enabledstatus=
                                    // disabled', with a space after '=', matches no case and
                                    // changes nothing. The three words set IsEnabled and
                                    // CanReceiveMail the same way GetRequestedUserSettings reads
                                    // them.
                                    string userQuota = settingValue[1];
                                    switch (userQuota.ToLowerInvariant())
                                    {
                                        case "enabled":
                                            UMSD.CanReceiveMail = true;
                                            UMSD.IsEnabled = true;
                                            break;
                                        case "disabled":
                                            UMSD.IsEnabled = false;
                                            UMSD.CanReceiveMail = false;
                                            break;
                                        case "disabledwmail":
                                            UMSD.IsEnabled = false;
                                            UMSD.CanReceiveMail = true;
                                            break;
                                    }
                                    break;
                                case "enablesounds":
                                    UMSD.EnableSounds = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "forwardas":
                                    UMSD.ForwardAs = settingValue[1].Trim();
                                    break;
                                case "headerdisplay":
                                    UMSD.HeaderDisplay = settingValue[1].Trim();
                                    break;
                                case "hidefromgal":
                                    UMSD.UserContactInfo.HideFromLdap = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "isenabled":
                                    UMSD.IsEnabled = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "maxsize":
                                    UMSD.MaxSize = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "plusaddressingenabled":
                                    UMSD.PlusAddressingEnabled = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "plusaddressingfolder":
                                    UMSD.PlusAddressingFolder = settingValue[1].Trim();
                                    break;
                                case "previewautopreview":
                                    UMSD.PreviewAutoPreview = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "previewautomarkasread":
                                    UMSD.PreviewAutoMarkAsRead = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "previewonright":
                                    UMSD.PreviewOnRight = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "previewusepreview":
                                    UMSD.PreviewUsePreview = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "replymessageindicator":
                                    UMSD.ReplyMessageIndicator = settingValue[1].Trim();
                                    break;
                                case "replytoaddress":
                                    UMSD.ReplyToAddress = settingValue[1].Trim();
                                    break;
                                case "requestreceipts":
                                    UMSD.RequestReceipts = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "autotrustrecipients":
                                    UMSD.AutoTrustRecipients = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "savecopyassent":
                                    UMSD.SaveCopyAsSent = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "seenwelcome":
                                    UMSD.SeenWelcome = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "showlinkswhenprinting":
                                    UMSD.ShowLinksWhenPrinting = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "showsusc":
                                    UMSD.ShowSusc = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "signature":
                                    UMSD.Signature = settingValue[1].Trim();
                                    break;
                                case "skin":
                                    UMSD.DefaultSkin = settingValue[1].Trim();
                                    break;
                                case "sortby":
                                    UMSD.SortBy = settingValue[1].Trim();
                                    break;
                                case "sortdescending":
                                    UMSD.SortDescending = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "spamcheckoverrideactive":
                                    UMSD.SpamCheckOverrideActive = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "spellcheckonsend":
                                    UMSD.SpellcheckOnSend = bool.Parse(settingValue[1].Trim());
                                    break;
                                case "startuppage":
                                    UMSD.StartupPage = settingValue[1].Trim();
                                    break;
                                case "servicelevelmap":
                                    // The number is cast straight to the permission flags. For a
                                    // target who is a domain admin, the WebMail flag is then OR-ed
                                    // in, so a value of 0 still leaves WebMail on for such users.
                                    UMSD.ServiceLevelMap = (ZallaLio.Config.Security.UserServicePermissions)Convert.ToInt32(settingValue[1].Trim());
                                    if (well.SecurityFlags.IsDomainAdmin)
                                        UMSD.ServiceLevelMap |= ZallaLio.Config.Security.UserServicePermissions.WebMail;
                                    break;
                                case "syncpanels":
                                    UMSD.SyncPanels = Convert.ToBoolean(settingValue[1].Trim());
                                    break;
                                case "textencoding":
                                    UMSD.TextEncoding = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "viewmessagesas":
                                    UMSD.ViewMessagesAs = settingValue[1].Trim();
                                    break;
                                case "welcomewizardprogress":
                                    UMSD.WelcomeWizardProgress = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "maxbouncesreceivedperhour":
                                    UMSD.ThrottleSettings.bouncesPerHour = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "maxbouncesreceivedperhourenabled":
                                    // true stores NoAction and false stores Notification, matching
                                    // how the getter reports these 'enabled' keys.
                                    UMSD.ThrottleSettings.bouncesAction = bool.Parse(settingValue[1]) ? ZallaLio.Config.Throttling.ThrottlingActions.NoAction : ZallaLio.Config.Throttling.ThrottlingActions.Notification;
                                    break;
                                case "maxmessagesperhour":
                                    UMSD.ThrottleSettings.messagesPerHour = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "maxmessagesperhourenabled":
                                    UMSD.ThrottleSettings.messagesAction = bool.Parse(settingValue[1]) ? ZallaLio.Config.Throttling.ThrottlingActions.NoAction : ZallaLio.Config.Throttling.ThrottlingActions.Notification;
                                    break;
                                case "maxsmtpoutbandwidthperhour":
                                    UMSD.ThrottleSettings.bandwidthPerHour = Convert.ToInt32(settingValue[1].Trim());
                                    break;
                                case "maxsmtpoutbandwidthperhourenabled":
                                    UMSD.ThrottleSettings.bandwidthAction = bool.Parse(settingValue[1]) ? ZallaLio.Config.Throttling.ThrottlingActions.NoAction : ZallaLio.Config.Throttling.ThrottlingActions.Notification;
                                    break;
                                case "throttlingactionbandwidth":
                                    // Sets the action by name, ignoring case. The boolean
                                    // 'enabled' keys above write the same fields, so whichever key
                                    // comes later in the array wins.
                                    UMSD.ThrottleSettings.bandwidthAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), settingValue[1], true);
                                    break;
                                case "throttlingactionbounces":
                                    UMSD.ThrottleSettings.bouncesAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), settingValue[1], true);
                                    break;
                                case "throttlingactionmessage":
                                    UMSD.ThrottleSettings.messagesAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), settingValue[1], true);
                                    break;
                                case "timezoneindex":
                                    UMSD.TimeZoneIndex = int.Parse(settingValue[1]);
                                    break;
                                case "warnifcomposemistakes":
                                    UMSD.WarnIfComposeMistakes = bool.Parse(settingValue[1]);
                                    break;
                                case "authtype":
                                    // An unrecognised value leaves AuthType as it was, but
                                    // UpdateUser is still called with the record.
                                    switch (settingValue[1].Trim().ToLowerInvariant())
                                    {
                                        case "zallalio":
                                            well.SecurityFlags.AuthType = ZallaLio.Config.AuthenticationType.ZallaLio;
                                            break;
                                        case "microsoftactivedirectory":
                                            well.SecurityFlags.AuthType = ZallaLio.Config.AuthenticationType.MicrosoftActiveDirectory;
                                            break;
                                    }
                                    RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
                                    break;
                                case "activedirectorydomain":
                                    well.SecurityFlags.AuthenticatingWindowsDomain = settingValue[1].Trim();
                                    RemoteWrapper.UpdateUser(USER, well.EmailAddress, well);
                                    break;
                                case "activedirectoryusername":
                                    well.AdUsername = settingValue[1].Trim();
                                    RemoteWrapper.UpdateUser(USER, EmailAddress, well);
                                    break;
                                case "password":
                                    // The new password is put on the record before the strength
                                    // test. On failure the method returns -21 at once, and the
                                    // per-key catch does not stop this return. Keys earlier in the
                                    // array that were pushed immediately stay applied. UMSD
                                    // changes are never saved, because SetUsersMailSettings after
                                    // the loop is skipped.
                                    well.Password = settingValue[1].Trim();
                                    string reason;
                                    if (!PasswordStrength.MeetsPasswordRequirementsWebService(EmailAddress.Split('@')[0], well.Password, USER, out reason))
                                    {
                                        result.ResultCode = -21;
                                        result.Message = "Password does not meet password requirements: " + reason;
                                        result.Result = false;
                                        return result;
                                    }
                                    // Saved through the UpdateUser overload that takes full name,
                                    // password and lock state, with the trimmed value.
                                    RemoteWrapper.UpdateUser(USER, EmailAddress, well.FullName, settingValue[1].Trim(), well.PasswordLocked);
                                    break;
                                case "passwordlocked":
                                    // The lock is kept in two places: PasswordLocked on UserData,
                                    // pushed now, and LockPassword in UMSD, saved after the loop.
                                    bool locked = Convert.ToBoolean(settingValue[1]);
                                    well.PasswordLocked = locked;
                                    UMSD.LockPassword = locked;
                                    RemoteWrapper.UpdateUser(USER, EmailAddress, well.FullName, well.Password, locked);
                                    break;
                                case "fullname":
                                    // The full name is stored as sent, without trimming.
                                    well.FullName = settingValue[1];
                                    RemoteWrapper.UpdateUser(USER, EmailAddress, settingValue[1], well.Password, well.PasswordLocked);
                                    break;
                                case "isdomainadmin":
                                    // Instead of flipping one flag, this applies a whole preset
                                    // through SetSecurityLevel: BasicDomainAdmin for true,
                                    // BasicUser for false.
                                    if (Convert.ToBoolean(settingValue[1].Trim()))
                                        RemoteWrapper.SetSecurityLevel(USER, EmailAddress, ZallaLio.RemoteInterface.DataClasses.SecurityFlagsData.BasicDomainAdmin);
                                    else
                                        RemoteWrapper.SetSecurityLevel(USER, EmailAddress, ZallaLio.RemoteInterface.DataClasses.SecurityFlagsData.BasicUser);
                                    break;
                                case "spamforwardoption":
                                    // Forwarding keys read the stored list, change one field and
                                    // write the list back, so the other forwarding fields are
                                    // kept.
                                    ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                    MFL.SpamForwardOption = settingValue[1].Trim();
                                    RemoteWrapper.SetMailboxForwardList(USER, EmailAddress, MFL);
                                    break;
                                case "forwardaddress":
                                    ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL2 = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                    // The whole list is replaced by the single address given.
                                    MFL2.ForwardList = new string[] { settingValue[1].Trim() };
                                    RemoteWrapper.SetMailboxForwardList(USER, EmailAddress, MFL2);
                                    break;
                                case "deleteonforward":
                                    ZallaLio.RemoteInterface.DataClasses.MailboxForwardList MFL3 = RemoteWrapper.GetMailboxForwardList(USER, EmailAddress);
                                    MFL3.DeleteOnForward = Convert.ToBoolean(settingValue[1].Trim());
                                    RemoteWrapper.SetMailboxForwardList(USER, EmailAddress, MFL3);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // One save covers all UMSD changes from the loop; it runs even when every key was
                // ignored.
                RemoteWrapper.SetUsersMailSettings(USER, EmailAddress, UMSD);
            }
            catch (Exception)
            {
                // Covers failures to load the two records or to save UMSD. Changes pushed inside
                // the loop before such a failure remain in effect.
                result.ResultCode = -2;
                result.Message = "Failed to update '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// EmailAddress and LastLogin are parallel arrays: entry i of one matches entry i of the
        /// other.
        /// </summary>
        public struct InactiveUserResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of email addresses in the result set")]
            public string[] EmailAddress;
            [WSDAttribute("A list of last login times.  Results in this array directly correspond to the results in the EmailAddresses array.")]
            public DateTime[] LastLogin;
        }

        /// <summary>
        /// Only system admins. No try surrounds the remote call or the copying, so a service
        /// failure reaches the caller as a SOAP fault, and a null list throws on Length.
        /// </summary>
        [WebMethod(Description = "Returns inactive users since the specified date")]
        public InactiveUserResult GetInactiveUsers(string AuthUserName, string AuthPassword, [WSDAttribute("All users that have not logged in since this date will be returned")]DateTime date)
        {
            InactiveUserResult result = new InactiveUserResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Which users are returned for date is decided by RemoteWrapper.GetLastLoginTimes;
            // this method copies them in the order received.
            ZallaLio.RemoteInterface.DataClasses.LastLoginUser[] users = RemoteWrapper.GetLastLoginTimes(USER, date);

            result.EmailAddress = new string[users.Length];
            result.LastLogin = new DateTime[users.Length];

            // i advances only after LastLogin is written, so both arrays are filled at the same
            // index: three users fill indexes 0, 1 and 2.
            int i = 0;
            foreach (ZallaLio.RemoteInterface.DataClasses.LastLoginUser user in users)
            {
                result.EmailAddress[i] = user.User;
                result.LastLogin[i++] = user.Time;
            }

            return result;
        }

        /// <summary>
        /// Multi-address forwarding reply; ForwardingAddresses is the stored list as returned.
        /// </summary>
        public struct UserForwardingInfoResult2
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("True to delete emails when they are forwarded")]
            public bool DeleteOnForward;
            [WSDAttribute("A list of email addresses to forward mail to")]
            public string[] ForwardingAddresses;
        }

        /// <summary>
        /// Reads the forward list through GetForwardList and returns the flag and the full address
        /// array unchanged; any failure gives -2.
        /// </summary>
        [WebMethod(Description = "Returns the forwarding info of the specified user")]
        public UserForwardingInfoResult2 GetUserForwardingInfo2(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress)
        {
            UserForwardingInfoResult2 result = new UserForwardingInfoResult2();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList forwardingList = RemoteWrapper.GetForwardList(USER, EmailAddress);
                result.DeleteOnForward = forwardingList.DeleteOnForward;
                result.ForwardingAddresses = forwardingList.ForwardList;
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the user forwarding info for '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Single-address reply used by the obsolete GetUserForwardingInfo.
        /// </summary>
        public struct UserForwardingInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("True to delete emails when they are forwarded")]
            public bool DeleteOnForward;
            [WSDAttribute("Email address to forward mail to")]
            public string ForwardingAddress;
        }

        [WebMethod]
        [Obsolete("GetUserForwardingInfo2 should be used instead.")]
        public UserForwardingInfoResult GetUserForwardingInfo(string AuthUserName, string AuthPassword, string EmailAddress)
        {
            UserForwardingInfoResult result = new UserForwardingInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.MailboxForwardList forwardingList = RemoteWrapper.GetForwardList(USER, EmailAddress);
                result.DeleteOnForward = forwardingList.DeleteOnForward;
                
                // An empty list gives string.Empty; with several addresses, only the first is
                // returned.
                if (forwardingList.ForwardList.Length == 0)
                    result.ForwardingAddress = string.Empty;
                else
                    result.ForwardingAddress = forwardingList.ForwardList[0];
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the user forwarding info for '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Shared by both auto-response getters. StartTimeUTC, EndTimeUTC and UseTimes are filled
        /// only by GetUserAutoResponseInfo2; GetUserAutoResponseInfo leaves them at
        /// default(DateTime) and false.
        /// </summary>
        public struct UserAutoResponseResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("True if auto-responder is enabled")]
            public bool Enabled;
            [WSDAttribute("Subject of auto-responses")]
            public string Subject;
            [WSDAttribute("Body of auto-responses")]
            public string Body;
            public DateTime StartTimeUTC;
            public DateTime EndTimeUTC;
            public bool UseTimes;
        }

        /// <summary>
        /// Returns only the enabled flag, subject and body; the date fields of the struct keep
        /// their defaults.
        /// </summary>
        [WebMethod(Description = "Returns the autoresponder info of the specified user")]
        public UserAutoResponseResult GetUserAutoResponseInfo(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress)
        {
            UserAutoResponseResult result = new UserAutoResponseResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.Config.UserSettings.AutoResponder responder = RemoteWrapper.GetUsersAutoResponseSettings(USER, EmailAddress);

                result.Enabled = responder.Enabled;
                result.Subject = responder.Subject;
                result.Body = responder.Body;
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the auto response settings for '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Also returns the date range and whether it is in use, the counterpart of
        /// UpdateUserAutoResponseInfo2.
        /// </summary>
        [WebMethod(Description = "Returns the autoresponder info of the specified user")]
        public UserAutoResponseResult GetUserAutoResponseInfo2(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress)
        {
            UserAutoResponseResult result = new UserAutoResponseResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (EmailAddress.IndexOf('@') == -1)
            {
                result.ResultCode = -3;
                result.Message = "Invalid Email Address";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(EmailAddress.Split(new char[] { '@' }, 2)[1])))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.Config.UserSettings.AutoResponder responder = RemoteWrapper.GetUsersAutoResponseSettings(USER, EmailAddress);

                result.Enabled = responder.Enabled;
                result.Subject = responder.Subject;
                result.Body = responder.Body;
                result.StartTimeUTC = responder.StartDateUtc;
                result.EndTimeUTC = responder.EndDateUtc;
                result.UseTimes = responder.UseActiveDateRange;

            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the auto response settings for '" + EmailAddress + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// List of per-user disk figures for one domain.
        /// </summary>
        public struct QuotaInfoListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of quota details, as defined in the UserQuota class")]
            public UserQuota[] Users;
        }
        /// <summary>
        /// The figures are copied unchanged from the service's DiskSpaceUsage; no unit conversion
        /// happens here.
        /// </summary>
        public struct UserQuota
        {
            [WSDAttribute("Username for this record")]
            public string UserName;
            [WSDAttribute("Max disk space allowed")]
            public long MaxSpace;
            [WSDAttribute("Current disk space used")]
            public long CurrentSpace;
        }

        /// <summary>
        /// A domain admin may query only their own domain, a system admin any domain. No try block
        /// surrounds the remote call, so a failure of GetDiskSpaceByUser reaches the caller as a
        /// SOAP fault.
        /// </summary>
        [WebMethod(Description = "Returns Current and Max disk space for each user of a domain")]
        public QuotaInfoListResult GetUserQuotas(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName)
        {
            QuotaInfoListResult result = new QuotaInfoListResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            ZallaLio.RemoteInterface.DataClasses.DiskSpaceUsage[] dsu = RemoteWrapper.GetDiskSpaceByUser(USER, DomainName);

            List<UserQuota> users = new List<UserQuota>();
            // One UserQuota per entry, in service order: Name, DiskSpace and MaxDiskSpace map to
            // UserName, CurrentSpace and MaxSpace.
            foreach (ZallaLio.RemoteInterface.DataClasses.DiskSpaceUsage user in dsu)
                users.Add(new UserQuota() { UserName = user.Name, CurrentSpace = user.DiskSpace, MaxSpace = user.MaxDiskSpace });

            result.Users = users.ToArray();

            return result;
        }

        /// <summary>
        /// Reply of GetUsers; Users stays null, not empty, when the domain has no users.
        /// </summary>
        public struct UserInfoListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of user details, as defined in the UserQuota class")]
            public UserInfo[] Users;
        }
        /// <summary>
        /// Shape shared by GetUser and GetUsers. Password is filled only for privileged callers and
        /// is empty otherwise.
        /// </summary>
        public struct UserInfo
        {
            [WSDAttribute("Username for the user")]
            public string UserName;
            [WSDAttribute("Password for the user")]
            public string Password;
            [WSDAttribute("First name of the user")]
            public string FirstName;
            [WSDAttribute("Last name of the user")]
            public string LastName;
            [WSDAttribute("True if the user is a system administrator")]
            public bool IsSystemAdmin;
            [WSDAttribute("True if the user is a domain administrator")]
            public bool IsDomainAdmin;
        }

        /// <summary>
        /// Lists every user of a domain, with the same name splitting and password rule as GetUser.
        /// </summary>
        [WebMethod(Description = "Returns attributes of each user in the specified domain")]
        public UserInfoListResult GetUsers(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName)
        {
            UserInfoListResult result = new UserInfoListResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserData[] wells = RemoteWrapper.ListUsers(USER, DomainName);
                // With zero users nothing is built, and Users stays null.
                if (wells.Length != 0)
                {

                    List<UserInfo> info = new List<UserInfo>(wells.Length);

                    // Fetched once before the loop and reused for every user's password decision.
                    ZallaLio.Config.SystemAdminLogin authAdmin = RemoteWrapper.GetSystemAdminLoginByID(USER, USER.AdminId);

                    foreach (ZallaLio.RemoteInterface.DataClasses.UserData well in wells)
                    {
                        UserInfo ui = new UserInfo();

                        // Splits each trimmed FullName at its last space, as GetUser does: 'Ab Cd
                        // Ef' gives 'Ab Cd' and 'Ef'.
                        int split = well.FullName.Trim().LastIndexOf(" ");
                        if (split == -1)
                        {
                            ui.FirstName = well.FullName;
                            ui.LastName = "";
                        }
                        else
                        {
                            ui.FirstName = well.FullName.Trim().Substring(0, split);
                            ui.LastName = well.FullName.Trim().Substring(split + 1);
                        }

                        ui.IsDomainAdmin = well.SecurityFlags.IsDomainAdmin;
                        ui.IsSystemAdmin = well.SecurityFlags.IsSystemAdmin;

                        // The password is copied only for a system admin whose login allows
                        // passwords in the API, or for the primary system admin.
                        if ((USER.SecurityFlags.IsSystemAdmin && authAdmin.AllowPasswordsInAPI) || USER.SecurityFlags.IsPrimarySystemAdmin)
                            ui.Password = well.Password;
                        else
                            ui.Password = "";

                        ui.UserName = well.EmailAddress;
                        info.Add(ui);

                    }
                    result.Users = info.ToArray();
                }
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the users for " + DomainName;
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Reply of LoginValidated; it has no Result field, only LoginValidated.
        /// </summary>
        public struct LoginResult
        {
            [WSDAttribute("True if the login is valid")]
            public bool LoginValidated;
            public int ResultCode;
            public string Message;
        }

        /// <summary>
        /// Credential check without admin rights. LoginValidated is true only when Login returns a
        /// real user. A throttled login also sets -20 and the message, while a wrong password
        /// leaves ResultCode 0 and Message empty. No try block: exceptions from Login reach the
        /// caller as a SOAP fault.
        /// </summary>
        [WebMethod(Description = "Returns a LoginResult object with the LoginValidated field set to True if the specified username matches the specified password")]
        public LoginResult LoginValidated([WSDAttribute("Username to check")]string Username, [WSDAttribute("Password to check")]string Password)
        {
            LoginResult result = new LoginResult();
            result.Message = "";
            result.ResultCode = 0;

            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(Username, Password, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.LoginValidated = false;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
                result.LoginValidated = false;
            else
                result.LoginValidated = true;

            return result;
        }
        #region Active Sync

        /// <summary>
        /// Only system admins may switch ActiveSync. A false return from ActiveSyncEnableUser
        /// becomes -3, and exceptions from that call are not caught. The address is passed on as
        /// sent, without a check for '@'.
        /// </summary>
        [WebMethod(Description = "Enables or disables ActiveSync for the specified user.  Note that domain-level limits are NOT enforced by this web service, and it is up to you to make the call to GetActiveSyncUsers or maintain internal tracking systems before toggling accounts in order to enforce limits.")]
        public GenericResult ToggleActiveSync(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, [WSDAttribute("True to enable ActiveSync")]bool Enabled)
        {
            GenericResult res = new GenericResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                res.ResultCode = -20;
                res.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                res.Result = false;
                return res;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in";
                res.Result = false;
                return res;
            }

            if (!USER.SecurityFlags.IsSystemAdmin)
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
                return res;
            }

            if (!RemoteWrapper.ActiveSyncEnableUser(USER, EmailAddress, Enabled))
            {
                res.Result = false;
                res.ResultCode = -3;
                res.Message = "Unable to enable ActiveSync for user";
            }

            return res;
        }

        /// <summary>
        /// Reply of IsUserEnabledForActiveSync.
        /// </summary>
        public struct ActiveSyncEnabledResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("True if ActiveSync is enabled")]
            public bool Enabled;
        }

        /// <summary>
        /// System admins only. A failure talking to the service returns -5, with Enabled left
        /// false.
        /// </summary>
        [WebMethod(Description = "Checks whether ActiveSync is enabled for the specified user")]
        public ActiveSyncEnabledResult IsUserEnabledForActiveSync(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, [WSDAttribute("This parameter is unused")]bool Enabled)
        {
            ActiveSyncEnabledResult res = new ActiveSyncEnabledResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                res.ResultCode = -20;
                res.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                res.Result = false;
                return res;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in";
                res.Result = false;
                return res;
            }

            if (!USER.SecurityFlags.IsSystemAdmin)
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
                return res;
            }
            try
            {
                res.Enabled = RemoteWrapper.IsUserEnabledForActiveSync(USER, EmailAddress);
            }
            catch
            {
                res.ResultCode = -5;
                res.Message = "Error talking to service";
                res.Result = false;
            }
            return res;
        }
        /// <summary>
        /// UserCount is a public read-write property, so XmlSerializer writes it alongside the
        /// fields. It is set to Usernames.Length on success and stays 0 otherwise.
        /// </summary>
        public struct ActiveSyncUsersResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("All usernames that are activesync users for the domain.")]
            public string[] Usernames;
            [WSDAttribute("Count of ActiveSync users for the domain.")]
            public int UserCount { get; set; }
        }
        /// <summary>
        /// Lists the local parts of ActiveSync mailboxes in one domain.
        /// </summary>
        [WebMethod(Description = "Returns all users in a domain that have Exchange ActiveSync enabled")]
        public ActiveSyncUsersResult GetActiveSyncUsers(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName)
        {
            ActiveSyncUsersResult result = new ActiveSyncUsersResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                result.Usernames = RemoteWrapper.ActiveSyncGetMailboxes(USER).Where(p => p.EndsWithInvariant("@" + DomainName)).Select(p => p.Split('@')[0]).OrderBy(p => p).ToArray();
                result.UserCount = result.Usernames.Length;

            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the users for " + DomainName;
                result.Result = false;
            }
            return result;
        }
        /// <summary>
        /// Per-user device listing for one domain; UserCount equals Users.Length on success.
        /// </summary>
        public struct ActiveSyncUsersInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("Count of ActiveSync users for the domain.")]
            public int UserCount { get; set; }
            [WSDAttribute("All devices and last sync times per activesync user for the domain.")]
            public ActiveSyncUserInfoResult[] Users;
        }
        /// <summary>
        /// One ActiveSync user of the domain, named by local part, with that user's devices.
        /// </summary>
        public struct ActiveSyncUserInfoResult
        {
            [WSDAttribute("ActiveSync User for the domain.")]
            public string Username;
            [WSDAttribute("ActiveSync Device Information (e.g., DeviceId, Name, UserAgent, LastSyncUtc)")]
            public ActiveSyncDeviceInfoResult[] Devices;
        }
        /// <summary>
        /// One device as returned by GetActiveSyncDevices.
        /// </summary>
        public struct ActiveSyncDeviceInfoResult
        {
            [WSDAttribute("ActiveSync Device Id")]
            public string DeviceId;
            [WSDAttribute("ActiveSync Device Last Sync DateTime UTC")]
            public DateTime LastSyncUtc;
            [WSDAttribute("ActiveSync Device Name")]
            public string Name;
            [WSDAttribute("ActiveSync Device User Agent")]
            public string UserAgent;
        }
        /// <summary>
        /// Builds the same user list as GetActiveSyncUsers, then makes one GetActiveSyncDevices
        /// call per user. If any call throws, the whole reply becomes -2; Users is assigned only
        /// after the loop, so no partial list is returned.
        /// </summary>
        [WebMethod(Description = "Returns all domain-enabled Exchange ActiveSync users with device information")]
        public ActiveSyncUsersInfoResult GetActiveSyncUsers2(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName)
        {
            ActiveSyncUsersInfoResult result = new ActiveSyncUsersInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                var activeSyncUsernames = RemoteWrapper.ActiveSyncGetMailboxes(USER).Where(p => p.EndsWithInvariant("@" + DomainName)).Select(p => p.Split('@')[0]).OrderBy(p => p).ToList();
                var usersResult = new List<ActiveSyncUserInfoResult>();
                foreach (var username in activeSyncUsernames)
                {
                    var devicesResult = new List<ActiveSyncDeviceInfoResult>();
                    var devices = RenbeRix.HelperClasses.RemoteWrapper.GetActiveSyncDevices(USER, DomainName, username);
                    foreach (var device in devices)
                    {
                        // Each remote device maps field for field, with LastSyncTimeUTC becoming
                        // LastSyncUtc.
                        devicesResult.Add(new ActiveSyncDeviceInfoResult { DeviceId = device.DeviceId, Name = device.Name, LastSyncUtc = device.LastSyncTimeUTC, UserAgent = device.UserAgent });
                    }
                    usersResult.Add(new ActiveSyncUserInfoResult { Username = username, Devices = devicesResult.ToArray() });
                }

                result.Users = usersResult.ToArray();
                result.UserCount = result.Users.Length;
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get the users for " + DomainName;
                result.Result = false;
            }
            return result;

        }
        #endregion
        #region RSS Feeds
        /// <summary>
        /// Subscribes a mailbox to a feed. The feed is recorded in two places: the user's own RSS
        /// list and a server-wide list whose entries carry a counter in LastRefreshed, adjusted by
        /// UpdateMainFeeds and DeleteFeed. No try block: remote failures reach the caller as SOAP
        /// faults, so a result that does return is a success.
        /// </summary>
        [WebMethod(Description = "Add an RSS feed to the specified email address")]
        public GenericResult AddRSSFeed(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, [WSDAttribute("URL of the RSS feed")]string rssUrl, [WSDAttribute("Display name of the RSS feed")]string rssName, [WSDAttribute("Folder name")]string rssFolder)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // The domain taken from EmailAddress drives the permission check below.
            string domainName = EvbeDex.Common.Parser.StripDomain(EmailAddress);

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            // Admins of that domain and system admins pass. Anyone else passes only when their own
            // address equals EmailAddress, compared case-insensitively, so ordinary users may
            // manage their own feeds.
            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(domainName)))
            {
                if (string.Compare(USER.EmailAddress, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                    return result;
                }
            }

            // Both the user's entry and any new server-wide entry are given this uid, derived from
            // rssUrl by HashString; DeleteFeed later uses it to find both.
            string uid = Convert.ToString(EvbeDex.Common.TextHelper.HashString(rssUrl));

            ZallaLio.RemoteInterface.DataClasses.RSSData mainFeedList = RemoteWrapper.GetMainRSSFeeds();
            ZallaLio.RemoteInterface.DataClasses.RSSFeedData syncItem = null;
            // Known feeds are matched by URL, ignoring case. A match raises the server-wide
            // counter through UpdateMainFeeds, which loads and saves its own copy of the list, and
            // then adds the feed to the user's list. A user who adds the same URL twice gets two
            // entries, and the counter rises twice.
            foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData item in mainFeedList.Feeds)
            {
                if (string.Compare(rssUrl, item.Data, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    // Increase the subscriber count
                    UpdateMainFeeds(uid, 1);
                    syncItem = CreateFeed(USER, EmailAddress, rssName, rssUrl, uid, rssFolder);
                    break;
                }
            }

            // When no feed matched, the feed is added to the user's list, and the same object is
            // appended to the server-wide list, which is then saved. Its LastRefreshed is not set
            // here; both counter helpers treat a value int.TryParse cannot read as 0.
            if (syncItem == null)
            {
                // Nothing found, create a new feed
                syncItem = CreateFeed(USER, EmailAddress, rssName, rssUrl, uid, rssFolder);
                mainFeedList.Feeds.Add(syncItem);
                RemoteWrapper.UpdateMainRSSFeeds(mainFeedList);
            }

            return result;
        }

        /// <summary>
        /// Reply of ListRSSFeeds: the feeds plus the user's folder names.
        /// </summary>
        public struct RSSFeedListResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of details about the feeds, as defined in the RSSFeed class")]
            public RSSFeed[] RSSFeeds;
            [WSDAttribute("A list of folder names")]
            public string[] Folders;
        }
        /// <summary>
        /// One feed of the user; url holds the feed's Data field.
        /// </summary>
        public struct RSSFeed
        {
            [WSDAttribute("Unique identifier for the feed")]
            public string uid;
            [WSDAttribute("Display name for the feed")]
            public string name;
            [WSDAttribute("URL at which the feed is located")]
            public string url;
            [WSDAttribute("Folder name that the feed belongs to")]
            public string folder;
        }

        /// <summary>
        /// Lists the user's own feeds, with the same permission rule as AddRSSFeed. Failures return
        /// -7 with ex.ToString(), so Message carries the exception type, message and stack trace.
        /// </summary>
        [WebMethod(Description = "Lists all RSS feeds for the specified email address")]
        public RSSFeedListResult ListRSSFeeds(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress)
        {
            RSSFeedListResult result = new RSSFeedListResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            string domainName = EvbeDex.Common.Parser.StripDomain(EmailAddress);
            string userName = EvbeDex.Common.Parser.StripUserName(EmailAddress);

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(domainName)))
            {
                if (string.Compare(USER.EmailAddress, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                    return result;
                }
            }

            try
            {
                // Get the RSS information
                ZallaLio.RemoteInterface.DataClasses.RSSData syncedFeeds = RemoteWrapper.GetRSSFeeds(USER, domainName, userName);

                List<RSSFeed> feeds = new List<RSSFeed>();
                foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData feed in syncedFeeds.Feeds)
                {
                    RSSFeed rssfeed = new RSSFeed();
                    rssfeed.folder = feed.Folder;
                    rssfeed.name = feed.Name;
                    rssfeed.uid = feed.UID;
                    rssfeed.url = feed.Data;
                    feeds.Add(rssfeed);
                }
                result.RSSFeeds = feeds.ToArray();
                // Folders can include names with no feed in them, because CreateFeed adds folders
                // on its own and DeleteFeed does not remove them.
                result.Folders = syncedFeeds.Folders.ToArray();
            }
            catch (Exception ex)
            {
                result.ResultCode = -7;
                result.Message = ex.ToString();
                result.Result = false;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Removes one feed by uid from the user's list and updates the server-wide list, with the
        /// same permission rule as AddRSSFeed. An unknown uid returns -7, with 'RSS Feed does not
        /// exist' inside the exception text.
        /// </summary>
        [WebMethod(Description = "Deletes an RSS feed from the specified email address")]
        public GenericResult DeleteRSSFeed(string AuthUserName, string AuthPassword, [WSDAttribute("Full email address of the user")]string EmailAddress, [WSDAttribute("Unique identifier of the RSS Feed")]string UID)
        {
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            string domainName = EvbeDex.Common.Parser.StripDomain(EmailAddress);
            string userName = EvbeDex.Common.Parser.StripUserName(EmailAddress);

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(domainName)))
            {
                if (string.Compare(USER.EmailAddress, EmailAddress, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    result.ResultCode = -20;
                    result.Message = "Invalid Permissions.";
                    result.Result = false;
                    return result;
                }
            }

            try
            {
                DeleteFeed(USER, domainName, userName, UID);
            }
            catch (Exception ex)
            {
                result.ResultCode = -7;
                result.Message = ex.ToString();
                result.Result = false;
            }
            return result;
        }

        /// <summary>
        /// Adds a feed to a user's list and saves that list. The folder is added to the user's
        /// folder list when no existing folder matches it case-insensitively. Returns the new item
        /// so that AddRSSFeed can also place it in the server-wide list.
        /// </summary>
        private ZallaLio.RemoteInterface.DataClasses.RSSFeedData CreateFeed(ZallaLio.RemoteInterface.DataClasses.UserData user, string email, string name, string data, string uid, string rssFolder)
        {
            string domainName = EvbeDex.Common.Parser.StripDomain(email);
            string userName = EvbeDex.Common.Parser.StripUserName(email);
            // Get the RSS information
            ZallaLio.RemoteInterface.DataClasses.RSSData syncedFeeds = RemoteWrapper.GetRSSFeeds(user, domainName, userName);

            bool folderExists = false;
            foreach (string folder in syncedFeeds.Folders)
            {
                if (string.Compare(folder, rssFolder, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    folderExists = true;
                }
            }
            if (!folderExists)
            {
                syncedFeeds.Folders.Add(rssFolder);
            }

            ZallaLio.RemoteInterface.DataClasses.RSSFeedData syncedItem = new ZallaLio.RemoteInterface.DataClasses.RSSFeedData();
            syncedItem.Name = name;
            syncedItem.Data = data;
            syncedItem.UID = uid;
            syncedItem.Folder = rssFolder;

            // The feed is appended without checking for an existing entry with the same uid.
            syncedFeeds.Feeds.Add(syncedItem);
            RemoteWrapper.UpdateRSSFeeds(user, domainName, userName, syncedFeeds);
            return syncedItem;
        }

        /// <summary>
        /// Removes a feed from the user's list, saves that list, then lowers the server-wide
        /// counter for the same uid. The user's list is saved before the server-wide list is
        /// touched, so a failure in the second half leaves the user unsubscribed while the counter
        /// stays unchanged.
        /// </summary>
        private void DeleteFeed(ZallaLio.RemoteInterface.DataClasses.UserData USER, string domain, string userName, string UID)
        {
            // Remove the feed from the user's settings
            bool found = false;
            ZallaLio.RemoteInterface.DataClasses.RSSData syncedFeeds = RemoteWrapper.GetRSSFeeds(USER, domain, userName);
            foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData feed in syncedFeeds.Feeds)
            {
                // The uid comparison is exact, with ordinal string ==.
                if (feed.UID == UID)
                {
                    // The break right after Remove stops the loop before it enumerates the changed
                    // collection again.
                    syncedFeeds.Feeds.Remove(feed);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // Thrown before anything is saved; DeleteRSSFeed turns it into -7.
                throw new Exception("RSS Feed does not exist");
            }
            RemoteWrapper.UpdateRSSFeeds(USER, domain, userName, syncedFeeds);

            // Remove or decrease the refresh count from the feed
            syncedFeeds = RemoteWrapper.GetMainRSSFeeds();
            foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData feed in syncedFeeds.Feeds)
            {
                if (feed.UID == UID)
                {
                    int refreshed = 0;
                    // A counter int.TryParse cannot read counts as 0. Example: '3' becomes '2' and
                    // the feed stays; '1' becomes '0' and the feed is removed; an unreadable value
                    // becomes '-1' and the feed is removed.
                    int.TryParse(feed.LastRefreshed, out refreshed);
                    feed.LastRefreshed = Convert.ToString(refreshed - 1);
                    if (refreshed - 1 < 1)
                    {
                        syncedFeeds.Feeds.Remove(feed);
                        // Remove from system if no one is subscribed to it

                        string feedLocation = System.IO.Path.Combine(System.IO.Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data\\RSS"), feed.UID);
                        // Deletes the cached .rss and .png files named after the uid under
                        // App_Data\RSS. Any error here is ignored, and an error on the .rss delete
                        // also skips the .png delete.
                        try
                        {
                            System.IO.File.Delete(feedLocation + ".rss");
                            System.IO.File.Delete(feedLocation + ".png");
                        }
                        catch
                        {
                        }
                    }
                    break;
                }
            }
            // Saved even when no server-wide entry matched, in which case the list goes back
            // unchanged.
            RemoteWrapper.UpdateMainRSSFeeds(syncedFeeds);
        }

        /// <summary>
        /// Adds value to the counter of the server-wide entry with uid UID and removes the entry
        /// when the sum falls below 1; the list is saved in every case. Example with value 1: '2'
        /// becomes '3', and an unreadable counter becomes '1'. An unknown uid changes nothing.
        /// </summary>
        private void UpdateMainFeeds(string UID, int value)
        {
            // Get the RSS information
            ZallaLio.RemoteInterface.DataClasses.RSSData syncedFeeds = RemoteWrapper.GetMainRSSFeeds();

            // Adjust the subscriber count of the feed and drop it when nobody uses it
            foreach (ZallaLio.RemoteInterface.DataClasses.RSSFeedData feed in syncedFeeds.Feeds)
            {
                if (feed.UID == UID)
                {
                    int refreshed = 0;
                    int.TryParse(feed.LastRefreshed, out refreshed);
                    feed.LastRefreshed = Convert.ToString(refreshed + value);
                    if (refreshed + value < 1)
                    {
                        syncedFeeds.Feeds.Remove(feed);
                    }
                    break;
                }
            }

            RemoteWrapper.UpdateMainRSSFeeds(syncedFeeds);
        }
        #endregion
        #region User Groups
        /// <summary>
        /// Creates a new user group and adds it to the specified domain
        /// </summary>
        /// <param name="AuthUserName">Provide a user name that can be authenticated by this system.</param>
        /// <param name="AuthPassword">Password for the AutUserName</param>
        /// <param name="DomainName">Name of the domain to add the user group</param>
        /// <param name="UserGroupName">Name of the new user group</param>
        /// <param name="UserNames">List of users on the domain that should belong to the group</param>
        [WebMethod(Description="Creates a new user group and adds it to the specified domain")]
        public GenericResult AddUserGroup(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName, [WSDAttribute("Name of the user group")]string UserGroupName, [WSDAttribute("A list of users on the domain that should belong to the group")]string[] UserNames)
        {
            // Creates a group with the given name and members, passing the members on as sent. A
            // name already used or reserved gives -6; any other failure gives -2.
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserGroup newUserGroup = new ZallaLio.RemoteInterface.DataClasses.UserGroup("", UserGroupName, UserNames, false);
                RemoteWrapper.AddUserGroup(USER, DomainName, newUserGroup);

            }
            catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
            {
                result.ResultCode = -6;
                result.Message = string.Format("Failed to add the user group '{0}' to the domain '{1}'. That name is already being used.", UserGroupName, DomainName);
                result.Result = false;
            }
            catch (EvbeDex.ZallaLio.MailStore.NameReservedException)
            {
                result.ResultCode = -6;
                result.Message = string.Format("Failed to add the user group '{0}'. That name is reserved for ZallaLio use.", UserGroupName);
                result.Result = false;
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to add the user group '" + UserGroupName + "' to the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Deletes a user group from the specified domain with the given id
        /// </summary>
        /// <param name="AuthUserName">Provide a user name that can be authenticated by this system.</param>
        /// <param name="AuthPassword">Password for the AutUserName</param>
        /// <param name="DomainName">Name of the domain</param>
        /// <param name="UserGroupID">Unique identifier of the user group to delete</param>
        [WebMethod(Description="Deletes a user group from the specified domain with the given id")]
        public GenericResult RemoveUserGroup(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName, [WSDAttribute("Unique identifier of the user group to delete")]string UserGroupID)
        {
            // Deletes the group with UserGroupID in DomainName. The domain rule is checked against
            // DomainName, and any exception from the remote call gives -2.
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                RemoteWrapper.RemoveUserGroup(USER, DomainName, UserGroupID);
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to delete the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        [WebMethod(Description="Updates a user group in the specified domain with the given id")]
        public GenericResult UpdateUserGroup(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName, [WSDAttribute("Unique identifier of the user group to update")]string UserGroupID, [WSDAttribute("New name of the user group")]string UserGroupName, [WSDAttribute("New list of users on the domain that should belong to the group")]string[] UserNames)
        {
            // The group is rebuilt from the arguments rather than read first, so its name and
            // member list are both taken entirely from this call. Any exception gives -2.
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserGroup updatedUserGroup = new ZallaLio.RemoteInterface.DataClasses.UserGroup(UserGroupID, UserGroupName, UserNames, false);
                RemoteWrapper.UpdateUserGroup(USER, DomainName, updatedUserGroup);
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to update the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Reply of GetUserGroup, holding one UserGroupInfo.
        /// </summary>
        public struct UserGroupInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("Details of the user group, as defined in the UserGroupInfo class")]
            public UserGroupInfo UserGroup;
        }

        /// <summary>
        /// One group as returned to callers: its id, display name and member user names.
        /// </summary>
        public struct UserGroupInfo
        {
            [WSDAttribute("Unique identifier for the user group")]
            public string guid;
            [WSDAttribute("Display name for the user group")]            
            public string name;
            [WSDAttribute("A list of usernames that belong to the group")]
            public string[] userNames;
        }

        [WebMethod(Description="Gets a user group in the specified domain with the given id")]
        public UserGroupInfoResult GetUserGroup(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName, [WSDAttribute("Unique identifier of the user group")]string UserGroupID)
        {
            // Returns one group's id, name and members.
            UserGroupInfoResult result = new UserGroupInfoResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;
            // Pre-filled with empty strings and an empty array, so every failure path still
            // returns non-null fields. Assigning fields of the nested struct works because result
            // is a local variable, not a property.
            result.UserGroup.guid = "";
            result.UserGroup.name = "";
            result.UserGroup.userNames = new string[0];

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserGroup foundUserGroup = RemoteWrapper.GetUserGroup(USER, DomainName, UserGroupID);
                result.UserGroup.guid = foundUserGroup.Uid;
                result.UserGroup.name = foundUserGroup.Name;
                result.UserGroup.userNames = foundUserGroup.UserNames;
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to retrieve the user group with id '" + UserGroupID + "' in the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        public struct UserGroupsResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WSDAttribute("A list of details about user groups, as defined in the UserGroupInfo class")]
            public UserGroupInfo[] UserGroups;
        }

        [WebMethod(Description="Get all user groups in the specified domain containing the give user")]
        public UserGroupsResult GetUserGroupsByUser(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName, [WSDAttribute("Name of user to search for")]string UserName, [WSDAttribute("True to return other members of the groups")]bool IncludeUserNames)
        {
            // Lists the groups in DomainName that contain UserName, passing IncludeUserNames on to
            // the service.
            UserGroupsResult result = new UserGroupsResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;
            // Starts as an empty array, so failed calls return an empty list rather than null.
            result.UserGroups = new UserGroupInfo[0];

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                ZallaLio.RemoteInterface.DataClasses.UserGroup[] foundUserGroups = RemoteWrapper.GetUserGroupsByUser(USER, DomainName, UserName, IncludeUserNames);
                // In an array of structs, ugis[i].field writes into the array element itself, so
                // no copy-back is needed. Two groups from the service give a two-element array in
                // the same order.
                UserGroupInfo[] ugis = new UserGroupInfo[foundUserGroups.Length];
                for (int i = 0; i < foundUserGroups.Length; i++)
                {
                    ugis[i].guid = foundUserGroups[i].Uid;
                    ugis[i].name = foundUserGroups[i].Name;
                    ugis[i].userNames = foundUserGroups[i].UserNames;
                }
                result.UserGroups = ugis;
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to retrieve the user groups containing user '" + UserName + "' in the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        /// <summary>
        /// Lists the domain's custom user groups.
        /// </summary>
        [WebMethod(Description="Get all user groups in the specified domain")]
        public UserGroupsResult GetUserGroupsByDomain(string AuthUserName, string AuthPassword, [WSDAttribute("Name of the domain")]string DomainName)
        {
            UserGroupsResult result = new UserGroupsResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;
            // Starts as an empty array, so failed calls return an empty list rather than null.
            result.UserGroups = new UserGroupInfo[0];

            //check authentication
            ZallaLio.RemoteInterface.DataClasses.UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (USER == ZallaLio.RemoteInterface.DataClasses.UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in";
                result.Result = false;
                return result;
            }

            if (!USER.SecurityFlags.IsSystemAdmin && (!USER.SecurityFlags.IsDomainAdmin || !USER.Domain.EqualsInvariant(DomainName)))
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // Only CustomUserGroups is read from the collection returned for the domain.
                ZallaLio.RemoteInterface.DataClasses.UserGroup[] foundUserGroups = RemoteWrapper.GetUserGroupCollection(USER, DomainName).CustomUserGroups;
                UserGroupInfo[] ugis = new UserGroupInfo[foundUserGroups.Length];
                for (int i = 0; i < foundUserGroups.Length; i++)
                {
                    ugis[i].guid = foundUserGroups[i].Uid;
                    ugis[i].name = foundUserGroups[i].Name;
                    ugis[i].userNames = foundUserGroups[i].UserNames;
                }
                result.UserGroups = ugis;
            }
            catch (Exception)
            {
                result.ResultCode = -2;
                result.Message = "Failed to retrieve the user groups for the domain '" + DomainName + "'";
                result.Result = false;
            }

            return result;
        }

        #endregion        
    }
}
