using System;
using System.Runtime.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Exception that thrown when a given name for an account already exists
    /// </summary>
    [Serializable]
    public class NameInUseException: Exception
    {
        public NameInUseException() {}

        // Lets the exception cross remoting to the web interface, which catches it by type.
        protected NameInUseException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        /// <summary>
        /// Gets the exception message
        /// </summary>
        public override string Message { get { return "The name is already in use"; } }
    }
}
