using System;

namespace ZallaLio.Config.Smarthost
{
    /// <summary>
    /// What a smart host does with a message of one spam level; Value is the action's argument
    /// (subject prefix, header text or reroute address).
    /// </summary>
    [Serializable]
    public class SmartHostSpamAction
    {
        public SmartHostSpamActionType Type = SmartHostSpamActionType.None;
        public string Value = "";
    }
}
