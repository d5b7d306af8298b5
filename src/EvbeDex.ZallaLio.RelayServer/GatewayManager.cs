using System;
using System.Collections.Generic;
using ZallaLio.Config.Gateway;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class GatewayManager
	{
		public static GatewayWatcher gatewayWatcher = new GatewayWatcher();


		/// <summary>
		/// TickCount is in milliseconds and wraps about every 49.7 days, which is why GetGateway
		/// also reloads when it goes below this value.
		/// </summary>
		private static int lastChangeCheck = Environment.TickCount;
		private static GatewayConfig[] gateways = null;
		private static object gatewayLockObj = new object();
		private static GatewayRoundRobinList[] gatewayLists = new GatewayRoundRobinList[0];

		/// <summary>
		/// Gets the first gateway that matches the specified priority
		/// </summary>
		public static GatewayConfig GetGateway(int priority)
		{
			lock (gatewayLockObj)
			{
				// Reloads at most once a minute, or right away after TickCount wraps past the
				// stored value.
				if (gateways == null || Environment.TickCount > (lastChangeCheck + 60000) || Environment.TickCount < lastChangeCheck)
					LoadGateways();

				int index = priority - 1;  // The end user knows the priority of '1' as being more important than '2', but the array begins at 0.

				// Priorities outside 1 to 10 give null, the same as a priority with no gateway.
				if (index < 0 || index >= gatewayLists.Length)
					return null;

				GatewayConfig gw = gatewayLists[index].GetGateway();
				if (gw == null)
					return null;

				return gw;
			}
		}

		/// <summary>
		/// Loads the gateway list
		/// </summary>
		private static void LoadGateways()
		{
			lock (gatewayLockObj)
			{
				// Ten lists, one for each priority 1 to 10; a list is only built again when the
				// count is wrong.
				if (gatewayLists.Length != 10)
				{
					gatewayLists = new GatewayRoundRobinList[10];
					for (int i = 0; i < gatewayLists.Length; i++)
						gatewayLists[i] = new GatewayRoundRobinList();
				}

				for (int i = 0; i < gatewayLists.Length; i++)
					gatewayLists[i].Clear();

				Mailman mailman = Mailman.Get();
				GatewayConfig[] currentGateways = mailman.settings.gatewayCollection.Gateways;

				List<GatewayConfig> gatewayList = new List<GatewayConfig>();
				foreach(GatewayConfig gw in currentGateways)
				{
					if (gw.enabled)
					{
						gatewayList.Add(gw);

						// Loop through the 10 priorities and add the gateway if it matches the priority, or if we're not on enterprise
						// Some gateways only show up with specific priorities.  For example, if relay A's priority is set to '2 only' and it is the only enabled gateway then
						// we would only want it to get the priority of '2'.  Priorities '1' and '3-10' would have to ignore it.

						for (int i = 0; i < gatewayLists.Length; i++)
						{
							int priority = i + 1;
							// Outside enterprise every enabled gateway serves every priority,
							// whatever it has configured.
							if (gw.HandlesPriority(priority) || !mailman.IsEnterprise)
								gatewayLists[i].Add(gw);
						}
					}
				}

				gateways = gatewayList.ToArray();
				// Reset only after a successful load, so an exception leaves the old stamp and the
				// next call tries again.
				lastChangeCheck = Environment.TickCount;
			}
		}
	}
}
