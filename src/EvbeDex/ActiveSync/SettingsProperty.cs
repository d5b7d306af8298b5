using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// One setting of a Settings request: the values the device asks for (Get) and sends (Set), by element path.
    /// </summary>
    [Serializable]
    public class SettingsProperty
    {
        public SettingsPropertyType Type;
        public bool hasGet;
        public bool hasSet;
        public Dictionary<string, string> GetKeyVals = new Dictionary<string, string>();
        public Dictionary<string, string> SetKeyVals = new Dictionary<string, string>();
        public SettingsStatus Status = SettingsStatus.Success;
    }
}
