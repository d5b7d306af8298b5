using System;

using EvbeDex.ZallaLio.Remoting;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Server Statistics returned over a request
    /// 
    /// The statistics returned over the remoting channel will return a 
    /// ServerStatInfoGroup.  This consists of 6 Different StatGroups and
    /// 1 recent update info.
    /// 
    /// The 7 items which are returned:
    /// ServerStatInfo CurrentStats; - What is currently going on at the moment.
    /// ServerStatInfo StatAvgLast5Min; - Avg stats in the last 5 minutes
    /// ServerStatInfo StatAvgLastHour; - Avg stats in the last hour
    /// ServerStatInfo StatAvgLastDay; - Avg stats in the last day
    /// ServerStatInfo StatAvgSinceUp; - Avg stats from service start until now
    /// ServerStatInfo[] DataEvery10Minutes; - Stats every ten minutes from service start until now
    /// DateTime m_LastServerStart; - For recency calculations.
    /// 
    /// Delivery Statistics returned over a request
    /// 
    /// The statistics returned over the remoting channel will return a 
    /// DeliveryStatInfo.  This consists of 5 Different StatGroups.
    /// 
    /// The 5 items which are returned:
    /// DeliveryStatInfo CurrentStats; - What is currently going on at the moment.
    /// DeliveryStatInfo StatAvgLast5Min; - Avg stats in the last 5 minutes
    /// DeliveryStatInfo StatAvgLastHour; - Avg stats in the last hour
    /// DeliveryStatInfo StatAvgLastDay; - Avg stats in the last day
    /// DeliveryStatInfo StatAvgSinceUp; - Avg stats from service start until now
    /// </summary>
    [Serializable]
    public class ServerStatInfoGroup
    {
        public ulong messagesDelivered;
        public ulong virusesRemoved;
        /// <summary>
        /// Initialised to local time although the property is described as UTC, so an unset value
        /// is local.
        /// </summary>
        protected DateTime _LastServiceStart = DateTime.Now;

        public DeliveryStatInfo DeliveryCurrentStats;
        public DeliveryStatInfo DeliveryStatAvgLast5Min;
        public DeliveryStatInfo DeliveryStatAvgLastHour;
        public DeliveryStatInfo DeliveryStatAvgLastDay;
        public DeliveryStatInfo DeliveryStatAvgSinceUp;

        public ServerStatInfo CurrentStats;
        public ServerStatInfo StatAvgLast5Min;
        public ServerStatInfo StatAvgLastHour;
        public ServerStatInfo StatAvgLastDay;
        public ServerStatInfo StatAvgSinceUp;

        /// <summary>
        /// Stays null until set; the property summary expects 144 entries when filled, one day of
        /// ten-minute slots.
        /// </summary>
        protected ServerStatInfo[] _DataEvery10Minutes;

        /// <summary>
        /// Last Service start, in UTC
        /// </summary>
        public DateTime LastServiceStart
        {
            get { return _LastServiceStart; }
            set { _LastServiceStart = value; }
        }

        /// <summary>
        /// Data fromt every 10 minutes.
        /// Size of the array should always be 144
        /// </summary>
        public ServerStatInfo[] DataEvery10Minutes
        {
            get { return _DataEvery10Minutes; }
            set { _DataEvery10Minutes = value; }
        }
    }
}
