namespace EvbeDex.Events
{
    /// <summary>
    /// Ids of events fired by name from outside the registration code.
    /// </summary>
    public enum EventIds
    {
        Expiration_License = 10019,
        Expiration_LicenseAddOn = 10020
    }
}
