namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The ROLE of an attendee (RFC 5545), written with '-' in place of '_'.
    /// </summary>
    public enum RoleTypes
    {
        REQ_PARTICIPANT = 0,
        CHAIR,
        OPT_PARTICIPANT,
        NON_PARTICIPANT
    }
}
