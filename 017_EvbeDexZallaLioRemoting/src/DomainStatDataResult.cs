using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Arrays start empty instead of null, so a result with no data can still be enumerated.
    /// </summary>
    [Serializable]
    public class DomainStatDataResult
    {
        public DateTime[] resultDates = new DateTime[0];
        public DomainStatData[] results = new DomainStatData[0];
    }
}
