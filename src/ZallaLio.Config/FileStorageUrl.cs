using System;

namespace ZallaLio.Config
{
    /// <summary>
    /// The host that download links of stored files start with: urlOverride when
    /// urlOverrideEnabled, else the web interface's own root.
    /// </summary>
    [Serializable]
    public class FileStorageUrl
    {
        public bool urlOverrideEnabled;
        public string urlOverride = string.Empty;
    }
}
