namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The STATUS of an event or task. Waiting and Deferred have no iCalendar value and are
    /// written as X-WAITING and X-DEFERRED.
    /// </summary>
    public enum EventStatus
    {
        None = 0,
        NotStarted,
        InProgress,
        Completed,
        Cancelled,
        Waiting,
        Deferred,
        Tentative,
        Confirmed
    }
}
