using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The values array holds one count per period of this statistic type, starting empty.
    /// </summary>
    [Serializable]
    public class DomainStatData
    {
        public DomainStatType type;
        public int[] values = new int[0];
    }
}
