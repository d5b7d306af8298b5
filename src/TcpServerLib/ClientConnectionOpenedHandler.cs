namespace TcpServerLib
{
    /// <summary>
    /// Handler to open a client connection with the TCP server thread which
    ///  can also be used to close the connection 
    /// </summary>
    public delegate void ClientConnectionOpenedHandler(string sessionID);

}
