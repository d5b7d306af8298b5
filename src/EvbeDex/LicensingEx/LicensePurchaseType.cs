namespace EvbeDex.LicensingEx
{
    public enum LicensePurchaseType
    {
        None = 0,
        Purchased = 1,
        Trial = 2
    }
}
