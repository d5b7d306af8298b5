/*
 * Who may post to a mailing list: anyone, subscribers, or moderators only.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region MailListPostOptions Enum
	public enum MailListPostOptions
	{
		Anyone,
		SubscribersOnly,
		ModeratorOnly
	}
	#endregion
	
}
