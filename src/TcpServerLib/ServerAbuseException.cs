/*
 * Exception carrying the IP and username it was given, both in its formatted message and as
 * read-only properties.
 */
using System;

namespace TcpServerLib
{
    internal class ServerAbuseException : System.Exception
    {
        private string _ip;
        private string _uid;

        public ServerAbuseException(string ip, string username) : base(string.Format("Server abuse detected. IP: {0}; UID: {1}.", ip, username))
        {
            _ip = ip;
            _uid = username;
        }

        public string ViolatorIpAddress { get { return _ip; } }
        public string ViolatorUsername { get { return _uid; } }
	}
}
