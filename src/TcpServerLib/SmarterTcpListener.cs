using System;
using System.Net;
using System.Net.Sockets;

namespace TcpServerLib
{
    /// <summary>
    /// Modified TCPListener class, adds a required error recovery
    /// overload.
    /// </summary>
    public class SmarterTcpListener : TcpListener
    {
        bool IsActive;
        DateTime RecoveryTime = DateTime.Now.AddMinutes(-1);

        /// <summary>
        /// Modified constructor
        /// </summary>
        /// <param name="ipEP"></param>
        public SmarterTcpListener(IPEndPoint ipEP) : base(ipEP) { }

        /// <summary>
        /// Attempts to restart the listener after an
        /// exception would have been thrown.
        /// </summary>
        /// <returns>True if the active state of the listener.</returns>
        public new bool Pending()
        {
            DateTime now = DateTime.Now;
            try
            {
                if (IsActive) return base.Pending();
                else if (now > RecoveryTime)
                {
                    IsActive = true;
                    Start();
                }
            }
            catch (Exception)
            {
                IsActive = false;
                RecoveryTime = now.AddMinutes(1);
            }
            return false;
        }
    }
}
