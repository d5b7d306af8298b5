namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// MeetingResponse Status values (the protocol's values).
    /// </summary>
    public enum MeetingResponseStatus
    {
        Success = 1,
        ServerError = 4
    }
}
