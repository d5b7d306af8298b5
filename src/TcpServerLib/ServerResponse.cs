namespace TcpServerLib
{
    /// <summary>
    /// a means to record a server response sent to the client
    /// </summary>
    public delegate void ServerResponseHandler(string sessionID, string response);
    
}
