namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The activation service's answer to a licence key lookup: whether the key exists, the product it
    /// is for and how it was bought ("owned", ...).
    /// </summary>
    public class LicenseTypeInfoOutputs
    {
        public bool Exists;
        public string MasterProductName = "";
        public string LicensePurchaseType = "";
    }
}
