using System;
using System.Collections.Generic;
using ZallaLio.RemoteInterface.DataClasses;

namespace ZallaLio.Common.RemoteInterface.DataClasses
{
	/// <summary>
	/// The items of a mailbox associated with a contact: the messages from or to the contact's
	/// address, by folder name.
	/// </summary>
	[Serializable]
	public class AssociatedItemSearchResults
	{
		public Dictionary<string, MessageInfo[]> Messages = new Dictionary<string, MessageInfo[]>();
	}
}
