using System;
using System.Collections.Generic;

namespace ZallaLio.Config.Bindings
{
	/// <summary>
	/// The ports the service listens on.
	/// </summary>
	[Serializable]
	public class IPBindingManager
	{
		public List<IPBindingPort> BindingPorts = new List<IPBindingPort>();

		/// <summary>
		/// The port with that UID, or null.
		/// </summary>
		public IPBindingPort GetPort(string uid)
		{
			return BindingPorts.Find(p => p.UID == uid);
		}
	}
}
