using System;

namespace TcpServerLib
{
    /// <summary>
    /// Delegate for a client login handling
    /// </summary>
    /// <param name="sessionID">ID of session</param>
    /// <param name="emailAddress">email address of the user who logged in</param>
    /// <param name="ipAddress">IP of the session that was logged in</param>
    public delegate void ClientConnectionLoginHandler(string sessionID, string emailAddress, string ipAddress);
}
