using System;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Where the server keeps its domains, spool, logs, archive and retrieval downloads.
    /// </summary>
    [Serializable]
    public class PathSettings
    {
        public string rootMailPath = "";
        public string spoolPath = "";
        public string logPath = "";
        public string archivePath = "";
        public string popRetrievalDownloadPath = "";
        public string imapRetrievalDownloadPath = "";
    }
}
