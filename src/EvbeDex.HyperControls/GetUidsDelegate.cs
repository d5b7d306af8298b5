using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Retrieves a list of values from the underlying data source to allow for operations across an entire result set.
    /// </summary>
    /// <param name="start">Timestamp (yyyyMMddHHmmss) to use as the start of the selection.</param>
    /// <param name="end">Timestamp (yyyyMMddHHmmss) to use as the end of the selection.</param>
    /// <param name="all">True to request all UIDs regardless of the start and end parameters.</param>
    public delegate List<string> GetUidsDelegate(string start, string end, bool all);
}
