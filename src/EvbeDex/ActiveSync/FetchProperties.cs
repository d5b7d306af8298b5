using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// What an ItemOperations fetch returns: an item's fields, or a file's bytes with their range and total size.
    /// </summary>
    [Serializable]
    public class FetchProperties
    {
        public SyncApplicationData AppData;
        public byte[] Data;
        public string Range;
        public int Total;
    }
}
