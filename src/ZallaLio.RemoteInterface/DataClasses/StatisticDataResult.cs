using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// The result to a request for statistical data
    ///</summary>
    [Serializable()]
    public class StatisticDataResult
    {
        /// <summary>
        /// Gets or sets the an array of dates corresponding to the returned results.
        /// </summary>
        public DateTime[] resultDates = new DateTime[0];

        /// <summary>
        /// The results returned to a request for statistical data.
        /// </summary>
        public StatisticData2[] results = new StatisticData2[0];

    	public DateTime[] ResultDates { get { return resultDates; } set { resultDates = value; } }
    	public StatisticData2[] Results { get { return results; } set { results = value; } }
    }
}
