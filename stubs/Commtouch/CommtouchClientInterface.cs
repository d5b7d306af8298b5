// Stand-in for the vendor's anti-spam engine SDK (Commtouch, later Cyren), which cannot be had.
// Only the members CyrenClient calls. The engine's licence check stays in force: it refuses every
// licence, so the engine never initializes and scans answer with an error.

using System;

namespace Commtouch
{
    public class CommtouchClientInterface
    {
        /// <summary>
        /// Classifies a message. The engine never initializes without a licence (see
        /// CommtouchDaemon.Reinitialize), so the result is always an error.
        /// </summary>
        public CommtouchMessageResult ProcessMessage(string addr, string client, string domain, string[] headers, string[] body, CommtouchSettings settings)
        {
            return new CommtouchMessageResult { Error = true, ErrorText = NotInitialized };
        }

        public static void ReportFalseNegative(string messageID, string spamVirus)
        {
            Report();
        }

        public static void ReportFalsePositive(string messageID, string spamVirus)
        {
            Report();
        }

        private const string NotInitialized = "The engine is not initialized: no valid licence.";

        private static void Report()
        {
            throw new InvalidOperationException(NotInitialized);
        }
    }
}
