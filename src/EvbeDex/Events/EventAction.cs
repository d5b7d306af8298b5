using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// An action a hook runs, named by the Id it was registered under. A constrained action runs
    /// at most once per ConstraintFrequency for each value of the ConstraintKey argument.
    /// </summary>
    [Serializable]
    public class EventAction
    {
        /// <summary>Names this action among a hook's actions (the web edits and deletes it by this).</summary>
        public string Guid = System.Guid.NewGuid().ToString("n");
        public string Id = "";
        public string Name = "";
        public List<ActionInput> Inputs = new List<ActionInput>();
        public EventRequirements Requires = EventRequirements.None;
        public bool Constrained;
        public string ConstraintKey = "";
        public TimeSpan ConstraintFrequency = TimeSpan.Zero;

        public EventAction()
        {
        }

        public EventAction(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>An action with its constraint frequency in minutes.</summary>
        public EventAction(string id, string name, int constraintMinutes) : this(id, name)
        {
            ConstraintFrequency = TimeSpan.FromMinutes(constraintMinutes);
        }

        /// <summary>The action's id, and the resource id of its display name, as the web names them.</summary>
        public string Key { get { return Id; } }
        public string ResourceID { get { return Name; } }

        public ActionInput LastInput
        {
            get { return Inputs.Count == 0 ? null : Inputs[Inputs.Count - 1]; }
        }

        public EventAction Clone()
        {
            EventAction copy = (EventAction)MemberwiseClone();
            copy.Inputs = new List<ActionInput>();
            foreach (ActionInput input in Inputs)
                copy.Inputs.Add(input.Clone());
            return copy;
        }
    }
}
