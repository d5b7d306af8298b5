namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The iCalendar CLASS (access classification) of an event or task.
    /// </summary>
    public enum ClassTypes
    {
        None = 0,
        Public,
        Private,
        Confidential
    }
}
