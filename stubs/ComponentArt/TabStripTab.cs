// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    public class TabStripTab : NavigationNode
    {
        public string PageViewId { get; set; }
        public Unit DefaultSubGroupTabSpacing { get; set; }
        public Unit SubGroupTabSpacing { get; set; }
    }
}
