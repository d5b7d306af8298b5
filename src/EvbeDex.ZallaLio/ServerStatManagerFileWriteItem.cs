using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio {
    /// <summary>
    /// Item for a file writing procedure. This item will contain details about what is currently being written.
    /// </summary>
    public class ServerStatManagerFileWriteItem {
        #region Members
        /// <summary>
        /// Pairs a statistics write item with its stat type. Both fields are public and can be
        /// replaced after construction.
        /// </summary>
        public StatisticFileWriteItem writeItem;
        public ServerStatType type;
        #endregion // Members

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ServerStatManagerFileWriteItem(StatisticFileWriteItem writeItem, ServerStatType type) {
            this.writeItem = writeItem;
            this.type = type;
        }
        #endregion // Constructor
    }
}
