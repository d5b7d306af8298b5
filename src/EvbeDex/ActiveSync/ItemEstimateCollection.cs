using System;
using System.Collections.Generic;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// A collection of a GetItemEstimate request and its estimate in the reply.
    /// </summary>
    [Serializable]
    public class ItemEstimateCollection
    {
        public string Class;
        public bool SpecifiedClass;
        public string CollectionId;
        public string SyncKey;
        public FilterType FilterType;
        public int Estimate;
        public ItemEstimateStatus Status = ItemEstimateStatus.Success;
    }
}
