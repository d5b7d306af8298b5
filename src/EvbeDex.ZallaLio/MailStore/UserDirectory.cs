using System;
using System.DirectoryServices;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// LDAP interface for external user services.
	/// </summary>
	public class UserDirectory
	{
		#region Enums
		/// <summary>
		/// Type of directory service we are communicating with.
		/// </summary>
		public enum NetworkType
		{
			/// <summary>
			/// Microsoft's Active Directory.
			/// </summary>
			Microsoft,

			/// <summary>
			/// Novell's Directory Services.
			/// </summary>
			Novell
		};

		/// <summary>
		/// Possible results for login requests.
		/// </summary>
		public enum Result
		{
			/// <summary>
			/// Login was accepted.
			/// </summary>
			Authenticated,

			/// <summary>
			/// The domain for login was not found on the directory service.
			/// </summary>
			BadDomain,

			/// <summary>
			/// The username was not found on the directory service.
			/// </summary>
			BadUser,

			/// <summary>
			/// The password for the username and domain is invalid.
			/// </summary>
			BadPassword
		};
		#endregion

		#region Fields
		//member variables				
		private NetworkType m_type = NetworkType.Microsoft;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an instance of the directory for the specified type.
		/// </summary>
		/// <param name="type">Type of directory service we are connecting to.</param>
		public UserDirectory(NetworkType type)
		{
			m_type = type;
		}

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public UserDirectory()
		{ }
		#endregion

		#region Public Methods		
		/// <summary>
		/// Authenticates a username and password combination with an external directory service.
		/// </summary>
		/// <param name="domain">Domain the user is logging in on.</param>
		/// <param name="username">User's username.</param>
		/// <param name="password">User's password.</param>
		/// <returns>Error code for login.</returns>
		public Result AuthenticateLogin(string domain, string username, string password)
		{
			// Strips leading and trailing spaces and dots, e.g. " corp.example. " becomes
			// "corp.example".
			domain = domain.Trim(new	char[]{' ', '.'});

			// Non-Microsoft directories use encryption; Active Directory uses secure (negotiated)
			// binding.
			AuthenticationTypes authentication = AuthenticationTypes.Encryption;
			if (m_type == NetworkType.Microsoft)
				authentication = AuthenticationTypes.Secure;

			DirectoryEntry service = new DirectoryEntry("LDAP://" + domain, username, password, authentication);
			try
			{
				// Reading Name forces the bind, so bad credentials throw here.
				string name = service.Name;

				return Result.Authenticated;
			}														
			catch (Exception ex)
			{ 
				// Only logon-failure messages map to BadPassword; every other error, including
				// unreachable servers, is reported as BadDomain, and BadUser is never returned.
				if (ex.Message.IndexOf("Logon failure") != -1 || ex.Message.IndexOf("0x8007052E") != -1)
					return Result.BadPassword;
				else
					return Result.BadDomain;
			}
			finally
			{
				if (service != null)
					service.Dispose();
			}
		}

		/// <summary>
		/// Gets the contact information for the specified user from the directory service.
		/// </summary>
		/// <param name="domain">Domain the user is located on.</param>
		/// <param name="username">Username to find.</param>
		/// <returns>Contact information populated from the directory service, or null if the user wasn't found.</returns>
		public ContactInfo GetUser(string domain, string username)
		{
			// Loads every person in the directory and matches the name case-insensitively; errors
			// give null, like an unknown user.
			ContactInfo[] users = GetUsers(domain, true);

			foreach (ContactInfo user in users)
			{
				if (user.Username.ToLowerInvariant() == username.ToLowerInvariant())
					return user;
			}

			return null;
		}

		/// <summary>
		/// Queries an external directory and gets its user contact information.
		/// </summary>
		/// <param name="fqdn">Fully qualified domain name of the directory service.</param>
		/// <param name="handleErrors">If true, returns an empty array instead of throwing an exception.</param>
		/// <returns>A list of all users found on the directory service.</returns>
		public ContactInfo[] GetUsers(string fqdn, bool handleErrors)
		{
			try
			{
				if (!fqdn.StartsWith("LDAP://"))
					fqdn = "LDAP://" + fqdn;

				// Binds with the process's own credentials, not the user's.
				using (DirectoryEntry entry = new DirectoryEntry(fqdn))
				using (DirectorySearcher ds = new DirectorySearcher(entry))
				{
					ds.Filter = "(&(objectClass=person))";
					using (SearchResultCollection results = ds.FindAll())
					{
						ArrayList users = new ArrayList();
						foreach (SearchResult result in results)
						{
							ContactInfo ci = BuildContactInfo(result);
							if (ci.Name.DisplayAs.Length == 0)
								ci.Name.DisplayAs = ci.Username + "@" + fqdn;
							users.Add(ci);
						}

						return users.ToArray(typeof(ContactInfo)) as ContactInfo[];
					}
				}
			}
			catch (Exception ex)
			{
				if (handleErrors)
					return new ContactInfo[0];
				else
					throw ex;
			}
		}
		#endregion

		#region Private Methods
		private string GetValue(SearchResult sr, string key)
		{
			// Returns the first non-empty value, or an empty string if none.
			ResultPropertyValueCollection values = sr.Properties[key];
			foreach (string s in values)
			{
				if (s != null && s.Length > 0)
					return s;
			}

			return string.Empty;
		}

		private ContactInfo BuildContactInfo(SearchResult sr)
		{
			ContactInfo ci = new ContactInfo();

			// Several keys write the same field, so the last one in enumeration order wins
			// (name/cn/displayname, title/description).
			foreach (string key in sr.Properties.PropertyNames)
			{
				switch (key.ToLowerInvariant())
				{
					case "wwwhomepage":
						ci.PersonalWebSite = GetValue(sr, key);
						break;
					case "postacode":
						ci.HomePostalCode = GetValue(sr, key);
						break;
					case "l":
						ci.CompanyCity = GetValue(sr, key);
						break;
					case "mobile":
						ci.MobilePhone = GetValue(sr, key);
						break;
					case "name":
					case "cn":
					case "displayname":
						ci.Name.DisplayAs = GetValue(sr, key);
						break;
					case "userprincipalname":
						{
							// "mail" always overwrites, while userPrincipalName only fills an
							// empty address, so mail is preferred whatever the order.
							if (ci.EmailAddress.Length > 0)
								break;
							else
								ci.EmailAddress = GetValue(sr, key);
						}
						break;
					case "mail":
						ci.EmailAddress = GetValue(sr, key);
						break;
					case "givenname":
						ci.Name.FirstName = GetValue(sr, key);
						break;
					case "physicaldeliveryofficename":
						ci.CompanyOffice = GetValue(sr, key);
						break;
					case "homephone":
						ci.HomePhone = GetValue(sr, key);
						break;
					case "title":
						ci.BusinessTitle = GetValue(sr, key);
						break;
					case "co":
						ci.CompanyCountry = ci.HomeCountry = GetValue(sr, key);
						break;
					case "sn":
						ci.Name.LastName = GetValue(sr, key);
						break;
					case "postofficebox":
						{
							// A P.O. box is used only if no company address is set yet.
							if (ci.CompanyAddress.Length > 0)
								break;
							else
								ci.CompanyAddress = "P.O. Box " + GetValue(sr, key);
						}
						break;
					case "telephonenumber":
						ci.WorkPhone = GetValue(sr, key);
						break;
					case "company":
						ci.CompanyName = GetValue(sr, key);
						break;
					case "description":
						ci.BusinessTitle = GetValue(sr, key);
						break;
					case "st":
						ci.CompanyState = ci.HomeState = GetValue(sr, key);
						break;
					case "department":
						ci.CompanyDepartment = GetValue(sr, key);
						break;
					case "samaccountname":
						ci.Username = GetValue(sr, key);
						break;
					case "streetaddress":
						ci.HomeAddress = GetValue(sr, key);
						break;
				}
			}

			return ci;
		}
		#endregion
	}
}
