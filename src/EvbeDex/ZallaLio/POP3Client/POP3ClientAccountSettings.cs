namespace EvbeDex.ZallaLio.POP3Client
{
    /// <summary>
    /// The remote POP3 account one retrieval run downloads from.
    /// </summary>
    public class POP3ClientAccountSettings
    {
        public string serverAddress;
        public int serverPort;
        public string userName;
        public string password;
        public bool useAPOP = false;
        public bool useSSL = false;
        public bool leaveMailOnServer = false;
        public bool enableFiltering = false;

        /// <summary>
        /// File listing the UIDLs already downloaded, one a line; used when mail stays on the server.
        /// </summary>
        public string uidlPath = "";

        public POP3ClientAccountSettings(string serverAddress, int serverPort, string userName, string password)
        {
            this.serverAddress = serverAddress;
            this.serverPort = serverPort;
            this.userName = userName;
            this.password = password;
        }
    }
}
