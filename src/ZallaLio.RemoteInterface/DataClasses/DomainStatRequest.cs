/*
 * Describes a statistics query: a date range, a step, a time-zone index and the DomainStatType
 * values wanted. Each property reads and writes the public field it wraps.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class DomainStatRequest
    {
        public StatisticData2Step step;
        public int timeZoneIndex;
        public DomainStatType[] types = new DomainStatType[0];
        /// <summary>
        /// Both dates default to the moment of construction, so an unset range covers a single
        /// instant.
        /// </summary>
        public DateTime startDate = DateTime.Now;
        public DateTime endDate = DateTime.Now;

    	public DateTime StartDate { get { return startDate; } set { startDate = value; } }
    	public DateTime EndDate { get { return endDate; } set { endDate = value; } }
    	public StatisticData2Step Step { get { return step; } set { step = value; } }
    	public int TimeZoneIndex { get { return timeZoneIndex; } set { timeZoneIndex = value; } }
    	public DomainStatType[] Types { get { return types; } set { types = value; } }
    }
}
