using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// A container to request statistical data
    ///</summary>
    [Serializable()]
    public class StatisticData2Request
    {
        /// <summary>
        /// Gets or sets the step of the request.
        /// </summary>
        public StatisticData2Step step;

        /// <summary>
        /// Gets or sets the types of the request.
        /// </summary>
        /// <value>The types.</value>
        public StatisticData2Type[] types = new StatisticData2Type[0];

        /// <summary>
        /// Gets or sets the start date of the requested items.
        /// </summary>
        public DateTime startDate = DateTime.Now;

        /// <summary>
        /// Gets or sets the end date of the requested items.
        /// </summary>
        public DateTime endDate = DateTime.Now;

    	public DateTime StartDate { get { return startDate; } set { startDate = value; } }
    	public DateTime EndDate { get { return endDate; } set { endDate = value; } }
    	public StatisticData2Step Step { get { return step; } set { step = value; } }
    	public StatisticData2Type[] Types { get { return types; } set { types = value; } }
    }
}
