// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A row of tabs. Clicking a tab posts back its index: it becomes the selected tab and the MultiPage named
    /// by MultiPageId shows the page view named by the tab's PageViewId.
    /// </summary>
    public class TabStrip : BaseNavigator, IPostBackEventHandler
    {
        public TabStripTabCollection Tabs { get; } = new TabStripTabCollection();
        public string DefaultSelectedItemLookId { get; set; }
        public string DefaultDisabledItemLookId { get; set; }
        public Unit DefaultGroupTabSpacing { get; set; }

        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? 0; }
            set { ViewState["SelectedIndex"] = value; }
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (!int.TryParse(eventArgument, out index) || index < 0 || index >= Tabs.Count)
                return;
            SelectedIndex = index;
            var multiPage = string.IsNullOrEmpty(MultiPageId) ? null : NamingContainer?.FindControl(MultiPageId) as MultiPage;
            if (multiPage != null)
                multiPage.Select(Tabs[index].PageViewId);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < Tabs.Count; i++)
            {
                TabStripTab tab = Tabs[i];
                if (!tab.Visible)
                    continue;
                ItemLook look = ItemLooks.Get(i == SelectedIndex ? DefaultSelectedItemLookId : (tab.Enabled ? DefaultItemLookId : DefaultDisabledItemLookId));
                if (look != null && !string.IsNullOrEmpty(look.CssClass))
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, look.CssClass);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                tab.RenderLabel(writer, BaseUrl, ImagesBaseUrl, Page != null ? Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()) : "#");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
