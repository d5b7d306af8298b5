using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// A registered kind of event: the conditions a hook may set, the arguments it carries and
    /// the actions offered for it. Frequencies are in minutes.
    /// </summary>
    [Serializable]
    public class Event
    {
        public string Key = "";
        public string Category = "";
        public string Name = "";
        public string Description = "";
        public EventRequirements Requirements = EventRequirements.None;
        public List<EventCondition> Conditions = new List<EventCondition>();
        public List<EventArgument> Arguments = new List<EventArgument>();
        public List<EventAction> PossibleActions = new List<EventAction>();
        public int MinFrequency;
        public int DefaultFrequency;
        public bool AllowReset;
        /// <summary>The numeric id the event is registered under (the id hooks store).</summary>
        public int EventId;

        /// <summary>The resource id of the event's display name.</summary>
        public string NameResourceId { get { return Name; } }

        /// <summary>The resource id of the event's category.</summary>
        public string CategoryResourceId { get { return Category; } }

        /// <summary>The id the web pages pick the event by (its numeric id as text).</summary>
        public string Guid { get { return EventId.ToString(); } }

        public Event()
        {
        }

        public Event(string key, string category, string name, string description, EventRequirements requirements)
        {
            Key = key;
            Category = category;
            Name = name;
            Description = description;
            Requirements = requirements;
        }

        public EventCondition LastCondition
        {
            get { return Conditions.Count == 0 ? null : Conditions[Conditions.Count - 1]; }
        }
    }
}
