using System;
using System.Collections.Generic;

using EvbeDex.DNS;
using EvbeDex.LicensingEx;

namespace ZallaLio.Config
{
	[Serializable]
	public sealed class ServerSettings
	{
		public string     activation             = string.Empty;
		public bool       isActivated;
		public string     licenseKey             = string.Empty;
		public string     oldLicenseKey          = string.Empty;
		public EditionType functionality         = EditionType.Lite;
		public int        maxDomains;
		public int        maxUsers;
		public bool       enableLiteMode         = true;
		public bool       enableTlsIfAvailable;
		public bool       enableDnsCache         = false;
		/// <summary>
		/// The host name defaults to the machine's DNS name, taken when the object is constructed.
		/// </summary>
		public string     hostName               = LocalEnvironment.DnsName;
		public string     dns1                   = "";
		public string     dns2                   = "";
		public string     resolvedDns1           = "";
		public string     resolvedDns2           = "";
		/// <summary>
		/// Backlog of pending connections for the listeners.
		/// </summary>
		public int        listenerQueueLength    = 50;
		public List<string> ipHostnameMaps       = new List<string>();

		/// <summary>
		/// ipHostnameMaps ("ip=hostname" entries) as IP -> host name, made when first read; the
		/// service writes a read one back (ApplyHostNameMap) before it saves the settings.
		/// </summary>
		public Dictionary<string, string> hostNameMap
		{
			get
			{
				if (hostNameMapView == null)
				{
					hostNameMapView = new Dictionary<string, string>();
					foreach (string map in ipHostnameMaps)
					{
						string[] parts = map.Split('=');
						if (parts.Length == 2 && !hostNameMapView.ContainsKey(parts[0]))
							hostNameMapView[parts[0]] = parts[1];
					}
				}
				return hostNameMapView;
			}
		}

		private Dictionary<string, string> hostNameMapView;

		internal void ApplyHostNameMap()
		{
			if (hostNameMapView == null)
				return;
			ipHostnameMaps = new List<string>();
			foreach (KeyValuePair<string, string> map in hostNameMapView)
				ipHostnameMaps.Add(map.Key + "=" + map.Value);
			hostNameMapView = null;
		}
		public List<ZallaLio.Config.Gateway.GatewayIP> gatewayIPs = new List<Gateway.GatewayIP>();
		public SSLSettings sslSettings           = new SSLSettings();

		// Saved with the other server settings; the web checks the reserved names, nothing enforces the three switches.
		public System.Collections.Generic.List<string> reservedDomainNames = new System.Collections.Generic.List<string>();
		public bool disableRemoteBounces;
		public bool requireSendAddressAuthMatch;
		public bool requireSendDomainAuthMatch;

		// Set once the system administrator has opened the configuration tutorial videos popup.
		public bool hasSeenConfigVideo;
	}
}
