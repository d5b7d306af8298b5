using System;

using EvbeDex.ZallaLio.Remoting;

/// <summary>
/// These are statistics specific to user information.  This is a part of ZallaLio
/// </summary> 
namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// User statistics request data.
    /// This is passed into the GetUserStatistics function
    /// </summary>
    [Serializable]
    public class UserStatRequest
    {
        /// <summary>
        /// Defaults use local time, so a request not filled in covers an empty range at creation
        /// time.
        /// </summary>
        public DateTime startDate = DateTime.Now;
        public DateTime endDate = DateTime.Now;
        public StatisticData2Step step;
        /// <summary>
        /// An index into the supported time zones, not an offset.
        /// </summary>
        public int timeZoneIndex = 0;  // index into the timez ones that are supported
        public UserStatType[] types = new UserStatType[0];

    	public DateTime StartDate { get { return startDate; } set { startDate = value; } }
    	public DateTime EndDate { get { return endDate; } set { endDate = value; } }
    	public StatisticData2Step Step { get { return step; } set { step = value; } }
    	public int TimeZoneIndex { get { return timeZoneIndex; } set { timeZoneIndex = value; } }
    	public UserStatType[] Types { get { return types; } set { types = value; } }
    }

    /// <summary>
    /// This is the user statistics result
    /// </summary>
    [Serializable]
    public class UserStatDataResult
    {
        /// <summary>
        /// Each result's values line up by index with these dates.
        /// </summary>
        public DateTime[] resultDates = new DateTime[0];
        public UserStatData[] results = new UserStatData[0];

    	public DateTime[] ResultDates { get { return resultDates; } set { resultDates = value; } }
    	public UserStatData[] Results { get { return results; } set { results = value; } }
    }

    [Serializable]
    public class UserStatData
    {
        public UserStatType type;
        public int[] values = new int[0];

    	public int[] Values { get { return values; } set { values = value; } }
    }
}
