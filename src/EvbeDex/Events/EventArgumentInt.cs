using System;
using System.Globalization;

namespace EvbeDex.Events
{
    [Serializable]
    public class EventArgumentInt : EventArgument
    {
        public long Value;

        public EventArgumentInt(string key, long value)
        {
            Key = key;
            Value = value;
        }

        public override string GetValue()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
