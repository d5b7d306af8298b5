using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// The custom user groups of a domain, as the web interface lists them.
	/// </summary>
	[Serializable]
	public class UserGroupCollection
	{
		public UserGroup[] customUserGroups = new UserGroup[0];

		public UserGroup[] CustomUserGroups { get { return customUserGroups; } set { customUserGroups = value; } }
	}
}
