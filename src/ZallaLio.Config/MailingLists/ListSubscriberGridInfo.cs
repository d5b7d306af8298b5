using System;
using System.Collections.Generic;

namespace ZallaLio.Config.MailingLists
{
	/// <summary>
	/// One page of a list's subscribers for the grid, with the total and when the list last changed.
	/// </summary>
	[Serializable]
	public class ListSubscriberGridInfo
	{
		public List<ListSubscriberForGridDTO> Subscribers { get; set; }
		public long TotalCount { get; set; }
		public long LastUpdate { get; set; }
	}
}
