using System;

namespace EvbeDex.LicensingEx.Storage.ActivationDetails
{
    /// <summary>
    /// A request for a trial of an add-on (ActiveSync, anti-spam...) of a licence key.
    /// </summary>
    public class StartTrialInputs
    {
        public string AddonName = "";
        public string LicenseKey = "";
        public Version ProductVersion;
    }
}
