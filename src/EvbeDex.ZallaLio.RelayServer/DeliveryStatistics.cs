namespace EvbeDex.ZallaLio.RelayServer
{
	public class DeliveryStatData
	{
		public ulong deliveryCount = 0;
		public ulong virusCount = 0;
	}

	/// <summary>
	/// Stores the statistical information for the number of delivered messages and how many viruses were found.  Used for the stats graph on the main system page to report
	/// Keeps stats in memory up to a certain limit to prevent memory hogging.
	/// </summary>
	public class DeliveryStatistics
	{
		private int currentIndex = 0;
		/// <summary>
		/// Circular buffer of 14400 entries; the oldest is overwritten once it is full.
		/// </summary>
		private DeliveryStatData[] deliveryStats = new DeliveryStatData[14400];

		public DeliveryStatistics()
		{
			for (int i = 0; i < deliveryStats.Length; i++)
			{
				deliveryStats[i] = new DeliveryStatData();
			}
		}

		/// <summary>
		/// Adds a new stat note
		/// </summary>
		public void AddStat(DeliveryStatData data)
		{
			// The index moves before the write, so currentIndex always points at the newest entry.
			this.currentIndex++;
			if (currentIndex >= deliveryStats.Length)
				currentIndex = 0;

			deliveryStats[currentIndex] = data;
		}

		/// <summary>
		/// Gets the last <paramref name="count"/> stat items
		/// </summary>
		public DeliveryStatData[] Get(int count)
		{
			// Asking for more than the buffer holds is capped at 14400; unfilled slots come back
			// as zero-valued entries.
			if (count > deliveryStats.Length)
				count = deliveryStats.Length;

			DeliveryStatData[] retVal = new DeliveryStatData[count];
			int retIndex = this.currentIndex;
			// Fills from the end so the result runs oldest first and the newest entry is last.
			for (int retValI = retVal.Length - 1; retValI >= 0; retValI--)
			{
				retVal[retValI] = deliveryStats[retIndex];

				retIndex--;
				if (retIndex < 0)
					retIndex = deliveryStats.Length - 1;
			}

			return retVal;
		}
	}
}
