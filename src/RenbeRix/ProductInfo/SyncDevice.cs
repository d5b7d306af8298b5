// Stand-in for the product information service's SyncDevice: a device or desktop program that
// can sync, what it syncs and over which protocols.
using System;

namespace RenbeRix.ProductInfo
{
    [Serializable]
    public class SyncDevice
    {
        public int DeviceID { get; set; }
        public ZallaLioDeviceType DeviceType { get; set; }
        public string ShortName { get; set; }
        public string LongName { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public DateTime LastUpdatedDate { get; set; }
        public SyncCapabilityMap[] CapabilityMap { get; set; }
        public SyncProtocol[] Protocols { get; set; }
    }
}
