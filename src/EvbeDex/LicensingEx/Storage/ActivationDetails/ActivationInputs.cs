using System;

namespace EvbeDex.LicensingEx.Storage.ActivationDetails
{
    /// <summary>
    /// What an activation request sends.
    /// </summary>
    public class ActivationInputs
    {
        public string AuthEmail = "";
        public string AuthToken = "";
        public string AuthPassword = "";
        public string MachineName = "";
        public string LicenseKey = "";
        public string MasterProductName = "";
        public Version ProductVersion;
        public bool IsReactivation;
    }
}
