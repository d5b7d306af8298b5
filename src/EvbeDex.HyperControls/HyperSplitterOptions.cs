using System;
using System.Collections.Generic;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Options for <see cref="HyperSplitter"/>
    /// </summary>
    [Serializable]
    public class HyperSplitterOptions
    {
        /// <summary>
        /// Whether the panes of the splitter are horizontal, if not they are vertical.
        /// </summary>
        public Boolean IsHorizontal = true;

        /// <summary>
        /// The options for each pane. If this has been populated, it will overwrite the pane options set in the control.
        /// </summary>
        public List<HyperPaneOptions> Panes = new List<HyperPaneOptions>();
    }
}
