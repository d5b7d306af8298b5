/*
 * Holds one statistic type and its series of integer values; values starts as an empty array, so a
 * fresh instance has no null array.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class DomainStatData
    {
        public DomainStatType type;
        public int[] values = new int[0];

    	public int[] Values { get { return values; } set { values = value; } }

    	public DomainStatType StatType { get { return type; } set { type = value; } }
    }
}
