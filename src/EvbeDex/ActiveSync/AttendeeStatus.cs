namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Attendee_Status values (the protocol's values).
    /// </summary>
    public enum AttendeeStatus
    {
        Accepted = 3,
        NotResponded = 5
    }
}
