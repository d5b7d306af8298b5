using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// An IP (or range) on the white or black list, with the services it is listed for.
	/// </summary>
	[Serializable]
	public class IPAccessItem
	{
		public string IP { get; set; }
		public ProtocolType ProtocolMask { get; set; }
		public string Description { get; set; }
	}
}
