using System;

namespace TcpServerLib.LDAP
{
    /// <summary>
    /// Exception when the server should abort the client connection.
    /// </summary>
    class AbortException : System.Exception
    {
        /// <summary>
        /// Ends the client connection when it reaches the session.
        /// </summary>
        public AbortException( string message )
            : base( message )
        { }
    }

    /// <summary>
    /// Exception when the data being read is not the type expected.
    /// </summary>
    class BadDataException : AbortException
    {
        public BadDataException( string message ) : base( message )
        {
        }
    }
}
