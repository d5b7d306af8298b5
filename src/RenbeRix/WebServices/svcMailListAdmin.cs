using System;
using System.Web;
using System.Web.Caching;
using System.Web.Services;
using RenbeRix.HelperClasses;
using System.Web.SessionState;
using System.Collections;
using System.ComponentModel;
using System.Security.Cryptography;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.WebServices
{
	/// <summary>
	/// This web service allows access to the ZallaLio mailing lists.
	/// </summary>
	public class svcMailListAdmin : System.Web.Services.WebService
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public svcMailListAdmin()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		
		#region Component Designer generated code
		//Required by the Web Services Designer 
		private System.ComponentModel.IContainer components = null;
			
		/// <summary>
		/// initializes the component
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Disposes of the component
		/// </summary>
		/// <param name="disposing">True if manual dispose</param>
		protected override void Dispose( bool disposing )
		{
			// components stays null because InitializeComponent adds nothing, so only the base
			// disposal normally runs.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion

        /// <summary>
        /// struct to hold the result of an operation
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// Is the result successfull
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result code to be used to determine why we did not succeed
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Result message to be displayed along with the failed code
            /// </summary>
            public string Message;
        }

        /// <summary>
        /// struct to hold the commandAddress value
        /// </summary>
        public struct ListCommandResult
        {
            /// <summary>
            /// Is the result successfull
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result code to be used to determine why we did not succeed
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Result message to be displayed along with the failed code
            /// </summary>
            public string Message;
            /// <summary>
            /// The command address that belongs to the selected domain
            /// </summary>
            public string commandAddress;
        }
		/// <summary>
		/// Sets the requested list settings
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The domain the list belongs to</param>
		/// <param name="ListName">The name of the list.</param>
        /// <param name="newSettings">An array of settings to be set.  The format is 'setting=value'</param>
		/// <returns></returns>
		[WebMethod(Description="Sets the requested settings for the specified list")]
        public GenericResult SetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] newSettings)
		{
			// The result starts as success with code 0, and each failure path overwrites all three
			// fields. The codes are -1 for login failure, -2 for an operation failure and -20 for
			// missing permission.
			GenericResult res = new GenericResult();
			res.Message = "";
			res.ResultCode = 0;
			res.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			// A failed login is signalled by the Empty value, not by null or an exception.
			// Permission checks happen only after a successful login.
			if (userData == UserData.Empty)
			{
				res.ResultCode = -1;
				res.Message = "Failed to log in.";
				res.Result = false;
			}
			else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
			{
                try
                {
                    // Any domain given in ListName is dropped and replaced by DomainName. This
                    // keeps the permission check and the list that is touched on the same domain.
                    string fullListName = ListName.Split('@')[0] + "@" + DomainName;
                    MailListBaseSettings mainListSettings = RemoteWrapper.GetMailListMainSettings(userData, fullListName);

                    // A null newSettings throws inside the outer try and is reported as code -2,
                    // with nothing saved.
                    foreach (string setting in newSettings)
                    {
                        // The split is limited to two parts, so a value may itself contain '='.
                        // For example, "password=a=b" sets the password to "a=b". Entries without
                        // '=' are ignored.
                        string[] temp = setting.Split("=".ToCharArray(), 2);
                        if (temp.Length == 2)
                        {
                            try
                            {
                                // Keys are trimmed and matched case-insensitively, and values are
                                // not trimmed. Unknown keys fall through silently, so a typo in a
                                // key gives no error.
                                switch (temp[0].Trim().ToLower())
                                {
                                    case "disabled":
                                        mainListSettings.disabled = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "moderator":
                                        mainListSettings.moderator = temp[1];
                                        break;
                                    case "password":
                                        mainListSettings.password = temp[1];
                                        break;
                                    case "requirepassword":
                                        mainListSettings.requirePassword = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "whocanpost":
                                        // Any value other than "anyone" or "subscribersonly",
                                        // including an empty one, sets posting to moderator only.
                                        switch (temp[1].ToLower())
                                        {
                                            case "anyone":
                                                mainListSettings.postingPermissions = MailListPostOptions.Anyone;
                                                break;
                                            case "subscribersonly":
                                                mainListSettings.postingPermissions = MailListPostOptions.SubscribersOnly;
                                                break;
                                            default:
                                                mainListSettings.postingPermissions = MailListPostOptions.ModeratorOnly;
                                                break;
                                        }
                                        break;
                                    case "subject":
                                        mainListSettings.subject = temp[1];
                                        break;
                                    case "prependsubject":
                                        mainListSettings.prependSubject = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "maxmessagesize":
                                        mainListSettings.maxMessageSize = Convert.ToInt32(temp[1]);
                                        break;
                                    case "maxrecipients":
                                        mainListSettings.recipientsPerMessage = Convert.ToInt32(temp[1]);
                                        break;
                                    case "replytolist":
                                        mainListSettings.replyToList = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "digestmode":
                                        mainListSettings.enableDigest = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "sendsubscribe":
                                        mainListSettings.sendSubscribeEmail = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "sendunsubscribe":
                                        mainListSettings.sendUnsubscribeEmail = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "allowunsubscribe":
                                        mainListSettings.allowUnsubscribeViaSubject = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "disablelistcommand":
                                        mainListSettings.disableListCommand = Convert.ToBoolean(temp[1]);
                                        break;
                                    case "disablesubscribecommand":
                                        mainListSettings.disableSubscriptions = Convert.ToBoolean(temp[1]);
                                        break;
                                }
                            }
                            catch { }
                        }
                    }

                    // All changes are saved in one write after every entry has been processed.
                    // Nothing is stored if reading the settings or this write fails. Settings not
                    // named in newSettings keep the values that were read.
                    RemoteWrapper.SetMailListMainSettings(userData, fullListName, mainListSettings);
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to set settings";
                    res.Result = false;
                }
			}
			else
			{
				res.ResultCode = -20;
				res.Message = "Invalid Permissions.";
				res.Result = false;
			}

			return res;
		}

        /// <summary>
        /// struct to hold the requested setting values
        /// </summary>
        public struct SettingsRequestResult
        {
            /// <summary>
            /// Is the result successfull
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result code to be used to determine why we did not succeed
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Result message to be displayed along with the failed code
            /// </summary>
            public string Message;
            /// <summary>
            /// Array with the requested values.  Will only contains values that exist in the supported settings.
            /// </summary>
            public string[] settingValues;
        }

        /// <summary>
        /// Gets the requested list settings
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The domain the list belongs to</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="requestedSettings">An array of settings to retrieve.</param>
        /// <returns></returns>
        [WebMethod(Description = "Gets the requested settings for the specified list")]
        public SettingsRequestResult GetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] requestedSettings)
        {
            // The result starts as success. Failures set code -1, -2 or -20 with a message.
            SettingsRequestResult res = new SettingsRequestResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;
            // The values are collected here so that a partial result built before a failure is
            // still returned with the error.
            ArrayList settingsList = new ArrayList();

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    string fullListName = ListName.Split('@')[0] + "@" + DomainName;
                    MailListBaseSettings mainListSettings = RemoteWrapper.GetMailListMainSettings(userData, fullListName);

                    // Each requested name produces at most one "name=value" entry, in request
                    // order. Unknown names are skipped, so the result may be shorter than the
                    // request, and repeated names repeat their entries.
                    foreach (string setting in requestedSettings)
                    {
                        try
                        {
                            // The key is trimmed and lowercased, but the output always uses the
                            // canonical lowercase key. For example, " Subject " comes back as
                            // "subject=...".
                            switch (setting.Trim().ToLower())
                            {
                                case "disabled":
                                    settingsList.Add(String.Format("disabled={0}", mainListSettings.disabled));
                                    break;
                                case "moderator":
                                    settingsList.Add(String.Format("moderator={0}", mainListSettings.moderator));
                                    break;
                                case "password":
                                    settingsList.Add(String.Format("password={0}", mainListSettings.password));
                                    break;
                                case "requirepassword":
                                    settingsList.Add(String.Format("requirepassword={0}", mainListSettings.requirePassword));
                                    break;
                                case "whocanpost":
                                    // The enum is formatted by its member name, such as
                                    // "SubscribersOnly". That name, lowercased, is accepted again
                                    // by SetRequestedListSettings, except that any unrecognised
                                    // value sets moderator only.
                                    settingsList.Add(String.Format("whocanpost={0}", mainListSettings.postingPermissions));
                                    break;
                                case "subject":
                                    settingsList.Add(String.Format("subject={0}", mainListSettings.subject));
                                    break;
                                case "prependsubject":
                                    settingsList.Add(String.Format("prependsubject={0}", mainListSettings.prependSubject));
                                    break;
                                case "maxmessagesize":
                                    settingsList.Add(String.Format("maxmessagesize={0}", mainListSettings.maxMessageSize));
                                    break;
                                case "maxrecipients":
                                    settingsList.Add(String.Format("maxrecipients={0}", mainListSettings.recipientsPerMessage));
                                    break;
                                case "replytolist":
                                    settingsList.Add(String.Format("replytolist={0}", mainListSettings.replyToList));
                                    break;
                                case "digestmode":
                                    settingsList.Add(String.Format("digestmode={0}", mainListSettings.enableDigest));
                                    break;
                                case "sendsubscribe":
                                    settingsList.Add(String.Format("sendsubscribe={0}", mainListSettings.sendSubscribeEmail));
                                    break;
                                case "sendunsubscribe":
                                    settingsList.Add(String.Format("sendunsubscribe={0}", mainListSettings.sendUnsubscribeEmail));
                                    break;
                                case "allowunsubscribe":
                                    settingsList.Add(String.Format("allowunsubscribe={0}", mainListSettings.allowUnsubscribeViaSubject));
                                    break;
                                case "disablelistcommand":
                                    settingsList.Add(String.Format("disablelistcommand={0}", mainListSettings.disableListCommand));
                                    break;
                                case "disablesubscribecommand":
                                    settingsList.Add(String.Format("disablesubscribecommand={0}", mainListSettings.disableSubscriptions));
                                    break;
                            }
                        }
                        catch { }
                    }
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to get settings";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            // This runs on every path, so settingValues is never null. After a login, permission
            // or read failure it is an empty array.
            res.settingValues = (string[])settingsList.ToArray(typeof(string));
            return res;
        }

        /// <summary>
        /// struct to hold the domain's mailing lists
        /// </summary>
        public struct MailingListResult
        {
            /// <summary>
            /// Is the result successfull
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result code to be used to determine why we did not succeed
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Result message to be displayed along with the failed code
            /// </summary>
            public string Message;
            /// <summary>
            /// Array of mailing lists
            /// </summary>
            public string[] listNames;
        }

        /// <summary>
        /// Returns the mailing lists of the given domain
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain to query.</param>
        /// <returns>Array of the mailing lists</returns>
        [WebMethod(Description = "Deletes all mailing lists that belong to the specified domain.")]
        public MailingListResult GetMailingListsByDomain(string AuthUserName, string AuthPassword, string DomainName)
        {
            MailingListResult res = new MailingListResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;
            // An empty array is set first so that callers get a non-null listNames even when
            // login, permission or retrieval fails.
            res.listNames = new string[0];

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    MailListListingItem[] lists = RemoteWrapper.GetMailListNames(userData, DomainName);
                    // Only the names are copied, in the order returned by GetMailListNames.
                    res.listNames = new string[lists.Length];

                    for (int i = 0; i < lists.Length; ++i)
                    {
                        res.listNames[i] = lists[i].name;
                    }
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = String.Format("Failed to retrieve the lists for '{0}'", DomainName);
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

		/// <summary>
		/// Deletes all the mailing lists of the given domain
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain to clear.</param>
		/// <returns></returns>
		[WebMethod(Description="Deletes all mailing lists that belong to the specified domain.")]
		public GenericResult DeleteAllLists(string AuthUserName, string AuthPassword, string DomainName)
		{
			GenericResult res = new GenericResult();
			res.Message = "";
			res.ResultCode = 0;
			res.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if (userData == UserData.Empty)
			{
				res.ResultCode = -1;
				res.Message = "Failed to log in.";
				res.Result = false;
			}
			else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
			{
                try
                {
                    // Lists are deleted one by one. If one deletion throws, the loop stops,
                    // earlier lists stay deleted, later ones remain, and the whole call reports
                    // code -2.
                    MailListListingItem[] list = RemoteWrapper.GetMailListNames(userData, DomainName);
                    foreach (MailListListingItem item in list)
                    {
                        // The stored name is reduced to its local part and rejoined with
                        // DomainName, the same way single-list calls build the full name.
                        RemoteWrapper.DeleteMailList(userData, item.name.Split('@')[0] + "@" + DomainName);
                    }
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to delete the lists";
                    res.Result = false;
                }
			}
			else
			{
				res.ResultCode = -20;
				res.Message = "Invalid Permissions.";
				res.Result = false;
			}

			return res;
		}

		/// <summary>
		/// Deletes the selected mailing lists of the given domain
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
		/// <param name="DomainName">The name of the domain</param>
		/// <param name="ListName">The name of the list to delete.</param>
		/// <returns></returns>
		[WebMethod(Description="Deletes a mailing list that belongs to the specified domain.")]
		public GenericResult DeleteList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
		{
			GenericResult res = new GenericResult();
			res.Message = "";
			res.ResultCode = 0;
			res.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if (userData == UserData.Empty)
			{
				res.ResultCode = -1;
				res.Message = "Failed to log in.";
				res.Result = false;
			}
			else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                // Any domain part of ListName is replaced by DomainName, so only lists of the
                // checked domain can be deleted.
                string fullListName = ListName.Split('@')[0] + "@" + DomainName;
                try
				{
					RemoteWrapper.DeleteMailList(userData, fullListName);
				}
				catch
				{
					res.ResultCode = -2;
					res.Message = "Failed to delete the list";
					res.Result = false;
				}
			}
			else
			{
				res.ResultCode = -20;
				res.Message = "Invalid Permissions.";
				res.Result = false;
			}

			return res;
		}

        /// <summary>
        /// Gets a command address of a domain
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain</param>
        /// <returns>Contains the command address.  If it's not blank, it's what is assigned</returns>
        [WebMethod(Description = "Gets the command list address for the specified domain")]
        public ListCommandResult GetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName)
        {
            ListCommandResult res = new ListCommandResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    // Reading the command address needs only domain-admin rights for the domain.
                    // Changing it needs system admin, as checked in SetListCommandAddress.
                    DomainSettingsData domainData = RemoteWrapper.GetDomainSettings(userData, DomainName);

                    // The address is passed through as stored. An empty value means no dedicated
                    // command address is assigned.
                    res.commandAddress = domainData.listCommandAddress;
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to get the list address";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

        /// <summary>
        /// Sets the command address for the given domain
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain</param>
        /// <param name="commandAddress">The email address that should process mailing list commands.  String.Empty will use any name@domain.com</param>
        /// <returns></returns>
        [WebMethod(Description = "Sets the command list address for the specified domain")]
        public GenericResult SetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName, string commandAddress)
        {
            GenericResult res = new GenericResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty)
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin)
            {
                try
                {
                    // Settings are read, modified and written back whole, so all other domain
                    // settings keep their current values.
                    DomainSettingsData domainData = RemoteWrapper.GetDomainSettings(userData, DomainName);

                    // An empty string is stored as given, which clears any assigned command
                    // address.
                    domainData.listCommandAddress = commandAddress;

                    RemoteWrapper.SetDomainSettings(userData, DomainName, domainData);
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to set the list address";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = -20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

		/// <summary>
		/// Adds a list to the specified domain
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain to add the list to</param>
		/// <param name="ListName">The listname may be just the name of the list or in list@domain.com format</param>
		/// <param name="Moderator">The email address of the moderator</param>
		/// <param name="Description">The description of the list</param>
		[WebMethod(Description="Adds a mailing list to the specified domain.")]
		public GenericResult AddList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Moderator, string Description)
		{
			GenericResult res = new GenericResult();
			res.Message = "";
			res.ResultCode = 0;
			res.Result = true;

			UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if (userData == UserData.Empty )
			{
				res.ResultCode = -1;
				res.Message = "Failed to log in.";
				res.Result = false;
			}
			else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
			{
                string fullListName = ListName.Split('@')[0] + "@" + DomainName;
				try
				{

					// ListName is passed through unchanged here, and the server is given
					// DomainName separately. It may be a bare name or in list@domain form.
					RemoteWrapper.AddMailList(userData, DomainName, ListName, Moderator, Description);
				}
				catch
				{
					res.ResultCode = -2;
					res.Message = "Failed to add the list";
					res.Result = false;
				}
			}
			else
			{
				res.ResultCode = -20;
				res.Message = "Invalid Permissions.";
				res.Result = false;
			}

			return res;
		}

		/// <summary>
		/// Adds a subscriber to the specified list
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to</param>
		/// <param name="ListName">The name of the list.</param>
		/// <param name="Subscriber">The email address of the Subscriber</param>
		/// <returns></returns>
		[WebMethod(Description="Adds a subscriber to the specified list.")]
		public GenericResult AddSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
		{
            // Normal and digest subscribers are kept in separate lists selected by ListTypes.
            // Adding to one does not touch the other.
            return AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.ListSubscribers);
		}

        /// <summary>
        /// Adds a digest subscriber to the specified list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the Subscriber</param>
        /// <returns></returns>
        [WebMethod(Description = "Adds a digest subscriber to the specified list.")]
        public GenericResult AddDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            // Digest subscribers go to the separate digest list, so one address may appear in both
            // lists.
            return AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Adds a subscriber to the specified list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the Subscriber</param>
        /// <param name="listType">The type of list.  Normal or Digest</param>
        /// <returns></returns>
        public GenericResult AddSubscriberToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, ListTypes listType)
        {
            // Codes are -1 for login failure, -2 for a thrown error and -3 when the subscriber
            // already exists. Permission failure uses code 20 in this method.
            GenericResult res = new GenericResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty )
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    string[] subs = RemoteWrapper.GetMailListSubscribers(userData, DomainName, ListName.Split('@')[0] + "@" + DomainName, listType);

                    foreach (string sub in subs)
                    {
                        // Duplicates are detected case-insensitively. The method returns before
                        // anything is written, so an existing subscriber leaves the stored list
                        // unchanged and reports code -3.
                        if (sub.ToLower() == Subscriber.ToLower())
                        {
                            res.ResultCode = -3;
                            res.Message = "Subscriber already exists";
                            res.Result = false;
                            return res;
                        }
                    }

                    // The list is rebuilt with one extra slot, and the new address is appended
                    // last. The order of the existing subscribers is kept.
                    string[] newList = new string[subs.Length + 1];

                    subs.CopyTo(newList, 0);
                    newList[subs.Length] = Subscriber;


                    // The full list replaces the stored one. If another caller changes the list
                    // between the read above and this write, that change is overwritten.
                    RemoteWrapper.SetMailListSubscribers(userData, ListName.Split('@')[0] + "@" + DomainName, newList, listType);

                    // "Success" is set only after the write returns. Earlier returns carry their
                    // own messages.
                    res.Message = "Success";
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to add the subscriber";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = 20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

		/// <summary>
		/// Removes a subscriber to the specified list
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to</param>
		/// <param name="ListName">The name of the list.</param>
		/// <param name="Subscriber">The email address of the Subscriber</param>
		/// <returns></returns>
		[WebMethod(Description="Removes a subscriber to the specified list.")]
		public GenericResult RemoveSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
		{
			// Removal affects only the normal subscriber list.
			return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.ListSubscribers);
		}

        /// <summary>
        /// Removes a digest subscriber to the specified list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain that the list belongs to</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the Subscriber</param>
        /// <returns></returns>
        [WebMethod(Description = "Removes a digest subscriber to the specified list.")]
        public GenericResult RemoveDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            // Removal affects only the digest subscriber list.
            return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Removes a subscriber from the specified list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the Subscriber</param>
        /// <param name="listType">The type of list.  Normal or Digest</param>
        /// <returns></returns>
        public GenericResult RemoveSubscriberFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, ListTypes listType)
        {
            // Codes are -1 for login failure, -2 for a thrown error, including an empty list, and
            // -3 when the subscriber is not found. Permission failure uses code 20 here.
            GenericResult res = new GenericResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty )
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    string[] subs = RemoteWrapper.GetMailListSubscribers(userData, DomainName, ListName.Split('@')[0] + "@" + DomainName, listType);
                    // The new array is sized one smaller than the current list because exactly one
                    // entry is expected to be removed. With an empty list the size is negative,
                    // which throws and is reported as code -2.
                    string[] newList = new string[subs.Length - 1];

                    int cnt = 0;
                    foreach (string sub in subs)
                    {
                        if (sub.ToLower() != Subscriber.ToLower())
                        {
                            //	this means the specified subscriber wasn't in the list
                            if (cnt == newList.Length)
                            {
                                res.ResultCode = -3;
                                res.Message = "Subscriber is not in this list";
                                res.Result = false;
                                return res;
                            }

                            newList[cnt++] = sub;
                        }
                    }

                    // The whole list is written back in one call, so the stored subscribers are
                    // replaced, not patched. A failure here leaves the previous list untouched.
                    RemoteWrapper.SetMailListSubscribers(userData, ListName.Split('@')[0] + "@" + DomainName, newList, listType);

                    res.Message = "Success";
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to remove the subscriber";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = 20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

        /// <summary>
        /// struct to hold the subscribers of a given list
        /// </summary>
        public struct SubscriberListResult
        {
            /// <summary>
            /// Is the result successfull
            /// </summary>
            public bool Result;
            /// <summary>
            /// Result code to be used to determine why we did not succeed
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// Result message to be displayed along with the failed code
            /// </summary>
            public string Message;
            /// <summary>
            /// Array of subscribers
            /// </summary>
            public string[] Subscribers;
        }
		/// <summary>
		/// Returns the subscribers for the given list
		/// </summary>
		/// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
		/// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
		/// <param name="ListName">The name of the list.</param>
		/// <returns>Array of the subscribers of the given list</returns>
		[WebMethod(Description="Returns the subscribers for the given list")]
		public SubscriberListResult GetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
		{
			// This returns only normal subscribers. Digest subscribers are fetched through
			// GetDigestSubscriberList.
			return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.ListSubscribers);
		}

        /// <summary>
        /// Returns the digest subscribers for the given list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <returns>Array of the subscribers of the given list</returns>
        [WebMethod(Description = "Returns the digest subscribers for the given list")]
        public SubscriberListResult GetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Returns the subscribers for the given list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="listType">The type of list.  Normal or Digest</param>
        /// <returns>Array of the subscribers of the given list and type</returns>
        public SubscriberListResult GetSubscriberListFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, ListTypes listType)
        {
            SubscriberListResult res = new SubscriberListResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty )
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    // The array is returned exactly as read, with no sorting or de-duplication. On
                    // failure Subscribers stays null.
                    res.Subscribers = RemoteWrapper.GetMailListSubscribers(userData, DomainName, ListName.Split('@')[0] + "@" + DomainName, listType);
                    res.Message = "Success";
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to get the subscriber list";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = 20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }

        /// <summary>
        /// Sets the subscribers for the given list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscribers">The email addresses of the subscribers</param>
        /// <returns></returns>
        [WebMethod(Description = "Sets the subscribers for the given list")]
        public GenericResult SetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            // This replaces the normal subscriber list only.
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Sets the digest subscribers for the given list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscribers">The email addresses of the digest subscribers</param>
        /// <returns></returns>
        [WebMethod(Description = "Sets the digest subscribers for the given list")]
        public GenericResult SetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            // This replaces the digest subscriber list only.
            return SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Sets the subscribers for the given list
        /// </summary>
        /// <param name="AuthUserName">The username that will be authenticated to do this operation</param>
        /// <param name="AuthPassword">The password corresponding to the username</param>
        /// <param name="DomainName">The name of the domain the list belongs to.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscribers">The email addresses of the subscribers</param>
        /// <param name="listType">The type of list.  Normal or Digest</param>
        /// <returns></returns>
        public GenericResult SetSubscriberListToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers, ListTypes listType)
        {
            // This shares the same result codes as the other subscriber methods, with 20 for a
            // permission failure.
            GenericResult res = new GenericResult();
            res.Message = "";
            res.ResultCode = 0;
            res.Result = true;

            UserData userData = RemoteWrapper.Login(AuthUserName, AuthPassword);

            if (userData == UserData.Empty )
            {
                res.ResultCode = -1;
                res.Message = "Failed to log in.";
                res.Result = false;
            }
            else if (userData.securityFlags.IsSystemAdmin || (userData.securityFlags.IsDomainAdmin && userData.domain.ToLower() == DomainName.ToLower()))
            {
                try
                {
                    // The given array replaces the whole stored list without duplicate or format
                    // checks. Passing an empty array clears all subscribers of this type.
                    RemoteWrapper.SetMailListSubscribers(userData, ListName.Split('@')[0] + "@" + DomainName, Subscribers, listType);
                    res.Message = "Success";
                }
                catch
                {
                    res.ResultCode = -2;
                    res.Message = "Failed to set the subscriber list";
                    res.Result = false;
                }
            }
            else
            {
                res.ResultCode = 20;
                res.Message = "Invalid Permissions.";
                res.Result = false;
            }

            return res;
        }
	}
}
