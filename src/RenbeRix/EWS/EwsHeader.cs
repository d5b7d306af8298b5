namespace RenbeRix.EWS
{
    /// <summary>
    /// The SOAP header of an EWS request. TryReadHeader recognises RequestServerVersion and
    /// TimeZoneContext but takes nothing from them, so the header carries no values; the
    /// translators only hand it on.
    /// </summary>
    public class EwsHeader
    {
    }
}
