using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The MeetingRequest part of an invitation email: its fields by element name and its
    /// recurrence.
    /// </summary>
    [Serializable]
    public class MeetingRequest
    {
        public Dictionary<string, string> keyVals = new Dictionary<string, string>();
        public Recurrence Recurrence;
    }
}
