// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A stack of PageViews of which only the selected one is rendered.
    /// </summary>
    public class MultiPage : WebControl
    {
        public MultiPage() : base(HtmlTextWriterTag.Div) { }

        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? 0; }
            set { ViewState["SelectedIndex"] = value; }
        }

        private List<PageView> PageViews
        {
            get
            {
                var views = new List<PageView>();
                foreach (Control c in Controls)
                    if (c is PageView)
                        views.Add((PageView)c);
                return views;
            }
        }

        /// <summary>Selects the page view with the given id (no change when none has it).</summary>
        internal void Select(string pageViewId)
        {
            List<PageView> views = PageViews;
            int i = views.FindIndex(v => v.ID == pageViewId);
            if (i >= 0)
                SelectedIndex = i;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<PageView> views = PageViews;
            PageView selected = SelectedIndex >= 0 && SelectedIndex < views.Count ? views[SelectedIndex] : null;
            foreach (Control c in Controls)
                if (!(c is PageView) || c == selected)
                    c.RenderControl(writer);
        }
    }
}
