namespace TcpServerLib.Pooled
{
    /// <summary>
    /// Handler for a connection state change with the pooled TCP server
    /// </summary>
    public delegate void ClientConnectionHandler(object sender, ClientConnectedEventArgs args);
}
