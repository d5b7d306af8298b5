namespace TcpServerLib
{
    /// <summary>
    /// Arguments that indicate a connection state change with the TCP server thread
    /// </summary>
    public delegate void ClientConnectionHandler(object sender, ClientConnectedEventArgs args);
}
