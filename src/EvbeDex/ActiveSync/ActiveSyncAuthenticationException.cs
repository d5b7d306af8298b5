using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Thrown while answering an ActiveSync request when the request's credentials did not log in (HTTP 401).
    /// </summary>
    public class ActiveSyncAuthenticationException : Exception
    {
        public ActiveSyncAuthenticationException(string message) : base(message)
        {
        }
    }
}
