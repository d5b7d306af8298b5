using System;
using ZallaLio.Config.AutoClean;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// The server-wide folder auto-clean rules and whether domains may set their own.
    /// </summary>
    [Serializable]
    public class AutoCleanSettings
    {
        public bool autoCleanAllowDomainOverride = true;
        public bool autoCleanAllowInbox = false;
        public AutoCleanSetting[] autoCleanGlobalSettings = new AutoCleanSetting[0];
    }
}
