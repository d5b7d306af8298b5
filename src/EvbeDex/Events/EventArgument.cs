using System;

namespace EvbeDex.Events
{
    /// <summary>
    /// A value passed with a fired event, found by its key. A registered event lists its
    /// arguments by name and key only.
    /// </summary>
    [Serializable]
    public class EventArgument
    {
        public string Name = "";
        public string Key = "";

        public EventArgument()
        {
        }

        public EventArgument(string name, string key)
        {
            Name = name;
            Key = key;
        }

        /// <summary>The resource id of the argument's description (its name).</summary>
        public string DescriptionResourceId { get { return Name; } }

        public virtual string GetValue()
        {
            return "";
        }

        public override string ToString()
        {
            return Key + "=" + GetValue();
        }
    }
}
