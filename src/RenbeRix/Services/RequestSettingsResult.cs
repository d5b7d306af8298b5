using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return RequestSettingsResult.
    /// </summary>
    public class RequestSettingsResult : GenericResult
    {
        [WSD("The requested settings, each as name=value")]
        public string[] KeyValuePairs;
    }
}
