using System;

namespace EvbeDex.Events
{
    /// <summary>
    /// Carries an object (such as the spool message) to the actions; conditions cannot test it.
    /// </summary>
    public class EventArgumentComplex : EventArgument
    {
        public object Value;

        public EventArgumentComplex(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public override string GetValue()
        {
            return Value == null ? "" : Value.ToString();
        }
    }
}
