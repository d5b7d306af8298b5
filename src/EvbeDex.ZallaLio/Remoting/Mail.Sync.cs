namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        /// <summary>
        /// Forgets a registered Ping (one the web no longer waits on) before it expires.
        /// </summary>
        public void DeRegisterActiveSyncPingRequest(string sessionStr, string requestGuid)
        {
            CheckSession(sessionStr);
            lock (devicesPings)
                devicesPings.Remove(requestGuid);
        }
    }
}
