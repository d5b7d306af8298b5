using System;
using System.Collections.Generic;

namespace ZallaLio.Config
{
	/// <summary>
	/// A page of a user's acquaintances (addresses the user wrote to) and how many there are in all.
	/// </summary>
	[Serializable]
	public class AcquaintanceInfo
	{
		public List<BasicUserEmailDataWithSource> ResultList { get; set; } = new List<BasicUserEmailDataWithSource>();
		/// <summary>When the list last changed (UTC), so a grid sees when its rows changed.</summary>
		public DateTime LastUpdate { get; set; }
		public int TotalCount { get; set; }
	}
}
