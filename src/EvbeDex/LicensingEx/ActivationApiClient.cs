namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// Stands in for the client of the vendor's activation web service. This build reaches no
    /// server beyond this machine, so every request is refused.
    /// </summary>
    public static class ActivationApiClient
    {
        public static StartTrialOutputs StartTrial(Storage.ActivationDetails.StartTrialInputs inputs)
        {
            return new StartTrialOutputs { Result = false, Message = "Trials are not available." };
        }

        /// <summary>
        /// Looks the key up: refused like every request, so the key is reported as unknown.
        /// </summary>
        public static LicenseTypeInfoOutputs GetLicenseInformation(string licenseKey)
        {
            return new LicenseTypeInfoOutputs { Exists = false };
        }
    }
}
