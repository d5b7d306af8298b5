namespace RenbeRix.Reports.DataQueries
{
	using global::ZallaLio.Common.RemoteInterface.DataClasses;
	using global::ZallaLio.RemoteInterface.DataClasses;

	/// <summary>
	/// Maps report grouping names to the step used in statistics requests.
	/// </summary>
	public class DataQuery
	{
		/// <summary>
		/// Determines what StatisticData2Step a report console event turns into
		/// </summary>
		/// <param name="groupBy">the string representation of the group by</param>
		/// <returns>the matching StatisticData2Step</returns>
		protected static StatisticData2Step GetGrouping(string groupBy)
		{
			// Unrecognised grouping names fall back to Hourly. Matching ignores case.
			StatisticData2Step result = StatisticData2Step.Hourly;
			switch(groupBy.ToLowerInvariant())
			{
				case "hourly":
					result = StatisticData2Step.Hourly;
					break;
				case "hourday":
					// Histogram groupings ask for the matching fine-grained step (hour, day,
					// month), and the results are then folded into buckets.
					result = StatisticData2Step.Hourly;
					break;
				case "daily":
					result = StatisticData2Step.Daily;
					break;
				case "dayweek":
					result = StatisticData2Step.Daily;
					break;
				case "weekly":
					result = StatisticData2Step.Weekly;
					break;
				case "monthly":
					result = StatisticData2Step.Monthly;
					break;
				case "monthyear":
					result = StatisticData2Step.Monthly;
					break;
				case "quarterly":
					result = StatisticData2Step.Quarterly;
					break;
			}

			return result;
		}
	}
}
