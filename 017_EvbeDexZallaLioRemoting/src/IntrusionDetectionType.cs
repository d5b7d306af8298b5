namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The kinds of abuse intrusion detection can act on.
    /// </summary>
    public enum IntrusionDetectionType
    {
        DenialOfService,
        EmailHarvesting,
        InternalSpammer
    }
}
