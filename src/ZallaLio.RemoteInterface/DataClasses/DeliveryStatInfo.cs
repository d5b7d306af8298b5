using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Delivered message and virus counts of one delivery statistics sample or a sum of samples.
    /// </summary>
    [Serializable]
    public class DeliveryStatInfo
    {
        public ulong DeliveryCount;
        public ulong VirusCount;
    }
}
