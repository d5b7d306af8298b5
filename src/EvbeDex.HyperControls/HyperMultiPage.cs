using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The <see cref="HyperPageView"/>s behind a tab strip: all render (their inputs post back
    /// whichever is shown), the one of the tab strip's selected index (or SelectedIndex, when no
    /// tab strip names this) visible.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:HyperMultiPage runat=server></{0}:HyperMultiPage>")]
    public class HyperMultiPage : WebControl
    {
        public HyperMultiPage() : base(HtmlTextWriterTag.Div)
        {
        }

        public int SelectedIndex
        {
            get { return (int)(ViewState["SelectedIndex"] ?? 0); }
            set { ViewState["SelectedIndex"] = value; }
        }

        public List<HyperPageView> PageViews
        {
            get { return Controls.OfType<HyperPageView>().ToList(); }
        }

        private HyperTabStrip FindTabStrip(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                HyperTabStrip strip = control as HyperTabStrip;
                if (strip != null && strip.MultiPageID == ID)
                    return strip;
                if (control.HasControls())
                {
                    strip = FindTabStrip(control);
                    if (strip != null)
                        return strip;
                }
            }
            return null;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            HyperTabStrip strip = NamingContainer != null ? FindTabStrip(NamingContainer) : null;
            // A master's tabs and pages sit in different placeholders (TPH, MPH).
            if (strip == null && Page != null)
                strip = FindTabStrip(Page);
            int selected = strip != null ? strip.SelectedIndex : SelectedIndex;
            List<HyperPageView> views = PageViews;
            for (int i = 0; i < views.Count; i++)
                views[i].Shown = i == selected;
        }
    }
}
