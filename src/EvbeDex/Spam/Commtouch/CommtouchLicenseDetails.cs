namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// What the engine is licensed for. Sent to CyrenClient as its connection data.
    /// </summary>
    public class CommtouchLicenseDetails
    {
        public string LicenseKey;
        public string ModuleVersion;
        public string ProductName;
        public CommtouchCapability Capability;

        public CommtouchLicenseDetails(string licenseKey, string moduleVersion, string productName, CommtouchCapability capability)
        {
            LicenseKey = licenseKey;
            ModuleVersion = moduleVersion;
            ProductName = productName;
            Capability = capability;
        }

        /// <summary>
        /// "key=value;" pairs, the form the engine takes its connection data in.
        /// </summary>
        public string ConnectionString
        {
            get { return string.Format("licensekey={0};moduleversion={1};product={2};capability={3};", LicenseKey, ModuleVersion, ProductName, (int)Capability); }
        }
    }
}
