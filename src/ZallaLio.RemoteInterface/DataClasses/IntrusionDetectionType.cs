namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The kinds of abuse intrusion detection can act on.
    /// </summary>
    public enum IntrusionDetectionType
    {
        DenialOfService,
        EmailHarvesting,
        InternalSpammer,
        /// <summary>Failed logins from one address (the service keeps no such rule).</summary>
        PasswordBruteForce,
        /// <summary>Bounces that show a sender to be a spammer (the service keeps no such rule).</summary>
        BouncesIndicateSpammer
    }
}
