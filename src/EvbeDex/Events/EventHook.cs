using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// A user's, domain's or the server's (empty Owner) subscription to an event: its conditions
    /// and the actions run when they all hold. GroupID is the domain whose file stores the hook.
    /// </summary>
    [Serializable]
    public class EventHook
    {
        public string Guid = "";
        public string Name = "";
        public int EventGuid;
        public string EventGroup = "";
        public string GroupID = "";
        public string Owner = "";
        public bool Enabled = true;
        /// <summary>Minutes between repeats of the hook's actions while Repeating.</summary>
        public int RepeatFrequency;
        public bool Repeating;

        private List<EventAction> actions = new List<EventAction>();
        private List<EventCondition> conditions = new List<EventCondition>();
        private Dictionary<string, EventCondition> conditionsByKey = new Dictionary<string, EventCondition>(StringComparer.OrdinalIgnoreCase);

        public List<EventAction> Actions
        {
            get { return actions; }
        }

        public List<EventCondition> Conditions
        {
            get { return conditions; }
        }

        public Dictionary<string, EventCondition> ConditionsByKey
        {
            get { return conditionsByKey; }
        }

        /// <summary>
        /// Copies of the actions, to edit without changing the hook.
        /// </summary>
        public List<EventAction> GetActionsClone()
        {
            return actions.ConvertAll(a => a.Clone());
        }

        /// <summary>
        /// Copies of the conditions, to edit without changing the hook.
        /// </summary>
        public List<EventCondition> GetConditionsClone()
        {
            return conditions.ConvertAll(c => c.Clone());
        }

        public void SetActions(List<EventAction> actions)
        {
            this.actions = new List<EventAction>(actions);
        }

        public void SetConditions(List<EventCondition> conditions)
        {
            this.conditions = new List<EventCondition>(conditions);
            conditionsByKey = new Dictionary<string, EventCondition>(StringComparer.OrdinalIgnoreCase);
            foreach (EventCondition condition in this.conditions)
                conditionsByKey[condition.Key] = condition;
        }

        /// <summary>
        /// Whether every condition holds for the fired arguments.
        /// </summary>
        public bool ConditionsMet(List<EventArgument> arguments)
        {
            foreach (EventCondition condition in conditions)
            {
                EventArgument argument = arguments.Find(a => string.Equals(a.Key, condition.Key, StringComparison.OrdinalIgnoreCase));
                if (!condition.IsMet(argument))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the event concerns this hook's owner: the server's hooks see every event, a
        /// domain's the events whose "domain" argument names it, a user's those whose
        /// "emailaddress" argument is the user.
        /// </summary>
        public bool OwnerMatches(List<EventArgument> arguments)
        {
            if (string.IsNullOrEmpty(Owner))
                return true;
            string key = Owner.Contains("@") ? "emailaddress" : "domain";
            EventArgument argument = arguments.Find(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));
            return argument != null && string.Equals(argument.GetValue(), Owner, StringComparison.OrdinalIgnoreCase);
        }
    }
}
