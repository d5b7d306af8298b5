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
		public List<ZallaLio.Config.Gateway.GatewayIP> gatewayIPs = new List<Gateway.GatewayIP>();
		public SSLSettings sslSettings           = new SSLSettings();
	}
}
