using System;
using System.Collections;
using System.Text;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class AutoResponseLoopDetector
	{
		/// <summary>
		/// An item that is used to detect autoresponder loops
		/// </summary>
		private class AutoResponseLoopDetectorItem
		{
            /// <summary>
            /// An array of addresses that have recently sent a message that this item is monitoring
            /// </summary>
			public string[] addressList = new string[50];
            /// <summary>
            /// The date that the item was created
            /// </summary>
            public DateTime creationDate = DateTime.Now;

			private int insertIndex = 0;

            /// <summary>
            /// Gets the next index that an add address will take place in
            /// </summary>
			public int NextInsertIndex
			{
				get{ return this.insertIndex; }
			}

            /// <summary>
            /// Returns if the current item contains the target address.
            /// </summary>
			public bool Contains(string address)
			{
				address = address.Trim().ToLowerInvariant();

				for (int i = 0; i < addressList.Length; i++)
				{
					// Slots fill in order from zero, so the first null marks the end until the
					// array wraps.
					if (addressList[i] == null)
						return false;

					if (addressList[i] == address)
						return true;
				}

				return false;
			}

            /// <summary>
            /// Add the target address
            /// </summary>
			public void Add(string address)
			{
				// Stored trimmed and lowercased so Contains can match whatever case the caller
				// uses.
				addressList[insertIndex] = address.Trim().ToLowerInvariant();
				insertIndex++;

				if (insertIndex >= addressList.Length)
					insertIndex = 0;
			}
		}

		private Hashtable arHash = new Hashtable();
		
        private string GetARHashKey(string senderAddress)
		{
			return senderAddress.Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Determines whether an autoresponse should be sent to a recipient.
		/// </summary>
		/// <remarks>This prevents loops that can cause network problems, and protects other systems from sending erroneous messages</remarks>
		public bool AllowResponse(string senderAddress, string recipientAddress)
		{
			string hashKey = this.GetARHashKey(senderAddress);
			// Locked because AllowResponse can be called from several delivery threads at once.
			lock (arHash.SyncRoot)
			{
				if (arHash.Contains(hashKey))
				{
					AutoResponseLoopDetectorItem item = (AutoResponseLoopDetectorItem)arHash[hashKey];

					//if this is a different day, we wipe this item and start over
					if (item.creationDate.Day != DateTime.Now.Day)
					{
						// A new day starts a fresh list already holding this recipient, so the
						// reply is allowed.
						item = new AutoResponseLoopDetectorItem();
						item.Add(recipientAddress);

						arHash[hashKey] = item;
					}
					else
					{
						//if the item exists and we already responded to this recipient, then
						//we return false
						if (item.Contains(recipientAddress))
							return false;

						item.Add(recipientAddress);
					}
				}
				else
				{
					AutoResponseLoopDetectorItem item = new AutoResponseLoopDetectorItem();
					item.Add(recipientAddress);

					arHash.Add(hashKey, item);
				}
			}

			// Only a repeat to the same recipient on the same day, within the last 50, is refused.
			return true;
		}

		/// <summary>
		/// Dumps the current state of the auto-response loop detector hash.
		/// </summary>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();
			// Locks SyncRoot, which is the same object AllowResponse locks
			// on.
			lock (arHash.SyncRoot)
			{
				foreach (string key in arHash.Keys)
				{
					sb.AppendFormat("{0}\r\n***************************************\r\n\r\n", Dump(key));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Dumps the auto-response loop detector hash entry for a particular sender.
		/// </summary>
		public string Dump(string senderAddress)
		{
			StringBuilder sb = new StringBuilder();

			string hashKey = this.GetARHashKey(senderAddress);
			// Reads without the lock, so the output can be out of date while replies are being
			// recorded.
			if (arHash.Contains(hashKey))
			{
				AutoResponseLoopDetectorItem item = (AutoResponseLoopDetectorItem)arHash[hashKey];
				sb.AppendFormat("Created: {0}\r\nNext Insert Index: {1}\r\n\r\nItems\r\n_______________\r\n", item.creationDate, item.NextInsertIndex);

				for (int i = 0; i < item.addressList.Length; i++)
				{
					if (item.addressList[i] != null)
						sb.AppendFormat("{0}\r\n", item.addressList[i]);
					else
						sb.Append("Null\r\n");
				}
			}
			else
			{
				return string.Format("No auto-response entry exists for {0}", senderAddress);
			}

			return sb.ToString();
		}
	}
}
