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
		public List<BasicUserEmailData> Acquaintances { get; set; } = new List<BasicUserEmailData>();
		public int TotalCount { get; set; }
	}
}
