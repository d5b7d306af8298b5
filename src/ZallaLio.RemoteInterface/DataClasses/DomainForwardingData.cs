using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Contains an array of all the domain forwarding blocks for a domain
    /// </summary>
    [Serializable]
    public class DomainForwardingData
    {
        /// <summary>
        /// The domain forwarding blocks configured for a domain
        /// </summary>
        public DomainForwardingBlockData[] blocks = new DomainForwardingBlockData[0];
    }
}
