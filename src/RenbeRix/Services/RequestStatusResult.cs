using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return RequestStatusResult.
    /// </summary>
    public class RequestStatusResult : GenericResult
    {
        [WSD("The requested items, each as name=value")]
        public string[] KeyValuePairs;
    }
}
