namespace EvbeDex.Common
{
    /// <summary>
    /// The kind of item a synchronized device's GUID maps to (saved by name).
    /// </summary>
    public enum GuidType
    {
        contacts,
        note,
        task,
        calendar
    }
}
