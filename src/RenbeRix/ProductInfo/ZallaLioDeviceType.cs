// Stand-in for the product information service's ZallaLioDeviceType: a mobile device or a desktop program.
namespace RenbeRix.ProductInfo
{
    public enum ZallaLioDeviceType
    {
        Device,
        Desktop
    }
}
