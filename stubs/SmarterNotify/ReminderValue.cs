// Stand-in for the notifications connector library (SmarterNotify.Connector), which cannot be had:
// the types the web interface's svcNotifications service answers with. Only what it uses.
using System.Collections.Generic;

namespace SmarterNotify.Connector
{
    /// <summary>
    /// One reminder, as attribute/value pairs.
    /// </summary>
    public class ReminderValue
    {
        public List<ReminderValuePair> ReminderAttributes;
    }
}
