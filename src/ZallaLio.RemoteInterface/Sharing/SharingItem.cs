using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.RemoteInterface.Sharing
{
	#region SharingItem Enum
	/// <summary>
	/// The type of item being shared.
	/// </summary>
	[Serializable]
	public enum SharingItem
	{
		/// <summary>
		/// Undefined is zero, the default for an unset item.
		/// </summary>
		Undefined,
		Folder,
		AddressBook,
		Calendar,
		Tasks,
		Notes,
		DistributionLists,
		/// <summary>
		/// The free/busy times of the owner's calendars.
		/// </summary>
		Availability,
		/// <summary>
		/// A domain resource's (room's) calendar.
		/// </summary>
		Room,
		/// <summary>
		/// Sending as the owner of a shared folder.
		/// </summary>
		From
	}
	#endregion
}
