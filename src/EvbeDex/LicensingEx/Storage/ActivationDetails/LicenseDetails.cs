using System;

namespace EvbeDex.LicensingEx.Storage.ActivationDetails
{
    [Serializable]
    public class LicenseDetails
    {
        public string EmailAddress = "";
        public string ReactivationToken = "";
        public ProductDetails Product = new ProductDetails();
    }
}
