using System;
using System.Collections;
using ZallaLio.Config;
using EvbeDex.Common;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A list of items that should never be sent in to ZallaLio
	/// </summary>
	public class BlackList
	{
		private string[] items = new string[0];
		private Hashtable itemsHT = new Hashtable();

		/// <summary>
		/// A copy of the array of items that are blacklisted
		/// </summary>
		public string[] Items
		{
			get { return (string[]) items.Clone(); }
		}

		/// <summary>
		/// New BlackList object left uninitialized
		/// </summary>
		public BlackList()
		{
		}

		public BlackList(string[] items)
		{
			Set(items);
		}

        /// <summary>
        /// The caller's array is trimmed and lower-cased in place before it is copied. Duplicates
        /// are kept in Items but stored once in the lookup table.
        /// </summary>
        public void Set(string[] items)
        {
            for (int i = 0; i < items.Length; i++)
                items[i] = items[i].Trim().ToLowerInvariant();
            this.items = (string[])items.Clone();
            lock (itemsHT.SyncRoot)
            {
                itemsHT.Clear();
                foreach (string item in this.items)
                    if (!itemsHT.Contains(item))
                        itemsHT.Add(item, 0);
            }
        }

		/// <summary>
		/// Check to decide if an item is listed in this BlackList
		/// </summary>
		/// <param name="testItem">Item to find</param>
		/// <returns>TRUE - the item is blacklisted; FALSE - the item is not listed</returns>
		public bool IsBlackListed(string testItem)
		{
			bool retVal;
			lock (itemsHT.SyncRoot)
				retVal = itemsHT.Contains(testItem);
			return retVal;
		}
	}
}
