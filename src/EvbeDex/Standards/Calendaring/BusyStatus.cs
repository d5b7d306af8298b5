namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// How an event shows on free/busy (X-MICROSOFT-CDO-BUSYSTATUS); the numbers are the ones
    /// the ActiveSync calendar sync sends and reads.
    /// </summary>
    public enum BusyStatus
    {
        Free = 0,
        Busy = 1,
        OutOfOffice = 2,
        Tentative = 3
    }
}
