using System;
using System.Collections.Generic;

namespace ZallaLio.Config
{
	/// <summary>
	/// The links between a SharePoint (STS) list's item ids and the mailbox's items, and the next
	/// id to give a new item.
	/// </summary>
	[Serializable]
	public class StsMapConfig
	{
		public List<StsLink> links = new List<StsLink>();
		public int nextId = 1;
	}
}
