using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Notices for ActiveSync Ping: per address, the mailbox folders that received a message,
    /// taken by the service's Mail object when it answers pings. An instance is a device's Ping
    /// that the web interface registers with the service: the folders of an address to watch
    /// until the request expires.
    /// </summary>
    [Serializable]
    public class PingRequest
    {
        public string EmailAddress = "";
        public int ExpirationSeconds;
        public string RequestGuid = "";
        public ActiveSyncFolder[] Folders = new ActiveSyncFolder[0];

        private static readonly Dictionary<string, List<string>> savedFolders = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public static void EmailSaved(string emailAddress, string folderName)
        {
            lock (savedFolders)
            {
                List<string> folders;
                if (!savedFolders.TryGetValue(emailAddress, out folders))
                    savedFolders[emailAddress] = folders = new List<string>();
                if (!folders.Contains(folderName))
                    folders.Add(folderName);
            }
        }

        /// <summary>
        /// Hands over the folders saved to since the last call, per address, and forgets them.
        /// </summary>
        public static Dictionary<string, List<string>> TakeSavedFolders()
        {
            lock (savedFolders)
            {
                Dictionary<string, List<string>> taken = new Dictionary<string, List<string>>(savedFolders, StringComparer.OrdinalIgnoreCase);
                savedFolders.Clear();
                return taken;
            }
        }
    }
}
