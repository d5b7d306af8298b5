// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System.Collections.Generic;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A stack of RadPageViews of which only the selected one is rendered.
    /// </summary>
    public class RadMultiPage : RadWebControl
    {
        public RadMultiPage() : base(HtmlTextWriterTag.Div) { }

        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? 0; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var views = new List<RadPageView>();
            foreach (Control c in Controls)
                if (c is RadPageView)
                    views.Add((RadPageView)c);
            RadPageView selected = SelectedIndex >= 0 && SelectedIndex < views.Count ? views[SelectedIndex] : null;
            foreach (Control c in Controls)
                if (!(c is RadPageView) || c == selected)
                    c.RenderControl(writer);
        }
    }
}
