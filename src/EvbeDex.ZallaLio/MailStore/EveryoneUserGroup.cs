/*
 * A built-in group that every user belongs to: Contains returns true for any user name and admin
 * flag, the group is protected, and the setters for Name and UserNames ignore the values they are
 * given. The parameterless constructor keeps a built-in identifier, and the other constructor
 * replaces it.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public class EveryoneUserGroup : UserGroup
	{
		#region Fields
		private string guid = "BD3392EC4051474C8C4E0D6E513006FA";
		private string[] userNames = new string[0];
		#endregion

		#region Constructors
		public EveryoneUserGroup()
		{ }
		public EveryoneUserGroup(string guid)
		{
			this.guid = guid;
		}
		#endregion

		#region Properties
		public override string Guid
		{
			get { return guid; }
		}

		public override string Name
		{
			get { return "EveryoneGroup"; }
			set { }
		}

		public override UserGroupType Type
		{
			get { return UserGroupType.Everyone; }
		}

		public override bool IsProtected
		{
			get { return true; }
		}

		public override string[] UserNames
		{
			get { return userNames; }
			set { }
		}
		#endregion

		#region Method Overrides
		public override bool Contains(string userName, bool isDomainAdmin)
		{
			return true;
		}
		#endregion
	}
}
