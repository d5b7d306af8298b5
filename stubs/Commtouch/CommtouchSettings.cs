// Stand-in for the vendor's anti-spam engine SDK (Commtouch, later Cyren), which cannot be had.
// Only the members CyrenClient calls. The engine's licence check stays in force: it refuses every
// licence, so the engine never initializes and scans answer with an error.

namespace Commtouch
{
    public class CommtouchSettings
    {
        public bool AntiSpamEnabled;
        public bool AntiSpamEnabledOut;
        public bool AntiVirusEnabled;
    }
}
