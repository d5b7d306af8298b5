namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Recurrence_Type values (the protocol's values): MonthlyOnX and YearlyOnX repeat on the
    /// n-th weekday of the month.
    /// </summary>
    public enum RecurrenceType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        MonthlyOnX = 3,
        Yearly = 5,
        YearlyOnX = 6
    }
}
