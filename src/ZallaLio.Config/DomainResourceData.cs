using System;

namespace ZallaLio.Config
{
    /// <summary>
    /// A resource of a domain (a meeting room or a piece of equipment) that the domain's users book
    /// through its calendar: its id, name, the kind of item it is ("calendar") and whether it is a
    /// room.
    /// </summary>
    [Serializable]
    public class DomainResourceData
    {
        public string id;
        public string name;
        public string type;
        public bool isRoom;
    }
}
