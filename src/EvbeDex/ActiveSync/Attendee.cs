using System;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A meeting attendee as a device sends and receives it.
    /// </summary>
    [Serializable]
    public class Attendee
    {
        public string Name;
        public string Email;
        public AttendeeStatus AttendeeStatus;
        public AttendeeType AttendeeType;
    }
}
