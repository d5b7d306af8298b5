using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// The hooks read from disk for an EventManager, with the level of default hooks the
    /// server-wide file records.
    /// </summary>
    public class EventManagerHooks
    {
        public EventManager Manager;
        public List<EventHook> Hooks = new List<EventHook>();
        public int DefaultsLoaded;

        public EventManagerHooks(EventManager manager)
        {
            Manager = manager;
        }
    }
}
