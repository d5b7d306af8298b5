using System;
using EvbeDex.Common.Networking;

namespace ZallaLio.Config
{
    /// <summary>
    /// Represents an IP filter
    /// </summary>
    [Serializable]
    public class IpAccess
    {
        /// <summary>The type of filter (CIDR or Single)</summary>
        public IPType Type { get; set; }
        /// <summary>The IP for this filter</summary>
        public string StartIP { get; set; }
        /// <summary>The end IP for this range if type is CIDR</summary>
        public string EndIP { get; set; }
        /// <summary>The concatenated IP for display</summary>
        public string IPStr { get { return this.StartIP + (!String.IsNullOrEmpty(this.EndIP) ? "-" + this.EndIP : String.Empty); } }
        /// <summary>The description of this IP filter</summary>
        public string Description { get; set; }

        /// <summary>
        /// Instantiates a new instance of the IpAccess class
        /// </summary>
        public IpAccess()
        {
            // Starts as a single address with empty strings, so IPStr never sees null from a fresh
            // instance.
            this.Type = IPType.Single;
            this.StartIP = String.Empty;
            this.EndIP = String.Empty;
        }
    }
}
