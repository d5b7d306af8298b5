using System;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Exception that thrown when a given name for an account already exists
    /// </summary>
    public class NameInUseException: Exception
    {
        /// <summary>
        /// Gets the exception message
        /// </summary>
        public override string Message { get { return "The name is already in use"; } }
    }
}
