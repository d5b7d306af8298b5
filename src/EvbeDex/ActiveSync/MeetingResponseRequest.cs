using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A device's answer to a meeting request in its inbox.
    /// </summary>
    [Serializable]
    public class MeetingResponseRequest
    {
        public string CollectionId;
        public string RequestId;
        public UserResponse UserResponse;
    }
}
