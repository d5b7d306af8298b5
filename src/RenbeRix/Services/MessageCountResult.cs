using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return MessageCountResult.
    /// </summary>
    public class MessageCountResult : GenericResult
    {
        [WSD("The number of messages in the spool")]
        public int messageCount;
    }
}
