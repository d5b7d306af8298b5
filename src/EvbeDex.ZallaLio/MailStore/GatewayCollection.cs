/*
 * Holds gateway configurations in a lock-guarded list and matches them by guid string after
 * trimming and lowercasing. Gateways returns an array snapshot, and WriteToXml serializes that
 * snapshot inside a GatewayList element. LoadFromXml builds a fresh collection from gateway
 * elements up to the closing GatewayList tag.
 */
#region

using System;
using System.Collections.Generic;
using System.Xml;
using ZallaLio.Config.Gateway;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	public class GatewayCollection
	{
		#region Variables

		private List<GatewayConfig> gatewayList = new List<GatewayConfig>();

		private object gatewayListLockObj = new object();

		#endregion Variables

		#region Public Properties

		public GatewayConfig[] Gateways
		{
			get
			{
				var gateways = new GatewayConfig[0];
				lock (gatewayListLockObj)
				{
					gateways = gatewayList.ToArray();
				}
				return gateways;
			}
		}

		public int Count
		{
			get { return gatewayList.Count; }
		}

		#endregion Public Properties

		#region Public Methods

		public void AddGateway(GatewayConfig gatewayToAdd)
		{
			lock (gatewayListLockObj)
			{
				// An empty guid is replaced by a new Guid with dashes removed and lowercased, 32
				// hex characters. Duplicate guids are not checked.
				if (gatewayToAdd.guid.Length == 0)
					gatewayToAdd.guid = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();
				gatewayList.Add(gatewayToAdd);
			}
		}

		public void RemoveGateway(string guid)
		{
			string removeGUID = guid.ToLowerInvariant();
			lock (gatewayListLockObj)
			{
				// Walks backwards so RemoveAt skips nothing, and removes every gateway whose guid
				// matches.
				for (int i = gatewayList.Count - 1; i >= 0; i--)
				{
					if (gatewayList[i].guid.Trim().ToLowerInvariant() == removeGUID)
						gatewayList.RemoveAt(i);
				}
			}
		}

		public void UpdateGateway(GatewayConfig gateway)
		{
			string gatewayGuid;
			int i;

			lock (gatewayListLockObj)
			{
				gatewayGuid = gateway.guid.Trim().ToLowerInvariant();
				// Replaces only the first match found from the end. A gateway whose guid is not
				// present is not added.
				for (i = gatewayList.Count - 1; i >= 0; i--)
				{
					if (gatewayGuid == gatewayList[i].guid.Trim().ToLowerInvariant())
					{
						gatewayList[i] = gateway;
						break;
					}
				}
			}
		}

		public GatewayConfig GetGateway(string guid)
		{
			string getGuid = guid.ToLowerInvariant();
			lock (gatewayListLockObj)
			{
				foreach (GatewayConfig gateway in gatewayList)
				{
					if (gateway.guid.Trim().ToLowerInvariant() == getGuid)
						return gateway;
				}
			}
			return null;
		}

		public void WriteToXml(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("GatewayList");
			foreach (GatewayConfig gateway in Gateways)
				gateway.SaveToXml(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		public static GatewayCollection LoadFromXml(XmlReader xmlReader)
		{
			var gatewayCollection = new GatewayCollection();
			string lowercaseTagName;

			// Stops at the GatewayList end tag or at the end of input. Each gateway element goes
			// through AddGateway, so one without a guid receives a new one.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "gatewaylist")
					break;
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					lowercaseTagName = xmlReader.Name.ToLowerInvariant();
					if (lowercaseTagName == "gateway")
						gatewayCollection.AddGateway(GatewayConfig.LoadFromXml(xmlReader));
				}
			}
			return gatewayCollection;
		}

		#endregion Public Methods
	}
}
