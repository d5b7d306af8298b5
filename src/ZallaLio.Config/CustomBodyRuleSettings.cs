using System;
using System.Collections.Generic;

namespace ZallaLio.Config
{
    /// <summary>
    /// The custom body rules and whether they run for incoming filtering and for outgoing mail.
    /// </summary>
    [Serializable]
    public class CustomBodyRuleSettings
    {
        public bool EnabledForFiltering = false;
        public bool EnabledForOut = false;
        public List<CustomBodyRule> RulesCollection = new List<CustomBodyRule>();
    }
}
