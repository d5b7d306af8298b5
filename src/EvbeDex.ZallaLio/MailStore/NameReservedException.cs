using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Exception that thrown when the given URL or name for an account is reserved
    /// </summary>
    [Serializable]
    public class NameReservedException : Exception
    {
        public NameReservedException() {}

        // Lets the exception cross remoting to the web interface, which catches it by type.
        protected NameReservedException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        /// <summary>
        /// Gets the exception message
        /// </summary>
        public override string Message { get { return "The name is reserved in ZallaLio"; } }
    }
}
