namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// MeetingResponse UserResponse values (the protocol's values).
    /// </summary>
    public enum UserResponse
    {
        Accepted = 1,
        Tentative = 2,
        Declined = 3
    }
}
