// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

namespace ComponentArt.Web.UI
{
    public class MenuItem : NavigationNode
    {
        public MenuItemCollection Items { get; } = new MenuItemCollection();
        public bool TextWrap { get; set; } = true;
    }
}
