namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// MoveItems Status values (the protocol's values).
    /// </summary>
    public enum MoveStatus
    {
        MoveFailureSourceInvalid = 1,
        MoveFailureDestinationFolderInvalid = 2,
        Success = 3,
        MoveFailureUnable = 5
    }
}
