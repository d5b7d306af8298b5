namespace TcpServerLib.LDAP
{
    /// <summary>
    /// Server message used for responding to client messages.
    /// </summary>
    class ServerMessage
    {
        ApplicationIdentifier _requestApp;
        ApplicationIdentifier _responseApp;
        byte[] _data;

        /// <summary>
        /// Data may be null, and then no bytes are sent to the client.
        /// </summary>
        public ServerMessage( ApplicationIdentifier requestApplication, ApplicationIdentifier responseApplication, byte[] data )
        {
            _requestApp = requestApplication;
            _responseApp = responseApplication;
            _data = data;
        }

        /// <summary>
        /// Gets a value indicating the type of client request that this response
        /// is being sent due to.
        /// </summary>
        public ApplicationIdentifier RequestApplication
        {
            get { return _requestApp; }
        }

        /// <summary>
        /// Gets a value indicating the type of response data contained in the Data property.
        /// </summary>
        public ApplicationIdentifier ResponseApplication
        {
            get { return _responseApp; }
        }

        /// <summary>
        /// Gets the data to be sent back to the client.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
        }
    }
}
