using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// A test on one argument of a fired event. A hook fires only when all its conditions hold.
    /// Operator names the comparison ("Equals", "GreaterThan", "LessThan", "Contains"...).
    /// </summary>
    [Serializable]
    public abstract class EventCondition
    {
        public string Name = "";
        public string Key = "";
        public string Value1 = "";
        public string Value2 = "";
        public string Operator = "Equals";
        public string PrefillKey = "";
        public ConditionInputType InputType = ConditionInputType.Unconstrained;
        public EventRequirements Requirements = EventRequirements.None;
        public bool AffectsReset;
        /// <summary>Not offered on the alert page.</summary>
        public bool Ignore;
        /// <summary>Set from its prefill value, not shown for editing.</summary>
        public bool Hidden;

        protected EventCondition()
        {
        }

        protected EventCondition(string name, string key)
        {
            Name = name;
            Key = key;
        }

        public void SetValue1(string value)
        {
            Value1 = value;
        }

        public void SetValue2(string value)
        {
            Value2 = value;
        }

        /// <summary>The comparison (Operator).</summary>
        public string GetCondition()
        {
            return Operator;
        }

        /// <summary>The comparisons this kind of condition offers.</summary>
        public virtual List<string> GetConditions()
        {
            return new List<string> { "Equals", "NotEquals" };
        }

        /// <summary>The first value, typed as the condition reads it.</summary>
        public virtual object GetValue1()
        {
            return Value1;
        }

        public virtual object GetValue2()
        {
            return Value2;
        }

        /// <summary>
        /// Whether the argument's value passes this condition.
        /// </summary>
        public abstract bool IsMet(EventArgument argument);

        /// <summary>
        /// Makes a condition from its type name (the full class name, any case) and its values,
        /// as stored in a hook file. Returns null for an unknown type.
        /// </summary>
        public static EventCondition ConditionFactory(string typeName, string name, string key, string value1, string value2, string op)
        {
            EventCondition condition;
            if (string.Equals(typeName, typeof(EventConditionInt).FullName, StringComparison.OrdinalIgnoreCase))
                condition = new EventConditionInt(name, key);
            else if (string.Equals(typeName, typeof(EventConditionString).FullName, StringComparison.OrdinalIgnoreCase))
                condition = new EventConditionString(name, key);
            else if (string.Equals(typeName, typeof(EventConditionBool).FullName, StringComparison.OrdinalIgnoreCase))
                condition = new EventConditionBool(name, key);
            else if (string.Equals(typeName, typeof(EventConditionTime).FullName, StringComparison.OrdinalIgnoreCase))
                condition = new EventConditionTime(name, key);
            else
                return null;

            condition.Value1 = value1 ?? "";
            condition.Value2 = value2 ?? "";
            condition.Operator = op ?? "Equals";
            return condition;
        }

        /// <summary>The resource id of the condition's description (its name).</summary>
        public string DescriptionResourceId { get { return Name; } }

        public EventCondition Clone()
        {
            return (EventCondition)MemberwiseClone();
        }
    }
}
