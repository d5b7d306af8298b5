using System;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// One server of a failover cluster: its machine name, address and product version. Status is
    /// filled by the page that lists the nodes (active or not).
    /// </summary>
    [Serializable]
    public class FailoverNode
    {
        public string MachineName { get; set; }
        public string IPAddress { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
    }
}
