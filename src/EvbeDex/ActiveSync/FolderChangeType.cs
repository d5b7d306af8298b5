namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The kind of a folder change FolderSync reports.
    /// </summary>
    public enum FolderChangeType
    {
        Add,
        Change,
        Delete
    }
}
