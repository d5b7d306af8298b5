using System;
using System.Collections.Generic;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// The servers that share this mail store as a failover cluster.
    /// </summary>
    [Serializable]
    public class FailoverClusterSettings
    {
        public List<FailoverNode> FailoverNodes = new List<FailoverNode>();
    }
}
