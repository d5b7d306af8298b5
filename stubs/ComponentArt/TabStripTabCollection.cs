// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Collections.Generic;

namespace ComponentArt.Web.UI
{
    public class TabStripTabCollection : List<TabStripTab>
    {
        /// <summary>Appends the tab and returns its index.</summary>
        public new int Add(TabStripTab tab)
        {
            base.Add(tab);
            return Count - 1;
        }
    }
}
