namespace TcpServerLib
{
    /// <summary>
    /// A delegate for handling a command sent by the client
    /// </summary>
    public delegate void ClientCommandHandler(string sessionID, string command);
}
