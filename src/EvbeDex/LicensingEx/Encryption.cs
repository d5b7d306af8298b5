namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// Checks texts signed by the vendor (licence revocation notices).
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Whether signature is the vendor's signature of text. No vendor public key ships with
        /// this build, so no signature verifies.
        /// </summary>
        public static bool Verify(string text, string signature)
        {
            return false;
        }
    }
}
