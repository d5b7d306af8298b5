using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Thrown while answering an ActiveSync request when the request could not be read (HTTP 400).
    /// </summary>
    public class ActiveSyncBadRequestException : Exception
    {
        public ActiveSyncBadRequestException(string message) : base(message)
        {
        }
    }
}
