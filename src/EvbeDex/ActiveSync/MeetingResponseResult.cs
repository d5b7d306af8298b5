using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The reply to a meeting response: the request and the calendar item it made.
    /// </summary>
    [Serializable]
    public class MeetingResponseResult
    {
        public string RequestId;
        public string CalendarId;
        public MeetingResponseStatus Status = MeetingResponseStatus.Success;
    }
}
