namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Email FlagStatus values (the protocol's values).
    /// </summary>
    public enum Status
    {
        NoFlagSet = 0,
        FlagCompleted = 1
    }
}
