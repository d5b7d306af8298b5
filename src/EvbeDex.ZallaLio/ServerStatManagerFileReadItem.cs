using System;

namespace EvbeDex.ZallaLio {
    /// <summary>
    /// Item that wraps the actual data from a server stat file.
    /// </summary>
    public class ServerStatManagerFileReadItem {
        #region Members
        /// <summary>
        /// Type of stats stored/needed
        /// </summary>
        public ServerStatType type;

        /// <summary>
        /// Value of the stats read from the file
        /// </summary>
        public int[] results = new int[0];
        #endregion // Members
    }
}
