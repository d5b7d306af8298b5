// Stand-in for the CYBERAKT ASPnetMenu control, which cannot be had. Only the members the web interface
// calls; renders plain HTML links.

using System.Web.UI;
using System.Web.UI.WebControls;

namespace CYBERAKT.WebControls.Navigation
{
    /// <summary>
    /// A menu bar: the items of its top group, each with the links of its sub group below it.
    /// </summary>
    public class ASPnetMenu : WebControl
    {
        public MenuGroup TopGroup { get; } = new MenuGroup();

        protected override void Render(HtmlTextWriter writer)
        {
            TopGroup.Render(writer, ClientID);
        }
    }
}
