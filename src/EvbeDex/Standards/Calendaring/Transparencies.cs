namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The TRANSP of an event: Opaque blocks time on free/busy, Transparent does not.
    /// </summary>
    public enum Transparencies
    {
        Opaque = 0,
        Transparent
    }
}
