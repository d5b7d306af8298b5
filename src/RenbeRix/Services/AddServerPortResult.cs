using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return AddServerPortResult.
    /// </summary>
    public class AddServerPortResult : GenericResult
    {
        [WSD("Unique identifier of the new port")]
        public string NewID;
    }
}
