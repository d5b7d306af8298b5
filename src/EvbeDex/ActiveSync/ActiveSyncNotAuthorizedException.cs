using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Thrown while answering an ActiveSync request when the server or the mailbox is not licensed for ActiveSync (HTTP 403).
    /// </summary>
    public class ActiveSyncNotAuthorizedException : Exception
    {
        public ActiveSyncNotAuthorizedException(string message) : base(message)
        {
        }
    }
}
