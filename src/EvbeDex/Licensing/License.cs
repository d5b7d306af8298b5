using System;

namespace EvbeDex.Licensing
{
    /// <summary>
    /// The older licence the web interface's RenbeRix.Licensing.Licensing builds from the service's
    /// licence data. The limits and names are what the service reports; this build holds no vendor
    /// key, so it reads nothing out of the activation string (no functionality key) and Activate
    /// never reaches an activation server: it fails, and no key is ever accepted.
    /// </summary>
    public class License
    {
        private string activationString;

        public License(string activation)
        {
            activationString = activation ?? "";
        }

        public string LicenseKey { get; set; }
        public string MachineName { get; set; }
        public string MasterProductName { get; set; }
        public string ProductName { get; set; }
        public string MasterVersion { get; set; }
        public string ProductVersion { get; set; }
        public int MaxUsers { get; set; }
        public int MaxUsersPerServer { get; set; }
        public int UserLicenses { get; set; }
        public int MaxSites { get; set; }
        public int SiteLicenses { get; set; }

        /// <summary>
        /// Email address of the customer account the activation is made for.
        /// </summary>
        public string CustomerEmail { get; set; }

        /// <summary>
        /// Product number the activation server knows the product by.
        /// </summary>
        public int ProductID { get; set; }

        /// <summary>
        /// Functionality level the activation grants ("PRO", "ENT"); empty, as no activation
        /// string can be read in this build.
        /// </summary>
        public string FunctionalityKey
        {
            get { return ""; }
        }

        /// <summary>
        /// The activation string the licence was made from.
        /// </summary>
        public string ActivationString
        {
            get { return activationString; }
        }

        /// <summary>
        /// Would send the key, customer and product to the activation server at url and return
        /// its reply. No activation server is reachable from this build, so it always fails.
        /// </summary>
        public string Activate(string url, string password)
        {
            throw new InvalidOperationException("Activation of key '" + LicenseKey + "' failed: no activation server is reachable.");
        }
    }
}
