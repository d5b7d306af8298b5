using System.Collections.Generic;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return ServerPortListResult.
    /// </summary>
    public class ServerPortListResult : GenericResult
    {
        [WSD("The server's ports")]
        public List<ServerPortResult> Ports = new List<ServerPortResult>();
    }
}
