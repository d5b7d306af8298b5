using System;
using EvbeDex.LicensingEx.Storage.ActivationDetails;

namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The licence read from the stored activation string. This build holds no vendor key, so it
    /// can verify no activation string: every licence reads as not activated, with no key, no
    /// sites and no add-ons, and Activate always refuses. An empty licence key still gives the
    /// free edition, which the settings grant without a licence (GlobalSettings.Activation).
    /// </summary>
    public class License
    {
        public static event LicenseLogDelegate logDelegate;

        private readonly string activation;
        private readonly LicenseDetails details = new LicenseDetails();

        public License(string activation)
        {
            this.activation = activation ?? "";
        }

        /// <summary>
        /// The licence of an activation string and its signature, each with its method.
        /// </summary>
        public License(string activation, string activationMethod, string signature, string signatureMethod)
            : this(activation)
        {
        }

        public LicenseDetails Details
        {
            get { return details; }
        }

        public string LicenseKey
        {
            get { return ""; }
        }

        public string FunctionalityKey
        {
            get { return ""; }
        }

        public string MachineName
        {
            get { return ""; }
        }

        public bool IsActivated
        {
            get { return false; }
        }

        public DateTime ExpirationDate
        {
            get { return DateTime.MinValue; }
        }

        public bool IsExpired
        {
            get { return ExpirationDate < DateTime.Now; }
        }

        public LicensePurchaseType LicensePurchaseType
        {
            get { return LicensePurchaseType.None; }
        }

        /// <summary>
        /// Domains the licence allows; 0 without a licence.
        /// </summary>
        public int MaxSites
        {
            get { return 0; }
        }

        /// <summary>
        /// The activation string this licence was read from.
        /// </summary>
        public string EncryptedActivationKey
        {
            get { return activation; }
        }

        public AddOnDetails ActiveSyncAddon
        {
            get { return null; }
        }

        public AddOnDetails CommtouchAntiSpamAddon
        {
            get { return null; }
        }

        public AddOnDetails CommtouchAntiVirusAddon
        {
            get { return null; }
        }

        public AddOnDetails MessageSnifferAddon
        {
            get { return null; }
        }

        public AddOnDetails ExchangeWebServicesAddon
        {
            get { return null; }
        }

        public bool IsTrialLicense
        {
            get { return false; }
        }

        public bool IsLeasedLicense
        {
            get { return false; }
        }

        public bool IsOwnedLicense
        {
            get { return false; }
        }

        /// <summary>
        /// How the activation key is encrypted and the signature over it; none without an
        /// activation.
        /// </summary>
        public string EncryptedActivationKeyMethod
        {
            get { return ""; }
        }

        public string ActivationSignature
        {
            get { return ""; }
        }

        public string ActivationSignatureMethod
        {
            get { return ""; }
        }

        /// <summary>
        /// No key format is known to this build, so no licence key is valid.
        /// </summary>
        public static bool VerifyLicenseKey(string licenseKey)
        {
            return false;
        }

        /// <summary>
        /// The activation server's address; the second one is the fallback.
        /// </summary>
        public static string GetActivationUrl(bool primary)
        {
            return primary ? "https://activation.vendor.example/Services/Activation.asmx" : "https://activation2.vendor.example/Services/Activation.asmx";
        }

        /// <summary>
        /// Always refuses: no activation server is reachable from this build and no key is
        /// accepted.
        /// </summary>
        public ActivationResult Activate(string url, ActivationInputs inputs)
        {
            Log("Activation of key '" + (inputs == null ? "" : inputs.LicenseKey) + "' refused: activation is not available.");
            return new ActivationResult { Result = false, Message = "Activation is not available." };
        }

        /// <summary>
        /// Activates at the primary activation server's address; always refuses.
        /// </summary>
        public ActivationResult Activate(ActivationInputs inputs)
        {
            return Activate(GetActivationUrl(true), inputs);
        }

        /// <summary>
        /// Whether this machine provides the cryptography the licence and activation use (RSA
        /// signatures, SHA-1/SHA-256/MD5 hashes, Rijndael); false with the first failure's message
        /// in errorInfo otherwise (for example a FIPS-only policy refusing MD5 or RijndaelManaged).
        /// </summary>
        public static bool AreEncryptionMethodsAvailable(out string errorInfo)
        {
            errorInfo = "";
            byte[] data = System.Text.Encoding.UTF8.GetBytes("cryptography test");
            try
            {
                using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider())
                {
                    byte[] signature = rsa.SignData(data, "SHA1");
                    if (!rsa.VerifyData(data, "SHA1", signature))
                    {
                        errorInfo = "RSA signature did not verify.";
                        return false;
                    }
                }
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    sha.ComputeHash(data);
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    md5.ComputeHash(data);
                using (var rijndael = new System.Security.Cryptography.RijndaelManaged())
                using (var encryptor = rijndael.CreateEncryptor())
                    encryptor.TransformFinalBlock(data, 0, data.Length);
                return true;
            }
            catch (Exception ex)
            {
                errorInfo = ex.Message;
                return false;
            }
        }

        private static void Log(string text)
        {
            LicenseLogDelegate handler = logDelegate;
            if (handler != null)
                handler(text);
        }
    }
}
