namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// Whether the current user meets every requirement ("CALENDAR", "ENTERPRISE", ...) of a
    /// navigation entry.
    /// </summary>
    public delegate bool CheckRequirementsDelegate(string[] requirements);
}
