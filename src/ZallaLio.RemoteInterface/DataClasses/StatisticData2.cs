using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// An individual item in a StatisticDataResult.
    ///</summary>
    [Serializable()]
    public class StatisticData2
    {
        ///<summary>
        /// Gets or sets the type of a StatisticData2 item.
        ///</summary>
        public StatisticData2Type type;

        /// <summary>
        /// Gets or sets the values of the StatisticData2 item.
        /// </summary>
        public int[] values = new int[0];

    	public int[] Values { get { return values; } set { values = value; } }

    	public StatisticData2Type DataType { get { return type; } set { type = value; } }
    }
}
