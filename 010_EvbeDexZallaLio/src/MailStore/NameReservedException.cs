using System;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Exception that thrown when the given URL or name for an account is reserved
    /// </summary>
    public class NameReservedException : Exception
    {
        /// <summary>
        /// Gets the exception message
        /// </summary>
        public override string Message { get { return "The name is reserved in ZallaLio"; } }
    }
}
