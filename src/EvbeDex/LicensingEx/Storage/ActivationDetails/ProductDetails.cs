using System;

namespace EvbeDex.LicensingEx.Storage.ActivationDetails
{
    [Serializable]
    public class ProductDetails
    {
        public string MasterProductName = "";
        public Version MaxVersion = new Version(0, 0);
        public int MaxDomains;
        public int MaxUsers;
    }
}
