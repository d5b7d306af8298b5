using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeDex.Events
{
    /// <summary>
    /// Compares a number argument with Value1 ("Between" also uses Value2 as the upper bound).
    /// </summary>
    [Serializable]
    public class EventConditionInt : EventCondition
    {
        public EventConditionInt()
        {
        }

        public EventConditionInt(string name, string key) : base(name, key)
        {
        }

        public override List<string> GetConditions()
        {
            return new List<string> { "Equals", "NotEquals", "GreaterThan", "LessThan", "Between" };
        }

        public override bool IsMet(EventArgument argument)
        {
            long actual, value1, value2;
            if (argument == null || !long.TryParse(argument.GetValue(), NumberStyles.Integer, CultureInfo.InvariantCulture, out actual))
                return false;
            if (!long.TryParse(Value1, NumberStyles.Integer, CultureInfo.InvariantCulture, out value1))
                return false;

            switch (Operator)
            {
                case "GreaterThan": return actual > value1;
                case "LessThan": return actual < value1;
                case "NotEquals": return actual != value1;
                case "Between":
                    return long.TryParse(Value2, NumberStyles.Integer, CultureInfo.InvariantCulture, out value2) && actual >= value1 && actual <= value2;
                default: return actual == value1;
            }
        }
    }
}
