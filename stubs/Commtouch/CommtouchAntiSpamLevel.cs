// Stand-in for the vendor's anti-spam engine SDK (Commtouch, later Cyren), which cannot be had.
// Only the members CyrenClient calls. The engine's licence check stays in force: it refuses every
// licence, so the engine never initializes and scans answer with an error.

namespace Commtouch
{
    /// <summary>
    /// Spam verdict. CyrenClient sends the number over the pipe and uses 3 for an unknown result.
    /// </summary>
    public enum CommtouchAntiSpamLevel
    {
        None = 0,
        Suspect = 1,
        Bulk = 2,
        Unknown = 3,
        Confirmed = 4
    }
}
