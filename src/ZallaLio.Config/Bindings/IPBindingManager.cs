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
		/// <summary>The addresses of the server's network interfaces.</summary>
		public List<System.Net.IPAddress> AvailableAddresses = new List<System.Net.IPAddress>();
		/// <summary>Which ports (by UID) each IP address binds.</summary>
		public List<IPBindingInfo> BindingInfo = new List<IPBindingInfo>();

		/// <summary>
		/// The port with that UID, or null.
		/// </summary>
		public IPBindingPort GetPort(string uid)
		{
			return BindingPorts.Find(p => p.UID == uid);
		}
	}
}
