// Stand-in for RemoteIMInterface.UserSettings, a data class of the outside instant-messaging server's
// remoting interface. The web interface passes it through (RemoteIM.Get/SetUserSettings) but reads none of it.

using System;

namespace RemoteIMInterface
{
    /// <summary>
    /// An instant-messaging user's settings.
    /// </summary>
    [Serializable]
    public class UserSettings
    {
    }
}
