using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// Compares a text argument with Value1, ignoring case.
    /// </summary>
    [Serializable]
    public class EventConditionString : EventCondition
    {
        public EventConditionString()
        {
        }

        public EventConditionString(string name, string key) : base(name, key)
        {
        }

        public override List<string> GetConditions()
        {
            return new List<string> { "Equals", "NotEquals", "Contains", "NotContains", "StartsWith", "EndsWith" };
        }

        public override bool IsMet(EventArgument argument)
        {
            if (argument == null)
                return false;
            string actual = argument.GetValue() ?? "";
            string value = Value1 ?? "";

            switch (Operator)
            {
                case "Contains": return actual.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case "NotContains": return actual.IndexOf(value, StringComparison.OrdinalIgnoreCase) < 0;
                case "StartsWith": return actual.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                case "EndsWith": return actual.EndsWith(value, StringComparison.OrdinalIgnoreCase);
                case "NotEquals": return !string.Equals(actual, value, StringComparison.OrdinalIgnoreCase);
                default: return string.Equals(actual, value, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
