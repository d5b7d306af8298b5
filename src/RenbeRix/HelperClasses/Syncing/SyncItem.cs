using System;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// One server command (Add, Replace or Delete, as SyncML markup) waiting to go to the device,
    /// with the databases of the Sync command that carries it: sourceURI the server's, targetURI
    /// the device's.
    /// </summary>
    [Serializable]
    public class SyncItem
    {
        public string xml;
        public string sourceURI;
        public string targetURI;
        /// <summary>
        /// Set when an earlier Sync command already gave the device the store's number of changes.
        /// </summary>
        public bool countSent;

        public SyncItem(string xml, string sourceURI, string targetURI)
        {
            this.xml = xml;
            this.sourceURI = sourceURI;
            this.targetURI = targetURI;
        }
    }
}
