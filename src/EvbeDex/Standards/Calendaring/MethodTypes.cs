namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The iCalendar METHOD of a calendar object.
    /// </summary>
    public enum MethodTypes
    {
        NONE = 0,
        PUBLISH,
        REQUEST,
        REPLY,
        ADD,
        CANCEL,
        REFRESH,
        COUNTER,
        DECLINECOUNTER,
        Accept
    }
}
