using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The info regarding a domain forwarding relationship
    /// </summary>
    [Serializable]
    public class DomainForwardingBlockData
    {
        /// <summary>
        /// The list of domains to forward from
        /// </summary>
        public string[] domains;
        /// <summary>
        /// The ID of the domain forwarding block
        /// </summary>
        public int blockID = 0;
        /// <summary>
        /// The target email address to forward to
        /// </summary>
        public string targetAddress = "";

        /// <summary>
        /// Creates a new DomainForwardingBlockData.
        /// </summary>
        public DomainForwardingBlockData()
        {
        }

        /// <summary>
        /// Creates a new DomainForwardingBlockData.
        /// </summary>
        /// <param name="blockID">The ID of the domain forwarding block</param>
        /// <param name="targetAddress">The target email address to forward to</param>
        /// <param name="domains">The list of domains to forward from</param>
        public DomainForwardingBlockData(int blockID, string targetAddress, string[] domains)
        {
            this.blockID = blockID;
            this.targetAddress = targetAddress;
            // The array is stored by reference, so later changes through the caller's array show
            // up here.
            this.domains = domains;
        }
    }
}
