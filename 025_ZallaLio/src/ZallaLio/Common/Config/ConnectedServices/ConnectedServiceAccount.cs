using System;

namespace ZallaLio.Common.Config.ConnectedServices
{
    /// <summary>
    /// An outside account (cloud storage, a Google account) a user has connected to the web interface.
    /// </summary>
    [Serializable]
    public class ConnectedServiceAccount
    {
        public Guid ID = Guid.NewGuid();
        public ServiceAccountType Type;
    }

    public enum ServiceAccountType
    {
        Google,
        GoogleDrive,
        GoogleCloudConnect,
        Dropbox,
        OneDrive
    }
}
