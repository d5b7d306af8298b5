namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Attendee_Type values (the protocol's values).
    /// </summary>
    public enum AttendeeType
    {
        Required = 1,
        Optional = 2
    }
}
