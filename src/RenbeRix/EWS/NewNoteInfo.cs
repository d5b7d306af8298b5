using System;

namespace RenbeRix.EWS
{
    /// <summary>
    /// What CreateNote hands back for a note it stored: its EWS item id and its last change time.
    /// </summary>
    public class NewNoteInfo
    {
        public string guid;
        public DateTime lastChangedUtc;
    }
}
