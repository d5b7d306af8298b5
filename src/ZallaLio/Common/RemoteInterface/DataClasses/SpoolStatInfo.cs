using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses
{
	/// <summary>
	/// How many spool messages share one value (address, IP, domain) of a SpoolStatType.
	/// </summary>
	[Serializable]
	public class SpoolStatInfo
	{
		public int Amount { get; set; }
	}
}
