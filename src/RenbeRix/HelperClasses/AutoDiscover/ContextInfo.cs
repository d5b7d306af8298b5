using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.AutoDiscover {
    /// <summary>
    /// This class contains information about the current HTTP request/response cycle
    /// </summary>
    public class ContextInfo {
        /// <summary>
        /// Gets or Sets the User data
        /// </summary>
        public UserData User { get; set; }

        /// <summary>
        /// Gets the creation time of this context info
        /// </summary>
        public DateTime CreateDate { get; } = DateTime.UtcNow;

        /// <summary>
        /// Gets or Sets whether this context info is being accessed during execution
        /// </summary>
        public Boolean Executing { get; set; } = true;
    }
}
