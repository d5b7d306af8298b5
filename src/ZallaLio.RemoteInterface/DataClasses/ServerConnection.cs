using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Open connections to one server from one address, as Servers.GetConnectionInfoByIP counts
    /// them. Sorted by connected address.
    /// </summary>
    [Serializable]
    public class ServerConnection : IComparable
    {
        public string connectedName = "";
        public int count;
        public bool isSSL;
        public int port;

        public string ConnectedName { get { return connectedName; } set { connectedName = value; } }
        public int Count { get { return count; } set { count = value; } }
        public bool IsSSL { get { return isSSL; } set { isSSL = value; } }
        public int Port { get { return port; } set { port = value; } }

        public int CompareTo(object obj)
        {
            return string.Compare(connectedName, ((ServerConnection)obj).connectedName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
