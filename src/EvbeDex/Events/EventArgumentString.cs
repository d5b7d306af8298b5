using System;

namespace EvbeDex.Events
{
    [Serializable]
    public class EventArgumentString : EventArgument
    {
        public string Value;

        public EventArgumentString(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public override string GetValue()
        {
            return Value ?? "";
        }
    }
}
