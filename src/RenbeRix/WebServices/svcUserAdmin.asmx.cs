/*
 * Exposes mail-server user administration as ASMX web methods. It covers creating, updating,
 * reading and deleting users, their forwarding, auto-response and mail settings, usage statistics,
 * and user groups. Most methods follow one pattern: fill a result struct with success defaults,
 * log in with the caller's credentials through RemoteWrapper, and check that the caller is a
 * system admin or belongs to the target domain. They then make the remote call inside a try block
 * that turns exceptions into negative result codes. Every web method logs in again on each
 * request, and the class keeps no per-user state in fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using EvbeDex.ZallaLio.Remoting;
using System.Web.Services;
using RenbeRix.HelperClasses;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using DeleteOptionType = ZallaLio.Config.DeleteOptionType;

namespace RenbeRix.WebServices
{
	/// <summary>
	/// Each public web method takes the caller's credentials as plain parameters. Result codes
	/// shared across methods are 0 for success, -1 for login failed, -2 for remote call failed, -3
	/// for an invalid address or name, -4 for the domain user limit, -5 for the server user limit,
	/// -6 for a name in use and -20 when the caller lacks rights for the domain.
	/// </summary>
	public class svcUserAdmin : System.Web.Services.WebService
	{
		#region Objects

		/// <summary>
		/// Result is false whenever ResultCode is set to a negative value. Message stays empty on
		/// success and holds a readable explanation otherwise.
		/// </summary>
		public struct GenericResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
		}

		/// <summary>
		/// Returned only by LoginValidated, which leaves ResultCode at 0 and Message empty and
		/// reports the outcome solely through LoginValidated.
		/// </summary>
		public struct LoginResult
		{
			public bool LoginValidated;
			public int ResultCode;
			public string Message;
		}

		public struct SettingsRequestResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			/// <summary>
			/// Each entry is a lowercase key, an equals sign and the value's string form, for
			/// example "composerows=20".
			/// </summary>
			public string[] settingValues;
		}

		public struct StatInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public long MessagesReceived;
			public long MessagesSent;
			public long BytesReceived;
			public long BytesSent;
			/// <summary>
			/// Copied from the Size field of the statistics returned for the requested period.
			/// </summary>
			public long BytesSize;
		}

		public struct UserForwardingInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public bool DeleteOnForward;
			/// <summary>
			/// Holds only the first entry of the mailbox forward list, or an empty string when that
			/// list is empty.
			/// </summary>
			public string ForwardingAddress;
		}

		/// <summary>
		/// Built from a stored user by splitting its single full-name string at the last space.
		/// Password carries the stored password as read from the server.
		/// </summary>
		public struct UserInfo
		{
			public string UserName;
			public string Password;
			public string FirstName;
			public string LastName;
			public bool IsSystemAdmin;
			public bool IsDomainAdmin;
		}
		
		public struct UserInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public UserInfo UserInfo;
		}

		public struct UserInfoListResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			/// <summary>
			/// Left null, not an empty array, when the domain has no users.
			/// </summary>
			public UserInfo[] Users;
		}

		public struct UserAutoResponseResult 
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public bool Enabled;
			public string Subject;
			public string Body;
		}

		/// <summary>
		/// Flattened copy of a server-side UserGroup for web clients. userNames refers to the same
		/// array as the source group's member list, since array assignment copies the reference.
		/// </summary>
		public struct UserGroupInfo
		{
			public string guid;
			public string name;
			public string[] userNames;
		}

		public struct UserGroupInfoResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public UserGroupInfo UserGroup;
		}

		public struct UserGroupsResult
		{
			public bool Result;
			public int ResultCode;
			public string Message;
			public UserGroupInfo[] UserGroups;
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Never assigned anything but null in this class, so Dispose only forwards to the base
		/// class in practice.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public svcUserAdmin()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Empty; the constructor calls it, but no components are set up.
		/// </summary>
		private void InitializeComponent()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Web Methods

		/// <summary>
		/// Validates the address before logging in, so a malformed name is rejected with -3 without
		/// contacting the server. The new user gets non-system-admin flags, the given domain-admin
		/// flag, a mailbox size argument of 100, and UserServicePermissions.All combined with
		/// ActiveSync.
		/// </summary>
		[WebMethod(Description="Creates a new user and adds them to the specified domain")]
		public GenericResult AddUser(string AuthUserName, string AuthPassword, string NewUsername, string NewPassword, string DomainName, string FirstName, string LastName, bool IsDomainAdmin)
		{
			NewUsername = NewUsername.Split('@')[0];

			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;

			// Checks the combined address with the library parser before any login, so a malformed
			// address returns -3 even when the credentials are also wrong.
			if(EvbeDex.Common.Parser.VerifyEmail(NewUsername + "@" + DomainName) == false)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid username and/or domain name";
				Result.Result = false;
				return Result;
			}
			
			// A return equal to UserData.Empty is the only failed-login signal checked. The
			// returned UserData identifies the caller in every later remote call of this method.
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			// Rights rule used by the admin methods below: system admins may act on any domain,
			// other callers only on their own. The comparison is case-insensitive, so
			// "Example.com" matches "example.com". A null DomainName throws here, outside the try
			// block.
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
				
			try
			{
				// The first argument is false, so a user created here never receives system-admin
				// rights, whoever the caller is.
				SecurityFlagsData sf = new SecurityFlagsData(false,IsDomainAdmin);
				// The full name is first and last name joined by a space and trimmed, so an empty
				// LastName gives "Ann" rather than "Ann ".
				UserData newUser = new UserData(sf,(FirstName + " " + LastName).Trim(), NewUsername, DomainName, NewPassword, 100, UserServicePermissions.All | UserServicePermissions.ActiveSync);
				RemoteWrapper.AddUser(d, newUser.domain, newUser);
			}
			catch(ZallaLio.Config.Exceptions.DomainLimitExceededException)
			{
				Result.ResultCode = -4;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the domain has been reached.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(ZallaLio.Config.Exceptions.SystemLimitExceededException)
			{
				Result.ResultCode = -5;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the server has been reached.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(EvbeDex.ZallaLio.MailStore.NameInUseException)
			{
				Result.ResultCode = -6;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is already being used.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to add the user '"+NewUsername+"@"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Same flow and result codes as AddUser. The only difference is that the caller's
		/// maxMailboxSize replaces the fixed 100 and is passed through without a range check.
		/// </summary>
		[WebMethod(Description="Creates a new user and adds them to the specified domain")]
		public GenericResult AddUser2(string AuthUserName, string AuthPassword, string NewUsername, string NewPassword, string DomainName, string FirstName, string LastName, bool IsDomainAdmin, int maxMailboxSize)
		{
			NewUsername = NewUsername.Split('@')[0];

			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;

			if(EvbeDex.Common.Parser.VerifyEmail(NewUsername + "@" + DomainName) == false)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid username and/or domain name";
				Result.Result = false;
				return Result;
			}
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
				
			try
			{
				SecurityFlagsData sf = new SecurityFlagsData(false,IsDomainAdmin);
				UserData newUser = new UserData(sf,(FirstName + " " + LastName).Trim(), NewUsername, DomainName, NewPassword, maxMailboxSize, UserServicePermissions.All | UserServicePermissions.ActiveSync);
				RemoteWrapper.AddUser(d, newUser.domain, newUser);
			}
			catch(ZallaLio.Config.Exceptions.DomainLimitExceededException)
			{
				Result.ResultCode = -4;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the domain has been reached.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(ZallaLio.Config.Exceptions.SystemLimitExceededException)
			{
				Result.ResultCode = -5;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. The maximum number of users for the server has been reached.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(EvbeDex.ZallaLio.MailStore.NameInUseException)
			{
				Result.ResultCode = -6;
				Result.Message = string.Format("Failed to add the user '{0}@{1}'. That name is already being used.", NewUsername, DomainName);
				Result.Result = false;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to add the user '"+NewUsername+"@"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Unlike the admin methods, a wrong password is not an error code here. Result becomes
		/// false while ResultCode stays 0, and only an exception from the login call yields -2.
		/// </summary>
		[WebMethod(Description="Returns a true ResultCode if the user name, domain name, and password match")]
		public GenericResult AuthenticateUser(string UserName, string DomainName, string Password)
		{
			UserName = UserName.Split('@')[0]+"@"+DomainName;

			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;


			try
			{
				UserData d = RemoteWrapper.Login(UserName, Password);
				if(d==UserData.Empty)
					Result.Result = false;
			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to contact the ZallaLio service.";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Rewrites the name, password and domain-admin flag of an existing user in a
		/// read-modify-write cycle. The password is set to NewPassword on every call, so a caller
		/// who wants to keep it must send the current one.
		/// </summary>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult UpdateUser(string AuthUserName, string AuthPassword, string EmailAddress, string NewPassword, string NewFirstName, string NewLastName, bool IsDomainAdmin)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			// This check must stay before the Split below, which reads index 1 and would throw
			// outside any try block if the address had no '@'.
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}

			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}

			try
			{
				// Fetching the stored user first keeps fields this method does not set, such as
				// the mailbox size, at their current values when the record is sent back.
				UserData existingUser = RemoteWrapper.GetUser(d, EmailAddress);
				existingUser.fullName = (NewFirstName + " " + NewLastName).Trim();
				existingUser.password = NewPassword;
				// Keeps the stored system-admin flag and replaces only the domain-admin flag, so
				// this method neither grants nor revokes system-admin rights.
				existingUser.securityFlags = new SecurityFlagsData(existingUser.securityFlags.IsSystemAdmin, IsDomainAdmin);
				
				// Keys the update by the stored user's EmailAddress rather than by the string the
				// caller passed.
				RemoteWrapper.UpdateUser(d, existingUser.EmailAddress, existingUser);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Identical to UpdateUser, except that maxMailboxSize is also overwritten on the fetched
		/// user before it is sent back.
		/// </summary>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult UpdateUser2(string AuthUserName, string AuthPassword, string EmailAddress, string NewPassword, string NewFirstName, string NewLastName, bool IsDomainAdmin, int maxMailboxSize)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}

			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}

			try
			{
				UserData existingUser = RemoteWrapper.GetUser(d, EmailAddress);
				existingUser.fullName = (NewFirstName + " " + NewLastName).Trim();
				existingUser.password = NewPassword;
				existingUser.maxMailboxSize = maxMailboxSize;
				existingUser.securityFlags = new SecurityFlagsData(existingUser.securityFlags.IsSystemAdmin, IsDomainAdmin);
				
				RemoteWrapper.UpdateUser(d, existingUser.EmailAddress, existingUser);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Builds a new forward list instead of reading the current one. The stored list is
		/// therefore replaced with at most one address, taken from ForwardingAddress.
		/// </summary>
		[WebMethod(Description="Updates the specified user's forwarding settings")]
		public GenericResult UpdateUserForwardingInfo(string AuthUserName, string AuthPassword,string EmailAddress, bool DeleteOnForward, string ForwardingAddress)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}

			try
			{
				MailboxForwardList m = new MailboxForwardList(new string[0]);
				// A blank or whitespace-only address leaves the list empty, which clears
				// forwarding, while a non-blank one is stored untrimmed. A null address throws
				// here and is reported as -2.
				if(ForwardingAddress.Trim().Length > 0)
					m.ForwardList = new string[]{ForwardingAddress};
				m.DeleteOnForward = DeleteOnForward;
				
				RemoteWrapper.SetMailboxForwardList(d, EmailAddress, m);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Sends a newly built auto-responder carrying the given enabled flag, subject and body.
		/// The fourth constructor argument is always false.
		/// </summary>
		[WebMethod(Description="Updates the specified user's auto response settings")]
		public GenericResult UpdateUserAutoResponseInfo(string AuthUserName, string AuthPassword,string EmailAddress, bool Enabled, string Subject, string Body) 
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}

			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}

			try
			{
				ZallaLio.Config.UserSettings.AutoResponder m = new ZallaLio.Config.UserSettings.AutoResponder(Enabled, Subject, Body, false);
				RemoteWrapper.SetUsersAutoResponseSettings(d, EmailAddress, m);
			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		[WebMethod(Description="Deletes the specified user from the specified domain")]
		public GenericResult DeleteUser(string AuthUserName, string AuthPassword, string Username, string DomainName)
		{
			Username = Username.Split('@')[0];
			
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				RemoteWrapper.DeleteUser(d, DomainName, Username);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to delete the user '"+Username+"@"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Returns the stored user's address, both admin flags and password, plus a first/last name
		/// pair split from the single full-name string.
		/// </summary>
		[WebMethod(Description="Returns attributes of the specified user")]
		public UserInfoResult GetUser(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserInfoResult Result = new UserInfoResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			

			try
			{
				UserData existingUser = RemoteWrapper.GetUser(d, EmailAddress);

				UserInfo returnUser = new UserInfo();
				// Splits at the last space of the trimmed name. "Mary Ann Smith" gives lastIndex
				// 8, FirstName "Mary Ann" and LastName "Smith". "Cher" has no space, so FirstName
				// is "Cher" and LastName is empty.
				int lastIndex = existingUser.fullName.Trim().LastIndexOf(" ");
				if(lastIndex == -1)
				{
					// Uses the untrimmed name here, so surrounding spaces survive when the name
					// has no inner space: " Cher " stays " Cher ".
					returnUser.FirstName = existingUser.fullName;
					returnUser.LastName = "";
				}
				else
				{
					// Both substrings come from the trimmed name because lastIndex was measured on
					// it; the untrimmed string would shift the positions.
					returnUser.FirstName = existingUser.fullName.Trim().Substring(0, lastIndex);
					returnUser.LastName = existingUser.fullName.Trim().Substring(lastIndex+1);
				}
				returnUser.IsDomainAdmin = existingUser.securityFlags.IsDomainAdmin;
				returnUser.IsSystemAdmin = existingUser.securityFlags.IsSystemAdmin;
				returnUser.Password = existingUser.password;
				returnUser.UserName = existingUser.EmailAddress;

				Result.UserInfo = returnUser;
			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get the user '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Answers a list of setting names with "name=value" strings. It reads the user record and
		/// mail settings once, and reads the forward list again for each forward-related key.
		/// </summary>
		[WebMethod(Description="Gets the specified user's settings")]
		public SettingsRequestResult GetRequestedUserSettings(string AuthUserName, string AuthPassword,string EmailAddress, string[] requestedSettings)
		{
			SettingsRequestResult Result = new SettingsRequestResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			// Starts as an empty array and is overwritten after the try block, so even a failed
			// call returns whatever values were collected before the failure.
			Result.settingValues = new string[0];

			System.Collections.ArrayList resultSettings = new System.Collections.ArrayList();

			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserData user = RemoteWrapper.GetUser(d, EmailAddress);
				UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(d, user.EmailAddress);
				// A null request array throws here and is reported as -2 with an empty
				// settingValues.
				foreach(string requestedSetting in requestedSettings)
				{
					// The inner try means a key whose value cannot be read is silently dropped
					// while the remaining keys are still processed.
					try
					{
						// Keys match after trimming and lowercasing, so " MaxSize " selects
						// maxsize. Unknown keys add nothing and duplicates add duplicates, so
						// ["MaxSize","bogus","fullname"] returns two entries in request order.
						switch(requestedSetting.Trim().ToLower())
						{
							case "allowforeigncharactersets":
								resultSettings.Add( "allowforeigncharactersets" + "=" + settings.allowForeignCharacterSets.ToString());
								break;
							case "autopurgeondelete":
								resultSettings.Add( "autopurgeondelete" + "=" + settings.autoPurgeOnDelete.ToString());
								break;
							case "composemethod":
								resultSettings.Add( "composemethod" + "=" + settings.composeMethod);
								break;
							case "composerows":
								resultSettings.Add( "composerows" + "=" + settings.composeRows.ToString());
								break;
							case "deleteoption":
								resultSettings.Add( "deleteoption" + "=" + settings.deleteOption.ToString());
								break;
							case "dictionarylanguage":
								resultSettings.Add( "dictionarylanguage" + "=" + settings.dictionaryLanguage);
								break;
							case "embedreplies":
								resultSettings.Add( "embedreplies" + "=" + settings.embedReplies.ToString());
								break;
							case "enableanimations":
								resultSettings.Add( "enableanimations" + "=" + settings.enableAnimations.ToString());
								break;
							case "foldersortby":
								resultSettings.Add( "foldersortby" + "=" + settings.folderSortBy);
								break;
							case "foldersortdescending":
								resultSettings.Add( "foldersortdescending" + "=" + settings.folderSortDescending.ToString());
								break;
							case "forwardas":
								resultSettings.Add( "forwardas" + "=" + settings.forwardAs);
								break;
							case "headerdisplay":
								resultSettings.Add( "headerdisplay" + "=" + settings.headerDisplay);
								break;
							case "hidedeleteditems":
								resultSettings.Add( "hidedeleteditems" + "=" + settings.hideDeletedItems.ToString());
								break;
							case "hidefromgal":
								// The hidefromgal key reads the HideFromLdap flag of the user's
								// contact info.
								resultSettings.Add( "hidefromgal" + "=" + settings.UserContactInfo.HideFromLdap.ToString());
								break;
							case "isenabled":
								resultSettings.Add( "isenabled" + "=" + settings.isEnabled.ToString());
								break;
							case "maxsize":
								resultSettings.Add( "maxsize" + "=" + settings.maxSize.ToString());
								break;
							case "messagesperpage":
								resultSettings.Add( "messagesperpage" + "=" + settings.messagesPerPage.ToString());
								break;
							case "replymessageindicator":
								resultSettings.Add( "replymessageindicator" + "=" + settings.replyMessageIndicator);
								break;
							case "replytoaddress":
								resultSettings.Add( "replytoaddress" + "=" + settings.replyToAddress);
								break;
							case "savecopyassent":
								resultSettings.Add( "savecopyassent" + "=" + settings.saveCopyAsSent.ToString());
								break;
							case "signature":
								resultSettings.Add( "signature" + "=" + settings.signature);
								break;
							case "sortby":
								resultSettings.Add( "sortby" + "=" + settings.sortBy);
								break;
							case "sortdescending":
								resultSettings.Add( "sortdescending" + "=" + settings.sortDescending.ToString());
								break;
							case "spamcheckoverrideactive":
								resultSettings.Add( "spamcheckoverrideactive" + "=" + settings.spamCheckOverrideActive.ToString());
								break;
							case "textencoding":
								resultSettings.Add( "textencoding" + "=" + settings.textEncoding.ToString());
								break;
							case "viewmessagesas":
								resultSettings.Add( "viewmessagesas" + "=" + settings.viewMessagesAs);
								break;
							case "password":
								resultSettings.Add( "password" + "=" + user.password);
								break;
							case "passwordlocked":
								resultSettings.Add( "passwordlocked" + "=" + user.passwordLocked.ToString());
								break;
							case "fullname":
								resultSettings.Add( "fullname" + "=" + user.fullName);
								break;
							case "isdomainadmin":
								resultSettings.Add( "isdomainadmin" + "=" + user.securityFlags.IsDomainAdmin.ToString());
								break;
							case "spamforwardoption":
								// Each forward-related key calls GetMailboxForwardList on its own,
								// using EmailAddress as passed rather than the stored address.
								MailboxForwardList mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
								resultSettings.Add( "spamforwardoption" + "=" + mfl.spamForwardOption);
								break;
							case "forwardaddress":
								mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
								string forwardAddress = "";

								// Only the first forward address is reported; an empty list gives
								// "forwardaddress=".
								if(mfl.ForwardList.Length > 0)
									forwardAddress = mfl.ForwardList[0];
								resultSettings.Add( "forwardaddress" + "=" + forwardAddress);
								break;
							case "deleteonforward":
								mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
								resultSettings.Add( "deleteonforward" + "=" + mfl.DeleteOnForward.ToString() );
								break;
						}
					}
					catch{}
				}
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get settings for '"+EmailAddress+"'";
				Result.Result = false;
			}
			
			// Passing typeof(string) makes ToArray build a string[] that the cast accepts; the
			// parameterless overload would return object[].
			Result.settingValues =(string[])(resultSettings.ToArray(typeof(string)));
			return Result;
		}

		/// <summary>
		/// Applies "name=value" strings. Mail-setting keys change a local copy that is saved once
		/// at the end. Password, passwordlocked, fullname, isdomainadmin and forward keys are
		/// written to the server immediately as each entry is handled.
		/// </summary>
		[WebMethod(Description="Updates the specified user's settings")]
		public GenericResult SetRequestedUserSettings(string AuthUserName, string AuthPassword,string EmailAddress, string[] newSettings)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;

			MailboxForwardList mfl;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			try
			{
				UserData user = RemoteWrapper.GetUser(d, EmailAddress);
				UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(d, user.EmailAddress);
				char[] sep = new char[]{'='};
				string[] keyValue;
				foreach(string requestedSetting in newSettings)
				{
					// Splits at the first '=' only, so "signature=a=b" sets the signature to
					// "a=b". Entries without '=' yield one part and are skipped by the length
					// check.
					keyValue = requestedSetting.Split(sep,2);
					
					if(keyValue.Length == 2)
					{
						try
						{
							// A value that fails to convert, such as "maxsize=abc" or
							// "isenabled=1" (Convert.ToBoolean accepts only true/false text),
							// throws inside the inner try. That entry is then ignored without
							// changing the result code.
							switch(keyValue[0].Trim().ToLower())
							{
								case "allowforeigncharactersets":
									settings.allowForeignCharacterSets = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "autopurgeondelete":
									settings.autoPurgeOnDelete = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "composemethod":
									settings.composeMethod = keyValue[1].Trim();
									break;
								case "composerows":
									settings.composeRows = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "deleteoption":
									// The true third argument makes the enum name match
									// case-insensitively; an unknown name throws and the entry is
									// skipped.
									settings.deleteOption = (DeleteOptionType)Enum.Parse(typeof(DeleteOptionType), keyValue[1].Trim(),true);
									break;
								case "dictionarylanguage":
									settings.dictionaryLanguage = keyValue[1].Trim();
									break;
								case "embedreplies":
									settings.embedReplies = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "enableanimations":
									settings.enableAnimations = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "foldersortby":
									settings.folderSortBy = keyValue[1].Trim();
									break;
								case "foldersortdescending":
									settings.folderSortDescending = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "forwardas":
									settings.forwardAs = keyValue[1].Trim();
									break;
								case "headerdisplay":
									settings.headerDisplay = keyValue[1].Trim();
									break;
								case "hidedeleteditems":
									settings.hideDeletedItems = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "hidefromgal":
									settings.UserContactInfo.HideFromLdap = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "isenabled":
									settings.isEnabled = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "maxsize":
									settings.maxSize = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "messagesperpage":
									settings.messagesPerPage = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "replymessageindicator":
									settings.replyMessageIndicator = keyValue[1].Trim();
									break;
								case "replytoaddress":
									settings.replyToAddress = keyValue[1].Trim();
									break;
								case "savecopyassent":
									settings.saveCopyAsSent = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "signature":
									settings.signature = keyValue[1].Trim();
									break;
								case "sortby":
									settings.sortBy = keyValue[1].Trim();
									break;
								case "sortdescending":
									settings.sortDescending = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "spamcheckoverrideactive":
									settings.spamCheckOverrideActive = Convert.ToBoolean(keyValue[1].Trim());
									break;
								case "textencoding":
									settings.textEncoding = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "viewmessagesas":
									settings.viewMessagesAs = keyValue[1].Trim();
									break;
								case "password":
									// The local user copy is updated too, so later password,
									// passwordlocked or fullname entries in the same call resend
									// the new value instead of the one fetched at the start.
									user.password = keyValue[1].Trim();
									RemoteWrapper.UpdateUser(d, EmailAddress, user.fullName, keyValue[1].Trim(), user.passwordLocked);
									break;
								case "passwordlocked":
									bool passwordLocked = Convert.ToBoolean(keyValue[1]);
									user.passwordLocked = passwordLocked;
									RemoteWrapper.UpdateUser(d, EmailAddress, user.fullName, user.password, passwordLocked);
									break;
								case "fullname":
									// The full name is stored exactly as sent, without trimming,
									// unlike most values here.
									user.fullName = keyValue[1];
									RemoteWrapper.UpdateUser(d, EmailAddress, keyValue[1], user.password, user.passwordLocked);
									break;
								case "isdomainadmin":
									// Replaces the whole security flag set with one of two presets
									// rather than toggling a single flag.
									if(Convert.ToBoolean(keyValue[1].Trim()))
										RemoteWrapper.SetSecurityLevel(d, EmailAddress, SecurityFlagsData.BasicDomainAdmin);
									else
										RemoteWrapper.SetSecurityLevel(d, EmailAddress, SecurityFlagsData.BasicUser);
									break;
								case "spamforwardoption":
									// Each forward key does its own fetch, change and save, so
									// several forward keys in one call each start from the
									// previous key's write.
									mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
									mfl.spamForwardOption = keyValue[1].Trim();
									RemoteWrapper.SetMailboxForwardList(d, EmailAddress, mfl);
									break;
								case "forwardaddress":
									mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
									// Replaces the list with exactly one trimmed address, so
									// "forwardaddress=" stores a one-element list holding an empty
									// string.
									mfl.ForwardList = new string[] {keyValue[1].Trim()};
									RemoteWrapper.SetMailboxForwardList(d, EmailAddress, mfl);
									break;
								case "deleteonforward":
									mfl = RemoteWrapper.GetMailboxForwardList(d, EmailAddress);
									mfl.DeleteOnForward = Convert.ToBoolean(keyValue[1].Trim());
									RemoteWrapper.SetMailboxForwardList(d, EmailAddress, mfl);
									break;
							}
						}
						catch {}
					}

				}

				// Saves all accumulated mail-setting changes in one call. If this fails the result
				// is -2, but writes already made for user-level and forward keys remain.
				RemoteWrapper.SetUsersMailSettings(d, EmailAddress, settings);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update '"+EmailAddress+"'";
				Result.Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Reads through GetForwardList, a different wrapper call from the GetMailboxForwardList
		/// used by the settings methods. It reports DeleteOnForward and only the first address.
		/// </summary>
		[WebMethod(Description="Returns the forwarding info of the specified user")]
		public UserForwardingInfoResult GetUserForwardingInfo(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserForwardingInfoResult Result = new UserForwardingInfoResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				MailboxForwardList mfl = RemoteWrapper.GetForwardList(d, EmailAddress);
				Result.DeleteOnForward = mfl.DeleteOnForward;
				if(mfl.ForwardList.Length == 0)
					Result.ForwardingAddress = String.Empty;
				else
					Result.ForwardingAddress = mfl.ForwardList[0];
			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get the user forwarding info for '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Copies the enabled flag, subject and body of the stored auto-responder. On any failure
		/// those fields keep their defaults of false and null.
		/// </summary>
		[WebMethod(Description="Returns the forwarding info of the specified user")]
		public UserAutoResponseResult GetUserAutoResponseInfo(string AuthUserName, string AuthPassword, string EmailAddress)
		{
			UserAutoResponseResult Result = new UserAutoResponseResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				ZallaLio.Config.UserSettings.AutoResponder ard = RemoteWrapper.GetUsersAutoResponseSettings(d, EmailAddress);
				Result.Enabled = ard.Enabled;
				Result.Subject = ard.Subject;
				Result.Body = ard.Body;
			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get the auto response settings for '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Converts every user of the domain with the same last-space name split as GetUser, in the
		/// order the wrapper returns them.
		/// </summary>
		[WebMethod(Description="Returns attributes of each user in the specified domain")]
		public UserInfoListResult GetUsers(string AuthUserName, string AuthPassword, string DomainName)
		{
			UserInfoListResult Result = new UserInfoListResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserData[] existingUsers = RemoteWrapper.ListUsers(d, DomainName);
				
				// When the domain has no users this block is skipped, which leaves Users null
				// while Result stays true.
				if(existingUsers.Length > 0)
				{
					System.Collections.ArrayList returnArray = new System.Collections.ArrayList(existingUsers.Length);
				
					UserInfo returnUser;
					for(int i = 0; i < existingUsers.Length; i++)
					{
						returnUser = new UserInfo();
						int lastIndex = existingUsers[i].fullName.Trim().LastIndexOf(" ");
						if(lastIndex == -1)
						{
							returnUser.FirstName = existingUsers[i].fullName;
							returnUser.LastName = "";
						}
						else
						{
							returnUser.FirstName = existingUsers[i].fullName.Trim().Substring(0, lastIndex);
							returnUser.LastName = existingUsers[i].fullName.Trim().Substring(lastIndex+1);
						}
						returnUser.IsDomainAdmin = existingUsers[i].securityFlags.IsDomainAdmin;
						returnUser.IsSystemAdmin = existingUsers[i].securityFlags.IsSystemAdmin;
						returnUser.Password = existingUsers[i].password;
						returnUser.UserName = existingUsers[i].EmailAddress;

						returnArray.Add(returnUser);
					}

					// returnArray[0] always exists here because the block runs only for a
					// non-empty list. Its runtime type, UserInfo, makes ToArray build a UserInfo[]
					// for the cast.
					Result.Users = (UserInfo[])returnArray.ToArray(returnArray[0].GetType());
				}

			}
			catch
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get the users for "+DomainName;
				Result.Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Has no try block, so an exception from the login call reaches the web service
		/// infrastructure instead of becoming a result code. Username is used exactly as given.
		/// </summary>
		[WebMethod(Description="Returns a LoginResult object with the LoginValidated field set to True if the specified username matches the specified password")]
		public LoginResult LoginValidated(string Username, string Password)
		{
			LoginResult Result = new LoginResult();
			Result.Message = "";
			Result.ResultCode = 0;

			UserData d = RemoteWrapper.Login(Username, Password);
			if(d == UserData.Empty)
				Result.LoginValidated = false;
			else
				Result.LoginValidated = true;
			return Result;
		}

		[WebMethod(Description="Returns statistics of the specified user for the specified time period")]
		public StatInfoResult GetUserStats(string AuthUserName, string AuthPassword, string EmailAddress, DateTime Start, DateTime End)
		{
			StatInfoResult Result = new StatInfoResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(EmailAddress.IndexOf('@') == -1)
			{
				Result.ResultCode = -3;
				Result.Message = "Invalid Email Address";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != EmailAddress.Split(new char[]{'@'},2)[1].ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			

			try
			{
				// Passes the time range unchanged and copies five counters; on failure all
				// counters stay at 0.
				StatisticData existingStats = RemoteWrapper.StatSearch(d, EmailAddress, Start, End);
				Result.BytesReceived = existingStats.BytesReceived;
				Result.BytesSent = existingStats.BytesSent;
				Result.MessagesReceived = existingStats.MessagesReceived;
				Result.MessagesSent = existingStats.MessagesSent;
				Result.BytesSize = existingStats.Size;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to get stats for '"+EmailAddress+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Creates the group with an empty id string and the given member names. A duplicate group
		/// name maps to -6, the same code used for a duplicate user in AddUser.
		/// </summary>
		[WebMethod(Description="Creates a new user group adds it to the specified domain")]
		public GenericResult AddUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupName, string[] UserNames)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserGroup newGroup = new UserGroup("", UserGroupName, UserNames, false);
				RemoteWrapper.AddUserGroup(d, DomainName, newGroup);
			}
			catch(EvbeDex.ZallaLio.MailStore.NameInUseException)
			{
				Result.ResultCode = -6;
				Result.Message = string.Format("Failed to add the user group '{0}' to the domain '{1}'. That name is already being used.", UserGroupName, DomainName);
				Result.Result = false;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to add the user group '"+UserGroupName+"' to the domain '"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Deletes by id, not by name; the id is the value GetUserGroup and GetUserGroupsByDomain
		/// return in guid.
		/// </summary>
		[WebMethod(Description="Deletes a user group from the specified domain with the given id")]
		public GenericResult RemoveUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				RemoteWrapper.RemoveUserGroup(d, DomainName, UserGroupID);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to delete the user group with id '"+UserGroupID+"' in the domain '"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}
		
		/// <summary>
		/// Sends a newly built group with the given id, so the name and member list are replaced as
		/// a whole rather than merged with the stored ones.
		/// </summary>
		[WebMethod(Description="Updates a user group in the specified domain with the given id")]
		public GenericResult UpdateUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID, string UserGroupName, string[] UserNames)
		{
			GenericResult Result = new GenericResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserGroup newGroup = new UserGroup(UserGroupID, UserGroupName, UserNames, false);
				RemoteWrapper.UpdateUserGroup(d, DomainName, newGroup);
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to update the user group with id '"+UserGroupID+"' in the domain '"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		[WebMethod(Description="Gets a user group in the specified domain with the given id")]
		public UserGroupInfoResult GetUserGroup(string AuthUserName, string AuthPassword, string DomainName, string UserGroupID)
		{
			UserGroupInfoResult Result = new UserGroupInfoResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			// Result is a local struct variable, so assigning fields of its nested UserGroup
			// struct changes it in place. These defaults make failed calls return empty strings
			// and an empty array instead of nulls.
			Result.UserGroup.guid = "";
			Result.UserGroup.name = "";
			Result.UserGroup.userNames = new string[0];
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserGroup existingGroup = RemoteWrapper.GetUserGroup(d, DomainName, UserGroupID);
				Result.UserGroup.guid = existingGroup.guid;
				Result.UserGroup.name = existingGroup.name;
				Result.UserGroup.userNames = existingGroup.userNames;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to retrieve the user group with id '"+UserGroupID+"' in the domain '"+DomainName+"'";
				Result.Result = false;
			}

			return Result;
		}

		/// <summary>
		/// IncludeUserNames is passed straight to the wrapper; the result lists each matching
		/// group's id, name and members.
		/// </summary>
		[WebMethod(Description="Get all user groups in the specified domain containing the give user")]
		public UserGroupsResult GetUserGroupsByUser(string AuthUserName, string AuthPassword, string DomainName, string UserName, bool IncludeUserNames)
		{
			UserGroupsResult Result = new UserGroupsResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			// Preset to an empty array so early returns and failures hand back an empty list
			// rather than null.
			Result.UserGroups = new UserGroupInfo[0];

			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserGroup[] existingGroups = RemoteWrapper.GetUserGroupsByUser(d, DomainName, UserName, IncludeUserNames);

				// Array elements of a struct type are variables, so the indexed assignments below
				// write into the array directly. The array starts with one zeroed entry per group.
				UserGroupInfo[] newGroups = new UserGroupInfo[existingGroups.Length];
				for(int i=0; i<existingGroups.Length; i++)
				{
					newGroups[i].guid = existingGroups[i].guid;
					newGroups[i].name = existingGroups[i].name;
					newGroups[i].userNames = existingGroups[i].userNames;
				}

				Result.UserGroups = newGroups;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to retrieve the user groups containing user '" + UserName + "' in the domain '" + DomainName + "'";
				Result.Result = false;
			}

			return Result;
		}

		[WebMethod(Description="Get all user groups in the specified domain")]
		public UserGroupsResult GetUserGroupsByDomain(string AuthUserName, string AuthPassword, string DomainName)
		{
			UserGroupsResult Result = new UserGroupsResult();
			Result.Message = "";
			Result.ResultCode = 0;
			Result.Result = true;
			Result.UserGroups = new UserGroupInfo[0];
			
			UserData d = RemoteWrapper.Login(AuthUserName, AuthPassword);
			if(d == UserData.Empty)
			{
				Result.ResultCode = -1;
				Result.Message = "Failed to log in";
				Result.Result = false;
				return Result;
			}
			
			if(!(d.securityFlags.IsSystemAdmin) && (d.domain.ToLower() != DomainName.ToLower()))
			{
				Result.ResultCode = -20;
				Result.Message = "Invalid Permissions.";
				Result.Result = false;
				return Result;
			}
			
			try
			{
				UserGroupCollection existingGroup = RemoteWrapper.GetUserGroupCollection(d, DomainName);

				// Only the collection's customUserGroups are read; an empty collection yields an
				// empty UserGroups array with Result true.
				UserGroup[] tempGroups = existingGroup.customUserGroups;
				UserGroupInfo[] newGroups = new UserGroupInfo[tempGroups.Length];

				for(int i=0; i<tempGroups.Length; i++)
				{
					newGroups[i].guid = tempGroups[i].guid;
					newGroups[i].name = tempGroups[i].name;
					newGroups[i].userNames = tempGroups[i].userNames;
				}

				Result.UserGroups = newGroups;
			}
			catch(Exception)
			{
				Result.ResultCode = -2;
				Result.Message = "Failed to retrieve the user groups for the domain '" + DomainName + "'";
				Result.Result = false;
			}

			return Result;
		}
		#endregion 
	}
}
