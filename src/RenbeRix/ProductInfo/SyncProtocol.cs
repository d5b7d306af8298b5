// Stand-in for the product information service's SyncProtocol: a protocol a device syncs over.
using System;

namespace RenbeRix.ProductInfo
{
    [Serializable]
    public class SyncProtocol
    {
        public string ShortName { get; set; }
        public string LongName { get; set; }
        public string ProtocolDescription { get; set; }
        public string DeviceProtocolDescription { get; set; }
    }
}
