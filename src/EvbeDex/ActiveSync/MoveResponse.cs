using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The answer to one moved item: its old and new id.
    /// </summary>
    [Serializable]
    public class MoveResponse
    {
        public string SrcMsgId;
        public string DstMsgId;
        public MoveStatus Status;
    }
}
