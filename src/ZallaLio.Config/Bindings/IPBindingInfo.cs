using System;
using System.Collections.Generic;

namespace ZallaLio.Config.Bindings
{
	/// <summary>
	/// The ports bound on one IP address: the UIDs of its IPBindingPorts, and a description.
	/// </summary>
	[Serializable]
	public class IPBindingInfo
	{
		public string IPAddress = "";
		public string Description = "";
		public List<string> Items = new List<string>();
	}
}
