using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
    /// <summary>
    /// Thrown by the service's remoting objects when a session string is no longer valid; the
    /// web interface catches it to send the user back to the login.
    /// </summary>
    [Serializable]
    public class SessionTimeOutException : Exception
    {
        public SessionTimeOutException()
        {
        }

        /// <summary>
        /// Rebuilds the exception on the calling side of the remoting channel.
        /// </summary>
        protected SessionTimeOutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
