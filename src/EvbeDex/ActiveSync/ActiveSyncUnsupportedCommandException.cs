using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Thrown while answering an ActiveSync request when the command is not one the server handles (HTTP 501).
    /// </summary>
    public class ActiveSyncUnsupportedCommandException : Exception
    {
        public ActiveSyncUnsupportedCommandException(string message) : base(message)
        {
        }
    }
}
