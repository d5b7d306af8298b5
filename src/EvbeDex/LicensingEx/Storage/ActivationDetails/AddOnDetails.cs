using System;

namespace EvbeDex.LicensingEx.Storage.ActivationDetails
{
    /// <summary>
    /// A licensed add-on (ActiveSync, premium anti-spam/anti-virus).
    /// </summary>
    [Serializable]
    public class AddOnDetails
    {
        public bool IsActive;
        public bool IsTrialAvailable;
        public DateTime? ExpiresUtc;
        public string LicenseType = "";
        public string InternalLicenseKey = "";
        public int MaxUsers;
        public bool IsHidden;
        public string BuyNowUrl = "";
        public string InformationUrl = "";
    }
}
