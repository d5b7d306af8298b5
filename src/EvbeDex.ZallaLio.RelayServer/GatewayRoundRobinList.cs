/*
 * Keeps an ordered list of gateways and hands them out in turn, wrapping to the first after the
 * last; Clear empties it and restarts the rotation.
 */
using ZallaLio.Config.Gateway;
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Stores a round robin list for gateways
	/// </summary>
	public class GatewayRoundRobinList
	{
		private List<GatewayConfig> gatewayList = new List<GatewayConfig>();
		private int index = 0;

		public void Clear()
		{
			gatewayList.Clear();
			index = 0;
		}

		public void Add(GatewayConfig gateway)
		{
			gatewayList.Add(gateway);
		}

		public GatewayConfig GetGateway()
		{
			if (gatewayList.Count == 0)
				return null;

			// Example: with three gateways, successive calls return indexes 0, 1, 2, then wrap to
			// 0.
			if (index >= gatewayList.Count)
				index = 0;

			GatewayConfig gw = gatewayList[index];
			index++;

			return gw;
		}
	}
}
