namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// The product edition the server runs as (ServerSettings.functionality).
    /// </summary>
    public enum EditionType
    {
        Lite = 0,
        Professional = 1,
        Enterprise = 2,
        Trial = 3,
        Small = 4,
        LitePlus = 5,
        Personal = 6,
        Basic = 7,
        BasicEdition = 8,
        DomainEdition = 9,
        Education = 10
    }
}
