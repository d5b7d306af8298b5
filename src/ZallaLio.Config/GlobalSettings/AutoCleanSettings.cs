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

    	public bool AutoCleanAllowDomainOverride { get { return autoCleanAllowDomainOverride; } set { autoCleanAllowDomainOverride = value; } }
    	public bool AutoCleanAllowInbox { get { return autoCleanAllowInbox; } set { autoCleanAllowInbox = value; } }
    	public AutoCleanSetting[] AutoCleanGlobalSettings { get { return autoCleanGlobalSettings; } set { autoCleanGlobalSettings = value; } }
    }
}
