using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// Saves the hooks of one group (a domain name, or empty for the server-wide hooks).
    /// </summary>
    public delegate void SaveHooksDelegate(List<EventHook> hooks, string groupID, int defaultsLoaded);
}
