namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Reprisenting a method that retrieves the data for Hypergrid
    /// </summary>
    /// <param name="virtualCount">Passed by this method as an out, how many total rows exist</param>
    /// <param name="lastUid">Passed by this method as an out, the last uid in a parameter for sorting</param>
    /// <param name="sessionKey">A unique identifier to retrieve the cache in which to get your data from</param>
    /// <param name="startRow">The starting row of the data</param>
    /// <param name="endRow">The last row of data</param>
    /// <returns>The data</returns>
    public delegate object GetDataDelegate(out int virtualCount, out uint lastUid, string sessionKey, int startRow, int endRow);
}
