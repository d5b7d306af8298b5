using TcpServerLib.SMTP;

namespace TcpServerLib
{
    /// <summary>
    /// a means to record our session messages for statistics 
    /// </summary>
    public delegate void MessageReceivedDelegate();
    
}
