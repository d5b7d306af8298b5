// Stand-in for the product information service's SyncCapabilityMap: one kind of item a device
// syncs, and whether it is available.
using System;

namespace RenbeRix.ProductInfo
{
    [Serializable]
    public class SyncCapabilityMap
    {
        public SyncCapabilities Capability { get; set; }
        public bool Available { get; set; }
    }
}
