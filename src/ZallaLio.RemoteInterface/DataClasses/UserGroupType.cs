using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region UserGroupType Enum
	/// <summary>
	/// Everyone is zero, so an unset group type means all users.
	/// </summary>
	public enum UserGroupType
	{
		/// <summary>
		/// All users
		/// </summary>
		Everyone,
		
		/// <summary>
		/// Admin users only
		/// </summary>
		Administrator,
		
		/// <summary>
		/// Those users added to this group
		/// </summary>
		Custom
	}
	#endregion
	
}
