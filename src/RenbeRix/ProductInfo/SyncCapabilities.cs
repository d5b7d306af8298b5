// Stand-in for the product information service's SyncCapabilities: the kinds of items a device syncs.
namespace RenbeRix.ProductInfo
{
    public enum SyncCapabilities
    {
        PushEmail,
        Contacts,
        Calendars,
        Tasks,
        Notes
    }
}
