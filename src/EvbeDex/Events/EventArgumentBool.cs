using System;

namespace EvbeDex.Events
{
    [Serializable]
    public class EventArgumentBool : EventArgument
    {
        public bool Value;

        public EventArgumentBool(string key, bool value)
        {
            Key = key;
            Value = value;
        }

        public override string GetValue()
        {
            return Value.ToString();
        }
    }
}
