using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// One view of a <see cref="HyperMultiPage"/>: a block shown while its tab is selected.
    /// </summary>
    [ParseChildren(false), PersistChildren(true)]
    [ToolboxData("<{0}:HyperPageView runat=server></{0}:HyperPageView>")]
    public class HyperPageView : WebControl
    {
        public HyperPageView() : base(HtmlTextWriterTag.Div)
        {
        }

        internal bool Shown = true;

        /// <summary>
        /// Whether this is the selected view of its <see cref="HyperMultiPage"/>; setting it true
        /// makes it so (a tab strip bound to the multipage still decides what shows).
        /// </summary>
        public bool Selected
        {
            get
            {
                HyperMultiPage multiPage = Parent as HyperMultiPage;
                return multiPage != null && multiPage.SelectedIndex == multiPage.PageViews.IndexOf(this);
            }
            set
            {
                HyperMultiPage multiPage = Parent as HyperMultiPage;
                if (value && multiPage != null)
                    multiPage.SelectedIndex = multiPage.PageViews.IndexOf(this);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                CssClass = "HyperPageView";
            base.AddAttributesToRender(writer);
            if (!Shown)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }
    }
}
