using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// One named value an action takes, such as the address an alert is sent from.
    /// </summary>
    [Serializable]
    public class ActionInput
    {
        public string Name = "";
        public string Key = "";
        public string Value = "";
        public bool Hidden;
        public string PrefillKey = "";
        public ConditionInputType InputType = ConditionInputType.Unconstrained;

        public ActionInput()
        {
        }

        public ActionInput(string name, string key, string value)
        {
            Name = name;
            Key = key;
            Value = value;
        }

        public ActionInput(string name, string key, string value, bool hidden) : this(name, key, value)
        {
            Hidden = hidden;
        }

        /// <summary>The resource id of the input's description (its name).</summary>
        public string DescriptionResourceId { get { return Name; } }

        /// <summary>
        /// The value of the input with the given key (case-insensitive), or "" when there is none.
        /// </summary>
        public static string GetValue(List<ActionInput> inputs, string key)
        {
            foreach (ActionInput input in inputs)
            {
                if (string.Equals(input.Key, key, StringComparison.OrdinalIgnoreCase))
                    return input.Value ?? "";
            }
            return "";
        }

        public ActionInput Clone()
        {
            return (ActionInput)MemberwiseClone();
        }

        public override string ToString()
        {
            return Key + "=" + Value;
        }
    }
}
