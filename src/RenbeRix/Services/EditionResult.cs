using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return EditionResult.
    /// </summary>
    public class EditionResult : GenericResult
    {
        [WSD("The licensing mode: ENT, PRO or FREE")]
        public string Edition;
    }
}
