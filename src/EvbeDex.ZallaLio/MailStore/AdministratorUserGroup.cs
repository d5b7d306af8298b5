namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// User group for administrator users
	/// </summary>
	public class AdministratorUserGroup : UserGroup
	{
		/// <summary>
		/// This fixed GUID is the group's identity unless the string constructor replaces it.
		/// </summary>
		private string guid = "C89522D68F9745FBBA8C147750C7803D";

		/// <summary>
		/// User group for administrator users
		/// </summary>
		public AdministratorUserGroup() { }

		/// <summary>
		/// User group for administrator users
		/// </summary>
		/// <param name="guid">Overwrites the Guid of the Admin User Group</param>
		public AdministratorUserGroup( string guid )
		{
			this.guid = guid;
		}

		/// <summary>
		/// Gets the override guid
		/// </summary>
		public override string Guid
		{
			get { return this.guid; }
		}

		/// <summary>
		/// Gets the name of the group
		/// </summary>
		public override string Name
		{
			// The name is fixed; the setter discards any value so the group cannot be renamed.
			get { return "AdministratorGroup"; }

			set { }
		}

		/// <summary>
		/// Gets the type of the group
		/// </summary>
		public override UserGroupType Type
		{
			get { return UserGroupType.Administrator; }
		}

		/// <summary>
		/// Gets if this is a system group flagged to not be modified
		/// </summary>
		public override bool IsProtected
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the user names for the group
		/// </summary>
		public override string[] UserNames
		{
			// No user list is kept, and assignments are dropped. Membership comes only from
			// Contains.
			get { return new string[] { }; }

			set { }
		}

		/// <summary>
		/// Determines if the group contains the user
		/// </summary>
		/// <param name="userName">The username to check for</param>
		/// <param name="isDomainAdmin">If the user is a domain admin</param>
		/// <returns>True if the group contains the user</returns>
		public override bool Contains( string userName, bool isDomainAdmin )
		{
			// Membership depends only on the domain-admin flag; the user name is ignored.
			return isDomainAdmin;
		}
	}
}
