/*
 * Sharing permission levels with distinct bit values; None is zero.
 */
using System;

namespace ZallaLio.RemoteInterface.Sharing
{
	[Serializable]
	public enum SharingPermission
	{
		None = 0x0000,
		Read = 0x0002,
		CalendarAvailability = 0x0004,
		Full = 0x0008
	}
}
