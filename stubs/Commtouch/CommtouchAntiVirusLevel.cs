// Stand-in for the vendor's anti-spam engine SDK (Commtouch, later Cyren), which cannot be had.
// Only the members CyrenClient calls. The engine's licence check stays in force: it refuses every
// licence, so the engine never initializes and scans answer with an error.

namespace Commtouch
{
    /// <summary>
    /// Virus verdict. CyrenClient sends the number over the pipe and uses 3 for an unknown result.
    /// </summary>
    public enum CommtouchAntiVirusLevel
    {
        None = 0,
        Low = 1,
        Medium = 2,
        Unknown = 3,
        High = 4
    }
}
