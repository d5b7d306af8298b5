using System;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// The ORGANIZER of a calendar component: an attendee that organizes it.
    /// </summary>
    [Serializable]
    public class Organizer : Attendee
    {
    }
}
