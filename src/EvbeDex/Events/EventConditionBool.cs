using System;

namespace EvbeDex.Events
{
    /// <summary>
    /// Holds when a true/false argument equals Value1.
    /// </summary>
    [Serializable]
    public class EventConditionBool : EventCondition
    {
        public EventConditionBool()
        {
        }

        public EventConditionBool(string name, string key) : base(name, key)
        {
        }

        public override bool IsMet(EventArgument argument)
        {
            bool actual, value;
            if (argument == null || !bool.TryParse(argument.GetValue(), out actual) || !bool.TryParse(Value1, out value))
                return false;
            return Operator == "NotEquals" ? actual != value : actual == value;
        }
    }
}
