namespace EvbeDex.ZallaLio.Remoting.Sharing
{
    /// <summary>
    /// Empty type kept as a named type in the Sharing namespace.
    /// </summary>
    public class SharedItem
    {
    }
}
