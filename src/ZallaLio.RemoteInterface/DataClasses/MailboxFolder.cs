/*
 * Standard mailbox folders; Undefined is value zero and so the default.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region MailboxFolder Enum
	public enum MailboxFolder
	{
		Undefined,
		Inbox,
		Drafts,
		SentItems,
		DeletedItems,
		JunkEmail
	}
	#endregion
	
}
