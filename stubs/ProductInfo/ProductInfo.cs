// Stand-in for the vendor's product information web service (ProductInfo.asmx), whose client
// the web interface uses to list the devices that can sync and the sync tools to download. The service is outside this machine:
// every call fails as an unreachable service does, and the callers show no devices.
using System;
using System.Net;

namespace RenbeRix.ProductInfo
{
    public class ProductInfo
    {
        public string Url { get; set; }

        public SyncDevice[] GetSupportedSyncDevices(string version, string type, string licenseKey, int lcid)
        {
            throw new WebException("The product information service at " + Url + " is not reachable from this installation.", WebExceptionStatus.NameResolutionFailure);
        }

        public MasterProductInfoEx[] GetZallaLioSyncProductsEx(string[] variables)
        {
            throw new WebException("The product information service at " + Url + " is not reachable from this installation.", WebExceptionStatus.NameResolutionFailure);
        }
    }
}
