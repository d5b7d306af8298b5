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
