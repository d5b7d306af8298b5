using System.Collections;
using System.Text;
using ZallaLio.Config.Security;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Contains information about a ZallaLio user.
	/// </summary>
	[System.Serializable]
	public class UserData: System.IComparable
	{
		public static UserData Empty = new UserData(new SecurityFlagsData(), "Empty", "Empty", "Empty", "Empty", UserServicePermissions.All | UserServicePermissions.ActiveSync);

		#region IComparable Members

		/// <summary>
		/// Compares two Users.
		/// </summary>
		public int CompareTo(object obj)
		{
			// Orders users by email address using the culture-sensitive string comparison. obj
			// must be non-null. Any other object is compared by its own ToString.
			return ToString().CompareTo(obj.ToString());
		}

		#endregion

		/// <summary>
		/// Returns the UserService.User in string format.
		/// </summary>
		public override string ToString()
		{
			return EmailAddress;
		}

		/// <summary>
		/// Retrieve the User's role list. Possible roles: User, DomainAdmin, SystemAdmin
		/// </summary>
		public string[] Roles
		{
			get
			{
				// "SystemAdmin" stands alone. Otherwise "User" always comes first and
				// "DomainAdmin" may follow it. securityFlags must be non-null.
				ArrayList roles = new ArrayList();
				if(securityFlags.IsSystemAdmin)
					roles.Add("SystemAdmin");
				else
				{
					roles.Add("User");
					if(securityFlags.IsDomainAdmin)
						roles.Add("DomainAdmin");
				}
				return (string[])roles.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Retrieve current User MaxMailboxSize
		/// </summary>
		public int MaxMailboxSize
		{
			get { return maxMailboxSize; }
			set { maxMailboxSize = value; }
		}

		/// <summary>
		/// Gets a comma delimited string containing the User's roles.
		/// </summary>
		/// <returns>Returns a comma delimited string, for example: "DomainAdmin,User"</returns>
		public string GetRoleString()
		{
			// A domain admin gives "User,DomainAdmin", a plain user gives "User", and a system
			// admin gives "SystemAdmin".
			StringBuilder roleString = new StringBuilder();
			string[] roles = Roles;
			for(int i = 0; i < roles.Length; i++)
			{
				roleString.Append(roles[i]);
				if(i < roles.Length - 1)
					roleString.Append(",");
			}

			return roleString.ToString();
		}

		/// <summary>
		/// Gets the users Email Address
		/// </summary>
		public string EmailAddress
		{
			// Rebuilt on every read. After the parameterless constructor this is "@", and for
			// Empty it is "Empty@Empty".
			get { return string.Format("{0}@{1}", userName, domain); }
		}

		public SecurityFlagsData securityFlags;
		public string fullName;
		public string domain;
		
		public string password;
		
		public bool isListModerator;
		public bool passwordLocked;
		public string sessionStr = string.Empty;
		
		public bool enableAnimations = true;

		public bool enablePopRetrieval = true;
		public bool enableImapRetrieval = true;
		public UserServicePermissions permissions = UserServicePermissions.All | UserServicePermissions.ActiveSync;
		
		public int maxMailboxSize;

		public string CreateDate = string.Empty;

		public string Description = string.Empty;

		public string userName;
		public string UserName { get { return userName; } set { userName = value; } }

		public bool enableSmtpAccounts = true;
		public string firstName = string.Empty;
		public string lastName = string.Empty;
		public string adUsername = string.Empty;
		public string adminId = string.Empty;

		public SecurityFlagsData SecurityFlags { get { return securityFlags; } set { securityFlags = value; } }
		public string FullName { get { return fullName; } set { fullName = value; } }
		public string FirstName { get { return firstName; } set { firstName = value; } }
		public string LastName { get { return lastName; } set { lastName = value; } }
		public string Domain { get { return domain; } set { domain = value; } }
		public string Password { get { return password; } set { password = value; } }
		public bool IsListModerator { get { return isListModerator; } set { isListModerator = value; } }
		public bool PasswordLocked { get { return passwordLocked; } set { passwordLocked = value; } }
		// Set when the password is past the expiration of the password settings (the change password wizard then explains why).
		public bool isPasswordExpired;
		public bool IsPasswordExpired { get { return isPasswordExpired; } set { isPasswordExpired = value; } }
		public string SessionStr { get { return sessionStr; } set { sessionStr = value; } }
		/// <summary>A second password an administrator gave the user, valid until TempPasswordExpUtc ("" when none).</summary>
		public string TempPassword = string.Empty;
		public System.DateTime TempPasswordExpUtc = System.DateTime.MinValue;
		public bool EnablePopRetrieval { get { return enablePopRetrieval; } set { enablePopRetrieval = value; } }
		public bool EnableImapRetrieval { get { return enableImapRetrieval; } set { enableImapRetrieval = value; } }
		public bool EnableSmtpAccounts { get { return enableSmtpAccounts; } set { enableSmtpAccounts = value; } }
		public UserServicePermissions Permissions { get { return permissions; } set { permissions = value; } }
		public string AdUsername { get { return adUsername; } set { adUsername = value; } }

		/// <summary>
		/// The columns of the uploaded CSV row this user was read from (see FromCSV); null for a
		/// user that was not uploaded.
		/// </summary>
		public System.Collections.Generic.List<CsvField> CsvFields;

		/// <summary>
		/// When this copy of the user was made (by the service, from the mail store); the users
		/// grid compares it to see that its rows changed.
		/// </summary>
		public System.DateTime loaded = System.DateTime.Now;
		public System.DateTime Loaded { get { return loaded; } set { loaded = value; } }

		/// <summary>
		/// One user a data row of a CSV text whose first line names the columns; the values stay
		/// in CsvFields (each column with one GUID shared by all rows and the field it most likely
		/// maps to: the header in lower case without blanks) until the admin maps them. Columns
		/// empty in every row are left out; a short row gives empty values. With
		/// ignoreInvalidEntries, rows with no value at all are skipped.
		/// </summary>
		public static UserData[] FromCSV(string csv, bool ignoreInvalidEntries)
		{
			csv = csv.Replace("\r\n", "\n");
			string[] lines = ContactData.CSVSplit(csv.Trim(' ', '\n'), '\n');
			if (lines.Length < 2)
				return new UserData[0];

			System.Collections.Generic.List<string> header = new System.Collections.Generic.List<string>();
			foreach (string field in ContactData.CSVSplit(lines[0], ','))
				header.Add(field.Trim().Trim('"'));
			bool[] used = new bool[header.Count];
			string[] guids = new string[header.Count];
			for (int j = 0; j < header.Count; j++)
				guids[j] = System.Guid.NewGuid().ToString("n");
			for (int i = 1; i < lines.Length; i++)
			{
				string[] row = ContactData.CSVSplit(lines[i], ',');
				for (int j = 0; j < row.Length && j < header.Count; j++)
					if (row[j].Trim('"').Length > 0)
						used[j] = true;
			}

			System.Collections.Generic.List<UserData> users = new System.Collections.Generic.List<UserData>();
			for (int i = 1; i < lines.Length; i++)
			{
				string[] row = ContactData.CSVSplit(lines[i], ',');
				UserData user = new UserData();
				user.CsvFields = new System.Collections.Generic.List<CsvField>();
				bool hasValue = false;
				for (int j = 0; j < header.Count; j++)
				{
					if (!used[j])
						continue;
					string value = j < row.Length ? row[j].Trim('"') : string.Empty;
					if (value.Length > 0)
						hasValue = true;
					CsvField field = new CsvField();
					field.uploadedField = header[j];
					field.value = value.Replace("\n", "\r\n");
					field.mappedField = header[j].Replace(" ", string.Empty).ToLowerInvariant();
					field.guid = guids[j];
					user.CsvFields.Add(field);
				}
				if (ignoreInvalidEntries && !hasValue)
					continue;
				users.Add(user);
			}
			return users.ToArray();
		}

		/// <summary>
		/// The id of the system admin login this session belongs to (empty for mailbox users).
		/// </summary>
		public string AdminId { get { return adminId; } set { adminId = value; } }

		/// <summary>
		/// Constructs a <see cref="UserData"/>.
		/// </summary>
		public UserData()
		{
			this.securityFlags = new SecurityFlagsData();
			// Strings start empty rather than null, so EmailAddress, hashing and comparison always
			// have text to work with.
			this.userName = this.domain = this.fullName = this.password = string.Empty;
		}
		/// <summary>
		/// Constructs a <see cref="UserData"/> with login information.
		/// </summary>
		public UserData(SecurityFlagsData securityFlags, string fullName, string userName, string domain, string password, UserServicePermissions permissions)
			: this(securityFlags, fullName, userName, domain, password, 0, permissions)
		{
		}

		/// <summary>
		/// Constructs a <see cref="UserData"/> with login information and the Active Directory
		/// user name it signs in with.
		/// </summary>
		public UserData(SecurityFlagsData securityFlags, string fullName, string userName, string adUsername, string domain, string password, UserServicePermissions permissions)
			: this(securityFlags, fullName, userName, domain, password, 0, permissions)
		{
			this.adUsername = adUsername;
		}

		/// <summary>
		/// Constructs a <see cref="UserData"/> with login information.
		/// </summary>
		public UserData(SecurityFlagsData securityFlags, string fullName, string userName, string domain, string password, int maxMailboxSize, UserServicePermissions permissions)
		{
			// securityFlags is stored as passed. If it is null, Roles and == throw.
			this.securityFlags = securityFlags;
			this.fullName = fullName;
			this.userName = userName;
			this.password = password;
			this.domain = domain;
			this.maxMailboxSize = maxMailboxSize;
			this.permissions = permissions;
		}

		#region virtual equals and GetHashCode overrides

		/// <summary>
		/// Identity here is userName, domain and password. GetHashCode hashes the same three
		/// fields, so keep the two methods in step.
		/// </summary>
		public override bool Equals(object obj)
		{
			UserData ud = obj as UserData;
			if(ud == (UserData) null)
				return false;

			if(ud.userName == this.userName &&
				ud.domain == this.domain &&
				ud.password == this.password)
				return true;
			else
				return false;
		}

		public override int GetHashCode()
		{
			// This is plain concatenation, so "bo" + "bx.com" and "bob" + "x.com" give the same
			// string. That affects only the hash, not equality.
			string tempHashString = userName + domain + password;
			return tempHashString.GetHashCode();
		}

		/// <summary>
		/// This is stricter than Equals. Besides userName, domain and password, it also needs
		/// matching admin flags, fullName and enableAnimations, so two objects can be Equals yet
		/// not ==. The securityFlags on both sides must be non-null.
		/// </summary>
		public static bool operator ==(UserData lhs, UserData rhs)
        {
			if ((object) rhs == (object) lhs)  // handles lhs == rhs == null
				return true;

            if ((object) rhs == null || (object) lhs == null)
                return false;

            if (lhs.userName == rhs.userName &&
                lhs.domain == rhs.domain &&
                lhs.password == rhs.password &&
				lhs.securityFlags.IsDomainAdmin == rhs.securityFlags.IsDomainAdmin &&
				lhs.securityFlags.IsSystemAdmin == rhs.securityFlags.IsSystemAdmin &&
				lhs.fullName == rhs.fullName &&
                lhs.enableAnimations == rhs.enableAnimations)
                return true;

            return false;
        }

		public static bool operator !=(UserData lhs, UserData rhs)
        {
            return !(lhs == rhs);
        }

		#endregion
	}
}
