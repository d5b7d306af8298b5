namespace TcpServerLib
{
    /// <summary>
    /// a means to signal a closure of session connection with the client 
    /// </summary>
    public delegate void ClientConnectionClosedHandler(string sessionID);
}
