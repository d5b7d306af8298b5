// Stand-in for the vendor's anti-spam engine SDK (Commtouch, later Cyren), which cannot be had.
// Only the members CyrenClient calls. The engine's licence check stays in force: it refuses every
// licence, so the engine never initializes and scans answer with an error.

namespace Commtouch
{
    /// <summary>
    /// The engine's connection to the vendor. connectionString holds "key=value;" pairs, among them
    /// "licensekey=".
    /// </summary>
    public class CommtouchDaemon
    {
        public static string connectionString;

        /// <summary>
        /// Checks the licence in connectionString. The vendor's licence service is not reachable from
        /// a stand-in, so a key cannot be verified and every licence is refused: the engine never
        /// initializes.
        /// </summary>
        public CommtouchInitializationResult Reinitialize()
        {
            CommtouchInitializationResult result = new CommtouchInitializationResult { IsErrored = true };
            string data = connectionString ?? "";
            int start = data.ToLowerInvariant().IndexOf("licensekey=");
            if (start < 0 || start + 11 >= data.Length || data[start + 11] == ';')
            {
                result.ErrorText = "No licence key in the connection data.";
            }
            else
            {
                result.ErrorText = "The licence key could not be verified with the vendor; the engine is not licensed.";
            }
            return result;
        }
    }
}
