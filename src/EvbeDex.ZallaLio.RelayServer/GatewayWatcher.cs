using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc;
using System.Collections.Generic;
using ZallaLio.Config.Gateway;
using System.Threading;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Monitors ZallaLio gateways and keeps track of their spool message counts
	/// </summary>
	public class GatewayWatcher
	{
		/// <summary>
		/// Set true only inside Run, so calling Start twice before the thread reaches Run can start
		/// a second thread.
		/// </summary>
		private bool isRunning = false;
		private Thread runThread;
		private Mailman _mailman = null;
		private List<GatewayWatchItem> watchItemList = new List<GatewayWatchItem>();

		/// <summary>
		/// Gets the items being watched
		/// </summary>
		public GatewayWatchItem[] GatewayWatchItems
		{
			// Returns a copy, so callers can enumerate while Run swaps in a new list.
			get { return watchItemList.ToArray(); }
		}

		/// <summary>
		/// Gets the system MailServer Mailman object
		/// </summary>
		private Mailman mailman
		{
			get
			{
				// Fetched on first use rather than at construction, so the watcher can be built
				// before the mail server settings exist.
				if (_mailman == null)
					_mailman = Mailman.Get();
				return _mailman;
			}
		}

		/// <summary>
		/// Starts the gateway watch service
		/// </summary>
		public void Start()
		{
			if (!isRunning)
			{
				runThread = new Thread(Run);
				runThread.IsBackground = true;
				runThread.Start();
			}
		}
		
		/// <summary>
		/// Stops the gateway watch service
		/// </summary>
		public void Stop()
		{
			isRunning = false;
		}

		/// <summary>
		/// Main run method
		/// </summary>
		private void Run()
		{
			isRunning = true;

			try
			{
				while (isRunning)
				{
					// Rebuilt each pass so gateways that were added, disabled or removed in
					// settings are picked up within one cycle.
					List<GatewayWatchItem> newList = new List<GatewayWatchItem>();

					GatewayConfig[] gateways = mailman.settings.gatewayCollection.Gateways;
					foreach (GatewayConfig gw in gateways)
					{
						// Only enabled gateways flagged as ZallaLio servers have a ServerAdmin
						// web service to poll.
						if (gw.enabled && gw.isZallaLioServer)
						{
							GatewayWatchItem item = new GatewayWatchItem();
							item.gateway = gw;

							newList.Add(item);
						}
					}
					foreach (GatewayWatchItem item in newList)
					{
						if (isRunning == false)
							break;

						UpdateWatchItem(item);							
					}

					// The list is replaced only after every item has been polled, so readers never
					// see half-updated counts.
					watchItemList = newList;

					int timer = 0;
					// Sleeps in one-second steps for about 60 seconds, so Stop takes effect within
					// a second instead of waiting the full minute.
					while (timer < 60 && isRunning)
					{
						Thread.Sleep(1000);
						timer++;
					}
				}
			}
			catch
			{
			}
            finally
            {
                // Any exception ends the loop, and clearing the flag here lets Start launch a
                // fresh thread.
                isRunning = false;
            }

		}

		/// <summary>
		/// Updates a gateway item.  Fetches all of the information about the gateway
		/// </summary>
		private void UpdateWatchItem(GatewayWatchItem gatewayWatchItem)
		{
			try
			{
				svcServerAdmin admin = new svcServerAdmin();
				admin.Url = GetServerAdminWebServiceUrl(gatewayWatchItem.gateway.smUrl);

				MessageCountResult mcr = admin.GetSpoolMessageCount(gatewayWatchItem.gateway.smUserName, gatewayWatchItem.gateway.smPassword);
				gatewayWatchItem.spoolCount = mcr.messageCount;

				gatewayWatchItem.successfullyRetrievedSpoolCount = true;
			}
			catch
			{
				// A failed call reports zero, so callers must check
				// successfullyRetrievedSpoolCount before treating zero as an empty spool.
				gatewayWatchItem.spoolCount = 0;
				gatewayWatchItem.successfullyRetrievedSpoolCount = false;
			}
		}

		/// <summary>
		/// Gets a valid ZallaLio ServerAdmin Webservice URL given a gateway address
		/// configured in ZallaLio
		/// </summary>
		private string GetServerAdminWebServiceUrl(string gatewayAddress)
		{
			string serverAdminUrl = gatewayAddress.Trim();
			string lowerGw = gatewayAddress.Trim().ToLowerInvariant();

			if (!lowerGw.StartsWith("http://") && !lowerGw.StartsWith("https://"))
				serverAdminUrl = "http://" + serverAdminUrl;

			serverAdminUrl += @"/Services/svcServerAdmin.asmx";
			serverAdminUrl = serverAdminUrl.Replace("//Services", "/Services");

			return serverAdminUrl;
		}
	}
}
