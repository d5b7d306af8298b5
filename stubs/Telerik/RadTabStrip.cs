// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A row of tabs; clicking a tab posts back its index, which selects it.
    /// </summary>
    public class RadTabStrip : RadWebControl, IPostBackEventHandler
    {
        public RadTabStrip() : base(HtmlTextWriterTag.Div) { }

        public RadTabCollection Tabs { get; } = new RadTabCollection();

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
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < Tabs.Count; i++)
            {
                RadTab tab = Tabs[i];
                if (!tab.Visible)
                    continue;
                if (i == SelectedIndex)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtsSelected");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.AddAttribute(HtmlTextWriterAttribute.Href, string.IsNullOrEmpty(tab.NavigateUrl) && Page != null ? Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString()) : tab.NavigateUrl);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                System.Web.HttpUtility.HtmlEncode(tab.Text, writer);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
