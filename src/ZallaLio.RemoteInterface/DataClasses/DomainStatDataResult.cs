/*
 * Carries statistic results as an array of dates and an array of DomainStatData; both start empty,
 * and each property wraps its public field.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class DomainStatDataResult
    {
        public DateTime[] resultDates = new DateTime[0];
        public DomainStatData[] results = new DomainStatData[0];

    	public DateTime[] ResultDates { get { return resultDates; } set { resultDates = value; } }
    	public DomainStatData[] Results { get { return results; } set { results = value; } }
    }
}
