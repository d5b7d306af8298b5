namespace ZallaLio.RemoteInterface.DataClasses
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
