using System.Collections.Generic;

namespace EvbeDex.Events
{
    /// <summary>
    /// The code behind a registered action. Returns whether the action ran.
    /// </summary>
    public delegate bool ActionEvent(int eventType, List<ActionInput> inputs, List<EventArgument> arguments, EventHook hook);
}
