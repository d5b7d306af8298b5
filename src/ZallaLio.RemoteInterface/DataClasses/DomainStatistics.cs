using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class DomainStatistics
    {
        private string name;
        private StatisticData statData;

        public string Name
        {
            get { return name; }
        }

        public StatisticData StatData
        {
            get { return statData; }
        }

        /// <summary>
        /// Name and statistics are set only here and are read-only afterwards.
        /// </summary>
        public DomainStatistics(string name, StatisticData statData)
        {
            this.name = name;
            this.statData = statData;
        }
    }
}
