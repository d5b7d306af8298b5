using System;
using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// Holds the registered events and actions and the hooks on them. FireEvent runs, in the
    /// caller's thread, the actions of every hook on the event whose owner and conditions match.
    /// Hooks are read and written through the delegates given by the host.
    /// </summary>
    public class EventManager
    {
        private readonly EventLoggerDelegate logger;
        private readonly SaveHooksDelegate saveHooks;
        private readonly LoadHooksDelegate loadHooks;

        private readonly object syncRoot = new object();
        private readonly Dictionary<int, Event> events = new Dictionary<int, Event>();
        private readonly Dictionary<string, EventAction> actions = new Dictionary<string, EventAction>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ActionEvent> actionHandlers = new Dictionary<string, ActionEvent>(StringComparer.OrdinalIgnoreCase);
        private List<EventHook> hooks = new List<EventHook>();
        private readonly Dictionary<string, DateTime> lastConstrainedRun = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The level of default hooks already installed (see the host's registration code).
        /// </summary>
        public int DefaultsLoaded;

        public EventManager(EventLoggerDelegate logger, SaveHooksDelegate saveHooks, LoadHooksDelegate loadHooks)
        {
            this.logger = logger;
            this.saveHooks = saveHooks;
            this.loadHooks = loadHooks;
        }

        public Dictionary<int, Event> Events
        {
            get { return events; }
        }

        public void LoadHooks()
        {
            EventManagerHooks loaded = loadHooks == null ? null : loadHooks();
            lock (syncRoot)
            {
                hooks = loaded == null ? new List<EventHook>() : new List<EventHook>(loaded.Hooks);
                DefaultsLoaded = loaded == null ? 0 : loaded.DefaultsLoaded;
            }
        }

        public void RegisterAction(EventAction action, ActionEvent handler)
        {
            lock (syncRoot)
            {
                actions[action.Id] = action;
                actionHandlers[action.Id] = handler;
            }
        }

        public EventAction GetAction(string id)
        {
            lock (syncRoot)
            {
                EventAction action;
                return actions.TryGetValue(id, out action) ? action : null;
            }
        }

        public void RegisterEvent(int eventId, Event ev)
        {
            ev.EventId = eventId;
            lock (syncRoot)
                events[eventId] = ev;
        }

        public Event GetEvent(int eventId)
        {
            lock (syncRoot)
            {
                Event ev;
                return events.TryGetValue(eventId, out ev) ? ev : null;
            }
        }

        /// <summary>
        /// Adds the hook, replacing one with the same Guid, and saves its group.
        /// </summary>
        public void HookEvent(EventHook hook)
        {
            lock (syncRoot)
            {
                hooks.RemoveAll(h => h.Guid == hook.Guid);
                hooks.Add(hook);
            }
            SaveGroup(hook.GroupID);
        }

        /// <summary>
        /// Removes the hook with the given Guid and saves its group.
        /// </summary>
        public bool UnhookEvent(string hookGuid)
        {
            EventHook hook;
            lock (syncRoot)
            {
                hook = hooks.Find(h => h.Guid == hookGuid);
                if (hook == null)
                    return false;
                hooks.Remove(hook);
            }
            SaveGroup(hook.GroupID);
            return true;
        }

        public List<EventHook> GetHooksByOwner(string owner)
        {
            lock (syncRoot)
                return hooks.FindAll(h => string.Equals(h.Owner ?? "", owner ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public List<EventHook> GetHooksByGroup(string groupID)
        {
            lock (syncRoot)
                return hooks.FindAll(h => string.Equals(h.GroupID ?? "", groupID ?? "", StringComparison.OrdinalIgnoreCase));
        }

        private void SaveGroup(string groupID)
        {
            if (saveHooks != null)
                saveHooks(GetHooksByGroup(groupID), groupID ?? "", DefaultsLoaded);
        }

        /// <summary>
        /// Runs the actions of the matching hooks. "#key#" in an action input is replaced by the
        /// value of the argument with that key. Returns how many actions ran.
        /// </summary>
        public int FireEvent(long eventId, List<EventArgument> arguments)
        {
            if (arguments == null)
                arguments = new List<EventArgument>();
            List<EventHook> matching;
            lock (syncRoot)
                matching = hooks.FindAll(h => h.EventGuid == eventId && h.Enabled);

            int ran = 0;
            foreach (EventHook hook in matching)
            {
                try
                {
                    if (!hook.OwnerMatches(arguments) || !hook.ConditionsMet(arguments))
                        continue;

                    foreach (EventAction action in hook.Actions)
                    {
                        ActionEvent handler;
                        lock (syncRoot)
                            actionHandlers.TryGetValue(action.Id, out handler);
                        if (handler == null || !MayRun(hook, action, arguments))
                            continue;

                        List<ActionInput> inputs = new List<ActionInput>();
                        foreach (ActionInput input in action.Inputs)
                        {
                            ActionInput filled = input.Clone();
                            filled.Value = FillIn(filled.Value, arguments);
                            inputs.Add(filled);
                        }
                        if (handler((int)eventId, inputs, arguments, hook))
                            ran++;
                    }
                }
                catch (Exception ex)
                {
                    Log("Event " + eventId + " hook " + hook.Guid + " failed: " + ex, 1);
                }
            }
            return ran;
        }

        private bool MayRun(EventHook hook, EventAction action, List<EventArgument> arguments)
        {
            if (!action.Constrained)
                return true;
            string value = "";
            EventArgument argument = arguments.Find(a => string.Equals(a.Key, action.ConstraintKey, StringComparison.OrdinalIgnoreCase));
            if (argument != null)
                value = argument.GetValue();
            string key = hook.Guid + "|" + action.Id + "|" + value;

            lock (syncRoot)
            {
                DateTime last;
                DateTime now = DateTime.UtcNow;
                if (lastConstrainedRun.TryGetValue(key, out last) && now - last < action.ConstraintFrequency)
                    return false;
                lastConstrainedRun[key] = now;
                return true;
            }
        }

        private static string FillIn(string text, List<EventArgument> arguments)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('#') < 0)
                return text;
            foreach (EventArgument argument in arguments)
            {
                if (!string.IsNullOrEmpty(argument.Key) && !(argument is EventArgumentComplex))
                    text = ReplaceIgnoreCase(text, "#" + argument.Key + "#", argument.GetValue());
            }
            return text;
        }

        private static string ReplaceIgnoreCase(string text, string find, string replacement)
        {
            int index = text.IndexOf(find, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                text = text.Substring(0, index) + replacement + text.Substring(index + find.Length);
                index = text.IndexOf(find, index + replacement.Length, StringComparison.OrdinalIgnoreCase);
            }
            return text;
        }

        private void Log(string text, int level)
        {
            if (logger != null)
                logger(text, level);
        }
    }
}
