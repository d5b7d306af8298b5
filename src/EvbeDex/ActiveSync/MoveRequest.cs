using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// One item a MoveItems request moves: the item, its folder and the folder to move it to.
    /// </summary>
    [Serializable]
    public class MoveRequest
    {
        public string SrcMsgId;
        public string SrcFldId;
        public string DstFldId;
    }
}
