using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// An ItemOperations request to empty a folder.
    /// </summary>
    [Serializable]
    public class EmptyFolderContents
    {
        public string ServerId;
        public bool DeleteSubFolders;
        public FetchStatus Status = FetchStatus.Success;
    }
}
