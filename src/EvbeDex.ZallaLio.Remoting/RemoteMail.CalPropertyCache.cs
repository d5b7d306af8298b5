namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The calendar property cache calls the newer web wrapper makes through RemoteMail.
    /// </summary>
    public partial class RemoteMail
    {
        public static void AddCalPropertyCache(string sessionStr, string userKey, string propertyName, string propertyValue)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            mail.AddCalPropertyCache(sessionStr, userKey, propertyName, propertyValue);
        }

        public static string GetCalPropertyCacheItem(string sessionStr, string userKey, string propertyName)
        {
            if (!IsConnected)
                throw new System.Exception("Not connected to remote server.");
            return mail.GetCalPropertyCacheItem(sessionStr, userKey, propertyName);
        }
    }
}
