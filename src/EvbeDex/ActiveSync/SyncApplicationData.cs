using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An item's fields as a Sync carries them: plain fields by element name in the item's
    /// namespace, and the structured parts (flag, recurrence, body, categories, attendees,
    /// meeting request, attachments).
    /// </summary>
    [Serializable]
    public class SyncApplicationData
    {
        public string PrimaryNamespace;
        public Dictionary<string, string> keyVals = new Dictionary<string, string>();
        public Flag Flag;
        public Recurrence Recurrence;
        public SyncBody Body;
        public string[] Categories;
        public List<Attendee> Attendees = new List<Attendee>();
        public MeetingRequest MeetingRequest;
        public List<Attachment> Attachments = new List<Attachment>();
    }
}
