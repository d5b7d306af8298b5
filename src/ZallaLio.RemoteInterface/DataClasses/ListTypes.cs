using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Which address list of a mailing list a call reads or changes.
	/// </summary>
	public enum ListTypes
	{
		ListSubscribers,
		DigestSubscribers,
		PosterList,
		KillList
	}
}
